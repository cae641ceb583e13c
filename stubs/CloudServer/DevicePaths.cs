// Stands in for the cloud platform's device configuration (EvderiaManager.GetDeviceConfig, read by the
// getDeviceConfig service): the device types, brands and modes the back office offers this shop's tills,
// from the seed's shop "deviceconfigs" (seed.devices.json). Each group goes out as {config: "<group as JSON
// text>"}, the form the POS parses.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    static class DevicePaths
    {
        public static void Register(Dictionary<string, Func<CloudRequest, JObject>> paths, CloudData data)
        {
            paths["zl.bs.posms.config.getposrelateddeviceconfigs.v5/1.0.0/action"] = r => DeviceConfigs(r, data);
        }

        static JObject DeviceConfigs(CloudRequest req, CloudData data)
        {
            req.Need("access_code", "deviceuniquecode", "appcode", "mt_shop_id");
            var session = data.SessionOf(req, "access_code", "mt_shop_id");
            if (session.Shop == null)
            {
                return CloudData.Fail("shop.not.selected", "未选择门店");
            }
            var groups = (session.Shop["deviceconfigs"] ?? new JArray()).Children<JObject>();
            return CloudData.Ok(new JArray(groups.Select(g => new JObject { ["config"] = g.ToString(Formatting.None) })));
        }
    }
}
