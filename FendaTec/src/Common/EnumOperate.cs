using System;
using System.ComponentModel;

namespace FendaTec.Common
{
    /// <summary>
    /// 枚举操作
    /// </summary>
    public static class EnumOperate
    {
        /// <summary>
        /// 取枚举值的Description说明,没有说明(或值不在枚举中)时返回值本身
        /// </summary>
        public static string GetEnumDesc(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                return value.ToString();
            }
            var attrs = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attrs.Length > 0 ? attrs[0].Description : value.ToString();
        }
    }
}
