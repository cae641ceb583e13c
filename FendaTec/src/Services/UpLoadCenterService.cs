/*
 * Handles "uploadConfigCenter" by gathering local configuration into one flat list of
 * ConfigCenterEntity records and sending it to the config center. The list holds device records
 * first, then printer-model records, then settings. Each record pairs a code and a name with a
 * JSON value. The whole list is serialized and passed to EvderiaManager.UploadConfigCenter, and
 * the call's success mirrors that upload's result.
 */
using System.Collections.Generic;
using FendaTec.Config;
using FendaTec.Core.InterFaces;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;
using FendaTec.Device;
using FendaTec.Actions;
using Newtonsoft.Json;
using FendaTec.Enums;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "uploadConfigCenter")]
    public class UploadCenterService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult UploadConfigCenter(dynamic obj)
        {
            var result = new ServiceResult();
            List<ConfigCenterEntity> configCenterList = new List<ConfigCenterEntity>();
            configCenterList.AddRange(GetDeviceList());
            configCenterList.AddRange(GetPrintModels());
            configCenterList.AddRange(GetSettings());

            var setting = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            // The list is serialized with default settings, but each configvalue inside it is
            // already a JSON string.
            var configCenterStr = JsonConvert.SerializeObject(configCenterList);
            var response = new EvderiaManager().UploadConfigCenter(configCenterStr);
            // Only IsSuccess is copied from the upload response; no data or error text is passed
            // on.
            result.IsSuccess = response.IsSuccess;
            return result;
        }
        /// <summary>
        /// Builds one record per registered device. The numeric devicetype picks both the code and
        /// the name, through two separate enums.
        /// </summary>
        public List<ConfigCenterEntity> GetDeviceList()
        {
            var list = new List<ConfigCenterEntity>();
            var devicelist = RootFac.Root.GetService<ILinkMaps>().GetDeviceList();
            var setting = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            devicelist.ForEach(i =>
            {
                var configCenter = new ConfigCenterEntity()
                {
                    configcode = ((DeviceConfigcodeEnums)int.Parse(i.devicetype)).ToString(),
                    configname = ((DeviceConfignameEnums)int.Parse(i.devicetype)).ToString(),
                    configvalue = JsonConvert.SerializeObject(i, Formatting.None, setting)
                };
                list.Add(configCenter);
            });
            return list;
        }
        /// <summary>
        /// Fetches all printer models, passing empty id arrays and empty strings so that no filter
        /// is applied.
        /// </summary>
        public List<ConfigCenterEntity> GetPrintModels()
        {
            var list = new List<ConfigCenterEntity>();
            var printModelController = new PrinterModelController();
            var printlist = printModelController.GetPrinterModels(new string[0], new string[0], "", "");
            var setting = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            printlist.ForEach(i =>
            {
                var modelType = (PrintModelConfigcodeEnums)int.Parse(i.modeltype);
                // Reads the ConfigCenterAttribute on the enum member that matches the model type.
                var codessss = modelType.GetType().GetField(modelType.ToString()).GetCustomAttributes(typeof(ConfigCenterAttribute), true);
                // Only model types whose enum member carries that attribute are uploaded; others
                // are skipped silently.
                if (codessss.Length > 0)
                {
                    var configCenter = new ConfigCenterEntity()
                    {
                        configcode = modelType.ToString(),
                        configname = ((ConfigCenterAttribute)codessss[0]).value,
                        configvalue = JsonConvert.SerializeObject(new { i.model, i.modeltype, i.barcodestyle }, Formatting.None, setting)
                    };
                    list.Add(configCenter);
                }
            });
            return list;
        }
        /// <summary>
        /// Settings already come from ILinkMaps as ConfigCenterEntity records, so they are returned
        /// as they are.
        /// </summary>
        public List<ConfigCenterEntity> GetSettings()
        {
            var list = RootFac.Root.GetService<ILinkMaps>().GetSettings();
            return list;
        }
    }
}
