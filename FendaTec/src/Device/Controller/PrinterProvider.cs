/*
 * Base for printers that turn print content into bytes through a converter component loaded by
 * reflection, then send those bytes over a link that each subclass provides. SetDevice picks the
 * converter from device type and brand, checks that the link can be opened, and passes the cut,
 * beep and line-feed settings to the converter before closing the link. PrintContent later
 * converts content under a lock and hands the bytes to the subclass's Print, which opens and
 * closes the link itself. PrintTest builds a sample job suited to the device type.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using FendaTec.Common;
using FendaTec.Core.InterFaces;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Device.Controller
{
    public abstract class PrinterProvider : IPrinterProvider
    {
        /// <summary>
        /// Converter wrapper. While it is null, PrintContent does nothing and returns false.
        /// </summary>
        public DeviceDllServices _Device;
        public DeviceInstance DeviceInfo;

        /// <summary>
        /// Serialises PrintContent calls, so conversion and sending for one job finish before the
        /// next job begins.
        /// </summary>
        private object obj = new object();
        public abstract bool Print(byte[] content);
        public abstract bool OpenDevice();
        public abstract void CloseDevice();

        public virtual bool SetDevice(DeviceInstance deviceInstance)
        {
            bool ret = false;
            try
            {
                this.DeviceInfo = deviceInstance;

                // The DeviceEnums name of the numeric devicetype, together with the brand, names
                // the converter type. A non-numeric devicetype throws and is logged as a setup
                // failure.
                string devicetypestr = Enum.ToObject(typeof(DeviceEnums), int.Parse(deviceInstance.devicetype)).ToString();
                object obj = DeviceLoadUtils.CreateInstance(DeviceContext.Instance.PrinterDllName, DeviceContext.Instance.GetModelConvertSpaceName(devicetypestr, deviceInstance.brand ?? "DEFAULT"));
                // 品牌未匹配时使用默认类型创建转换器
                if (obj == null)
                    obj = DeviceLoadUtils.CreateInstance(DeviceContext.Instance.PrinterDllName, DeviceContext.Instance.GetModelConvertSpaceName(devicetypestr, "DEFAULT"));

                if (obj != null)
                {
                    _Device = new DeviceDllServices(obj);
                    if (!_Device.HasMethod(DeviceContext.Instance.ModelConvertMethodName))
                        return false;

                    // Opens the link only as a test; finally closes it again, so each subclass's
                    // Print must open the link for itself.
                    ret = OpenDevice();
                    if (!ret)
                        return false;
                    if ("1".Equals(DeviceInfo.iscut))
                    {
                        // When ordertype is "1", the cut command is taken as text in the default
                        // system encoding; any other value treats it as a hex string.
                        byte[] cutOrder = "1".Equals(DeviceInfo.ordertype) ? System.Text.Encoding.Default.GetBytes(DeviceInfo.order) : HexUtils.HexStringToByte(DeviceInfo.order);
                        _Device.SetValue(DeviceContext.Instance.ModelConvertCutOrderName, cutOrder);
                    }
                    if ("1".Equals(DeviceInfo.beep))
                        _Device.SetValue(DeviceContext.Instance.ModelConvertBeepName, 1);
                    int linenum = 1;
                    // A missing or non-numeric line feed count falls back to 1.
                    if (!int.TryParse(DeviceInfo.linefeednumber, out linenum))
                        linenum = 1;
                    _Device.SetValue(DeviceContext.Instance.ModelConvertLineName, linenum);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("SetDevice err", ex);
            }
            finally
            {
                CloseDevice();
            }
            return ret;
        }

        public virtual bool PrintContent(object content)
        {
            if (_Device != null)
            {
                lock (obj)
                {
                    var dy = new Stopwatch();
                    dy.Restart();
                    // The converter returns either the bytes to send or null when it prints by
                    // itself.
                    var data = _Device.Operation(DeviceContext.Instance.ModelConvertMethodName, content);
                    dy.Stop();
                    LogHelper.Info($" _Device.Operation耗时{dy.ElapsedMilliseconds}", "打印小票");
                    if (data != null)
                    {// 特殊及定制
                        LogHelper.Info($"开始调用打印", "打印小票");
                        var w1 = new Stopwatch();
                        w1.Restart();
                        // The bytes go to the link-specific Print. A result that is not a byte[]
                        // arrives here as null, because of the "as" cast.
                        bool dywm1 = Print(data as byte[]);
                        w1.Stop();
                        var dy1 = dywm1 == true ? "成功" : "失败";
                        LogHelper.Info($"打印{dy1}  {w1.ElapsedMilliseconds}", "打印小票");
                        return dywm1;
                    }
                    else
                    {
                        LogHelper.Info($"开始调用打印", "打印小票");
                        var w = new Stopwatch();
                        w.Restart();
                        // With no byte output, the converter's own Print method is called; it must
                        // return a bool or the cast throws.
                        object dywm = _Device.Operation("Print", content);
                        w.Stop();
                        var dy2 = ((bool)dywm) == true ? "成功" : "失败";
                        LogHelper.Info($"打印{dy2}  {w.ElapsedMilliseconds}", "打印小票");
                        return (bool)dywm;
                    }
                }
            }
            return false;
        }

        public virtual void PrintTest()
        {
            if ("1".Equals(DeviceInfo.devicetype) || "2".Equals(DeviceInfo.devicetype))
            {
                LabelTemp lable = new LabelTemp
                {
                    height = "30",
                    width = "40",
                    content = new System.Collections.Generic.List<LabelTempEntity>
                    {
                        new LabelTempEntity
                        {
                            labelTemplate=new System.Collections.Generic.List<LabelTempPropertyEntity>
                            {
                                new LabelTempPropertyEntity
                                {
                                    angle="0",
                                    directionX="0",
                                    directionY="0",
                                    font="1,1",
                                    height="20",
                                    isBarCode=0,
                                    text=$"{((DeviceConfignameEnums)int.Parse(DeviceInfo.devicetype)).ToString()}连接成功",
                                    barcodesize="2,2"
                                }
                            },
                            printTicketNums="1"
                        }
                    }
                };
                PrintContent(JsonConvert.DeserializeObject(JsonConvert.SerializeObject(lable)));
            }
            // Device type "0" on link type "6" gets a JSON line list instead and returns here.
            if ("0".Equals(DeviceInfo.devicetype) && "6".Equals(DeviceInfo.linktype))
            {
                PrintContent(JsonConvert.DeserializeObject($"[{{\"content\":\"{((DeviceConfignameEnums)int.Parse(DeviceInfo.devicetype)).ToString()}连接成功\",\"heightLevel\":\"1\",\"widthLevel\":\"1\",\"layout\":\"1\",\"needAutoNewLine\":\"1\",\"isLogo\":\"0\",\"isQRCode\":\"0\",\"bold\":\"1\"}}]"));
                return;
            }
            // Every other case prints the text plus three line feeds straight to the link, without
            // the converter. This includes types "1" and "2" after their label job.
            Print(System.Text.Encoding.Default.GetBytes($"{((DeviceConfignameEnums)int.Parse(DeviceInfo.devicetype)).ToString()}连接成功\n\n\n"));
        }
    }
}
