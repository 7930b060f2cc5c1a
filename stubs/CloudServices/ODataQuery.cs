// Stand-in: part of the loopback cloud services (see Program.cs). Evaluates the OData query
// options the clients send over the rows of a table file: $filter as conditions joined by "and"
// (eq, ne, gt, ge, lt, le, in), $skip, $top and $select. Anything else is a FormatException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace CloudServices
{
    public static class ODataQuery
    {
        public static List<Dictionary<string, object>> Apply(List<Dictionary<string, object>> rows, string select, string filter, string skip, string top)
        {
            List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
            List<string[]> conditions = ParseFilter(filter);
            foreach (Dictionary<string, object> row in rows)
            {
                bool match = true;
                foreach (string[] condition in conditions)
                {
                    match &= Matches(row, condition);
                }
                if (match)
                {
                    result.Add(row);
                }
            }
            int from = skip == null ? 0 : int.Parse(skip, CultureInfo.InvariantCulture);
            int count = top == null ? int.MaxValue : int.Parse(top, CultureInfo.InvariantCulture);
            result = result.GetRange(Math.Min(from, result.Count), Math.Max(0, Math.Min(count, result.Count - from)));
            if (string.IsNullOrEmpty(select))
            {
                return result;
            }
            List<Dictionary<string, object>> projected = new List<Dictionary<string, object>>();
            foreach (Dictionary<string, object> row in result)
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                foreach (string field in select.Split(','))
                {
                    item[field.Trim()] = Field(row, field.Trim());
                }
                projected.Add(item);
            }
            return projected;
        }

        // Each condition is { field, operator, literal }.
        private static List<string[]> ParseFilter(string filter)
        {
            List<string[]> conditions = new List<string[]>();
            if (string.IsNullOrEmpty(filter))
            {
                return conditions;
            }
            // Clauses can only be joined by "and" here, while the OData protocol also allows "or",
            // "not", parentheses and functions such as contains or startswith, which this stub
            // rejects as unsupported.
            foreach (string clause in SplitOutsideQuotes(filter, " and "))
            {
                string[] parts = clause.Trim().Split(new char[] { ' ' }, 3);
                if (parts.Length != 3 || Array.IndexOf(new string[] { "eq", "ne", "gt", "ge", "lt", "le", "in" }, parts[1]) < 0)
                {
                    throw new FormatException("The filter clause '" + clause + "' is not supported.");
                }
                conditions.Add(parts);
            }
            return conditions;
        }

        private static bool Matches(Dictionary<string, object> row, string[] condition)
        {
            object value = Field(row, condition[0]);
            if (condition[1] == "in")
            {
                string list = condition[2].Trim();
                if (!list.StartsWith("(") || !list.EndsWith(")"))
                {
                    throw new FormatException("'in' needs a (list).");
                }
                foreach (string item in SplitOutsideQuotes(list.Substring(1, list.Length - 2), ","))
                {
                    if (Compare(value, Literal(item)) == 0)
                    {
                        return true;
                    }
                }
                return false;
            }
            int order = Compare(value, Literal(condition[2]));
            switch (condition[1])
            {
                case "eq":
                    return order == 0;
                case "ne":
                    return order != 0;
                case "gt":
                    return order > 0;
                case "ge":
                    return order >= 0;
                case "lt":
                    return order < 0;
                default:
                    return order <= 0;
            }
        }

        private static object Field(Dictionary<string, object> row, string name)
        {
            object value;
            if (!row.TryGetValue(name, out value))
            {
                throw new FormatException("Could not find a property named '" + name + "'.");
            }
            return value;
        }

        private static object Literal(string text)
        {
            text = text.Trim();
            if (text.StartsWith("'") && text.EndsWith("'") && text.Length >= 2)
            {
                return text.Substring(1, text.Length - 2).Replace("''", "'");
            }
            if (text == "null")
            {
                return null;
            }
            if (text == "true" || text == "false")
            {
                return text == "true";
            }
            decimal number;
            if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            return text;
        }

        // Numbers compare as numbers, everything else as text (ordinal); null sorts first.
        private static int Compare(object value, object literal)
        {
            if (value == null || literal == null)
            {
                return (value == null ? 0 : 1) - (literal == null ? 0 : 1);
            }
            decimal left, right;
            // A value and a literal that both read as numbers compare as numbers even when one of
            // them is text, so Code eq 10 matches a string '10'. OData services type-check the
            // operands and reject comparing a string property with a number.
            if (decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out left)
                && decimal.TryParse(Convert.ToString(literal, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out right))
            {
                return left.CompareTo(right);
            }
            return string.CompareOrdinal(Convert.ToString(value, CultureInfo.InvariantCulture), Convert.ToString(literal, CultureInfo.InvariantCulture));
        }

        private static List<string> SplitOutsideQuotes(string text, string separator)
        {
            List<string> parts = new List<string>();
            StringBuilder part = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\'')
                {
                    quoted = !quoted;
                }
                if (!quoted && string.CompareOrdinal(text, i, separator, 0, separator.Length) == 0)
                {
                    parts.Add(part.ToString());
                    part.Clear();
                    i += separator.Length - 1;
                    continue;
                }
                part.Append(text[i]);
            }
            parts.Add(part.ToString());
            return parts;
        }
    }
}
