/*
 * What the user types to reach a Business Central company: the service address (up to the server
 * instance, before /ODataV4), the tenant, the company name, and the user with the user's web
 * service access key as Password. RecIdBatchSize and MELMETIXServer travel on to the package's
 * connection manager.
 */
namespace MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models
{
    public class D365BCConnectionDetails
    {
        public string AosUri { get; set; }

        public string Tenant { get; set; }

        public string Company { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string RecIdBatchSize { get; set; }

        public string MELMETIXServer { get; set; }
    }
}
