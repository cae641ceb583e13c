/*
 * Handles a request to add or edit a device. The dynamic payload becomes a DeviceInstance, and one
 * brand may first need an SDK package fetched and unpacked. DeviceFactory then checks capacity and
 * port clashes, and the barcode style is validated. A new device gets a GUID and must connect
 * through SetDevice before it is stored. An edited device goes through EditDevice and is stored
 * whatever the result, with isopen set to "1" or "0". Each stored outcome is written to ILinkMaps
 * and then sent by ConfigInfoService.UploadDeviceConfig, while errors inside the try are logged
 * and turned into a connection-failed result.
 */
using System;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Device;
using FendaTec.Entity;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.Utils;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;
using System.Linq;

namespace FendaTec.Services
{
    public class AddOrEditDeviceService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult AddOrEditDevice(dynamic obj)
        {

                // This conversion runs outside the try, so a payload that cannot map to
                // DeviceInstance throws to the caller instead of reaching the catch below.
                DeviceInstance devicemodel = obj.ToObject<DeviceInstance>();
            try
            {
                #region 海信硬接组件下载
                // The SDK setup runs only for the matching brand and only while this folder is
                // missing. The folder is created before any download, so once it exists the whole
                // block is skipped on later calls, whatever happened inside it.
                string copyToPath = @"C:\Hisense\HTPosSDK";
                if (obj.brand == "Hisense" && !Directory.Exists(copyToPath))
                {
                    Directory.CreateDirectory(copyToPath);
                    string fileUrl = "http://downloads.example/windows/Dll/Hisense.zip";
                    // The archive is kept in the executable's folder. If Hisense.zip is already
                    // there, the download, extraction and copy are all skipped.
                    string fileFolder = Path.Combine(Application.StartupPath);
                    if (!File.Exists(Path.Combine(fileFolder, "Hisense.zip")))
                    {
                        string destPath = Path.Combine(fileFolder, "Hisense.zip");
                        if (!File.Exists(destPath))
                        {
                            File.Create(destPath).Close();
                        }
                        // When the download fails, the error is logged and a failure naming the
                        // DeviceConfignameEnums member for devicetype is returned. If devicetype
                        // is not numeric, int.Parse throws and the catch handles it.
                        if (!FileHelper.HttpDownload(fileUrl, destPath))
                        {
                            LogHelper.Error(fileUrl + "下载异常", new Exception(fileUrl + "下载异常"));
                            return new ServiceResult()
                            {
                                IsSuccess = false,
                                ErrorMessge = string.Format($"{(DeviceConfignameEnums) int.Parse(obj.devicetype)}组件下载失败")
                            };
                        }
                        // The archive is extracted beside the executable. Only the top-level files
                        // of its HTPosSDK folder are copied into copyToPath, because GetFiles is
                        // not recursive, and existing files are overwritten.
                        FileHelper.NewUnZip(destPath, fileFolder);
                        string extractPath = fileFolder + @"\Hisense\HTPosSDK";
                        if (Directory.Exists(extractPath))
                        {
                            Directory.GetFiles(extractPath).ToList().ForEach(i =>
                            {
                                var to = Path.Combine(copyToPath, Path.GetFileName(i));
                                File.Copy(i, to, true);
                            });
                        }
                    }
                }
                #endregion
                DeviceFactory df = new DeviceFactory();

                int checkDevice;
                // CheckDevice returns -1 for the device limit being reached and 0 for a device
                // already on the same port. Any other value lets the request continue.
                if ((checkDevice = df.CheckDevice(devicemodel)) == -1)
                {
                    return new ServiceResult(){IsSuccess = false,ErrorMessge = "新增设备达到上限"};
                }
                else if (checkDevice == 0)
                {
                    return new ServiceResult(){IsSuccess = false,ErrorMessge = "相同端口设备已存在"};
                }
                // A null or empty guid marks an add, and anything else marks an edit of an
                // existing device.
                bool isNew = string.IsNullOrEmpty(devicemodel.guid);
                // One timestamp is taken here and reused for createtime and updatetime, so both
                // get the same value on an add.
                string now = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString();
                //condition barcodestyle 
                if (!string.IsNullOrEmpty(devicemodel.barcodestyle) && !ResolveBarStyle(devicemodel.barcodestyle))
                {
                    return new ServiceResult(){IsSuccess = false,ErrorMessge = "此标识位已被其他条码占用，请更改！"};
                }
                if (isNew)
                {
                    // The new GUID is set before SetDevice receives the model and is returned in
                    // Data on success.
                    devicemodel.guid = Guid.NewGuid().ToString();
                    bool _bo = df.SetDevice(devicemodel);
                    // A failed connection returns here, before anything is written to ILinkMaps or
                    // uploaded.
                    if (!_bo)
                    {
                        return new ServiceResult()
                        {
                            IsSuccess = false,
                            ErrorMessge = string.Format($"{((DeviceConfignameEnums) int.Parse(devicemodel.devicetype))}连接失败")
                        };
                    }
                    // createtime is set only on this add path, so an edit keeps whatever value the
                    // payload carries.
                    devicemodel.createtime = now;
                    devicemodel.isopen = "1";
                    //condition barcodestyle 
                    if (!string.IsNullOrEmpty(devicemodel.barcodestyle))
                    {
                        // The style is registered under the device's name, and only after the
                        // connection succeeded.
                        RootFac.Root.GetService<ILinkMaps>().AddBarcodestyle(BarcodeResolver.Resolvestyle(devicemodel.name, devicemodel.barcodestyle));
                    }

                    devicemodel.updatetime = now;
                    // The instance is stored before the config upload so that the upload can see
                    // it.
                    RootFac.Root.GetService<ILinkMaps>().AddOrUpdateInstance(devicemodel);
                    new ConfigInfoService().UploadDeviceConfig();
                    return new ServiceResult()
                    {
                        Data = new { guid = devicemodel.guid },
                        IsSuccess = true,
                        ErrorMessge = string.Format($"{(DeviceConfignameEnums) int.Parse(devicemodel.devicetype)}连接成功")
                    };

                }
                else
                {
                    //编辑情况

                    bool _bo = df.EditDevice(devicemodel);
                    
                    //condition barcodestyle 
                    if (!string.IsNullOrEmpty(devicemodel.barcodestyle))
                    {
                        // On the edit path the style is registered before EditDevice's result is
                        // checked, so it is kept even if the edit fails.
                        RootFac.Root.GetService<ILinkMaps>().AddBarcodestyle(BarcodeResolver.Resolvestyle(devicemodel.name, devicemodel.barcodestyle));
                    }

                    if (_bo)
                    {
                        // A successful edit reopens the device and refreshes updatetime before it
                        // is stored.
                        devicemodel.isopen = "1";
                        devicemodel.updatetime = now;
                    
                        RootFac.Root.GetService<ILinkMaps>().AddOrUpdateInstance(devicemodel);
                        new ConfigInfoService().UploadDeviceConfig();
                        return new ServiceResult()
                        {
                            Data = new { guid = devicemodel.guid },
                            IsSuccess = true,
                            ErrorMessge = string.Format($"{(DeviceConfignameEnums) int.Parse(devicemodel.devicetype)}连接成功")
                        };
                    }
                    else
                    {
                        // A failed edit is still stored, but with isopen "0". Its result keeps
                        // IsSuccess true and carries the connection-failed text in ErrorMessge, so
                        // callers that branch on IsSuccess treat it as success.
                        devicemodel.isopen = "0";
                        devicemodel.updatetime = now;
                        RootFac.Root.GetService<ILinkMaps>().AddOrUpdateInstance(devicemodel);
                        new ConfigInfoService().UploadDeviceConfig();
                        return new ServiceResult()
                        {
                            Data = new { guid = devicemodel.guid },
                            IsSuccess = true,
                            ErrorMessge = string.Format($"{(DeviceConfignameEnums) int.Parse(devicemodel.devicetype)}连接失败")
                        };
                    }
                }
            }
            catch (Exception e)
            {
                // After logging, control falls through to the generic failure below.
                LogHelper.Error("AddOrEditDevice err", e);
            }
        
