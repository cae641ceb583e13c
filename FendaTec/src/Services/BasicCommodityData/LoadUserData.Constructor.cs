/*
 * Declares the empty parameterless constructor for this partial LoadUserData service, which
 * extends ServiceSupplyLogic.
 */
using FendaTec.Actions;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace FendaTec.Services.BasicCommodityData
{
    /// <summary>
    /// 加载用户资料
    /// </summary>
    public partial class LoadUserData : ServiceSupplyLogic
    {
        public LoadUserData()
        {
            
        }
    }
}
