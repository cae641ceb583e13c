/*
 * Reuses DEFAULT's command layout for HANYIN printers, with character name "9" and CRLF line
 * endings. Text sizes are multiplied by 25 before the base class formats the TEXT line.
 */
using System.Collections.Generic;
using Device.PrintDll.Models;

namespace Device.PrintDll.LabelPrinter
{
    /// <summary>
    /// 汉印型号的打印机
    /// </summary>
    public class HANYIN : DEFAULT
    {
        public HANYIN()
        {
            this.CharacterName = "9";
            this.EndData = new byte[] { 0x0D, 0x0A };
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
        public override List<string> GetText(string text, string directionX, string directionY, string angle, string font)
        {
            // A null font throws here, since Split runs outside the try.
            string[] temp = font.Split(',');
            try
            {
                // "2,3" becomes "50,75"; a non-integer field or a missing second field falls back
                // to "25,25".
                font = (int.Parse(temp[0]) * 25).ToString() + "," + (int.Parse(temp[1]) * 25).ToString();
            }
            catch
            {
                font = "25,25";
            }
            return base.GetText(text, directionX, directionY, angle, font);
        }
    }
}
