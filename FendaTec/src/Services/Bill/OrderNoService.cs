/*
 * Hands out order numbers from static state shared by every caller: a cached numbering rule and
 * the last number issued. GetCurrentOrderNo seeds both from the stored bills and stored rule, and
 * ResetCurrentOrderNo zeroes the counter and can swap the rule. GetOrderNo then derives the next
 * number from that state and stores it as the new counter. Without a loaded rule every call yields
 * 1, and a value that would pass 999 falls back to the rule's start number.
 */
using System;
using FendaTec.Common;
using FendaTec.Dao;
using FendaTec.Models;

namespace FendaTec.Services.Bill
{
    public class OrderNoService
    {
        private static RuleEntity orderNoRule = null;
        private static int currentNo = 0;

        public static int GetOrderNo()
        {
            currentNo=GetOrderNoInfo();
            return currentNo;
        }
        /// <summary>
        /// Control "" or "0" counts up by one. Otherwise rule "0" adds a random step from 1 to 9
        /// and rule "1" adds the parsed range. For example, current 995 with range 5 gives 1000, so
        /// the start number is returned instead.
        /// </summary>
        private static int GetOrderNoInfo()
        {
            var start = 1;
            if (orderNoRule == null)
            {
                return start;
            }
            if (orderNoRule != null && !String.IsNullOrEmpty(orderNoRule.startnum))
            {
                // An unparseable startnum becomes 0, which also skips the reset shortcut below.
                start = StringHelper.ToInt(orderNoRule.startnum, 0);
            }
            // After a reset, the first number handed out is the start number, unless that is zero.
            if (currentNo == 0 && start != 0)
            {
                return start;
            }
            if (orderNoRule.control == "" || orderNoRule.control == "0")
            {
                currentNo++;
                if (currentNo <= 999)
                {
                    return currentNo;
                }
                return start;
            }
            if (orderNoRule.rule!=null && orderNoRule.rule == "0")
            {
                Random ra = new Random();
                int sendNo = ra.Next(1, 10);
                int orderNo = currentNo + sendNo;
                if (orderNo <= 999)
                {
                    return orderNo;
                }
                else
                {
                    return start;
                }
            }
            if (orderNoRule.rule!=null && orderNoRule.rule == "1")
            {
                // int.Parse throws on a null or non-numeric range, and the exception propagates to
                // GetOrderNo's caller.
                int orderNo = currentNo + int.Parse(orderNoRule.range);
                if (orderNo <= 999)
                {
                    return orderNo;
                }
                return start;
            }
            return start;
        }

        /// <summary>
        /// Seeds the counter from the highest stored order-number suffix. An empty stored rule
        /// value keeps the previously cached rule.
        /// </summary>
        public static void GetCurrentOrderNo()
        {
            var mdl = new BillEntityManager();
            currentNo = mdl.GetMaxOrderNoSuffix();

            var IDAO = new OrderNumberRuleManager();
            var rule= IDAO.GetOrderNumberRuleEntity();
            if (rule != null && !String.IsNullOrEmpty(rule.value))
            {
                orderNoRule = Newtonsoft.Json.JsonConvert.DeserializeObject<RuleEntity>(rule.value);
            }
        }
        /// <summary>
        /// 单据上传跟新缓存的订单后缀;
        /// </summary>
        public static void ResetCurrentOrderNo(string ruleValue)
        {
            currentNo = 0;

            // An empty ruleValue keeps the cached rule.
            if (!String.IsNullOrEmpty(ruleValue))
            {
                orderNoRule = Newtonsoft.Json.JsonConvert.DeserializeObject<RuleEntity>(ruleValue);
            }
        }
    }

    public class CurrentOrderNoModel
    {
        public string cashierid { get; set; }
        public string orderno { get; set; }
    }

}
