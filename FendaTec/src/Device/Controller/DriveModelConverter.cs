/*
 * Turns print jobs into pages of positioned drawing entities for a print driver. The abstract base
 * measures the printer's default page once, keeping its printable width and height and a
 * measurement Graphics that subclasses use to size text. Its bitmap helpers convert pixel sizes at
 * printer resolution into the same hundredths-of-an-inch units as PrintableArea. The ticket
 * converter stacks items top to bottom and starts a new page whenever the next item would not fit.
 * The label converter places each item at template coordinates, may resize the driver's paper, and
 * repeats each label a requested number of times.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Drawing.Printing;
using FendaTec.Models;
using FendaTec.Core.InterFaces;
using FendaTec.ElectronicBalances;
using FendaTec.Utils;
using System.Linq;
using System.Drawing;
using System.Security.AccessControl;

namespace FendaTec.Device.Controller
{
    /// <summary>
    /// 打印机转换器
    /// </summary>
    public abstract class DriveModelConverter
    {
        /// <summary>
        /// 驱动打印机
        /// </summary>
        protected DrivePrinterProvider _DrivePrinter;
        /// <summary>
        /// 原始打印
        /// </summary>
        protected PrintDocument _PrintDocument;
        /// <summary>
        /// 图形界面
        /// </summary>
        protected Graphics _Graphics;
        /// <summary>
        /// 纸张宽度
        /// </summary>
        protected float paperWidth;
        /// <summary>
        /// 纸张高度
        /// </summary>
        protected float paperHeight;

        /// <summary>
        /// 是否绘制纸张头部
        /// </summary>
        protected bool DrawTitle;

        /// <summary>
        /// 根据对象转换打印实体
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public abstract List<List<DriveDrawEntity>> ConvertModel(object obj);

        /// <summary>
        /// 打印机实体转换器
        /// </summary>
        public DriveModelConverter(DrivePrinterProvider drivePrinter, PrintDocument printDocument, bool drawtitle)
        {
            _DrivePrinter = drivePrinter;
            _PrintDocument = printDocument;
            DrawTitle = drawtitle;
            // The measurement graphics come from the default page settings, so text is sized for
            // the printer's page rather than for a screen.
            _Graphics = printDocument.PrinterSettings.CreateMeasurementGraphics(printDocument.DefaultPageSettings);
            // PrintableArea is in hundredths of an inch, and the ticket heights and x positions
            // below are computed in the same unit.
            paperWidth = _PrintDocument.DefaultPageSettings.PrintableArea.Width;
            paperHeight = _PrintDocument.DefaultPageSettings.PrintableArea.Height;
        }
        /// <summary>
        /// 打印机实体转换器
        /// </summary>
        public DriveModelConverter(PrintDocument printDocument) : this(printDocument, false) { }
        /// <summary>
        /// 打印机实体转换器
        /// </summary>
        public DriveModelConverter(PrintDocument printDocument, bool drawtitle) : this(null, printDocument, drawtitle) { }


        /// <summary>
        /// 获取图片转毫米后高度
        /// </summary>
        /// <param name="bitmap">bitmap</param>
        /// <returns></returns>
        protected float GetBitmapHeight(Bitmap bitmap)
        {
            // Pixels divided by printer dots per inch give inches, and times 100 give hundredths;
            // for example, 175 px at 200 dpi gives 87.5.
            float ry = _PrintDocument.DefaultPageSettings.PrinterResolution.Y;
            return (bitmap.Height / ry) * 100;
        }
        /// <summary>
        /// 获取图片转毫米后宽度
        /// </summary>
        /// <param name="bitmap">bitmap</param>
        /// <returns></returns>
        protected float GetBitmapWidth(Bitmap bitmap)
        {
            float ry = _PrintDocument.DefaultPageSettings.PrinterResolution.X;
            return (bitmap.Width / ry) * 100;
        }
    }

    /// <summary>
    /// 小票打印机转换器
    /// </summary>
    public class TicketPrinterConvert : DriveModelConverter
    {
        /// <summary>
        /// 打印机实体转换器
        /// </summary>
        public TicketPrinterConvert(PrintDocument printDocument) : base(printDocument) { }
        /// <summary>
        /// 根据打印列表对象转换打印实体
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override List<List<DriveDrawEntity>> ConvertModel(object obj)
        {
            //属性转换
            List<PrintEntity> lst = ((dynamic)obj).ToObject<List<PrintEntity>>();
            float ypos = 0;
            List<List<DriveDrawEntity>> draws = new List<List<DriveDrawEntity>>();
            List<DriveDrawEntity> dlst = new List<DriveDrawEntity>();
            // Logos with too-short content yield null and are skipped, QR items become one image,
            // and any other item may become several text lines.
            lst.ForEach(i =>
            {
                if ("1".Equals(i.isLogo))
                {
                    DriveDrawEntity dr = ConvertLogo(i);
                    if (dr != null) dlst.Add(dr);
                }
                else if ("1".Equals(i.isQRCode))
                {
                    dlst.Add(ConvertQrcode(i));
                }
                else
                {
                    dlst.AddRange(ConvertString(i));
                }
            });
            //判断单行内容是否超过纸张高度
            if (dlst.Max(i => i.height) > paperHeight)
            {
                throw new Exception("存在打印超过纸张高度的内容");
            }
            List<DriveDrawEntity> drawEntities = new List<DriveDrawEntity>();
            dlst.ForEach(i =>
            {
                // Example with paperHeight 1100 and three entities 400 high: ypos goes 0, 400,
                // 800. The third sees only 300 left, so the first page closes with two entities
                // and the third starts a new page at ypos 0.
                if (paperHeight - ypos < i.height)
                {
                    draws.Add(drawEntities);
                    drawEntities = new List<DriveDrawEntity>();
                    ypos = 0;
                }
                i.ypos = ypos;
                drawEntities.Add(i);
                ypos += i.height;
            });
            // The last page is added after the loop because a page is closed inside the loop only
            // when a later entity overflows it.
            draws.Add(drawEntities);
            return draws;
        }

        /// <summary>
        /// 转换logo打印实体
        /// </summary>
        private DriveDrawEntity ConvertLogo(PrintEntity p)
        {
            // Content of ten characters or fewer counts as no logo and returns null.
            if (p.content.Length > 10)
            {
                //方案：800px * 800px = 7.8cm * 7.8cm 
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream(Convert.FromBase64String(p.content)))
                {
                    //本来想通过bitmap的ConvertTo() 转，但是bit、png可用，gif不可用，所以采用以下方式   
                    //https://stackoverflow.com/questions/22541537/getting-argumentexception-in-system-drawing-bitmap-constructor-from-stream              
                    Bitmap bitmap = new System.Drawing.Bitmap((new System.Drawing.Bitmap(stream)), 175, 175);
                    // The bitmap above is a 175 by 175 pixel copy of the decoded image, and its
                    // resolution is matched to the printer dots per inch that the size helpers
                    // divide by.
                    bitmap.SetResolution(this._PrintDocument.DefaultPageSettings.PrinterResolution.X, this._PrintDocument.DefaultPageSettings.PrinterResolution.Y);
                    // Layout 1 centres the image and layout 2 right-aligns it within paperWidth;
                    // any other value keeps it at the left edge.
                    float x = 0;
                    if ("1".Equals(p.layout))//p.layout居中
                    {
                        x = (paperWidth - GetBitmapWidth(bitmap)) / 2;
                    }
                    if ("2".Equals(p.layout))//p.layout右
                    {
                        x = paperWidth - GetBitmapWidth(bitmap);
                    }

                    return new DriveDrawEntity
                    {
                        content = bitmap,
                        type = 1,
                        height = GetBitmapHeight(bitmap),
                        xpos = x
                    };
                }              
            }
            return null;
        }

        /// <summary>
        /// 转换二维码打印实体
        /// </summary>
        private DriveDrawEntity ConvertQrcode(PrintEntity p)
        {
            // The image is requested at 200 by 200 pixels and positioned with the same layout rule
            // as logos.
            Bitmap pic = BarcodeHelper.Generate1(p.content, 200, 200);
            pic.SetResolution(this._PrintDocument.DefaultPageSettings.PrinterResolution.X, this._PrintDocument.DefaultPageSettings.PrinterResolution.Y);
            float x = 0;
            if ("1".Equals(p.layout))//p.layout居中
            {
                x = (paperWidth - GetBitmapWidth(pic)) / 2;
            }
            if ("2".Equals(p.layout))//p.layout右
            {
                x = paperWidth - GetBitmapWidth(pic);
            }

            return new DriveDrawEntity
            {
                content = pic,
                type = 1,
                height = GetBitmapHeight(pic),
                xpos = x
            };
        }

        /// <summary>
        /// 转换字符串打印实体
        /// </summary>
        private List<DriveDrawEntity> ConvertString(PrintEntity p)
        {
            List<DriveDrawEntity> lst = new List<DriveDrawEntity>();

            // layout is cast straight to StringAlignment, where 0 is Near, 1 is Center and 2 is
            // Far, matching the image layout codes; a non-numeric layout makes int.Parse throw.
            StringFormat stringFormat = new StringFormat
            {
                Alignment = (StringAlignment)int.Parse(p.layout),
                LineAlignment = (StringAlignment)int.Parse(p.layout)
            };
            // Font size grows with widthLevel: 0 gives 9 points, 1 gives 18 and 2 gives 27.
            Font font = new Font("宋体", (p.widthLevel + 1) * 9, FontStyle.Regular);
            if ("1".Equals(p.bold))
            {
                font = new Font("宋体", (p.widthLevel + 1) * 9, FontStyle.Bold);
            }
            // This unconstrained measurement only supplies the height of one line, which limits
            // each later measurement to a single line.
            SizeF gSizeF = _Graphics.MeasureString(p.content, font);
            //获取拆分后字符
            string content = p.content;
            int txtlength = content.Length;
            int fitlength = 0;
            // Each pass measures the remaining text within paperWidth and one line's height, takes
            // the characters that fit as one entity and drops them. For example, 30 characters
            // with 12 fitting per line yield entities of 12, 12 and 6. Empty content yields no
            // entities.
            while (txtlength > 0)
            {
                // fitlength is still 0 on the first pass, so the whole text is measured first.
                content = content.Substring(fitlength);
                SizeF size = this._Graphics.MeasureString(content,
                          font,
                          new SizeF(paperWidth, gSizeF.Height),
                          stringFormat,
                          out fitlength,
                          out var linesFilled);


                DriveDrawEntity txtdde = new DriveDrawEntity
                {
                    content = content.Substring(0, fitlength),
                    width = paperWidth,
                    height = (float)size.Height,
                    font = font,
                    brush = new SolidBrush(Color.Black),
                    xpos = 0,
                    stringFormat = stringFormat,
                    angle = 0,
                    type = 0
                };
                lst.Add(txtdde);
                txtlength -= fitlength;
            }
            return lst;

        }
    }

    /// <summary>
    /// 标签打印机
    /// </summary>
    public class LabelPrinterConvert : DriveModelConverter
    {
        /// <summary>
        /// 打印机实体转换器
        /// </summary>
        public LabelPrinterConvert(DrivePrinterProvider printer, PrintDocument printDocument) : base(printer, printDocument, false) { }

        /// <summary>
        /// 根据打印列表对象转换打印实体
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override List<List<DriveDrawEntity>> ConvertModel(object obj)
        {
            List<List<DriveDrawEntity>> lst = new List<List<DriveDrawEntity>>();
            // Width and height arrive as strings, and the paper is resized only when both parse as
            // numbers.
            string width = ((dynamic)obj).width;
            string height = ((dynamic)obj).height;
            float wvalue, hvalue;
            //针式标签打印，自动获取模版纸张大小，根据驱动换算，然后设置
            if(!string.IsNullOrEmpty(width) && !string.IsNullOrEmpty(height)
                && float.TryParse(width, out wvalue) && float.TryParse(height, out hvalue))
            {
                // Values are scaled by 3.937 (100/25.4) and floored, so width 40 becomes 157. This
                // uses _DrivePrinter, which only the provider constructor sets.
                int w = (int)Math.Floor(wvalue* 3.937);
                int h = (int)Math.Floor(hvalue * 3.937);
                this._DrivePrinter.SetPaper(w,h);
            }
            
            //属性转换
            ((List<LabelTemplateEntity>)((dynamic)obj).content.ToObject<List<LabelTemplateEntity>>()).ForEach(temp =>
            {
                //一张标签的打印内容
                var entitys = new List<DriveDrawEntity>();
                temp.labelTemplate.ForEach(i =>
                {
                    // Only items flagged 1 with non-empty text become barcodes; a flagged item
                    // without text is drawn as a string.
                    if (i.isBarCode == 1 && !string.IsNullOrEmpty(i.text))
                    {
                        entitys.Add(ConvertBarcode(i));
                    }
                    else
                    {
                        entitys.Add(ConvertString(i));
                    }
                });
                //添加几张
                int printTicketNums =0;
                // A missing or non-numeric count prints one copy; zero or a negative count prints
                // none.
                if (!int.TryParse(temp.printTicketNums, out printTicketNums))
                {
                    printTicketNums = 1;
                }
                for (int i = 0; i< printTicketNums; i++)
                {

                    // Every copy adds the same list object, so these pages share their entities.
                    lst.Add(entitys);
                }
            });
            return lst;

        }
        /// <summary>
        /// 转换条形码
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        private DriveDrawEntity ConvertBarcode(TemplatePropertyEntity i)
        {
            // Only the first comma-separated part of barcodesize is used; size 2 gives a 15-point
            // font (5 + 5 × 2) for GetBarBitmap.
            int size = int.Parse(i.barcodesize.Split(',')[0]);
            Bitmap bitmap = new PrinterBitmapUtils()
                .GetBarBitmap(i.text, size, (int)float.Parse(i.height), new Font("宋体", 5 + 5 * size, FontStyle.Bold));
            bitmap.SetResolution(this._PrintDocument.DefaultPageSettings.PrinterResolution.X,
                this._PrintDocument.DefaultPageSettings.PrinterResolution.Y);
            // Template coordinates are scaled by the same 3.937 factor as the paper size, and no
            // height is set, unlike ticket entities.
            return new DriveDrawEntity
            {
                content = bitmap,
                xpos = float.Parse(i.directionX) * 3.937f,
                ypos = float.Parse(i.directionY) * 3.937f,
                angle = float.Parse(i.angle),
                type = 1,
                custompos = "1"
            };
        }

        /// <summary>
        /// 转换字符串打印实体
        /// </summary>
        private DriveDrawEntity ConvertString(TemplatePropertyEntity i)
        {
            Font font;
            // The first comma-separated part of font sets the size to nine points times its value
            // for 2, 3 or 4. Any other value gives 9 points, and every size is bold.
            if ("2".Equals(i.font.Split(',')[0]))
            {
                font = new Font("宋体", 18, FontStyle.Bold);
            }
            else if ("3".Equals(i.font.Split(',')[0]))
            {
                font = new Font("宋体", 27, FontStyle.Bold);
            }
            else if ("4".Equals(i.font.Split(',')[0]))
            {
                font = new Font("宋体", 36, FontStyle.Bold);
            }
            else
            {
                font = new Font("宋体", 9, FontStyle.Bold);
            }
            SolidBrush solidBrush = new SolidBrush(Color.Black);

            return new DriveDrawEntity
            {
                content = i.text,
                xpos = float.Parse(i.directionX) * 3.937f,
                ypos = float.Parse(i.directionY) * 3.937f,
                angle = float.Parse(i.angle),
                type = 0,
                brush = solidBrush,
                font = font,
                custompos = "1"
            };
        }
    }
}
