/*
 * Prints templates of positioned text, barcode, QR code and base64 image items to a Windows
 * printer through a PrintDocument. SetDevice must run first: it creates the document, checks that
 * the named printer is installed and attaches DoPrinter to the PrintPage event. PrintContent and
 * PrintTest build a list of pages, where each page is a list of items, and pass it to Print. Print
 * queues the list under a lock and starts a print or a preview. DoPrinter then draws one page per
 * PrintPage call, tracks progress in currentpage and sends each item to a drawing method chosen by
 * its type. Every position and size read from an item is multiplied by 3.937 before it reaches
 * DriveGraphics.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using FendaTec.Models;
using Newtonsoft.Json;
using FendaTec.Utils;
using FendaTec.Bizlogic;
using System.Drawing.Printing;
using FendaTec.Enums;

namespace FendaTec.Device.Controller
{
    /// <summary>
    /// _PrintDocument stays null until SetDevice is called, so PrintContent, PrintTest and
    /// CreateLogo all depend on SetDevice having run.
    /// </summary>
    public class DriveProvider : PrinterProvider
    {

        public override bool Print(byte[] content)
        {
            return true;
        }
        /// <summary>
        /// 打印设置
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public override bool SetDevice(DeviceInstance device)
        {
            try
            {
                DeviceInfo = device;
                // A new document is created on every call, and DoPrinter is attached once to it
                // further down; a handler attached by an earlier call stays on the old document.
                _PrintDocument = new PrintDocument();
                var printer = GetPrinter();
                // The port field holds the printer name. List.Contains compares it exactly and
                // case-sensitively against the installed printer names, so a mismatch returns
                // false before any printer is selected.
                if (!printer.Contains(device.port))
                {
                    LogHelper.Info("SetDevice不存在该设备");
                    return false;
                }
                _PrintDocument.DefaultPageSettings.PrinterSettings.PrinterName = device.port;
                //设置PrintPage事件处理程序(事件)
                _PrintDocument.PrintPage += DoPrinter;
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("SetDevice err", ex);
            }
            return false;
        }
        /// <summary>
        /// 获取所有打印机
        /// </summary>
        /// <returns></returns>
        private List<string> GetPrinter()
        {
            // InstalledPrinters is a non-generic collection of strings, so OfType<string> turns it
            // into a list that supports Contains.
            return PrinterSettings.InstalledPrinters.OfType<string>().ToList();
        }
        /// <summary>
        /// 测试设备
        /// </summary>
        public override void PrintTest()
        {
            // Builds one page with one item. devicetype must be an integer string or int.Parse
            // throws before anything prints. The integer is cast to DeviceConfignameEnums, so the
            // enum member's name, or the bare number if no member matches, starts the text.
            var lst = new List<List<DrivePrintModelEntity>>
                           {
                               new List<DrivePrintModelEntity>
                                   {
                                       new DrivePrintModelEntity
                                           {
                                               text =
                                                   ((DeviceConfignameEnums)
                                                    int.Parse(DeviceInfo.devicetype)) + "连接成功",
                                               fontFamily = "宋体",
                                               fontSize = "9",
                                               fontStyle = "0",
                                               border = "0",
                                               x = "10",
                                               y = "10",
                                               angle = "0",
                                               type = "0",
                                           }
                                   }
                           };
            Print(lst);
        }

        /// <summary>
        /// 打印模版内容
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public override bool PrintContent(object content)
        {
            var printList = new List<List<DrivePrintModelEntity>>();
            // content is cast to dynamic and must expose ToObject, as a Newtonsoft JToken does;
            // each template carries its own list of pages.
            List<PrintTempletDriveEntity> templets = ((dynamic)content).ToObject<List<PrintTempletDriveEntity>>();
            templets.ForEach(i =>
            {
                // These settings live on the one shared document, and every page is printed in a
                // single job after the loop, so the landscape flag and document name of the last
                // template apply to the whole job.
                _PrintDocument.DefaultPageSettings.Landscape = "1".Equals(i.landscape);
                _PrintDocument.DocumentName = i.documentname;
                int copyCount;
                // A missing or non-numeric printnum gives one copy. For example, "3" appends the
                // template's pages three times, while "0" or a negative number adds no pages.
                if (!int.TryParse(i.printnum, out copyCount))
                {
                    copyCount = 1;
                }
                for (int j = 0; j < copyCount; j++)
                {
                    // AddRange adds the same page list references once per copy, so all copies
                    // share the same item objects; PrintBarcode restores what it changes on an
                    // item for this reason.
                    printList.AddRange(i.template);
                }
            });
            // The result of Print is not checked; the success log and the true return follow
            // unconditionally.
            Print(printList);
            LogHelper.Info("打印成功", "驱动设备打印");
            return true;
        }

        /// <summary>
        /// Carries the current page list from Print to DoPrinter. Print clears it after each job.
        /// </summary>
        private readonly Queue<List<List<DrivePrintModelEntity>>> _Queue = new Queue<List<List<DrivePrintModelEntity>>>();
        /// <summary>
        /// Lock object, so concurrent calls to Print run one after another instead of sharing the
        /// queue and currentpage.
        /// </summary>
        private readonly object obj = new object();
        private PrintDocument _PrintDocument;
        /// <summary>
        /// Zero-based index of the next page to draw within the queued list; Print resets it and
        /// DoPrinter advances it.
        /// </summary>
        private int currentpage;


        /// <summary>
        /// 打印实现方法
        /// </summary>
        /// <Param name="lst">打印内容</Param>
        private bool Print(List<List<DrivePrintModelEntity>> lst)
        {
            lock (obj)
            {
                _Queue.Enqueue(lst);
                currentpage = 0;
                // With PrintPriview set, the preview dialog renders the document and so raises
                // PrintPage through DoPrinter. Otherwise PrintDocument.Print runs the page loop
                // synchronously before it returns.
                if (AppContext.Instance.PrintPriview)
                {
                    var printPreviewDialog = new PrintPreviewDialog
                    {
                        Document = _PrintDocument,
                        Owner = AppContext.Instance.MainForm
                    };
                    printPreviewDialog.ShowDialog();
                }
                else
                {
                    _PrintDocument.Print();
                }
                // Leftover entries, such as a list from a job that ended before its last page was
                // dequeued, are dropped so the next call starts with an empty queue.
                if (_Queue.Any()) _Queue.Clear();
            }
            return true;
        }

        /// <summary>
        /// 页码输出事件
        /// </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> The instance containing the event data. </param>
        private void DoPrinter(object sender, PrintPageEventArgs e)
        {

            try
            {
                // With no list queued there is nothing to draw, and HasMorePages keeps its default
                // of false, which ends the job.
                if (!_Queue.Any()) return;
                var lst = _Queue.Peek();
                var g = new DriveGraphics(e.Graphics);
                // An empty page list draws nothing and stays queued until Print clears it after
                // the job.
                if (lst.Any())
                {
                    // Each inner list is one page. Its items are drawn in order, each in its own
                    // try block, so a bad item is logged and the rest of the page still prints.
                    lst[currentpage].ForEach(i =>
                    {
                        try
                        {
                            // type is parsed as an integer and cast to DriveModelEnums. A
                            // non-numeric type throws into the per-item catch; a value matching no
                            // case falls to default, which logs the item as JSON.
                            switch ((DriveModelEnums)int.Parse(i.type))
                            {
                                case DriveModelEnums.Logo: PrintLogo(i, g); break;
                                case DriveModelEnums.Text: PrintText(i, g); break;
                                case DriveModelEnums.Barcode: PrintBarcode(i, g); break;
                                case DriveModelEnums.QrCode: PrintQrcode(i, g); break;
                                default:
                                    {
                                        LogHelper.Info(JsonConvert.SerializeObject(i));
                                        break;
                                    }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error("DoPrint err", ex);
                        }
                    });
                    // Example: with three pages, page 0 and page 1 set HasMorePages true. After
                    // page 2, currentpage reaches 3, which equals Count, so the job ends, the list
                    // is dequeued and the index resets.
                    currentpage++;
                    if (currentpage < lst.Count)
                    {
                        e.HasMorePages = true;
                    }
                    else
                    {
                        e.HasMorePages = false;
                        _Queue.Dequeue();
                        currentpage = 0;
                    }

                }
            }
            catch (Exception ex)
            {
                // A failure outside the per-item handler drops the current list so a later page
                // event does not draw it again.
                LogHelper.Error("DoPrint err", ex);
                if (_Queue.Any()) _Queue.Dequeue();
            }
        }

        /// <summary>
        /// 打印二维码
        /// </summary>
        /// <param name="drivePrintModelEntity"></param>
        /// <param name="g"></param>
        private void PrintQrcode(DrivePrintModelEntity drivePrintModelEntity, DriveGraphics g)
        {
            //起点 x 
            float x;
            // TryParse leaves 0 when the value is missing or unparsable, so such an item starts at
            // 0. The scaled value is what DriveGraphics receives; for example, "10" becomes 39.37.
            float.TryParse(drivePrintModelEntity.x, out x);
            x = (float)((x) * 3.937);
            //起点y
            float y;
            float.TryParse(drivePrintModelEntity.y, out y);
            y = (float)((float)(y) * 3.937);
            //角度
            float angle;
            // angle is passed through without scaling; an unparsable angle gives 0.
            float.TryParse(drivePrintModelEntity.angle, out angle);

            // The code image is requested at 200 by 200 from the item text, whatever size it is
            // later drawn at.
            var image = BarcodeHelper.Generate1(drivePrintModelEntity.text, 200, 200);
            // The image is drawn into a scaled box only when both width and height are given;
            // otherwise the overload without a size is used.
            if (!string.IsNullOrEmpty(drivePrintModelEntity.width) &&
                !string.IsNullOrEmpty(drivePrintModelEntity.height))
            {
                //宽度
                float width;
                float.TryParse(drivePrintModelEntity.width, out width);
                width = (float)((float)(width) * 3.937);
                //高度
                float height;
                float.TryParse(drivePrintModelEntity.height, out height);
                height = (float)((float)(height) * 3.937);
                g.DrawImage(image, x, y, width, height, angle);
            }
            else
            {
                g.DrawImage(image, x, y, angle);
            }

        }

        /// <summary>
        /// 打印条码
        /// </summary>
        /// <param name="drivePrintModelEntity"></param>
        /// <param name="g"></param>
        private void PrintBarcode(DrivePrintModelEntity drivePrintModelEntity, DriveGraphics g)
        {
            //起点 x 

            string xConv = drivePrintModelEntity.x;
            //起点y
            string yConv = drivePrintModelEntity.y;
            //(条码为宽度，条码为高度)
            string heightConv = drivePrintModelEntity.height;

            //二维码（宽度，高度） 条形码为高度，二维码为宽度

            string widthConv = drivePrintModelEntity.width;
            //字体大小

            string fontSizeConv = drivePrintModelEntity.fontSize;

            // This method writes defaults and caption offsets into the item itself, and the five
            // values saved above are restored at the end. Without that, copies sharing this item
            // would shift further on each draw. An empty height defaults to 20 for angle "0" and
            // to 10 for any other angle; an empty width defaults to 30.
            if (string.IsNullOrEmpty(drivePrintModelEntity.height))
            {
                if (drivePrintModelEntity.angle == "0")
                {
                    drivePrintModelEntity.height = "20";
                }
                else
                {
                    drivePrintModelEntity.height = "10";
                }
            }
            if (string.IsNullOrEmpty(drivePrintModelEntity.width))
            {
                drivePrintModelEntity.width = "30";
            }
            // barcodeStyle "1" prints the item's text with PrintText instead of a barcode. "2"
            // builds the picture with the text flag set and then draws a caption with PrintText2.
            // Any other value draws the barcode alone.
            if (("1").Equals(drivePrintModelEntity.barcodeStyle))
            {
                PrintText(drivePrintModelEntity, g);
            }
            else
            {
                //起点 x 
                float x;
                float.TryParse(drivePrintModelEntity.x, out x);
                x = (float)((x) * 3.937);
                //起点y
                float y;
                float.TryParse(drivePrintModelEntity.y, out y);
                y = (float)((float)(y) * 3.937);
                //角度
                float angle;
                float.TryParse(drivePrintModelEntity.angle, out angle);


                var font = GetFont(drivePrintModelEntity.fontFamily, drivePrintModelEntity.fontSize,
                                     drivePrintModelEntity.fontStyle);
                var isPrintText = ("2").Equals(drivePrintModelEntity.barcodeStyle);
                if (!string.IsNullOrEmpty(drivePrintModelEntity.width) && !string.IsNullOrEmpty(drivePrintModelEntity.height))
                {
                    //宽度
                    float width;
                    float.TryParse(drivePrintModelEntity.width, out width);
                    width = (float)(width * 3.937);
                    //高度
                    float height;
                    float.TryParse(drivePrintModelEntity.height, out height);
                    height = (float)(height * 3.937);

                    // The picture size is the scaled width and height rounded up, with 4 taken off
                    // the height. For example, width 30 and height 20 scale to 118.11 and 78.74,
                    // so the picture is requested at 119 by 75.
                    var image = BarcodeHelper.CreateBarcodePicture(drivePrintModelEntity.text, (int)Math.Ceiling(width), (int)Math.Ceiling(height) - 4, font, isPrintText);
                    g.DrawImage(image, x, y, width, height, angle);

                    // For angle "0" the caption moves below the barcode. y grows by the unscaled
                    // barcode height, the caption box takes its height from QueryHeight, and the
                    // font shrinks by 3. For example, y "10", height "20" and fontSize "12" become
                    // "30", "3" and "9". QueryHeight reads the size before it is reduced.
                    // Convert.ToInt32 needs whole numbers here, so a value like "10.5" throws into
                    // DoPrinter's per-item catch.
                    if (drivePrintModelEntity.angle == "0")
                    {

                        drivePrintModelEntity.y =
                            (Convert.ToInt32(drivePrintModelEntity.y) + Convert.ToInt32(drivePrintModelEntity.height)).ToString();
                        drivePrintModelEntity.height = QueryHeight(drivePrintModelEntity.fontSize);
                        drivePrintModelEntity.fontSize =
                            (Convert.ToInt32(drivePrintModelEntity.fontSize) - 3).ToString();
                    }

                    // For angles "90", "180" and "270" the caption box shifts by the barcode
                    // height: x minus height, y minus height and x plus height respectively. Any
                    // other angle keeps the position unchanged.
                    if (drivePrintModelEntity.angle == "90")
                    {

                        drivePrintModelEntity.x =
                            (Convert.ToInt32(drivePrintModelEntity.x) -
                             Convert.ToInt32(drivePrintModelEntity.height)).ToString();
                        drivePrintModelEntity.height = QueryHeight(drivePrintModelEntity.fontSize);
                        drivePrintModelEntity.fontSize =
                            (Convert.ToInt32(drivePrintModelEntity.fontSize) - 3).ToString();
                    }
                    if (drivePrintModelEntity.angle == "180")
                    {

                        drivePrintModelEntity.y =
                            (Convert.ToInt32(drivePrintModelEntity.y) -
                             Convert.ToInt32(drivePrintModelEntity.height)).ToString();
                        drivePrintModelEntity.height = QueryHeight(drivePrintModelEntity.fontSize);
                        drivePrintModelEntity.fontSize =
                            (Convert.ToInt32(drivePrintModelEntity.fontSize) - 3).ToString();
                    }

                    if (drivePrintModelEntity.angle == "270")
                    {

                        drivePrintModelEntity.x =
                            (Convert.ToInt32(drivePrintModelEntity.x) +
                             Convert.ToInt32(drivePrintModelEntity.height)).ToString();
                        drivePrintModelEntity.height = QueryHeight(drivePrintModelEntity.fontSize);
                        drivePrintModelEntity.fontSize =
                            (Convert.ToInt32(drivePrintModelEntity.fontSize) - 3).ToString();
                    }

                    // PrintText2 draws the caption centred in the adjusted box.
                    if (("2").Equals(drivePrintModelEntity.barcodeStyle))
                    {
                        PrintText2(drivePrintModelEntity, g);
                    }

                }
                else
                {
                    var image = BarcodeHelper.CreateBarcodePicture(drivePrintModelEntity.text, 30, 50,
                        font, isPrintText);
                    g.DrawImage(image, x, y, angle);
                }
            }
            // Restores the item so the next copy or the next draw starts from the template's
            // values.
            drivePrintModelEntity.x = xConv;
            drivePrintModelEntity.y = yConv;
            drivePrintModelEntity.height = heightConv;
            drivePrintModelEntity.width = widthConv;
            drivePrintModelEntity.fontSize = fontSizeConv;
        }

        /// <summary>
        /// Maps a whole-number font size to a caption height. Sizes below 13 give "3", 14 to 16
        /// give "4", 18 gives "5" and 20 gives "6". Every other value, including 13, 17, 19 and
        /// anything above 20, gives "7". A non-integer string makes Convert.ToInt32 throw.
        /// </summary>
        private String QueryHeight(String fontSize)
        {
            if (Convert.ToInt32(fontSize) < 13)
            {
                return "3";
            }
            if (Convert.ToInt32(fontSize) > 13 && Convert.ToInt32(fontSize) < 17)
            {
                return "4";
            }
            if (Convert.ToInt32(fontSize) == 18)
            {
                return "5";
            }
            if (Convert.ToInt32(fontSize) == 20)
            {
                return "6";
            }
            return "7";
        }

        /// <summary>
        /// 打印文本内容
        /// </summary>
        /// <param name="drivePrintModelEntity"></param>
        /// <param name="g"></param>
        private void PrintText(DrivePrintModelEntity drivePrintModelEntity, DriveGraphics g)
        {
            //起点 x 
            float x;
            float.TryParse(drivePrintModelEntity.x, out x);
            x = (float)((x) * 3.937);
            //起点y
            float y;
            float.TryParse(drivePrintModelEntity.y, out y);
            y = (float)((float)(y) * 3.937);
            //角度
            float angle;
            float.TryParse(drivePrintModelEntity.angle, out angle);
            //水平字符对齐
            int alignment;
            // alignment and linealignment are cast directly to StringAlignment, where 0 is Near, 1
            // is Center and 2 is Far; missing values give Near.
            int.TryParse(drivePrintModelEntity.alignment, out alignment);
            //垂直字符对齐
            int linealignment;
            int.TryParse(drivePrintModelEntity.linealignment, out linealignment);
            //字符串格式化对象
            var stringFormat = new StringFormat();
            stringFormat.Alignment = (StringAlignment)alignment;
            stringFormat.LineAlignment = (StringAlignment)linealignment;
            //字体
            var font = GetFont(drivePrintModelEntity.fontFamily, drivePrintModelEntity.fontSize,
                                drivePrintModelEntity.fontStyle);
            //颜色
            var foreColor = GetBrush(drivePrintModelEntity.fontcolor);
            //边距
            int border;
            // border is 0 when missing or unparsable. It is passed to DriveGraphics together with
            // the pen from GetPen.
            int.TryParse(drivePrintModelEntity.border, out border);
            //边汪颜色
            var edgeColor = GetPen(drivePrintModelEntity.bordercolor, drivePrintModelEntity.borderwidth);
            // With a box, the text is laid out in the rectangle using the item's alignments.
            // Without one, it is drawn from the point with Near alignment, so the alignment fields
            // have no effect.
            if (!string.IsNullOrEmpty(drivePrintModelEntity.width) && !string.IsNullOrEmpty(drivePrintModelEntity.height))
            {
                //宽度
                float width;
                float.TryParse(drivePrintModelEntity.width, out width);
                width = (float)(width * 3.937);
                //高度
                float height;
                float.TryParse(drivePrintModelEntity.height, out height);
                height = (float)(height * 3.937);
                g.DrawString(drivePrintModelEntity.text, font, foreColor, new RectangleF(x, y, width, height), stringFormat, drivePrintModelEntity.backgroundcolor, border, angle, edgeColor);
            }
            else
            {
                g.DrawString(drivePrintModelEntity.text, font, foreColor, x, y, new StringFormat { Alignment = StringAlignment.Near }, drivePrintModelEntity.backgroundcolor, border, angle, edgeColor);
            }
        }

        /// <summary>
        /// 打印文本内容
        /// </summary>
        /// <param name="drivePrintModelEntity"></param>
        /// <param name="g"></param>
        private void PrintText2(DrivePrintModelEntity drivePrintModelEntity, DriveGraphics g)
        {
            //起点 x 
            float x;
            float.TryParse(drivePrintModelEntity.x, out x);
            x = (float)((x) * 3.937);
            //起点y
            float y;
            float.TryParse(drivePrintModelEntity.y, out y);
            y = (float)((float)(y) * 3.937);
            //角度
            float angle;
            float.TryParse(drivePrintModelEntity.angle, out angle);
            //水平字符对齐
            int alignment;
            int.TryParse(drivePrintModelEntity.alignment, out alignment);
            //垂直字符对齐
            int linealignment;
            int.TryParse(drivePrintModelEntity.linealignment, out linealignment);
            //字符串格式化对象
            var stringFormat = new StringFormat();
            // Unlike PrintText, alignment is fixed to centre in both directions whatever the
            // item's alignment fields say.
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;
            //字体
            var font = GetFont(drivePrintModelEntity.fontFamily, drivePrintModelEntity.fontSize,
                                drivePrintModelEntity.fontStyle);
            //颜色
            var foreColor = GetBrush(drivePrintModelEntity.fontcolor);
            //边距
            int border;
            int.TryParse(drivePrintModelEntity.border, out border);
            //边汪颜色
            var edgeColor = GetPen(drivePrintModelEntity.bordercolor, drivePrintModelEntity.borderwidth);
            if (!string.IsNullOrEmpty(drivePrintModelEntity.width) && !string.IsNullOrEmpty(drivePrintModelEntity.height))
            {
                //宽度
                float width;
                float.TryParse(drivePrintModelEntity.width, out width);
                width = (float)(width * 3.937);
                //高度
                float height;
                float.TryParse(drivePrintModelEntity.height, out height);
                height = (float)(height * 3.937);
                g.DrawString(drivePrintModelEntity.text, font, foreColor, new RectangleF(x, y, width, height), stringFormat, drivePrintModelEntity.backgroundcolor, border, angle, edgeColor);
            }
            else
            {
                g.DrawString(drivePrintModelEntity.text, font, foreColor, x, y, stringFormat, drivePrintModelEntity.backgroundcolor, border, angle, edgeColor);
                g.DrawString(drivePrintModelEntity.text, font, foreColor, x, y, new StringFormat { Alignment = StringAlignment.Near }, drivePrintModelEntity.backgroundcolor, border, angle, edgeColor);
            }
        }
        /// <summary>
        /// 打印LOGO
        /// </summary>
        /// <param name="drivePrintModelEntity"></param>
        /// <param name="g"></param>
        private void PrintLogo(DrivePrintModelEntity drivePrintModelEntity, DriveGraphics g)
        {
            //起点 x 
            float x;
            float.TryParse(drivePrintModelEntity.x, out x);
            x = (float)((x) * 3.937);
            //起点y
            float y;
            float.TryParse(drivePrintModelEntity.y, out y);
            y = (float)((float)(y) * 3.937);
            //角度
            float angle;
            float.TryParse(drivePrintModelEntity.angle, out angle);
            // text holds the image as base64; an invalid string makes Convert.FromBase64String
            // throw into DoPrinter's per-item catch.
            var image = CreateLogo(drivePrintModelEntity.text);
            if (!string.IsNullOrEmpty(drivePrintModelEntity.width) && !string.IsNullOrEmpty(drivePrintModelEntity.height))
            {
                //宽度
                float width;
                float.TryParse(drivePrintModelEntity.width, out width);
                width = (float)(width * 3.937);
                //高度
                float height;
                float.TryParse(drivePrintModelEntity.height, out height);
                height = (float)(height * 3.937);
                g.DrawImage(image, x, y, width, height, angle);
            }
            else
            {
                g.DrawImage(image, x, y, angle);
            }
        }

        /// <summary>
        /// A GDI+ Bitmap loaded from a stream needs that stream to stay open, so the decoded image
        /// is copied into a new Bitmap that outlives the disposed stream. The copy's DPI is then
        /// set to the shared document's printer resolution.
        /// </summary>
        private Bitmap CreateLogo(string base64string)
        {
            Bitmap image;
            using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(base64string)))
            {
                using (var source = new Bitmap(ms))
                {
                    image = new Bitmap(source);
                }
                image.SetResolution(_PrintDocument.DefaultPageSettings.PrinterResolution.X, _PrintDocument.DefaultPageSettings.PrinterResolution.Y);
            }

            return image;
        }
        /// <summary>
        /// 获取画刷
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        private SolidBrush GetBrush(string color)
        {
            try
            {
                // ColorTranslator.FromHtml accepts forms such as "#FF0000" or colour names; a
                // value it cannot convert throws, and black is used instead.
                return new SolidBrush(ColorTranslator.FromHtml(color));
            }
            catch
            {
                return new SolidBrush(Color.Black);
            }
        }
        /// <summary>
        /// An empty colour becomes black and an unparsable width becomes 1, so ("", "abc") gives a
        /// black pen of width 1. A colour that FromHtml rejects ends in the catch with the same
        /// pen.
        /// </summary>
        private Pen GetPen(string color, string width)
        {
            try
            {
                if (string.IsNullOrEmpty(color)) color = "#000000";
                float w;
                if (!float.TryParse(width, out w)) w = 1;
                return new Pen(ColorTranslator.FromHtml(color), w);
            }
            catch
            {
                return new Pen(Color.Black, 1);
            }
        }

        /// <summary>
        /// 获取字体对象
        /// </summary>
        /// <param name="fontFamily"></param>
        /// <param name="fontSize"></param>
        /// <param name="fontStyle"></param>
        /// <returns></returns>
        public Font GetFont(string fontFamily, string fontSize, string fontStyle)
        {
            try
            {
                float fontsize;
                // An unparsable size falls back to 9. fontStyle is cast to FontStyle flags, so "0"
                // is Regular, "1" is Bold and "3" is Bold plus Italic; an unparsable style gives
                // Regular.
                if (!float.TryParse(fontSize, out fontsize)) fontsize = 9;
                int fontstyle;
                int.TryParse(fontStyle, out fontstyle);
                // This family is not looked up among the installed fonts. It is loaded from
                // Library\Fonts under the startup folder, with a new collection created on each
                // call.
                if (fontFamily == "Kanit")
                {
                    string filePath = Application.StartupPath;
                    PrivateFontCollection pri = new PrivateFontCollection();//pri类似于一个继合。可以里面包含很多Font
                    pri.AddFontFile(System.IO.Path.Combine(filePath, "Library\\Fonts", "Kanit-Regular.ttf"));//按照文件位置引入
                    return new Font(pri.Families[0], fontsize, (FontStyle)fontstyle);
                }
                return new Font(fontFamily, fontsize, (FontStyle)fontstyle);
                               
            }
            catch
            {
                // Any failure, such as the font file being absent, falls back to a 9-point regular
                // font.
                return new Font("宋体", 9, FontStyle.Regular);
            }
        }
        public override void CloseDevice()
        {
        }

        public override bool OpenDevice()
        {
            return true;
        }
    }
}
