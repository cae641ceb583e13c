/*
 * Prints to a parallel-port printer through LPTPrinterHelper handles. Setup follows the base
 * provider's steps but falls back to the "LPTDEFAULT" converter. As in the base, the port is
 * opened only as a test and closed again in finally. Each Print opens the port named in
 * DeviceInfo.port, writes the bytes and closes it, so no handle is held between jobs.
 */
using System;
using System.Text;
using FendaTec.Common;
using FendaTec.Core.InterFaces;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.PrintServices;
using FendaTec.Utils;

namespace FendaTec.Device.Controller
{
    public class LPTPrinterProvider : PrinterProvider
    {
        /// <summary>
        /// -1 means no open handle. OpenDevice sets it and CloseDevice resets it.
        /// </summary>
        private int IHandle = -1;

        public override bool SetDevice(DeviceInstance deviceInstance)
        {
            bool ret = false;
            try
            {
                this.DeviceInfo = deviceInstance;
                string devicetypestr = Enum.ToObject(typeof(DeviceEnums), int.Parse(deviceInstance.devicetype)).ToString();
                // The converter is chosen from the device type name and the brand. "LPTDEFAULT" is
                // used when brand is null or its converter cannot be created.
                object obj = DeviceLoadUtils.CreateInstance(DeviceContext.Instance.PrinterDllName, DeviceContext.Instance.GetModelConvertSpaceName(devicetypestr, deviceInstance.brand ?? "LPTDEFAULT"));
                // 品牌未匹配时使用默认类型创建转换器
                if (obj == null)
                    obj = DeviceLoadUtils.CreateInstance(DeviceContext.Instance.PrinterDllName, DeviceContext.Instance.GetModelConvertSpaceName(devicetypestr, "LPTDEFAULT"));
                if (obj != null)
                {
                    _Device = new DeviceDllServices(obj);
                    if (!_Device.HasMethod(DeviceContext.Instance.ModelConvertMethodName))
                        return false;

                    ret = OpenDevice();
                    if (!ret)
                        return false;
                    if ("1".Equals(DeviceInfo.iscut))
                    {
                        byte[] cutOrder = "1".Equals(DeviceInfo.ordertype) ? System.Text.Encoding.Default.GetBytes(DeviceInfo.order) : HexUtils.HexStringToByte(DeviceInfo.order);
                        _Device.SetValue(DeviceContext.Instance.ModelConvertCutOrderName, cutOrder);
                    }
                    if ("1".Equals(DeviceInfo.beep))
                        _Device.SetValue(DeviceContext.Instance.ModelConvertBeepName, 1);

                    int linenum = 1;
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
                // Runs even after the early returns, so the test handle is always released.
                CloseDevice();
            }
            return ret;
        }


        public override void CloseDevice()
        {
            LPTPrinterHelper.ClosePrinter(this.IHandle);
            // Reset after every close, so a later failed open leaves -1 rather than an old handle.
            this.IHandle = -1;
        }

        public override bool OpenDevice()
        {
            bool open = false;
            int handle = LPTPrinterHelper.OpenPrinter(this.DeviceInfo.port);
            // OpenPrinter reports failure as -1; any other value is kept as the handle.
            if (handle != -1)
            {
                this.IHandle = handle;
                open = true;
            }
            return open;
        }

        public override bool Print(byte[] content)
        {
            bool ret = false;
            try
            {
                // Opens the port for each job; errors are logged and the result stays false.
                if (OpenDevice())
                {
                    LPTPrinterHelper.WriteToPrinter(this.IHandle, content);
                    LogHelper.Info("记录并口打印", "Print");
                    ret = true;
                }
                else
                {
                    LogHelper.Info("打开并口失败", "Print");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("LPT Print err", ex);
            }
            finally
            {
                // Closes the port after both success and failure.
                CloseDevice();
            }
            return ret;
        }

    }
}
