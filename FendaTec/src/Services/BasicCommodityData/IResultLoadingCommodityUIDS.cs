using System.Collections.Generic;

namespace FendaTec.Services.BasicCommodityData
{
    /// <summary>
    /// One shape carries both full and incremental sync results. The all* members are flat strings,
    /// while the inCrease* and *Array members are lists. An implementation must create those lists,
    /// or readers get null. requesttime and lastrequesttime are strings, not DateTime values.
    /// </summary>
    public interface IResultLoadingCommodityUIDS
    {
        /// <summary>
        /// 所有商品的uids
        /// </summary>
        string allSpuuids { get; set; }
        /// <summary>
        /// 所有单品uids
        /// </summary>
        string allSkuuids { get; set; }
        /// <summary>
        /// 所有套餐uids
        /// </summary>
        string allRecipeuids { get; set; }
        /// <summary>
        /// 套餐子项关联uids
        /// </summary>
        string allReciperelationuid { get; set; }
        /// <summary>
        /// 所有的套餐子项关联uids
        /// </summary>
        string allReciperelationuidTotal { get; set; }
        /// <summary>
        /// 所有的套餐关联关联商品uids
        /// </summary>
        string allRecipecontentuids { get; set; }

        /// <summary>
        /// 增量含属性替换更新的商品列表
        /// </summary>
        List<string> inCreaseSpuuids { get; set; }
        /// <summary>
        /// 增量含属性替换更新的单品列表
        /// </summary>
        List<string> inCreaseSkuuids { get; set; }

        /// <summary>
        /// spu列表
        /// </summary>
        List<System.Collections.Generic.Dictionary<string, string>> spuuidsArray { get; set; }
        /// <summary>
        /// sku列表
        /// </summary>
        List<System.Collections.Generic.Dictionary<string, string>> skuuidsArray { get; set; }
        /// <summary>
        /// 当前请求时间
        /// </summary>
        string requesttime { get; set; }
        /// <summary>
        /// 上一次的请求时间
        /// </summary>
        string lastrequesttime { get; set; }

        /// <summary>
        /// 请求类型 0 全量请求 1 增量含库存请求
        /// </summary>
        int operatetype { get; set; }
        /// <summary>
        ///  是否分页获取 还是一个全量
        /// </summary>
        int isall { get; set; }
        /// <summary>
        /// 文件下载地址
        /// </summary>
        string fileurl { get; set; }
        /// <summary>
        /// 文件类型
        /// </summary>
        string filetype { get; set; }
    }
}
