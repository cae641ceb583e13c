using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FendaTec.Models
{
    /// <summary>
    /// 商品行的券信息(couponinfo),上传单据前读入再写回;各字段原样保留
    /// </summary>
    public class TempCouponInfoEntity
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> fields { get; set; }
    }
}
