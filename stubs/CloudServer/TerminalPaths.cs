// Stands in for the platform's payment terminal paths (EvderiaManager: Terminalpay, QueryTerminalStatus,
// TerminalCancelOrder). The terminal is a device: a pay request is recorded and waits for the customer; no money
// moves. The customer's answer comes only through the admin paths standin/terminal/confirm (paid) and
// standin/terminal/refuse (not paid), each with the pay's apiordercode.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    static class TerminalPaths
    {
        /// <summary>Pay requests by apiordercode. orderstatus: 1 waiting for the customer, 5 paid, 6 refused, 8 closed unpaid, 9 refunded.</summary>
        static readonly Dictionary<string, JObject> Pays = new Dictionary<string, JObject>(StringComparer.Ordinal);
        static int trades;

        public static void Register(Dictionary<string, Func<CloudRequest, JObject>> paths, CloudData data)
        {
            paths["zl.bs.zl.pos.pay.terminalpay.v5/1.0.0/action"] = r => Pay(r, data);
            paths["zl.bs.zl.pos.pay.queryterminalstatus.v5/1.0.0/action"] = r => CloudData.Ok(Status(Find(r, data)));
            paths["zl.bs.posmsv5.pay.terminalcancelorder.v5/1.0.0/action"] = r => Cancel(r, data);
            paths["standin/terminal/confirm"] = r => Answer(r, "5");
            paths["standin/terminal/refuse"] = r => Answer(r, "6");
        }

        static JObject Pay(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "ticketcode", "apiordercode", "paytypecode", "payamount");
            var s = RestaurantPaths.Branch(req, data);
            string code = req.Value("apiordercode");
            if (Pays.ContainsKey(code))
            {
                return CloudData.Fail("apiordercode.repeat", "支付单号重复:" + code);
            }
            decimal amount;
            if (!decimal.TryParse(req["payamount"], NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || amount <= 0)
            {
                return CloudData.Fail("payamount.invalid", "支付金额错误:" + req["payamount"]);
            }
            var pay = new JObject
            {
                ["branchcode"] = s.Branch["branchcode"],
                ["ticketcode"] = req["ticketcode"],
                ["apiordercode"] = code,
                ["paytypecode"] = req["paytypecode"],
                ["paytypename"] = req["paytypename"],
                ["payamount"] = amount.ToString("0.00", CultureInfo.InvariantCulture),
                ["authcode"] = req["authcode"],
                ["orderstatus"] = "1",
                ["createtime"] = CloudData.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
            };
            Pays[code] = pay;
            data.Upload("terminalpay", pay);
            return CloudData.Ok(Status(pay));
        }

        /// <summary>The session's pay of that ticket and apiordercode.</summary>
        static JObject Find(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "appcode", "mt_shop_id", "ticketcode", "apiordercode");
            var s = RestaurantPaths.Branch(req, data);
            JObject pay;
            if (!Pays.TryGetValue(req.Value("apiordercode"), out pay) || (string)pay["ticketcode"] != req["ticketcode"] || (string)pay["branchcode"] != (string)s.Branch["branchcode"])
            {
                throw new CloudError("pay.not.exists", "支付单不存在:" + req["apiordercode"]);
            }
            return pay;
        }

        static JObject Status(JObject pay)
        {
            var status = new JObject
            {
                ["ticketcode"] = pay["ticketcode"],
                ["apiordercode"] = pay["apiordercode"],
                ["orderstatus"] = pay["orderstatus"],
                ["payamount"] = pay["payamount"]
            };
            if ((string)pay["orderstatus"] == "5")
            {
                foreach (var key in new[] { "ordercode", "payaccount", "tradeno", "balance", "subpaytypecode", "subpaytypename" })
                {
                    status[key] = pay[key];
                }
            }
            return status;
        }

        /// <summary>A pay still waiting is closed; a paid one is refunded.</summary>
        static JObject Cancel(CloudRequest req, CloudData data)
        {
            var pay = Find(req, data);
            string status = (string)pay["orderstatus"];
            if (status != "1" && status != "5")
            {
                return CloudData.Fail("pay.closed", "支付单已关闭");
            }
            pay["orderstatus"] = status == "5" ? "9" : "8";
            pay["cancelapiordercode"] = req["cancelapiordercode"];
            return CloudData.Ok(Status(pay));
        }

        /// <summary>The customer at the terminal: pays (5) or refuses (6) a waiting pay.</summary>
        static JObject Answer(CloudRequest req, string status)
        {
            JObject pay;
            if (!Pays.TryGetValue(req.Value("apiordercode"), out pay))
            {
                return CloudData.Fail("pay.not.exists", "支付单不存在:" + req["apiordercode"]);
            }
            if ((string)pay["orderstatus"] != "1")
            {
                return CloudData.Fail("pay.closed", "支付单不在等待支付");
            }
            pay["orderstatus"] = status;
            if (status == "5")
            {
                string trade = CloudData.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + (++trades).ToString("D4", CultureInfo.InvariantCulture);
                pay["ordercode"] = "PO" + trade;
                pay["tradeno"] = "TR" + trade;
                pay["payaccount"] = req["payaccount"] ?? "customer";
                pay["balance"] = "0.00";
                pay["subpaytypecode"] = pay["paytypecode"];
                pay["subpaytypename"] = pay["paytypename"];
            }
            return CloudData.Ok(Status(pay));
        }
    }
}
