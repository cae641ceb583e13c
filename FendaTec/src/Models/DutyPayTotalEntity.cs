/*
 * SqlSugar entity holding one row of shift totals per payment method, linked to a shift record
 * through dutycode. Counts and amounts for cash, card and commodity sales, returns and overall
 * totals are strings that default to "0", so arithmetic needs a parse first.
 */
using SqlSugar;

namespace FendaTec.Models
{
	public class DutyPayTotalEntity
	{
		/// <summary>
		/// uid is an auto-incremented primary key assigned by the database.
		/// </summary>
		[SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
		public int uid { get; set; }
		//交班记录关联字段
		[SugarColumn(IsNullable = true)]
		public string dutycode { get; set; }
		//支付代码
		[SugarColumn(IsNullable = true)]
		public string paycode { get; set; }
		//支付名称
		[SugarColumn(IsNullable = true)]
		public string payname { get; set; }
		//销售流水金额
		public string salenum { get; set; } = "0";
		//销售总计
		public string saletotal { get; set; } = "0";
		//退货流水金额
		public string returnnum { get; set; } = "0";
		//退货总计
		public string returntotal { get; set; } = "0";
		//合计
		public string totalnum { get; set; } = "0";
		//合计总额
		public string totalpay { get; set; } = "0";
		//卡支付流水金额
		public string cardsalenum { get; set; } = "0";
		/// <summary>
		/// Card sale total, paired with cardsalenum above.
		/// </summary>
		public string cardsaletotal { get; set; } = "0";
		//刷卡退货金额
		public string cardreturnnum { get; set; } = "0";
		public string cardreturntotal { get; set; } = "0";
		public string cardtotalnum { get; set; } = "0";
		//合计
		public string cardtotalpay { get; set; } = "0";
		//销售金额总和
		public string commoditysalenum { get; set; } = "0";
		//销售金额总和
		public string commoditysaletotal { get; set; } = "0";
		//退货金额总和
		public string commodityreturnnum { get; set; } = "0";
		//退货金额总和
		public string commodityreturntotal { get; set; } = "0";
		/// <summary>
		/// Combined commodity count and amount, alongside the commodity sale and return figures
		/// above.
		/// </summary>
		public string commoditytotalnum { get; set; } = "0";
		public string commoditytotalpay { get; set; } = "0";
	}
}
