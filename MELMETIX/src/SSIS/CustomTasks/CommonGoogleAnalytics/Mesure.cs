/*
 * A Google Analytics metric, found by its id ("ga:...").
 */
namespace MELMETIX.SSIS.CustomTasks.CommonGoogleAnalytics
{
    public class Mesure
    {
        public string Name { get; private set; }

        /// <summary>
        /// The metric with this id, or null when Google reports no such metric.
        /// </summary>
        public static Mesure Find(string id)
        {
            string name = AnalyticsColumns.FindName(id, "METRIC");
            return name == null ? null : new Mesure() { Name = name };
        }
    }
}
