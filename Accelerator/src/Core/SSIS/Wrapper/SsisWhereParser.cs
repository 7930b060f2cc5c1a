/*
 * Turns a SQL where clause into a list of ModelWhereItem conditions. LoadWhereItems flattens the
 * clause to one line and splits it at AND outside single-quoted text. For each part it gets the
 * operator, then the column before and the value after the operator's first occurrence. Each
 * condition is classed as a set (IN, NOT IN), a parameter (?) or a fixed value. Only AND joins are
 * split; OR text stays inside one condition.
 */
using Accelerator.Core.SSIS.Model;
using System;
using System.Collections.Generic;

namespace Accelerator.Core.SSIS.Wrapper
{
    public class SsisWhereParser
    {
        #region .  Public Menthods  .
        /// <summary>
        /// Loads where clause into a List of WhereItems
        /// </summary>
        public List<ModelWhereItem> LoadWhereItems(string whereClause)
        {
            List<ModelWhereItem> whereItems = new List<ModelWhereItem>();
            whereClause = whereClause.Trim();
            
            //Remove line feeds and carriage returns
            whereClause = whereClause.Replace("\n", "");
            whereClause = whereClause.Replace("\r", "");

            // Separators match only these three exact spellings, so "a = 1 aNd b = 2" stays one
            // condition, while "a = 'x and y' AND b = ?" gives "a = 'x and y'" and "b = ?".
            string[] wheres = SplitOutsideQuotes(whereClause, new string[] { " and ", " AND ", " And " });

            foreach (string whereCol in wheres)
            {
                string op = GetWhereOperator(whereCol.Trim()); //Operator
                string col = GetWhereColumn(whereCol.Trim(), op); //Column;
                string val = GetWhereValue(whereCol.Trim(), op); //Value;

                ModelWhereItem item = new ModelWhereItem();

                // A part with nothing before its operator, such as "= 5", yields an empty column
                // and is skipped without error.
                if (col != "" && op != "" && val != "")
                {

                    //It is safe to assume that there will be no numeric values in the set clauses
                    if (op.ToUpper().Contains("NOT IN") || op.ToUpper().Contains("IN"))
                    {
                        //Note, it must be always have enclosing brackets for the NOT IN or IN case !!!

                        item.WhereType = WhereType.Set;
                    }
                    else
                    {
                        //Remove brackets around a single value
                        val = val.Replace("(", "");
                        // A bracketed single value such as "(?)" becomes "?", so it is still
                        // recognised as a parameter.
                        val = val.Replace(")", "");

                        item.WhereType = (val == "?") ? WhereType.Parameterized : WhereType.FixedValue;
                    }

                    // Square brackets were already removed in GetWhereColumn; this strips double
                    // quotes and parentheses, so "(\"Code\")" becomes Code.
                    item.ColumnName = col.Replace("\"", "");
                    item.ColumnName = item.ColumnName.Replace("(", "");
                    item.ColumnName = item.ColumnName.Replace(")", "");

                    item.ColumnOperator = op;


                    item.ColumnValue = val;
                    
                    if (item.WhereType != WhereType.Set)
                    {
                        item.ColumnValue = item.ColumnValue.Replace("(", "");
                        item.ColumnValue = item.ColumnValue.Replace(")", "");
                    }

                    whereItems.Add(item);

                }

            }
            return whereItems;
        }

        #endregion

        #region .  Private Methods  .

        /// <summary>
        /// Splits text on the separators, ignoring separators inside single-quoted literals
        /// </summary>
        private static string[] SplitOutsideQuotes(string text, string[] separators)
        {
            List<string> parts = new List<string>();
            bool inQuote = false;
            int start = 0;

            // A single quote flips inQuote. A doubled quote inside a literal flips it twice, so
            // scanning stays inside the literal.
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\'')
                {
                    inQuote = !inQuote;
                    continue;
                }

                if (inQuote)
                {
                    continue;
                }

                foreach (string sep in separators)
                {
                    // Ordinal comparison of the separator at position i, so matching is
                    // case-sensitive.
                    if (i + sep.Length <= text.Length && string.CompareOrdinal(text, i, sep, 0, sep.Length) == 0)
                    {
                        // Text between adjacent separators, or a separator at the very start, adds
                        // no empty part.
                        if (i > start)
                        {
                            parts.Add(text.Substring(start, i - start));
                        }
                        start = i + sep.Length;
                        // The loop's i++ then lands exactly on the first character after the
                        // separator.
                        i = start - 1;
                        break;
                    }
                }
            }

            // Trailing text after the last separator becomes the final part. An empty input gives
            // an empty array.
            if (start < text.Length)
            {
                parts.Add(text.Substring(start));
            }

            return parts.ToArray();
        }

        /// <summary>
        /// Returns the where column
        /// </summary>
        private string GetWhereColumn(string expression, string op)
        {
            // The expression is upper-cased so " in " matches " IN ". For "[Amount] >= 10" this
            // returns "Amount".
            int inx = expression.ToUpper().IndexOf(op);

            if (inx >= 0)
            {
                return expression.Substring(0,inx).Replace("[","").Replace("]","").Trim();
            }
            else
            {
                throw new Exception("Could not resolve [where] operator");
            }
        }

        /// <summary>
        /// Returns where operator for expression
        /// </summary>
        private string GetWhereOperator(string expression)
        {
            string result = "";

            // Two-character operators are tested before "<", ">" and "=", so "a <= 1" gives "<="
            // rather than "<". Contains scans the whole expression, quoted text included, so any
            // "=" beats IN.
            if (expression.Contains("<="))
            {
                result = "<=";
            }
            else if (expression.Contains(">="))
            {
                result = ">=";
            }
            else if (expression.Contains("<>"))
            {
                result = "<>";
            }
            else if (expression.Contains("<"))
            {
                result = "<";
            }
            else if (expression.Contains(">"))
            {
                result = ">";
            }
            else if (expression.Contains("="))
            {
                result = "=";
            }
            else if (expression.ToUpper().Contains(" NOT IN "))
            {
                result = " NOT IN ";
            }
            else if (expression.ToUpper().Contains(" IN "))
            {
                result = " IN ";
            }
            else
            {
                throw new ArgumentException("Where operator not recognized (" + expression + ")");
            }

            return result;
        }

        /// <summary>
        /// Returns the where value
        /// </summary>
        private string GetWhereValue(string expression, string op)
        {
            // The value is everything after the first occurrence of the operator; for "b = ?" that
            // is " ?", trimmed to "?".
            int inx = expression.ToUpper().IndexOf(op) + op.Length;

            if(inx >= 0)
            {
                string result = expression.Substring(inx);

                // An operator with nothing after it, such as "a =", throws instead of producing an
                // item.
                if(result == "")
                {
                    throw new Exception("Error in where value");

                }
                else
                {
                    return result.Trim(); 
                }
            }
            else
            {
                throw new Exception("Could not resolve [Where] value");
            }
           
        }

        #endregion

    }
}
