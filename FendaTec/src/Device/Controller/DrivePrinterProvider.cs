/*
 * Prints through an installed Windows printer driver using System.Drawing.Printing rather than raw
 * bytes. SetDevice must run first: it binds a PrintDocument to the printer named by the device's
 * port, picks a model converter by device type and page width, and hooks DoPrinter to the
 * document's PrintPage event. PrintContent converts an object into a job, which is a list of pages
 * where each page is a list of draw entities, and hands it to the private Print. Print queues the
 * job and starts the document. DoPrinter then draws one page per event from the queue head, using
 * the shared currentpage counter, and dequeues the job after its last page; jobs still queued when
 * printing returns are recorded so the next Print call drops them. DriveGraphics wraps the page
 * Graphics so each text, line or image is drawn rotated about its own anchor, after which the
 * saved transform is restored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Device.Controller
{
    /// <summary>
    /// 驱动打印实现
    /// </summary>
    public class DrivePrinterProvider : PrinterProvider
    {
        /// <summary>
        /// 打印队列
        /// </summary>
        private Queue<List<List<DriveDrawEntity>>> _Queue=new Queue<List<List<DriveDrawEntity>>>();

        /// <summary>
        /// 打印完成记录
        /// </summary>
        private List<List<List<DriveDrawEntity>>> _RemoveQueue=new List<List<List<DriveDrawEntity>>>();

        /// <summary>
        /// 打印器
        /// </summary>
        private PrintDocument _PrintDocument;

        /// <summary>
        /// 驱动打印模型转换
        /// </summary>
        private DriveModelConverter _ModelConverter;

        /// <summary>
        /// 当前打印第几页
        /// </summary>
        private int currentpage;

        /// <summary>
        /// 关闭打印
        /// </summary>
        public override void CloseDevice()
        {
            //无需操作
        }

        /// <summary>
        /// 打开打印
        /// </summary>
        /// <returns></returns>
        public override bool OpenDevice()
        {
            // Nothing is opened here; the printer is bound in SetDevice.
            return true;
        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="content">内容</param>
        /// <returns></returns>
        public override bool Print(byte[] content)
        {
            // Raw bytes are not sent on this path; driver jobs go through PrintContent and the
            // private Print overload.
            return true;
        }

        /// <summary>
        /// 测试打印
        /// </summary>
        public override void PrintTest()
        {
            // Builds one job with one page holding a single text entity at (10,10).
            List<List<DriveDrawEntity>> lst = new List<List<DriveDrawEntity>>() 
            { 
                new List<DriveDrawEntity>() 
                {
                    new DriveDrawEntity()
                    {
                        // devicetype must parse as an integer, or int.Parse throws
                        // FormatException; the number is cast to the enum, so the format shows the
                        // member name if defined, else the bare number.
                        content=string.Format("{0}连接成功",(DeviceConfignameEnums)int.Parse(this.DeviceInfo.devicetype)),
                        font=new Font("宋体", 10),
                        drawline="0",
                        xpos=10,
                        ypos=10,
                        angle=0,
                        custompos="1",
                        brush = new SolidBrush(Color.Black)
                    }
                } 
            };
            this.Print(lst);
        }

        /// <summary>
        /// 打印内容
        /// </summary>
        /// <param name="content">内容</param>
        /// <returns></returns>
        public override bool PrintContent(object content)
        {
            // The dynamic cast moves overload resolution to run time, so ConvertModel is chosen by
            // the actual type of content on whichever converter SetDevice created; if no overload
            // fits, a RuntimeBinderException is thrown.
            var lst = _ModelConverter.ConvertModel((dynamic)content);
            if (lst!=null)
            {
                // Logged only when conversion produced a job, but a null result is still passed to
                // Print below.
                LogHelper.Info("设备打开成功", "驱动打印");
            }
            // Print in the shown code only returns true or throws, so the log below reports
            // success unless an exception escapes.
            var result = this.Print(lst);
            var nRet = result == true ? "成功" : "失败";
            LogHelper.Info("打印" + nRet, "驱动打印");
            return result;
        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        private bool Print(List<List<DriveDrawEntity>> lst)
        {
            // The queue head is the job DoPrinter will draw, so the new job waits behind any jobs
            // still queued.
            _Queue.Enqueue(lst);

            bool headAlreadyPrinted = true;
            do
            {
                // Peek is safe on the first pass because lst was just enqueued.
                var currentqueue = _Queue.Peek();

                // Example: job A was still queued after its Print call and was recorded in
                // _RemoveQueue; now job B arrives, giving queue [A, B]. A is found here and
                // dropped, B is not in the list, and the loop stops with B at the head.
                headAlreadyPrinted = this._RemoveQueue.Contains(currentqueue);
                if (headAlreadyPrinted)
                {
                    _Queue.Dequeue();
                    // Removing the record keeps _RemoveQueue from growing with jobs that are gone.
                    _RemoveQueue.Remove(currentqueue);
                }
            } while (headAlreadyPrinted);
            // PrintDocument.Print raises PrintPage for each page on this thread until DoPrinter
            // sets HasMorePages to false.
            this._PrintDocument.Print();

            // A job whose pages all printed was dequeued by DoPrinter. If lst is still queued, it
            // never finished, so it is marked to be discarded on the next call. List equality is
            // by reference.
            if (_Queue.Contains(lst))
            {
                _RemoveQueue.Add(lst);
            }

            return true;
        }

        /// <summary>
        /// Needs SetDevice to have created _PrintDocument first. PaperSize takes hundredths of an
        /// inch.
        /// </summary>
        public void SetPaper(int width, int height)
        {
            _PrintDocument.DefaultPageSettings.PaperSize = new PaperSize("Custom", width, height);
        }

        public override bool SetDevice(DeviceInstance device)
        {
            try
            {
                DeviceInfo = device;
                // A fresh document is made on every call, before the printer check, so a failed
                // check still replaces the old document.
                _PrintDocument = new PrintDocument();
                // The port must exactly match one of the installed printer names.
                if (!GetPrinter().Contains(device.port))
                {
                    LogHelper.Info("SetDevice不存在该设备");
                    return false;
                }
                _PrintDocument.DefaultPageSettings.PrinterSettings.PrinterName = device.port;
                // The handler is attached to this new document only, so it fires once per page.
                _PrintDocument.PrintPage += new PrintPageEventHandler(DoPrinter);
                // Types "1" and "2" use the label converter, which also receives this provider;
                // every other type takes the ticket branch.
                if (device.devicetype == "1" || device.devicetype == "2")
                {
                    _ModelConverter = new LabelPrinterConvert(this, _PrintDocument);
                }
                else
                {
                    // Widths are compared as strings. Sizes are in hundredths of an inch, e.g. 189
                    // is 1.89 in, about 48 mm; the heights make a tall page for continuous
                    // receipts.
                    if (device.pagewidth == "58")
                    {
                        _PrintDocument.DefaultPageSettings.PaperSize = new PaperSize("Custom", 189, 8192);
                    }
                    else if (device.pagewidth == "76")
                    {
                        _PrintDocument.DefaultPageSettings.PaperSize = new PaperSize("Custom", 250, 12897);
                    }
                    else if (device.pagewidth == "80")
                    {
                        _PrintDocument.DefaultPageSettings.PaperSize = new PaperSize("Custom", 283, 12897);
                    }
                    // This check is separate from the width chain, so "large" and any unlisted
                    // width keep the driver's default paper size.
                    if (device.pagewidth=="large")
                    {
                        // The flag is true only when printtitle is exactly "1".
                        this._ModelConverter = new TriplicateConvert(_PrintDocument,device.printtitle == "1");
                    }
                    else
                    {
                        _ModelConverter = new TicketPrinterConvert(_PrintDocument);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception during setup is logged and turns into a false result.
                LogHelper.Error("SetDevice err", ex);
            }
            return false;
        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoPrinter(object sender, PrintPageEventArgs e)
        {
            try
            {
                // The head of the queue is the job being printed; currentpage indexes its pages
                // across successive PrintPage events.
                var currentqueue = _Queue.Peek();
                // Wrapping saves the page's current transform so each rotated draw can be undone.
                var currentGraphics = new DriveGraphics(e.Graphics);
                currentqueue[currentpage].ForEach(i =>
                {
                    // Each entity has its own try, so one failing entity is logged and the rest of
                    // the page still draws.
                    try
                    {
                        switch (((DriveModelTypeEnums)i.type))
                        {
                            case DriveModelTypeEnums.Text:
                                {
                                    // With zero width or height the text is drawn at a point, with
                                    // no wrapping, format or border lines; otherwise it is laid
                                    // out in the rectangle.
                                    if (i.width == 0 || i.height == 0)
                                    {
                                        currentGraphics.DrawString(i.content as string, i.font, i.brush, new PointF(i.xpos, i.ypos), i.angle);
                                    }
                                    else
                                    {
                                        // A null drawline becomes "0", meaning no border lines.
                                        currentGraphics.DrawString(i.content as string, i.font, i.brush, new RectangleF(i.xpos, i.ypos, i.width, i.height), i.stringFormat, i.angle, i.drawline ?? "0", i.pen);
                                    }
                                }
                                break;
                            case DriveModelTypeEnums.Bitmap:
                                {
                                    // The image is drawn at its own size; entity types other than
                                    // text and bitmap are skipped.
                                    currentGraphics.DrawImage(i.content as Bitmap, i.xpos, i.ypos, i.angle);
                                }
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error("DoPrint err",ex);
                    }
                });
                // Example: a 3-page job gets events with currentpage 0, 1 and 2; after the third
                // it reaches 3, which is not less than 3, so printing stops, the counter resets
                // and the job leaves the queue.
                currentpage++;
                if (currentpage >= currentqueue.Count)
                {
                    e.HasMorePages = false;
                    // Resetting here lets the next job start at its first page.
                    currentpage = 0;
                    this._Queue.Dequeue();
                }
                else
                {
                    e.HasMorePages = true;
                }
            }
            catch (Exception ex)
            {
                // A failure outside the entity loop, such as a page index past the job's pages or
                // a null job, resets the counter and drops the head job. HasMorePages stays false,
                // so the document ends.
                LogHelper.Error("DoPrint err", ex);
                currentpage = 0;
                this._Queue.Dequeue();
            }
        }
        /// <summary>
        /// 获取当前系统已安装的打印机
        /// </summary>
        /// <returns></returns>
        private List<string> GetPrinter()
        {
            // Collects installed printer names for SetDevice's existence check.
            var lst = new List<string>();

            foreach (string Printers in PrinterSettings.InstalledPrinters)
            {
                lst.Add(Printers);
            }
            return lst.ToList();
        }
    }

    /// <summary>
    /// 绘图接口系列
    /// </summary>
    internal class DriveGraphics
    {
        /// <summary>
        /// The page Graphics every draw goes through.
        /// </summary>
        private Graphics _Graphics;
        /// <summary>
        /// The transform in effect when this wrapper was created, used to undo rotations.
        /// </summary>
        private System.Drawing.Drawing2D.Matrix _MtxSave;

        public DriveGraphics(Graphics graphics)
        {
            this._Graphics = graphics;
            // Graphics.Transform returns a copy, so later changes to the Graphics do not alter
            // this saved matrix.
            _MtxSave = _Graphics.Transform;
        }

        /// <summary>
        /// 设置绘图角度
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="point"></param>
        public void RotateGraphics(float angle, PointF point)
        {
            // The getter returns a copy, so the matrix is changed and then assigned back; changing
            // the copy alone would not affect drawing.
            var st = _Graphics.Transform;
            // RotateAt takes degrees, clockwise on the y-down page, about the given point, and
            // composes with the existing transform.
            st.RotateAt(angle,point);
            _Graphics.Transform = st;
        }

        /// <summary>
        /// 初始化绘图角度
        /// </summary>
        public void InitGraphicsAngle()
        {
            // Restores the saved transform, discarding every rotation made since construction.
            _Graphics.Transform = _MtxSave;
        }

        #region DrawString
        /// <summary>
        /// 绘制文本，外内围设置画线,内围画线无效
        /// </summary>
        /// <param name="s">文本内容</param>
        /// <param name="font">字体</param>
        /// <param name="brush">文本色</param>
        /// <param name="layoutRectangle">文本区域</param>
        /// <param name="format">文本格式</param>
        /// <param name="angle">角度</param>
        /// <param name="drawline">画线0无1左2右4上8下</param>
        /// <param name="p">画笔</param>
        public void DrawString(string s, Font font, Brush brush, RectangleF layoutRectangle, StringFormat format, float angle = 0, string drawline = "0", Pen p = null)
        {
            // Text rotates about the rectangle's top-left corner.
            RotateGraphics(angle, new PointF(layoutRectangle.Left, layoutRectangle.Top));
            _Graphics.DrawString(s, font, brush, layoutRectangle, format);
            // drawline is a bit mask, e.g. "12" = 4|8 draws top and bottom lines; non-numeric text
            // throws FormatException.
            var t = int.Parse(drawline);
            if ((t & 1) > 0)
            { //左
                // Each DrawLine call ends by restoring the saved transform.
                DrawLine(p, new PointF(layoutRectangle.Left, layoutRectangle.Top), new PointF(layoutRectangle.Left, layoutRectangle.Bottom));
            }
            if ((t & 2) > 0)
            { //右
                DrawLine(p, new PointF(layoutRectangle.Right, layoutRectangle.Top), new PointF(layoutRectangle.Right, layoutRectangle.Bottom));
            }
            if ((t & 4) > 0)
            { //上
                DrawLine(p, new PointF(layoutRectangle.Left, layoutRectangle.Top), new PointF(layoutRectangle.Right, layoutRectangle.Top));
            }
            if ((t & 8) > 0)
            { //下
                DrawLine(p, new PointF(layoutRectangle.Left, layoutRectangle.Bottom), new PointF(layoutRectangle.Right, layoutRectangle.Bottom));
            }
            InitGraphicsAngle();
        }
       
        /// <summary>
        /// 绘制文本，内围设置背景色以及画线
        /// </summary>
        /// <param name="s">文本</param>
        /// <param name="font">字体</param>
        /// <param name="brush">字色</param>
        /// <param name="layoutRectangle">布局区域</param>
        /// <param name="format">布局格式</param>
        /// <param name="backgroundcolor">背景色</param>
        /// <param name="drawline">画线0无1左2右4上8下</param>
        /// <param name="angle">角度</param>
        /// <param name="p">画笔</param>
        public void DrawString(string s, Font font, Brush brush, RectangleF layoutRectangle, StringFormat format, string backgroundcolor, int drawline, float angle = 0, Pen p = null)
        {
            // Rotation is about the rectangle's top-left corner, and it also applies to the
            // background fill.
            RotateGraphics(angle, new PointF(layoutRectangle.Left, layoutRectangle.Top));
            if (!string.IsNullOrEmpty(backgroundcolor))
            {
                // FromHtml accepts forms like "#RRGGBB" or color names; the fill comes first so
                // the text is drawn over it.
                _Graphics.FillRectangle(new SolidBrush(ColorTranslator.FromHtml(backgroundcolor)), layoutRectangle);
            }
            _Graphics.DrawString(s, font, brush, layoutRectangle, format);
            // Border bits are ignored when no pen is given.
            if (p != null)
            {
                int t = drawline;
                if ((drawline & 1) > 0)
                { //左
                    DrawLine(p, new PointF(layoutRectangle.Left, layoutRectangle.Top), new PointF(layoutRectangle.Left, layoutRectangle.Bottom));
                }
                if ((t & 2) > 0)
                { //右
                    DrawLine(p, new PointF(layoutRectangle.Right, layoutRectangle.Top), new PointF(layoutRectangle.Right, layoutRectangle.Bottom));
                }
                if ((t & 4) > 0)
                { //上
                    DrawLine(p, new PointF(layoutRectangle.Left, layoutRectangle.Top), new PointF(layoutRectangle.Right, layoutRectangle.Top));
                }
                if ((t & 8) > 0)
                { //下
                    DrawLine(p, new PointF(layoutRectangle.Left, layoutRectangle.Bottom), new PointF(layoutRectangle.Right, layoutRectangle.Bottom));
                }
            }
            InitGraphicsAngle();
        }

        /// <summary>
        /// 绘制文本无画线以及布局背景设置，布局格式设置默认，自动计算文本实际画的区域，可用于精确计算
        /// </summary>
        /// <param name="s">文本</param>
        /// <param name="font">字体</param>
        /// <param name="brush">字色</param>
        /// <param name="layoutRectangle">布局区域</param>
        /// <param name="angle">角度</param>
        public void DrawString(string s, Font font, Brush brush, RectangleF layoutRectangle, float angle = 0)
        {
            RotateGraphics(angle, new PointF(layoutRectangle.Left, layoutRectangle.Top));
            // With no StringFormat, the text uses the default layout inside the rectangle.
            _Graphics.DrawString(s, font, brush, layoutRectangle);
            InitGraphicsAngle();
        }

        /// <summary>
        /// 绘制文本，无画框以及背景色，设置布局格式简单控制
        /// </summary>
        /// <param name="s">文本</param>
        /// <param name="font">字体</param>
        /// <param name="brush">字色</param>
        /// <param name="point">位置</param>
        /// <param name="format">布局格式</param>
        /// <param name="angle">角度</param>
        public void DrawString(string s, Font font, Brush brush, PointF point, StringFormat format, float angle = 0)
        {
            // Rotation is about the text's anchor point.
            RotateGraphics(angle, point);
            _Graphics.DrawString(s, font, brush, point, format);
            InitGraphicsAngle();
        }

        /// <summary>
        /// 绘制文本，内围设置背景色以及画线
        /// </summary>
        /// <param name="s">文本</param>
        /// <param name="font">字体</param>
        /// <param name="brush">字色</param>
        /// <param name="xpos">布局起始x坐标，精确绘制</param>
        /// <param name="ypos">布局起始y坐标，精确绘制</param>
        /// <param name="format">布局格式</param>
        /// <param name="backgroundcolor">背景色</param>
        /// <param name="drawline">画线0无1左2右4上8下</param>
        /// <param name="angle">角度</param>
        /// <param name="p">画笔</param>
        public void DrawString(string s, Font font, Brush brush, float xpos, float ypos, StringFormat format, string backgroundcolor, int drawline, float angle = 0, Pen p = null)
        {
            PointF point = new PointF(xpos, ypos);
            RotateGraphics(angle, point);
            // MeasureString gives the size the text takes from this point with this format, and
            // that becomes the box for the background and borders.
            var sf = _Graphics.MeasureString(s, font, point, format);
            RectangleF layoutRectangle = new RectangleF(point, sf);
            if (!string.IsNullOrEmpty(backgroundcolor))
            {
                _Graphics.FillRectangle(new SolidBrush(ColorTranslator.FromHtml(backgroundcolor)), layoutRectangle);
            }
            // Text is drawn after the fill so it stays visible.
            _Graphics.DrawString(s, font, brush, point, format);
            // As in the rectangle overload, borders need a pen.
            if (p != null)
            {
                int t = drawline;
                if ((drawline & 1) > 0)
                { //左
                    DrawLine(p, new PointF(layoutRectangle.Left, layoutRectangle.Top), new PointF(layoutRectangle.Left, layoutRectangle.Bottom));
                }
                if ((t & 2) > 0)
                { //右
                    DrawLine(p, new PointF(layoutRectangle.Right, layoutRectangle.Top), new PointF(layoutRectangle.Right, layoutRectangle.Bottom));
                }
                if ((t & 4) > 0)
                { //上
                    DrawLine(p, new PointF(layoutRectangle.Left, layoutRectangle.Top), new PointF(layoutRectangle.Right, layoutRectangle.Top));
                }
                if ((t & 8) > 0)
                { //下
                    DrawLine(p, new PointF(layoutRectangle.Left, layoutRectangle.Bottom), new PointF(layoutRectangle.Right, layoutRectangle.Bottom));
                }
            }
            InitGraphicsAngle();
        }

        /// <summary>
        /// 绘制文本，无布局背景色和画线，布局格式设置简单控制，坐标精确
        /// </summary>
        /// <param name="s">文本</param>
        /// <param name="font">字体</param>
        /// <param name="brush">字色</param>
        /// <param name="x">布局起始x坐标，精确绘制</param>
        /// <param name="y">布局起始y坐标，精确绘制</param>
        /// <param name="format">布局格式</param>
        /// <param name="angle">角度</param>
        public void DrawString(string s, Font font, Brush brush, float x, float y, StringFormat format, float angle = 0)
        {
            // Rotation is about the start point (x, y).
            RotateGraphics(angle, new PointF(x, y));
            _Graphics.DrawString(s, font, brush, x, y, format);
            InitGraphicsAngle();
        }

        /// <summary>
        /// 绘制文本，文本区无布局背景色和画线，使用布局区域精确坐标
        /// </summary>
        /// <param name="s">文本</param>
        /// <param name="font">字体</param>
        /// <param name="brush">字色</param>
        /// <param name="point">布局区域坐标精确绘制</param>
        /// <param name="angle">角度</param>
        public void DrawString(string s, Font font, Brush brush, PointF point, float angle = 0)
        {
            // Rotation is about the given point.
            RotateGraphics(angle, point);
            _Graphics.DrawString(s, font, brush, point);
            InitGraphicsAngle();
        }

        /// <summary>
        /// 绘制文本，无布局背景色和画线，布局格式设置简单控制，坐标精确
        /// </summary>
        /// <param name="s">文本</param>
        /// <param name="font">字体</param>
        /// <param name="brush">字色</param>
        /// <param name="x">布局起始x坐标，精确绘制</param>
        /// <param name="y">布局起始y坐标，精确绘制</param>
        /// <param name="angle">角度</param>
        public void DrawString(string s, Font font, Brush brush, float x, float y, float angle = 0)
        {
            // Rotation is about (x, y).
            RotateGraphics(angle, new PointF(x, y));
            _Graphics.DrawString(s, font, brush, x, y);
            InitGraphicsAngle();
        }

        #endregion

        #region MyRegion
        /// <summary>
        /// 画线使用浮点坐标绘制
        /// </summary>
        /// <param name="pen">画笔</param>
        /// <param name="x1">起始x</param>
        /// <param name="y1">起始y</param>
        /// <param name="x2">结束x</param>
        /// <param name="y2">结束y</param>
        /// <param name="angle">角度</param>
        public void DrawLine(Pen pen, float x1, float y1, float x2, float y2, float angle = 0)
        {
            // Lines rotate about their start point; the default angle 0 leaves them unrotated.
            RotateGraphics(angle, new PointF(x1, y1));
            _Graphics.DrawLine(pen, x1, y1, x2, y2);
            InitGraphicsAngle();
        }

        /// <summary>
        /// 画线使用浮点坐标绘制
        /// </summary>
        /// <param name="pen">画笔</param>
        /// <param name="pt1">起始坐标</param>
        /// <param name="pt2">结束坐标</param>
        /// <param name="angle">角度</param>
        public void DrawLine(Pen pen, PointF pt1, PointF pt2, float angle = 0)
        {
            // Used by the border drawing in DrawString with angle 0.
            RotateGraphics(angle, pt1);
            _Graphics.DrawLine(pen, pt1, pt2);
            InitGraphicsAngle();
        }

        /// <summary>
        /// 画线使用整型坐标绘制
        /// </summary>
        /// <param name="pen">画笔</param>
        /// <param name="x1">起始x</param>
        /// <param name="y1">起始y</param>
        /// <param name="x2">结束x</param>
        /// <param name="y2">结束y</param>
        /// <param name="angle">角度</param>
        public void DrawLine(Pen pen, int x1, int y1, int x2, int y2, float angle = 0)
        {
            // Integer overload; it rotates about the start point the same way.
            RotateGraphics(angle, new PointF(x1, y1));
            _Graphics.DrawLine(pen, x1, y1, x2, y2);
            InitGraphicsAngle();
        }

        /// <summary>
        /// 画线使用整型坐标绘制
        /// </summary>
        /// <param name="pen">画笔</param>
        /// <param name="pt1">起始坐标</param>
        /// <param name="pt2">结束坐标</param>
        /// <param name="angle">角度</param>
        public void DrawLine(Pen pen, Point pt1, Point pt2, float angle = 0)
        {
            // Point converts implicitly to PointF for the rotation anchor.
            RotateGraphics(angle, pt1);
            _Graphics.DrawLine(pen, pt1, pt2);
            InitGraphicsAngle();
        }
        #endregion

        #region image
        /// <summary>
        /// 绘制图片为原始尺寸
        /// </summary>
        /// <param name="image"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="angle"></param>
        public void DrawImage(Image image, float x, float y, float angle = 0)
        {
            // DrawImage(x, y) sizes the image by its physical size, which comes from its pixel
            // count and resolution.
            RotateGraphics(angle, new PointF(x, y));
            _Graphics.DrawImage(image, x, y);
            InitGraphicsAngle();
        }

        /// <summary>
        /// 设置图片绘制区域坐标与宽高
        /// </summary>
        /// <param name="image"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="angle"></param>
        public void DrawImage(Image image, float x, float y, float width, float height, float angle = 0)
        {
            // The image is scaled to fit width by height.
            RotateGraphics(angle, new PointF(x, y));
            _Graphics.DrawImage(image, x, y, width, height);
            InitGraphicsAngle();
        }

        /// <summary>
        /// 按ractangle绘制图片
        /// </summary>
        /// <param name="image"></param>
        /// <param name="rect"></param>
        /// <param name="angle"></param>
        public void DrawImage(Image image, RectangleF rect, float angle = 0)
        {
            // Rotation is about the rectangle's top-left corner.
            RotateGraphics(angle, new PointF(rect.Left,rect.Top));
            _Graphics.DrawImage(image, rect);
            InitGraphicsAngle();
        }
        #endregion
    }
}
