using System;

namespace SolroVio
{
    /// <summary>
    /// 表格資料用的擴充方法
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// 0 為 false, 其他為 true
        /// </summary>
        public static bool ToBool(this int value)
        {
            return value != 0;
        }

        /// <summary>
        /// 字串轉成列舉, 失敗時回傳預設值
        /// </summary>
        public static T ToEnum<T>(this string value, T defaultValue) where T : struct, Enum
        {
            T result;
            if (Enum.TryParse(value, true, out result))
            {
                return result;
            }
            return defaultValue;
        }
    }
}
