/*
 * Fits a string to exactly d characters: ("1234567",5) gives "34567", ("12",5) gives "00012", and
 * null gives "00000".
 */
namespace Device.ACS_TM_TaihangDll
{
    public static class ConvertExt
    {
		/// <summary>
		/// 格式化字符串
		/// </summary>
		public static string StringFormat(this string s, int d)
		{
			if (string.IsNullOrEmpty(s))
			{
				return "".PadLeft(d, '0');
			}
			else if (s.Length > d)
			{
				return s.Substring(s.Length - d, d);
			}
			else
			{
				return s.PadLeft(d, '0');
			}
		}
    }
}
