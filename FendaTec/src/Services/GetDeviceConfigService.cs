/*
 * Returns the device communication configuration, preferring a fresh online copy and otherwise the
 * one held by the registered ILinkMaps service. GetConfigOnline fetches JSON through
 * EvderiaManager, checks both the transport result and the payload's own success flag, then keeps
 * only the entries flagged iswindows "1" at each nesting level. It saves the filtered list through
 * ILinkMaps and returns it. Any failure is logged and turned into null, which is the signal
 * GetDeviceConfig uses to fall back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;
using Newtonsoft.Json;
using FendaTec.Core.InterFaces;

namespace FendaTec.Services
{
    /// <summary>
    /// 获取通讯配置
    /// </summary>
    [ServiceMapper(Mapper = "getDeviceConfig")]
    public class GetDeviceConfigService : ServiceSupplyLogic
    {
        private EvderiaManager evderia;
        [ServiceMethodExecuter]
        public ServiceResult GetDeviceConfig(object obj)
        {
            List<DeviceConfigEntity> consigngrouplist = GetConfigOnline();
            // Only null triggers the fallback; an online response that filters down to an empty
            // list is returned as is.
            if (consigngrouplist==null)
            {
                consigngrouplist = RootFac.Root.GetService<ILinkMaps>().GetDeviceConfig();
            }
            var sr = new ServiceResult()
            {
                Data = new { consigngrouplist = consigngrouplist },
                IsSuccess = true
            };
            return sr;
        }
        public List<DeviceConfigEntity> GetConfigOnline()
        {
            try
            {
                var result = new EvderiaManager().GetDeviceConfig();

                if (!result.IsSuccess)
                {
                    // Throwing here routes failures into the catch below, so the caller sees null
                    // and uses the stored configuration.
                    throw new Exception(result.ErrorMessge.ToString());
                }
                dynamic resultObject = JsonConvert.DeserializeObject(result.Result);
                // The flag is compared as text, so a JSON value of either 1 or "1" counts as
                // success.
                if (!("1".Equals(resultObject.success.ToString())))
                {

                    throw new Exception(resultObject.errorMsg.ToString());
                }
                // data must be a JSON array, and each element's config property holds JSON that is
                // deserialized a second time below.
                var groupliststr = (List<Object>)resultObject.data.ToObject<List<Object>>();
                List<DeviceConfigEntity> lst = new List<DeviceConfigEntity>();
                groupliststr.ForEach(i =>
                {
                    DeviceConfigEntity groupInfo = JsonConvert.DeserializeObject<DeviceConfigEntity>(
                                   ((dynamic)i).config.ToString());
                    //过滤配置
                    if (!"1".Equals(groupInfo.iswindows))
                    {
                        // Groups not flagged "1" are left out of the result entirely, not just
                        // emptied.
                        return;
                    }
                    //对每一项设备的设置进行过滤
                    groupInfo.configvalue = groupInfo.configvalue.FindAll(dev => dev.iswindows == "1").ToList();
                    groupInfo.configvalue.ForEach(c =>
                    {
                        if (c.brand != null)
                        {
                            c.brand = c.brand.FindAll(brand => brand.iswindows == "1").ToList();
                            c.brand.ForEach(brand =>
                            {
                                if (brand.weightmode != null)
                                {
                                    brand.weightmode = brand.weightmode.FindAll(mode => mode.iswindows == "1").ToList();
                                }
                            });
                        }
                        if (c.barcodestyle != null)
                        {
                            c.barcodestyle = c.barcodestyle.FindAll(brand => brand.iswindows == "1").ToList();
                        }
                        if (c.brandmodel != null)
                        {
                            c.brandmodel = c.brandmodel.FindAll(brand => brand.iswindows == "1").ToList();
                        }
                    });
                    lst.Add(groupInfo);
                });
                // Saving happens only after every group parsed, so an error in any group skips the
                // save and yields null.
                RootFac.Root.GetService<ILinkMaps>().SaveDeviceConfig(lst);
                return lst;
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetConfigOnline err", ex);
            }
            return null;
        }
    }
}
