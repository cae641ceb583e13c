/*
 * Builds a different command language on top of DEFAULT's structure. Each content group becomes a
 * JOB…JOBE block: a DEF header with tear, width and height in dots, the elements, then a QTY
 * count. Millimetre values go through GetDot (×8, rounded), and angles are mapped to codes 1–4 by
 * GetAngle. GetDot is virtual and blind is protected, so subclasses can change both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Device.PrintDll.Models;

namespace Device.PrintDll.LabelPrinter
{
    /// <summary>
    /// LEDEN型号打印机
    /// 维宏3005
    /// </summary>
    public class LEDEN : DEFAULT
    {
        /// <summary>
        /// 撕纸高度，不可为0
        /// </summary>
        protected string blind = "3";
        public LEDEN()
        {
            this.EndData = new byte[] { 0x0D, 0x0A };
        }

        /// <summary>
        /// 转换为打印数据
        /// </summary>
        /// <param name="obj">标签参数</param>
        /// <returns></returns>
        public override byte[] ConvertModel(dynamic obj)
        {
            List<byte> result = new List<byte>();
            var dynamicObj = obj;
            LabelModel labelModel = dynamicObj.ToObject<LabelModel>();
            List<LabelTemplate> listContent = labelModel.content;
            string width = labelModel.width;
            string height = labelModel.height;

            //-----------传输参数创建label,坐标为点
            foreach (var content in listContent)
            {
                List<string> printCode = new List<string>();
                printCode.Add("JOB");
                // Width "40", height "30" and Direction 0 give "DEF
                // DK=8,MK=1,TO=24,PW=320,PH=240,DR=2"; any non-zero Direction gives DR=1.
                printCode.Add("DEF DK=8,MK=1,TO=" + GetDot(this.blind) + ",PW=" + GetDot(width) + ",PH=" + GetDot(height) + ",DR=" + (this.Direction == 0 ? "2" : "1"));
                printCode.Add("START");
                foreach (var lx in content.labelTemplate)
                {
                    if (lx.isBarCode == 1 && !string.IsNullOrEmpty(lx.text))
                    {
                        string[] textList = lx.text.Split(',');
                        printCode.AddRange(this.GetBarcode(textList[0], lx.directionX, lx.directionY, lx.height, lx.angle, lx.barcodesize));
                    }
                    else if (!string.IsNullOrEmpty(lx.text))
                    {
                        printCode.AddRange(this.GetText(lx.text, lx.directionX, lx.directionY, lx.angle, lx.font));
                    }
                }
                // QTY, END and JOBE close the block; every group repeats the full JOB header.
                printCode.Add("QTY P=" + content.printTicketNums);
                printCode.Add("END");
                printCode.Add("JOBE");
                foreach (var code in printCode)
                {
                    if (!string.IsNullOrEmpty(code))
                    {
                        byte[] codeArray = Encoding.Default.GetBytes(code);
                        result.AddRange(codeArray);
                        result.AddRange(this.EndData);
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// 生成文字打印指令
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="directionX">X坐标</param>
        /// <param name="directionY">Y坐标</param>
        /// <param name="font">宽高</param>
        /// <param name="angle">旋转角度</param>
        /// <returns></returns>
        public override List<string> GetText(string text, string directionX, string directionY, string angle, string font)
        {
            List<string> result = new List<string>();
            string[] size = font.Split(',');
            // font needs two integer fields: "1,2" gives WD=22,LG=44.
            result.Add($"FONT TP=103,DR={this.GetAngle(angle)},WD={this.GetWordSize(size[0])},LG={this.GetWordSize(size[1])}");
            result.Add($"TEXT X={this.GetDot(directionX)},Y={this.GetDot(directionY)},L=1");
            // The text follows on its own line after the TEXT position command.
            result.Add($"{text}");
            return result;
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
        public override List<string> GetBarcode(string barcode, string directionX, string directionY, string height, string angle, string barcodesize)
        {
            // barcodesize needs two comma fields; unlike the base class there is no "2,2"
            // fallback, so null or a single field throws.
            string[] textList = barcodesize.Split(',');
            List<string> result = new List<string>();
            result.Add($"BCD TP=8,X={this.GetDot(directionX)},Y={this.GetDot(directionY)},DR={this.GetAngle(angle)},NW={textList[0]},RA={textList[1]},HT={height},CD=1,HR=1");
            // The barcode value is sent as a separate line after the BCD command.
            result.Add(barcode);
            return result;
        }

        /// <summary>
        /// 转换为打印机格式的角度
        /// </summary>
        /// <param name="angle">指定角度,逆时针</param>
        /// <returns></returns>
        private string GetAngle(string angle)
        {
            // Maps counterclockwise degrees to codes: 0 gives 450/90=5, 5%4=1, so "1"; 90 gives
            // 4%4=0, so "4"; 180 gives "3"; 270 gives "2". Angles that are not multiples of 90
            // truncate: 45 gives "4".
            int temp = (360 - int.Parse(angle) + 90) / 90 % 4;
            return temp == 0 ? "4" : temp.ToString();
        }

        /// <summary>
        /// 转换为打印机格式的字体
        /// </summary>
        /// <param name="size">字体尺寸，英文尺寸，中文=英文*2</param>
        /// <returns></returns>
        private string GetWordSize(string size)
        {
            // "2" becomes "44".
            return (int.Parse(size) * 22).ToString();
        }

        /// <summary>
        /// 数据转换
        /// </summary>
        /// <param name="size">尺寸,mm</param>
        /// <returns></returns>
        protected virtual string GetDot(string size)
        {
            // Parses with the current culture and rounds to the nearest dot: "2.5" gives 20 and
            // "1.06" gives 8.
            return (Math.Round(float.Parse(size) * 8)).ToString();
        }
    }
}
