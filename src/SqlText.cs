/*
 * Prepares string values for placement between single quotes in the SQL text built throughout
 * RVS.DAL. It relies on backslash acting as an escape character inside MySQL string literals.
 */
namespace RVS.DAL
{
    /// <summary>
    /// SQL字符串值转义
    /// </summary>
    internal static class SqlText
    {
        /// <summary>
        /// 转义单引号与反斜杠，使值可安全放入单引号内
        /// </summary>
        public static string Escape(string value)
        {
            // A null value stays null. Both string.Format and string concatenation then insert it
            // as empty text, so the column receives ''.
            if (value == null)
            {
                return null;
            }
            // Backslashes are doubled before quotes are escaped. In the reverse order, the
            // backslash added before each quote would be doubled too. Example: a\b'c becomes
            // a\\b\'c.
            return value.Replace(@"\", @"\\").Replace("'", @"\'");
        }
    }
}
