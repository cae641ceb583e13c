/*
 * Turns a style string of four-character groups into a letter pattern and related numeric
 * settings. Each group's first letter picks a helper, and its second character is a digit giving
 * how many times that helper's letter repeats. E groups also set the amount, and N groups set
 * weight and count, on the shared barcodeEntity. Resolvestyle creates a new barcodeEntity at each
 * call. Any group that yields no letters makes the whole result null.
 */
using System;

namespace Device.ACS_TM_TOLEDODll
{
    internal class BarcodeResolve
    {
        /// <summary>
        /// Shared between Resolvestyle and the helpers during one call; GetAmount and GetCount
        /// write into it as groups are read.
        /// </summary>
        private BarcodeEntity barcodeEntity;

        /// <summary>
        /// 解析字符串
        /// </summary>
        /// <param name="barcode"></param>
        public BarcodeEntity Resolvestyle(string barcode)
        {
            int i = 0;
            string result = string.Empty;
            barcodeEntity = new BarcodeEntity();
            // Advances four characters at a time, so the length must be a multiple of four or
            // Substring throws ArgumentOutOfRangeException.
            while (i < barcode.Length)
            {
                var temp = barcode.Substring(i, 4);
                string groupLetters = string.Empty;
                if (temp.StartsWith("W"))
                {
                    groupLetters = GetBarcode(temp);
                }
                else if (temp.StartsWith("E"))
                {
                    groupLetters = GetAmount(temp);
                }
                else if (temp.StartsWith("N"))
                {
                    groupLetters = GetCount(temp);
                }
                else if (temp.StartsWith("C"))
                {
                    groupLetters = GetCheck(temp);
                }
                // A first letter other than W, E, N or C, a non-digit count or a count of 0 all
                // leave this empty and return null.
                if (string.IsNullOrEmpty(groupLetters))
                    return null;
                // "W500E520C100" appends "AAAAA", "BBBBB" and "C", giving "AAAAABBBBBC".
                result += groupLetters;
                i += 4;
            }
            barcodeEntity.barcode = result;
            return barcodeEntity;
        }

        private string GetCheck(string barcode)
        {
            // "C100" gives digitCount 1 and returns "C".
            string temp = barcode.Substring(1, 1);
            int digitCount;
            if (int.TryParse(temp, out digitCount))
            {
                string result = string.Empty;
                for (int i = 0; i < digitCount; i++)
                {
                    result += "C";
                }
                return result;
            }
            return null;
        }

        private string GetBarcode(string barcode)
        {
            // "W500" gives digitCount 5 and returns "AAAAA".
            string temp = barcode.Substring(1, 1);
            int digitCount;
            if (int.TryParse(temp, out digitCount))
            {
                string result = string.Empty;
                for (int i = 0; i < digitCount; i++)
                {
                    result += "A";
                }
                return result;
            }
            return null;
        }

        private string GetCount(string barcode)
        {
            string temp = barcode.Substring(1, 1);
            int digitCount;
            if (int.TryParse(temp, out digitCount))
            {
                string result = string.Empty;
                for (int i = 0; i < digitCount; i++)
                {
                    result += "Q";
                }
                // "N512" yields "QQQQQ", weight 3-1 = "2" and count "-2"; a final digit 0 gives
                // count "0", and non-digits at positions 2 or 3 make int.Parse throw.
                barcodeEntity.weight = (3 - int.Parse(barcode.Substring(2, 1))).ToString();
                var countDigit = int.Parse(barcode.Substring(3, 1));
                barcodeEntity.count = countDigit == 0 ? "0" : "-" + countDigit;
                return result;
            }
            return null;
        }

        private string GetAmount(string barcode)
        {
            string temp = barcode.Substring(1, 1);
            int digitCount;
            if (int.TryParse(temp, out digitCount))
            {
                string result = string.Empty;
                for (int i = 0; i < digitCount; i++)
                {
                    result += "B";
                }
                // "E520" yields "BBBBB" and amount 2-2 = "0", while "E510" gives "1"; a third
                // digit above 2 produces a negative value such as "-1".
                barcodeEntity.amount = (2 - int.Parse(barcode.Substring(2, 1))).ToString();
                return result;
            }
            return null;
        }
    }
}
