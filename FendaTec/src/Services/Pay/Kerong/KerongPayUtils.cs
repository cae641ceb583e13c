using System;
using System.Collections.Concurrent;
using System.Text;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.ElectronicBalances;
using FendaTec.Entity;
using FendaTec.Utils;
using Newtonsoft.Json;

namespace FendaTec.Services.Pay.Kerong
{
    /// <summary>
    /// F8 支付终端(串口号取自支付设置 cashier_f8_port)。一条指令为一行 UTF-8 文本:两位指令号加请求 JSON;
    /// 终端以一行 JSON 应答。每单的应答按小票号和支付订单号留存
    /// </summary>
    public static class KerongPayUtils
    {
        private static readonly object Lock = new object();

        private static SerialPortProvider _Port;

        private static readonly ConcurrentDictionary<string, ServiceResult> _PayInfo = new ConcurrentDictionary<string, ServiceResult>();

        /// <summary>
        /// 打开终端串口,已打开时直接成功
        /// </summary>
        public static ServiceResult Init()
        {
            lock (Lock)
            {
                if (_Port != null && _Port.IsOpen)
                {
                    return new ServiceResult { IsSuccess = true };
                }
                string port = RootFac.Root.GetService<ILinkMaps>().GetPaymentCodeEnumsValue("cashier_f8_port");
                if (string.IsNullOrEmpty(port))
                {
                    return new ServiceResult { IsSuccess = false, ErrorMessge = "未设置支付终端串口" };
                }
                // 终端要等顾客操作,应答最长等 60 秒
                _Port = new SerialPortProvider(port) { Encoding = Encoding.UTF8, ReadTimeout = 60000, WriteTimeout = 5000 };
                _Port.Open();
                if (!_Port.IsOpen)
                {
                    return new ServiceResult { IsSuccess = false, ErrorMessge = "支付终端串口打开失败:" + port };
                }
                return new ServiceResult { IsSuccess = true };
            }
        }

        /// <summary>
        /// 发送指令 cmd 和请求 json,终端的应答(JSON)作为 Data 返回
        /// </summary>
        public static ServiceResult SendSerialPortData(string cmd, string json, string ticketcode, string apiordercode)
        {
            lock (Lock)
            {
                LogHelper.Info("Kerong send " + cmd + json);
                _Port.WriteLine(cmd + json);
                string reply = _Port.ReadLine();
                LogHelper.Info("Kerong receive " + reply);
                var result = new ServiceResult { Data = JsonConvert.DeserializeObject(reply) };
                _PayInfo[ticketcode + "|" + apiordercode] = result;
                return result;
            }
        }

        /// <summary>
        /// 该单最近一次的终端应答
        /// </summary>
        public static ServiceResult GetPayDetailInfo(string ticketcode, string apiordercode)
        {
            ServiceResult result;
            if (_PayInfo.TryGetValue(ticketcode + "|" + apiordercode, out result))
            {
                return result;
            }
            return new ServiceResult { IsSuccess = false, ErrorMessge = "无支付信息" };
        }

        /// <summary>
        /// 关闭串口(不等待进行中的指令,其读取随之中断)
        /// </summary>
        public static void Close()
        {
            var port = _Port;
            _Port = null;
            if (port != null)
            {
                port.Close();
            }
        }
    }
}
