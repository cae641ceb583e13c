/*
 * Sends receipts, images and cash-drawer commands to a printer reached over TCP at the address and
 * port held in the device instance. No connection is kept open: PrintTxt, PrintStringTxt(byte[])
 * and Openbox each open their own socket, with 5-second send and receive timeouts, and dispose it
 * when done. PrintTxt reads a JSON list of print entries and, for each one, sends alignment bytes
 * followed by text, a base64 logo or a QR code. Images are sent as 24-dot column bands built by
 * PrintPic and PrinterQRCode from bitmap pixels.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Models;
using FendaTec.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;
using ZXing;
using ZXing.QrCode;
using System.Drawing;
using ZXing.Common;

namespace FendaTec.PrintServices
{
    /// <summary>
    /// 网络打印机
    /// </summary>
    class NetPrinter : PrinterBridge
    {
        public NetPrinter(DeviceInstance device)
        {
            // Every network method reads ipaddress, portnum and name from this instance, so it
            // must be set before anything is printed.
            this.deviceInstance = device;
        }

        public override void ClosePrinter()
        {
            ;
        }

        public override void OpenPrinter()
        {
            ;
        }

        public void PrintLogo(string v, Socket socket)
        {
            // Invalid base64 throws FormatException here, before anything is sent for this image.
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(v)))
            {
                var map = new Bitmap(stream);
                PrintPic(map, socket);
            }
        }

        /// <summary>
        /// The QR code is drawn locally with ZXing and sent as a bitmap, so the printer does not
        /// need native QR support (compare PrintQrcode).
        /// </summary>
        public void PrinterQRCode(string asset, Socket socket)
        {
            EncodingOptions options = new QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = "UTF-8",
                Width = 200,//条码宽度
                Height = 200//条码高度
            };
            var writer = new BarcodeWriter
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = options
            };
            //生成条码图片
            Bitmap map = writer.Write(asset);

            //打印开始
            string set_line = "\u001B3" + '\x00';
            // Each char is cast straight to a byte, which is valid only because every char here is
            // below 0x80; the result is the three bytes 1B 33 00, setting line spacing to 0 so the
            // bands touch.
            var qrcode_value = new byte[set_line.Length];
            for (int i = 0; i < set_line.Length; i++)
                qrcode_value[i] = (byte)set_line[i];
            socket.Send(qrcode_value);

            // This buffer holds one 24-dot column: three bytes of eight vertical dots each, most
            // significant bit at the top.
            qrcode_value = new byte[3];

            //设置打印条码的大小
            byte[] qrcode = new byte[] { 0x1B, 0x2A, 0x21, 0x00, 0x00 };//0x21双倍密度打印（宽24）
            // The width is sent as a little-endian pair; for the 200-pixel symbol that gives
            // nL=200 and nH=0.
            qrcode[3] = (byte)(map.Width % 0x100);
            qrcode[4] = (byte)(map.Width / 0x100);

            //循环打印条码的位图数据其中0x2A是指r1画图指令
            for (int i = 0; i < map.Height / 24 + 1; i++)
            {
                socket.Send(qrcode);

                // Each band is sent with the header first and then exactly map.Width three-byte
                // columns, matching the column count declared in the header.
                for (int j = 0; j < map.Width; j++)
                {
                    for (int k = 0; k < 24; k++)
                    {
                        // Rows past the bottom stay 0 and print blank. For a height of 200 there
                        // are 200/24+1 = 9 bands covering 216 rows, so the last band has only 8
                        // real rows. A height that is a multiple of 24 produces an extra band that
                        // is fully blank.
                        if (((i * 24) + k) < map.Height)
                        {
                            var a = map.GetPixel(j, i * 24 + k);
                            // A pixel counts as black only when its red channel is exactly 0,
                            // which holds for ZXing's pure black modules.
                            if (a.R == 0)
                            {
                                // Example: for k=10 the bit goes into byte 1 as 0x80>>2 = 0x20.
                                // Adding works like OR here because each k sets a different bit.
                                qrcode_value[k / 8] += (byte)(0x80 >> (k % 8));
                            }
                        }
                    }
                    socket.Send(qrcode_value);
                    // The buffer is cleared after each column because the bits above are added,
                    // not assigned.
                    qrcode_value[0] = 0x00;
                    qrcode_value[1] = 0x00;
                    qrcode_value[2] = 0x00;
                }

                // The line feed ends the band and moves the paper down 24 dots, since line spacing
                // was set to 0.
                var lin = new byte[] { 0x0A };
                socket.Send(lin);
            }
        }

        public void PrintPic(Bitmap bmp, Socket socket)
        {
            #region 设置行距
            //设置行距为0x00
            var set_line = "\u001B3" + '\x00';
            var hua_value = new byte[set_line.Length];
            for (int i = 0; i < set_line.Length; i++)
                hua_value[i] = (byte)set_line[i];
            socket.Send(hua_value);

            hua_value = new byte[3];
            #endregion

            var hua = new byte[] { 0x1b, 0x2a, 0x00, 0x00, 0x00 };
            // Mode 33 selects 24-dot double density, which matches the three bytes sent per column
            // below.
            hua[2] = 33;
            hua[3] = (byte)(bmp.Width % 256); // nl 
            hua[4] = (byte)(bmp.Width / 256); // nh  

            //发送数据
            for (int i = 0; i < bmp.Height / 24 + 1; i++)
            {
                socket.Send(hua);
                for (int j = 0; j < bmp.Width; j++)
                {
                    for (int k = 0; k < 24; k++)
                    {
                        if (((i * 24) + k) < bmp.Height)
                        {
                            var a = bmp.GetPixel(j, i * 24 + k);
                            // A pixel is printed only when none of its three channels is 255, so
                            // colours such as pure red (R=255) count as white.
                            if (a.R != 255 && a.B != 255 && a.G != 255)
                            {
                                hua_value[k / 8] += (byte)(0x80 >> (k % 8));
                            }
                        }
                    }
                    socket.Send(hua_value);
                    hua_value[0] = 0x00;
                    hua_value[1] = 0x00;
                    hua_value[2] = 0x00;
                }

                //发送完毕之后换行
                byte[] z = Encoding.GetEncoding("gb18030").GetBytes("\n");
                socket.Send(z);
            }
            byte[] o = Encoding.GetEncoding("gb18030").GetBytes("\n");
        }

        /// <summary>
        /// Unlike PrinterQRCode, this builds the QR symbol on the printer with GS ( k commands: set
        /// module size 3, store the data, then print the stored symbol, all in one send.
        /// </summary>
        public void PrintQrcode(string ss, Socket socket)
        {
            //http://support.epson.net/setupnavi/
            //网上截取的
            byte[] rexsize = { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x43, 0x03 };   // Set the size of module 
            byte[] storedata = { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x50, 0x30 }; // Store data in the symbol storage area
            byte[] n = System.Text.Encoding.Default.GetBytes(ss);
            // pL/pH count the data plus the three function bytes (31 50 30). For "ABC" that gives
            // 6, so pL=6 and pH=0. The payload is encoded with Encoding.Default, so its byte
            // length depends on the platform code page.
            storedata[3] = (byte)((n.Length + 3) % 256);
            storedata[4] = (byte)((n.Length + 3) / 256);
            byte[] storcmd = new byte[(storedata.Length + n.Length)];
            storedata.CopyTo(storcmd, 0);
            n.CopyTo(storcmd, storedata.Length);
            byte[] printdata = { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x51, 0x30 }; // Print the symbol data in the symbol storage area
            byte[] cmd = new byte[(rexsize.Length + storcmd.Length + printdata.Length)];
            rexsize.CopyTo(cmd, 0);
            storcmd.CopyTo(cmd, rexsize.Length);
            printdata.CopyTo(cmd, rexsize.Length + storcmd.Length);
            socket.Send(cmd);
        }

        public override void PrintHexStringTxt(string v)
        {
            ; ;
        }

        public override void PrintStringTxt(string v)
        {
            ; ;
        }

        public override bool PrintStringTxt(byte[] v)
        {
            // The method returns true only when the connection succeeded and Send returned. A
            // failed connect is swallowed and gives false; a failure while sending is not caught.
            bool flag = false;
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                socket.SendTimeout = 5000;
                socket.ReceiveTimeout = 5000;
                // IPAddress.Parse throws FormatException on a malformed address, and
                // Convert.ToInt32 throws on a non-numeric port.
                IPAddress ip = IPAddress.Parse(deviceInstance.ipaddress);
                try
                {
                    socket.Connect(new IPEndPoint(ip, Convert.ToInt32(deviceInstance.portnum)));
                }
                catch (SocketException)
                {
                    ;
                }
                if (socket.Connected)
                {
                    socket.Send(v);
                    flag = true;
                }
            }
            return flag;
        }

        public override void PrintQRCode(string v)
        {
            ; ;
        }

        public override void PrintLogo(string v)
        {
            ; ;
        }

        public override void PrintTxt(string content)
        {
            // Null or empty input returns without opening a connection, and so does a JSON array
            // with no entries.
            if (string.IsNullOrEmpty(content))
            {
                return;
            }
            List<PrintEntity> list = JsonConvert.DeserializeObject<List<PrintEntity>>(content);
            if (list != null && list.Count > 0)
            {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    socket.SendTimeout = 5000;
                    socket.ReceiveTimeout = 5000;
                    IPAddress ip = IPAddress.Parse(deviceInstance.ipaddress);
                    try
                    {
                        socket.Connect(new IPEndPoint(ip, Convert.ToInt32(deviceInstance.portnum)));
                    }
                    catch (SocketException e)
                    {
                        // A failed connect is only logged. Connected then stays false and nothing
                        // is sent.
                        TicketPrinter.logger.Error(deviceInstance.name + " print socket err", e);
                    }
                    if (socket.Connected)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            // Layout "1" centres the entry, "2" right-aligns it, and any other
                            // value, including null, left-aligns it.
                            if("1".Equals(list[i].layout))
                            {
                                socket.Send(HexUtils.HexStringToByte(MIDDLE_ALIGN));
                            }
                            else if ("2".Equals(list[i].layout))
                            {
                                socket.Send(HexUtils.HexStringToByte(RIGHT_ALIGN));
                            }
                            else
                            {
                                socket.Send(HexUtils.HexStringToByte(LEFT_ALIGN));
                            }
                            if (!string.IsNullOrEmpty(list[i].isLogo) && "1".Equals(list[i].isLogo))
                            {
                                PrintLogo(list[i].content, socket);
                            }
                            else if (string.IsNullOrEmpty(list[i].isQRCode) || "0".Equals(list[i].isQRCode))
                            {
                                // The WordFont bytes are sent for every page width except "76".
                                if (!"76".Equals(deviceInstance.pagewidth))
                                {
                                    socket.Send(HexUtils.HexStringToByte(WordFont));
                                }
                                int heightLevelrate = list[i].heightLevel;
                                int widthLevelrate = list[i].widthLevel;
                                // GS ! takes the width multiple in the high nibble and the height
                                // multiple in the low nibble. widthLevel 1 with heightLevel 1
                                // gives 0x11, which doubles both. Each level must stay within
                                // 0–15, or it spills into the other nibble.
                                byte rate = (byte)((widthLevelrate << 4) + heightLevelrate);
                                socket.Send(new byte[] { 0x1D, 0x21, rate });
                                TicketPrinter.logger.Info("port print:" + list[i].content + "\n");
                                socket.Send(Encoding.GetEncoding("gb18030").GetBytes(list[i].content + "\n"));
                            }
                            else
                            {
                                PrinterQRCode(list[i].content, socket);
                            }
                            // The Init bytes are sent after every entry, so alignment and size
                            // settings are applied again for each entry rather than carried over.
                            socket.Send(HexUtils.HexStringToByte(Init));
                        }

                        // linefeednumber is parsed on each loop check, and a non-numeric value
                        // throws FormatException.
                        for (int i = 0; i < Int32.Parse(deviceInstance.linefeednumber); i++)
                        {
                            socket.Send(new byte[] { 0x0A });
                        }
                        if ("1".Equals(deviceInstance.iscut))
                        {
                            // When cutting is enabled, the device's own order field supplies the
                            // cut command as a hex string.
                            socket.Send(HexUtils.HexStringToByte(deviceInstance.order));
                        }
                        socket.Send(HexUtils.HexStringToByte(Init));
                    }
                }
            }
        }

        /// <summary>
        /// The connection always goes to this printer's address and port. The cashbox instance only
        /// supplies the command and its format.
        /// </summary>
        public override void Openbox(DeviceInstance cashbox, Action<object> webCallback)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                socket.SendTimeout = 5000;
                socket.ReceiveTimeout = 5000;
                IPAddress ip = IPAddress.Parse(deviceInstance.ipaddress);
                try
                {
                    socket.Connect(new IPEndPoint(ip, Convert.ToInt32(deviceInstance.portnum)));
                    if (!string.IsNullOrEmpty(cashbox.ordertype))
                    {
                        // Order type "1" sends the command as text bytes in Encoding.Default. Any
                        // other non-empty type treats it as a hex string.
                        if ("1".Equals(cashbox.ordertype))
                        {
                            socket.Send(Encoding.Default.GetBytes(cashbox.order));
                        }
                        else
                        {
                            socket.Send(HexUtils.HexStringToByte(cashbox.order));
                        }
                        responseEntity.code = ResponseCode.SUCCESS;
                    }
                    else
                    {
                        responseEntity.code = ResponseCode.Failed;
                        responseEntity.msg = "钱箱指令为空或不存在";
                    }
                }
                catch (SocketException e)
                {
                    // Only SocketException is caught here, so a malformed hex command or address
                    // escapes this method without the callback being invoked.
                    TicketPrinter.logger.Error(deviceInstance.name + " openbox socket test err", e);
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "钱箱接入网口打印机异常";
                }
                // The callback runs while the socket is still open, receiving either a success
                // code or a failure code with a message.
                if(webCallback!=null)
                    webCallback.Invoke(responseEntity);
            }
        }
    }
}
