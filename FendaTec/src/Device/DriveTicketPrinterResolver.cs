/*
 * Converts order JSON into a list of PrintModelEntity blocks for a driver-based printer. Resolver
 * picks the layout: on large pages, isprintticket "0" gives a line-by-line receipt from
 * ResolverTicket, "1" and "2" give a tabular statement from ResolverStatements, and other values
 * give null. Every other page width gets the receipt. The statement adds a store header, info
 * tables, a goods table, totals, remark, amounts and payment rows in print order, and every
 * table's widths add up to 800, the paperwidth given to the remark block. GetTableEntity and
 * GetCommodityTableEntity assemble TableEntity objects and pass them to TableUtils.GetTable with
 * the row height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;
using log4net;
using System.Drawing;
using System.Reflection;
using Newtonsoft.Json;

namespace FendaTec.Device
{
    class DriveTicketPrinterResolver : ModelResolver
    {
        static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override Object Resolver(string json)
        {
            // Calling Equals on the literal gives false for a null pagewidth, so a missing width
            // falls to the receipt branch.
            if ("large".Equals(device.pagewidth))//大尺寸
            {
                if ("0".Equals(isprintticket))//小票
                {
                    return ResolverTicket(json);
                }
                else if ("1".Equals(isprintticket) || "2".Equals(isprintticket))//详情
                {
                    // "2" turns on the header-section flag; "1" leaves it off.
                    return ResolverStatements(json, ("2".Equals(isprintticket))?true:false);
                }
                else
                {
                    // An unknown isprintticket on a large page yields null rather than an
                    // exception.
                    return null;
                }
            }
            else
            {
                return ResolverTicket(json);
            }
        }

        /// <summary>
        /// 解析小票
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        private Object ResolverTicket(string json)
        {
            var lstitem = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PrintEntity>>(json);
            // A null, "null" or empty array returns null instead of an empty list.
            if (lstitem == null || lstitem.Count == 0) return null;

            var outs = new List<PrintModelEntity>();
            lstitem.ForEach(line =>
            {
                var pmentity = new PrintModelEntity();
                // isLogo is checked before isQRCode, so a line flagged as both prints as a logo.
                if ("1".Equals(line.isLogo))//Image
                {
                    // Logo text of 10 characters or fewer is not decoded, and the
                    // default-constructed entity created above is still added for that line.
                    if (line.content.Length > 10)
                    {
                        // Convert.FromBase64String throws FormatException on invalid text, which
                        // ends the whole call.
                        using (System.IO.MemoryStream fs = new System.IO.MemoryStream(Convert.FromBase64String(line.content)))
                        {
                            // The 175 by 175 copy is made while the stream is still open, because
                            // GDI+ reads the stream-backed source bitmap; the copy does not depend
                            // on the stream after the using block ends.
                            Bitmap bp = new Bitmap(new Bitmap(fs), 175, 175);
                            pmentity = new PrintModelEntity()
                            {
                                content = bp,
                                alignment = line.layout,   
                                modeltype = "3",
                                topinterval = "0",
                                angle = "0",
                                section = "1"

                            };
                        }
                    }
                }
                else if ("1".Equals(line.isQRCode))//QRCode
                {
                    // Within this file, modeltype "2" carries this generated content, built from
                    // the line text at 200 by 200.
                    var bp = Utils.BarcodeHelper.Generate1(line.content, 200, 200);
                    pmentity = new PrintModelEntity()
                    {
                        content = bp,
                        modeltype = "2",
                        alignment = line.layout,
                        angle = "0",
                        section = "1",
                        topinterval = "0"
                    };
                }
                else
                {
                    // The font size grows with widthLevel as (widthLevel + 1) * 9, so levels 0, 1
                    // and 2 give 9, 18 and 27.
                    var cellentity = new CellEntity()
                    {
                        content = line.content,
                        alignment = line.layout,
                        linealignment = line.layout,
                        brushcolor = "#000000",
                        fontname = "宋体",
                        fontsize = ((line.widthLevel + 1) * 9).ToString(),
                        fontstyle = "0",
                    };
                    // Text blocks wrap one cell in one row of one body, the shape that every
                    // modeltype "0" content uses in this file.
                    List<CellEntity> cells = new List<CellEntity>() { cellentity };//创建cell集合
                    List<List<CellEntity>> contents = new List<List<CellEntity>>() { cells };//创建body集合
                    pmentity = new PrintModelEntity()
                    {
                        content = contents,
                        alignment = line.layout,
                        linealignment = line.layout,
                        section = "1",
                        angle = "0",
                        modeltype = "0"
                    };
                }
                // Each input line adds exactly one block, so the output count equals the input
                // count and keeps its order.
                outs.Add(pmentity);
            });

            return outs;
        }

        /// <summary>
        /// 解析详情
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        private Object ResolverStatements(string json,bool isheadrepeat)
        {
            // The header fields, commoditys, totals and paydetails used below all come from this
            // single object.
            var item = Newtonsoft.Json.JsonConvert.DeserializeObject<ImpactPrintModelEntity>(json);

            var outs = new List<PrintModelEntity>();

            // Only the store header and the first two info tables take this value; the goods,
            // totals, remark, amounts and payment blocks always carry "1". With isheadrepeat,
            // those header blocks are marked "0", which sets them apart from the body.
            var section = (isheadrepeat)?"0":"1";

            #region 门店抬头
            // The store name is centered at size 20, larger than the size 10 used in every table
            // cell.
            var headcellentity = new CellEntity()
            {
                content = item.branchname,
                alignment = "1",
                linealignment = "1",
                brushcolor = "#000000",
                fontname = "宋体",
                fontsize = "20",
                fontstyle = "0",
            };
            List<CellEntity> headcells = new List<CellEntity>() { headcellentity };//创建cell集合
            List<List<CellEntity>> headcontents = new List<List<CellEntity>>() { headcells };//创建body集合
            var htextentity = new PrintModelEntity()
            {
                content = headcontents,
                section = section,
                alignment = "1",
                linealignment = "1",
                angle = "0",
                modeltype = "0",
                topinterval = "0"
            };
            outs.Add(htextentity);
            #endregion

            #region 表table1
            // One row height of 35 is shared by every table in the statement.
            var height = "35";
            var lst = new List<string>() {
                "销售日期：" + item.saletime,
                "顾客：" + item.membername,
                "交易类型：" + item.tradename,
                "收银员：" + item.cashiername
            };

            // 225 + 230 + 170 + 175 = 800, the full line width.
            var widths = new List<float>() { 225, 230, 170,175 };
            var pmtable1 = new PrintModelEntity()
            {
                content = GetTableEntity(lst, widths, height, "0", "0"),
                section = section,
                alignment = "1",
                linealignment = "1",
                angle = "0",
                modeltype = "4",
                topinterval = "0",
                isdrawcolumnname = "0",
                tableheight = height
            };
            outs.Add(pmtable1);
            #endregion

            #region 表table2
            var lsttable2 = new List<string>() {
            "导购员：" + item.assistantname,
            "订单编号：" + item.ticketcode,
            };

            // 225 + 575 = 800, so the order number takes the rest of the line.
            var widths2 = new List<float>() { 225, 575 };
            var pmtable2 = new PrintModelEntity()
            {
                content = GetTableEntity(lsttable2, widths2, height, "0", "0"),
                section = section,
                alignment = "1",
                linealignment = "1",
                angle = "0",
                modeltype = "4",
                topinterval = "0",
                isdrawcolumnname = "0",
                tableheight = height
            };
            outs.Add(pmtable2);
            #endregion

            #region 表table4
            // Nine widths for the nine headings in GetCommodityTableEntity, adding up to 800.
            var commoditywidths = new List<float>() { 115, 135, 180, 85, 55, 60, 60, 50, 60 };
            // This is the only table with real column headings and the only one with
            // isdrawcolumnname "2"; its section is fixed at "1".
            var pmcommodity = new PrintModelEntity()
            {
                content = GetCommodityTableEntity(item.commoditys, commoditywidths,height),
                section = "1",
                alignment = "1",
                linealignment = "1",
                angle = "0",
                modeltype = "4",
                topinterval = "0",
                isdrawcolumnname = "2",
                tableheight = height
            };
            outs.Add(pmcommodity);
            #endregion

            #region 表table5
            var lsttotal = new List<string>() {
            " ",
            "合计",
            item.totalpricestr,
            item.totalnum,
            item.totalprice
            };

            // 440 equals 180 + 85 + 55 + 60 + 60, so totalpricestr spans the columns from goods
            // name through discounted price. " " and "合计" sit under the first two columns, and
            // totalnum and totalprice fall under quantity (50) and subtotal (60).
            var widths3 = new List<float>() { 115, 135, 440, 50,60 };
 
            // drawline "15" and alignment "1" match the goods cells, unlike the other info tables,
            // which pass "0" for both.
            var pmtotal = new PrintModelEntity()
            {
                content = GetTableEntity(lsttotal, widths3, height, "15", "1"),
                section = "1",
                alignment = "1",
                linealignment = "1",
                angle = "0",
                modeltype = "4",
                topinterval = "0",
                isdrawcolumnname = "0",
                tableheight = height
            };
            outs.Add(pmtotal);
            #endregion

            #region 表table6
            var remark = new CellEntity()
            {
                content = "备注：" + item.remark,
                alignment = "0",
                linealignment = "1",
                brushcolor = "#000000",
                fontname = "宋体",
                fontsize = "10",
                fontstyle = "0",
            };
            var rcells = new List<CellEntity>() { remark };//创建cell集合
            var rcontents = new List<List<CellEntity>>() { rcells };//创建body集合

            // The remark is a single left-aligned text cell (alignment "0") with topinterval "10"
            // and paperwidth "800".
            var pmremark = new PrintModelEntity()
            {
                content = rcontents,
                section = "1",
                alignment = "0",
                linealignment = "1",
                angle = "0",
                modeltype = "0",
                topinterval = "10",
                paperwidth = "800"
            };
            outs.Add(pmremark);
            #endregion

            #region 表table7
            var lstfoot = new List<string>() {
            "应收：" + item.total,
            "实收：" + item.paytotal
            };
            // Two equal halves of 400 hold the amount due and the amount paid.
            var footwidths = new List<float>() { 400, 400 };
            var pmfoot = new PrintModelEntity()
            {
                content = GetTableEntity(lstfoot, footwidths, height, "0", "0"),
                section = "1",
                alignment = "1",
                linealignment = "1",
                angle = "0",
                modeltype = "4",
                topinterval = "0",
                isdrawcolumnname = "0",
                tableheight = height
            };
            outs.Add(pmfoot);
            #endregion

            #region 表table8
            var paytypestring = new List<string>() {
                "收款方式："
            };
            // A label column of 80 plus three payment columns of 240 makes 800.
            var paytypewidth = new List<float>() { 80, 240, 240, 240 };
            int paytypeindex = 0;
            item.paydetails.ForEach(p =>
            {
                 // A row is flushed only when a fourth payment arrives, so exactly three payments
                 // still share the first row.
                 if (paytypeindex == 3)
                 {
                     paytypeindex = 0;

                    var payfoot = new PrintModelEntity()
                    {
                    content = GetTableEntity(paytypestring, paytypewidth, height, "0", "0"),
                    section = "1",
                    alignment = "1",
                    linealignment = "1",
                    angle = "0",
                    modeltype = "4",
                    topinterval = "0",
                    isdrawcolumnname = "0",
                    tableheight = height
                    };
                    outs.Add(payfoot);

                    // Continuation rows start with an empty label cell, so later payments stay in
                    // the 240-wide columns.
                    paytypestring = new List<string>() {
                "",
                };
                 }
                paytypestring.Add(p.payname + "：" + p.payamount);
                paytypeindex++;

            });

            // The last row is padded to four cells to match the four widths. Example: five
            // payments give "收款方式：" with p1 to p3, then "", p4, p5 and one blank. No payments give
            // the label plus three blanks.
            while (paytypestring.Count < 4)
            {
                paytypestring.Add("");
            }
            var paytypefoot = new PrintModelEntity()
            {
                content = GetTableEntity(paytypestring, paytypewidth, height, "0", "0"),
                section = "1",
                alignment = "1",
                linealignment = "1",
                angle = "0",
                modeltype = "4",
                topinterval = "0",
                isdrawcolumnname = "0",
                tableheight = height
            };
            outs.Add(paytypefoot);
            #endregion
             
            return outs;
        }

        /// <summary>
        /// 获取商品表格
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="widths"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private TableEntity GetCommodityTableEntity(List<Commoditys> lst, List<float> widths, string height)
        {
            // Each heading also becomes the columnname of the body cells built under it below.
            var head = new List<string>() { "货号", "条形码", "商品名称", "规格", "单位", "原价(元)", "折后价(元)", "数量", "小计(元)", };
            var headcells = new List<CellEntity>();
            var commodity = new List<List<CellEntity>>();

            head.ForEach(i =>
            {
                var headcell = new CellEntity()
                {
                    content = i,
                    drawline = "15",
                    brushcolor = "#000000",
                    pencolor = "#000000",
                    penwidth = "1",
                    cellnumx = "1",
                    cellnumy = "1",
                    fontname = "宋体",
                    fontsize = "10",
                    fontstyle = "0",
                    alignment = "1",
                    linealignment = "1",
                };
                headcells.Add(headcell);
            });

            lst.ForEach(i =>
            {
                var cell = new List<CellEntity>();

                cell.Add(GetCommodityCell(i.spucode, head[0]));
                cell.Add(GetCommodityCell(i.barcode, head[1]));
                cell.Add(GetCommodityCell(i.commodityname, head[2]));

                // Non-empty spec values are joined with commas and written back into specvalue01
                // of the caller's item. For example, "Red", "L" and "" become "Red,L", and running
                // this again on the same item would append again.
                if (!string.IsNullOrEmpty(i.specvalue02))
                {
                    i.specvalue01 = i.specvalue01 + "," + i.specvalue02;
                }
                if (!string.IsNullOrEmpty(i.specvalue03))
                {
                    i.specvalue01 = i.specvalue01 + "," + i.specvalue03;
                }

                cell.Add(GetCommodityCell(i.specvalue01, head[3]));
                // A unit of "未指定" prints as an empty cell.
                cell.Add(GetCommodityCell(("未指定".Equals(i.unitname)) ? "" : i.unitname, head[4]));
                cell.Add(GetCommodityCell(i.saleprice, head[5]));
                cell.Add(GetCommodityCell(i.discountSalePrice, head[6]));
                cell.Add(GetCommodityCell(i.salenums, head[7]));
                cell.Add(GetCommodityCell(i.paysaleprice, head[8]));

                commodity.Add(cell); 
            });

            // The table width is the sum of the column widths, "800" for the list the caller
            // passes.
            float width = 0;
            widths.ForEach(i =>
            { width = width + i; });

            var table = new TableEntity()
            {
                head = headcells,
                body = commodity,
                tablewidth = width.ToString(),
                tablewidths = widths
            };
            Printers.TableUtils tableUtils = new Printers.TableUtils();
            // TableUtils.GetTable gets the assembled table and the row height, and its result is
            // what the caller stores in content.
            return tableUtils.GetTable(table, height);
        }

        /// <summary>
        /// Every caller here relies on the default drawline of "15".
        /// </summary>
        private CellEntity GetCommodityCell(string value,string columnname,string drawline = "15")
        {
            return new CellEntity()
            {
                content = value,
                drawline = drawline,
                brushcolor = "#000000",
                pencolor = "#000000",
                penwidth = "1",
                cellnumx = "1",
                cellnumy = "1",
                fontname = "宋体",
                fontsize = "10",
                fontstyle = "0",
                alignment = "1",
                linealignment = "1",
                columnname = columnname
            };
        }

        /// <summary>
        /// Builds a one-row table. Each string becomes a body cell, and a head cell with the same
        /// "columnN" name ties it to its width; two strings, for example, give heads "column0" and
        /// "column1". Every caller passes as many widths as strings.
        /// </summary>
        private TableEntity GetTableEntity(List<string> lst, List<float> widths, string height,string drawline = "0",string alignment = "0")
        {
            var cells = new List<CellEntity>();
            var head = new List<CellEntity>();
            for (int i = 0; i < lst.Count(); i++)
            {
                var cell = new CellEntity()
                {
                    content = lst[i],
                    drawline = drawline,
                    alignment = alignment,
                    linealignment = "1",
                    fontname = "宋体",
                    fontsize = "10",
                    fontstyle = "0",
                    brushcolor = "#000000",
                    pencolor = "#000000",
                    penwidth = "1",
                    cellnumx = "1",
                    cellnumy = "1",
                    columnname="column" + i.ToString()
                };
                cells.Add(cell);

                // Head cells only hold placeholder names; callers of this method pass
                // isdrawcolumnname "0".
                var h = new CellEntity()
                {
                    content = "column" + i.ToString(),
                    drawline = drawline,
                    alignment = alignment,
                    linealignment = "1",
                    fontname = "宋体",
                    fontsize = "10",
                    fontstyle = "0",
                    brushcolor = "#000000",
                    pencolor = "#000000",
                    penwidth = "1",
                    cellnumx = "1",
                    cellnumy = "1",
                    columnname = "column" + i.ToString()
                };
                head.Add(h);
            }
            float width = 0;
            widths.ForEach(i =>
            { width = width + i; });
            var table = new TableEntity()
            {
                body = new List<List<CellEntity>> { cells },
                head = head,
                tablewidth = width.ToString(),
                tablewidths = widths
            };
            Printers.TableUtils tableUtils = new Printers.TableUtils();
            return tableUtils.GetTable(table, height);
        }
    }
}
