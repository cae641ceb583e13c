namespace FendaTec.Dao.DbManagers
{
    /// <summary>
    /// One item choice inside a set-meal group, tied to its group by packagegroupid and to the set
    /// meal by packagegroupspucode. Quantity, price and commission fields are strings, so callers
    /// parse them before doing arithmetic.
    /// </summary>
    public class PackageGroupDetailEntity
    {
        /// <summary>
        /// The key is not generated, so id must be set before saving. Saving with an existing id
        /// overwrites that row instead of adding one.
        /// </summary>
        [SqlSugar.SugarColumn(IsPrimaryKey =true)]
        public string id { get; set; }

        #region 对应后端字段

        /// <summary>
        /// 门店编码
        /// </summary>
        public string shopcode { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>
        public string branchcode { get; set; }

        /// <summary>
        /// 套餐-商品编码
        /// </summary>
        public string packagegroupspucode { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string spucode { get; set; }

        /// <summary>
        /// 条码
        /// </summary>
        public string skucode { get; set; }

        /// <summary>
        /// 套餐组合id
        /// </summary>
        public string packagegroupid { get; set; }

        /// <summary>
        /// 规格等级
        /// </summary>
        public string speclevel { get; set; }

        /// <summary>
        /// 单位等级
        /// </summary>
        public string unitlevel { get; set; }

        /// <summary>
        /// 单位编码
        /// </summary>
        public string unitcode { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        public string unitname { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public string salenum { get; set; }

        /// <summary>
        /// 加价金额
        /// </summary>
        public string increaseprice { get; set; }

        /// <summary>
        /// 是否设置为默认，1为默认、0为非默认
        /// </summary>
        public string isdefault { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string createtime { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public string updatetime { get; set; }
        #endregion
        /// <summary>
        /// Defaults to an empty string, so a new detail stores empty text here unless the caller
        /// sets something else.
        /// </summary>
        public string remark { get; set; } = string.Empty;

        #region 套餐下商品信息
        /// <summary>
        /// 商品表编码
        /// </summary>
        public string packagegroupspuuid { get; set; }

        /// <summary>
        /// 品牌名称
        /// </summary>
        public string brandname { get; set; }

        /// <summary>
        /// 品牌编码
        /// </summary>
        public string brandcode { get; set; }

        /// <summary>
        /// 厂商名称
        /// </summary>
        public string suppliername { get; set; }

        /// <summary>
        /// 厂商编码
        /// </summary>
        public string suppliercode { get; set; }

        /// <summary>
        /// 商品图片
        /// </summary>
        public string commoditypic { get; set; }

        /// <summary>
        /// 经营方式
        /// </summary>
        public string businessmodel { get; set; }

        /// <summary>
        /// 经营方式名称
        /// </summary>
        public string businessmodelname { get; set; }
        /// <summary>
        /// 佣金
        /// </summary>
        public string commission { get; set; }
        /// <summary>
        /// 佣金比例
        /// </summary>
        public string commissionratio { get; set; }
        /// <summary>
        /// 佣金金额
        /// </summary>
        public string commissionmoney { get; set; }
        /// <summary>
        /// 佣金比例
        /// </summary>
        public string commissionrate { get; set; }
        public string attributelist { get; set; }
        #endregion
    }
}
