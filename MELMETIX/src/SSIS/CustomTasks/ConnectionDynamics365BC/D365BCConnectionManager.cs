/*
 * SSIS connection manager for a Dynamics 365 Business Central tenant, created by the package for
 * the moniker "MELMETIX - Dynamics 365 BC". Its public properties are saved with the connection in
 * the package XML.
 */
using System;

using Microsoft.SqlServer.Dts.Runtime;

namespace MELMETIX.SSIS.CustomTasks.ConnectionDynamics365BC
{
    [DtsConnection(ConnectionType = "MELMETIX - Dynamics 365 BC", DisplayName = "Dynamics 365 BC")]
    public class D365BCConnectionManager : ConnectionManagerBase
    {
        public string Company { get; set; }
        public string AosUri { get; set; }
        public string Tenant { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string RecIdBatchSize { get; set; }
        public string MELMETIXServer { get; set; }
    }
}
