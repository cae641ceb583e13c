/*
 * Static helpers turn queued strings, object lists and commodity records into DataTables or
 * entities, and shorten or wrap text by display width. In that width, characters in U+4E00–U+9FA5
 * count 2 and all others count 1. GetTable and GetTable2 lay out a TableEntity: they store its
 * widths and row height in fields, place the head cells, and build an empty DataTable whose column
 * names key the matching in Create. Create therefore works only after one of them has run on the
 * same instance.
 */
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Text.RegularExpressions;
using FendaTec.Models;

namespace FendaTec.Printers
{
    public class TableUtils
    {
        /// <summary>
        /// These hold the layout of the most recent GetTable or GetTable2 call, which Create reads,
        /// so an instance holds one table at a time.
        /// </summary>
        private float height;
        private List<float> width = new List<float>();

        private DataTable dataTable { get; set; }

        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Columns are unnamed, so DataTable names them Column1, Column2 and so on. Values are
        /// dequeued in order to fill each row, and the queue ends empty. A final short row leaves
        /// its later fields null: 3 columns and 7 values give rows of 3, 3 and 1.
        /// </summary>
        public static DataTable DrawDataTable(int columncount, Queue<string> rowsvalue, string tableName = "")
        {
            DataTable dataTable = new DataTable();
            dataTable.TableName = tableName;

            for (int i = 0; i < columncount; i++)
            {
                dataTable.Columns.Add(new DataColumn());
            }

            while (rowsvalue.Count > 0)
            {
                int max = Math.Min(rowsvalue.Count, dataTable.Columns.Count);
                DataRow dataRow = dataTable.NewRow();
                for (int i = 0; i < max; i++)
                {
                    dataRow.SetField(i, rowsvalue.Dequeue());
                }
                dataTable.Rows.Add(dataRow);
            }

            return dataTable;
        }

        /// <summary>
        /// This fills rows the same way as the count overload, but the columns and their names come
        /// from columnnames, and a repeated name makes Columns.Add throw.
        /// </summary>
        public static DataTable DrawDataTable(string[] columnnames, Queue<string> rowsvalue, string tableName = "")
        {
            DataTable dataTable = new DataTable();
            dataTable.TableName = tableName;

            foreach (string columnname in columnnames)
            {
                dataTable.Columns.Add(new DataColumn(columnname));
            }

            while (rowsvalue.Count > 0)
            {
                int max = Math.Min(rowsvalue.Count, dataTable.Columns.Count);
                DataRow dataRow = dataTable.NewRow();
                for (int i = 0; i < max; i++)
                {
                    dataRow.SetField(i, rowsvalue.Dequeue());
                }
                dataTable.Rows.Add(dataRow);
            }

            return dataTable;
        }

        /// <summary>
        /// 列表转datatable
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <param name="tableName">表名</param>
        /// <param name="columnnames">DataSource重新绑定表格</param>
        /// <returns></returns>
        public static DataTable ListToDt<T>(IEnumerable<T> collection, string tableName = "", string[] columnnames = null)
        {
            PropertyInfo[] properties = typeof(T).GetProperties();
            DataTable result = new DataTable();
            result.TableName = tableName;
            // Columns take the name and declared type of each public property of T, and each row
            // reads the values in that same property order, so they line up.
            result.Columns.AddRange(properties.Select(p => new DataColumn(p.Name, p.PropertyType)).ToArray());
            if (collection.Count() > 0)
            {
                for (int i = 0; i < collection.Count(); i++)
                {
                    ArrayList tempList = new ArrayList();
                    foreach (PropertyInfo pi in properties)
                    {
                        object obj = pi.GetValue(collection.ElementAt(i), null);
                        tempList.Add(obj);
                    }
                    object[] array = tempList.ToArray();
                    result.Rows.Add(array);
                }
            }

            // Renaming is by position and stops at the shorter list: two names against three
            // properties rename the first two columns, and the third keeps its property name.
            if (columnnames != null)
            {
                for (int i = Math.Min(columnnames.Length, result.Columns.Count), index = 0; 
                    index < i; index++)
                {
                    result.Columns[index].ColumnName = columnnames[index];
                }
            }
            return result;
        }

