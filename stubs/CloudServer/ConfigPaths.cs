// Stands in for the cloud platform's service-line, upload-token and configuration paths
// (EvderiaManager: Queryservicetel, GetDistributetoken, UploadConfigCenter, QueryConfigList,
// SaveConfigList; DataMatchingService's queryPosDeviceConfig and the device file
// it points to). Configurations are kept per shop, branch and code (device-level ones per device as
// well) as the POS saves them; each save raises the code's version.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    static class ConfigPaths
    {
        /// <summary>Configuration range of one device (rangetype 4); other ranges hold for the whole branch.</summary>
        const string DeviceRange = "4";

        public static void Register(Dictionary<string, Func<CloudRequest, JObject>> paths, CloudData data)
        {
            var configs = new List<JObject>();
            paths["zl.bs.srv.queryservicetel.v5/1.0.0/action"] = r => ServiceTel(r, data);
            paths["zl.bs.pos.file.distributetoken.v5/1.0.0/action"] = r => DistributeToken(r, data);
            paths["zl.bs.posms.config.upload.v5/1.0.0/action"] = r => UploadConfigCenter(r, data);
            paths["zl.bs.pos.configcloud.saveconfigList.v5/1.0.0/action"] = r => SaveConfigList(r, data, configs);
            paths["zl.bs.pos.configcloud.queryConfigList.v5/1.0.0/action"] = r => QueryConfigList(r, data, configs);
            paths["zl.bs.pos.posms.queryPosDeviceConfig.v5/1.0.0/action"] = r => PosDeviceConfig(r, data, configs);
            paths["standin/posdeviceconfig"] = r => PosDeviceFile(r, data, configs);
        }

        /// <summary>The service line of a server (or of an OEM site when isoem is "1") from the seed's servers.</summary>
        static JObject ServiceTel(CloudRequest req, CloudData data)
        {
            req.Need("servercode", "isoem", "oemcode", "applicationcode", "appcode", "_version");
            string code = req["isoem"] == "1" ? req["oemcode"] : req["servercode"];
            var server = (data.Seed["servers"] ?? new JArray()).Children<JObject>().FirstOrDefault(s => (string)s["servercode"] == code);
            if (server == null)
            {
                return CloudData.Fail("server.not.exists", "服务商不存在:" + code);
            }
            return CloudData.Ok(new JObject
            {
                ["customerservicetel"] = server["customerservicetel"],
                ["tel"] = server["tel"],
                ["servicebusinesstime"] = server["servicebusinesstime"],
                ["servername"] = server["servername"]
            });
        }

        /// <summary>A short-lived upload credential for the signed-in shop (the OSS stand-in stores what it is sent).</summary>
        static JObject DistributeToken(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "account_id", "appcode", "mt_shop_id", "_version");
            var s = data.SessionOf(req, "access_code");
            var token = new JObject
            {
                ["AccessKeyId"] = "STS." + s.Shop["shopcode"] + "." + Guid.NewGuid().ToString("N").Substring(0, 8),
                ["AccessKeySecret"] = Guid.NewGuid().ToString("N"),
                ["SecurityToken"] = Guid.NewGuid().ToString("N"),
                ["Expiration"] = CloudData.Now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss"),
                ["OsscallbackUrl"] = ""
            };
            data.Upload("distributetoken", new JObject { ["shopcode"] = s.Shop["shopcode"], ["AccessKeyId"] = token["AccessKeyId"] });
            return CloudData.Ok(token);
        }

        /// <summary>The POS's settings list (ConfigCenterEntity rows), kept as the device's latest report.</summary>
        static JObject UploadConfigCenter(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "deviceuniquecode", "configlist", "account_id", "appcode", "mt_shop_id", "_version");
            var s = data.SessionOf(req, "access_code");
            var list = JArray.Parse(req.Value("configlist"));
            data.Upload("configcenter", new JObject
            {
                ["shopcode"] = s.Shop["shopcode"],
                ["branchcode"] = s.Branch?["branchcode"],
                ["deviceuniquecode"] = req.Value("deviceuniquecode"),
                ["configlist"] = list
            });
            return CloudData.Ok(new JObject { ["count"] = list.Count });
        }

        /// <summary>Saves each item of configList for the shop and branch (and the device for rangetype 4); answers the new versions.</summary>
        static JObject SaveConfigList(CloudRequest req, CloudData data, List<JObject> configs)
        {
            req.Need("account_id", "appcode", "mt_shop_id", "configList", "rangetype", "branchcode", "servercode", "devicecode", "_version");
            var s = data.SessionOf(req, "mt_shop_id");
            string shopcode = (string)s.Shop["shopcode"], branchcode = req.Value("branchcode");
            if (CloudData.Branch(s.Shop, branchcode) == null)
            {
                return CloudData.Fail("branch.not.exists", "门店不存在:" + branchcode);
            }
            var saved = new JArray();
            foreach (var item in JArray.Parse(req.Value("configList")).Children<JObject>())
            {
                string code = (string)item["configcode"];
                if (string.IsNullOrEmpty(code) || item["configvalue"] == null)
                {
                    return CloudData.Fail("config.invalid", "配置编码或配置值为空");
                }
                string range = (string)item["rangetype"] ?? req["rangetype"];
                string device = range == DeviceRange ? ((string)item["devicecode"] ?? req["devicecode"]) : "";
                var row = configs.FirstOrDefault(c => (string)c["shopcode"] == shopcode && (string)c["branchcode"] == branchcode
                    && (string)c["configcode"] == code && (string)c["devicecode"] == device);
                if (row == null)
                {
                    configs.Add(row = new JObject
                    {
                        ["ID"] = (configs.Count + 1).ToString(),
                        ["configid"] = Guid.NewGuid().ToString("N"),
                        ["shopcode"] = shopcode,
                        ["branchcode"] = branchcode,
                        ["servercode"] = req["servercode"],
                        ["devicecode"] = device,
                        ["configcode"] = code,
                        ["version"] = "0",
                        ["createuser"] = s.User["username"],
                        ["createtime"] = CloudData.Now.ToString("yyyy-MM-dd HH:mm:ss")
                    });
                }
                row["rangetype"] = range;
                row["configvalue"] = item["configvalue"];
                row["extraparam"] = item["extraparam"] ?? "";
                row["version"] = (int.Parse((string)row["version"]) + 1).ToString();
                row["updateuser"] = s.User["username"];
                row["updatetime"] = CloudData.Now.ToString("yyyy-MM-dd HH:mm:ss");
                saved.Add(new JObject { ["configcode"] = code, ["version"] = row["version"] });
            }
            return CloudData.Ok(new JObject { ["list"] = saved });
        }

        /// <summary>The branch's configurations of a code ("" = all codes) that hold for the branch or for this device.</summary>
        static JObject QueryConfigList(CloudRequest req, CloudData data, List<JObject> configs)
        {
            req.Need("account_id", "appcode", "mt_shop_id", "configcode", "branchcode", "servercode", "devicecode", "rangetype", "_version");
            var s = data.SessionOf(req, "mt_shop_id");
            string code = req["configcode"] ?? "", device = req["devicecode"] ?? "";
            var list = configs.Where(c => (string)c["shopcode"] == (string)s.Shop["shopcode"] && (string)c["branchcode"] == req["branchcode"]
                && (code == "" || (string)c["configcode"] == code) && ((string)c["devicecode"] == "" || (string)c["devicecode"] == device));
            return CloudData.Ok(new JObject { ["list"] = new JArray(list) });
        }

        /// <summary>
        /// The devices a POS should take over: those it saved under device_setconfig, else the branch's
        /// preset devices of the seed (posdevices). isvalid "0" when there are none.
        /// </summary>
        static JObject PosDeviceConfig(CloudRequest req, CloudData data, List<JObject> configs)
        {
            req.Need("shopcode", "branchcode", "devicecode", "mt_shop_id", "account_id", "appcode", "_version");
            var s = data.SessionOf(req, "mt_shop_id");
            if ((string)s.Shop["shopcode"] != req["shopcode"])
            {
                return CloudData.Fail("shop.no.permission", "账号无此商户权限:" + req["shopcode"]);
            }
            bool any = Devices(s.Shop, req["branchcode"], req["devicecode"], configs).Count > 0;
            string url = "http://" + req.Headers["Host"] + "/standin/posdeviceconfig?mt_shop_id=" + s.Token
                + "&branchcode=" + req["branchcode"] + "&devicecode=" + Uri.EscapeDataString(req["devicecode"] ?? "");
            return CloudData.Ok(new JObject { ["isvalid"] = any ? "1" : "0", ["configurl"] = any ? url : "" });
        }

        /// <summary>The file configurl points to: a JSON list of DeviceInstance.</summary>
        static JObject PosDeviceFile(CloudRequest req, CloudData data, List<JObject> configs)
        {
            var s = data.SessionOf(req, "mt_shop_id");
            return new JObject { ["$body"] = Devices(s.Shop, req["branchcode"], req["devicecode"], configs) };
        }

        static JArray Devices(JObject shop, string branchcode, string devicecode, List<JObject> configs)
        {
            var saved = configs.FirstOrDefault(c => (string)c["shopcode"] == (string)shop["shopcode"] && (string)c["branchcode"] == branchcode
                && (string)c["configcode"] == "device_setconfig" && (string)c["devicecode"] == devicecode);
            if (saved != null)
            {
                // Saved as the POS stores it: devices by guid.
                return new JArray(JObject.Parse((string)saved["configvalue"]).Properties().Select(p => p.Value));
            }
            return new JArray((shop["posdevices"] ?? new JArray()).Children<JObject>().Where(d => (string)d["branchcode"] == branchcode));
        }
    }
}
