/*
 * Turns order data and a per-member ticket template into drawable print entities for a three-part
 * ticket. ConvertModel loads the template, fills text items from the data by reflection
 * (GetContent, ConvertPaytype), lays them out as table rows (ParagraphToModels, CommodityToTable,
 * ConvertTitle), then groups the resulting models by section and passes them to DrivePosTool.
 * Layout relies on the base class's paperWidth and on _Graphics for measuring text height.
 * GetContent and ConvertPaytype write into the template paragraphs they receive, so text must be
 * filled in before ParagraphToModels reads it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.Printers;
using FendaTec.Utils;

namespace FendaTec.Device.Controller
{
    /// <summary>
    /// 三联单转换
    /// </summary>
    public class TriplicateConvert : DriveModelConverter
    {
        public TriplicateConvert(PrintDocument printDocument) : base(printDocument)
        {
        }

        /// <summary>
        /// The drawtitle flag goes to the base class; ConvertModel reads DrawTitle to place the
        /// title and ticket header in section "0" when it is true, or section "1" when it is false.
        /// </summary>
        public TriplicateConvert(PrintDocument printDocument, bool drawtitle) : base(printDocument, drawtitle)
        {
        }

        /// <summary>
        /// The argument is used through dynamic, so at runtime it must expose a generic ToObject
        /// method, such as a Json.NET token; otherwise the binder throws.
        /// </summary>
        public override List<List<DriveDrawEntity>> ConvertModel(object obj)
        {
            TriplicateDataEntity data = ((dynamic)obj).ToObject<TriplicateDataEntity>();
            // The template is looked up by the ticket's member id, and a missing template aborts
            // the whole conversion with an exception.
            TriplicateModelEntity model = new PrinterModelController().GetTripModel(data.memberid);
            if (model == null)
            {
                throw new Exception("没有三联单模板");
            }
            // Clamps the template width to the paper, so a width of "600" on 576-wide paper
            // becomes "576"; later centering and table widths use this clamped value.
            if (float.Parse(model.width) > paperWidth)
            {
                model.width = paperWidth.ToString();
            }
            List<PrintModelEntity> printModels = new List<PrintModelEntity>();
            // ConvertTitle reads list[0], so a title is only built when the title paragraph has at
            // least one item.
            if (model.title != null && model.title.list != null && model.title.list.Count > 0)
            {
                // The title cell shows the branch name from the data, not any template text; only
                // the styling comes from the template.
                printModels.Add(ConvertTitle(model.title, data.branchname, DrawTitle ? "0" : "1"));
            }
            if (model.ticketheader != null)
            {
                printModels.AddRange(ParagraphToModels(GetContent(model.ticketheader, data), model.width, DrawTitle ? "0" : "1"));
            }
            if (model.orderinfoticket != null)
            {
                printModels.Add(CommodityToTable(model.orderinfoticket, data.commoditys, model.width));
            }

            // Footer, payment and member-account blocks always go to section "1", whatever
            // DrawTitle is.
            if (model.ticketfooter != null)
            {
                printModels.AddRange(ParagraphToModels(GetContent(model.ticketfooter, data), model.width, "1"));
            }
            if (model.paytype != null)
            {
                printModels.AddRange(ParagraphToModels(ConvertPaytype(model.paytype, data.paydetails), model.width, "1"));
            }
            // The member-account block is skipped unless the data carries both a member id and a
            // member account.
            if (model.memberaccount != null && !string.IsNullOrEmpty(data.memberid) && !string.IsNullOrEmpty(data.memberaccount))
            {
                printModels.AddRange(ParagraphToModels(GetContent(model.memberaccount, data), model.width, "1"));
            }
            // Models are split by section: "0" becomes the template header and "1" the body.
            DrivePosTool drivePosTool = new DrivePosTool(_PrintDocument);
            return drivePosTool.ConvertModel(new DriveTicketTemplate()
            {
                header = printModels.FindAll(i => i.section == "0"),
                body = printModels.FindAll(i => i.section == "1"),
                footer = printModels.FindAll(i => i.section == "2")
            });
        }


        /// <summary>
        /// 标题项目转换
        /// </summary>
        /// <param name="paragraphEntity"></param>
        /// <param name="content"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        public PrintModelEntity ConvertTitle(ParagraphEntity paragraphEntity, string content, string section)
        {
            // Only the first item's styling is copied into the single title cell; any further
            // title items are ignored.
            CellEntity cellEntity = new CellEntity()
            {
                content = content,
                drawline = paragraphEntity.list[0].drawline,
                alignment = paragraphEntity.list[0].alignment,
                linealignment = paragraphEntity.list[0].linealignment,
                fontname = paragraphEntity.list[0].fontname,
                fontsize = paragraphEntity.list[0].fontsize,
                fontstyle = paragraphEntity.list[0].fontstyle,
                brushcolor = paragraphEntity.list[0].brushcolor,
                pencolor = paragraphEntity.list[0].pencolor,
                penwidth = paragraphEntity.list[0].penwidth,
                width = paragraphEntity.list[0].width
            };
            List<CellEntity> cells = new List<CellEntity>() { cellEntity };
            return new PrintModelEntity()
            {
                isdrawcolumnname ="0",
                angle = paragraphEntity.angle,
                modeltype = "0",
                section = section,
                topinterval = "0",
                alignment = paragraphEntity.alignment,
                linealignment = paragraphEntity.linealignment,
                content = new List<List<CellEntity>>() { cells }
            };
        }
        /// <summary>
        /// 文本项目转换为打印模型
        /// </summary>
        /// <param name="paragraphEntity"></param>
        /// <param name="width"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        public List<PrintModelEntity> ParagraphToModels(ParagraphEntity paragraphEntity, string width, string section)
        {
            PrintModelEntity printModelEntity;
            // Free horizontal space is the paper width minus the block width, floored at 0.
            // Alignment "1" centers and "2" right-aligns: with paper 576 and width 400, canuse is
            // 176, so centered rows start at 88 and right-aligned rows at 176.
            float canuse = paperWidth - float.Parse(width) >= 0 ? paperWidth - float.Parse(width) : 0;
            float initxpos = 0;
            if ("1".Equals(paragraphEntity.alignment))
            {
                initxpos = canuse / 2;
            }
            if ("2".Equals(paragraphEntity.alignment))
            {
                initxpos = canuse;
            }
            float xpos = initxpos;

            List<PrintModelEntity> lst = new List<PrintModelEntity>();
            List<DriveTextEntity> drivetexts = paragraphEntity.list;
            List<CellEntity> cells = new List<CellEntity>();
            List<CellEntity> columns = new List<CellEntity>();
            List<float> widths = new List<float>();
            float height = 0;
            drivetexts.ForEach(i =>
            {
                float w = float.Parse(i.width);
                // An item starts a new row when it would pass the paper edge and the current row
                // already has an item, so one item wider than the paper still gets a row of its
                // own. For example, from x 0 items of 300, 200 and 150 give a row of 300 and 200
                // (x reaches 500), then 650 > 576 flushes that row and 150 starts the next. The
                // alignment offset counts toward the overflow check.
                if (xpos + w > paperWidth && cells.Count > 0)
                {
                    // Each row's height is the tallest measured cell in it.
                    height = cells.Max(c => float.Parse(c.height));
                    printModelEntity = new PrintModelEntity()
                    {
                        content = GetTableEntity(cells, columns, widths, height.ToString()),
                        section = section,
                        alignment = paragraphEntity.alignment,
                        linealignment = paragraphEntity.linealignment,
                        angle = paragraphEntity.angle,
                        modeltype = "4",
                        topinterval = "0",
                        isdrawcolumnname = "0",
                        tableheight = height.ToString()
                    };
                    lst.Add(printModelEntity);
                    cells = new List<CellEntity>();
                    columns = new List<CellEntity>();
                    widths = new List<float>();
                    xpos = initxpos;
                }
                xpos += w;
                widths.Add(w);
                // A fresh Guid per item ties a body cell to its head cell through columnname (type
                // + guid), so two items with the same type still get separate columns.
                string columnguis = Guid.NewGuid().ToString();
                // Body cells carry the filled text and head cells carry the item's type; these
                // rows are built with isdrawcolumnname "0".
                cells.Add(DriveTextToCell(i, i.text, columnguis));
                columns.Add(DriveTextToCell(i, i.type, columnguis));
            });
            // Flushes the last row; an empty paragraph list yields an empty result.
            if (cells.Count > 0)
            {
                height = cells.Max(c => float.Parse(c.height));
                printModelEntity = new PrintModelEntity()
                {
                    content = GetTableEntity(cells, columns, widths, height.ToString()),
                    section = section,
                    alignment = paragraphEntity.alignment,
                    linealignment = paragraphEntity.linealignment,
                    angle = paragraphEntity.angle,
                    modeltype = "4",
                    topinterval = "0",
                    isdrawcolumnname = "0",
                    tableheight = height.ToString()
                };
                lst.Add(printModelEntity);
            }
            return lst;
        }
        /// <summary>
        /// 订单项目转换为表格
        /// </summary>
        /// <param name="paragraph"></param>
        /// <param name="data"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public PrintModelEntity CommodityToTable(ParagraphEntity paragraph, List<TriplicateCommoditys> data, string width)
        {
            // The table uses one height for every row: the tallest cell among the head cells and
            // all data rows.
            float height = 0;
            List<CellEntity> head = new List<CellEntity>();
            List<float> widths = new List<float>();
            for (int i = 0; i < paragraph.list.Count; i++)
            {
                head.Add(DriveTextToCell(paragraph.list[i], paragraph.list[i].consttext, i.ToString()));
                widths.Add(float.Parse(paragraph.list[i].width));
                height = height > head.Max(ce => float.Parse(ce.height)) ? height : head.Max(ce => float.Parse(ce.height));
            }
            LogHelper.Info($"纸张宽度:{widths.Sum()} new设置的宽度:{(paperWidth)}", "CommodityToTable");
            // The column widths must fit on the paper together; unlike ParagraphToModels, this
            // table does not wrap and throws instead.
            if (widths.Sum() > paperWidth)
            {
                throw new Exception("超出打印机纸张宽度");
            }
          
            if (float.Parse(width) > paperWidth)
            {
                width = paperWidth.ToString();
            }

            List<List<CellEntity>> rows = new List<List<CellEntity>>();
            data.ForEach(i =>
            {
                List<CellEntity> row = new List<CellEntity>();
                // Each column's type is matched against a property name of the commodity. A
                // matching value is cast to string, so a non-string property throws
                // InvalidCastException, and a column with no match shows its constant text on
                // every row.
                var propertyInfos = i.GetType().GetProperties();
                for (int j = 0; j < paragraph.list.Count; j++)
                {
                    var p = propertyInfos.Where(prop => prop.Name == paragraph.list[j].type).FirstOrDefault();
                    string content = string.Empty;
                    if (p == null)
                    {
                        content = paragraph.list[j].consttext;
                    }
                    else
                    {
                        content = (string)p.GetValue(i, null);
                    }
                    // Column names use the column index, matching the head cells built above, so
                    // head and body line up by position.
                    row.Add(DriveTextToCell(paragraph.list[j], content, j.ToString()));
                }
                height = height > row.Max(ce => float.Parse(ce.height)) ? height : row.Max(ce => float.Parse(ce.height));
                rows.Add(row);
            });
            // With an empty commodity list, the table has only its head row.
            TableEntity table = new TableEntity()
            {
                head = head,
                body = rows,
                tablewidth = width,
                tablewidths = widths
            };
            TableUtils tableUtils = new TableUtils();
            // This is the only table built here with isdrawcolumnname "1", and it always goes to
            // the body section.
            return new PrintModelEntity()
            {
                content = tableUtils.GetTable2(table, height.ToString()),
                section = "1",
                alignment = paragraph.alignment,
                linealignment = paragraph.linealignment,
                angle = paragraph.angle,
                modeltype = "4",
                topinterval = "0",
                isdrawcolumnname ="1",
                tableheight = height.ToString()
            };
        }
        /// <summary>
        /// 转换为单元格
        /// </summary>
        /// <param name="t"></param>
        /// <param name="content"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        private CellEntity DriveTextToCell(DriveTextEntity t, string content, string guid)
        {
            StringFormat stringFormat = new StringFormat
            {
                Alignment = (StringAlignment)int.Parse(t.alignment),
                LineAlignment = (StringAlignment)int.Parse(t.linealignment)
            };
            Font font = new Font(t.fontname, float.Parse(t.fontsize), (FontStyle)int.Parse(t.fontstyle));
            // A negative maxline wraps the text at the cell width and uses the full wrapped
            // height. Otherwise the unwrapped one-line height is multiplied by maxline + 0.1: a
            // line height of 20 with maxline 2 gives 42. Non-numeric font or size fields make the
            // parse calls throw.
            string height = "0";
            if (float.Parse(t.maxline) < 0)
            {
                height = _Graphics.MeasureString(content, font, (int)Math.Ceiling(float.Parse(t.width))).Height.ToString();
            }
            else
            {
                float lineheight = _Graphics.MeasureString(content, font).Height;
                height = (lineheight * (float.Parse(t.maxline) + 0.1f)).ToString();//偏移0.1
            }
            // Every cell spans exactly one column and one row.
            return new CellEntity()
            {
                content = content,
                drawline = t.drawline,
                brushcolor = t.brushcolor,
                pencolor = t.pencolor,
                penwidth = t.penwidth,
                cellnumx = "1",
                cellnumy = "1",
                fontname = t.fontname,
                fontsize = t.fontsize,
                fontstyle = t.fontstyle,
                alignment = t.alignment,
                linealignment = t.linealignment,
                columnname = t.type + guid,
                width =t.width,
                height= height
            };
        }
        /// <summary>
        /// 获取table实体
        /// </summary>
        /// <param name="cells"></param>
        /// <param name="columns"></param>
        /// <param name="widths"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private TableEntity GetTableEntity(List<CellEntity> cells, List<CellEntity> columns, List<float> widths, string height)
        {
            // The table width is the sum of the row's column widths, and the single row of cells
            // becomes the only body row under its head.
            float width = 0;
            widths.ForEach(i =>
            {
                width += i;
            });
            TableEntity table = new TableEntity()
            {
                body = new List<List<CellEntity>>() { cells },
                head = columns,
                tablewidth = width.ToString(),
                tablewidths = widths
            };
            TableUtils tableUtils = new TableUtils();
            return tableUtils.GetTable2(table, height);
        }

        /// <summary>
        /// 项标题转换为要打印的模型
        /// </summary>
        /// <param name="alignment"></param>
        /// <param name="entitys"></param>
        /// <param name="width"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public List<DriveDrawEntity> HeadToModel(string alignment, List<DriveDrawEntity> entitys, string width, out float y)
        {
            // Uses the same alignment offset as ParagraphToModels, then packs entities into lines
            // with a queue.
            float canuse = paperWidth - float.Parse(width) >= 0 ? paperWidth - float.Parse(width) : 0;
            float initxpos = 0;

            if ("1".Equals(alignment))
            {
                initxpos = canuse / 2;
            }
            if ("2".Equals(alignment))
            {
                initxpos = canuse;
            }
            float xpos = initxpos;
            float ypos = 0;
            List<DriveDrawEntity> list = new List<DriveDrawEntity>();
            Queue<DriveDrawEntity> queue = new Queue<DriveDrawEntity>();
            float queuedwidth = 0;
            for (int i = 0; i < entitys.Count; i++)
            {
                // An entity joins the current line if the line is empty or it fits strictly inside
                // the paper width. Otherwise the queued line is flushed first. Each flushed entity
                // gets the line's maximum height and consecutive x positions, and y then advances
                // by that height.
                if (queue.Count == 0 || xpos + queuedwidth + entitys[i].width < paperWidth)
                {
                    queue.Enqueue(entitys[i]);
                    queuedwidth += entitys[i].width;
                    continue;
                }
                // For example, on paper 576 with widths 300, 250 and 100 and heights 20, 30 and
                // 25, the first two share a line at y 0 with height 30 (550 < 576). The third
                // would reach 650, so it flushes that line and starts a new one at y 30, and y
                // ends at 55.
                float maxheight = queue.Max(entity => entity.height);
                do
                {
                    // The passed entities are changed in place: height, xpos and ypos are
                    // overwritten.
                    DriveDrawEntity map = queue.Dequeue();
                    map.height = maxheight;
                    map.xpos = xpos;
                    map.ypos = ypos;
                    list.Add(map);
                    xpos += map.width;
                } while (queue.Count > 0);
                ypos += maxheight;
                xpos = initxpos;
                queue.Enqueue(entitys[i]);
                queuedwidth = entitys[i].width;
            }
            if (queue.Count > 0)
            {
                float maxheight = queue.Max(entity => entity.height);
                do
                {
                    DriveDrawEntity map = queue.Dequeue();
                    map.height = maxheight;
                    map.xpos = xpos;
                    map.ypos = ypos;
                    list.Add(map);
                    xpos += map.width;
                } while (queue.Count > 0);
                ypos += maxheight;
            }
            // Reports the total height of all lines through y; an empty input gives an empty list
            // and y of 0.
            y = ypos;
            return list;
        }

        /// <summary>
        /// 解析勾选数据中的内容
        /// </summary>
        /// <param name="paragraph"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public ParagraphEntity GetContent(ParagraphEntity paragraph, TriplicateDataEntity data)
        {
            // Each item whose type names a property of the data gets its constant text followed by
            // that property's string value. A null value leaves just the constant text, and items
            // with no matching property keep the constant text alone.
            var propertyInfos = data.GetType().GetProperties();
            List<DriveTextEntity> drivetexts = new List<DriveTextEntity>();
            paragraph.list.ForEach(t =>
            {
                var p = propertyInfos.Where(prop => prop.Name == t.type).FirstOrDefault();
                string content = string.Empty;
                if (p != null)
                {
                    content = t.consttext + (string)p.GetValue(data, null);
                }
                else
                {
                    content = t.consttext;
                }

                StringFormat stringFormat = new StringFormat
                {
                    Alignment = (StringAlignment)int.Parse(t.alignment),
                    LineAlignment = (StringAlignment)int.Parse(t.linealignment)
                };
                Font font = new Font(t.fontname, float.Parse(t.fontsize), (FontStyle)int.Parse(t.fontstyle));
                // Height is measured the same way as in DriveTextToCell and stored on the template
                // item.
                if (float.Parse(t.maxline) < 0)
                {
                    t.height = _Graphics.MeasureString(content, font, (int)Math.Ceiling(float.Parse(t.width))).Height.ToString();
                }
                else
                {
                    float lineheight = _Graphics.MeasureString(content, font).Height;
                    t.height = (lineheight * (float.Parse(t.maxline) + 0.1f)).ToString();//偏移0.1
                }
                t.text = content;
                drivetexts.Add(t);
            });
            // The paragraph passed in is modified and returned, not copied.
            paragraph.list = drivetexts;
            return paragraph;
        }
        /// <summary>
        /// 解析支付明细
        /// </summary>
        /// <param name="paragraph"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public ParagraphEntity ConvertPaytype(ParagraphEntity paragraph, List<PaydetailsEntity> list)
        {
            List<DriveTextEntity> drivetexts = new List<DriveTextEntity>();

            // Only the first item of each type is used, and every other template item is dropped
            // from the result.
            var paytypedescobj = paragraph.list.Find(i => i.type == "paytypedesc");
            if (paytypedescobj != null)
            {
                paytypedescobj.text = paytypedescobj.consttext;
                drivetexts.Add(paytypedescobj);
            }
            // Without a "paytype" item no payment lines are produced, even when payments exist.
            var paytypeobj = paragraph.list.Find(i => i.type == "paytype");
            if (paytypeobj != null)
            {
                float width = float.Parse(paytypeobj.width);

                //独立支付方式转换为类型
                for (int i = 0; i < list.Count; i++)
                {
                    // Each payment becomes its own item, styled like the paytype item, with text
                    // "payname：payamount" and a type suffixed by the payment index.
                    DriveTextEntity drivetext = new DriveTextEntity()
                    {
                        text = list[i].payname + "：" + list[i].payamount,
                        alignment = paytypeobj.alignment,
                        brushcolor = paytypeobj.brushcolor,
                        consttext = paytypeobj.consttext,
                        drawline = paytypeobj.drawline,
                        fontname = paytypeobj.fontname,
                        fontsize = paytypeobj.fontsize,
                        fontstyle = paytypeobj.fontstyle,
                        linealignment = paytypeobj.linealignment,
                        maxline = paytypeobj.maxline,
                        pencolor = paytypeobj.pencolor,
                        width = paytypeobj.width,
                        penwidth = paytypeobj.penwidth,
                        type = paytypeobj?.ToString() + i.ToString()
                    };
                    drivetexts.Add(drivetext);
                }
            }
            // The result holds the description item, if any, followed by one item per payment in
            // list order.
            paragraph.list = drivetexts;
            return paragraph;
        }
    }
}
