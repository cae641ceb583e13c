/*
 * Sets a numeric font name and a CR LF terminator, and scales both font factors by 25 before
 * building the base TEXT command.
 */
using System;
using System.Collections.Generic;

namespace Device.PrintDll.PricePrinter
{
    public class HANYIN : DEFAULT
    {
        public HANYIN()
        {
            CharacterName = "9";
            EndData =
                [(byte)0x0D, (byte)0x0A];
        }
        public override List<string> GetText(string text, 
            string directionX, string directionY, string angle, string font)
        {
            // A null font throws here, outside the try.
            string[] fonts = font.Split(',');
            try
            {
                // "2,3" becomes "50,75"; a single value, a non-number or an overflow falls back to
                // "25,25".
                font = (int.Parse(fonts[0]) * 25).ToString()
                + "," +
                    (int.Parse(fonts[1]) * 25).ToString();
            }
            catch
            {
                font = "25,25";
            }
            return base.GetText(text, directionX, directionY, angle, font);
        }
    }
}
