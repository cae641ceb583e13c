// Stands in for the cloud platform's device list of a branch's main and sub tills (J32: EvderiaManager
// QueryMainPosHistoryDeviceList, GetMainDeputyDeviceList, UpdateDeviceInfo), answered from the shop's "devices"
// of the seed (the cashier role a till chose at sign-in, selectbranch) and kept up to date by updateDevice:
//   device.queryDeviceBranchList   querymode MAIN_POS_HISTORY: the branch's tills that are or were its main till
//                                  (a main till that changed role keeps "mainuntil"), but the asking one
//                                  (devicefilter); otherwise the tills whose role is one of cashierrole ("1,2")
//   device.updateDevice            a till's name and role (a till not yet listed joins the branch); role "0"
//                                  unbinds it; a branch keeps one main till
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    static class MainPosPaths
    {
        public static void Register(Dictionary<string, Func<CloudRequest, JObject>> paths, CloudData data)
        {
            paths["zl.bs.urms.yxlpos.device.queryDeviceBranchList.v5/1.0.0/action"] = r => DeviceBranchList(r, data);
            paths["zl.bs.urms.yxlpos.device.updateDevice.v5/1.0.0/action"] = r => UpdateDevice(r, data);
        }

        /// <summary>The session's shop and the branch's tills.</summary>
        static IEnumerable<JObject> Devices(CloudRequest req, CloudData data, out JObject shop)
        {
            req.Need("access_code", "account_id", "appcode", "mt_shop_id", "branchcode", "_version");
            var session = data.SessionOf(req, "access_code", "mt_shop_id");
            shop = session.Shop ?? throw new CloudError("shop.not.selected", "未选择门店");
            string branchcode = req.Value("branchcode");
            return shop["devices"].Children<JObject>().Where(d => (string)d["branchcode"] == branchcode).ToList();
        }

        static JObject DeviceBranchList(CloudRequest req, CloudData data)
        {
            JObject shop;
            var devices = Devices(req, data, out shop);
            if (req["querymode"] == "MAIN_POS_HISTORY")
            {
                devices = devices.Where(d => ((string)d["cashierrole"] == "1" || d["mainuntil"] != null) && (string)d["deviceuniquecode"] != req["devicefilter"]);
            }
            else
            {
                var roles = (req["cashierrole"] ?? "").Split(',');
                devices = devices.Where(d => roles.Contains((string)d["cashierrole"] ?? "0"));
            }
            var list = new JArray(devices.Select(d => new JObject
            {
                ["uniquecode"] = d["deviceuniquecode"],
                ["devicename"] = d["devicename"],
                ["cashierrole"] = d["cashierrole"] ?? "0",
                ["status"] = d["status"],
                ["clientip"] = d["maincashierip"],
                ["updatetime"] = d["mainuntil"] ?? d["updatetime"] ?? d["registertime"]
            }));
            return CloudData.Ok(new JObject { ["list"] = list, ["totalRecords"] = list.Count });
        }

        static JObject UpdateDevice(CloudRequest req, CloudData data)
        {
            req.Need("cashierrole", "uniquecode", "devicename");
            JObject shop;
            var devices = Devices(req, data, out shop);
            string code = req.Value("uniquecode"), role = req.Value("cashierrole");
            var device = devices.FirstOrDefault(d => (string)d["deviceuniquecode"] == code);
            if (device == null)
            {
                // A till the platform has not met at a branch choice (a single-branch shop's sign-in) joins the list.
                device = new JObject { ["deviceuniquecode"] = code, ["devicetype"] = "1", ["branchcode"] = req.Value("branchcode"), ["status"] = "1" };
                ((JArray)shop["devices"]).Add(device);
            }
            if (role == "1" && devices.Any(d => (string)d["cashierrole"] == "1" && d != device))
            {
                return CloudData.Fail("main.cashier.device.already.exists", "该门店已有主收银设备");
            }
            string now = CloudData.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            if ((string)device["cashierrole"] == "1" && role != "1")
            {
                device["mainuntil"] = now;
            }
            device["cashierrole"] = role;
            if (!string.IsNullOrEmpty(req["devicename"]))
            {
                device["devicename"] = req["devicename"];
            }
            device["updatetime"] = now;
            return CloudData.Ok(null);
        }
    }
}
