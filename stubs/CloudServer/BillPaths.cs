// Stands in for the cloud platform's sale bill upload (EvderiaManager.SalebillUpload, and the older
// UploadSaleBill through Core.Responser): it keeps each bill the POS uploads, by ticket code, and
// refuses a bill it cannot take. standin/bills?shopcode=… shows the bills held for a shop, as the
// platform's back office lists them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    static class BillPaths
    {
        public static void Register(Dictionary<string, Func<CloudRequest, JObject>> paths, CloudData data)
        {
            paths["zl.bs.zl.pos.salebill.save.v5/1.0.0/action"] = r => SaveSaleBills(r, data);
            paths["standin/bills"] = r => CloudData.Ok(new JObject
            {
                ["list"] = new JArray((data.Uploads.TryGetValue("salebill", out var held) ? held.Children<JObject>() : Enumerable.Empty<JObject>())
                    .Where(b => (string)b["shopcode"] == r.Value("shopcode")))
            });
        }

        /// <summary>
        /// A form POST: salebills is the Base64 of the bills' JSON (UTF-8), sent as is. A bill must carry
        /// its ticket code, belong to the session's shop and be finished (orderstatus 10 paid or 20 pay
        /// failed); otherwise the whole upload is refused. A bill sent again replaces the one held.
        /// </summary>
        static JObject SaveSaleBills(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "salebills");
            var s = data.SessionOf(req, "access_code");
            if (req["mt_shop_id"] != null && req["mt_shop_id"] != s.Token)
            {
                throw new CloudError("token.invalid", "mt_shop_id与access_code不符");
            }
            JArray bills;
            try
            {
                bills = JArray.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(req.Value("salebills"))));
            }
            catch (Exception e) when (e is FormatException || e is JsonException)
            {
                throw new CloudError("param.invalid", "单据数据格式错误");
            }
            if (bills.Count == 0)
            {
                throw new CloudError("param.invalid", "单据为空");
            }
            foreach (var bill in bills.Children<JObject>())
            {
                if (string.IsNullOrEmpty((string)bill["ticketcode"]))
                {
                    throw new CloudError("param.missing", "单据缺少小票号");
                }
                if ((string)bill["shopcode"] != (string)s.Shop["shopcode"])
                {
                    throw new CloudError("shop.no.permission", "单据门店与登录门店不符:" + bill["ticketcode"]);
                }
                if ((string)bill["orderstatus"] != "10" && (string)bill["orderstatus"] != "20")
                {
                    throw new CloudError("bill.status.invalid", "单据状态不可上传:" + bill["ticketcode"] + " " + bill["orderstatus"]);
                }
            }
            JArray held;
            if (data.Uploads.TryGetValue("salebill", out held))
            {
                foreach (var old in held.Children<JObject>().Where(h => bills.Any(b => (string)b["ticketcode"] == (string)h["ticketcode"])).ToList())
                {
                    old.Remove();
                }
            }
            foreach (var bill in bills.Children<JObject>())
            {
                data.Upload("salebill", bill);
            }
            return CloudData.Ok(null);
        }
    }
}
