/*
 * Restores local settings through the ILinkMaps service. It resets either only the shortcut keys
 * named in resetkeys or the whole settings group named by type. After either reset it uploads the
 * system and device local-key config entries.
 */
using System.Collections.Generic;
using FendaTec.Bizlogic;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Common
{    /// <summary>
     /// 传入指定的key恢复部分设置,不传key恢复全部设置.
     /// </summary>
    [FendaTec.Actions.ServiceMapper(Mapper = "resetLocalSettings")]
    public class ResetLocalSettingsService : FendaTec.Actions.ServiceSupplyLogic
    {
        [FendaTec.Actions.ServiceMethodExecuter]
        public FendaTec.Entity.ServiceResult ResetLocalSettings(dynamic obj)
        {
            string settingType = obj.type;
            // A null resetkeys becomes an empty list, which falls through to the type-based reset
            // below.
            List<string> reKeys = obj.resetkeys == null ? new List<string>() : (obj.resetkeys).ToObject<List<string>>();

            var upLoadKeys = new List<string>();
            // A non-empty key list takes priority and type is never checked, so a request with
            // type null and resetkeys ["a"] still succeeds.
            if (reKeys.Count > 0)
            {
                RootFac.Root.GetService<ILinkMaps>().ResetShortcutKeyPart(reKeys);
                upLoadKeys.Add(ConfigType.SystemConfigTypeLocalKeys.ToString());
                upLoadKeys.Add(ConfigType.DeviceConfigTypeLocalKeys.ToString());
                new FendaTec.Bizlogic.ConfigInfoService().UploadConfig(upLoadKeys);
                return new FendaTec.Entity.ServiceResult
                {
                    IsSuccess = true
                };
            }

            // Reached only when there are no keys. An empty or missing type fails before anything
            // is reset or uploaded.
            if (string.IsNullOrEmpty(settingType))
            {
                return new FendaTec.Entity.ServiceResult
                {
                    IsSuccess = false,
                    ErrorMessge = "类型为空或不存在"
                };
            }

            RootFac.Root.GetService<ILinkMaps>().ResetSetting(settingType);
            upLoadKeys.Add(ConfigType.SystemConfigTypeLocalKeys.ToString());
            upLoadKeys.Add(ConfigType.DeviceConfigTypeLocalKeys.ToString());
            new FendaTec.Bizlogic.ConfigInfoService().UploadConfig(upLoadKeys);
            // Unlike the partial-reset result, this one carries an empty Data object.
            return new FendaTec.Entity.ServiceResult
            {
                Data = new object(),
                IsSuccess = true
            };
        }
    }
}
