// Stands in for the cloud platform's print template paths: the template download of the data load
// (EvderiaManager.QueryByModeltyp, read by Hardware QueryModelsAndCover) and the single template
// that setprintermodel fetches (EvderiaManager.QueryTemplate). Templates are the shop's
// "printmodels" of the seed (seed.print.json). Both arrive through HttpHelper.Get.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    static class PrintPaths
    {
        public static void Register(Dictionary<string, Func<CloudRequest, JObject>> paths, CloudData data)
        {
            paths["zl.bs.pos.urmsv5.datadownload.modellist.v5/1.0.0/action"] = r => ModelList(r, data);
            paths["zl.bs.pos.mt.model.modelinfo.v5/1.0.0/action"] = r => ModelInfo(r, data);
        }

        static IEnumerable<JObject> Models(JObject shop)
        {
            return (shop["printmodels"] ?? new JArray()).Children<JObject>();
        }

        /// <summary>
        /// The shop's templates changed since lastrequesttime (milliseconds; empty: all of them),
        /// the ids of all its templates, and the pictures of the templates sent.
        /// </summary>
        static JObject ModelList(CloudRequest req, CloudData data)
        {
            req.Need("branchcode", "lastrequesttime", "access_code", "account_id", "appcode", "mt_shop_id", "modeltype", "_version");
            var session = data.SessionOf(req, "access_code", "mt_shop_id");
            string since = req["lastrequesttime"];
            var types = req["modeltype"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var all = Models(session.Shop).Where(m => types.Length == 0 || types.Contains((string)m["modeltype"])).ToList();
            var sent = all.Where(m => since == "" || long.Parse(CloudData.Millis((string)m["updatetime"])) > long.Parse(since, CultureInfo.InvariantCulture)).ToList();
            var list = new JArray(sent.Select(m =>
            {
                var model = (JObject)m.DeepClone();
                model.Remove("picurl");
                model["updatetime"] = CloudData.Millis((string)m["updatetime"]);
                return model;
            }));
            var pics = new JArray(sent.Where(m => m["picurl"] != null).Select(m => new JObject { ["guid"] = m["guid"], ["picurl"] = m["picurl"] }));
            return CloudData.Ok(new JObject
            {
                ["modellist"] = list,
                ["allmodelid"] = new JArray(all.Select(m => m["id"])),
                ["modelpiclist"] = pics,
                ["lastrequesttime"] = DateTimeOffset.Now.Add(CloudData.ClockOffset).ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture),
            });
        }

        /// <summary>One template of the shop by its code, in the platform's field names.</summary>
        static JObject ModelInfo(CloudRequest req, CloudData data)
        {
            req.Need("modelcode", "source", "account_id", "mt_shop_id", "appcode", "_version");
            var session = data.SessionOf(req, "mt_shop_id");
            var m = Models(session.Shop).FirstOrDefault(x => (string)x["guid"] == req["modelcode"]);
            if (m == null)
            {
                throw new CloudError("model.not.exists", "模板不存在:" + req["modelcode"]);
            }
            return CloudData.Ok(new JObject
            {
                ["id"] = m["id"],
                ["modeltype"] = m["modeltype"],
                ["modelcode"] = m["guid"],
                ["applybranch"] = m["applybranch"],
                ["pagewidth"] = m["pagewidth"],
                ["modelname"] = m["name"],
                ["model"] = m["model"],
                ["isopen"] = m["status"],
                ["industryid"] = session.Shop["industryid"],
                ["updatetime"] = CloudData.Millis((string)m["updatetime"]),
                ["source"] = req["source"],
                ["barcodestyle"] = m["barcodestyle"],
                ["drivertype"] = m["drivertype"],
                ["modelclass"] = m["modelclass"],
            });
        }
    }
}
