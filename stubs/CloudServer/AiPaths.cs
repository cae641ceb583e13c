// Stands in for the cloud platform's AI paths (EvderiaManager: GetPreConguration, SaveAIStudyData): the AI
// setting the back office keeps for each device of a shop (channel, activation code, service provider),
// seeded from seed.ai.json ("aidevices" of a shop), and the study data the POS uploads. The back office's
// page that sets a device's AI is the stand-in path standin/ai/setdevice.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    static class AiPaths
    {
        public static void Register(Dictionary<string, Func<CloudRequest, JObject>> paths, CloudData data)
        {
            paths["zl.bs.pos.equipmentai.detail.v5/1.0.0/action"] = r => Detail(r, data);
            paths["zl.bs.posmsv5.ai.setting.save.v5/1.0.0/action"] = r => SaveStudyData(r, data);
            paths["standin/ai/setdevice"] = r => SetDevice(r, data);
        }

        static JArray Devices(JObject shop)
        {
            if (!(shop["aidevices"] is JArray list))
                shop["aidevices"] = list = new JArray();
            return list;
        }

        /// <summary>The device's AI setting; a device the back office set nothing for has channelconfig 0.</summary>
        static JObject Detail(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "shopcode", "equipmentid", "account_id", "mt_shop_id", "appcode");
            var s = data.SessionOf(req, "access_code", "mt_shop_id");
            string equipmentid = req.Value("equipmentid");
            var device = Devices(s.Shop).Children<JObject>().FirstOrDefault(d => (string)d["equipmentid"] == equipmentid);
            return CloudData.Ok(device ?? new JObject { ["equipmentid"] = equipmentid, ["channelconfig"] = 0 });
        }

        /// <summary>Study data as Base64 of the engine's data, whose MD5 comes with it.</summary>
        static JObject SaveStudyData(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "account_id", "appcode", "mt_shop_id", "deviceid", "aichannelcode", "studyData", "studyDataMd5");
            var s = data.SessionOf(req, "access_code", "mt_shop_id");
            byte[] study;
            try
            {
                study = Convert.FromBase64String(req["studyData"]);
            }
            catch (FormatException)
            {
                return CloudData.Fail("studydata.invalid", "学习数据格式错误");
            }
            using (var md5 = MD5.Create())
            {
                var sum = string.Concat(md5.ComputeHash(study).Select(b => b.ToString("x2")));
                if (!string.Equals(sum, req["studyDataMd5"], StringComparison.OrdinalIgnoreCase))
                    return CloudData.Fail("studydata.md5", "学习数据校验失败");
            }
            data.Upload("aistudydata", new JObject
            {
                ["shopcode"] = s.Shop["shopcode"],
                ["deviceid"] = req["deviceid"],
                ["aichannelcode"] = req["aichannelcode"],
                ["studyData"] = Encoding.UTF8.GetString(study)
            });
            return CloudData.Ok(null);
        }

        /// <summary>The back office sets a device's AI: shopcode, equipmentid and the setting's fields.</summary>
        static JObject SetDevice(CloudRequest req, CloudData data)
        {
            var shop = data.Shop(req.Value("shopcode"));
            if (shop == null)
                return CloudData.Fail("shop.not.exists", "商户不存在:" + req["shopcode"]);
            var list = Devices(shop);
            var device = list.Children<JObject>().FirstOrDefault(d => (string)d["equipmentid"] == req.Value("equipmentid"));
            if (device == null)
                list.Add(device = new JObject { ["equipmentid"] = req["equipmentid"] });
            foreach (var key in new[] { "aichannelcode", "aichannelname", "aiactivationcode", "servercode", "servertel", "servername", "poscode" })
                if (req[key] != null)
                    device[key] = req[key];
            device["channelconfig"] = int.Parse(req["channelconfig"] ?? "1");
            return CloudData.Ok(device);
        }
    }
}
