/*
 * Data shapes for promotions, suppliers, pay types and sale-activity increments. Some fields are
 * loosely typed as object or dynamic, while others use typed entity lists. The increment types map
 * lower-case JSON keys onto their properties.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using FendaTec.Models;


namespace FendaTec.Services.BasicCommodityData
{

    public class LoadingMbPayStmsSalemsDataResult
    {
        /// <summary>
        /// Typed as object, so it holds whatever shape the deserializer produces.
        /// </summary>
        public object comboActivity { get; set; }
        public object promotion { get; set; }

        public object supplierList { get; set; }
        public object payTypePos { get; set; }
        public LoadingMbPayStmsSalemsDataVmData VmData { get; set; }




    }

    public class LoadingMbPayStmsSalemsDataVmData
    {
        /// <summary>
        /// 折扣
        /// </summary>
        public string promotion { get; set; }
        /// <summary>
        /// Internal setters let only code in the same assembly fill these fields.
        /// </summary>
        public string comboactivityBasic { get; internal set; }
        public List<SupplierEntity> suppliers { get; internal set; }

        public dynamic payTypePos { get; internal set; }
        public List<PayTypeEntity> paytypes { get; internal set; }
    }


    /// <summary>
    /// 新增促销活动增量数据接口
    /// </summary>
    public class SaleActivityIncrement
    {
        /// <summary>
        /// 数据明细
        /// </summary>
        [JsonProperty("data")]
        public List<SaleActivityIncrementData> Data { get; set; }
    }

    /// <summary>
    /// Ids and request time all arrive as strings under the keys named in the attributes.
    /// </summary>
    public class SaleActivityIncrementData
    {
        /// <summary>
        /// 变动ID
        /// </summary>
        [JsonProperty("initids")]
        public string Initids { get; set; }
        /// <summary>
        /// 新增ID
        /// </summary>
        [JsonProperty("incrementids")]
        public string Incrementids { get; set; }
        /// <summary>
        /// 请求时间
        /// </summary>
        [JsonProperty("reqtime")]
        public string Reqtime { get; set; }
    }

}
