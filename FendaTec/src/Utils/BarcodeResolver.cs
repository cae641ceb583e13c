/*
 * Turns a compact style string into a regular expression plus scaling digits, then uses a list of
 * such styles to split a scanned code into an item code, weight, count, amount and unit price.
 * GetBarcodeStyle checks the style's overall shape and passes it to Resolvestyle, which reads the
 * string in four-character tokens and builds one pattern with named groups. Resolvebarcode and
 * ResolvebarcodeList try each style's pattern on a scanned code and divide the captured digits by
 * powers of ten. The first returns the first usable hit, and the second collects all of them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FendaTec.Models;

namespace FendaTec.Utils
{
    class BarcodeResolver
    {
        /// <summary>
        /// Returns null unless the style starts with an F and a W token of three digits each,
        /// followed by uppercase letters or digits. Only then is the style parsed.
        /// </summary>
        public static BarcodeStyleEntity GetBarcodeStyle(string name,string barcode)
        {
            Regex rx  = new Regex("^F\\d{3}W\\d{3}[A-Z0-9]+$");
            if (!rx.IsMatch(barcode))
                return null;
            return  Resolvestyle(name, barcode);
        }

        /// <summary>
        /// Each four-character token is a letter, a digit count n and up to two more characters.
        /// For example, "F222W505E520C101" yields department "22", pattern
        /// "^22(?&lt;barcode&gt;\d{5}?)(?&lt;amount&gt;\d{5}?)(?&lt;check&gt;\d{1}?)$", amount
        /// digit "2" and length 2+5+5+1 = 13. The style length must be a multiple of four, because
        /// Substring(index, 4) throws on a shorter tail. The second character of every recognised
        /// token must be a digit for int.Parse.
        /// </summary>
        public static BarcodeStyleEntity Resolvestyle( string name, string barcode)
        {
            int index = 0;
            string regex = string.Empty;
            BarcodeStyleEntity bs = new BarcodeStyleEntity();
            bs.style = barcode;
            int length = 0;
            while (index < barcode.Length)
            {
                int n = 0;
                string barcodeStyle = barcode.Substring(index, 4);
                string bregex = string.Empty;
                if (barcodeStyle.StartsWith("F"))
                {
                    // The F token's count n is added to length, but the pattern prefix is always
                    // the two literal characters at positions 2 and 3.
                    n = int.Parse(barcodeStyle.Substring(1, 1));
                    bs.departmentnum = barcodeStyle.Substring(2, 2);
                    // This assigns rather than appends, so an F token resets any pattern built
                    // before it. GetBarcodeStyle guarantees that F comes first.
                    regex = "^" + bs.departmentnum;
                }
                else if (barcodeStyle.StartsWith("W"))
                {
                    n = int.Parse(barcodeStyle.Substring(1, 1));
                    // The trailing ? makes the fixed quantifier lazy, which still matches exactly
                    // n digits.
                    bregex = "(?<barcode>\\d{" + n + "}?)";
                }
                else if (barcodeStyle.StartsWith("E"))
                {
                    n = int.Parse(barcodeStyle.Substring(1, 1));
                    bregex = "(?<amount>\\d{" + n + "}?)";
                    // The third character is later used as the number of decimal places for the
                    // amount: the amount is divided by 10 to that power.
                    bs.amountdev = barcodeStyle.Substring(2, 1);
                }
                else if (barcodeStyle.StartsWith("N"))
                {
                    n = int.Parse(barcodeStyle.Substring(1, 1));
                    bregex = "(?<count>\\d{" + n + "}?)";
                    // One captured count group feeds two values. The third character scales it as
                    // a weight, and the fourth scales it as a count.
                    bs.weightdev = barcodeStyle.Substring(2, 1);
                    bs.countdev = barcodeStyle.Substring(3, 1);

                }
                else if (barcodeStyle.StartsWith("C"))
                {
                    n = int.Parse(barcodeStyle.Substring(1, 1));
                    bregex = "(?<check>\\d{" + n + "}?)";
                }
                else if (barcodeStyle.StartsWith("M"))
                {
                    n = int.Parse(barcodeStyle.Substring(1, 1));
                    bregex = "(?<unitprice>\\d{" + n + "}?)";
                    bs.unitpricedev = barcodeStyle.Substring(2, 1);
                }
                // Tokens with any other letter leave bregex empty and n at 0. They add nothing to
                // the pattern or the length, but index still moves past them.
                if (!string.IsNullOrEmpty(bregex))
                {
                    regex += bregex;
                }
                index += 4;
                length += n;
            }
            regex += "$";
            bs.regex = regex;
            // length is the total digit count of all recognised tokens, stored as text.
            bs.length = length.ToString();
            bs.name = name;
            return bs;
        }

        /// <summary>
        /// Styles are tried in list order, and the first match that yields an amount or weight
        /// wins. Null means no style produced one.
        /// </summary>
        public static BarcodeEntity Resolvebarcode(string barcode, List<BarcodeStyleEntity> regexs)
        {
            foreach (BarcodeStyleEntity rx in regexs)
            {
                Regex regex = new Regex(rx.regex);
                Match match = regex.Match(barcode);
                if (match.Success)
                {
                    BarcodeEntity entity = new BarcodeEntity();
                    entity.barcode = match.Groups["barcode"].Value;
                    if (string.IsNullOrEmpty(entity.barcode))
                    {
                        // This is break, not continue. A match with an empty item-code group ends
                        // the whole search and the method returns null, even if later styles could
                        // match.
                        break;
                    }
                    Regex numregex = new Regex("^0+");
                    // Leading zeros are stripped, so "00123" becomes "123" and an all-zero code
                    // becomes empty.
                    entity.barcode = numregex.Replace(entity.barcode, "");

                    string weight = match.Groups["count"].Value;
                    if (!string.IsNullOrEmpty(weight))
                    {
                        int weightdev;
                        int countdev;
                        int weightdevnum;
                        int countdevnum;
                        if (!int.TryParse(rx.weightdev, out weightdev))
                        {
                            // Unparsable scaling digits also end the search with null instead of
                            // moving on to the next style.
                            break;
                        }
                        if (!int.TryParse(rx.countdev, out countdev))
                        {
                            break;
                        }
                        // "1" padded to dev+1 characters with '0' is 10 to the power dev; for
                        // example, dev 3 gives "1000". If the result does not fit in an int (dev
                        // of 10 or more), the divisor falls back to 1.
                        if (!int.TryParse("1".PadRight(weightdev + 1, '0'), out weightdevnum))
                        {
                            weightdevnum = 1;
                        }
                        if (!int.TryParse("1".PadRight((countdev + 1), '0'), out countdevnum))
                        {
                            countdevnum = 1;
                        }
                        // Both values come from the same captured digits. For example, "01250"
                        // with weight digit 3 and count digit 0 gives weight "1.25" and count
                        // "1250". The float is formatted as text with the current culture.
                        entity.weight = (float.Parse(weight) / weightdevnum) + "";
                        entity.count = (float.Parse(weight) / countdevnum) + "";
                    }

                    string amount = match.Groups["amount"].Value;
                    if (!string.IsNullOrEmpty(amount))
                    {
                        int amountdev;
                        // Unlike the count path, an unparsable amount digit only leaves the amount
                        // unset; it does not end the search.
                        if (int.TryParse(rx.amountdev, out amountdev))
                        {
                            int amountdevnum;

                            if (!int.TryParse("1".PadRight(amountdev + 1, '0'), out amountdevnum))
                            {
                                amountdevnum = 1;
                            }
                            entity.amount = (float.Parse(amount) / amountdevnum) + "";
                        }
                    }

                    string unitprice = match.Groups["unitprice"].Value;
                    if (!string.IsNullOrEmpty(unitprice))
                    {
                        int unitpricedev;
                        if (int.TryParse(rx.unitpricedev, out unitpricedev))
                        {
                            int unitpricedevnum;
                            if (!int.TryParse("1".PadRight(unitpricedev + 1, '0'), out unitpricedevnum))
                            {
                                unitpricedevnum = 1;
                            }
                            entity.unitprice = (float.Parse(unitprice) / unitpricedevnum) + "";
                        }
                    }
                    // A match that gives only an item code, with no amount or weight, is ignored,
                    // and the loop moves to the next style.
                    if (!string.IsNullOrEmpty(entity.amount) || !string.IsNullOrEmpty(entity.weight))
                    {
                        return entity;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same matching and scaling as Resolvebarcode, but every style that yields an
        /// amount or weight adds an entity, in list order. An empty list means none did.
        /// </summary>
        public static List<BarcodeEntity> ResolvebarcodeList(string barcode, List<BarcodeStyleEntity> regexs)
        {
            List<BarcodeEntity> res = new List<BarcodeEntity>();
            foreach (BarcodeStyleEntity rx in regexs)
            {
                Regex regex = new Regex(rx.regex);
                Match match = regex.Match(barcode);
                if (match.Success)
                {
                    BarcodeEntity entity = new BarcodeEntity();
                    entity.barcode = match.Groups["barcode"].Value;
                    if (string.IsNullOrEmpty(entity.barcode))
                    {
                        // As in Resolvebarcode, this break ends the scan. Entities collected from
                        // earlier styles are still returned, but later styles are never tried.
                        break;
                    }
                    Regex numregex = new Regex("^0+");
                    entity.barcode = numregex.Replace(entity.barcode, "");

                    string weight = match.Groups["count"].Value;
                    if (!string.IsNullOrEmpty(weight))
                    {
                        int weightdev;
                        int countdev;
                        int weightdevnum;
                        int countdevnum;
                        if (!int.TryParse(rx.weightdev, out weightdev))
                        {
                            break;
                        }
                        if (!int.TryParse(rx.countdev, out countdev))
                        {
                            break;
                        }
                        if (!int.TryParse("1".PadRight(weightdev + 1, '0'), out weightdevnum))
                        {
                            weightdevnum = 1;
                        }
                        if (!int.TryParse("1".PadRight((countdev + 1), '0'), out countdevnum))
                        {
                            countdevnum = 1;
                        }
                        entity.weight = (float.Parse(weight) / weightdevnum) + "";
                        entity.count = (float.Parse(weight) / countdevnum) + "";
                    }

                    string amount = match.Groups["amount"].Value;
                    if (!string.IsNullOrEmpty(amount))
                    {
                        int amountdev;
                        if (int.TryParse(rx.amountdev, out amountdev))
                        {
                            int amountdevnum;

                            if (!int.TryParse("1".PadRight(amountdev + 1, '0'), out amountdevnum))
                            {
                                amountdevnum = 1;
                            }
                            entity.amount = (float.Parse(amount) / amountdevnum) + "";
                        }
                    }

                    string unitprice = match.Groups["unitprice"].Value;
                    if (!string.IsNullOrEmpty(unitprice))
                    {
                        int unitpricedev;
                        if (int.TryParse(rx.unitpricedev, out unitpricedev))
                        {
                            int unitpricedevnum;
                            if (!int.TryParse("1".PadRight(unitpricedev + 1, '0'), out unitpricedevnum))
                            {
                                unitpricedevnum = 1;
                            }
                            entity.unitprice = (float.Parse(unitprice) / unitpricedevnum) + "";
                        }
                    }
                    if (!string.IsNullOrEmpty(entity.amount) || !string.IsNullOrEmpty(entity.weight))
                    {
                        res.Add(entity);
                    }
                }
            }
            return res;
        }
    }
}
