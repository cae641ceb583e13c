/*
 * Turns a LabelTemplate into printer command bytes. Each resolver parses the template's content
 * JSON into items, reads each item's labelTemplate as a list of fields, and builds a list of
 * command lines for it: page setup, one barcode or text command per field, then print commands.
 * Every non-empty line is encoded with the platform default encoding plus a line terminator and
 * added to a single List<byte>, the form the Bluetooth and USB printers accept. Three variants
 * repeat each field across labelrow labels side by side, while the price variant lays out a single
 * label.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FendaTec.Models;
using Newtonsoft.Json;

namespace FendaTec.Device
{
    /// <summary>
    /// Reslover returns object, so callers must cast. Every subclass here returns a
    /// List&lt;byte&gt;.
    /// </summary>
    abstract class LabelReslover : ILabelModelReslover
    {
        public abstract object Reslover(LabelTemplate temp);
    }

    class LabelPrinterResloverBar : LabelReslover
    {
        public override object Reslover(LabelTemplate temp)
        {
            List<byte> datas = new List<byte>();
            // This variant ends lines with LF only. The HANYIN and LEDEN variants use CR LF.
            byte[] br = new byte[]
                    {
                      10
                    };

            //总的标签的宽度
            int width = int.Parse(temp.width);
            // An empty labelinterval means no gap, and an empty labelrow means a single label per
            // row.
            int interval = int.Parse(string.IsNullOrEmpty(temp.labelinterval)?"0":temp.labelinterval);
            int rowCount = int.Parse(string.IsNullOrEmpty(temp.labelrow) ? "1" : temp.labelrow);
            // The page spans every label in the row. For example, width 40, interval 2 and 3
            // labels give 40 + 2 × 42 = 124.
            string totalWidth = (width + (rowCount - 1) * (interval + width)).ToString() ?? "";

            //打印内容
            List<TemplateEntity> templates = JsonConvert.DeserializeObject<List<TemplateEntity>>(temp.content);

            foreach (var modelTemplate in templates)
            {
                // Serializing and re-reading turns the loosely typed labelTemplate into typed
                // field entities.
                var tem = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(modelTemplate.labelTemplate));
                List<string> content = new List<string>();
                // The page-setup lines come first in each item's command list, ahead of any field
                // command.
                content.Add("SIZE " + totalWidth + " mm," + temp.height + " mm");
                content.Add("DIRECTION 0");
                content.Add("REFERENCE 0,0");
                content.Add("SET TEAR ON");
                content.Add("CLS");

                foreach (var model in tem)
                {
                    if (model.isBarCode == 1 && !string.IsNullOrEmpty(model.text))
                    {
                        // Only the text before the first comma is used as barcode data.
                        string[] strs = model.text.Split(',');
                        if (string.IsNullOrEmpty(model.barcodesize))
                        {
                            // An empty size defaults to "2,2" on this parsed copy only.
                            model.barcodesize = "2,2";
                        }

                        for (int i = 0; i < rowCount; i++)
                        {
                            // Each copy shifts right by interval+width before scaling by 8. For
                            // example, directionX 5 on the second copy with width 40 and interval
                            // 2 gives (5 + 42) × 8 = 376.
                            content.Add("BARCODE " + ((int.Parse(model.directionX) +i*(interval+width)) * 8).ToString() + "," + (int.Parse(model.directionY) * 8).ToString() + ",\"128\"," + int.Parse(model.height).ToString() + ",1," + model.angle + "," + model.barcodesize + ",\"" + strs[0] + "\"");
                        }
                    }
                    else
                    {
                        //行
                        for(int j=0;j<rowCount;j++)
                        {
                            // The font code is passed through unchanged as the text's scale pair.
                            // Fields with empty text still emit a TEXT line.
                            content.Add("TEXT " + ((int.Parse(model.directionX) + j * (interval + width)) * 8).ToString() + "," + (int.Parse(model.directionY) * 8).ToString() + "," + "\"TSS24.BF2\"," + model.angle + "," + model.font + ",\"" + model.text + "\"");
                        }
                    }
                }

                // printTicketNums sets the copy count for this item, and a SOUND command follows
                // it.
                content.Add("PRINT " + modelTemplate.printTicketNums.ToString());
                content.Add("SOUND 2,100");

                // Empty lines are skipped. Each remaining line is encoded with the platform's
                // default encoding and followed by the terminator.
                foreach (string str in content)
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        byte[] b = Encoding.Default.GetBytes(str);
                        datas.AddRange(b);
                        datas.AddRange(br);
                    }
                }
            }

            // All items are joined into one stream, so a single send prints them all.
            return datas;
        }
    }

    /// <summary>
    /// Differs from the first variant in three ways: CR LF line endings, the text font "9", and
    /// text scale taken from the font code times 25.
    /// </summary>
    class HANYINLabelPrinterResloverBar : LabelReslover
    {
        public override object Reslover(LabelTemplate temp)
        {
            List<byte> datas = new List<byte>();
            byte[] br = new byte[]
                    {
                      13,10
                    };

            //总的标签的宽度
            int width = int.Parse(temp.width);
            int interval = int.Parse(string.IsNullOrEmpty(temp.labelinterval) ? "0" : temp.labelinterval);
            int rowCount = int.Parse(string.IsNullOrEmpty(temp.labelrow) ? "1" : temp.labelrow);
            string totalWidth = (width + (rowCount - 1) * (interval + width)).ToString() ?? "";

            //打印内容
            List<TemplateEntity> templates = JsonConvert.DeserializeObject<List<TemplateEntity>>(temp.content);

            foreach (var modelTemplate in templates)
            {
                var tem = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(modelTemplate.labelTemplate));
                List<string> content = new List<string>();
                content.Add("SIZE " + totalWidth + " mm," + temp.height + " mm");
                content.Add("DIRECTION 0");
                content.Add("REFERENCE 0,0");
                content.Add("SET TEAR ON");
                content.Add("CLS");

                foreach (var model in tem)
                {
                    if (model.isBarCode == 1 && !string.IsNullOrEmpty(model.text))
                    {
                        string[] strs = model.text.Split(',');
                        if (string.IsNullOrEmpty(model.barcodesize))
                        {
                            model.barcodesize = "2,2";
                        }

                        for (int i = 0; i < rowCount; i++)
                        {
                            content.Add("BARCODE " + ((int.Parse(model.directionX) + i * (interval + width)) * 8).ToString() + "," + (int.Parse(model.directionY) * 8).ToString() + ",\"128\"," + int.Parse(model.height).ToString() + ",1," + model.angle + "," + model.barcodesize + ",\"" + strs[0] + "\"");
                        }
                    }
                    else
                    {

                        //行
                        for (int j = 0; j < rowCount; j++)
                        {
                            //TEXT X坐标 73.5*8,Y坐标 6*8,"FONT字体","FONT旋转方向",X方向字符倍数*25,Y方向字符倍数*25,"打印文本"

                            string[] ems = model.font.Split(',');
                            string str = "2,2";
                            try
                            {
                                // Font "2,3" becomes "50,75". A code that is non-numeric or
                                // missing its second part falls back to "2,2".
                                str = (int.Parse(ems[0]) * 25).ToString() + "," + (int.Parse(ems[1]) * 25).ToString();
                            }
                            catch
                            {
                                str = "2,2";
                            }

                            content.Add("TEXT " + ((int.Parse(model.directionX) + j * (interval + width)) * 8).ToString() + "," + (int.Parse(model.directionY) * 8).ToString() + "," + "\"9\"," + model.angle + "," + str + ",\"" + model.text + "\"");
                        }
                    }
                }
                content.Add("PRINT " + modelTemplate.printTicketNums.ToString());
                content.Add("SOUND 2,100");

                foreach (string str in content)
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        byte[] b = Encoding.Default.GetBytes(str);
                        datas.AddRange(b);
                        datas.AddRange(br);
                    }
                }
            }

            return datas;
        }
    }

    /// <summary>
    /// Uses a different command set, wrapping each item in JOB … JOBE. Sizes and Y positions are
    /// converted to dots through GetDot.
    /// </summary>
    class LEDENLabelPrinterResloverBar : LabelReslover
    {
        public override object Reslover(LabelTemplate temp)
        {
            List<byte> datas = new List<byte>();
            byte[] br = new byte[]
            {
                13,10
            };

            #region 横向间距
            //总的标签的宽度
            int width = int.Parse(temp.width);
            int interval = int.Parse(string.IsNullOrEmpty(temp.labelinterval) ? "0" : temp.labelinterval);
            int rowCount = int.Parse(string.IsNullOrEmpty(temp.labelrow) ? "1" : temp.labelrow);
            // Width in dots: a total width of 124 becomes 992.
            string pw = this.GetDot((width + (rowCount - 1) * (interval + width)).ToString() ?? "");
            #endregion

            List<TemplateEntity> templates = JsonConvert.DeserializeObject<List<TemplateEntity>>(temp.content);
            string ph = GetDot(temp.height); //纵向间距
            foreach (var modelTemplate in templates)
            {
                var tem = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(modelTemplate.labelTemplate));
                List<string> content = new List<string>();
                content.Add("JOB");
                content.Add("DEF DK=8,PW="+pw+",PH="+ph+",DR=1");
                content.Add("START");

                foreach (var model in tem)
                {
                    if (model.isBarCode == 1 && !string.IsNullOrEmpty(model.text))
                    {
                        string[] strs = model.text.Split(',');
                        // No default size is applied here. The two parts feed NW and RA directly.
                        string[] sizes = model.barcodesize.Split(',');

                        for (int i = 0; i < rowCount; i++)
                        {
                            // X is scaled as in the other variants, but Y goes through GetDot, so
                            // a fractional directionY is rounded. The barcode data follows on its
                            // own line.
                            content.Add("BCD TP=8,X=" + ((int.Parse(model.directionX) + i * (interval + width)) * 8).ToString() + ",Y=" + GetDot(model.directionY) + ",DR=" + GetAngle(model.angle) + ",NW=" + sizes[0] + ",RA=" + sizes[1] + ",HT=" + model.height + ",CD=1,HR=1");
                            content.Add(strs[0]);
                        }
                    }
                    else if(!string.IsNullOrEmpty(model.text))
                    {
                        for (int i = 0; i < rowCount; i++)
                        {
                            string[] sizes = model.font.Split(',');
                            // Both font parts are scaled by 22. For example, "2,2" gives WD=44 and
                            // LG=44.
                            content.Add("FONT TP=103,DR=" + GetAngle(model.angle) + ",WD="+GetWordSize(sizes[0])+",LG="+GetWordSize(sizes[1]));
                            content.Add("TEXT X=" + ((int.Parse(model.directionX) + i * (interval + width)) * 8).ToString() + ",Y=" + GetDot(model.directionY) + ",L=1");
                            content.Add(model.text);
                        }
                    }
                }

                // printTicketNums becomes the quantity for this job.
                content.Add("QTY P=" + modelTemplate.printTicketNums.ToString());
                content.Add("END");
                content.Add("JOBE");

                foreach (string str in content)
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        byte[] b = Encoding.Default.GetBytes(str);
                        datas.AddRange(b);
                        datas.AddRange(br);
                    }
                }
            }
            return datas;
        }

        private string GetWordSize(string size)
        {
            // For example, "3" becomes 66.
            return (int.Parse(size) * 22).ToString() ?? "";
        }

        private string GetAngle(string angle)
        {
            // Maps degrees to the direction codes 1 to 4. 0 gives 1, 270 gives 2, 180 gives 3, and
            // 90 gives 0, which becomes "4". A non-multiple such as 45 truncates to the same
            // result as 90.
            int an = (360 - int.Parse(angle) + 90) / 90 % 4;

            return an == 0 ? "4" : an.ToString() ?? "";
        }

        private string GetDot(string size)
        {
            // Multiplies by 8 and rounds. For example, "2.5" gives 20 and "30" gives 240.
            return Math.Round(float.Parse(size) * 8).ToString() ?? "";
        }
    }

    /// <summary>
    /// Lays out one label per item, with no row repetition. It uses fixed BLINE and DIRECTION 1
    /// lines.
    /// </summary>
    class PricePrinterResloverBar : LabelReslover
    {
        public override object Reslover(LabelTemplate temp)
        {
            List<byte> datas = new List<byte>();
            //打印内容
            List<TemplateEntity> templates = JsonConvert.DeserializeObject<List<TemplateEntity>>(temp.content);
            // Both coordinates are scaled by 8. For example, directionX 10 becomes 80.
            int x = 8;
            int y = 8;

            foreach (var modelTemplate in templates)
            {
                var tem = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(modelTemplate.labelTemplate));

                byte[] br = new byte[]
                {
                 10
                };
                List<string> content = new List<string>();

                // Uses the template width directly, because there is no row of labels to span.
                content.Add("SIZE " + temp.width + " mm," + temp.height + " mm");
                content.Add("BLINE 32 mm,0 mm");
                content.Add("DIRECTION 1");
                content.Add("REFERENCE 0,0");
                content.Add("SET TEAR ON");
                content.Add("CLS");

                foreach (var model in tem)
                {
                    if (model.isBarCode == 1 && !string.IsNullOrEmpty(model.text))
                    {
                        string[] strs = model.text.Split(',');

                        if(string.IsNullOrEmpty(model.barcodesize))
                        {
                            model.barcodesize = "2,2";
                        }

                        content.Add("BARCODE " + (int.Parse(model.directionX) * x).ToString() + "," + (int.Parse(model.directionY) * y).ToString() + ",\"128\"," + int.Parse(model.height).ToString() + ",1," + model.angle + "," + model.barcodesize + ",\"" + strs[0] + "\"");
                    }
                    else
                    {
                        content.Add("TEXT " + (int.Parse(model.directionX) * x).ToString() + "," + (int.Parse(model.directionY) * y).ToString() + ","+"\"TSS24.BF2\"," + model.angle + "," + model.font + ",\"" + model.text + "\"");
                    }
                }
                // The copy count is appended as it is, followed by SOUND.
                content.Add("PRINT " + modelTemplate.printTicketNums);
                content.Add("SOUND 2,100");

                foreach (string str in content)
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        byte[] b = Encoding.Default.GetBytes(str);
                        datas.AddRange(b);
                        datas.AddRange(br);
                    }
                }
            }

            return datas;
        }
    }
}
