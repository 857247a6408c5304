namespace DorteVan
{
    internal static class StringExtensions
    {
        /// <summary>
        /// string.Format with the text as the format.
        /// </summary>
        public static string FormatWith(this string s, params object[] args)
        {
            return string.Format(s, args);
        }
    }
}
