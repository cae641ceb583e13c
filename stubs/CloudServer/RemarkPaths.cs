// Stands in for the cloud platform's configuration upload (EvderiaManager.SaveConfigList), which
// carries the bill and SKU remark settings (ConfigInfoService.UpdateConfig): it keeps each config
// code's value per shop, branch and device range and versions it.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    static class RemarkPaths
    {
        public static void Register(Dictionary<string, Func<CloudRequest, JObject>> paths, CloudData data)
        {
            paths["zl.bs.pos.configcloud.saveconfigList.v5/1.0.0/action"] = r => SaveConfigList(r, data);
        }

        /// <summary>
        /// A PostInfo JSON: configList is the JSON text of [{configcode, configvalue, version, devicecode,
        /// rangetype, extraparam}]. An item sent with a version other than the one held was changed
        /// elsewhere meanwhile and is refused; each kept item gets the next version, answered as
        /// data.list [{configcode, version}].
        /// </summary>
        static JObject SaveConfigList(CloudRequest req, CloudData data)
        {
            req.Need("account_id", "appcode", "mt_shop_id", "configList", "rangetype", "branchcode", "servercode", "devicecode", "_version");
            var s = data.SessionOf(req, "mt_shop_id");
            JArray items;
            try
            {
                items = JArray.Parse(req.Value("configList"));
            }
            catch (JsonException)
            {
                throw new CloudError("param.invalid", "参数列表格式错误");
            }
            if (data.Seed["configs"] == null)
            {
                data.Seed["configs"] = new JObject();
            }
            var configs = (JObject)data.Seed["configs"];
            var answer = new JArray();
            foreach (var item in items.Children<JObject>())
            {
                string code = (string)item["configcode"];
                if (string.IsNullOrEmpty(code))
                {
                    throw new CloudError("param.missing", "缺少参数:configcode");
                }
                string range = (string)item["rangetype"] ?? req["rangetype"];
                string key = s.Shop["shopcode"] + "/" + (range == "4" ? req["branchcode"] + "/" + ((string)item["devicecode"] ?? req["devicecode"]) : range == "3" ? req["branchcode"] : "") + "/" + code;
                var held = (JObject)configs[key];
                string sent = (string)item["version"];
                if (held != null && !string.IsNullOrEmpty(sent) && sent != (string)held["version"])
                {
                    throw new CloudError("config.version.expired", "参数已被修改，请同步后重试:" + code);
                }
                var kept = (JObject)item.DeepClone();
                kept["version"] = (held == null ? 1 : int.Parse((string)held["version"], CultureInfo.InvariantCulture) + 1).ToString(CultureInfo.InvariantCulture);
                configs[key] = kept;
                answer.Add(new JObject { ["configcode"] = code, ["version"] = kept["version"] });
            }
            return CloudData.Ok(new JObject { ["list"] = answer });
        }
    }
}
