namespace FendaTec.Models
{
    /// <summary>
    /// 商品
    /// </summary>
    public class SPUIndexEntity
    {
        /// <summary>
        /// 门店编号
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }
        /// <summary>
        /// 门店内收银机唯一值
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }
        /// <summary>
        /// No column in this type is a primary key or identity. Codes such as speclevel, pricing
        /// and saleprice are strings and compare as text, so "10" sorts before "9". extbarcodes
        /// must be split on commas, so "6901,6902" gives two codes. clickcount and cashordernum
        /// read 0 when unset.
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string uid { get; set; }
        /// <summary>
        /// 商品全称
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string commodityname { get; set; }

        /// <summary>
        /// sku编码
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string skucode { get; set; }
        /// <summary>
        /// SPU编码
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string spucode { get; set; }
        /// <summary>
        /// 商品条码
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string barcode { get; set; }
        /// <summary>
        /// 商品的扩展条码，多个用英文逗号分隔
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string extbarcodes { get; set; }
        /// <summary>
        /// 商品文字简码
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string mnemonic { get; set; }

        /* -------------辅助参数-------------start */

        /// <summary>
        /// 规格等级[0基本规格|1单规格不允许改名|2单规格|3多规格] 
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string speclevel { get; set; }
        /// <summary>
        /// 本地计价方式[0计件|1称重|2称重写入轻码|3称重写入条码内码|4条码内码|5PLU码] 
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string pricing { get; set; }
        ///// <summary>
        ///// 必选商品[0非必选|1必选]
        ///// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string required { get; set; }
        ///// <summary>
        ///// 收银机销售价格
        ///// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string saleprice { get; set; }
        /// <summary>
        /// 组合过期处理类型[组合明细：1.自动拆分 2.禁止销售 3.手工拆分]
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string combineexptype { get; set; }
        ///// <summary>
        ///// 本地价格是否生效[0不启用|1启用]
        ///// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string currentpriceflag { get; set; }
        ///// <summary>
        ///// 当前单位层级[本地单位层级：0主单位 ... n] 
        ///// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string unitlevel { get; set; }

        /* -------------属性数据-------------start */
        /// <summary>
        /// 1规格名称
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string specvalues01 { get; set; }
        ///// <summary>
        ///// 商品分类
        ///// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string commodityclassify { get; set; }
        ///// <summary>
        ///// 商品图片
        ///// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string commoditypic { get; set; }
        ///// <summary>
        ///// 商品类型
        ///// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string commoditytype { get; set; }
        ///// <summary>
        ///// 商品做法
        ///// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string recipes { get; set; }
        ///// <summary>
        ///// 产销模式
        ///// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string storagemanage { get; set; }
        ///// <summary>
        ///// 商品单位
        ///// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string unitname { get; set; }
        ///// <summary>
        ///// 是否允许退货
        ///// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string returnflag { get; set; }
        ///// <summary>
        ///// 新增排序数值
        ///// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public long cashordernum { get; set; }
        ///// <summary>
        ///// 销量
        ///// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string selloutnum { get; set; }
        ///// <summary>
        ///// 商品被点击的次数（用于控制常用热销商品的排序）
        ///// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public int clickcount { get; set; }
        ///// <summary>
        ///// 权重（用于控制常用热销商品的排序）
        ///// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string sortnum { get; set; }
        /// <summary>
        /// PLU码
        /// </summary>
        [SqlSugar.SugarColumn(IsNullable = true)]
        public string plu { get; set; }
    }
}