            // This return is outside the try, so a non-numeric devicetype makes int.Parse throw
            // out of the method.
            return new ServiceResult()
            {
                IsSuccess = false,
                ErrorMessge = string.Format($"{(DeviceConfignameEnums) int.Parse(devicemodel.devicetype)}连接失败")
            };

        }

        //condition barcodestyle
        private bool ResolveBarStyle(string barcode)
        {
            // A style already registered is accepted unchanged, so a request that resubmits an
            // existing style passes.
            if (RootFac.Root.GetService<ILinkMaps>().HasBarcodeStyle(barcode))
                return true;
            // A new style needs F, three digits, W, three digits and at least one capital letter
            // or digit. For example, "F001W005AB" matches, but "F01W005A" and "F001W005" do not.
            Regex reg = new Regex(@"^F\d{3}W\d{3}[A-Z0-9]+$");
            if (!reg.IsMatch(barcode))
                return false;
            // The barcode is passed as both arguments because only length and departmentnum are
            // read from the resulting entity.
            BarcodeStyleEntity style = BarcodeResolver.Resolvestyle(barcode, barcode);
            // A new style whose length and departmentnum match an existing one is rejected.
            if (RootFac.Root.GetService<ILinkMaps>().HasSimilarStyle(style.length, style.departmentnum))
                return false;
            return true;
        }
    }
}
