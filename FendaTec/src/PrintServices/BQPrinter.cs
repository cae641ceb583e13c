/*
 * An abstract base for printer drivers. Each instance carries a DeviceInstance, and all subclasses
 * share one static log4net logger. Subclasses supply three PrintTxt overloads: an object overload
 * that returns a bool, and two string overloads that also take size and layout values. They also
 * supply Openbox, which receives a cash box device and a callback.
 */
using log4net;
using System;
using System.Net.Sockets;
using System.Reflection;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.PrintServices
{
    public abstract class BQPrinter
    {
        public DeviceInstance deviceInstance { get; set; }

        /// <summary>
        /// This is initialised in BQPrinter's type initializer, so GetCurrentMethod returns that
        /// initializer and every subclass logs under the BQPrinter name.
        /// </summary>
        public static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        protected BQPrinter()
        {

        }


        /// <summary>
        /// 草稿标签打印
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public abstract bool PrintTxt(object obj);

        public abstract void PrintTxt(string txt, string width, string height);


        public abstract void PrintTxt(string txt, string width, string height,string labelinterval,string labelrow,string number,string rate);


        public abstract void Openbox(DeviceInstance cashbox, Action<object> webCallback);
    }
}
