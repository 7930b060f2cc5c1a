/*
 * SSIS connection manager for a Dynamics 365 Finance and Operations environment, created by the
 * package for the moniker "MELMETIX - Dynamics 365 FO". Its public properties are saved with the
 * connection in the package XML.
 */
using System;

using Microsoft.SqlServer.Dts.Runtime;

namespace MELMETIX.SSIS.CustomTasks.ConnectionDynamics365FO
{
    [DtsConnection(ConnectionType = "MELMETIX - Dynamics 365 FO", DisplayName = "Dynamics 365 FO")]
    public class D365FOConnectionManager : ConnectionManagerBase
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
