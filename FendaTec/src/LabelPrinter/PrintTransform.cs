/*
 * Draws label content on a GDI+ Graphics that the caller assigns through _Graphics, each call
 * optionally rotated by a number of degrees about an anchor point. DrawTableCell turns a
 * CellEntity's string settings into font, brush, pen and alignment, draws the text in a rectangle
 * and adds borders picked by a bit mask. GetStrings uses the same Graphics only to measure,
 * splitting each content row into StringEntity pieces that fit the paper width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using FendaTec.Models;

namespace FendaTec.LabelPrinter
{
  internal class PrintTransform
    {
        /// <summary>
        /// Used by every draw and measure method and never checked for null, so it must be assigned
        /// through _Graphics before any of them is called.
        /// </summary>
        private Graphics _graphics;

        public Graphics _Graphics
        {
            get { return _graphics; }
            set { _graphics = value; }
        }
        public PrintTransform()
        {

        }
        /// <summary>
        /// Angle is in degrees; the saved transform is put back after drawing, so the rotation
        /// applies to this one call only.
        /// </summary>
        public void DrawString(string s, Font font, Brush brush, PointF point, StringFormat format, float angle = 0f)
        {
            Matrix mtxOld = _graphics.Transform;
            Matrix mtxNew = _graphics.Transform;
            mtxNew.RotateAt(angle, point);
            _graphics.Transform = mtxNew;
            _graphics.DrawString(s, font, brush, point, format);
            //还原
            _graphics.Transform = mtxOld;
        }
        public void DrawString(string s, Font font, Brush brush, float x, float y, StringFormat format, float angle = 0f)
        {
            Matrix mtxOld = _graphics.Transform;
            var point = new PointF(x, y);
            Matrix mtxNew = _graphics.Transform;
            mtxNew.RotateAt(angle, point);
            _graphics.Transform = mtxNew;
            _graphics.DrawString(s, font, brush, point, format);
            //还原
            _graphics.Transform = mtxOld;
        }
        /// <summary>
        /// Rotates about the rectangle's top-left corner, while format aligns and wraps the text
        /// inside the rectangle.
        /// </summary>
        public void DrawString(string s, Font font, Brush brush, RectangleF rectangle, StringFormat format, float angle = 0f)
        {
            Matrix mtxOld = _graphics.Transform;
            var point = new PointF(rectangle.Left, rectangle.Top);
            Matrix mtxNew = _graphics.Transform;
            mtxNew.RotateAt(angle, point);
            _graphics.Transform = mtxNew;
            _graphics.DrawString(s, font, brush, rectangle, format);
            //还原
            _graphics.Transform = mtxOld;
        }
        /// <summary>
        /// Rotates the bitmap about its top-left corner at (x, y).
        /// </summary>
        public void DrawImage(Bitmap bitmap, float x, float y, float angle = 0f)
        {
            Matrix mtxOld = _graphics.Transform;
            var point = new PointF(x, y);
            Matrix mtxNew = _graphics.Transform;
            mtxNew.RotateAt(angle, point);
            _graphics.Transform = mtxNew;
            _graphics.DrawImage(bitmap, point);
            //还原
            _graphics.Transform = mtxOld;
        }
        public void DrawImage(Bitmap bitmap, int x, int y, float angle = 0f)
        {
            Matrix mtxOld = _graphics.Transform;
            var point = new Point(x, y);
            Matrix mtxNew = _graphics.Transform;
            mtxNew.RotateAt(angle, point);
            _graphics.Transform = mtxNew;
            _graphics.DrawImageUnscaled(bitmap, point);
            //还原
            _graphics.Transform = mtxOld;
        }
        public void DrawImage(Bitmap bitmap, PointF point, float angle = 0f)
        {
            Matrix mtxOld = _graphics.Transform;
            Matrix mtxNew = _graphics.Transform;
            mtxNew.RotateAt(angle, point);
            _graphics.Transform = mtxNew;
            _graphics.DrawImage(bitmap, point);
            //还原
            _graphics.Transform = mtxOld;
        }
        /// <summary>
        /// The pivot is p1, so a rotated line keeps p1 fixed and swings p2 around it.
        /// </summary>
        public void DrawLine(Pen p, PointF p1, PointF p2, float angle = 0f)
        {
            Matrix mtxOld = _graphics.Transform;
            Matrix mtxNew = _graphics.Transform;
            mtxNew.RotateAt(angle, p1);
            _graphics.Transform = mtxNew;
            _graphics.DrawLine(p, p1, p2);
            //还原
            _graphics.Transform = mtxOld;
        }
        /// <summary>
        /// Alignment, linealignment, width, height and drawline are parsed with no fallback, so a
        /// non-numeric value throws FormatException, while font, brush and pen fall back to
        /// defaults.
        /// </summary>
        public void DrawTableCell(CellEntity cell, float x, float y, float angle = 0f)
        {
            Font font = GetFont(cell.fontname, cell.fontsize, cell.fontstyle);
            Brush brush = GetBrush(cell.brushcolor);
            Pen drawPen = GetPen(cell.pencolor, cell.penwidth);
            StringFormat sf = new StringFormat
            {
                Alignment = (StringAlignment)int.Parse(cell.alignment),         //文本横排对齐方式
                LineAlignment = (StringAlignment)int.Parse(cell.linealignment), //文本纵排对齐方式
            };
            
            float width = float.Parse(cell.width), height = float.Parse(cell.height);
            var rectangle = new System.Drawing.RectangleF(new PointF(x, y), new SizeF(width, height));
            DrawString(cell.content, font, brush, rectangle, sf, angle);
            // Bit mask of borders: for example 5 (1 + 4) draws the left and top edges, 15 all
            // four, 0 none.
            Int32 drawline = int.Parse(cell.drawline);
            if ((drawline & 1) > 0)//表示绘制左边框
            {
                DrawLine(drawPen, new PointF(rectangle.Left, rectangle.Top), new PointF(rectangle.Left, rectangle.Bottom), angle);
            }
            if ((drawline & 2) > 0)//表示绘制右边框
            {
                // Each border turns about its own first point; here that is the top-right corner,
                // not the top-left corner the text turns about.
                DrawLine(drawPen, new PointF(rectangle.Right, rectangle.Top), new PointF(rectangle.Right, rectangle.Bottom), angle);
            }
            if ((drawline & 4) > 0)//表示绘制上边框
            {
                DrawLine(drawPen, new PointF(rectangle.Left, rectangle.Top), new PointF(rectangle.Right, rectangle.Top), angle);
            }
            if ((drawline & 8) > 0)//表示绘制下边框
            {
                DrawLine(drawPen, new PointF(rectangle.Left, rectangle.Bottom), new PointF(rectangle.Right, rectangle.Bottom), angle);
            }
        }

        /// <summary>
        /// 返回横坐标的宽度不能超过纸张的宽度的字符串
        /// </summary>
        /// <param name="printModel"></param>
        /// <param name="paperWidth"></param>
        /// <returns></returns>
        public List<List<StringEntity>> GetStrings(PrintModelEntity printModel, float paperWidth)
        {
            //元素坐的排列方式
            StringFormat stringFormat = new StringFormat
            {
                Alignment = (StringAlignment)int.Parse(printModel.alignment),           //文本横排对齐方式
                LineAlignment = (StringAlignment)int.Parse(printModel.linealignment),   //文本纵排对齐方式
            };
            // Content must be a List<List<CellEntity>>; any other type makes the cast yield null
            // and the ForEach below throws.
            var rows = printModel.content as List<List<CellEntity>>;

            //返回的富文本文件list
            List<List<StringEntity>> rowstringslist = new List<List<StringEntity>>();
            rows.ForEach(cells =>
            {
                //新的一行
                List<StringEntity> rowstrings = new List<StringEntity>();

                //预估行的宽度
                float rowswidth = paperWidth;
                // countcell is 1-based, so countcell == cellcount marks the row's last cell.
                int countcell = 1, cellcount = cells.Count;
                // Cells of one row share rowswidth, which is reset only when a row is flushed, so
                // each cell continues where the previous one's last piece ended.
                cells.ForEach(cell =>
                {
                    //配置字体
                    Font font = GetFont(cell.fontname, cell.fontsize, cell.fontstyle);
                    //获取文本大小
                    SizeF strsize = _graphics.MeasureString(cell.content, font);

                    // Temp starts at 0, so the first Substring keeps the whole content.
                    string str = cell.content;
                    int length = str.Length;
                    int temp = 0;
                    while (length > 0)
                    {
                        str = str.Substring(temp);

                        // The box is the remaining width by the one-line height of the unwrapped
                        // content, so temp gets the characters that fit on the rest of the row.
                        // Example: paper 200, 10 characters, 6 fit: a 6-character piece is added,
                        // 6 < 10 flushes the row, length drops to 4 and the last 4 are measured
                        // against a fresh 200.
                        SizeF size = _graphics.MeasureString(str, font, new System.Drawing.SizeF(rowswidth, strsize.Height), stringFormat, out temp, out _);
                        StringEntity stringEntity = new StringEntity()
                        {
                            content = str.Substring(0, temp),
                            width = size.Width,
                            height = size.Height,
                            font = font,
                            brush = GetBrush(cell.brushcolor)
                        };

                        rowstrings.Add(stringEntity);
                        // Later pieces and cells are measured against what is left.
                        rowswidth = rowswidth - size.Width;

                        //如果超出打印行，从新开始一行
                        if (temp < length || (temp == length && countcell == cellcount))
                        {
                            // Closes the row when the cell did not fully fit or when the last
                            // cell's final piece is placed.
                            rowstringslist.Add(rowstrings);//抽到行的富文本add到行列
                            rowswidth = paperWidth;
                            rowstrings = new List<StringEntity>();//重新开始一行
                        }

                        //打印总长缩减
                        length -= temp;
                    }
                    // Catches a last cell whose loop never ran, such as empty content; the Count
                    // check keeps an already flushed row from adding an empty list.
                    if (countcell == cellcount && rowstrings.Count > 0)
                    {
                        rowstringslist.Add(rowstrings);
                        rowswidth = paperWidth;
                        rowstrings = new List<StringEntity>();
                    }
                    countcell++;
                });


            });
            // Each inner list is one printed line of pieces, each with its own measured size, font
            // and brush.
            return rowstringslist;
        }


        /// <summary>
        /// Style is cast to FontStyle, a flag sum such as 3 for bold plus italic; any parse or
        /// construction failure gives the fixed 9-point regular font.
        /// </summary>
        internal Font GetFont(string fontname, string size, string style)
        {
            try
            {
                float fontsize = float.Parse(size);
                FontStyle fontstyle = (FontStyle)int.Parse(style);
                return new Font(fontname, fontsize, fontstyle);
            }
            catch (Exception)
            {
                return new Font("宋体", 9, FontStyle.Regular);
            }

        }

        /// <summary>
        /// Color goes through ColorTranslator.FromHtml, such as #FF0000 or a named color; if it
        /// throws, the brush is black.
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
        /// An unreadable color or width gives a black pen 1 unit wide.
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
