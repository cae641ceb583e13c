/*
 * Holds two static helpers. One is an extension that tells whether a boxed value is a built-in
 * numeric type. The other is a replaceable delegate that escapes a string for use inside a
 * single-quoted script literal.
 */
namespace FendaTec.Core.CoreServices
{
    using System;

    using CefSharp;
    using CefSharp.WinForms;
    public static class CefCoreExtensions
    {
        /// <summary>
        /// Numbers, duh!
        /// </summary>
        public static bool IsNumeric(this object value)
        {
            // Only exact numeric primitives and decimal count, so a bool, a char or a numeric
            // string gives false.
            return value is sbyte
                       || value is byte
                       || value is short
                       || value is ushort
                       || value is int
                       || value is uint
                       || value is long
                       || value is ulong
                       || value is float
                       || value is double
                       || value is decimal;
        }
        /// <summary>
        /// 参数编码
        /// </summary>
        public static Func<string, string> EncodeScriptParam { get; set; } = (string str) =>
        {
            // Backslashes are doubled first so the backslashes added by the later replacements are
            // not doubled again; for example a'b becomes a\'b.
            return str.Replace(@"\", @"\\").Replace("'", @"\'").Replace("\t", @"\t").Replace("\r", @"\r").Replace("\n", @"\n");
        };
    }
}
