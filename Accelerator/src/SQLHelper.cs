/*
 * Splits a simple SELECT statement into select columns, FROM text and WHERE conditions with
 * regular expressions. The constructor flattens line feeds and then fills the three lists in turn;
 * each extractor rewrites the whole statement to one named group of the same pattern. For "SELECT
 * a, b FROM [T] WHERE x=1" the columns are "a" and "b", the table "T" and the condition "x=1".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Accelerator
{
    public class SQLHelper
    {
        private string sql = "";
        private List<string> selectColumns = new List<string>();
        private List<string> fromTables = new List<string>();
        private List<string> whereClauses = new List<string>();

        public List<string> SelectColumns { get { return selectColumns; } }
        public List<string> FromTables { get { return fromTables; } }
        public List<string> WhereClauses { get { return whereClauses; } }


        public SQLHelper()
        { 
        
        }

        public SQLHelper(string sql)
        {
            if (String.IsNullOrEmpty(sql)) {throw new ArgumentException("The parameter cannot be empty","sql");}
            // Turning line feeds into spaces lets a WHERE at the start of a line still pass the "
            // WHERE " test that picks the pattern.
            this.sql = sql.Replace("\n", " "); //remove line feeds
            ExtractSelectColumns();
            ExtractFromTables();
            ExtractWhereClauses();
        }

        public static string RemoveSQLDelimiters(string text)
        {
            // Strips square brackets and double quotes, so "[dbo].[T]" becomes "dbo.T".
            return (text.Replace("[", "").Replace("]", "").Replace("\"", ""));
        }

        private void ExtractSelectColumns()
        {
            string sqlWithColumns = "";
            if (sql.ToUpper().Contains(" WHERE "))
            {
                // The groups are greedy, so a nested FROM or WHERE can move the split; if nothing
                // matches, Replace returns the statement unchanged and all of it is split as
                // columns.
                sqlWithColumns = Regex.Replace(sql, @"SELECT(?<selectcolumns>.+)FROM(?<tablename>.+)WHERE(?<wherecolumns>.+)", @"${selectcolumns}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            else
            {
                sqlWithColumns = Regex.Replace(sql, @"SELECT(?<selectcolumns>.+)FROM(?<tablename>.+)", @"${selectcolumns}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            sqlWithColumns = sqlWithColumns.Trim();
            foreach (string item in sqlWithColumns.Split(','))
            {
                selectColumns.Add(item.Trim());
            }
        }

        private void ExtractFromTables()
        {
            string fromtable = "";
            if (sql.ToUpper().Contains(" WHERE "))
            {
                fromtable = Regex.Replace(sql, @"SELECT(?<selectcolumns>.+)FROM(?<tablename>.+)WHERE(?<wherecolumns>.+)", @"${tablename}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            else
            {
                fromtable = Regex.Replace(sql, @"SELECT(?<selectcolumns>.+)FROM(?<tablename>.+)", @"${tablename}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            fromtable = fromtable.Trim();
            // The FROM text is added as one entry, so a list of tables or a join stays a single
            // string.
            fromTables.Add(RemoveSQLDelimiters(fromtable.Trim()));
        }

        private void ExtractWhereClauses()
        {
            string whereclauses = "";
            if (sql.ToUpper().Contains(" WHERE "))
            {
                whereclauses = Regex.Replace(sql, @"SELECT(?<selectcolumns>.+)FROM(?<tablename>.+)WHERE(?<wherecolumns>.+)", @"${wherecolumns}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            whereclauses = whereclauses.Trim();
            // Conditions are split on commas; without a WHERE the string is empty and the list
            // gets one empty entry.
            foreach (string item in whereclauses.Split(','))
            {
                whereClauses.Add(item.Trim());
            }
        }
    }
}
