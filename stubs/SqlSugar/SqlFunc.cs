// Stands in for SqlSugar's SqlFunc (the SQL functions usable inside lambdas): Contains, StartsWith and
// EndsWith, which SqlSugar runs as LIKE; here they match as SQLite's LIKE does (ASCII letters in any case,
// NULL never matches).
namespace SqlSugar
{
    public static class SqlFunc
    {
        public static bool Contains(string thisValue, string parameterValue)
        {
            return thisValue != null && parameterValue != null && Fold(thisValue).Contains(Fold(parameterValue));
        }

        public static bool StartsWith(string thisValue, string parameterValue)
        {
            return thisValue != null && parameterValue != null && Fold(thisValue).StartsWith(Fold(parameterValue), System.StringComparison.Ordinal);
        }

        public static bool EndsWith(string thisValue, string parameterValue)
        {
            return thisValue != null && parameterValue != null && Fold(thisValue).EndsWith(Fold(parameterValue), System.StringComparison.Ordinal);
        }

        /// <summary>
        /// The text with A-Z made a-z; other characters stay as they are.
        /// </summary>
        private static string Fold(string value)
        {
            char[] chars = value.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (chars[i] >= 'A' && chars[i] <= 'Z')
                {
                    chars[i] = (char)(chars[i] + 32);
                }
            }
            return new string(chars);
        }
    }
}