        /// <summary>
        /// This only copies its arguments into a new entity and checks nothing.
        /// </summary>
        public static ImpactPrintEntity GetImpactPrintEntity(DataTable dataTable, int[] width, bool isDrawColumnName, bool isDrawLine,
            bool isDrawHeadName, StringFormat stringFormat, double tableUnit, double HeadUnit,int topHeight)
        {
            return new ImpactPrintEntity()
            {
                dataTable=dataTable,
                Width=width,
                isDrawColumnName=isDrawColumnName,
                isDrawLine=isDrawLine,
                isDrawHeadName=isDrawHeadName,
                stringFormat=stringFormat,
                tableUnit=tableUnit,
                HeadUnit=HeadUnit,
                topHeight=topHeight
            };
        }
        
        /// <summary>
        /// The caller's objects are changed in place. Non-empty specvalue02 and specvalue03 are
        /// appended to specvalue01 with commas, and a unitname of "未指定" becomes empty. So "Red",
        /// "L", "" gives "Red,L", an empty specvalue01 with "L" gives ",L", and a second run on the
        /// same list appends again.
        /// </summary>
        public static List<CommodityTableEntity> ResolverCommodity(List<Commoditys> list)
        {
            List<CommodityTableEntity> lst = new List<CommodityTableEntity>();
            list.ForEach(i =>
            {
                if (!string.IsNullOrEmpty(i.specvalue02))
                {
                    i.specvalue01 = i.specvalue01 + "," + i.specvalue02;
                }
                if (!string.IsNullOrEmpty(i.specvalue03))
                {
                    i.specvalue01 = i.specvalue01 + "," + i.specvalue03;
                }
                if ("未指定".Equals(i.unitname))
                {
                    i.unitname = "";
                }
                logger.Info("测试条形码" + i.spucode + "      " + i.barcode);
                lst.Add(new CommodityTableEntity()
                {
                    spucode = i.spucode,
                    barcode = i.barcode,
                    commodityname = i.commodityname,
                    specvalue = i.specvalue01,
                    unitname = i.unitname,
                    saleprice = i.saleprice,
                    discountSalePrice = i.discountSalePrice,
                    salenums = i.salenums,
                    paysaleprice = i.paysaleprice
                });
            });
            return lst;
        }

