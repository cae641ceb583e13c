/*
 * Fixes a string to an exact width: null becomes empty, shorter input is left-padded with zeros,
 * and longer input keeps only its rightmost characters, e.g. ("5", 2) → "05" and ("123", 2) →
 * "23". SyncCommodity uses it for the two-digit style code.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Device.ACS_TM_sigangDll
{
    class FormatUtils
    {
        ///<summary>
        ///商品数据格式转换
        ///</summary>
        ///<param name="code"></param>
        ///<param name="count"></param>
        ///<return></return>
        public static string FormatCode(string code, Int32 count)
        {
            if (code == null)
            {
                code = "";
            }
            StringBuilder sb = new StringBuilder(code);
            if (count > code.Length)
            {
                for (int i = 0; i < (count - code.Length); i++)
                {
                    sb.Insert(0, "0");
                }
            }
            else
            {
                sb.Remove(0, (code.Length - count));
            }

            return sb.ToString();
        }

    }
}
