// Stands in for the cloud platform's shift handover paths (EvderiaManager.PostSavechangedutynew,
// QueryChangeDutyData): it keeps each handover the POS uploads, by shift code, and answers the
// query of a shift from the handovers it holds for it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    static class DutyPaths
    {
        public static void Register(Dictionary<string, Func<CloudRequest, JObject>> paths, CloudData data)
        {
            paths["zl.bs.zl.pos.bill.savechangedutynew.v5/1.0.0/action"] = r => SaveChangeDuty(r, data);
            paths["zl.bs.pos.changeduty.querychangedutydata.v5/1.0.0/action"] = r => QueryChangeDutyData(r, data);
        }

        /// <summary>
        /// A form POST: saleorders is the handover list as the POS keeps it (DutyEntity.dutyjson; older
        /// versions sent {body:[…]}), changedutyshopcode the shift code it closes. A handover sent again
        /// for the same shift and cashier replaces the one held.
        /// </summary>
        static JObject SaveChangeDuty(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "saleorders", "changedutyshopcode", "account_id", "appcode", "mt_shop_id", "_version");
            var s = data.SessionOf(req, "mt_shop_id");
            string code = req.Value("changedutyshopcode");
            JToken orders;
            try
            {
                orders = JToken.Parse(req.Value("saleorders"));
            }
            catch (JsonException)
            {
                throw new CloudError("param.invalid", "交班数据格式错误");
            }
            var list = orders as JArray ?? orders["body"] as JArray;
            if (list == null || list.Count == 0)
            {
                throw new CloudError("param.invalid", "交班数据为空");
            }
            foreach (var duty in list.Children<JObject>())
            {
                if ((string)duty["shopcode"] != (string)s.Shop["shopcode"])
                {
                    throw new CloudError("shop.no.permission", "交班门店与登录门店不符:" + duty["shopcode"]);
                }
            }
            JArray held;
            if (data.Uploads.TryGetValue("changeduty", out held))
            {
                foreach (var old in held.Children<JObject>().Where(d => (string)d["changedutyshopcode"] == code && list.Any(n => (string)n["cashierid"] == (string)d["cashierid"])).ToList())
                {
                    old.Remove();
                }
            }
            string now = new DateTimeOffset(CloudData.Now).ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture);
            foreach (var duty in list.Children<JObject>())
            {
                var kept = (JObject)duty.DeepClone();
                kept["changedutyshopcode"] = code;
                kept["uploadtime"] = now;
                data.Upload("changeduty", kept);
            }
            return CloudData.Ok(null);
        }

        /// <summary>
        /// The platform's figures of one shift (changedutycode) of the shop, branch and cashier: the
        /// order types, pay types and goods of the handovers held for it, stamped with the time of the
        /// latest (currentdate, milliseconds); "0" when it holds none.
        /// </summary>
        static JObject QueryChangeDutyData(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "deviceuniquecode", "shopcode", "changedutyshopcode", "branchcode", "cashierid", "changedutycode", "account_id", "appcode", "mt_shop_id", "_version");
            var s = data.SessionOf(req, "mt_shop_id");
            if (req["shopcode"] != (string)s.Shop["shopcode"])
            {
                throw new CloudError("shop.no.permission", "门店与登录门店不符:" + req["shopcode"]);
            }
            JArray held;
            var duties = (data.Uploads.TryGetValue("changeduty", out held) ? held.Children<JObject>() : Enumerable.Empty<JObject>())
                .Where(d => (string)d["changedutyshopcode"] == req.Value("changedutycode") && (string)d["shopcode"] == req["shopcode"]
                    && (string)d["branchcode"] == req["branchcode"] && (string)d["cashierid"] == req["cashierid"]).ToList();
            return CloudData.Ok(new JObject
            {
                ["currentdate"] = duties.Count == 0 ? "0" : duties.Max(d => long.Parse((string)d["uploadtime"], CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture),
                ["countdetail"] = new JArray(duties.SelectMany(d => d["countdetail"] ?? new JArray())),
                ["paydetail"] = new JArray(duties.SelectMany(d => d["paydetail"] ?? new JArray())),
                ["skulist"] = new JArray(duties.SelectMany(d => d["skulist"] ?? new JArray()))
            });
        }
    }
}
