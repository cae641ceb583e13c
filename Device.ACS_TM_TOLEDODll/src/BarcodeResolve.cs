using System;

namespace Device.ACS_TM_TOLEDODll
{
    internal class BarcodeResolve
    {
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
            // Each group adds its letter run in order, e.g. "W5…" adds "AAAAA" and "C1…" adds "C".
            while (i < barcode.Length)
            {
                var temp = barcode.Substring(i, 4);
                string temp2 = string.Empty;
                if (temp.StartsWith("W"))
                {
                    temp2 = GetBarcode(temp);
                }
                else if (temp.StartsWith("E"))
                {
                    temp2 = GetAmount(temp);
                }
                else if (temp.StartsWith("N"))
                {
                    temp2 = GetCount(temp);
                }
                else if (temp.StartsWith("C"))
                {
                    temp2 = GetCheck(temp);
                }
                if (string.IsNullOrEmpty(temp2))
                    return null;
                result += temp2;
                i += 4;
            }
            barcodeEntity.barcode = result;
            return barcodeEntity;
        }

        private string GetCheck(string barcode)
        {
            string temp = barcode.Substring(1, 1);
            int num;
            if (int.TryParse(temp, out num))
            {
                string result = string.Empty;
                for (int i = 0; i < num; i++)
                {
                    result += "C";
                }
                return result;
            }
            return null;
        }

        private string GetBarcode(string barcode)
        {
            string temp = barcode.Substring(1, 1);
            int num;
            if (int.TryParse(temp, out num))
            {
                string result = string.Empty;
                for (int i = 0; i < num; i++)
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
            int num;
            if (int.TryParse(temp, out num))
            {
                string result = string.Empty;
                for (int i = 0; i < num; i++)
                {
                    result += "Q";
                }
                // Third digit is subtracted from 3, e.g. "N523" gives "QQQQQ", weight "1" and
                // count "-3". A fourth digit of 0 gives count "0".
                barcodeEntity.weight = (3 - int.Parse(barcode.Substring(2, 1))).ToString();
                var temp2 = int.Parse(barcode.Substring(3, 1));
                barcodeEntity.count = temp2 == 0 ? "0" : "-" + temp2;
                return result;
            }
            return null;
        }

        private string GetAmount(string barcode)
        {
            string temp = barcode.Substring(1, 1);
            int num;
            if (int.TryParse(temp, out num))
            {
                string result = string.Empty;
                for (int i = 0; i < num; i++)
                {
                    result += "B";
                }
                // Third digit is subtracted from 2, e.g. "E520" gives "BBBBB" and amount "0",
                // while "E510" gives "1". The fourth digit is not read.
                barcodeEntity.amount = (2 - int.Parse(barcode.Substring(2, 1))).ToString();
                return result;
            }
            return null;
        }
    }
}
