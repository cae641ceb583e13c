/*
 * Registers network receipt printers on request from a caller that passes a device record and a
 * callback. Each of the three entry points resets the shared result and callback fields, checks
 * the record, and opens a TCP connection to the record's IP and port with 5-second send and
 * receive timeouts. When the connection succeeds, the method wraps the record in a NetPrinter and
 * adds it to PrinterManager's PrinterList. The setup entry point also sends a test line, and the
 * setup and edit entry points first reject an IP already used by another matching device record.
 * Every path ends by passing one ResponseEntity to the callback, if one was given.
 */
using log4net;
using SqlSugar;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.PrintServices
{
    class NetPrinterSetter
    {

        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Both fields are replaced at the start of every call, so they only ever hold the latest
        /// call's result and callback.
        /// </summary>
        private ResponseEntity responseEntity;
        private Action<object> listener;


        /// <summary>
        /// Adds a new network printer: rejects a null record, rejects an IP already stored for
        /// another matching device, then connects and prints a test line before registering the
        /// printer and reporting through the callback.
        /// </summary>
        internal void SetNetPrinterSetter(DeviceInstance deviceInstance,Action<object> webCallback)
        {
            responseEntity = new ResponseEntity();
            listener = webCallback;
            using (SqlSugarClient db = SugarDao.Instance)
            {
                if (deviceInstance != null)
                {
                    int count = 0;
                    try {
                        // Counts stored devices with the same IP that are either type "0" with
                        // link type "5" or type "4" with any link type; for example, a stored type
                        // "4" record at the same IP makes count 1 and the request is refused.
                        count = db.Queryable<DeviceInstance>().Where(it => it.ipaddress == deviceInstance.ipaddress && ((it.devicetype == "0" && it.linktype == "5") || it.devicetype == "4")).Count();
                    }
                    catch (Exception ex)
                    {
                        // If the query throws, count stays 0 and setup continues as if no device
                        // used this IP.
                        logger.Error("search usbprinter err",ex);
                    }
                    if (count <1)
                    {
                        try {
                            NetPrinter printer = new NetPrinter(deviceInstance);
                            String pageWidth = deviceInstance.pagewidth;
                            String ipAddress = deviceInstance.ipaddress;
                            String printNumber = deviceInstance.printnumber;
                            String port = deviceInstance.portnum;
                            String printHeadTxt = string.Empty;
                            using (Socket clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                            {
                                // Both timeouts are 5000 ms and apply to the Send and Receive
                                // calls made on this socket.
                                clientSocket.SendTimeout = 5000;//设置发送超时
                                clientSocket.ReceiveTimeout = 5000;
                                IPAddress iP = IPAddress.Parse(ipAddress);
                                try
                                {
                                    // An empty or non-numeric port makes Convert.ToInt32 throw
                                    // before any connection is tried; that is not a
                                    // SocketException, so the outer catch reports it with the
                                    // IP-address message.
                                    clientSocket.Connect(new IPEndPoint(iP, Convert.ToInt32(port)));
                                    // Encoding.Default turns the test text into bytes of the
                                    // system's default code page, and the three 0x0a bytes that
                                    // follow feed paper after it.
                                    clientSocket.Send(Encoding.Default.GetBytes("测试打印成功！"));
                                    clientSocket.Send(new byte[] { 0x0a, 0x0a, 0x0a });
                                }
                                catch (SocketException ex)
                                {
                                    // A refused or timed-out connection or send is only logged
                                    // here; the socket then reads as not connected and the failure
                                    // message below is used.
                                    logger.Error(deviceInstance.name + " socket test err", ex);
                                }
                                // Connected reflects the socket's state after the last operation,
                                // so the printer is registered only when the connect (and here the
                                // test send) left the socket connected.
                                if (clientSocket.Connected)
                                {
                                    responseEntity.code = ResponseCode.SUCCESS;
                                    responseEntity.msg = "网口打印机连接成功";
                                    printer.deviceInstance = deviceInstance;
                                    // The printer is added to the shared list only on success; the
                                    // list is not checked for an existing entry with the same IP.
                                    PrinterManager.Instance.PrinterList.Add(printer);
                                }
                                else
                                {
                                    responseEntity.code = ResponseCode.Failed;
                                    responseEntity.msg = "网口打印机连接失败";
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            // Catches errors outside the socket calls, such as IPAddress.Parse
                            // rejecting a malformed or null address, and reports them as a bad IP.
                            logger.Error("SetNetPrint err", ex);
                            responseEntity.code = ResponseCode.Failed;
                            responseEntity.msg = "打印机连接失败，请检查IP地址是否填写正确。";
                        }
                    }
                    else
                    {
                        responseEntity.code = ResponseCode.Failed;
                        responseEntity.msg = "该IP地址已添加过设备，请检查IP地址！";
                    }
                }
                else
                {
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "参数不能为空";
                }
                // The callback runs exactly once per call, after the result is final; a null
                // callback is allowed and skipped.
                if (listener != null)
                {
                    listener(responseEntity);
                }
            }
        }



        /// <summary>
        /// Registers a printer from a record without the duplicate-IP check and without sending
        /// test output; it only proves that a TCP connection to the IP and port can be opened.
        /// </summary>
        internal void initNetPrinterSetter(DeviceInstance deviceInstance,Action<object> webCallback)
        {
            responseEntity = new ResponseEntity();
            listener = webCallback;
            using (SqlSugarClient db = SugarDao.Instance)
            {
                if (deviceInstance != null)
                {

                    try
                    {
                        NetPrinter printer = new NetPrinter(deviceInstance);
                        String pageWidth = deviceInstance.pagewidth;
                        String ipAddress = deviceInstance.ipaddress;
                        String printNumber = deviceInstance.printnumber;
                        String port = deviceInstance.portnum;
                        String printHeadTxt = string.Empty;
                        using (Socket clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                        {
                            clientSocket.SendTimeout = 5000;//设置发送超时
                            clientSocket.ReceiveTimeout = 5000;
                            IPAddress iP = IPAddress.Parse(ipAddress);
                            try
                            {
                                // Only connects; nothing is printed, so success means the port
                                // accepted the connection.
                                clientSocket.Connect(new IPEndPoint(iP, Convert.ToInt32(port)));
                            }
                            catch (SocketException ex)
                            {
                                logger.Error(deviceInstance.name + " socket test err", ex);
                            }
                            if (clientSocket.Connected)
                            {
                                responseEntity.code = ResponseCode.SUCCESS;
                                responseEntity.msg = "网口打印机连接成功";
                                printer.deviceInstance = deviceInstance;
                                PrinterManager.Instance.PrinterList.Add(printer);
                            }
                            else
                            {
                                responseEntity.code = ResponseCode.Failed;
                                responseEntity.msg = "网口打印机连接失败";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error("SetNetPrint err", ex);
                        responseEntity.code = ResponseCode.Failed;
                        responseEntity.msg = "打印机连接失败，请检查IP地址是否填写正确。";
                    }
                }
                else
                {
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "参数不能为空";
                }
                if (listener != null)
                {
                    listener(responseEntity);
                }
            }
        }

        /// <summary>
        /// Same flow as adding, except that the duplicate check ignores the record being edited and
        /// no test line is printed.
        /// </summary>
        internal void editNetPrinterSetter(DeviceInstance deviceInstance,Action<object> webCallback)
        {
            responseEntity = new ResponseEntity();
            listener = webCallback;
            using (SqlSugarClient db = SugarDao.Instance)
            {
                if (deviceInstance != null)
                {
                    int count = 0;
                    try {
                        // The guid condition excludes the edited record itself, so keeping its own
                        // IP gives count 0, while another matching record at that IP gives count 1
                        // and the edit is refused.
                        count = db.Queryable<DeviceInstance>().Where(it => it.ipaddress == deviceInstance.ipaddress && it.guid!=deviceInstance.guid&&((it.devicetype == "0" && it.linktype == "5" )|| it.devicetype=="4")).Count();
                    }
                    catch(Exception ex)
                    {
                        logger.Error("search printer err",ex);
                    }
                    if (count < 1)
                    {
                        try
                        {
                            NetPrinter printer = new NetPrinter(deviceInstance);
                            String pageWidth = deviceInstance.pagewidth;
                            String ipAddress = deviceInstance.ipaddress;
                            String printNumber = deviceInstance.printnumber;
                            String port = deviceInstance.portnum;
                            String printHeadTxt = string.Empty;
                            using (Socket clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                            {
                                clientSocket.SendTimeout = 5000;//设置发送超时
                                clientSocket.ReceiveTimeout = 5000;
                                IPAddress iP = IPAddress.Parse(ipAddress);
                                try
                                {
                                    clientSocket.Connect(new IPEndPoint(iP, Convert.ToInt32(port)));
                                }
                                catch (SocketException ex)
                                {
                                    logger.Error(deviceInstance.name + " socket test err", ex);
                                }
                                if (clientSocket.Connected)
                                {
                                    responseEntity.code = ResponseCode.SUCCESS;
                                    responseEntity.msg = "网口打印机连接成功";
                                    printer.deviceInstance = deviceInstance;
                                    PrinterManager.Instance.PrinterList.Add(printer);
                                }
                                else
                                {
                                    responseEntity.code = ResponseCode.Failed;
                                    responseEntity.msg = "网口打印机连接失败";
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Error("SetNetPrint err", ex);
                            responseEntity.code = ResponseCode.Failed;
                            responseEntity.msg = "打印机连接失败，请检查IP地址是否填写正确。";
                        }
                    }
                    else
                    {
                        responseEntity.code = ResponseCode.Failed;
                        responseEntity.msg = "该IP地址已添加过设备，请检查IP地址！";
                    }
                }
                else
                {
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "参数不能为空";
                }
                if (listener != null)
                {
                    listener(responseEntity);
                }
            }
        }
    }
}
