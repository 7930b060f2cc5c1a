/*
 * Splits bracketed or plain company$table strings, optionally the first one after a FROM keyword
 * in SQL text, into company and table parts. It also swaps that bracketed name inside SQL for
 * another string.
 */
using System.Text.RegularExpressions;

namespace Accelerator.Core.ProductRename.Service.NAV
{
    public static class CompanyTableHelper
    {
        /// <summary>
        /// Both outputs start empty and stay empty if no bracketed name is found. The SQL pattern
        /// takes the first bracket after "from" in any case. Otherwise the first bracket anywhere
        /// is used, or the whole input when it has no '['.
        /// </summary>
        public static void ExtractCompanyAndTable(string input, out string companyname, out string tablename, bool isSql)
        {
            companyname = "";
            tablename = "";

            string companytable = "";
            Regex regEx = null;
            if (isSql)
            {
                regEx = new Regex(@"from.*?\[(?<companytable>[^]].+?)\](.*)", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
            }
            else
            {
                if (input.Contains("["))
                {
                    regEx = new Regex(@"(.*?)\[(?<companytable>[^]].+?)\](.*)", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
                }
                else
                {
                    companytable = input;
                }
            }

            if (companytable == "" && regEx != null)
                companytable = regEx.Match(input).Groups["companytable"].Value;

            // Splits at the last '$': "[Acme$Customer]" gives company "Acme" and table "Customer".
            // Without a '$' the company stays empty and the whole text is the table.
            int index = companytable.LastIndexOf('$');
            if (index >= 0)
            {
                companyname = companytable.Substring(0, index);
                index++;
                tablename = companytable.Substring(index, companytable.Length - index);
            }
            else
                tablename = companytable;
        }

        public static string ReplaceCompanyTableWithSymbol(string input, string symbol)
        {
            string str = input;

            Regex regEx = new Regex(@"from.*?\[(?<companytable>[^]].+?)\](.*)", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
            Group companyTable = regEx.Match(str).Groups["companytable"];
            if (!companyTable.Success)
                return str;

            return str.Remove(companyTable.Index, companyTable.Length).Insert(companyTable.Index, symbol);
        }
    }
}
