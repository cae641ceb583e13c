/*
 * Wraps a list of per-charge calculation requests so several can be sent in one call.
 */
using System.Collections.Generic;

namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 点餐/列出当前所有附加
    /// </summary>
    public class CountPosChargesListRequest : RestaurantBaseRequest
    {
        public List<CountPosChargesRequest> chargescountlist { get; set; }
    }
}
