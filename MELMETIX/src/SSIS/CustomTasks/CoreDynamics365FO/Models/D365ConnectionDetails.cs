/*
 * What the user types to reach a Finance and Operations environment: the AOS address, the Azure AD
 * tenant (a tenant name or the full authority address), the resource the token is asked for, and
 * the client application's id and secret. Company, AntServer and RecIdBatchSize travel on to the
 * package's connection manager.
 */
namespace MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models
{
    public class D365ConnectionDetails
    {
        public string Company { get; set; }

        public string AosUri { get; set; }

        public string AdResource { get; set; }

        public string AdTenant { get; set; }

        public string AdClientAppId { get; set; }

        public string AdClientAppSecret { get; set; }

        public string AntServer { get; set; }

        public string RecIdBatchSize { get; set; }
    }
}
