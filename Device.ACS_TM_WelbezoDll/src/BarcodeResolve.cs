/*
 * Turns a compact barcode layout code into a character pattern plus scale settings. Resolvestyle
 * reads the code in four-character groups, sends each group to a helper chosen by its first
 * letter, and joins the helpers' results into a pattern of repeated A, B, Q and C letters. The
 * helpers share the entity field, so the amount, weight and count values they set end up on the
 * returned BarcodeEntity.
 */
using System;

namespace Device.ACS_TM_WelbezoDll
{
    class BarcodeResolve
    {
        /// <summary>
        /// Replaced on every Resolvestyle call; the helpers write into whichever entity the current
        /// call created.
        /// </summary>
        BarcodeEntity entity;
        /// <summary>
        /// Input length must be a multiple of four, or Substring throws. An empty input skips the
        /// loop and returns an entity whose barcode is empty. Example: "W700E520N531C100" gives
        /// "AAAAAAABBBBBQQQQQC", amount "0", weight "0", count "-1".
        /// </summary>
        public BarcodeEntity Resolvestyle(string barcode)
        {
            int start = 0;
            string sbr = string.Empty;
            entity = new BarcodeEntity();
            while (start < barcode.Length)
            {
                string sub = barcode.Substring(start, 4);
                string result = string.Empty;
                if (sub.StartsWith("W"))
                {
                    result = GetBarcode(sub);
                }
                else if (sub.StartsWith("E"))
                {
                    result = GetAmount(sub);
                }
                else if (sub.StartsWith("N"))
                {
                    result = GetCount(sub);
                }
                else if (sub.StartsWith("C"))
                {
                    result = GetCheck(sub);
                }
                // An unknown leading letter, a non-digit length or a length of 0 all leave result
                // null or empty, which rejects the whole code.
                if (string.IsNullOrEmpty(result)) return null;
                sbr += result;
                start = start + 4;
            }
            entity.barcode = sbr;
            return entity;
        }

        private string GetCheck(string barcode)
        {
            string snum = barcode.Substring(1, 1);
            int digitCount;
            if (int.TryParse(snum, out digitCount))
            {
                string result = string.Empty;
                for (int i = 0; i < digitCount; i++)
                {
                    result = result + "C";
                }
                return result;
            }
            return null;
        }

        private string GetBarcode(string barcode)
        {
            string snum = barcode.Substring(1, 1);
            int digitCount;
            if (int.TryParse(snum, out digitCount))
            {
                string result = string.Empty;
                for (int i = 0; i < digitCount; i++)
                {
                    result = result + "A";
                }
                return result;
            }
            return null;
        }

        private string GetCount(string barcode)
        {
            string snum = barcode.Substring(1, 1);
            int digitCount;
            if (int.TryParse(snum, out digitCount))
            {
                string result = string.Empty;
                for (int i = 0; i < digitCount; i++)
                {
                    result = result + "Q";
                }
                // The third character is subtracted from 3, so '1' gives weight "2"; int.Parse
                // throws if it is not a digit.
                entity.weight = (3 - int.Parse(barcode.Substring(2, 1))).ToString();
                var temp = int.Parse(barcode.Substring(3, 1));
                // A nonzero fourth digit becomes a negative string, so '2' gives "-2".
                entity.count = temp == 0 ? "0" : "-" + temp;

                return result;
            }
            return null;
           
        }

        private string GetAmount(string barcode)
        {
            string snum = barcode.Substring(1, 1);
            int digitCount;
            if (int.TryParse(snum, out digitCount))
            {
                string result = string.Empty;
                for (int i = 0; i < digitCount; i++)
                {
                    result = result + "B";
                }
                // The third character is subtracted from 2, so '0' gives amount "2".
                entity.amount = (2 - int.Parse(barcode.Substring(2, 1))).ToString();
                return result;
            }
            return null;
        }

    }
    public class CommodityEntity
    {
        public string plu { get; set; }
        public string barcode { get; set; }
        public string price { get; set; }
        public string type { get; set; }
        public string commodityName { get; set; }
        public string indate { get; set; } = "0";
        public string tare { get; set; } = "0";

    }
    /// <summary>
    /// Holds the result of Resolvestyle; amount, weight and count stay null unless E or N groups
    /// were present.
    /// </summary>
    public class BarcodeEntity
    {

        public string barcode { get; set; }

        public string amount { get; set; }

        public string weight { get; set; }

        public string count { get; set; }

    }
}