        /// <summary>
        /// This cuts s to about count units. Truncation is decided only when the running width b
        /// equals count-2 or count-1. A string that reaches neither is returned whole, including an
        /// empty one, and so is any string when count is 1.
        /// </summary>
        public static string GetNewString(string s, int count)
        {
            StringBuilder sb = new StringBuilder();
            Regex rx = new Regex("^[\u4E00-\u9FA5]{0,}$");
            int b = 0;
            for (int i = 0; i < s.Length; i++)
            {
                // The wide character is added before the checks. With count 6, "中文测试" reaches b=4
                // on its second character and returns "中文..".
                if (rx.IsMatch(s[i].ToString()))
                {
                    b = b + 2;//匹配到中文+2
                    sb.Append(s[i].ToString());
                    if (b == count - 2 && i + 1 < s.Length)//当长度等于厚度-2时，并且不是最后一位时，截取以..结尾
                    {
                        sb.Append("..");
                        return sb.ToString();
                    }
                    else if (b == count - 1)//当长度等于厚度-1时以下情况
                    {
                        if (i + 1 == s.Length)//已经是最后一位了,整串放得下
                        {
                            return sb.ToString();
                        }
                        // At count-1 one unit is left. A narrow next character fits and is added;
                        // a wide one does not, so ".." goes in instead. With count 5, "中文ab"
                        // returns "中文a".
                        if (!rx.IsMatch(s[i + 1].ToString()))
                        {
                            sb.Append(s[i + 1].ToString());//截取最后一位(s[i]已加入)
                            return sb.ToString();
                        }
                        sb.Append("..");
                        return sb.ToString();
                    }
                }
                else
                {
                    // The narrow character is checked before it is added, so the character that
                    // reaches count-2 gives way to "..". With count 6, "abcdefgh" returns "abc..".
                    b = b + 1;//是字母+1
                    if (b == count - 2 && i + 1 < s.Length)//当长度等于厚度-2时，并且不是最后一位时，截取以..结尾
                    {
                        sb.Append("..");
                        return sb.ToString();
                    }
                    else if (b == count - 1)
                    {
                        if (i + 1 == s.Length)//已经是最后一位了,整串放得下
                        {
                            sb.Append(s[i].ToString());
                            return sb.ToString();
                        }
                        // This branch is reached only when count is 2, because any earlier b of
                        // count-2 has already returned. A narrow follower keeps both characters,
                        // while a wide one replaces them with "..".
                        if (!rx.IsMatch(s[i + 1].ToString()))
                        {
                            sb.Append(s[i].ToString());
                            sb.Append(s[i + 1].ToString());//截取最后一位
                            return sb.ToString();
                        }
                        sb.Append("..");
                        return sb.ToString();
                    }
                    sb.Append(s[i].ToString());
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Lines are split only on the exact Environment.NewLine sequence, and each line is wrapped
        /// into segments of about 112 units. Segments from all lines go into one flat list. An
        /// empty line has no characters, so it adds nothing.
        /// </summary>
        public static List<string> GetRemark(string content)
        {
            List<string> stringlist = new List<string>();
            List<string> lsts = content.Split(new string[] { Environment.NewLine }, StringSplitOptions.None).ToList();
            Regex rx = new Regex("^[\u4E00-\u9FA5]{0,}$");
            lsts.ForEach(s =>
            {
                int b = 0;//初始厚度
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < s.Length; i++)
                {
                    // A break happens at 112 only when a wide character follows, and otherwise at
                    // 113. The character that triggers it is added after the flush, opening the
                    // new segment while b restarts at 0 without counting it.
                    if (rx.IsMatch(s[i].ToString()))
                    {
                        b = b + 2;//匹配到中文+2
                        if (b == 112 && i + 1 < s.Length)//当长度等于112，并且不是最后一位时
                        {
                            if (rx.IsMatch(s[i + 1].ToString()))
                            {
                                stringlist.Add(sb.ToString());//这时候先不加最后一位
                                sb = new StringBuilder();
                                b = 0;
                            }
                        }
                        else if (b == 113)//当长度等于113时换行
                        {
                            stringlist.Add(sb.ToString());//这时候先不加最后一位
                            sb = new StringBuilder();
                            b = 0;
                        }
                        sb.Append(s[i]);
                    }
                    else
                    {
                        b = b + 1;//是字母+1
                        // With 120 narrow characters, the 112th has a narrow follower, so there is
                        // no break. The 113th flushes the first 112, giving segments of 112 and 8.
                        if (b == 112 && i + 1 < s.Length)//当长度等于112，并且不是最后一位时
                        {
                            if (rx.IsMatch(s[i + 1].ToString()))
                            {
                                stringlist.Add(sb.ToString());//这时候先不加最后一位
                                sb = new StringBuilder();
                                b = 0;
                            }
                        }
                        else if (b == 113 && i + 1 < s.Length)//当长度等于113，并且不是最后一位时换行
                        {
                            stringlist.Add(sb.ToString());//这时候先不加最后一位
                            sb = new StringBuilder();
                            b = 0;
                        }
                        sb.Append(s[i]);
                    }
                    // The last character of a line always flushes, so every non-empty line ends
                    // with its own segment.
                    if (i == s.Length - 1)
                    {
                        stringlist.Add(sb.ToString());
                    }
                }
            });
            return stringlist;
        }
        /// <summary>
        /// The table is laid out in place and the same object is returned. The width list is shared
        /// by reference, not copied. Widths [50,30,20] give tablewidth "100" and head xpos 0, 50
        /// and 80. Columns are named from each head cell's content, so Create keeps only body cells
        /// whose columnname equals some head content.
        /// </summary>
        public TableEntity GetTable(TableEntity table, string height)
        {
            if (table.head.Count != table.tablewidths.Count)
            {
                throw new Exception("列名数量与表格宽度数量不一致");
            }
            this.width = table.tablewidths;
            this.height = float.Parse(height);
            List<CellEntity> head = table.head;
            this.dataTable = new DataTable();
            //表格宽度，为列宽总和
            float tablewidth = 0;
            table.tablewidths.ForEach(i => {
                tablewidth += i;
            });
            table.tablewidth = tablewidth.ToString();

            float x = 0;
            //循环创建首行
            for (int i = 0; i < this.width.Count; i++)
            {
                CellEntity cell = head[i];
                cell.width = this.width[i].ToString();
                cell.height = height.ToString();
                cell.xpos = x;
                x += this.width[i];
                this.dataTable.Columns.Add(new DataColumn(cell.content, cell.content.GetType()));
            }
            //循环创建行
            List<List<CellEntity>> body = table.body;
            List<List<CellEntity>> cells = new List<List<CellEntity>>();
            body.ForEach(i =>
            {
                //创建并添加行
                cells.Add(Create(i));
            });
            table.body = cells;
            return table;
        }

        /// <summary>
        /// 表格实体创建2
        /// </summary>
        /// <param name="table"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public TableEntity GetTable2(TableEntity table, string height)
        {
            if (table.head.Count != table.tablewidths.Count)
            {
                throw new Exception("列名数量与表格宽度数量不一致");
            }
            this.width = table.tablewidths;
            this.height = float.Parse(height);
            List<CellEntity> head = table.head;
            this.dataTable = new DataTable();
            //表格宽度，为列宽总和
            float tablewidth = 0;
            table.tablewidths.ForEach(i => {
                tablewidth += i;
            });
            table.tablewidth = tablewidth.ToString();

            float x = 0;
            //循环创建首行
            for (int i = 0; i < this.width.Count; i++)
            {
                CellEntity cell = head[i];
                cell.width = this.width[i].ToString();
                cell.height = height.ToString();
                cell.xpos = x;
                x += this.width[i];
                // Unlike GetTable, columns are named by the head cell's columnname, so body cells
                // match head cells on the same field.
                this.dataTable.Columns.Add(new DataColumn(cell.columnname, cell.columnname.GetType()));
            }
            //循环创建行
            List<List<CellEntity>> body = table.body;
            List<List<CellEntity>> cells = new List<List<CellEntity>>();
            body.ForEach(i =>
            {
                //创建并添加行
                cells.Add(Create(i));
            });
            table.body = cells;
            return table;
        }
        
        /// <summary>
        /// Each column keeps the first cell whose columnname matches it, in column order. Cells
        /// that match no column are dropped. The row created here is never added to the table.
        /// </summary>
        private List<CellEntity> Create(List<CellEntity> cells)
        {
            List<CellEntity> newcells = new List<CellEntity>();
            DataRow dataRow = dataTable.NewRow();

            float x = 0;
            for (int i = 0; i < this.dataTable.Columns.Count; i++)
            {
                CellEntity c = cells.Find(t => t.columnname == dataTable.Columns[i].ColumnName);
                if (c != null)
                {
                    //根据设置的行数重新设置行高度
                    c.height = (Int32.Parse(c.cellnumy) * this.height).ToString();
                    //跨列宽度
                    float width = 0;
                    // Height is cellnumy times the stored height, and width sums cellnumx columns
                    // from this one, stopping at the last column. With widths [50,30,20] and
                    // height 10, a column-0 cell spanning 2 with cellnumy 3 gets width 80 and
                    // height 30, and a column-1 cell spanning 5 gets 50. Non-integer counts make
                    // Int32.Parse throw.
                    int columnsToSpan = Int32.Parse(c.cellnumx);
                    for (int temp = i; columnsToSpan > 0; columnsToSpan--)
                    {
                        if (temp >= this.dataTable.Columns.Count)
                            break;
                        width += this.width[temp];
                        temp++;
                    }
                    //设置X轴位置
                    c.xpos = x;
                    // x moves on by this column's width only, so a column covered by a span still
                    // gets its own position for any cell it holds.
                    x = x + this.width[i];
                    //设置设置宽度
                    c.width = width.ToString();
                    newcells.Add(c);
                }
                else
                {
                    x = x + this.width[i];
                }
            }
            return newcells;
        }

    }
}
