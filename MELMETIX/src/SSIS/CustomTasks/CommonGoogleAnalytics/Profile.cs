/*
 * A reporting view (profile) of an Analytics account, with the name of the property it belongs to.
 */
namespace MELMETIX.SSIS.CustomTasks.CommonGoogleAnalytics
{
    public class Profile
    {
        public string id { get; set; }

        public string name { get; set; }

        public string webPropertyName { get; set; }
    }
}
