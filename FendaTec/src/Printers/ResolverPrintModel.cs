/*
 * Turns print requests into the form each printer link expects: ESC/POS byte streams for receipt
 * printers, table entities for impact printers, and command text or repositioned templates for
 * label printers. Receipt JSON is a list of PrintEntity rows. Each row becomes a printer reset
 * plus either a raster logo, a raster QR code or sized text, and the stream then gets paper feed,
 * an optional beep and a cut. Logos and QR codes pass through PrintLogo or PrintQrcode into
 * PrintPic, which turns a bitmap into 24-dot bands. Label requests are routed by link type and
 * brand to builders that repeat each element across labels printed side by side. Several builders
 * write defaults back into the DeviceInstance or the shared printer configuration, so a call can
 * change those objects.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using FendaTec.Core.InterFaces.PrintModuleI;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.Utils;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace FendaTec.Printers
{
    public class ResolverPrintModel : IPrintContext
    {
        /// <summary>
        /// Text and QR payloads are written to this log at Info level in full, once for each row
        /// printed.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Picks the receipt builder from the device's link type. Link types not matched below,
        /// such as a driver link, get null rather than an empty stream.
        /// </summary>
        public byte[] ResolverContext(string context, DeviceInstance device)
        {
            byte[] printDataByte = null;
            // device.linktype holds the enum's numeric value as a string, so a non-numeric value
            // throws here. A number with no enum member makes GetName return null, no case
            // matches, and the method returns null.
            switch (Enum.GetName(typeof(PrinterTypeEnum), int.Parse(device.linktype)))
            {
                // USB, network and serial links share one builder. Only the network link adds the
                // category check inside it.
                case "USB"://USB和串口共用
                case "Network":
                case "SerialPort":
                    printDataByte = ResolverContextUsb(context, device);
                    break;
                case "Bluetooth":
                    printDataByte = ResolverContextBluetooth(context, device);
                    break;
                case "LPT":
                    printDataByte = ResolverContextLPT(context, device);
                    break;
            }
            return printDataByte;
        }
        /// <summary>
        /// 热敏串口USB打印机的解析
        /// </summary>
        /// <param name="context"></param>
        /// <param name="device"></param>
        /// <returns></returns>
        public byte[] ResolverContextUsb(string context, DeviceInstance device)
        {
            // An empty context gives null, while JSON that yields no rows gives an empty array.
            // Callers can see two different "nothing to print" results.
            if (string.IsNullOrEmpty(context))
            {
                return null;
            }
            // Each element is one printed row. Its isLogo and isQRCode flags choose between image
            // and text output, and its content holds the text, the QR payload or a base64 logo.
            List<PrintEntity> printList = JsonConvert.DeserializeObject<List<PrintEntity>>(context);

            List<byte> listc = new List<byte>();
            if (printList != null && printList.Count > 0)
            {
                bool isAdvance = true;
                // Category filtering applies only to network printers. For every other link,
                // isAdvance stays true and the whole ticket is built.
                if (PrinterTypeEnum.Network.Equals((PrinterTypeEnum)int.Parse(device.linktype)))
                {
                    if (!string.IsNullOrEmpty(device.categorycodes))
                    {
                        List<string> deviceCodes = device.categorycodes.Split(',').ToList();
                        // The check is all-or-nothing for the ticket. With categorycodes "5,8" and
                        // rows whose categorycode is "5" and "11", the "11" row is not in the
                        // list, so the whole ticket is dropped. Rows with an empty categorycode
                        // never block it. Matching is exact string comparison, so " 8" with a
                        // space would not match "8".
                        foreach (var a in printList)
                        {
                            //5,8柜组需要打印11，就不打印
                            if (!string.IsNullOrEmpty(a.categorycode) && !deviceCodes.Contains(a.categorycode))
                            {
                                isAdvance = false;
                            }
                        }

                    }
                }
                // When the ticket is dropped, no bytes at all are added, not even a reset, and the
                // caller gets an empty array.
                if (isAdvance)
                {
                    for (int i = 0; i < printList.Count; i++)
                    {
                        /// 重置打印机为初始状态
                        listc.AddRange(new byte[] { 0x1B, 0x40 });
                        // isLogo is tested first, so a row flagged as both logo and QR prints as a
                        // logo. The reset at the start of each row clears the size and alignment
                        // left by the row before.
                        if (!string.IsNullOrEmpty(printList[i].isLogo) && printList[i].isLogo == "1")
                        {
                            // Centering applies to the raster image that follows. The reset after
                            // it clears both the centering and the zero line spacing that PrintPic
                            // sets, so later text prints normally.
                            listc.AddRange(new byte[] { 0x1B, 0x61, 0x01 });//Logo居中打印
                            listc.AddRange(PrintLogo(printList[i].content));
                            listc.AddRange(new byte[] { 0x1B, 0x40 });
                        }
                        else if (string.IsNullOrEmpty(printList[i].isQRCode) || printList[i].isQRCode == "0")
                        {
                            logger.Info("print:" + printList[i].content);
                            // Text rows are the only ones that send GS ! with a size byte. Logo
                            // and QR rows use the printer's default size.
                            int headinfo = printList[i].heightLevel;
                            int widthinfo = printList[i].widthLevel;
                            // Width goes in the high nibble and height in the low nibble of the GS
                            // ! size byte, so each level must fit in four bits. For example,
                            // width 1 and height 1 give (1 << 4) + 1 = 0x11, which is double
                            // height and double width; a width of 16 would carry into the height
                            // bits.
                            byte info = (byte)(((widthinfo << 4) + (headinfo)) & 0xFF);
                            listc.AddRange(new byte[] { 0x1D, 0x21, info });                                                 //设置为普通文本类型
                            // Text is encoded with Encoding.Default, whose code page depends on
                            // the runtime and system settings, and each row ends with its own line
                            // feed.
                            listc.AddRange(Encoding.Default.GetBytes(printList[i].content + "\n"));//内容加入打印列表
                        }
                        else
                        {
                            // QR rows are centered and then reset, like logos. The payload itself
                            // is encoded by PrintQrcode as UTF-8 inside the QR symbol, not with
                            // Encoding.Default.
                            logger.Info("print:" + printList[i].content);
                            listc.AddRange(new byte[] { 0x1B, 0x61, 0x01 });
                            listc.AddRange(PrintQrcode(printList[i].content));                                            //打印二维码
                            listc.AddRange(new byte[] { 0x1B, 0x40 });
                        }
                    }
                    // The default of one feed line is written back into the device object, so
                    // later calls see "1" rather than empty. A non-numeric value makes
                    // Convert.ToInt32 throw, and "0" or a negative number adds no feed lines.
                    if (string.IsNullOrEmpty(device.linefeednumber))
                    {
                        device.linefeednumber = "1";
                    }
                    //添加走纸行数
                    for (int i = 0; i < Convert.ToInt32(device.linefeednumber); i++)
                    {
                        listc.AddRange(new byte[] { 0x0A });
                    }
                    //响铃
                    if ("1".Equals(device.beep))
                    {
                        // These beep bytes are sent only when device.beep is exactly "1". Any
                        // other value, including "true", gives no beep.
                        listc.AddRange(new byte[] { 0x1B, 0x42, 0x02, 0x01 });
                    }
                    //切纸
                    if ("1".Equals(device.iscut))
                    {
                        // The cut bytes come from the device's own hex string in device.order, so
                        // different printers can use different cut commands. HexUtils turns that
                        // hex text into raw bytes.
                        listc.AddRange((HexUtils.HexStringToByte(device.order)));
                    }
                    // A closing reset leaves the printer in its initial state for the next job.
                    listc.AddRange(new byte[] { 0x1B, 0x40 });
                }
            }
            return listc.ToArray();
        }
        /// <summary>
        /// 解析蓝牙数据
        /// </summary>
        /// <param name="context"></param>
        /// <param name="device"></param>
        /// <returns></returns>
        public byte[] ResolverContextBluetooth(string context, DeviceInstance device)
        {

            // Same null and empty-array results as the USB builder. Bluetooth has no category
            // filter and no beep.
            if (string.IsNullOrEmpty(context))
            {
                return null;
            }
            // Rows are read the same way as in the USB builder, but alignment here comes from each
            // row's layout field.
            List<PrintEntity> printList = JsonConvert.DeserializeObject<List<PrintEntity>>(context);

            List<byte> listc = new List<byte>();
            if (printList != null && printList.Count > 0)
            {
                for (int i = 0; i < printList.Count; i++)
                {
                    /// 重置打印机为初始状态，如果有汉字就进入汉字模式
                    listc.AddRange(new byte[] { 0x1B, 0x40 });
                    // ESC M with 0x30 is sent after the reset. On the next line, alignment is
                    // built as hex text "1B613" plus layout, so layout must be one hex digit. For
                    // example, layout "1" gives "1B6131", which is bytes 1B 61 31 (ESC a with
                    // 0x31).
                    listc.AddRange(new byte[] { 27, 0x4D, 0x30 });
                    /// 设置对齐方式
                    listc.AddRange(HexUtils.HexStringToByte("1B613" + printList[i].layout));
                    // Logos and QR codes are not centered here. They take the row's layout
                    // alignment, which stays in force until the next row's reset.
                    if (!string.IsNullOrEmpty(printList[i].isLogo) && printList[i].isLogo == "1")
                    {
                        listc.AddRange(PrintLogo(printList[i].content));
                    }
                    else if (string.IsNullOrEmpty(printList[i].isQRCode) || printList[i].isQRCode == "0")
                    {
                        logger.Info("blooth print:" + printList[i].content);
                        int headinfo = printList[i].heightLevel;
                        int widthinfo = printList[i].widthLevel;
                        // Width and height levels are packed into nibbles exactly as in the USB
                        // builder.
                        byte info = (byte)(((widthinfo << 4) + (headinfo)) & 0xFF);
                        listc.AddRange(new byte[] { 0x1D, 0x21, info });                                                 //设置为普通文本类型
                        listc.AddRange(Encoding.Default.GetBytes(printList[i].content + "\n"));//内容加入打印列表
                    }
                    else
                    {
                        // No reset follows the QR code here. The line spacing set by PrintPic
                        // lasts until the next row's reset or the end of the stream.
                        listc.AddRange(PrintQrcode(printList[i].content));
                    }
                }
                // As with USB, an empty linefeednumber is written back into the device as "1".
                if (string.IsNullOrEmpty(device.linefeednumber))
                {
                    device.linefeednumber = "1";
                }
                //添加走纸行数
                for (int i = 0; i < Convert.ToInt32(device.linefeednumber); i++)
                {
                    listc.AddRange(new byte[] { 0x0A });
                }
                //切纸
                if ("1".Equals(device.iscut))
                {
                    // The Bluetooth stream ends with the cut bytes, with no beep and no closing
                    // reset.
                    listc.AddRange((HexUtils.HexStringToByte(device.order)));
                }
            }
            return listc.ToArray();
        }
        /// <summary>
        /// 解析LPT并口数据
        /// </summary>
        /// <param name="context"></param>
        /// <param name="device"></param>
        /// <returns></returns>
        public byte[] ResolverContextLPT(string context, DeviceInstance device)
        {
            // LPT output differs from USB mainly in how text size is sent: it uses ESC ! with mode
            // bits instead of GS ! with nibbles.
            if (string.IsNullOrEmpty(context))
            {
                return null;
            }
            List<PrintEntity> printList = JsonConvert.DeserializeObject<List<PrintEntity>>(context);

            List<byte> listc = new List<byte>();
            if (printList != null && printList.Count > 0)
            {
                for (int i = 0; i < printList.Count; i++)
                {
                    /// 重置打印机为初始状态，如果有汉字就进入汉字模式
                    listc.AddRange(new byte[] { 0x1B, 0x40 });                   
                    // Logo handling matches the USB builder: center, raster, reset.
                    if (!string.IsNullOrEmpty(printList[i].isLogo) && printList[i].isLogo == "1")
                    {
                        listc.AddRange(new byte[] { 27, 0x61, 0x01 });
                        listc.AddRange(PrintLogo(printList[i].content));
                        listc.AddRange(new byte[] { 0x1B, 0x40 });
                    }
                    else if (string.IsNullOrEmpty(printList[i].isQRCode) || printList[i].isQRCode == "0")
                    {
                        logger.Info("lpt print:" + printList[i].content);
                        int headinfo = printList[i].heightLevel;
                        int widthinfo = printList[i].widthLevel;
                        // ESC ! has one bit for double height (bit 4) and one for double width
                        // (bit 5). Levels 0 and 1 map directly: height 1 and width 1 give 0x10 +
                        // 0x20 = 0x30, and height 1 with width 0 gives 0x10.
                        if (headinfo < 2 && widthinfo < 2)
                        {
                            byte info = (byte)(((headinfo << 4) + (widthinfo << 5)) & 0xFF);
                            listc.AddRange(new byte[] { 0x1B, 0x21, info });                                                 //设置为普通文本类型
                        }
                        else
                        {
                            // Any level of 2 or more cannot be shown with ESC !, so the row falls
                            // back to normal size instead of being clamped to double.
                            listc.AddRange(new byte[] { 0x1B, 0x21, 0x00 });  
                        }
                        // Text is encoded with Encoding.Default and ends with a line feed, as in
                        // the other builders.
                        listc.AddRange(Encoding.Default.GetBytes(printList[i].content + "\n"));//内容加入打印列表
                    }
                    else
                    {
                        // QR rows are centered and reset like logo rows.
                        listc.AddRange(new byte[] { 0x1B, 0x61, 0x01 });   
                        listc.AddRange(PrintQrcode(printList[i].content));                                            //打印二维码
                        listc.AddRange(new byte[] { 0x1B, 0x40 });
                    }
                }
                // The default feed count is written back into the device object, as in the other
                // builders.
                if (string.IsNullOrEmpty(device.linefeednumber))
                {
                    device.linefeednumber = "1";
                }
                //添加走纸行数
                for (int i = 0; i < Convert.ToInt32(device.linefeednumber); i++)
                {
                    listc.AddRange(new byte[] { 0x0A });
                }
                //切纸
                if ("1".Equals(device.iscut))
                {
                    // The cut bytes come from device.order when iscut is "1". There is no beep
                    // option on this path.
                    listc.AddRange((HexUtils.HexStringToByte(device.order)));
                }
                // The closing reset clears any mode left by the last row.
                listc.AddRange(new byte[] { 0x1B, 0x40 });
            }
            return listc.ToArray();
        }
        /// <summary>
        /// 打印Logo图片
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public byte[] PrintLogo(string s)
        {
            // The content string must be base64 image data. Invalid base64 throws FormatException,
            // and unreadable image bytes make the Bitmap constructor throw.
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(s)))
            {
                // The image is scaled to 150 by 150 pixels whatever its aspect ratio, so every
                // logo prints as the same square before PrintPic turns it into bands.
                Bitmap bitLogo = new Bitmap(new Bitmap(stream), 150, 150);
                return PrintPic(bitLogo);
            }
        }
        public byte[] PrintQrcode(string s)
        {
            // The QR symbol is rendered at 250 by 250 pixels with UTF-8 content. DisableECI leaves
            // out the ECI marker that would otherwise declare that character set.
            EncodingOptions options = new QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = "UTF-8",  //设置内容编码
                Width = 250,             //设置二维码的宽度和高度
                Height = 250
            };
            // ZXing's BarcodeWriter renders straight to a Bitmap, which then goes through the same
            // band conversion as logos.
            BarcodeWriter barcodeWriter = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = options
            };

            // The whole payload must fit in one QR symbol. ZXing throws if the text is too long
            // for the largest version.
            Bitmap bitMap = barcodeWriter.Write(s);
            return PrintPic(bitMap);
        }
        /// <summary>
        /// 打印图片
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public byte[] PrintPic(Bitmap bmp)
        {
            // Output is ESC 3 0, then for each band an ESC * header, three bytes per pixel column,
            // and a line feed.
            List<byte> clist = new List<byte>();
            // ESC 3 with 0 sets line spacing to zero dots, so each 24-dot band prints directly
            // against the one before with no white gap.
            byte[] d = new byte[] { 0x1B, 0x33, 0 };
            clist.AddRange(d);

            // The same three-byte array is reused as the column buffer. AddRange copies its values
            // into the list, so clearing it afterwards does not change bytes already added.
            d[0] = 0;
            d[1] = 0;
            d[2] = 0;

            //Set ESC * command parameters.
            byte[] escBmp = new byte[] { 0x1B, 0x2A, 0x00, 0x00, 0x00 };
            // Mode 33 is the 24-dot double-density form of ESC *. nL and nH give the image width
            // in dots, low byte first.
            escBmp[2] = 33;
            // For example, a 250-pixel QR gives nL 250 and nH 0, and a 300-pixel image would give
            // nL 44 and nH 1.
            escBmp[3] = (byte)(bmp.Width % 256);
            escBmp[4] = (byte)(bmp.Width / 256);
            //Add lines.
            Color clr;
            // Band count is Height / 24 + 1. For a 150-pixel logo that is 7 bands: six full ones
            // cover rows 0 to 143, and the seventh covers rows 144 to 149, with its other 18 dots
            // left white.
            for (int j = 0; j < bmp.Height / 24 + 1; j++)
            {
                clist.AddRange(escBmp);

                for (int i = 0; i < bmp.Width; i++)
                {
                    for (int k = 0; k < 24; k++)
                    {
                        // Rows past the bottom of the image are skipped, so their bits stay 0
                        // (white) in the last band.
                        if ((j * 24 + k) < bmp.Height)
                        {
                            clr = bmp.GetPixel(i, j * 24 + k);
                            // A pixel prints as a dot when the average of its red, green and blue
                            // values is below 128. Alpha is ignored.
                            if (((clr.R + clr.G + clr.B) / 3 & 0xFF) < 128)
                            {
                                // Each column sends 24 vertical dots as 3 bytes, top dot in the
                                // high bit. For example, k = 10 goes into d[1] as 128 >> 2, which
                                // is 0x20.
                                d[k / 8] += (byte)(128 >> (k % 8));  //Switch coordinates,x change to y.
                            }
                        }
                    }
                    // Once its 24 dots are read, the column is added and the buffer cleared for
                    // the next column.
                    clist.AddRange(d);
                    d[0] = 0;
                    d[1] = 0;
                    d[2] = 0;
                }
                // The line feed advances the paper by one band. Because line spacing is zero,
                // bands join with no gap.
                byte[] newline = Encoding.GetEncoding("gb18030").GetBytes("\n");
                clist.AddRange(newline);
            }

            // ESC 3 is not undone here. Callers that follow with ESC @ restore normal line
            // spacing.
            return clist.ToArray();
        }

        /// <summary>
        /// 打印图片 - GS V 0 命令模式
        /// </summary>
        /// <param name="bm"></param>
        /// <param name="doubleWidth">倍宽[1:是 0:否]</param>
        /// <param name="doubleHeight">倍高[1:是 0:否]</param>
        private byte[] PrintPic(System.Drawing.Bitmap bm, Boolean doubleWidth, Boolean doubleHeight)
        {
            // Builds one GS v 0 raster command. Rows are packed left to right, 8 pixels per byte,
            // high bit first.
            int w = bm.Width, h = bm.Height;
            // Width is rounded up to a whole byte. For example, 150 pixels become 152, which is 19
            // bytes per row, and the two padding bits stay white.
            int _w = (w + 7) / 8 * 8;
            int zoomedWidth = _w;
            int zoomedHeight = h;
            int widthBytes = _w / 8;

            // The header is GS v 0, a mode byte, and then the byte width and the dot height, each
            // as two bytes with the low byte first.
            byte[] command = new byte[]{
                0x1D, 0x76, 0x30, 0x00,
                (byte)(widthBytes & 0xff), (byte)((widthBytes >> 8) & 0xff),
                (byte)(zoomedHeight & 0xff), (byte)((zoomedHeight >> 8) & 0xff)
            };

            byte[] zoomedData = new byte[zoomedHeight * widthBytes];

            // Bit 0 of the mode byte doubles width and bit 1 doubles height. Both together give
            // mode 3.
            if (doubleWidth)
            {
                command[3] |= 1;
            }
            if (doubleHeight)
            {
                command[3] |= 2;
            }

            // Darkness uses the same test as the band version: an average of red, green and blue
            // below 128 prints a dot.
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Color clr = bm.GetPixel(x, y);
                    if (((clr.R + clr.G + clr.B) / 3 & 0xFF) < 128)
                    {
                        // Pixel x goes into byte x / 8 of its row at bit 0x80 >> (x % 8). For
                        // example, x = 9 sets 0x40 in the second byte.
                        zoomedData[y * widthBytes + x / 8] |= (byte)(0x80 >> (x % 8));
                    }
                }
            }

            // The header and the pixel data are copied into one array so the command goes out as a
            // single block.
            byte[] result = new byte[command.Length + zoomedData.Length];
            for (int i = 0; i < command.Length; i++)
            {
                result[i] = command[i];
            }
            for (int i = 0; i < zoomedData.Length; i++)
            {
                result[command.Length + i] = zoomedData[i];
            }

            return result;
        }
        /// <summary>
        /// 解析冲击票据内容
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public List<ImpactPrintEntity> ResolverContextImpact(string json)
        {
            // Builds an impact-printer ticket as a list of table entities for TableUtils to
            // render. Every section's column widths add up to 800, so all tables share one page
            // width.
            List<ImpactPrintEntity> impactPrintEntities = new List<ImpactPrintEntity>();
            StringFormat format1 = new StringFormat();
            StringFormat format2 = new StringFormat()
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center
            };
            // Only the font's Height is used: half of it, rounded, is passed as the last argument
            // to most GetImpactPrintEntity calls in this method.
            Font TableFont = new Font("宋体", 10, FontStyle.Regular);
            // Fields missing from the JSON come through as null and are joined as empty text. A
            // null paydetails list throws later at ForEach.
            ImpactPrintModelEntity impactPrintModel = JsonConvert.DeserializeObject<ImpactPrintModelEntity>(json);
            //head
            Queue<string> _queue = new Queue<string>();
            // One queue feeds every section. Each section's values are enqueued just before the
            // DrawDataTable call that receives the queue, in column order.
            _queue.Enqueue("销售日期：" + impactPrintModel.saletime);
            _queue.Enqueue("顾客：" + impactPrintModel.membername);
            _queue.Enqueue("交易类型：" + impactPrintModel.tradename);
            _queue.Enqueue("收银员：" + impactPrintModel.cashiername);
            // The four head widths add up to 800 (225 + 230 + 170 + 175). DrawDataTable's first
            // argument matches the number of widths passed with it in every call here.
            int[] headcolswidth = new int[] { 225, 230, 170, 175 };
            impactPrintEntities.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(4, _queue, impactPrintModel.branchname), headcolswidth, false, false, true, format1, 1, 1, Convert.ToInt32(TableFont.Height * 0.5)));
            // The second head row gives the order number the wider right-hand column (575) so long
            // codes fit.
            _queue.Enqueue("导购员：" + impactPrintModel.assistantname);
            _queue.Enqueue("订单编号：" + impactPrintModel.ticketcode);
            int[] headcolswidth1 = new int[] { 225, 575 };
            impactPrintEntities.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(2, _queue), headcolswidth1, false, false, false, format1, 1, 1.5, Convert.ToInt32(TableFont.Height * 0.5)));
            //ticket
            int[] Tablecolswidth = new int[] { 115, 135, 180, 85, 55, 60, 60, 50, 60 };
            // There are nine column names to match the nine widths above, which add up to 800.
            string[] Columnname = new string[] { "货号", "条形码", "商品名称", "规格", "单位", "原价(元)", "折后价(元)", "数量", "小计(元)" };

            // Commodities are converted by TableUtils into rows under these headings, and the
            // table is drawn with the centered format2 layout.
            var commodityTable = (TableUtils.ListToDt(TableUtils.ResolverCommodity(impactPrintModel.commoditys), "", Columnname));
            impactPrintEntities.Add(TableUtils.GetImpactPrintEntity(
                    commodityTable, Tablecolswidth, true, true, false, format2, 2.2, 1.5, Convert.ToInt32(TableFont.Height * 0.5)));
            // The totals row lines up under the commodity table. It leaves the item-code cell
            // blank, puts the label under the barcode column, and puts the amount in words across
            // the merged name-to-discount columns.
            _queue.Enqueue("");
            _queue.Enqueue("合计");
            _queue.Enqueue(impactPrintModel.totalpricestr);
            _queue.Enqueue(impactPrintModel.totalnum);
            _queue.Enqueue(impactPrintModel.totalprice);
            // The merged third column is 180 + 85 + 55 + 60 + 60 = 440, so the five widths 115,
            // 135, 440, 50 and 60 still add up to 800. Quantity and subtotal stay aligned with the
            // table above.
            int[] colwidth2 = new int[] { Tablecolswidth[0], Tablecolswidth[1], Tablecolswidth[2] + Tablecolswidth[3] + Tablecolswidth[4] + Tablecolswidth[5] + Tablecolswidth[6], Tablecolswidth[7], Tablecolswidth[8] };
            impactPrintEntities.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(5, _queue, ""), colwidth2, false, true, false, format2, 2.2, 1.5, 0));
            // The remark table has one unnamed column. GetRemark splits the remark into pieces,
            // and each piece becomes one row across the full 800 width.
            DataTable remarkTable = new DataTable();
            string remark = "备注：" + impactPrintModel.remark;
            remarkTable.Columns.AddRange(new DataColumn[] { new DataColumn() });
            TableUtils.GetRemark(remark).ForEach(i => { remarkTable.Rows.Add(i); });
            // This width is the sum of all nine commodity columns, which is 800.
            int[] remarkwidth = new int[] { (Tablecolswidth[0] + Tablecolswidth[1] + Tablecolswidth[2] + Tablecolswidth[3] + Tablecolswidth[4] + Tablecolswidth[5] + Tablecolswidth[6] + Tablecolswidth[7] + Tablecolswidth[8]) };
            impactPrintEntities.Add(TableUtils.GetImpactPrintEntity(remarkTable, remarkwidth, false, false, false, format1, 1, 1.5, Convert.ToInt32(TableFont.Height * 0.5)));

            //bottom
            string total = impactPrintModel.total;
            string paytotal = impactPrintModel.paytotal;
            total = "应收：" + total;
            paytotal = "实收：" + paytotal;
            // Amount due and amount paid share one row of two 400-wide columns.
            _queue.Enqueue(total);
            _queue.Enqueue(paytotal);
            int[] bottomcolswidth = new int[] { 400, 400 };
            impactPrintEntities.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(2, _queue), bottomcolswidth, false, false, false, format1, 1, 1.5, Convert.ToInt32(TableFont.Height * 0.5)));

            // The payment label takes the first cell of the first payment row. Payments then fill
            // the next three cells.
            _queue.Enqueue("收款方式：");

            // k counts the payments already in the current row. When a fourth payment arrives, the
            // full row is emitted and a blank first cell is enqueued so that later payments stay
            // under the payment columns and not under the label.
            int k = 0;
            impactPrintModel.paydetails.ForEach(i =>
            {
                // For example, five payments give one row with the label and payments 1 to 3, then
                // a final row with a blank cell and payments 4 and 5. With three payments or
                // fewer, only the final row is emitted.
                if (k == 3)
                {
                    impactPrintEntities.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(4, _queue), new int[] { 80, 240, 240, 240 }, false, false, false, format1, 1, 1.5, Convert.ToInt32(TableFont.Height * 0.5)));
                    k = 0;
                    _queue.Enqueue("");
                }
                _queue.Enqueue(i.payname + "：" + i.payamount);
                k++;
            });
            // The last call emits whatever the loop left. With no payments, that is just the
            // label.
            impactPrintEntities.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(4, _queue), new int[] { 80, 240, 240, 240 }, false, false, false, format1, 1, 1.5, Convert.ToInt32(TableFont.Height * 0.5)));

            // Sections are returned in print order: head, commodities, totals, remark, amounts,
            // payments.
            return impactPrintEntities;
        }

        /// <summary>
        /// Builds the same sections as ResolverContextImpact, but returns the two head rows apart
        /// from the rest. Every GetImpactPrintEntity call passes 0 as the last argument here, where
        /// the other method passes half the font height.
        /// </summary>
        public ImpactTicketEntity ResolverContextImpact2(string json)
        {
            List<ImpactPrintEntity> head = new List<ImpactPrintEntity>();
            List<ImpactPrintEntity> ticket = new List<ImpactPrintEntity>();
            StringFormat format1 = new StringFormat();
            StringFormat format2 = new StringFormat()
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center
            };
            Font TableFont = new Font("宋体", 10, FontStyle.Regular);
            ImpactPrintModelEntity impactPrintModel = JsonConvert.DeserializeObject<ImpactPrintModelEntity>(json);
            //head
            Queue<string> _queue = new Queue<string>();
            _queue.Enqueue("销售日期：" + impactPrintModel.saletime);
            _queue.Enqueue("顾客：" + impactPrintModel.membername);
            _queue.Enqueue("交易类型：" + impactPrintModel.tradename);
            _queue.Enqueue("收银员：" + impactPrintModel.cashiername);
            int[] headcolswidth = new int[] { 225, 230, 170, 175 };
            // The branch name is passed with the first head row, as in ResolverContextImpact.
            head.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(4, _queue, impactPrintModel.branchname), headcolswidth, false, false, true, format1, 1, 1, 0));
            _queue.Enqueue("导购员：" + impactPrintModel.assistantname);
            _queue.Enqueue("订单编号：" + impactPrintModel.ticketcode);
            int[] headcolswidth1 = new int[] { 225, 575 };
            head.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(2, _queue), headcolswidth1, false, false, false, format1, 1, 1.5, 0));
            //ticket
            int[] Tablecolswidth = new int[] { 115, 135, 180, 85, 55, 60, 60, 50, 60 };
            string[] Columnname = new string[] { "货号", "条形码", "商品名称", "规格", "单位", "原价(元)", "折后价(元)", "数量", "小计(元)" };
            // The commodity table is built the same way as in ResolverContextImpact and starts the
            // ticket part.
            ticket.Add(TableUtils.GetImpactPrintEntity(
                    TableUtils.ListToDt(TableUtils.ResolverCommodity(impactPrintModel.commoditys), "", Columnname), Tablecolswidth, true, true, false, format2, 2.2, 1.5, 0));
            _queue.Enqueue("");
            _queue.Enqueue("合计");
            _queue.Enqueue(impactPrintModel.totalpricestr);
            _queue.Enqueue(impactPrintModel.totalnum);
            _queue.Enqueue(impactPrintModel.totalprice);
            int[] colwidth2 = new int[] { Tablecolswidth[0], Tablecolswidth[1], Tablecolswidth[2] + Tablecolswidth[3] + Tablecolswidth[4] + Tablecolswidth[5] + Tablecolswidth[6], Tablecolswidth[7], Tablecolswidth[8] };
            // The totals row uses the same merged 440-wide column, so it lines up under the
            // commodity table.
            ImpactPrintEntity bottomTable = TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(5, _queue, ""), colwidth2, false, true, false, format2, 2.2, 1.5, 0);
            ticket.Add(bottomTable);
            DataTable remarkTable = new DataTable();
            string remark = "备注：" + impactPrintModel.remark;
            remarkTable.Columns.AddRange(new DataColumn[] { new DataColumn() });
            TableUtils.GetRemark(remark).ForEach(i => { remarkTable.Rows.Add(i); });
            int[] remarkwidth = new int[] { (Tablecolswidth[0] + Tablecolswidth[1] + Tablecolswidth[2] + Tablecolswidth[3] + Tablecolswidth[4] + Tablecolswidth[5] + Tablecolswidth[6] + Tablecolswidth[7] + Tablecolswidth[8]) };
            ticket.Add(TableUtils.GetImpactPrintEntity(remarkTable, remarkwidth, false, false, false, format1, 1, 1.5, 0));

            //bottom
            string total = impactPrintModel.total;
            string paytotal = impactPrintModel.paytotal;
            total = "应收：" + total;
            paytotal = "实收：" + paytotal;
            _queue.Enqueue(total);
            _queue.Enqueue(paytotal);
            int[] bottomcolswidth = new int[] { 400, 400 };
            ticket.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(2, _queue), bottomcolswidth, false, false, false, format1, 1, 1.5, 0));

            _queue.Enqueue("收款方式：");

            int k = 0;
            impactPrintModel.paydetails.ForEach(i =>
            {
                if (k == 3)
                {
                    ticket.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(4, _queue), new int[] { 80, 240, 240, 240 }, false, false, false, format1, 1, 1.5, 0));
                    k = 0;
                    _queue.Enqueue("");
                }
                _queue.Enqueue(i.payname + "：" + i.payamount);
                k++;
            });
            ticket.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(4, _queue), new int[] { 80, 240, 240, 240 }, false, false, false, format1, 1, 1.5, 0));

            // titletable holds the head rows and tickettable holds everything from the commodity
            // table down.
            return new ImpactTicketEntity() { titletable = head, tickettable = ticket };
        }

        /// <summary>
        /// Returns one of two shapes: a command byte array for USB and Bluetooth, or a template
        /// list for driver printing. Callers must check which one they got. Other link types give
        /// null.
        /// </summary>
        public object ResolverContextBQ(LabelTemplate temp, DeviceInstance device)
        {
            object result = null;
            switch (Enum.GetName(typeof(PrinterTypeEnum), int.Parse(device.linktype)))
            {

                case "Drive"://驱动
                    result = ResolverContextDriveBQ(temp, device);
                    break;
                case "USB":
                case "Bluetooth":
                    // HANYIN devices use the overload that takes a direction string. Direction "0"
                    // also means no BLINE black-mark line is sent.
                    if (!string.IsNullOrEmpty(device.brand) && device.brand == "HANYIN")
                    {
                        result = ResolverContextUsbBQ(temp, device, "0");
                    }
                    else
                    {
                        result = ResolverContextUsbBQ(temp, device);
                    }
                    break;
            }
            return result;
        }
        /// <summary>
        /// Same routing as ResolverContextBQ, except Bluetooth is not handled here and gives null.
        /// Non-HANYIN USB devices use the BLINE builder below.
        /// </summary>
        public object ResolverContextBJQ(LabelTemplate temp, DeviceInstance device)
        {
            object result = null;
            switch (Enum.GetName(typeof(PrinterTypeEnum), int.Parse(device.linktype)))
            {
                case "USB":
                    if (!string.IsNullOrEmpty(device.brand) && device.brand == "HANYIN")
                    {
                        // Direction "1" makes the HANYIN builder add the BLINE black-mark setting.
                        result = ResolverContextUsbBQ(temp, device, "1");
                    }
                    else
                    {
                        result = ResolverContextUsbBJQ(temp, device);
                    }
                    break;
                // Driver output is the same template list that ResolverContextBQ produces.
                case "Drive"://驱动
                    result = ResolverContextDriveBQ(temp, device);
                    break;
            }
            return result;
        }
        /// <summary>
        /// 解析标签内容
        /// </summary>
        /// <param name="temp">标签模板</param>
        /// <param name="deviceInstance"></param>
        /// <returns></returns>
        public byte[] ResolverContextUsbBJQ(LabelTemplate temp, DeviceInstance deviceInstance)
        {
            // Writes label printer command text, one command per line. Any exception, such as a
            // non-numeric field or bad JSON, makes the whole result null.
            List<byte> listc = new List<byte>();
            try
            {
                string content = temp.content;
                string width = temp.width;
                string height = temp.height;
                // interval, row and rate are read but this builder never uses them, so it prints
                // one label across with no side-by-side copies.
                string interval = string.IsNullOrEmpty(temp.labelinterval) ? "0" : temp.labelinterval;
                string row = string.IsNullOrEmpty(temp.labelrow) ? "1" : temp.labelrow;
                string printcount = string.IsNullOrEmpty(deviceInstance.printnumber) ? "1" : deviceInstance.printnumber;
                string rate = temp.rate;
                // content is a JSON list of templates. Each template carries its own elements and
                // its own printTicketNums repeat count.
                List<TemplateEntity> contentList = JsonConvert.DeserializeObject<List<TemplateEntity>>(content);
                foreach (TemplateEntity template in contentList)
                {
                    // The round trip through JSON turns labelTemplate, whatever type it has, into
                    // a fresh list of element objects. Defaults written into those objects below
                    // do not reach the template.
                    List<TemplatePropertyEntity> imageInside = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(template.labelTemplate));
                    // The printer gets printTicketNums command blocks, and each block ends with
                    // PRINT printnumber. For example, 2 and 3 give 3 blocks of 2 labels each,
                    // which is 6 labels.
                    for (int p = 0; p < int.Parse(template.printTicketNums); p++)
                    {
                        ///换行
                        byte[] next = new byte[] { 0x0A };
                        List<string> plist = new List<string>();
                        // SIZE uses the template width and height in millimetres as given, without
                        // unit checks.
                        plist.Add("SIZE " + width + " mm," + height + " mm");
                        // BLINE sets black-mark detection with a fixed 32 mm mark. The 2-argument
                        // builder uses GAP for gap-sensing media instead.
                        plist.Add("BLINE 32 mm,0 mm");
                        plist.Add("DIRECTION 1");                      
                        plist.Add("REFERENCE 0,0");
                        plist.Add("SET TEAR ON");
                        plist.Add("CLS");
                        foreach (var line in imageInside)
                        {
                            // An element flagged as a barcode but with empty text goes to the TEXT
                            // branch and prints as an empty text item.
                            if (line.isBarCode == 1 && !string.IsNullOrEmpty(line.text))
                            {
                                // Only the part of the text before the first comma is encoded in
                                // the barcode.
                                string[] sizeStr = line.text.Split(',');
                                if (string.IsNullOrEmpty(line.barcodesize))
                                {
                                    line.barcodesize = "2,2";
                                }
                                // Positions are multiplied by 8 to give dot coordinates. For
                                // example, directionX 5 and directionY 3 give 40,24. The command
                                // draws a Code 128 barcode with its readable text shown, and
                                // barcodesize supplies the narrow and wide bar widths, "2,2" by
                                // default.
                                plist.Add("BARCODE " + ((int.Parse(line.directionX) * 8)).ToString() + "," + ((int.Parse(line.directionY) * 8)).ToString() +
                                    ",\"128\"," + int.Parse(line.height) + ",1," + line.angle + "," + line.barcodesize + ",\"" + sizeStr[0] + "\"");
                            }
                            else
                            {
                                // Text uses the printer's TSS24.BF2 font. line.font is inserted as
                                // given, so it must already be the two scale values that TEXT
                                // expects.
                                plist.Add("TEXT " + ((int.Parse(line.directionX) * 8)).ToString() + "," + ((int.Parse(line.directionY) * 8)).ToString() + ",\"TSS24.BF2\"," + line.angle +
                                                   "," + line.font +
                                                   ",\"" + line.text + "\"");
                            }
                        }
                        // printcount makes each PRINT produce that many copies. SOUND then sounds
                        // the buzzer once the block is printed.
                        plist.Add(" PRINT " + printcount);
                        plist.Add("SOUND 2,100");
                        // Empty lines are skipped, but every command built above has a prefix, so
                        // in practice all lines are sent.
                        foreach (var line in plist)
                        {
                            if (!string.IsNullOrEmpty(line))
                            {
                                // Each command is encoded with Encoding.Default, so Chinese text
                                // depends on the system code page matching the printer's.
                                byte[] to_byte = Encoding.Default.GetBytes(line);
                                listc.AddRange(to_byte);
                                listc.AddRange(next);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Setting the list to null makes any failure return null instead of a partial
                // command stream.
                listc = null;
            }

            return listc == null ? null : listc.ToArray();
        }
        /// <summary>
        /// Like the BJQ builder, but for gap media with DIRECTION 0, and it repeats each element
        /// across several labels printed side by side.
        /// </summary>
        public byte[] ResolverContextUsbBQ(LabelTemplate temp, DeviceInstance deviceInstance)
        {
            List<byte> listc = new List<byte>();
            try
            {
                string content = temp.content;
                string width = temp.width;
                string height = temp.height;
                // Spacing between labels and labels per row come from the device here, not from
                // the template.
                string interval = string.IsNullOrEmpty(deviceInstance.spacing) ? "0" : deviceInstance.spacing;
                string row = string.IsNullOrEmpty(deviceInstance.labelrow) ? "1" : deviceInstance.labelrow;
                string printcount = string.IsNullOrEmpty(deviceInstance.printnumber) ? "1" : deviceInstance.printnumber;
                string rate = temp.rate;
                List<TemplateEntity> contentList = JsonConvert.DeserializeObject<List<TemplateEntity>>(content);
                foreach (TemplateEntity template in contentList)
                {
                    List<TemplatePropertyEntity> imageInside = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(template.labelTemplate));
                    for (int p = 0; p < int.Parse(template.printTicketNums); p++)
                    {
                        ///换行
                        string gap = "GAP 2 mm,0 mm";
                        byte[] next = new byte[] { 0x0A };
                        List<string> plist = new List<string>();
                        // An empty spacing is written back into the device as "0", so the device
                        // object changes on every call that needed the default.
                        if (string.IsNullOrEmpty(deviceInstance.spacing) || deviceInstance.spacing.Equals(""))
                        {
                            deviceInstance.spacing = "0";
                        }
                        int interal = int.Parse(deviceInstance.spacing);
                        // Total width is row × width + (row − 1) × spacing. For example, width 40,
                        // row 2 and spacing 2 give 82 mm.
                        var size = (int.Parse(row) * int.Parse(width) + (int.Parse(row) - 1) * interal).ToString();
                        plist.Add("SIZE " + (size) + " mm," + height + " mm");
                        plist.Add(gap);
                        
                        plist.Add("DIRECTION 0");
                        plist.Add("REFERENCE 0,0");
                        plist.Add("SET TEAR ON");
                        plist.Add("CLS");
                        // Elements with empty text are skipped completely here, including barcode
                        // elements.
                        foreach (var line in imageInside)
                        {
                            // A non-integer width such as "40.5" makes int.Parse throw, and the
                            // whole result becomes null.
                            if (!string.IsNullOrEmpty(line.text))
                            {
                                if (line.isBarCode == 1)
                                {
                                    string[] sizeStr = line.text.Split(',');
                                    if (string.IsNullOrEmpty(line.barcodesize))
                                    {
                                        line.barcodesize = "2,2";
                                    }
                                    int wd = int.Parse(width);
                                    for (int t = 0; t < int.Parse(row); t++)
                                    {
                                        
                                        // Copy t is shifted right by t × (spacing + width)
                                        // millimetres before scaling to dots. For example,
                                        // directionX 5, t = 1, width 40 and spacing 2 give (5 +
                                        // 42) × 8 = 376.
                                        plist.Add("BARCODE " + (((int.Parse(line.directionX) + t * (interal + wd)) * 8)).ToString() + "," + ((int.Parse(line.directionY) * 8)).ToString() + ",\"128\"," + int.Parse(line.height) + ",1," + line.angle + "," + line.barcodesize + ",\"" + sizeStr[0] + "\"");
                                    }
                                }
                                else
                                {
                                    int wd = int.Parse(width);
                                    for (int t = 0; t < int.Parse(row); t++)
                                    {
                                        
                                        plist.Add("TEXT " + (((int.Parse(line.directionX) + t * (interal + wd)) * 8)).ToString() + "," + ((int.Parse(line.directionY) * 8)).ToString() + ",\"TSS24.BF2\"," + line.angle +
                                                   "," + line.font +
                                                   ",\"" + line.text + "\"");
                                    }
                                }
                            }
                        }
                        // Copies and the buzzer work as in the BJQ builder. This block prints
                        // every label in the row together.
                        plist.Add(" PRINT " + printcount);
                        plist.Add("SOUND 2,100");
                        foreach (var line in plist)
                        {
                            if (!string.IsNullOrEmpty(line))
                            {
                                byte[] to_byte = Encoding.Default.GetBytes(line);
                                listc.AddRange(to_byte);
                                listc.AddRange(next);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure returns null, as in the other command builders.
                listc = null;
            }

            return listc == null ? null : listc.ToArray();
        }
        /// <summary>
        /// HANYIN variant. Commands end with CR LF, spacing and labels per row come from the
        /// template, and direction chooses DIRECTION and whether BLINE is sent.
        /// </summary>
        public byte[] ResolverContextUsbBQ(LabelTemplate temp, DeviceInstance deviceInstance,string direction)
        {
            List<byte> listc = new List<byte>();
            try
            {
                //换行
                byte[] next = new byte[] { 0x0D, 0x0A };
                
                // The template width must be an integer in millimetres. labelinterval defaults to
                // 0 and labelrow to 1.
                int w = (int.Parse(temp.width));
                int m = int.Parse(string.IsNullOrEmpty(temp.labelinterval) ? "0" : temp.labelinterval);
                int p = int.Parse(string.IsNullOrEmpty(temp.labelrow) ? "1" : temp.labelrow);
                // Width is one label plus (p − 1) steps of spacing plus label. For example, w =
                // 40, m = 2 and p = 3 give 40 + 2 × 42 = 124 mm, the same as p × w + (p − 1) × m.
                string size = (w + (p - 1) * (m + w)).ToString() ;
                string printcount= string.IsNullOrEmpty(deviceInstance.printnumber) ? "1" : deviceInstance.printnumber;
                List<TemplateEntity> contentList = JsonConvert.DeserializeObject<List<TemplateEntity>>(temp.content);
                foreach (TemplateEntity template in contentList)
                {
                    List<TemplatePropertyEntity> imageInside = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(template.labelTemplate));
                    for (int index = 0; index < int.Parse(template.printTicketNums); index++)
                    {
                        List<string> plist = new List<string>();
                        plist.Add("SIZE " + (size) + " mm," + temp.height + " mm");
                        // Only direction "1" adds the BLINE black-mark setting. Direction "0"
                        // sends no gap or mark command.
                        if ("1".Equals(direction))
                        {
                            plist.Add("BLINE 32 mm,0 mm");
                        }
                        plist.Add("DIRECTION "+ direction);
                        plist.Add("REFERENCE 0,0");
                        plist.Add("SET TEAR ON");
                        plist.Add("CLS");
                        foreach (var line in imageInside)
                        {
                            // As in the BJQ builder, a barcode element with empty text falls
                            // through to the TEXT branch.
                            if (line.isBarCode == 1 && !string.IsNullOrEmpty(line.text))
                            {
                                string[] sizeStr = line.text.Split(',');                                                               
                                for (int i = 0; i < p; i++)
                                {
                                    // Barcodes are repeated across the p labels at the same
                                    // offsets as text. barcodesize is passed as given here, with
                                    // no "2,2" default.
                                    plist.Add("BARCODE " + (((int.Parse(line.directionX) + i * (m + w)) * 8)).ToString() + "," +
                                        ((int.Parse(line.directionY) * 8)).ToString() + ",\"128\"," + int.Parse(line.height) + ",1," +
                                        line.angle + "," + line.barcodesize + ",\"" + sizeStr[0] + "\"");
                                }
                            }
                            else
                            {                             
                                for (int i = 0; i < p; i++)
                                {
                                    // line.font must be "a,b". A null font throws here, outside
                                    // the inner try, and makes the whole result null.
                                    string[] fontStyle = line.font.Split(',');
                                    string fontValue = "2,2";
                                    try
                                    {
                                        // Each font value is multiplied by 25 for the TEXT scale.
                                        // For example, "1,1" becomes "25,25". A non-numeric part
                                        // or a missing second part drops to "2,2".
                                        fontValue = (int.Parse(fontStyle[0]) * 25) + "," + (int.Parse(fontStyle[1]) * 25);
                                    }
                                    catch
                                    {
                                        fontValue = "2,2";
                                    }
                                    // Text uses the printer font named "9", with the scaled values
                                    // above in place of the raw font field.
                                    plist.Add("TEXT " + (((int.Parse(line.directionX) + i * (m + w)) * 8)).ToString()
                                        + "," + ((int.Parse(line.directionY) * 8)).ToString()
                                        + ",\"9\"," + line.angle + "," + fontValue + ",\"" + line.text + "\"");
                                }
                            }
                        }
                        // PRINT has no leading space here, and each command line ends with CR LF.
                        plist.Add("PRINT " + printcount);
                        plist.Add("SOUND 2,100");
                        foreach (var line in plist)
                        {
                            if (!string.IsNullOrEmpty(line))
                            {
                                // Commands are encoded with Encoding.Default, as in the other
                                // label builders.
                                byte[] to_byte = Encoding.Default.GetBytes(line);
                                listc.AddRange(to_byte);
                                listc.AddRange(next);                       
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                listc = null;
            }
            return listc == null ? null : listc.ToArray();
        }

        /// <summary>
        /// 解析标签内容
        /// </summary>
        /// <param name="temp">标签模板</param>
        /// <param name="deviceInstance"></param>
        /// <returns></returns>
        public List<TemplateEntity> ResolverContextDriveBQ(LabelTemplate temp, DeviceInstance deviceInstance)
        {
            // Builds label layouts for printing through a driver. Each printed label gets its own
            // TemplateEntity, with element positions still in template units, not dots.
            List<TemplateEntity> print = new List<TemplateEntity>();
            try
            {
                int width = (int.Parse(temp.width));
                // Spacing, labels per row and copies come from the device, each defaulting when
                // empty.
                int interval = int.Parse(string.IsNullOrEmpty(deviceInstance.spacing) ? "0" : deviceInstance.spacing);
                int row = int.Parse(string.IsNullOrEmpty(deviceInstance.labelrow) ? "1" : deviceInstance.labelrow);
                int printcount = int.Parse(string.IsNullOrEmpty(deviceInstance.printnumber) ? "1" : deviceInstance.printnumber);
                string rate = temp.rate;
                List<TemplateEntity> contentList = JsonConvert.DeserializeObject<List<TemplateEntity>>(temp.content);
                foreach (TemplateEntity template in contentList)
                {
                    List<TemplatePropertyEntity> imageInside = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(template.labelTemplate));
                    // Copies are expanded here, not by a printer command. printcount 2 and
                    // printTicketNums 3 give 6 TemplateEntity entries for each template.
                    for (int p = 0; p < printcount * int.Parse(template.printTicketNums); p++)
                    {
                        List<TemplatePropertyEntity> list = new List<TemplatePropertyEntity>();
                        foreach (var line in imageInside)
                        {
                            for (int i = 0; i < row; i++)
                            {
                                // Each element is copied once per label in the row, and only
                                // directionX changes. New objects mean the output never shares
                                // elements with the parsed template.
                                TemplatePropertyEntity entity = new TemplatePropertyEntity()
                                {
                                    angle = line.angle,
                                    barcodesize = line.barcodesize,
                                    directionY = line.directionY,
                                    disX = line.disX,
                                    disY = line.disY,
                                    font = line.font,
                                    height = line.height,
                                    isBarCode = line.isBarCode,
                                    isEdit = line.isEdit,
                                    name = line.name,
                                    text = line.text,
                                    directionX = (int.Parse(line.directionX) + i * (interval + width)).ToString()
                                };
                                list.Add(entity);
                            }
                        }
                        // Each printed label becomes one TemplateEntity that holds only the
                        // expanded element list.
                        print.Add(new TemplateEntity { labelTemplate = list });
                    }
                }
            }
            catch (Exception)
            {
            }
            // Exceptions are swallowed, so a failure partway through returns the labels built so
            // far instead of null.
            return print;
        }

        /// <summary>
        /// 解析收银小票的内容
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public byte[] ResolverContext(string context)
        {
            // Receipt builder without a device. It uses the shared printer configuration for feed
            // lines and always ends with ESC i.
            if (string.IsNullOrEmpty(context))
            {
                return null;
            }
            List<PrintEntity> printList = JsonConvert.DeserializeObject<List<PrintEntity>>(context);
            List<byte> listc = new List<byte>();
            if (printList != null && printList.Count > 0)
            {
                for (int i = 0; i < printList.Count; i++)
                {
                    ///重置打印机为初始状态，如果有汉字就进入汉字模式
                    listc.AddRange(new byte[] { 0x1B, 0x40});   
                    // Row handling matches the USB builder, except there is no category filter,
                    // beep or device-specific cut.
                    if (!string.IsNullOrEmpty(printList[i].isLogo) && printList[i].isLogo == "1")
                    {
                        listc.AddRange(new byte[] { 0x1B, 0x61, 0x01 });//Logo居中打印
                        listc.AddRange(PrintLogo(printList[i].content));
                        listc.AddRange(new byte[] { 0x1B, 0x40});
                    }
                    else if (string.IsNullOrEmpty(printList[i].isQRCode) || printList[i].isQRCode == "0")
                    {
                        logger.Info("print:" + printList[i].content);
                        int headinfo = printList[i].heightLevel;
                        int widthinfo = printList[i].widthLevel;
                        byte info = (byte)(((widthinfo << 4)+(headinfo)) & 0xFF);
                        listc.AddRange(new byte[] { 0x1D, 0x21, info });    //设置为普通文本类型
                        listc.AddRange(Encoding.Default.GetBytes(printList[i].content+"\n"));//内容加入打印列表
                    }
                    else
                    {
                        logger.Info("print:" + printList[i].content);
                        listc.AddRange(new byte[] { 0x1B, 0x61, 0x01 });
                        listc.AddRange(PrintQrcode(printList[i].content));
                        listc.AddRange(new byte[] { 0x1B, 0x40 });
                    }
                }
                // An empty tailline is written back into the shared PrinterManager configuration,
                // so other users of that configuration see "1" afterwards.
                if (string.IsNullOrEmpty(PrinterManager.Instance.PrinterConfigEntity.tailline)) {
                    PrinterManager.Instance.PrinterConfigEntity.tailline = "1";
                }
                for (int i = 0; i < Convert.ToInt32(PrinterManager.Instance.PrinterConfigEntity.tailline); i++) {
                    listc.AddRange(new byte[]{ 0x0A});                    
                }
                // ESC i is sent as a fixed cut command, unlike the device builders, which take
                // their cut bytes from device.order.
                listc.AddRange(new byte[] { 0x1B, 0x69});//切纸
                listc.AddRange(new byte[] { 0x1B,0x40});
            }
            return listc.ToArray();
        }

        /// <summary>
        /// Always returns null. Driver receipts are not built here.
        /// </summary>
        public List<PrintEntity> ResolverContextDrive(string context)
        {
            return null;
        }

        /// <summary>
        /// Always returns null whatever printer type is given.
        /// </summary>
        public byte[] ResolverContext(string context, PrinterTypeEnum printerType)
        {
            return null;
        }
    }
}
