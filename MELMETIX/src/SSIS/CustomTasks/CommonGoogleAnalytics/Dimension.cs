/*
 * A Google Analytics dimension, found by its id ("ga:...").
 */
namespace MELMETIX.SSIS.CustomTasks.CommonGoogleAnalytics
{
    public class Dimension
    {
        public string Name { get; private set; }

        /// <summary>
        /// The dimension with this id, or null when Google reports no such dimension.
        /// </summary>
        public static Dimension Find(string id)
        {
            string name = AnalyticsColumns.FindName(id, "DIMENSION");
            return name == null ? null : new Dimension() { Name = name };
        }
    }
}
