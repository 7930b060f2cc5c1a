/*
 * Makes a name usable as an SSIS component name by replacing dots, slashes, backslashes and square
 * brackets with underscores and turning a trailing space into an underscore; a null name throws at
 * the first Replace.
 */
using System;

namespace Accelerator.Core.SSIS.SsisWriter
{
    public class SsisPackageUtilities
    {
        public static string MakeSafeSSISComponentName(string oldname)
        {
            oldname = 
                oldname.Replace(".", "_")
                       .Replace("/", "_")
                       .Replace(@"\", "_")
                       .Replace("[", "_")
                       .Replace("]", "_");

            //remove space at the end
            while (oldname.Length > 0 && oldname.Substring(oldname.Length - 1, 1) == " ")
            {
                // Only the final character is ever replaced, so the loop ends after one pass:
                // "Sales  " becomes "Sales _".
                int position = oldname.Length - 1;
                char[] chars = oldname.ToCharArray();
                chars[position] = System.Convert.ToChar("_");
                oldname = new string(chars);
            }
            return oldname;
        }
    }
}
