/*
 * Resets the receipt printer: drops the PrinterConfigEntity table, closes the connection that
 * matches the current PrinterTypeEnum, and clears every printer reference on PrinterManager. The
 * callback receives SUCCESS or Failed once.
 */
using log4net;
using System;
using System.Reflection;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Core;
using FendaTec.Dao;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Components
{
    /// <summary>
    /// 小票打印机
    /// </summary>
    public class Printer : IReset
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void Reset(Action<dynamic> p)
        {
            ResponseEntity ret = new ResponseEntity();
            try
            {
                using (var db = SugarDao.Instance)
                {
                    // The manager is touched only when the config table exists; otherwise nothing
                    // is closed and SUCCESS is returned.
                    if (db.DbMaintenance.IsAnyTable(typeof(PrinterConfigEntity).Name))
                    {
                        db.DbMaintenance.DropTable(typeof(PrinterConfigEntity).Name);

                        // 关闭
                        PrinterManager.Instance.Init = false;

                        // Only the connection for the active type is closed: USB, Bluetooth, LPT
                        // and SerialPort each have their own close call, while Drive and any other
                        // value close nothing.
                        switch (PrinterManager.Instance.PrinterTypeEnum)
                        {
                            case PrinterTypeEnum.USB:
                                PrinterManager.Instance.UsbPrinter.close();
                                break;
                            case PrinterTypeEnum.Bluetooth:
                                PrinterManager.Instance.BluetoothPrinter.closeConnection();
                                break;
                            case PrinterTypeEnum.LPT:
                                PrinterManager.Instance.LptPrinter.Close();
                                break;
                            case PrinterTypeEnum.SerialPort:
                                PrinterManager.Instance.PortPrinter.Close();
                                break;
                            case PrinterTypeEnum.Drive:
                                break;
                            default:
                                break;
                        }
                        // Every reference is cleared no matter which type was active, DrivePrinter
                        // included even though it had no close call.
                        PrinterManager.Instance.UsbPrinter = null;
                        PrinterManager.Instance.BluetoothDeviceArrayList = null;
                        PrinterManager.Instance.BluetoothPrinter = null;
                        PrinterManager.Instance.LptPrinter = null;
                        PrinterManager.Instance.DrivePrinter = null;
                        PrinterManager.Instance.PortPrinter = null;
                        PrinterManager.Instance.PrinterConfigEntity = null;
                    }
                }

                ret.code = ResponseCode.SUCCESS;
                ret.msg = "重置小票打印机成功";
            }
            catch (Exception e)
            {
                ret.code = ResponseCode.Failed;
                ret.msg = "重置小票打印机失败";
                
                // If a close call throws, the table has already been dropped and Init set false,
                // but the references after the switch stay set and Failed is returned.
                logger.Error("ResetPrinter err", e);
            }

            p?.Invoke(ret);
        }
    }
}
