using System.Collections.Generic;
using SqlSugar;
using FendaTec.Dao.DbManagers;

namespace FendaTec.Models
{
    /// <summary>
    /// A product (SPU) of a shop and branch as downloaded from the cloud, keyed by uid. Its
    /// variants (recskulist), package groups and recipe contexts are filled by the queries and are
    /// not columns; the file import copies every other column by name from a downloaded SPUEntity
    /// table. Every column is text, codes, flags, prices and times alike.
    /// </summary>
    public class SPUEntity
    {
        /// <summary>
        /// 商品UID
        /// </summary>
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string uid { get; set; }

        /// <summary>
        /// 企业编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string spucode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string commodityname { get; set; }

        /// <summary>
        /// 商品图片地址
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string commoditypic { get; set; }

        /// <summary>
        /// 卖价
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string saleprice { get; set; }

        /// <summary>
        /// 商品分类编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string categorycode { get; set; }

        /// <summary>
        /// 商品分类名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string categoryname { get; set; }

        /// <summary>
        /// 第一类分类编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string category1code { get; set; }

        /// <summary>
        /// 第二类分类编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string category2code { get; set; }

        /// <summary>
        /// 第三类分类编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string category3code { get; set; }

        /// <summary>
        /// 第四类分类编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string category4code { get; set; }

        /// <summary>
        /// 助记符
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string mnemonic { get; set; }

        /// <summary>
        /// 计量单位编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string unitcode { get; set; }

        /// <summary>
        /// 计量单位名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string unitname { get; set; }

        /// <summary>
        /// 商品状态:1-待售(未开市),2-在售(开市),3-停售(停市),4-作废(已删除)
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string commoditystatus { get; set; }

        /// <summary>
        /// 商品类型1:实物2：服务
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string commoditytype { get; set; }

        /// <summary>
        /// 计价方式(0-件，1-千克 ，2-克,3-斤)
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string pricing { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string createtime { get; set; }

        /// <summary>
        /// 规格是否必选(0-否，1-是)
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string required { get; set; }

        /// <summary>
        /// 有效时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string validtime { get; set; }

        /// <summary>
        /// 计重PLU
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string plu { get; set; }

        /// <summary>
        /// 商品规格种类
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string speclevel { get; set; }

        /// <summary>
        /// 上下架状态：1-上架 2-下架，默认下架
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string updownstatus { get; set; }

        /// <summary>
        /// 会员价格1
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string memberpricelv1 { get; set; }

        /// <summary>
        /// 会员价格2
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string memberpricelv2 { get; set; }

        /// <summary>
        /// 会员价格3
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string memberpricelv3 { get; set; }

        /// <summary>
        /// 会员价格4
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string memberpricelv4 { get; set; }

        /// <summary>
        /// 会员价格5
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string memberpricelv5 { get; set; }

        /// <summary>
        /// 会员价格6
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string memberpricelv6 { get; set; }

        /// <summary>
        /// 第一类规格值
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string specname01 { get; set; }

        /// <summary>
        /// 第一类可选值
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string specvalues01 { get; set; }

        /// <summary>
        /// 第二类规格值
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string specname02 { get; set; }

        /// <summary>
        /// 第三类规格值
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string specname03 { get; set; }

        [SugarColumn(IsIgnore = true)]
        public List<SKUEntity> recskulist { get; set; }

        /// <summary>
        /// 产地
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string originplace { get; set; }

        /// <summary>
        /// 配方商品信息
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string recipes { get; set; }

        [SugarColumn(IsNullable = true)]
        public string cashordernum { get; set; }

        [SugarColumn(IsNullable = true)]
        public string combineexptype { get; set; }

        [SugarColumn(IsNullable = true)]
        public string commodityclassify { get; set; }

        [SugarColumn(IsNullable = true)]
        public string groupcodes { get; set; }

        [SugarColumn(IsIgnore = true)]
        public List<PackageGroupEntity> packagegoodsprops { get; set; }

        [SugarColumn(IsIgnore = true)]
        public object recipecontexts { get; set; }

        [SugarColumn(IsNullable = true)]
        public string returnflag { get; set; }

        [SugarColumn(IsNullable = true)]
        public string storagemanage { get; set; }

        [SugarColumn(IsNullable = true)]
        public string unitlevel { get; set; }
    }
}
