/*
 * SqlSugar entity for one commodity line on a ticket, linked to a shift record by dutycode. It
 * records SKU, quantity, amount, names, shop, branch, cashier and trade type. Every value except
 * the key is a nullable string, the numbers included, so they must be parsed before summing.
 */
using SqlSugar;

namespace FendaTec.Models
{
	public class DutyStatisticsCommodityEntity
	{
		/// <summary>
		/// uid is the auto-incremented primary key.
		/// </summary>
		[SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
		public int uid { get; set; }
		//'小票号',
		[SugarColumn(IsNullable = true)]
		public string ticketcode { get; set; }
		//'SKU码',
		[SugarColumn(IsNullable = true)]
		public string skucode { get; set; }
		//'销售数量(退货为负数)',
		[SugarColumn(IsNullable = true)]
		public string salenums { get; set; }
		//'销售小计金额（现金）',
		[SugarColumn(IsNullable = true)]
		public string paysubtotal { get; set; }
		//'商品名称',
		[SugarColumn(IsNullable = true)]
		public string commodityname { get; set; }
		//'分类名称',
		[SugarColumn(IsNullable = true)]
		public string categoryname { get; set; }
		//'商店号',
		[SugarColumn(IsNullable = true)]
		public string shopcode { get; set; }
		//'机构编号',
		[SugarColumn(IsNullable = true)]
		public string branchcode { get; set; }
		//'收银员ID',
		[SugarColumn(IsNullable = true)]
		public string cashierid { get; set; }
		//'交易类型：1销售 4退货',
		[SugarColumn(IsNullable = true)]
		public string tradetype { get; set; }
		//交班记录关联字段
		[SugarColumn(IsNullable = true)]
		public string dutycode { get; set; }
	}
}
