/*
 * Wraps an OauthConnection as an ErpDatabase with no tables: GetTables returns an empty list and
 * ReadTable returns null, while measure and dimension names are translated through the Mesure and
 * Dimension lookups.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MELMETIX.SSIS.CustomTasks.CommonGoogleAnalytics;

namespace Accelerator.ERP_Database.Specific
{
    public class ErpGoogleAnalyticsDatabase: ErpDatabase
    {
        private OauthConnection googleConnection;


        public ErpGoogleAnalyticsDatabase(OauthConnection connection)
        {
            this.googleConnection = connection;
        }

        public OauthConnection GoogleConnection
        {
            get
            {
                return googleConnection;
            }
        }

        public override List<string> GetTables(bool includeViews)
        {
            return new List<string>();
        }

        public override ErpTable ReadTable(string TableName)
        {
            return null;
        }

        public override string TranslateMeasure(string measure)
        {
            // Names containing goalxx in any case become goal and lose ga:, for example
            // ga:goalXXCompletions becomes goalCompletions; every other name goes through
            // Mesure.Find.
            if (measure.ToLower().Contains("goalxx"))
            {
                return Regex.Replace(measure, "goalxx", "goal", RegexOptions.IgnoreCase).Replace("ga:", "");
            }
            return Mesure.Find(measure).Name;
        }

        public override string TranslateDimension(string dimension)
        {
            return Dimension.Find(dimension).Name;
        }
    }
}
