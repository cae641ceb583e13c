/*
 * Renders a ticket described by a list of print models through the platform's print document,
 * splitting the models into header, body and footer by their section code and paging the body.
 * Print builds one template, queues it and starts the document; each PrintPage event runs DoPrint,
 * which draws the header, as much body as fits, then the footer. PaperCount measures the header
 * and footer height once on the first page, and that height is kept back on every page. Progress
 * through the body (model index, table row, text row, pending height, top-interval flag) lives in
 * fields, so a page break resumes mid-model. Init clears these fields before a ticket, after its
 * last page and after a failure.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using FendaTec.Models;
using FendaTec.LabelPrinter;
using System.Drawing;
using System.Linq;

namespace FendaTec.Device
{
    public class DriveTicketPrinter : DrivePrinterDevice, ITicketPrinterDevice
    {
        /// <summary>
        /// Holds the template being printed; Print enqueues one and dequeues it after the document
        /// finishes, and DoPrint only peeks at it.
        /// </summary>
        public Queue<DriveTicketTemplate> _PrintQueue;
        /// <summary>
        /// Number of body models (section "1"); the ticket is complete when printed reaches this
        /// value.
        /// </summary>
        public int count = 0;
        /// <summary>
        /// Index into the body of the next model to draw. It advances only after a model is fully
        /// drawn, so a model split across pages resumes here.
        /// </summary>
        private int printed = 0;
        /// <summary>
        /// Page number within the current ticket; only page 1 measures the header and footer.
        /// </summary>
        private int page = 1;
        private object obj = new object();
        /// <summary>
        /// True once the current body model's top interval has been added, so a model continued on
        /// a later page does not get the interval again.
        /// </summary>
        private bool addinterval = false;
        /// <summary>
        /// Height the next pending piece (table row, image or text row) needs, or zero when nothing
        /// is waiting. The body loop stops once the remaining space is no larger than this value.
        /// </summary>
        private float printheight = 0.0f;
        /// <summary>
        /// Next row to draw in the current table model, kept across page breaks.
        /// </summary>
        private int rowcount = 0;
        /// <summary>
        /// Next line to draw in the current text model, kept across page breaks.
        /// </summary>
        private int stringcount = 0;
        /// <summary>
        /// Combined header and footer height, measured on page 1 and subtracted from the printable
        /// height on each page.
        /// </summary>
        private float reeserveheight = 0f;
        public DriveTicketPrinter()
        {
            // DoPrint runs once for each page the document requests.
            _PrintDocument.PrintPage += new PrintPageEventHandler(DoPrint);
            _PrintQueue = new Queue<DriveTicketTemplate>();
        }

        /// <summary>
        /// Resets all paging state so a new ticket never resumes from stale indices or a stale
        /// reserved height.
        /// </summary>
        internal void Init()
        {
            count = 0;
            printed = 0;
            page = 1;
            addinterval = false;
            printheight = 0.0f;
            rowcount = 0;
            stringcount = 0;
            reeserveheight = 0;
        }
        /// <summary>
        /// Draws one page. The header goes at the top, then body models from the saved position
        /// until one does not fit, then the footer. HasMorePages stays set until every body model
        /// has been drawn.
        /// </summary>
        private void DoPrint(object sender, PrintPageEventArgs e)
        {
            #region old
            try
            {
                var g = e.Graphics;
                var gt = new PrintTransform { _Graphics = g };
                float paperWidth = _PrintDocument.DefaultPageSettings.PrintableArea.Width;
                float y = 0.0f;
                float x = 0.0f;
                float pageHeight = _PrintDocument.DefaultPageSettings.PrintableArea.Height;
                // On page 1 reeserveheight is still zero from Init, so this is the full printable
                // height until PaperCount fills it in below.
                float paperHeight = pageHeight - reeserveheight;
                var template = _PrintQueue.Peek();
                if (template == null)
                {
                    _PrintQueue.Dequeue();
                    return;
                }
                if (page == 1)
                {
                    // If the header and footer leave no room for the body, the page ends without
                    // drawing anything.
                    reeserveheight = PaperCount(template, pageHeight, paperWidth, gt);
                    if (paperHeight <= reeserveheight)
                    {
                        return;
                    }
                    else
                    {
                        paperHeight -= reeserveheight;
                    }
                }
                if (template.header != null)
                {
                    // Header models are drawn in full and move y down; their height was already
                    // taken out of paperHeight.
                    template.header.ForEach(i => { y = PrintUtil(i, paperWidth, gt, y, g); });
                }
                while (paperHeight > printheight)
                {
                    // Each pass works on the body model where the previous pass or page stopped.
                    var model = template.body[printed];
                    if (!addinterval)
                    {
                        // The interval goes before the model's first piece only; a null interval
                        // counts as zero.
                        float interval = float.Parse(model.topinterval ?? "0");
                        y += interval;
                        paperHeight -= interval;
                        addinterval = true;
                    }
                    if ("4".Equals(model.modeltype))
                    {
                        var table = model.content as TableEntity;
                        float tableheight = float.Parse(model.tableheight);
                        // One row must fit between header and footer. If the column names count,
                        // two rows must fit.
                        if (tableheight > pageHeight - reeserveheight)
                        {
                            throw new Exception("纸张高度过小，无法打印");
                        }
                        if (("1".Equals(model.isdrawcolumnname) || ("2".Equals(model.isdrawcolumnname) && table.head != null)) && tableheight * 2 > pageHeight - reeserveheight)
                        {
                            throw new Exception("纸张高度过小，无法打印");
                        }
                        float tablewidth = float.Parse(table.tablewidth);
                        // Alignment "1" centers the table and "2" aligns it to the right edge;
                        // other values leave x unchanged.
                        if ("1".Equals(model.alignment))
                        {
                            x = (paperWidth - tablewidth) / 2;
                        }
                        if ("2".Equals(model.alignment))
                        {
                            x = paperWidth - tablewidth;
                        }
                        printheight = tableheight;
                        // Column names go on every page when isdrawcolumnname is "2" and a head
                        // exists, and only before the first row when it is "1".
                        if ((("2".Equals(model.isdrawcolumnname) && table.head != null) ||
                            (rowcount == 0 && "1".Equals(model.isdrawcolumnname))))
                        {
                            table.head.ForEach(cell =>
                            {
                                float xpos = x + cell.xpos;
                                gt.DrawTableCell(cell, xpos, y, float.Parse(model.angle));
                            });
                            y += tableheight;
                            paperHeight -= tableheight;
                        }
                        // Rows are drawn while one more fits, and rowcount survives a page break.
                        // Example: with 800 units of body space, tableheight 30 and names
                        // repeated, the head takes 30 and 25 rows take 750. That leaves 20, so the
                        // 26th row moves to the next page.
                        while (paperHeight >= printheight)
                        {

                            table.body[rowcount].ForEach(cell =>
                            {
                                float xpos = x + cell.xpos;
                                gt.DrawTableCell(cell, xpos, y, float.Parse(model.angle));
                            });
                            y += tableheight;
                            paperHeight -= tableheight;
                            rowcount++;
                            // After the last row the table is finished: the next model starts with
                            // its own interval, and printheight returns to zero.
                            if (rowcount >= table.body.Count)
                            {
                                printed++;
                                addinterval = false;
                                rowcount = 0;
                                printheight = 0;
                                break;
                            }
                        }
                    }
                    else if ("1".Equals(model.modeltype)
                            || "2".Equals(model.modeltype)
                            || "3".Equals(model.modeltype))
                    {
                        var bitmap = model.content as Bitmap;
                        // The bitmap takes the printer's resolution before its height and width
                        // are worked out.
                        bitmap.SetResolution(_PrintDocument.DefaultPageSettings.PrinterResolution.X, _PrintDocument.DefaultPageSettings.PrinterResolution.Y);
                        float height = GetBitmapHeight(bitmap);
                        // Width keeps the bitmap's aspect ratio in inches. For a 400×200 pixel
                        // image at equal resolutions and a height of 100, width is 100 × 2 = 200.
                        float width = height * (bitmap.Width / bitmap.HorizontalResolution) / (bitmap.Height / bitmap.VerticalResolution);
                        printheight = height;
                        // An image taller than the space between header and footer can never print. A shorter one that
                        // does not fit waits for the next page.
                        if (height > pageHeight - reeserveheight)
                        {
                            throw new Exception("纸张高度过小，无法打印");
                        }
                        else if (paperHeight >= printheight)
                        {

                            float xpos = 0;
                            if ("1".Equals(model.alignment))
                            {
                                xpos = (paperWidth - width) / 2;
                            }
                            if ("2".Equals(model.alignment))
                            {
                                xpos = paperWidth - width;
                            }
                            gt.DrawImage(bitmap, xpos, y, float.Parse(model.angle));
                            y += height;
                            paperHeight -= height;
                            printed++;
                            printheight = 0;
                            addinterval = false;
                        }
                    }
                    else
                    {
                        float paperwidth = paperWidth;
                        // A model's paperwidth narrows the band its text is laid out in; otherwise
                        // the full printable width is used.
                        if (!string.IsNullOrEmpty(model.paperwidth)) paperwidth = float.Parse(model.paperwidth);
                        var strings = gt.GetStrings(model, paperwidth);
                        while (stringcount < strings.Count)
                        {
                            var row = strings[stringcount];
                            printheight = row.Max(i => i.height);
                            // A line that does not fit ends the page, and stringcount keeps its
                            // place for the next one.
                            if (paperHeight < printheight) break;
                            float rowwidth = row.Sum(i => i.width);
                            float xpos = 0;
                            // With a narrower band, the band is centered on the paper and
                            // alignment works inside it. For printable width 300, band 200, line
                            // width 120 and alignment "1", xpos is 50 + 40 = 90.
                            if (!string.IsNullOrEmpty(model.paperwidth)) xpos = (paperWidth - float.Parse(model.paperwidth)) / 2;
                            if ("1".Equals(model.alignment))
                            {
                                xpos += (paperwidth - rowwidth) / 2;
                            }
                            if ("2".Equals(model.alignment))
                            {
                                xpos += paperwidth - rowwidth;
                            }
                            // Alignment and linealignment codes 0, 1 and 2 cast to StringAlignment
                            // Near, Center and Far, matching how xpos treats "1" and "2".
                            var stringFormat = new StringFormat()
                            {
                                Alignment = (StringAlignment)int.Parse(model.alignment),
                                LineAlignment = (StringAlignment)int.Parse(model.linealignment)
                            };
                            // Pieces of a line are drawn left to right. Each sits in a box as wide
                            // as the piece and as tall as the line's tallest piece.
                            row.ForEach(i =>
                            {
                                g.DrawString(i.content,
                                        i.font, i.brush, new RectangleF(new PointF(xpos, y), new SizeF(i.width, this.printheight)),
                                        stringFormat);
                                xpos += i.width;
                            });
                            stringcount++;
                            y += printheight;
                            paperHeight -= printheight;
                        }
                        // The text model counts as printed only once every line is out.
                        if (stringcount == strings.Count)
                        {
                            printed++;
                            printheight = 0;
                            addinterval = false;
                            stringcount = 0;
                        }
                    }
                    // Stop once the last body model is done so the footer follows it on this page.
                    if (printed >= count)
                    {
                        break;
                    }
                }
                // The footer starts right where the body content ended; it is not pinned to the
                // bottom of the page.
                if (template.footer != null || template.footer.Count > 0)
                {
                    template.footer.ForEach(i => { y = PrintUtil(i, paperWidth, gt, y, g); });
                }
                // A finished ticket resets state. Otherwise the document asks for another page,
                // and DoPrint resumes from the saved indices.
                if (printed >= count)
                {
                    e.HasMorePages = false;
                    this.Init();
                }
                else
                {
                    e.HasMorePages = true;
                    page++;
                }
            }
            catch (Exception ex)
            {
                // State is cleared before rethrowing, so the next ticket starts from the
                // beginning; only the message is passed on.
                this.Init();
                throw new Exception(ex.Message);
            }
            #endregion
        }

       

        /// <summary>
        /// 计算纸张所有区块占用的高度
        /// </summary>
        /// <param name="template"></param>
        /// <param name="paperHeight"></param>
        /// <param name="paperWidth"></param>
        /// <param name="gt"></param>
        /// <returns></returns>
        private float PaperCount(DriveTicketTemplate template, float paperHeight, float paperWidth, PrintTransform gt)
        {
            // Sums the measured heights of every header and footer model; PaperCountUtis throws if
            // a single piece could not fit on a page.
            float height = 0;
            if (template.header != null || template.footer.Count > 0)
            {
                template.header.ForEach(model => { height += PaperCountUtis(model, paperHeight, paperWidth, gt); });
                
            }
            if (template.footer != null || template.footer.Count > 0)
            {
                template.footer.ForEach(model => { height += PaperCountUtis(model, paperHeight, paperWidth, gt); });
                
            }
            return height;
        }

        /// <summary>
        /// Draws one header or footer model in full, starting at y, and returns the y below it.
        /// Unlike the body path, it never splits a model across pages.
        /// </summary>
        private float PrintUtil(PrintModelEntity model, float paperWidth, PrintTransform gt, float y, Graphics g)
        {
            float x = 0.0f;
            if ("4".Equals(model.modeltype))
            {
                var table = model.content as TableEntity;
                float tableheight = float.Parse(model.tableheight);
                float tablewidth = float.Parse(table.tablewidth);
                if ("1".Equals(model.alignment))
                {
                    x = (paperWidth - tablewidth) / 2;
                }
                if ("2".Equals(model.alignment))
                {
                    x = paperWidth - tablewidth;
                }
                // Column names are drawn whenever isdrawcolumnname is "1" or "2" and a head
                // exists.
                if (("1".Equals(model.isdrawcolumnname) || "2".Equals(model.isdrawcolumnname)) && table.head != null)
                {
                    table.head.ForEach(cell =>
                    {
                        float xpos = x + cell.xpos;
                        gt.DrawTableCell(cell, xpos, y, float.Parse(model.angle));
                    });
                    y += tableheight;
                }
                table.body.ForEach(cells =>
                {
                    cells.ForEach(cell =>
                    {
                        float xpos = x + cell.xpos;
                        gt.DrawTableCell(cell, xpos, y, float.Parse(model.angle));
                    });
                    y += tableheight;
                });
            }
            else if ("1".Equals(model.modeltype)
                            || "2".Equals(model.modeltype)
                            || "3".Equals(model.modeltype))
            {
                var bitmap = model.content as Bitmap;
                float height = GetBitmapHeight(bitmap);
                // Same aspect-ratio scaling as in DoPrint, using the bitmap's own resolution.
                float width = height * (bitmap.Width / bitmap.HorizontalResolution) / (bitmap.Height / bitmap.VerticalResolution);
                float printheight = height;
                float xpos = 0;
                
                if ("1".Equals(model.alignment))
                {
                    xpos = (paperWidth - width) / 2;
                }
                if ("2".Equals(model.alignment))
                {
                    xpos = paperWidth - width;
                }
                // The image is drawn with Graphics.DrawImage directly, without the model's angle.
                g.DrawImage(bitmap, xpos, y);
                y += height;
            }
            else if ("0".Equals(model.modeltype))
            {
                // Each text line is aligned on its own against the full printable width and
                // advances y by its tallest piece.
                var strings = gt.GetStrings(model, paperWidth);
                strings.ForEach(row =>
                {
                    float rowwidth = row.Sum(i => i.width);
                    float rowheight = row.Max(i => i.height);
                    float xpos = 0;
                    if ("1".Equals(model.alignment))
                    {
                        xpos = (paperWidth - rowwidth) / 2;
                    }
                    if ("2".Equals(model.alignment))
                    {
                        xpos = paperWidth - rowwidth;
                    }
                    var stringFormat = new StringFormat()
                    {
                        Alignment = (StringAlignment)int.Parse(model.alignment),
                        LineAlignment = (StringAlignment)int.Parse(model.linealignment)
                    };
                    row.ForEach(i =>
                    {
                        g.DrawString(i.content,
                                i.font, i.brush, new RectangleF(new PointF(xpos, y), new SizeF(i.width, rowheight)),
                                stringFormat);
                        xpos += i.width;
                    });
                    y += rowheight;
                });
            }
            return y;
        }

        /// <summary>
        /// Measures how tall one header or footer model will be, with the same rules PrintUtil uses
        /// to draw it. It throws when a table row, an image or a text line cannot fit within
        /// paperHeight at all.
        /// </summary>
        private float PaperCountUtis(PrintModelEntity model, float paperHeight, float paperWidth, PrintTransform gt)
        {
            float y = 0;
            if ("4".Equals(model.modeltype))
            {
                var table = model.content as TableEntity;
                float tableheight = float.Parse(model.tableheight);
                if (tableheight > paperHeight)
                {
                    throw new Exception("纸张高度过小，无法打印");
                }
                // With names on, a head plus one row must fit.
                if ("2".Equals(model.isdrawcolumnname) && tableheight * 2 > paperHeight)
                {
                    throw new Exception("纸张高度过小，无法打印");
                }
                float tablewidth = float.Parse(table.tablewidth);
                if (("1".Equals(model.isdrawcolumnname) || "2".Equals(model.isdrawcolumnname)) && table.head != null)
                {
                    y += tableheight;
                }
                // Example: a head shown with 3 rows and tableheight 20 gives 20 + 60 = 80.
                y += table.body.Count * tableheight;
            }
            else if ("1".Equals(model.modeltype)
                   || "2".Equals(model.modeltype)
                   || "3".Equals(model.modeltype))
            {
                var bitmap = model.content as Bitmap;
                float height = GetBitmapHeight(bitmap);
                float width = GetBitmapHeight(bitmap);
                if (paperHeight < height)
                {
                    throw new Exception("纸张高度过小，无法打印");
                }
                else
                {
                    y = height;
                }
            }
            else
            {
                var strings = gt.GetStrings(model, paperWidth);
                strings.ForEach(row =>
                {
                    float rowheight = row.Max(i => i.height);
                    if (paperHeight < rowheight)
                    {
                        throw new Exception("纸张高度过小，无法打印");
                    }
                    y += rowheight;
                });
            }
            return y;
        }

        /// <summary>
        /// Accepts a list of print models; any other argument is ignored.
        /// </summary>
        public void Print(object contexts)
        {
            // The lock keeps two calls from sharing the paging fields and the queue at the same
            // time.
            lock (obj)
            {
                var models = contexts as List<PrintModelEntity>;
                if (models != null)
                {
                    Init();
                    // Only body models are counted, because header and footer are redrawn on each
                    // page rather than consumed.
                    count = models.FindAll(i => i.section == "1").Count();
                    //设置三部分
                    var template = new DriveTicketTemplate()
                    {
                        header = models.FindAll(i => i.section == "0"),
                        body = models.FindAll(i => i.section == "1"),
                        footer = models.FindAll(i => i.section == "2")
                    };
                    _PrintQueue.Enqueue(template);
                    try
                    {
                        // Print raises PrintPage until HasMorePages is false, so the whole ticket
                        // is drawn before the template is removed.
                        _PrintDocument.Print();
                    }
                    finally
                    {
                        // The template is dequeued even on failure, so the next call starts with
                        // an empty queue.
                        _PrintQueue.Dequeue();
                    }
                }
            }
        }

        /// <summary>
        /// Prints one body text model holding a single row with one cell, as a connection check.
        /// </summary>
        public void PrintTest()
        {
            var models = new List<PrintModelEntity>();
            var cell = new CellEntity()
            {
                content = "驱动打印机连接成功",

                alignment = "0",
                linealignment = "1",
                brushcolor = "#000000",
                fontname = "宋体",
                fontsize = "9",
                fontstyle = "0",
            };
            var cells = new List<CellEntity>() { cell };
            var cellss = new List<List<CellEntity>>() { cells };
            var model = new PrintModelEntity()
            {
                content = cellss,
                alignment = "0",
                linealignment = "0",
                section = "1",
                angle = "0",
                modeltype = "0"
            };
            models.Add(model);
            Print(models);
        }

        /// <summary>
        /// Takes no action for this device.
        /// </summary>
        public void Opencash()
        {
        }
    }
}
