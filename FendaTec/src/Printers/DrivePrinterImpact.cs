/*
 * Prints multi-table tickets on a driver-installed printer through System.Drawing.Printing, and
 * splits them into pages itself. PrintString first asks PrintEnable whether the title tables plus
 * one body row fit the usable height. It then adds the ticket's body row count to ticketrows,
 * queues the ticket and calls Print, which raises DoPrint2 once per page. DoPrint2 reads the head
 * of the ticket queue and resumes from the table index and row index kept in instance fields, so
 * its position carries from one page to the next. When the printed body rows reach ticketrows, or
 * a page throws, those fields are reset and the ticket is dequeued.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Core.Container;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.PrintServices;
using FendaTec.Utils;

namespace FendaTec.Printers
{
    /// <summary>
    /// Only one set of page-splitting fields exists, and it belongs to the ticket at the head of
    /// _PrintTicketQueue.
    /// </summary>
    public class DrivePrinterImpact : TicketPrinter
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static DrivePrinterImpact _DrivePrinter { get; set; }

        /// <summary>
        /// Lock shared by both PrintString overloads, so one call's counter update, enqueue and
        /// Print are not interleaved with another's.
        /// </summary>
        private object obj = new object();

        private PrintDocument _PrintDocument { get; set; }

        private static Queue<List<ImpactPrintEntity>> _PrintQueue = new Queue<List<ImpactPrintEntity>>();
        /// <summary>
        /// A ticket stays here until DoPrint2 finishes or fails it; Peek leaves it in place so
        /// every page of that ticket reads the same entity.
        /// </summary>
        private Queue<ImpactTicketEntity> _PrintTicketQueue = new Queue<ImpactTicketEntity>();


        /// <summary>
        /// Top and bottom margins: each page starts drawing at y = PTop, and PBottom is subtracted
        /// from PHeigh to find the lowest usable y.
        /// </summary>
        public int PTop { get; set; }
        public int PBottom { get; set; }
        public int PWidth { get; set; }
        public int PHeigh { get; set; }
        public int PRight { get; set; }

        public string printerName { get; internal set; }
        private int toatlPage { get; set; }
        private int rowcount { get; set; }

        /// <summary>
        /// Total body rows of the queued ticket's tickettable entries, added in PrintString; the
        /// ticket counts as finished once tablerowcount reaches it.
        /// </summary>
        private int ticketrows;

        /// <summary>
        /// When true, title tables are drawn on every page; otherwise only on the first page of a
        /// ticket.
        /// </summary>
        private bool printTitle;
        /// <summary>
        /// Index into tickettable of the table being printed; it persists across pages, so a table
        /// split over a page break resumes on the next page.
        /// </summary>
        private int ticketTablecount;
        /// <summary>
        /// Page number within the current ticket, starting at 1 and reset to 1 when the ticket
        /// ends.
        /// </summary>
        private int pagecount = 1;

        private bool printtablehead = true;
        /// <summary>
        /// Cleared once column names have been drawn for this ticket; the in-loop column-name
        /// branch draws only while it is still true.
        /// </summary>
        private bool printcolumnName = true;
        /// <summary>
        /// Body rows printed so far for the current ticket, summed over all its tables and pages.
        /// </summary>
        private int tablerowcount;
        /// <summary>
        /// Next row index to print inside the current table.
        /// </summary>
        private int printingtablerow;

        /// <summary>
        /// Subscribes DoPrint2 to this instance's own document and measures the printable area
        /// once, here, so later paper size changes are not seen.
        /// </summary>
        public DrivePrinterImpact(String printerName)
        {

            this._PrintDocument = new PrintDocument();
            _PrintDocument.PrinterSettings.PrinterName = printerName;
            _PrintDocument.PrintPage += new PrintPageEventHandler(DoPrint2);
            PTop = 3;
            PBottom = 3;

            // The printable width later centres every table at (PWidth - tableWidth) / 2.
            PWidth = (Convert.ToInt32(_PrintDocument.DefaultPageSettings.PrinterSettings.DefaultPageSettings.PrintableArea.Width));//纸张的宽度
            PHeigh = Convert.ToInt32(Math.Floor(_PrintDocument.DefaultPageSettings.PrinterSettings.DefaultPageSettings.PrintableArea.Height));//纸张的高度
            // Full page bounds width, as opposed to the printable width above.
            PRight = _PrintDocument.DefaultPageSettings.Bounds.Size.Width;
            _PrintDocument.DefaultPageSettings.Landscape = false;//Landscape 属性是否使纸张旋转90度
        }



        /// <summary>
        /// PrintPage handler: draws one page of the queued ticket, then sets HasMorePages from
        /// whether all counted body rows have been printed.
        /// </summary>
        private void DoPrint2(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                Brush DrawBrush = new SolidBrush(Color.Black);
                Pen RectPen = new Pen(Brushes.Black, 1);
                Font headfont = new System.Drawing.Font("宋体", 20f, System.Drawing.FontStyle.Bold);
                Font TableFont = new System.Drawing.Font("宋体", 10f, System.Drawing.FontStyle.Regular);
                StringFormat headsf = new StringFormat();
                headsf.Alignment = StringAlignment.Center;
                headsf.LineAlignment = StringAlignment.Center;

                int y = PTop;
                // Read without removing; the ticket is removed only after its last page or after
                // an exception.
                ImpactTicketEntity impactTicketEntity = _PrintTicketQueue.Peek();

                int cols = 0;

                if (impactTicketEntity != null)
                {
                    ImpactPrintEntity impactPrintEntity = impactTicketEntity.tickettable[ticketTablecount];
                    int tableWith = 0;
                    int[] Width = impactPrintEntity.Width;
                    // Row height is the font height scaled by tableUnit; a font height of 14 with
                    // tableUnit 1.5 gives 21.
                    int height = Convert.ToInt32(TableFont.Height * impactPrintEntity.tableUnit);//一行的高度
                    // Lowest y a row may be measured against; with PHeigh 1100 and PBottom 3 it is
                    // 1097.
                    int cheight = Convert.ToInt32(PHeigh - PBottom);//开始高度
                    for (int i = 0; i < Width.Length; i++)//实心表格宽度
                    {
                        tableWith += Width[i];
                    }
                    // Centring: widths {100, 200, 100} sum to 400, so on a PWidth of 800 the table
                    // starts at x = 200.
                    int x = (this.PWidth - tableWith) / 2;
                    cols = x;
                    int rowscount = impactPrintEntity.dataTable.Rows.Count;

                    if (pagecount == 1 || printTitle)//如果是第一页首部打印否则则取决与参数
                    {
                        impactTicketEntity.titletable.ForEach(i =>
                        {
                            // Each title table starts topHeight below the previous content and is
                            // centred on the sum of its own widths.
                            y += i.topHeight;
                            int[] titleWidth = i.Width;
                            int titleWith = 0;
                            for (int o = 0; o < titleWidth.Length; o++)//实心表格宽度
                            {
                                titleWith += titleWidth[o];
                            }
                            int titlecols = (this.PWidth - titleWith) / 2;//表格的起始点
                            if (i.isDrawHeadName)
                            {
                                int titleheight = Convert.ToInt32(headfont.Height * i.HeadUnit);//表格名称y轴距离
                                g.DrawString(i.dataTable.TableName.Trim(), headfont, DrawBrush, new Rectangle(titlecols, y, titleWith, titleheight), headsf);
                                y += titleheight + 10;
                            }
                            int null_cell = Convert.ToInt32(TableFont.Height * i.tableUnit);//表格列名高度
                            for (int m = 0; m < i.dataTable.Rows.Count; m++)
                            {
                                DataRow dataRow = i.dataTable.Rows[m];
                                titlecols = (this.PWidth - titleWith) / 2;
                                for (int n = 0; n <= i.dataTable.Columns.Count - 1; n++)
                                {
                                    // One cell per column, so titleWidth needs at least as many
                                    // entries as the data table has columns.
                                    g.DrawString(dataRow[n].ToString().Trim(), TableFont, DrawBrush, new Rectangle(titlecols, y, titleWidth[n], null_cell), i.stringFormat);
                                    titlecols += titleWidth[n];
                                }
                                y += null_cell;
                            }

                        });

                    }

                    // The table name is drawn once per ticket. printtablehead is reset when the
                    // ticket finishes or a page fails.
                    if (impactPrintEntity.isDrawHeadName && printtablehead)
                    {
                        int headheight = Convert.ToInt32(headfont.Height * impactPrintEntity.HeadUnit);//表格名称y轴距离
                        g.DrawString(impactPrintEntity.dataTable.TableName.Trim(), headfont, DrawBrush, new Rectangle(cols, y, tableWith, headheight), headsf);
                        y += headheight + 10;
                        printtablehead = false;
                    }
                    // Column names are drawn at the top of each page for a table that asks for
                    // them, even mid-table, so continued pages keep their header.
                    if (impactPrintEntity.isDrawColumnName)//如果是一页的第一行则打印列名
                    {
                        for (int m = 0; m <= impactPrintEntity.dataTable.Columns.Count - 1; m++)
                        {
                            string columnname = impactPrintEntity.dataTable.Columns[m].ColumnName.ToString().Trim();
                            g.DrawString(columnname, TableFont, DrawBrush, new Rectangle(cols, y, Width[m], height), impactPrintEntity.stringFormat);
                            if (impactPrintEntity.isDrawLine)
                            {
                                g.DrawRectangle(RectPen, new System.Drawing.Rectangle(cols, y, Width[m], height));//添加表格线 
                            }
                            cols += Width[m];
                        }
                        y += height;
                        printcolumnName = false;
                    }


                    // Draws while more than one row height remains; with cheight 1097 and height
                    // 21 a row still fits at y = 1075 (22 left) but not at y = 1076 (21 left).
                    while (cheight - y > height)//循环打印表格内容
                    {

                        cols = x;
                        // Reached for a later table that asks for column names when none have yet
                        // been drawn for this ticket.
                        if (impactPrintEntity.isDrawColumnName && printcolumnName)//如果是一页的第一行则打印列名
                        {

                            // Needs room for the header plus at least one row; otherwise the page
                            // ends and the names are drawn at the top of the next page instead.
                            if (cheight - y <= height * 2)
                            {
                                break;
                            }

                            for (int m = 0; m <= impactPrintEntity.dataTable.Columns.Count - 1; m++)
                            {
                                string columnname = impactPrintEntity.dataTable.Columns[m].ColumnName.ToString().Trim();
                                g.DrawString(columnname, TableFont, DrawBrush, new Rectangle(cols, y, Width[m], height), impactPrintEntity.stringFormat);
                                if (impactPrintEntity.isDrawLine)
                                {
                                    g.DrawRectangle(RectPen, new System.Drawing.Rectangle(cols, y, Width[m], height));//添加表格线 
                                }
                                cols += Width[m];
                            }
                            y += height;
                            printcolumnName = false;

                        }
                        else if (printingtablerow < rowscount)//打印正文
                        {
                            DataRow dataRow = impactPrintEntity.dataTable.Rows[printingtablerow];
                            for (int m = 0; m <= impactPrintEntity.dataTable.Columns.Count - 1; m++)
                            {

                                g.DrawString(dataRow[m].ToString().Trim(), TableFont, DrawBrush, new Rectangle(cols, y, Width[m], height), impactPrintEntity.stringFormat);
                                if (impactPrintEntity.isDrawLine)
                                {
                                    g.DrawRectangle(RectPen, new System.Drawing.Rectangle(cols, y, impactPrintEntity.Width[m], height));//添加表格线 
                                }
                                cols += impactPrintEntity.Width[m];
                            }
                            y += height;
                            printingtablerow++;
                            tablerowcount++;
                        }


                        // When a table is used up, which happens at once for a table with no rows,
                        // the next table is offset by its topHeight and its centre, row height and
                        // row count are recomputed; after the last table the loop stops.
                        if (printingtablerow >= rowscount)
                        {
                            ticketTablecount++;
                            if (ticketTablecount >= impactTicketEntity.tickettable.Count)
                            {
                                break;
                            }
                            impactPrintEntity = impactTicketEntity.tickettable[ticketTablecount];
                            Width = impactPrintEntity.Width;
                            tableWith = 0;
                            for (int i = 0; i < Width.Length; i++)//实心表格宽度
                            {
                                tableWith += Width[i];
                            }
                            x = (this.PWidth - tableWith) / 2;
                            y += impactPrintEntity.topHeight;
                            height = Convert.ToInt32(TableFont.Height * impactPrintEntity.tableUnit);
                            rowscount = impactPrintEntity.dataTable.Rows.Count;
                            printingtablerow = 0;
                        }
                    }//打印表格内容结束或者整个页面结束
                    // Reached only when every counted body row is printed; the reset lets the next
                    // queued ticket start from page 1, table 0 and row 0.
                    if (tablerowcount >= ticketrows)
                    {
                        e.HasMorePages = false;
                        tablerowcount = 0;
                        this.pagecount = 1;
                        ticketTablecount = 0;
                        ticketrows = 0;
                        printcolumnName = true;
                        printtablehead = true;
                        printingtablerow = 0;
                        _PrintTicketQueue.Dequeue();

                    }
                    else
                    {
                        // Rows remain, so another page is requested and the next call resumes from
                        // ticketTablecount and printingtablerow.
                        this.pagecount++;
                        e.HasMorePages = true;//打印下一页
                    }



                }
            }
            catch (Exception e1)
            {
                // On any error the ticket is dropped and all page state is reset, so the next
                // ticket does not inherit a half-finished position.
                logger.Error("针式打印机驱动打印异常" + e1);
                tablerowcount = 0;
                this.pagecount = 1;
                ticketTablecount = 0;
                ticketrows = 0;
                printcolumnName = true;
                printtablehead = true;
                printingtablerow = 0;
                _PrintTicketQueue.Dequeue();
            }
        }



        /// <summary>
        /// Returns false without queuing when PrintEnable reports the page is too short for the
        /// titles and one row.
        /// </summary>
        internal bool PrintString(ImpactTicketEntity impactTicketEntity, bool printtitle = false)
        {
            Boolean result = false;
            lock (obj)
            {
                ResponseEntity resultEntity = new ResponseEntity();//错误信息

                if (this.PrintEnable(impactTicketEntity))
                {
                    // Tables with 5 and 3 rows add 8; title table rows are left out because
                    // DoPrint2 does not add them to tablerowcount.
                    impactTicketEntity.tickettable.ForEach(i =>
                    {
                        ticketrows += i.dataTable.Rows.Count;
                    });
                    this.printTitle = printtitle;
                    _PrintTicketQueue.Enqueue(impactTicketEntity);
                    // Print raises DoPrint2 once for each page until HasMorePages is false.
                    _PrintDocument.Print();
                    result = true;
                }
                else
                {
                    result = false;
                    logger.Info("三联单打印，打印机文档纸张过小");
                }

            }
            return result;

        }

        /// <summary>
        /// Same steps as the overload above, but the outcome goes to listener as a ResponseEntity,
        /// and the listener runs while the lock is still held.
        /// </summary>
        internal void PrintString(ImpactTicketEntity impactTicketEntity, bool printtitle, Action<Object> listener)
        {
            lock (obj)
            {
                ResponseEntity resultEntity = new ResponseEntity();//错误信息

                if (this.PrintEnable(impactTicketEntity))
                {
                    impactTicketEntity.tickettable.ForEach(i =>
                    {
                        ticketrows += i.dataTable.Rows.Count;
                    });
                    this.printTitle = printtitle;
                    _PrintTicketQueue.Enqueue(impactTicketEntity);
                    _PrintDocument.Print();
                    resultEntity.code = ResponseCode.SUCCESS;
                }
                else
                {
                    resultEntity.code = ResponseCode.Failed;
                    resultEntity.msg = "打印机文档纸张过小";
                }
                if (listener != null) listener(resultEntity);

            }

        }

        public override void PrintTxt(string txt)
        {

        }

        /// <summary>
        /// A null argument returns false; any other object is cast to ImpactTicketEntity, so an
        /// object of a different type throws InvalidCastException.
        /// </summary>
        public override bool PrintTxt(object obj, bool printtitle = false)
        {

            if (obj != null)
            {
                return this.PrintString((ImpactTicketEntity)obj, printtitle);
            }
            return false;

        }

        /// <summary>
        /// Text printing through a device is not handled by this printer and always returns false.
        /// </summary>
        public override bool PrintTxt(string txt, DeviceInstance device, ContainerFac root = null)
        {
            return false;
        }

        public override void OpenPrinter()
        {
        }

        public override void ClosePrinter()
        {
        }

        public override void Openbox(DeviceInstance cashbox, Action<object> webCallback)
        {

        }

        /// <summary>
        /// Estimates the height of all title tables plus one body row of the first ticket table and
        /// checks it against PHeigh - PBottom.
        /// </summary>
        internal bool PrintEnable(ImpactTicketEntity impactTicketEntity)
        {
            Boolean result = false;
            int titletableHeight = 0;
            Font headfont = new System.Drawing.Font("宋体", 20f, System.Drawing.FontStyle.Bold);
            Font TableFont = new System.Drawing.Font("宋体", 10f, System.Drawing.FontStyle.Regular);
            impactTicketEntity.titletable.ForEach(i =>
            {
                // The tableUnit value itself is added once per title table, besides the row
                // heights below.
                titletableHeight += Convert.ToInt32(i.tableUnit);//线宽度
                if (i.isDrawHeadName)
                {
                    titletableHeight += Convert.ToInt32(headfont.Height * i.HeadUnit) + 10;//表格名称y轴距离
                }
                if (i.isDrawColumnName)//列名高度
                {
                    titletableHeight += Convert.ToInt32(TableFont.Height * i.tableUnit);//线宽度
                }
                for (int m = 0; m < i.dataTable.Rows.Count; m++)
                {
                    titletableHeight += Convert.ToInt32(TableFont.Height * i.tableUnit);//线宽度
                }
            });
            int cheight = Convert.ToInt32(PHeigh - PBottom);//开始高度
            // Requires at least one entry in tickettable; the first table's row height is the
            // minimum body space needed.
            int height = Convert.ToInt32(impactTicketEntity.tickettable[0].tableUnit * TableFont.Height);//一行的高度
            // Example: one title table with tableUnit 1, no name or column names and 2 rows, font
            // height 14, gives 1 + 28 = 29; adding a 14 row makes 43, so any cheight of 43 or more
            // passes.
            if (cheight >= titletableHeight + height)
            {
                result = true;
            }
            return result;
        }
    }
}
