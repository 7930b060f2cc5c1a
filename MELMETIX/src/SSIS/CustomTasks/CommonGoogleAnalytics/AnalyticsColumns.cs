/*
 * The dimensions and metrics Google Analytics reports, read once from the Metadata API
 * (metadata/ga/columns) and kept for the rest of the run.
 */
using System;
using System.Collections.Generic;
using MELMETIX.SSIS.CustomTasks.Models;

namespace MELMETIX.SSIS.CustomTasks.CommonGoogleAnalytics
{
    internal static class AnalyticsColumns
    {
        private static object[] columns;

        /// <summary>
        /// The display name (uiName) of the column with this id ("ga:...") and type ("DIMENSION"
        /// or "METRIC"), or null when Google reports no such column.
        /// </summary>
        public static string FindName(string id, string type)
        {
            if (columns == null)
            {
                columns = (object[])ServiceRequest.GetJson(GoogleSettings.ApiUri + "metadata/ga/columns", null, null)["items"];
            }
            foreach (Dictionary<string, object> column in columns)
            {
                Dictionary<string, object> attributes = (Dictionary<string, object>)column["attributes"];
                if (Convert.ToString(column["id"]) == id && Convert.ToString(attributes["type"]) == type)
                {
                    return Convert.ToString(attributes["uiName"]);
                }
            }
            return null;
        }
    }
}
