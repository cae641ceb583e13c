/*
 * Turns a ticket template into per-page lists of positioned draw entities for a PrintDocument.
 * ConvertModel first measures the header and footer with PaperCount, then calls DrawModel again
 * and again, and each call fills one page: the header through PrintUtil, then body tables, bitmaps
 * and wrapped text until the room runs out, then the footer through Draw. The paging state lives
 * in fields, so each DrawModel call resumes where the previous page stopped, even partway through
 * a table or a text block. Sizes are in hundredths of an inch, taken from PrintableArea. Bitmaps
 * are converted using the printer resolution, and text is wrapped by GetStrings with measurement
 * graphics. An element that cannot fit even on an otherwise empty page raises an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Printing;
using System.Drawing;
using FendaTec.Models;

namespace FendaTec.Device
{
    class DrivePosTool
    {
        /// <summary>
        /// Measurement graphics for the printer's default page, used only by GetStrings so that
        /// text widths and line breaks match the printer.
        /// </summary>
        private Graphics _graphics;
        private PrintDocument _PrintDocument;
        /// <summary>
        /// PrintableArea is in hundredths of an inch, and every x and y position here uses that
        /// unit.
        /// </summary>
        float paperWidth;
        float paperHeight;
        int page = 1;
        /// <summary>
        /// Number of body elements whose section is "1"; paging stops once printed reaches it.
        /// </summary>
        int count;
        /// <summary>
        /// Index into template.body of the element being placed; it advances only when the whole
        /// element has been placed.
        /// </summary>
        int printed;
        /// <summary>
        /// Set once the current element's topinterval has been added, so the gap is applied only on
        /// the page where the element starts.
        /// </summary>
        bool addinterval;
        /// <summary>
        /// Height of the next piece of the current element (a table row, bitmap or text row), or 0
        /// between elements. DrawModel's outer loop runs only while the room left exceeds it.
        /// </summary>
        float printheight;
        /// <summary>
        /// Next table body row to place, kept across pages; it returns to 0 when the table is
        /// finished.
        /// </summary>
        int rowcount;
        /// <summary>
        /// Next wrapped text row to place, kept across pages like rowcount.
        /// </summary>
        int stringcount;
        /// <summary>
        /// Combined height of all header and footer elements, set by ConvertModel and reserved on
        /// every page.
        /// </summary>
        float reeserveheight;
        public DrivePosTool(PrintDocument printDocument)
        {
            _PrintDocument = printDocument;
            _graphics = _PrintDocument.PrinterSettings.CreateMeasurementGraphics(this._PrintDocument.DefaultPageSettings);
            paperWidth = _PrintDocument.DefaultPageSettings.PrintableArea.Width;
            paperHeight = _PrintDocument.DefaultPageSettings.PrintableArea.Height;
        }
        /// <summary>
        /// Converts pixel height to hundredths of an inch with the printer's vertical resolution;
        /// for example, 300 px at 600 dpi gives 50.
        /// </summary>
        internal float GetBitmapHeight(Bitmap bitmap)
        {
            var y = _PrintDocument.DefaultPageSettings.PrinterResolution.Y;
            return bitmap.Height / (float)y * 100;
        }

        /// <summary>
        /// Same conversion as GetBitmapHeight, using the horizontal resolution.
        /// </summary>
        internal float GetBitmapWidth(Bitmap bitmap)
        {
            var x = _PrintDocument.DefaultPageSettings.PrinterResolution.X;
            return bitmap.Width / (float)x * 100;
        }
        public List<List<DriveDrawEntity>> ConvertModel(DriveTicketTemplate template)
        {
            // PaperCount throws if a single header or footer piece is taller than the paper.
            float pagecount = PaperCount(template, paperHeight, paperWidth);
            this.reeserveheight = pagecount;
            // Only elements whose section is "1" are counted, while DrawModel indexes
            // template.body by printed starting from 0.
            count = template.body.FindAll(i => i.section == "1").Count();
            // Header and footer repeat on every page; with no room left below them no body element
            // could ever be placed and pages would be added forever.
            if (count > 0 && pagecount >= paperHeight)
            {
                throw new Exception("纸张高度过小，无法打印");
            }
            List<List<DriveDrawEntity>> lists = new List<List<DriveDrawEntity>>();
            // Each DrawModel call returns one page and advances printed, rowcount and stringcount,
            // so the loop stops once every counted element is placed.
            do
            {
                lists.Add(this.DrawModel(template));
            }
            while (this.printed < this.count);
            return lists;
        }
        public List<DriveDrawEntity> DrawModel(DriveTicketTemplate template)
        {
            // This local shadows the field and holds the body room left on this page; it is
            // decreased as pieces are placed.
            float reeserveheight = paperHeight - this.reeserveheight;
            List<DriveDrawEntity> lst = new List<DriveDrawEntity>();
            float y = 0;
            float x = 0f;
            // The header is drawn from the top of every page, and y ends just below it.
            template.header?.ForEach(i =>
            {
                float ypos;
                lst.AddRange(PrintUtil(i, paperWidth, y, out ypos));
                y = ypos;
            });
            while (reeserveheight > printheight)
            {
                var model = template.body[printed];
                if (!addinterval)
                {
                    // topinterval is a vertical gap before the element; float.Parse throws on a
                    // non-numeric value.
                    y += float.Parse(model.topinterval ?? "0");
                    reeserveheight -= float.Parse(model.topinterval ?? "0");
                    addinterval = true;
                }
                if ("4".Equals(model.modeltype))
                {
                    var table = model.content as TableEntity;
                    var tableheight = float.Parse(model.tableheight);
                    // tableheight is the height of one row. A row taller than the room left under
                    // header and footer could never be placed.
                    if (tableheight > paperHeight - this.reeserveheight)
                    {
                        throw new Exception("纸张高度过小，无法打印");
                    }
                    // When column names are drawn, the header and at least one row must fit
                    // together, so the paper must hold two row heights.
                    if (("1".Equals(model.isdrawcolumnname) || ("2".Equals(model.isdrawcolumnname) && table.head != null)) && paperHeight - this.reeserveheight < 2 * tableheight)
                    {
                        throw new Exception("纸张高度过小，无法打印");
                    }
                    var tablewidth = float.Parse(table.tablewidth);
                    // Alignment "1" centers the table and "2" right-aligns it; any other value
                    // leaves x unchanged.
                    if ("1".Equals(model.alignment))
                    {
                        x = (paperWidth - tablewidth) / 2;
                    }
                    if ("2".Equals(model.alignment))
                    {
                        x = paperWidth - tablewidth;
                    }
                    // The row height becomes printheight, so if the page fills mid-table the outer
                    // loop ends and the next page demands the same height again.
                    printheight = tableheight;
                    // With "2" the column names repeat on every page the table spans; with "1"
                    // they appear only on the page where the first row is placed.
                    bool drawhead = ("2".Equals(model.isdrawcolumnname) && table.head != null) || ("1".Equals(model.isdrawcolumnname) && rowcount == 0);
                    // The column names need room for themselves and one row, or they wait for the
                    // next page.
                    if (drawhead && reeserveheight < 2 * tableheight)
                    {
                        // Breaking here ends the page without changing rowcount, so the next page
                        // retries the column names and rows.
                        break;
                    }
                    if (drawhead)
                    {
                        table.head.ForEach(cell =>
                        {
                            float xpos = x + cell.xpos;
                            lst.Add(DrawTableCell(cell, xpos, y));
                        });
                        y += tableheight;
                        reeserveheight -= tableheight;
                    }
                    // Rows are placed until less than one row height remains. Because room is then
                    // below printheight, the outer loop ends too. For example, with 70 of room, no
                    // column names and 20-high rows, three rows fit (70 to 50 to 30 to 10).
                    while (reeserveheight >= printheight)
                    {
                        table.body[rowcount].ForEach(cell =>
                        {
                            float xpos = x + cell.xpos;
                            lst.Add(DrawTableCell(cell, xpos, y));
                        });
                        y += tableheight;
                        reeserveheight -= tableheight;
                        rowcount++;
                        // After the last row the element is finished, and the per-element state is
                        // reset for the next body element.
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
                else if ("1".Equals(model.modeltype) || "2".Equals(model.modeltype) || "3".Equals(model.modeltype))
                {
                    var bitmap = model.content as Bitmap;
                    // Giving the bitmap the printer's resolution makes its physical size match the
                    // height and width computed from that resolution below.
                    bitmap.SetResolution(_PrintDocument.DefaultPageSettings.PrinterResolution.X, _PrintDocument.DefaultPageSettings.PrinterResolution.Y);
                    var height = GetBitmapHeight(bitmap);
                    var bitmpaWidth = GetBitmapWidth(bitmap);
                    printheight = height;
                    // The exception applies only when the image is taller than a page's whole body
                    // area. If it merely doesn't fit the room left, the break below moves it to
                    // the next page.
                    if (height > paperHeight - this.reeserveheight)
                    {
                        throw new Exception("纸张高度过小，无法打印");
                    }
                    if (reeserveheight < printheight)
                    {
                        break;
                    }
                    float xpos = 0;
                    if ("1".Equals(model.alignment))
                    {
                        xpos = (paperWidth - bitmpaWidth) / 2;
                    }
                    if ("2".Equals(model.alignment))
                    {
                        xpos = paperWidth - bitmpaWidth;
                    }
                    // An unparsable or missing angle leaves angle at 0.
                    float.TryParse(model.angle, out float angle);
                    lst.Add(new DriveDrawEntity { content = bitmap, xpos = xpos, ypos = y, angle = angle });
                    y += height;
                    reeserveheight -= height;
                    printed++;
                    printheight = 0;
                    addinterval = false;
                }
                else
                {
                    // A model paperwidth narrows the width that text is wrapped and aligned
                    // within.
                    var paperwidth = paperWidth;
                    if(!string.IsNullOrEmpty(model.paperwidth))
                    {
                        paperwidth = float.Parse(model.paperwidth);
                    }
                    // The rows are recomputed on each page, and stringcount indexes into them to
                    // resume.
                    var rows = GetStrings(model, paperwidth);
                    float.TryParse(model.angle, out float angle);
                    while (stringcount < rows.Count)
                    {
                        var row = rows[stringcount];
                        printheight = row.Max(i => i.height);
                        if (printheight > paperHeight - this.reeserveheight)
                        {
                            throw new Exception("纸张高度过小，无法打印");
                        }
                        if (reeserveheight < printheight)
                        {
                            break;
                        }
                        var rowsWidth = row.Sum(i => i.width);
                        var _xpos = 0f;
                        if (!string.IsNullOrEmpty(model.paperwidth))
                        {
                            // With alignment "0" the narrowed block is centered on the paper; for
                            // example, paper 280 and paperwidth "200" give an offset of 40.
                            // Alignments "1" and "2" replace this with a position inside the
                            // narrowed width, measured from 0.
                            _xpos =(paperWidth- float.Parse(model.paperwidth))/2;
                        }
                        if ("1".Equals(model.alignment))
                        {
                            _xpos = (paperwidth - rowsWidth) / 2;
                        }
                        if ("2".Equals(model.alignment))
                        {
                            _xpos = paperwidth - rowsWidth;
                        }
                        // Integer alignment strings are cast to StringAlignment: 0 is Near, 1 is
                        // Center and 2 is Far.
                        var stringFormat = new StringFormat
                        {
                            Alignment = (StringAlignment)int.Parse(model.alignment),
                            LineAlignment = (StringAlignment)int.Parse(model.linealignment)
                        };
                        // Cells in a row are laid left to right, each starting at the previous x
                        // plus its width, and all share the row's tallest height.
                        row.ForEach(i =>
                        {
                            lst.Add(new DriveDrawEntity
                            {
                                content = i.content,
                                font = i.font,
                                brush = i.brush,
                                stringFormat = stringFormat,
                                angle = angle,
                                xpos = _xpos,
                                ypos = y,
                                pen = i.pen,
                                drawline=i.drawline,
                                width=i.width,
                                height=printheight
                            });
                            _xpos += i.width;
                        });
                        stringcount++;
                        y += printheight;
                        reeserveheight -= printheight;
                    }
                    // The element counts as placed only when every row has fit; otherwise
                    // stringcount carries over to the next page.
                    if (stringcount == rows.Count)
                    {
                        printed++;
                        printheight = 0;
                        addinterval = false;
                        stringcount = 0;
                    }
                }
                // Stops once every counted element is placed, even if room is left on the page.
                if (printed >= count)
                {
                    break;
                }
            }
            // The footer is drawn directly below the last body piece, not at the bottom of the
            // paper, and its end position is discarded.
            lst.AddRange(Draw(template.footer, y, out float footery));

            return lst;
        }

        /// <summary>
        /// Draws a list of header or footer elements one under another starting at y, and returns
        /// the y below the last one. A null list adds nothing and returns y unchanged.
        /// </summary>
        public List<DriveDrawEntity> Draw(List<PrintModelEntity> template, float y, out float ypos)
        {
            List<DriveDrawEntity> lst = new List<DriveDrawEntity>();
            if (template != null)
            {
                template.ForEach(i =>
                {
                    lst.AddRange(PrintUtil(i, paperWidth, y, out float y1));
                    y = y1;
                });

            }
            ypos = y;
            return lst;
        }
        /// <summary>
        /// Draws one header or footer element in full at y, with no page splitting or size checks,
        /// and reports the y just below it.
        /// </summary>
        private List<DriveDrawEntity> PrintUtil(PrintModelEntity model, float paperWidth, float y, out float ypos)
        {
            List<DriveDrawEntity> lst = new List<DriveDrawEntity>();
            float x = 0f;
            if ("4".Equals(model.modeltype))
            {
                var table = model.content as TableEntity;
                var tableheight = float.Parse(model.tableheight);
                var tablewidth = float.Parse(table.tablewidth);
                if ("1".Equals(model.alignment))
                {
                    x = (paperWidth - tablewidth) / 2;
                }
                if ("2".Equals(model.alignment))
                {
                    x = paperWidth - tablewidth;
                }
                // Column names are drawn whenever a head exists and isdrawcolumnname is "1" or
                // "2", matching how PaperCountUtis counts them.
                if (("1".Equals(model.isdrawcolumnname) || "2".Equals(model.isdrawcolumnname)) && table.head != null)
                {
                    table.head.ForEach(cell =>
                    {
                        float xpos = x + cell.xpos;
                        lst.Add(DrawTableCell(cell, xpos, y));
                    });
                    y += tableheight;
                }

                // Every body row is placed one tableheight below the previous one.
                table.body.ForEach(cells =>
                {
                    cells.ForEach(cell =>
                    {
                        float xpos = x + cell.xpos;
                        lst.Add(DrawTableCell(cell, xpos, y));
                    });
                    y += tableheight;
                });
            }
            else if ("1".Equals(model.modeltype) || "2".Equals(model.modeltype) || "3".Equals(model.modeltype))
            {
                var bitmap = model.content as Bitmap;
                var height = GetBitmapHeight(bitmap);
                var bitmpaWidth = GetBitmapWidth(bitmap);
                float xpos = 0;
                if ("1".Equals(model.alignment))
                {
                    xpos = (paperWidth - bitmpaWidth) / 2;
                }
                if ("2".Equals(model.alignment))
                {
                    xpos = paperWidth - bitmpaWidth;
                }
                float.TryParse(model.angle, out float angle);
                lst.Add(new DriveDrawEntity { content = bitmap, xpos = xpos, ypos = y, angle = angle });
                y += height;
            }
            else if ("0".Equals(model.modeltype))
            {
                var rows = GetStrings(model, paperWidth);
                float.TryParse(model.angle, out float angle);
                rows.ForEach(row =>
                    {
                        var rowsWidth = row.Sum(i => i.width);
                        // The tallest cell sets the row height, and the next row starts that far
                        // below.
                        var rowHeight = row.Max(i => i.height);
                        var _xpos = 0f;
                        if ("1".Equals(model.alignment))
                        {
                            _xpos = (paperWidth - rowsWidth) / 2;
                        }
                        if ("2".Equals(model.alignment))
                        {
                            _xpos = paperWidth - rowsWidth;
                        }
                        var stringFormat = new StringFormat
                        {
                            Alignment = (StringAlignment)int.Parse(model.alignment),
                            LineAlignment = (StringAlignment)int.Parse(model.linealignment)
                        };
                        row.ForEach(i =>
                        {
                            lst.Add(new DriveDrawEntity
                            {
                                content = i.content,
                                font = i.font,
                                brush = i.brush,
                                stringFormat = stringFormat,
                                angle = angle,
                                xpos = _xpos,
                                ypos = y,
                                pen = i.pen,
                                drawline=i.drawline,
                                width=i.width,
                                height=rowHeight
                            });
                            _xpos += i.width;
                        });
                        y += rowHeight;
                    });
            }

            ypos = y;
            return lst;
        }
        /// <summary>
        /// Builds a positioned entity for one table cell. Font, brush and pen fall back to defaults
        /// on bad input, but width, height and alignment are parsed directly and throw on invalid
        /// strings. x and y are absolute page positions.
        /// </summary>
        public DriveDrawEntity DrawTableCell(CellEntity cell, float x, float y, float angle = 0f)
        {
            var font = GetFont(cell.fontname, cell.fontsize, cell.fontstyle);
            var brush = GetBrush(cell.brushcolor);
            var pen = GetPen(cell.pencolor, cell.penwidth);
            var stringFormat = new StringFormat
            {
                Alignment = (StringAlignment)int.Parse(cell.alignment),
                LineAlignment = (StringAlignment)int.Parse(cell.linealignment)
            };
            var width = float.Parse(cell.width);
            var height = float.Parse(cell.height);
            return new DriveDrawEntity
            {
                content = cell.content,
                font = font,
                brush = brush,
                stringFormat = stringFormat,
                angle = angle,
                xpos = x,
                ypos = y,
                pen = pen,
                drawline =cell.drawline,
                width=width,
                height=height,
            };
        }
        /// <summary>
        /// Adds up the full heights of all header and footer elements; this is the space each page
        /// must leave for them.
        /// </summary>
        private float PaperCount(DriveTicketTemplate template, float paperHeight, float paperWidth)
        {
            float height = 0;
            if(template.header != null && template.header.Count>0)
            {
                template.header.ForEach(model =>
                {
                    height += PaperCountUtis(model, paperHeight, paperWidth);
                });
            }

            if (template.footer != null && template.footer.Count > 0)
            {
                template.footer.ForEach(model =>
                {
                    height += PaperCountUtis(model, paperHeight, paperWidth);
                });
            }
            return height;
        }
        /// <summary>
        /// Returns the height one element takes when laid out whole, throwing when a single piece
        /// exceeds the paper height.
        /// </summary>
        private float PaperCountUtis(PrintModelEntity model, float paperHeight, float paperWidth)
        {
            float height = 0;
            if ("4".Equals(model.modeltype))
            {
                var table = model.content as TableEntity;
                var tableheight = float.Parse(model.tableheight);
                if (tableheight > paperHeight)
                {
                    throw new Exception("纸张高度过小，无法打印");
                }
                if ("2".Equals(model.isdrawcolumnname) && paperHeight < 2 * tableheight)
                {
                    throw new Exception("纸张高度过小，无法打印");
                }
                var tablewidth = float.Parse(table.tablewidth);
                // Here the column-name row is counted for isdrawcolumnname "1" and "2".
                if (("1".Equals(model.isdrawcolumnname) || "2".Equals(model.isdrawcolumnname)) && table.head != null)
                {
                    height += tableheight;
                }
                // For example, a head plus three rows at tableheight 20 gives 80.
                height += table.body.Count * tableheight;
            }
            else if ("1".Equals(model.modeltype) || "2".Equals(model.modeltype) || "3".Equals(model.modeltype))
            {
                var bitmap = model.content as Bitmap;
                var bitmapHeight = GetBitmapHeight(bitmap);
                if (paperHeight < bitmapHeight)
                {
                    throw new Exception("纸张高度过小，无法打印");
                }
                height = bitmapHeight;
            }
            else
            {
                // Text is measured across the full paper width, adding the tallest cell of each
                // wrapped row.
                var rows = GetStrings(model, paperWidth);
                rows.ForEach(row =>
                {
                    var rowheight = row.Max(i => i.height);
                    if (paperHeight < rowheight)
                    {
                        throw new Exception("纸张高度过小，无法打印");
                    }
                    height += rowheight;
                });
                
            }
            return height;
        }
        /// <summary>
        /// Any parse failure or Font constructor exception gives a fixed 9-point regular font.
        /// </summary>
        internal Font GetFont(string fontname, string size, string style)
        {
            try
            {
                var _size = float.Parse(size);
                var _fontstyle = (FontStyle)int.Parse(style);
                return new Font(fontname, _size, _fontstyle);
            }
            catch (Exception)
            {
                return new Font("宋体", 9, FontStyle.Regular);
            }

        }

        /// <summary>
        /// Wraps each source line of text cells into printable rows of StringEntity no wider than
        /// paperWidth. A cell that doesn't fit in the width left is split: the part that fits ends
        /// the current row, and the rest starts a new row with the full width. Each piece records
        /// its measured width and height, so rows can be aligned and stacked by callers.
        /// </summary>
        public List<List<StringEntity>> GetStrings(PrintModelEntity printModel, float paperWidth)
        {
            StringFormat stringformat = new StringFormat()
            {
                Alignment = (StringAlignment)int.Parse(printModel.alignment),
                LineAlignment = (StringAlignment)int.Parse(printModel.linealignment)
            };
            var lists = printModel.content as List<List<CellEntity>>;
            var rows = new List<List<StringEntity>>();
            lists.ForEach(cells =>
            {
                List<StringEntity> rowstrings = new List<StringEntity>();
                var rowswidth = paperWidth;
                int countcell = 1;
                var cellcount = cells.Count;
                cells.ForEach(cell =>
                {
                    var font = GetFont(cell.fontname, cell.fontsize, cell.fontstyle);
                    // The full measurement is used only for the height of one line, which bounds
                    // the layout box below to a single line.
                    SizeF strsize = _graphics.MeasureString(cell.content, font);
                    var str = cell.content;
                    var strlength = str.Length;
                    var startindex = 0;
                    while (strlength > 0)
                    {
                        str = str.Substring(startindex);
                        // charactersFitted, stored in startindex, is how many characters fit on
                        // one line within the row width still free.
                        var strsize1 = _graphics.MeasureString(str, font, new SizeF(rowswidth, strsize.Height), stringformat, out startindex, out int linesintern);
                        float width = strsize1.Width;

                        if (!string.IsNullOrEmpty(cell.width))
                        {
                            // A numeric cell width acts as a minimum width for the piece.
                            width = float.Parse(cell.width) > strsize1.Width ? float.Parse(cell.width) : strsize1.Width;
                        }
                        var stringEntity = new StringEntity
                        {
                            content = str.Substring(0, startindex),
                            width = width,
                            height = strsize1.Height,
                            font = font,
                            brush = GetBrush(cell.brushcolor),
                            drawline=cell.drawline,
                            pen=GetPen(cell.pencolor, cell.penwidth)
                        };
                        rowstrings.Add(stringEntity);
                        // The placed width, padding included, is taken off the row. For example, on
                        // 280 wide paper, a first cell measuring 60 with width "100" leaves 180 for
                        // the next cell.
                        rowswidth -= width;
                        // The row closes when the cell was cut or when the last cell finished. For
                        // example, if only "ABCDE" of "ABCDEFGH" fits, that piece ends the row and
                        // "FGH" begins the next.
                        if (startindex < strlength || (startindex == strlength && countcell== cellcount))
                        {
                            rows.Add(rowstrings);
                            rowswidth = paperWidth;
                            rowstrings = new List<StringEntity>();
                        }
                        // The characters placed are taken off the count, so the loop ends once the
                        // whole cell is consumed.
                        strlength -= startindex;
                    }
                    // Covers a last cell with empty content, whose loop never ran, so the earlier
                    // cells still form a row.
                    if (countcell == cellcount && rowstrings.Count > 0)
                    {
                        rows.Add(rowstrings);
                        rowswidth = paperWidth;
                        rowstrings = new List<StringEntity>();
                    }
                    countcell++;
                });
            });
            return rows;
        }
        /// <summary>
        /// Parses an HTML-style color such as "#FF0000" or a color name; any failure gives a black
        /// brush.
        /// </summary>
        internal SolidBrush GetBrush(string color)
        {
            try
            {
                return new SolidBrush(ColorTranslator.FromHtml(color));
            }
            catch
            {
                return new SolidBrush(Color.Black);
            }

        }
        /// <summary>
        /// If either the color or the width fails to parse, the whole pen falls back to black with
        /// width 1.
        /// </summary>
        internal Pen GetPen(string color, string width)
        {
            try
            {
                return new Pen(ColorTranslator.FromHtml(color), float.Parse(width));
            }
            catch
            {
                return new Pen(Color.Black, 1);
            }

        }
    }
}
