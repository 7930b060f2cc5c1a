using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace Accelerator.Data
{
    /// <summary>
    /// Helper class that cleans the SQL from the 'BEGIN BIA AREAS' and 'END' for generation of stored procedures and queries.
    /// We don't need the comments when entering into MS Sql Server for (partially) generated SQL code.
    /// </summary>
    public class SsisSqlHelper
    {
        private static SsisSqlHelper instance;
        static SsisSqlHelper()
        {
            instance = new SsisSqlHelper();
        }
        private SsisSqlHelper()
        {

        }

        public static SsisSqlHelper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Remove comment from Sql on the enabled controls
        /// </summary>
        /// <param name="sqlData">Sql data for all control</param>
        /// <param name="businessAreas">Enabled businessAreas</param>
        /// <returns>Sql data</returns>
        public string RemoveBusinessAreaComments(string sqlData, List<string> businessAreas)
        {
            string generatedSql = "";
            
            bool matchFound = false;
            int lastIndex = 0;
            Regex regEx = new Regex(@"/\*\s*BEGIN BIA AREAS(?<operator>.*?):(?<areas>.+?)\*/(?<sql>.*?)/\*\s*END.*?\*/", RegexOptions.Singleline);

            foreach (Match areaMatch in regEx.Matches(sqlData))
            {
                if (areaMatch.Success)
                {
                    matchFound = true;
                    string areas = areaMatch.Groups["areas"].Value;
                    string areasOperator = areaMatch.Groups["operator"].Value;
                    bool operatorAnd = !String.IsNullOrEmpty(areasOperator) ? areasOperator.Trim() == "ALL" : false; // Parse operator to see if 'And' or 'Or'. Set default to 'Or'

                    int firstColonIndex = areas.IndexOf(':');
                    string[] areaKeys = areas.Substring(firstColonIndex + 1).Split(new char[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);

                    bool append = false;
                    foreach (string key in areaKeys)
                    {
                        if (businessAreas.Contains(key))
                        {
                            append = true;
                            if (operatorAnd != true)
                                break;
                        }
                        else
                        {
                            if (operatorAnd == true)
                            {
                                append = false;
                                break;
                            }
                        }
                    }

                    generatedSql += sqlData.Substring(lastIndex, areaMatch.Index - lastIndex);
                    if (append)
                        generatedSql += sqlData.Substring(areaMatch.Index, areaMatch.Length) + "\n"; // Add "\n" to ensure no 'sticky' statements after regEx removal!
                    lastIndex = areaMatch.Index + areaMatch.Length;
                }
            }

            generatedSql += sqlData.Substring(lastIndex);
            if (String.IsNullOrWhiteSpace(generatedSql))
                generatedSql = "";
            string query_less_comments = "";
            if (!matchFound)
                query_less_comments = sqlData;
            else
                query_less_comments = generatedSql;

            // Remove comments inside the query that has the wrong BIA areas!
            query_less_comments = Regex.Replace(query_less_comments, @"/\*BEGIN BIA AREAS([^*]|\*[^/])*\*/\n*", ""); // Finally remove any left over comments processed by regEx above.
            query_less_comments = Regex.Replace(query_less_comments, @"/\*END BIA AREAS([^*]|\*[^/])*\*/\n*", "");

            return query_less_comments;
        }
    }
}
