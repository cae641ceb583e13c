using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Models;

namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// Shift-handover summary. Sale and refund totals are decimal and order counts are int, but
    /// every cash figure below is held as a string, so callers must parse those before doing any
    /// arithmetic.
    /// </summary>
    public class handoverdata
    {
        /// <summary>
        /// 设备唯一码
        /// </summary>
        public string deviceuniquecode { get; set; }
        /// <summary>
        /// 门店号
        /// </summary>
        public string shopcode { get; set; }
        /// <summary>
        /// 机构号
        /// </summary>
        public string branchcode { get; set; }
        /// <summary>
        /// 机构
        /// </summary>
        public string branchname { get; set; }
        /// <summary>
        /// 收银员编号
        /// </summary>
        public string cashierid { get; set; }
        /// <summary>
        /// 收银员
        /// </summary>
        public string cashiername { get; set; }
        /// <summary>
        /// 交班时间
        /// </summary>
        public string dutytime { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string starttime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string endtime { get; set; }
        /// <summary>
        /// 记录时间
        /// </summary>
        public string recordtime { get; set; }
        /// <summary>
        /// 交班来源 
        /// </summary>
        public string changedutysource { get; set; }
        /// <summary>
        /// 交班单号 
        /// </summary>
        public string billcode { get; set; }
        /// <summary>
        /// 销售金额
        /// </summary>
        public decimal saletotal { get; set; }
        /// <summary>
        /// 订单数量 销售订单数量
        /// </summary>
        public int ordernums { get; set; }
        /// <summary>
        /// 退款金额
        /// </summary>
        public decimal returntotal { get; set; }
        /// <summary>
        ///  退款订单数量数
        /// </summary>
        public int returnordernums { get; set; }
        /// <summary>
        /// 清点汇总
        /// </summary>     
        public List<countdetail> countdetail { get; set; }
        /// <summary>
        /// 付款方式统计
        /// </summary>
        public List<PaydetailCountNew> paydetail { get; set; }
        /// <summary>
        /// 备用金
        /// </summary>
        public string standbycash { get; set; }
        /// <summary>
        /// 该班次实交现金
        /// </summary>
         public string realtakecash { get; set; }
        /// <summary>
        /// 收银记录应有现金
        /// </summary>
        public string shouldhavecash { get; set; }
        /// <summary>
        /// 该班次收银整单折扣
        /// </summary>
        public string salebilldiscountsum { get; set; }
        /// <summary>
        /// 该班次强制日结金额
        /// </summary>
        public string compulsory { get; set; }
        /// <summary>
        /// 该班次实交现金
        /// </summary>
        public string changedutycash { get; set; }
        /// <summary>
        /// 上一班次留存金额
        /// </summary>
        public string lastretention { get; set; }
        /// <summary>
        /// 该班次交班留存金额
        /// </summary>
        public string currentretention { get; set; }
        /// <summary>
        /// 该班次实缴金额
        /// </summary>
        public string surrendercash { get; set; }
    }

    /// <summary>
    /// Login check, registered under the "verificationlogin" mapper name.
    /// </summary>
    [ServiceMapper(Mapper = "verificationlogin")]
    public class VerificationLoginService : ServiceSupplyLogic
    {
        #region 公开方法
        /// <summary>
        /// 登录验证
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public ServiceResult VerificationLogin(object loginInfo)
        {
            // The result does not depend on loginInfo. Every call gets a new ServiceResult with
            // its default values.
            return new ServiceResult();
        }

        #endregion
    }
}
