/*
 * Serves the "GetSaleBillsByParams" call by turning JSON parameters into filters and returning one
 * page of sale bills for the logged-in user. An optional time range is converted to long
 * timestamps, the page number is normalized, and comma-separated status lists are split. On the
 * main POS, related offset ticketcodes are fetched first and passed to both the list query and the
 * total query. The list, the sum, the record count and the echoed filters go into a dynamic Data
 * object. Failures are logged and reported as SysError.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.Bill
{
    [ServiceMapper(Mapper = "GetSaleBillsByParams")]
    public class GetSaleBillsByParamsService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(Object obj)
        {
            GetSaleBillsByParams para = JsonConvert.DeserializeObject<GetSaleBillsByParams>(obj.ToString());
            var result = new ServiceResult();
            // 可选参数 获取时间段内的小票
            dynamic resultObj = new ExpandoObject();
            // Filled by reference from GetSaleBillsByParams.
            int totalRecords = 0; // 总记录数
            try
            {
                string p_starttime = para.starttime ?? ""; // 查询开始时间
                string p_endtime = para.endtime ?? ""; // 查询结束时间
                long starttime = 0;
                long endtime = 0;
                // The range applies only when both ends are given; otherwise both stay 0 and go to
                // the manager as 0.
                if (!string.IsNullOrEmpty(p_starttime) && !string.IsNullOrEmpty(p_endtime))
                {
                    DateTimeFormatInfo myDTFI = new DateTimeFormatInfo();
                    // Setting the pattern on ShortDatePattern lets Convert.ToDateTime read values
                    // such as "2020-01-05 08:30:00".
                    myDTFI.ShortDatePattern = "yyyy-MM-dd HH:mm:ss";
                    var st = Convert.ToDateTime(p_starttime, myDTFI);
                    var et = Convert.ToDateTime(p_endtime, myDTFI);
                    starttime = DateUtils.ConvertDataTimeToLong(st);
                    endtime = DateUtils.ConvertDataTimeToLong(et);
                }
                // 可选参数 结束

                var currentUser = LoginUserManager.Instance.UserEntity;
                int page = para.page.ToInt();
                // Zero, negative or unparsed page values become page 1; pageSize is not clamped.
                page = page <= 0 ? 1 : page;
                int pageSize = para.pagesize.ToInt();
                string orderstatus = para.orderstatus;
                string ticketstatue = para.ticketstatue;
                string tradeid = para.tradeid; // 订单ticketcode
                string keyword = para.keyword; // 搜索关键词
                string searchtype = para.searchtype; // 搜索类型
                string billsource = para.billsource;
                string tableName = para.tablename;

                try
                {
                    var billManager = new BillEntityManager(currentUser);

                    // Empty entries are dropped, so "1,,3" gives ["1","3"].
                    var arrticketstatue = ticketstatue.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList(); // 小票状态
                    var arrorderstatus = orderstatus.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList(); // 订单状态
                    List<string> relatedTicketcodes = new List<string>();
                    //关联的正反单返回(只在主收银机上才有关联的正反单业务，以现有机制去做判断)
                    if (RuntimeContext.Instance.IsMainPos)
                    {
                        relatedTicketcodes = billManager.GetOffsetTicketcodeList(starttime, endtime, arrticketstatue, arrorderstatus, tradeid, keyword, searchtype, billsource, tableName);
                    }
                    var result1 = billManager.GetSaleBillsByParams(starttime, endtime, arrticketstatue, arrorderstatus, tradeid, keyword, searchtype, page, pageSize, ref totalRecords, billsource, tableName, relatedTicketcodes);

                    // ToList forces the lazy Select to run, which rewrites each bill's paytotal in
                    // place without minus signs, so "-12.50" becomes "12.50"; the projected list
                    // itself is discarded.
                    result1.Select(m =>
                    {
                        if (m.paytotal.Contains("-"))
                        {
                            return m.paytotal = m.paytotal.Replace("-", "");
                        }
                        return m.paytotal;
                    })
                   .ToList();
                    resultObj.ticketstatue = ticketstatue;
                    resultObj.orderstatus = orderstatus;
                    resultObj.tradeid = tradeid;
                    resultObj.list = result1; // 订单列表
                    // The sum uses the same filters and related ticketcodes as the list, but no
                    // paging; a null result becomes "0".
                    resultObj.sum = billManager.GetSaleBillsPaytotal(starttime, endtime, arrticketstatue, arrorderstatus, tradeid, keyword, searchtype, billsource, tableName, relatedTicketcodes) ?? "0"; // 订单列表总计，
                    resultObj.totalRecords = totalRecords; // 总记录数
                    resultObj.page = page; // 当前页
                    resultObj.pageSize = pageSize; //页大小

                    result.Data = resultObj;
                    result.IsSuccess = true;
                }
                catch (Exception e)
                {
                    LogHelper.Error("GetSaleBillsByParams : 数据库查询出错", e);
                    result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                    result.ErrorMessge = "数据库查询出错";
                }
            }
            catch (Exception ex)
            {
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                result.ErrorMessge = "json 解析异常";
                LogHelper.Error("GetSaleBillsByParams : json 解析异常", ex);
            }

            return result;
        }
    }
    /// <summary>
    /// Request body bound by Newtonsoft.Json; every field is a string, and Action converts page and
    /// pagesize itself.
    /// </summary>
    public class GetSaleBillsByParams
    {
        public string retailtype { get; set; }
        public string page { get; set; }
        public string timetype { get; set; }
        public string starttime { get; set; }
        public string endtime { get; set; }
        public string orderstatus { get; set; }
        public string tradeid { get; set; }
        public string salesmode { get; set; }
        public string ispay { get; set; }
        public string refundstatus { get; set; }
        public string ticketstatue { get; set; }
        public string billsource { get; set; }
        public string searchtype { get; set; }
        public string keyword { get; set; }
        public string ismanualpayment { get; set; }
        public string querytimetype { get; set; }
        public string pagesize { get; set; }
        public string pageSize { get; set; }

        public string platform { get; set; }
        public string tablename { get; set; }
    }
}
