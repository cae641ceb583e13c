/*
 * SqlSugar entity for one shift handover record. It holds the shift code; the shop, branch and
 * cashier the shift belongs to; item and payment counts; and money totals stored as strings that
 * start at "0". The four collection properties are marked IsIgnore, so they are not stored with
 * this row and must be filled from the related entities.
 */
using System.Collections.Generic;
using SqlSugar;

namespace FendaTec.Models
{
	/// <summary>
	/// The related rows point back to this record through their own dutycode. The two dictionaries
	/// group detail rows by payment name.
	/// </summary>
	public class DutyCacheEntity
	{
		//ID
		[SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
		public int uid { get; set; }
		//交班编号
		public string dutycode { get; set; }
		//商店号
		[SugarColumn(IsNullable = true)]
		public string shopcode { get; set; }
		//机构编号
		[SugarColumn(IsNullable = true)]
		public string branchcode { get; set; }
		//收银员ID
		[SugarColumn(IsNullable = true)]
		public string cashierid { get; set; }
		//销售数量
		[SugarColumn(IsNullable = true)]
		public int salenum { get; set; }
		//退货数量
		[SugarColumn(IsNullable = true)]
		public int returnnum { get; set; }
		//总共商品数量
		[SugarColumn(IsNullable = true)]
		public int totalnum { get; set; }
		//支付类型总数
		public int paytypenum { get; set; }
		//卡支付数量
		public int cardnum { get; set; }
		//现金总计
		public string cashtotal { get; set; } = "0";
		//现金销售总计
		public string cashsaletotal { get; set; } = "0";
		//现金卡销售总计
		public string cashcardtotal { get; set; } = "0";
		//销售总和
		public string totalpay { get; set; } = "0";
		//销售金额总和
		public string saletotal { get; set; } = "0";
		//卡销售金额总和
		public string cardsaletotal { get; set; } = "0";
		//退货金额总和
		public string returntotal { get; set; } = "0";
		
		//商品明细
		[SugarColumn(IsIgnore = true)]
		public List<DutyStatisticsCommodityEntity> commodities { get; set; }
		
		//支付方式明细
		[SugarColumn(IsIgnore = true)]
		public List<DutyPayTotalEntity> paytypes { get; set; }

		//按支付名 统计流水 现金
		[SugarColumn(IsIgnore = true)]
		public Dictionary<string , List<DutyStatisticsDetailEntity>>  paynamelst { get; set; }

		//按支付名 统计流水 卡
		[SugarColumn(IsIgnore = true)]
		public Dictionary<string, List<DutyStatisticsDetailEntity>> cardpaynamelst { get; set; }
	}
}
