namespace Accelerator
{
    /// <summary>
    /// SQLHelper's string helpers as extension methods.
    /// </summary>
    public static class SQLHelperExtensions
    {
        public static string RemoveSQLDelimiters(this string text)
        {
            return SQLHelper.RemoveSQLDelimiters(text);
        }
    }
}
