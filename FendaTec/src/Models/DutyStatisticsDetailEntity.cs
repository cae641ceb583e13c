/*
 * SqlSugar entity for one payment on a ticket: amount receivable, payment name, code and amount,
 * trade type, timestamps and transaction number, linked to a shift record by dutycode. Times and
 * amounts are nullable strings, so sorting or summing needs parsing. DutyCacheEntity groups these
 * rows by payment name.
 */
using SqlSugar;

namespace FendaTec.Models
{
	public class DutyStatisticsDetailEntity
	{
		/// <summary>
		/// uid is the auto-incremented primary key.
		/// </summary>
		[SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
		public int uid { get; set; }
		//'小票真实单号',
		[SugarColumn(IsNullable = true)]
		public string ticketcode { get; set; }
		//'订单类型',
		[SugarColumn(IsNullable = true)]
		public string ordertype { get; set; }
		//'交易时间',
		[SugarColumn(IsNullable = true)]
		public string saletime { get; set; }
		//'商店号',
		[SugarColumn(IsNullable = true)]
		public string shopcode { get; set; }
		//'机构编号',
		[SugarColumn(IsNullable = true)]
		public string branchcode { get; set; }
		//'收银员ID',
		[SugarColumn(IsNullable = true)]
		public string cashierid { get; set; }
		//'应收',
		[SugarColumn(IsNullable = true)]
		public string paytotalheader { get; set; }
		//'交易类型',
		[SugarColumn(IsNullable = true)]
		public string tradetype { get; set; }
		//'支付名称',
		[SugarColumn(IsNullable = true)]
		public string payname { get; set; }
		//'支付代码',
		[SugarColumn(IsNullable = true)]
		public string paycode { get; set; }
		//支付金额
		[SugarColumn(IsNullable = true)]
		public string paytotal { get; set; }
		//交易单号
		[SugarColumn(IsNullable = true)]
		public string businesscode { get; set; }
		//交易支付时间
		[SugarColumn(IsNullable = true)]
		public string paytime { get; set; }
		//交班记录关联字段
		[SugarColumn(IsNullable = true)]
		public string dutycode { get; set; }
	}
}
