using System;
using System.Text.RegularExpressions;

namespace FendaTec.Utils
{
    public class RegexUtil
    {
        public static bool IsUrl(string str)
        {
            try
            {
                string strRegex = "^http(s)?://";
                return Regex.IsMatch(str, strRegex);
            }
            catch (Exception ex)
            {
                // A null input makes Regex.IsMatch throw, so it ends up here and returns false.
                return false;
            }
        }
    }
}
