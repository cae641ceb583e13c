using System.Collections.Generic;
using System.Drawing;

namespace FendaTec.Models
{
    /// <summary>
    /// labelTemplate is typed object, so any shape can be stored. LabelTemplateEntity is the typed
    /// form with a property list.
    /// </summary>
    public class TemplateEntity
    {
        //标签规格参数
        public object labelTemplate { get; set; }

        //打印标签数量
        public string printTicketNums { get; set; }

    }

    /// <summary>
    /// Typed counterpart of TemplateEntity. The copy count is still a string.
    /// </summary>
    public class LabelTemplateEntity
    {
        //标签规格参数
        public List<TemplatePropertyEntity> labelTemplate { get; set; }

        //打印标签数量
        public string printTicketNums { get; set; }
    }

    /// <summary>
    /// Pairs a rendered bitmap with its x position.
    /// </summary>
    public class LabelBitmapEntity
    {
        /// <summary>
        /// Bitmap is disposable. Whoever owns this entity must dispose it.
        /// </summary>
        public Bitmap bitmap { get; set; }

        public int xposition { get; set; }
    }

    /// <summary>
    /// All values are strings. By the summary, total weight is gross minus empty weight: a 15000
    /// gross reading with a 5000 empty weight gives 10000.
    /// </summary>
    public class CarDetailEntity
    {
        /// <summary>
        /// 车辆类型
        /// </summary>
        public string cartypename { get; set; }
        /// <summary>
        /// 车辆类型编码
        /// </summary>
        public string cartypecode { get; set; }
        /// <summary>
        /// 车牌号
        /// </summary>
        public string carnumber { get; set; }
        /// <summary>
        /// 计费规则
        /// </summary>
        public string chargerule { get; set; }
        /// <summary>
        /// 计费规则名称
        /// </summary>
        public string chargerulename { get; set; }
        /// <summary>
        /// 车主姓名
        /// </summary>
        public string carownername { get; set; }

        /// <summary>
        /// 车主电话
        /// </summary>
        public string carownermobile { get; set; }

        /// <summary>
        /// 总车重 = 毛重-空车重
        /// </summary>
        public string cartotalweight { get; set; }

        /// <summary>
        /// 空车重
        /// </summary>
        public string carweight { get; set; }

        /// <summary>
        /// 净重
        /// </summary>
        public string carnetweight { get; set; }

        /// <summary>
        ///出库重量，外卖销售只影响采购的重量
        /// </summary>
        public string caroutweight { get; set; }

        /// <summary>
        /// 入库重量，退货按照此重量退回
        /// </summary>
        public string carinweight { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public string unitprice { get; set; }

        /// <summary>
        /// 首免重量
        /// </summary>
        public string freeweight { get; set; }

        /// <summary>
        /// 单次总额限额
        /// </summary>
        public string oncetotallimit { get; set; }

        /// <summary>
        /// 进出场类型（1出场2入场）
        /// </summary>
        public string ordertype { get; set; }

        /// <summary>
        /// 收费方式(1按重量收费，2按次收费，3按方收费)
        /// </summary>
        public string chargetype { get; set; }

        /// <summary>
        /// 物料出入场(1进入2退货 ),销售无此字段
        /// </summary>
        public string entertype { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public string total { get; set; }
    }
    /// <summary>
    /// Reuses the carownername and carownermobile names for the stall customer.
    /// </summary>
    public class BoothDetailEntity
    {
        /// <summary>
        /// 客户姓名
        /// </summary>
        public string carownername { get; set; }
        /// <summary>
        /// 客户电话
        /// </summary>
        public string carownermobile { get; set; }
        /// <summary>
        /// 档口编码
        /// </summary>
        public string boothcode { get; set; } 
        /// <summary>
        /// 档口名称        
        /// </summary>
        public string boothname { get; set; }
        /// <summary>
        /// 档口门店名称
        /// </summary>
        public string boothshopname { get; set; }
        /// <summary>
        /// alln（首次采购量累积）
        /// </summary>
        public string purchaseweight { get; set; }
        
    }
    /// <summary>
    /// Per the summary, total is unit price times gross weight, so 2.5 × 400 gives 1000. All values
    /// are text.
    /// </summary>
    public class GoodsDetailEntity
    {
        /// <summary>
        /// 品类编号
        /// </summary>
        public string categorycode { get; set; }
        /// <summary>
        /// 品类名称
        /// </summary>
        public string categoryname { get; set; }
        /// <summary>
        /// 产地
        /// </summary>
        public string goodsplace { get; set; }
        /// <summary>
        /// 供应商编号
        /// </summary>
        public string suppliercode { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string suppliername { get; set; }
        /// <summary>
        /// 扣重比列
        /// </summary>
        public string rate { get; set; }
        /// <summary>
        /// 物理金额 单价 * 毛重
        /// </summary>
        public string total { get; set; }
        /// <summary>
        /// 重量
        /// </summary>
        public string weight { get; set; }

        /// <summary>
        /// 物料素材地址
        /// </summary>
        public string materialurl { get; set; }

        /// <summary>
        /// 进场重量
        /// </summary>
        public string approachweight { get; set; }

        /// <summary>
        /// 出场重量
        /// </summary>
        public string exitweight { get; set; }

        /// <summary>
        /// 销售价格
        /// </summary>
        public string saleprice { get; set; }

        
    }

    /// <summary>
    /// Name, code and quantity, all as strings.
    /// </summary>
    public class TableUpdateCommodity
    {
        /// <summary>
        /// 商品名称
        /// </summary>
        public string commodityname { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string skucode { get; set; }

        /// <summary>
        /// 商品数量
        /// </summary>
        public string salenums { get; set; }
    }
}
