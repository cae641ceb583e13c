/*
 * Obsolete parameters for a commodity update: its codes and prices, all as strings.
 */
using System;

namespace FendaTec.ModelsOld
{
    [Obsolete]
    public class UpdateCommodityParamsEntity
    {
        public string commoditycode { get; set; }
        public string memberprice { get; set; }
        public string saleprice { get; set; }
        public string spucode { get; set; }
    }
}
