/*
 * Turns a JSON array of print entries into raw printer command bytes, with one encoder per
 * connection type and a dispatcher that picks among them, plus helpers that build drawing data for
 * driver-based and impact printers. Each byte encoder deserializes the list, resets the printer
 * before every entry, emits a logo image, a QR code or styled text, and ends with blank feed lines
 * whose count comes from the shared PrinterManager configuration. Logos and generated QR codes
 * become bitmaps that PrintPic rasterizes into stripes 24 pixels high. The impact methods build
 * receipt tables, all 800 units wide, from a separate JSON model.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using FendaTec;
using FendaTec.Core.InterFaces.PrintModuleI;
using FendaTec.Models;
using System.IO;
using ZXing.QrCode;
using ZXing;
using ZXing.Common;
using log4net;
using System.Reflection;
using FendaTec.Enums;
using FendaTec.Utils;

namespace FendaTec.Printers
{
    /// <summary>
    /// 解析打印类（主打印机V1.0.1之前使用）
    /// </summary>
    public class ResolverPrintModelOld : IPrintContext
    {
        /// <summary>
        /// Shared by every instance; the encoders log the content of each text entry, and in some
        /// encoders each QR entry, before encoding it.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns null for a null or empty string but an empty array when the JSON is the literal
        /// null or an empty list, so callers must handle both. The tail feed, cut and reset are
        /// appended only when at least one entry exists. Invalid JSON throws from the deserializer.
        /// </summary>
        public byte[] ResolverContext(string context)
        {
            if (string.IsNullOrEmpty(context))
                return null;

            List<FendaTec.Models.PrintEntity> prints = JsonConvert.DeserializeObject<List<FendaTec.Models.PrintEntity>>(context);
            List<byte> listByte = new List<byte>();
            if (prints != null && prints.Count > 0)
            {
                for (int i = 0; i < prints.Count; i++)
                {

                    // Every entry begins with a reset, so alignment and character size never carry
                    // over from the previous entry.
                    listByte.AddRange(new byte[] { 0x1B, 0x40 }); //复合指令,初始化打印机
                    // The logo flag is checked first, so an entry marked as both logo and QR
                    // prints as a logo; a QR flag that is missing, empty or "0" means plain text,
                    // and any other value means QR.
                    if (!string.IsNullOrEmpty(prints[i].isLogo) && prints[i].isLogo == "1")
                    {
                        listByte.AddRange(new byte[] { 0x1B, 0x61, 01 }); //设置居中
                        // Here content must be Base64 image data; the reset after it clears the
                        // centering before the next entry.
                        listByte.AddRange(PrintLogo(prints[i].content));
                        listByte.AddRange(new byte[] { 0x1B, 0x40 });
                    }
                    else if (string.IsNullOrEmpty(prints[i].isQRCode) || prints[i].isQRCode == "0")
                    {
                        logger.Info("print:" + prints[i].content);
                        int heightLevel = prints[i].heightLevel;//高
                        int widthLevel = prints[i].widthLevel;//宽
                        // `+` binds tighter than `&`, so this is ((w << 4) + h) & 0xFF. The high
                        // nibble is the width multiplier and the low nibble the height, so w=1,
                        // h=1 gives 0x11 (double height and width). Values above 15 spill into the
                        // other nibble.
                        byte level = (byte)((widthLevel << 4) + heightLevel & 0xFF);
                        listByte.AddRange(new byte[] { 0x1D, 0x21, level });
                        // Text is encoded with Encoding.Default, and the appended newline makes
                        // each entry one printed line in the size set just above.
                        listByte.AddRange(Encoding.Default.GetBytes(prints[i].content + "\n"));

                    }
                    else
                    {
                        logger.Info("print:" + prints[i].content);
                        listByte.AddRange(new byte[] { 0x1B, 0x61, 01 });
                        listByte.AddRange(PrintQrcode(prints[i].content));
                        listByte.AddRange(new byte[] { 0x1B, 0x40 });
                    }
                }
                // An empty tailline in the shared configuration is written back as "1", so this
                // call changes global state; Convert.ToInt32 is re-evaluated on each loop test and
                // throws for non-numeric text.
                if (string.IsNullOrEmpty(PrinterManager.Instance.PrinterConfigEntity.tailline))
                    PrinterManager.Instance.PrinterConfigEntity.tailline = "1";
                for (int i = 0; i < Convert.ToInt32(PrinterManager.Instance.PrinterConfigEntity.tailline); i++)
                {
                    listByte.AddRange(new byte[] { 0x0A });//换行
                }
                // The cut follows the feed lines, and a final reset returns the printer to its
                // defaults.
                listByte.AddRange(new byte[] { 0x1B, 0x69 });//切刀
                listByte.AddRange(new byte[] { 0x1B, 0x40 });
            }
            return listByte.ToArray();
        }


        /// <summary>
        /// 区分蓝牙打印机指令
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public byte[] ResolverContextBluetooth(string context)
        {
            // Handles entries like ResolverContext, except that each entry also gets an extra
            // three-byte command and a per-entry alignment command, logos and QR codes are not
            // followed by a reset, and the job ends with feed lines only, with no cut or final
            // reset.
            if (string.IsNullOrEmpty(context))
                return null;
            List<FendaTec.Models.PrintEntity> prints = JsonConvert.DeserializeObject<List<FendaTec.Models.PrintEntity>>(context);
            List<byte> listByte = new List<byte>();
            if (prints != null && prints.Count > 0)
            {
                for (int i = 0; i < prints.Count; i++)
                {
                    listByte.AddRange(new byte[] { 0x1B, 0x40 }); //复合指令,初始化打印机
                    listByte.AddRange(new byte[] { 0x1B, 0x4D, 48 });
                    // layout is appended as one hex digit to form the third byte, so it must be a
                    // single hex character: "1" yields 1B 61 31.
                    listByte.AddRange(HexUtils.HexStringToByte("1B613" + prints[i].layout));
                    if (!string.IsNullOrEmpty(prints[i].isLogo) && prints[i].isLogo == "1")
                    {
                        listByte.AddRange(PrintLogo(prints[i].content));
                    }
                    else if (string.IsNullOrEmpty(prints[i].isQRCode) || prints[i].isQRCode == "0")
                    {
                        logger.Info("usb print:" + prints[i].content);
                        int heightLevel = prints[i].heightLevel;//高
                        int widthLevel = prints[i].widthLevel;//宽
                        // Same width/height nibble packing as in ResolverContext.
                        byte level = (byte)((widthLevel << 4) + heightLevel & 0xFF);
                        listByte.AddRange(new byte[] { 0x1D, 0x21, level });

                        listByte.AddRange(Encoding.Default.GetBytes(prints[i].content + "\n"));

                    }
                    else
                    {
                        // No reset follows the image; the next entry's reset, if there is one,
                        // clears the alignment.
                        listByte.AddRange(PrintQrcode(prints[i].content));
                    }
                }
                if (string.IsNullOrEmpty(PrinterManager.Instance.PrinterConfigEntity.tailline))
                    PrinterManager.Instance.PrinterConfigEntity.tailline = "1";
                for (int i = 0; i < Convert.ToInt32(PrinterManager.Instance.PrinterConfigEntity.tailline); i++)
                {
                    listByte.AddRange(new byte[] { 0x0A });//换行
                }
            }
            return listByte.ToArray();
        }


        /// <summary>
        /// 区分LPT打印机指令
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public byte[] ResolverContextLPT(string context)
        {
            // Matches ResolverContext, including the cut and final reset, but sets text size with
            // a different three-byte command whose value is built from separate bits instead of
            // nibbles.
            if (string.IsNullOrEmpty(context))
                return null;
            List<FendaTec.Models.PrintEntity> prints = JsonConvert.DeserializeObject<List<FendaTec.Models.PrintEntity>>(context);
            List<byte> listByte = new List<byte>();
            if (prints != null && prints.Count > 0)
            {
                for (int i = 0; i < prints.Count; i++)
                {
                    listByte.AddRange(new byte[] { 0x1B, 0x40 }); //复合指令,初始化打印机

                    if (!string.IsNullOrEmpty(prints[i].isLogo) && prints[i].isLogo == "1")
                    {
                        listByte.AddRange(new byte[] { 0x1B, 0x61, 01 }); //设置居中
                        listByte.AddRange(PrintLogo(prints[i].content));
                        listByte.AddRange(new byte[] { 0x1B, 0x40 });
                    }
                    else if (string.IsNullOrEmpty(prints[i].isQRCode) || prints[i].isQRCode == "0")
                    {
                        logger.Info("lpt print:" + prints[i].content);
                        int heightLevel = prints[i].heightLevel;//高
                        int widthLevel = prints[i].widthLevel;//宽
                        //调整下高宽度，默认从左上角开始
                        if (heightLevel < 2 && widthLevel < 2)
                        {
                            // Only levels 0 or 1 reach here: height goes to bit 4 and width to bit
                            // 5, so h=1, w=1 gives 0x10+0x20=0x30 and h=1, w=0 gives 0x10.
                            byte level = (byte)(((heightLevel << 4) + (widthLevel << 5)) & 0xFF);
                            listByte.AddRange(new byte[] { 0x1B, 0x21, level });
                        }
                        else
                        {
                            // If either level is 2 or more, both fall back to 0 rather than being
                            // clamped, so h=2, w=0 prints at normal size.
                            listByte.AddRange(new byte[] { 0x1B, 0x21, 0 });
                        }


                        // Same default-encoding text line as the other encoders; the size command
                        // above applies to it.
                        listByte.AddRange(Encoding.Default.GetBytes(prints[i].content + "\n"));
                    }
                    else
                    {
                        logger.Info("print:" + prints[i].content);
                        listByte.AddRange(new byte[] { 0x1B, 0x61, 01 });
                        listByte.AddRange(PrintQrcode(prints[i].content));
                        listByte.AddRange(new byte[] { 0x1B, 0x40 });
                    }
                }
                if (string.IsNullOrEmpty(PrinterManager.Instance.PrinterConfigEntity.tailline))
                    PrinterManager.Instance.PrinterConfigEntity.tailline = "1";
                for (int i = 0; i < Convert.ToInt32(PrinterManager.Instance.PrinterConfigEntity.tailline); i++)
                {
                    listByte.AddRange(new byte[] { 0x0A });//换行
                }
                listByte.AddRange(new byte[] { 0x1B, 0x69 });//切刀
                listByte.AddRange(new byte[] { 0x1B, 0x40 });
            }
            return listByte.ToArray();
        }


        /// <summary>
        /// Like the Bluetooth encoder without the extra command after the reset, but QR entries are
        /// sent as a command the printer renders itself instead of as a rasterized image; the job
        /// ends with feed lines and no cut.
        /// </summary>
        public byte[] ResolverContextSerialPort(string context)
        {
            if (string.IsNullOrEmpty(context))
                return null;

            List<FendaTec.Models.PrintEntity> prints = JsonConvert.DeserializeObject<List<FendaTec.Models.PrintEntity>>(context);
            List<byte> listByte = new List<byte>();
            if (prints != null && prints.Count > 0)
            {
                for (int i = 0; i < prints.Count; i++)
                {

                    listByte.AddRange(new byte[] { 0x1B, 0x40 }); //复合指令,初始化打印机

                    listByte.AddRange(HexUtils.HexStringToByte("1B613" + prints[i].layout));
                    if (!string.IsNullOrEmpty(prints[i].isLogo) && prints[i].isLogo == "1")
                    {
                        // The logo is printed with the per-entry alignment and no trailing reset.
                        listByte.AddRange(PrintLogo(prints[i].content));
                    }
                    else if (string.IsNullOrEmpty(prints[i].isQRCode) || prints[i].isQRCode == "0")
                    {
                        logger.Info("usb print:" + prints[i].content);
                        int heightLevel = prints[i].heightLevel;//高
                        int widthLevel = prints[i].widthLevel;//宽
                        byte level = (byte)((widthLevel << 4) + heightLevel & 0xFF);
                        listByte.AddRange(new byte[] { 0x1D, 0x21, level });

                        listByte.AddRange(Encoding.Default.GetBytes(prints[i].content + "\n"));
                    }
                    else
                    {
                        // content is turned into a hex string, then framed by a fixed command
                        // prefix and a two-byte length, and HexToByte converts the whole string
                        // back to bytes.
                        string strHex = StringUtils.StringToHex16String(prints[i].content);

                        // The argument after "4C06" is the data byte count as a low byte followed
                        // by a high byte. The count is half the hex length, so 20 bytes of
                        // content gives "14" "00".
                        byte[] qrByte = StringUtils.HexToByte("1D5A021B5A034C06" + string.Format("{0:X2}{1:X2}", (strHex.Length / 2) % 256, (strHex.Length / 2) / 256) + strHex);
                        listByte.AddRange(qrByte);
                    }
                }
                if (string.IsNullOrEmpty(PrinterManager.Instance.PrinterConfigEntity.tailline))
                    PrinterManager.Instance.PrinterConfigEntity.tailline = "1";
                for (int i = 0; i < Convert.ToInt32(PrinterManager.Instance.PrinterConfigEntity.tailline); i++)
                {
                    listByte.AddRange(new byte[] { 0x0A });//换行
                }
            }
            return listByte.ToArray();
        }


        /// <summary>
        /// USB, SerialPort and Network all use ResolverContext, so ResolverContextSerialPort is not
        /// reached through this switch; any other enum value leaves the result null.
        /// </summary>
        public byte[] ResolverContext(string context, FendaTec.Enums.PrinterTypeEnum printerType)
        {
            byte[] byteArray = null;
            switch (printerType)
            {
                case PrinterTypeEnum.USB:
                case PrinterTypeEnum.SerialPort:
                case PrinterTypeEnum.Network:
                    byteArray = this.ResolverContext(context); break;
                case PrinterTypeEnum.Bluetooth:
                    byteArray = this.ResolverContextBluetooth(context); break;
                case PrinterTypeEnum.LPT:
                    byteArray = this.ResolverContextLPT(context); break;
            }
            return byteArray;
        }



        /// <summary>
        /// Returns the parsed entries with a font assigned for drawing through a driver instead of
        /// raw bytes. Only heightLevel 1 together with widthLevel 1 gets 18-point; every other pair
        /// gets 9-point, so w=1, h=0 is still 9-point. Null, empty or JSON-null input returns null.
        /// </summary>
        public List<PrintEntity> ResolverContextDrive(string context)
        {
            if (string.IsNullOrEmpty(context))
                return null;
            List<PrintEntity> prints = JsonConvert.DeserializeObject<List<FendaTec.Models.PrintEntity>>(context);
            if (prints != null && prints.Count > 0)
            {
                for (int i = 0; i < prints.Count; i++)
                {
                    if (1 == prints[i].heightLevel && 1 == prints[i].widthLevel)
                        prints[i].font = new Font("宋体", 18, FontStyle.Regular);
                    else
                        prints[i].font = new Font("宋体", 9, FontStyle.Regular);
                }
            }
            return prints;
        }
        public byte[] PrintLogo(string s)
        {
            // Decodes Base64 into an image and scales it to 150 by 150 pixels without keeping its
            // aspect ratio, so PrintPic emits 150 columns in 7 stripes. Invalid Base64 throws
            // FormatException.
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(s)))
            {
                Image img = new Bitmap(ms);
                Image image = new Bitmap(img, 150, 150);
                return PrintPic((Bitmap)image);
            }
        }
        public byte[] PrintQrcode(string s)
        {
            // 250 by 250 is the size requested from ZXing with UTF-8 text and ECI disabled; the
            // width of the returned bitmap sets the column count that PrintPic writes into its
            // header.
            EncodingOptions encodingOptions = new QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = "UTF-8",
                Width = 250,
                Height = 250,
            };
            BarcodeWriter barcodeWriter = new BarcodeWriter
            {
                Options = encodingOptions,
                Format = BarcodeFormat.QR_CODE
            };
            Bitmap image = (Bitmap)barcodeWriter.Write(s);
            return PrintPic(image);
        }
        /// <summary>
        /// Rasterizes the bitmap into horizontal stripes 24 pixels high. Each stripe starts with
        /// base2, then gives three bytes for each pixel column whose bits cover the stripe's 24
        /// rows from the top, most significant bit first, and ends with a newline.
        /// </summary>
        public byte[] PrintPic(Bitmap bmp)
        {
            var listByte = new List<byte>();
            byte[] startPrint = new byte[] { 0x1B, 0x33, 0x00 };
            listByte.AddRange(startPrint);
            // startPrint is reused as the three-byte column buffer once its command bytes are
            // queued; AddRange copies the current values, so clearing the array afterwards leaves
            // the queued bytes unchanged.
            startPrint[0] = 0x00;
            startPrint[1] = 0x00;
            startPrint[2] = 0x00;
            Color col;
            byte[] base2 = new byte[] { 0x1B, 0x2A, 0x00, 0x00, 0x00 };
            base2[2] = (byte)(32 + 1);
            // Width is split into low and high bytes: 250 pixels gives 250 and 0, while 300 pixels
            // gives 44 and 1.
            base2[3] = (byte)(bmp.Width % 256);
            base2[4] = (byte)(bmp.Width / 256);

            // Runs Height/24 + 1 times: a 150-pixel-high image gives 7 stripes, the last covering
            // rows 144 to 149 with its remaining bits left at 0.
            for (int i = 0; i < bmp.Height / 24 + 1; i++)
            {
                listByte.AddRange(base2);
                for (int j = 0; j < bmp.Width; j++)
                {
                    for (int n = 0; n < 24; n++)
                    {
                        if ((i * 24 + n) < bmp.Height)
                        {
                            col = bmp.GetPixel(j, i * 24 + n);
                            // A pixel counts as dark only when none of its red, green and blue
                            // channels equals 255; each dark pixel sets one bit.
                            if (col.R != 255 && col.B != 255 && col.G != 255)
                            {
                                // Row n of the stripe maps to byte n/8 and bit 0x80>>(n%8), so
                                // n=10 sets 0x20 in the second byte. Each bit is set at most once
                                // per column, so the addition never carries.
                                startPrint[n / 8] += (byte)(0x80 >> (n % 8));
                            }
                        }
                    }
                    listByte.AddRange(startPrint);
                    startPrint[0] = 0x00;
                    startPrint[1] = 0x00;
                    startPrint[2] = 0x00;
                }
                // GB18030 encodes "\n" as the single byte 0x0A.
                byte[] nextLine = System.Text.Encoding.GetEncoding("gb18030").GetBytes("\n");
                listByte.AddRange(nextLine);
            }
            return listByte.ToArray();
        }


        #region 出单格式
        /// <summary>
        /// Builds a receipt as tables in print order: a header titled with the branch name, a
        /// second header row, the goods table, a totals row, remarks, amounts due and paid, and
        /// payment methods. Every table is 800 units wide; the goods widths
        /// 115+135+180+85+55+60+60+50+60 sum to 800. Most tables get half the table font height as
        /// their last argument, and the totals row gets 0.
        /// </summary>
        public List<ImpactPrintEntity> ResolverContextImpact(string json)
        {
            List<ImpactPrintEntity> printList = new List<ImpactPrintEntity>();
            // format keeps the defaults, while formatCenter centers text both ways for the goods
            // and totals tables.
            StringFormat format = new StringFormat();
            StringFormat formatCenter = new StringFormat();
            formatCenter.Alignment = StringAlignment.Center;
            formatCenter.LineAlignment = StringAlignment.Center;
            // TableFont is read only for its Height.
            Font TableFont = new Font("宋体", 10, FontStyle.Regular);
            ImpactPrintModelEntity entity = JsonConvert.DeserializeObject<ImpactPrintModelEntity>(json);


            // One queue feeds every DrawDataTable call. Cells are queued in reading order, and the
            // first argument gives the column count, so the four entries here fill one row of four
            // columns.
            Queue<string> _queue = new Queue<string>();
            _queue.Enqueue("销售日期：" + entity.saletime);
            _queue.Enqueue("顾客：" + entity.membername);
            _queue.Enqueue("交易类型：" + entity.tradename);
            _queue.Enqueue("收银员：" + entity.cashiername);
            printList.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(4, _queue, entity.branchname), new int[] { 225, 230, 170, 175 },
                false, false, true, format, 1, 1, Convert.ToInt32(TableFont.Height * 0.5)));

            _queue.Enqueue("导购员：" + entity.assistantname);
            _queue.Enqueue("订单编号：" + entity.ticketcode);
            printList.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(2, _queue, ""), new int[] { 225, 575 },
                false, false, false, format, 1, 1.5, Convert.ToInt32(TableFont.Height * 0.5)));
            int[] widths = new int[] { 115, 135, 180, 85, 55, 60, 60, 50, 60 };
            string[] columns = new[] { "货号", "条形码", "商品名称", "规格", "单位", "原价(元)", "折后价(元)", "数量", "小计(元)" };
            printList.Add(TableUtils.GetImpactPrintEntity(TableUtils.ListToDt<CommodityTableEntity>(TableUtils.ResolverCommodity(entity.commoditys), "", columns), widths,
                true, true, false, formatCenter, 2.2, 1.5, Convert.ToInt32(TableFont.Height * 0.5)));
            _queue.Enqueue("");
            _queue.Enqueue("合计");
            _queue.Enqueue(entity.totalpricestr);
            _queue.Enqueue(entity.totalnum);
            _queue.Enqueue(entity.totalprice);
            // Merges the five middle goods columns so the totals line up under the goods table: a
            // blank under 货号, 合计 under 条形码, the price text across 商品名称 to 折后价, then quantity and
            // amount under 数量 and 小计, giving widths 115, 135, 440, 50, 60.
            int[] widths2 = new int[] { widths[0], widths[1], widths[2] + widths[3] + widths[4] + widths[5] + widths[6], widths[7], widths[8] };
            printList.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(5, _queue, ""), widths2,
                false, true, false, formatCenter, 2.2, 1.5, 0));

            //备注
            DataTable remarkTable = new DataTable();
            string remark = "备注：" + entity.remark;
            remarkTable.Columns.AddRange(new DataColumn[] { new DataColumn() });
            // Each string returned by GetRemark becomes one row of a single-column table as wide
            // as the whole receipt.
            TableUtils.GetRemark(remark).ForEach(i => remarkTable.Rows.Add(i));
            int[] remarkWidths = new int[] { widths[0] + widths[1] + widths[2] + widths[3] + widths[4] + widths[5] + widths[6] + widths[7] + widths[8] };
            printList.Add(TableUtils.GetImpactPrintEntity(remarkTable, remarkWidths,
                false, false, false, format, 1, 1.5, Convert.ToInt32(TableFont.Height * 0.5)));

            string total = entity.total;
            string paytotal = entity.paytotal;
            total = "应收：" + total;
            paytotal = "实收：" + paytotal;
            _queue.Enqueue(total);
            _queue.Enqueue(paytotal);
            printList.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(2, _queue, ""), new int[] { 400, 400 },
                false, false, false, format, 1, 1.5, Convert.ToInt32(TableFont.Height * 0.5)));
            _queue.Enqueue("收款方式：");
            // j counts payments queued since the last flush. With five payments the first flush
            // happens after the label and p1 to p3 are queued, then a blank and p4, p5 are queued
            // so they sit under the label for the final flush.
            int j = 0;
            entity.paydetails.ForEach(i =>
            {
                if (j == 3)
                {
                    printList.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(4, _queue, ""), new int[] { 80, 240, 240, 240 },
                        false, false, false, format, 1, 1.5, Convert.ToInt32(TableFont.Height * 0.5)));
                    j = 0;
                    _queue.Enqueue("");
                }
                _queue.Enqueue(i.payname + "：" + i.payamount);
                j++;
            });
            // This final flush runs even with no payments, when only the label has been queued.
            printList.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(4, _queue, ""), new int[] { 80, 240, 240, 240 },
                false, false, false, format, 1, 1.5, Convert.ToInt32(TableFont.Height * 0.5)));
            return printList;
        }
        /// <summary>
        /// Queues the same cells in the same order as ResolverContextImpact, but returns the two
        /// header tables in titletable and the rest in tickettable, and passes 0 as the last
        /// argument where that method mostly passes half the font height.
        /// </summary>
        public ImpactTicketEntity ResolverContextImpact2(string json)
        {
            List<ImpactPrintEntity> titletable = new List<ImpactPrintEntity>();
            List<ImpactPrintEntity> tickettable = new List<ImpactPrintEntity>();

            StringFormat format = new StringFormat();
            StringFormat formatCenter = new StringFormat();
            formatCenter.Alignment = StringAlignment.Center;
            formatCenter.LineAlignment = StringAlignment.Center;
            Font TableFont = new Font("宋体", 10, FontStyle.Regular);
            ImpactPrintModelEntity entity = JsonConvert.DeserializeObject<ImpactPrintModelEntity>(json);


            Queue<string> _queue = new Queue<string>();
            _queue.Enqueue("销售日期：" + entity.saletime);
            _queue.Enqueue("顾客：" + entity.membername);
            _queue.Enqueue("交易类型：" + entity.tradename);
            _queue.Enqueue("收银员：" + entity.cashiername);
            titletable.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(4, _queue, entity.branchname), new int[] { 225, 230, 170, 175 },
                false, false, true, format, 1, 1, 0));

            _queue.Enqueue("导购员：" + entity.assistantname);
            _queue.Enqueue("订单编号：" + entity.ticketcode);
            titletable.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(2, _queue, ""), new int[] { 225, 575 },
                false, false, false, format, 1, 1.5, 0));
            // Goods columns and widths repeat those in ResolverContextImpact; changing one set
            // without the other makes the two layouts differ.
            int[] widths = new int[] { 115, 135, 180, 85, 55, 60, 60, 50, 60 };
            string[] columns = new[] { "货号", "条形码", "商品名称", "规格", "单位", "原价(元)", "折后价(元)", "数量", "小计(元)" };
            tickettable.Add(TableUtils.GetImpactPrintEntity(TableUtils.ListToDt<CommodityTableEntity>(TableUtils.ResolverCommodity(entity.commoditys), "", columns), widths,
                true, true, false, formatCenter, 2.2, 1.5, 0));
            _queue.Enqueue("");
            _queue.Enqueue("合计");
            _queue.Enqueue(entity.totalpricestr);
            _queue.Enqueue(entity.totalnum);
            _queue.Enqueue(entity.totalprice);
            int[] widths2 = new int[] { widths[0], widths[1], widths[2] + widths[3] + widths[4] + widths[5] + widths[6], widths[7], widths[8] };
            ImpactPrintEntity hej = TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(5, _queue, ""), widths2,
                false, true, false, formatCenter, 2.2, 1.5, 0);
            tickettable.Add(hej);

            //备注
            DataTable remarkTable = new DataTable();
            string remark = "备注：" + entity.remark;
            remarkTable.Columns.AddRange(new DataColumn[] { new DataColumn() });
            TableUtils.GetRemark(remark).ForEach(i => remarkTable.Rows.Add(i));
            int[] remarkWidths = new int[] { widths[0] + widths[1] + widths[2] + widths[3] + widths[4] + widths[5] + widths[6] + widths[7] + widths[8] };
            tickettable.Add(TableUtils.GetImpactPrintEntity(remarkTable, remarkWidths,
                false, false, false, format, 1, 1.5, 0));

            string total = entity.total;
            string paytotal = entity.paytotal;
            total = "应收：" + total;
            paytotal = "实收：" + paytotal;
            _queue.Enqueue(total);
            _queue.Enqueue(paytotal);
            tickettable.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(2, _queue, ""), new int[] { 400, 400 },
                false, false, false, format, 1, 1.5, 0));
            // Payments are grouped three to a four-column row, exactly as in
            // ResolverContextImpact.
            _queue.Enqueue("收款方式：");
            int j = 0;
            entity.paydetails.ForEach(i =>
            {
                if (j == 3)
                {
                    tickettable.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(4, _queue, ""), new int[] { 80, 240, 240, 240 },
                        false, false, false, format, 1, 1.5, 0));
                    j = 0;
                    _queue.Enqueue("");
                }
                _queue.Enqueue(i.payname + "：" + i.payamount);
                j++;
            });
            tickettable.Add(TableUtils.GetImpactPrintEntity(TableUtils.DrawDataTable(4, _queue, ""), new int[] { 80, 240, 240, 240 },
                false, false, false, format, 1, 1.5, 0));

            return new ImpactTicketEntity
            {
                titletable = titletable,
                tickettable = tickettable
            };
        }
        #endregion
    }
}
