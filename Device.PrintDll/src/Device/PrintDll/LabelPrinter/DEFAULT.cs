/*
 * Turns a label model into a byte stream of text command lines for the printer. Each content group
 * becomes a block of SIZE, DIRECTION, REFERENCE, SET TEAR and CLS, then its elements, then PRINT.
 * Elements are formatted by the virtual GetBarcode and GetText, which subclasses override.
 * Subclasses can also replace CharacterName, BarcodeStyle, Direction and EndData. Every command
 * line is encoded with Encoding.Default and followed by EndData.
 */
using Device.PrintDll.Models;
using System.Collections.Generic;
using System.Text;

namespace Device.PrintDll.LabelPrinter
{
    /// <summary>
    /// 得实型号的打印机打印格式
    /// 注意：如果修改任何属性，请创建新类并继承此类
    /// </summary>
    public class DEFAULT
    {
        /// <summary>
        /// 字符样式
        /// </summary>
        public string CharacterName { get; set; } = "TSS24.BF2";

        /// <summary>
        /// 条码样式
        /// </summary>
        public string BarcodeStyle { get; set; } = "128";

        /// <summary>
        /// 横竖打印标识
        /// </summary>
        public int Direction { get; set; }

        /// <summary>
        /// 结束符
        /// </summary>
        public byte[] EndData { get; set; } = new byte[] { 0x0A };

        /// <summary>
        /// 转换为打印数据
        /// </summary>
        /// <param name="obj">标签参数</param>
        /// <returns></returns>
        public virtual byte[] ConvertModel(dynamic obj)
        {
            List<byte> result = new List<byte>();
            var dynamicObj = obj;
            // obj is bound at run time and must expose ToObject<T>; width and height are copied as
            // strings and used unchanged in every block.
            LabelModel labelModel = dynamicObj.ToObject<LabelModel>();
            List<LabelTemplate> listContent = labelModel.content;
            string width = labelModel.width;
            string height = labelModel.height;

            //-----------传输参数创建label,坐标为点

            int i = 0;

            foreach (var content in listContent)
            {
                List<string> printCode = new List<string>();
                // Width and height are inserted verbatim: "40" and "30" give "SIZE 40 mm,30 mm".
                printCode.Add("SIZE " + width + " mm," + height + " mm");
                printCode.Add("DIRECTION " + this.Direction);
                printCode.Add("REFERENCE 0,0");
                printCode.Add("SET TEAR ON");
                printCode.Add("CLS");

                foreach (var lx in content.labelTemplate)
                {
                    if (lx.isBarCode == 1 && !string.IsNullOrEmpty(lx.text))
                    {
                        // Only the part before the first comma is printed: "123,abc" gives "123".
                        string[] textList = lx.text.Split(',');
                        printCode.AddRange(this.GetBarcode(textList[0], lx.directionX, lx.directionY, lx.height, lx.angle, lx.barcodesize));
                    }
                    else
                    {
                        // Any non-barcode element, and a barcode element with empty text, goes to
                        // GetText, so a TEXT line is emitted even for empty text.
                        printCode.AddRange(this.GetText(lx.text, lx.directionX, lx.directionY, lx.angle, lx.font));
                    }
                }

                printCode.Add("PRINT " + content.printTicketNums);
                
                // i counts groups; SOUND is added after the first and last group. With 3 groups it
                // follows groups 1 and 3, and with a single group it is added once.
                i++;
                if (i == 1 || i == listContent.Count)
                {
                    printCode.Add("SOUND 1,100");
                }
                foreach (var code in printCode)
                {
                    // Only null or empty strings are dropped; every other line gets the
                    // terminator.
                    if (!string.IsNullOrEmpty(code))
                    {
                        // Bytes for non-ASCII text depend on the platform's default encoding.
                        byte[] codeArray = Encoding.Default.GetBytes(code);
                        result.AddRange(codeArray);
                        result.AddRange(this.EndData);
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// 生成条码打印指令
        /// </summary>
        /// <param name="barcode">条码值</param>
        /// <param name="directionX">X坐标</param>
        /// <param name="directionY">Y坐标</param>
        /// <param name="height">条码高度</param>
        /// <param name="angle">文字倾斜角度</param>
        /// <param name="barcodesize">条码粗细</param>
        /// <returns></returns>
        public virtual List<string> GetBarcode(string barcode, string directionX, string directionY, string height, string angle, string barcodesize)
        {
            List<string> result = new List<string>();
            // A barcode with no size falls back to "2,2".
            if (string.IsNullOrEmpty(barcodesize))
            {
                barcodesize = "2,2";
            }
            // Coordinates are parsed as integers and multiplied by 8 (X "5" gives 40), and
            // non-integer text throws. Height, angle and size are inserted verbatim, with 1 fixed
            // between height and angle.
            result.Add($"BARCODE {int.Parse(directionX) * 8},{int.Parse(directionY) * 8},\"{this.BarcodeStyle}\",{height},1,{angle},{barcodesize},\"{barcode}\"");
            return result;
        }

        /// <summary>
        /// 生成文字打印指令
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="directionX">X坐标</param>
        /// <param name="directionY">Y坐标</param>
        /// <param name="font">宽高,最好为固定值不可修改</param>
        /// <param name="angle">旋转角度</param>
        /// <returns></returns>
        public virtual List<string> GetText(string text, string directionX, string directionY, string angle, string font)
        {
            List<string> result = new List<string>();
            // Same ×8 coordinate scaling as barcodes; font is inserted as given, so it should
            // already be a "width,height" pair.
            result.Add($"TEXT {int.Parse(directionX) * 8},{int.Parse(directionY) * 8},\"{this.CharacterName}\",{angle},{font},\"{text}\"");
            return result;
        }
    }
}
