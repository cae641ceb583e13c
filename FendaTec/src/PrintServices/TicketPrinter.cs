/*
 * Abstract base for receipt printers: it holds the device record and an impact flag that
 * subclasses read, and declares print overloads, open and close hooks, and a cash-box call that
 * every concrete printer must implement.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Reflection;
using FendaTec.Bean;
using FendaTec.Core.Container;
using FendaTec.Models;
using FendaTec.Printers;

namespace FendaTec.PrintServices
{
    public  abstract class TicketPrinter
    {

        private DeviceInstance device;
        private Boolean isImpactDrive;

        /// <summary>
        /// Public and static, so subclasses share this single logger, which is named after
        /// TicketPrinter and not after the subclass.
        /// </summary>
        public static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 打印方法
        /// </summary>
        /// <param name="txt"></param>
        public abstract void PrintTxt(String txt);
        /// <summary>
        /// 实现打印的方法，未实现
        /// </summary>
        /// <param name="obj">打印内容</param>
        /// <param name="printtitle">是否打印题头</param>
        /// <returns></returns>
        public abstract Boolean PrintTxt(System.Object obj, Boolean printtitle = false);


        /// <summary>
        /// PrinterBridge implements this overload with a resolver taken from a child of root.
        /// </summary>
        public abstract Boolean PrintTxt(String txt, DeviceInstance device, ContainerFac root=null);

        /// <summary>
        /// 开启Usb打印机
        /// </summary>
        public abstract void OpenPrinter();

        /// <summary>
        /// 关闭Usb打印机
        /// </summary>
        public abstract void ClosePrinter();

        /// <summary>
        /// Plain storage for the printer's device record; the value is neither copied nor checked.
        /// </summary>
        public DeviceInstance deviceInstance
        {
            get
            {
                return device;
            }
            set
            {
                device = value;
            }
        }




        public Boolean isImpact
        {
            get
            {
                return isImpactDrive;
            }
            set
            {
                isImpactDrive = value;
            }
        }

        public abstract void Openbox(DeviceInstance cashbox, Action<System.Object> webCallback);
    }
}
