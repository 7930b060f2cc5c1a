/*
 * SSIS connection manager for Google Analytics, created by the package for the moniker
 * "MELMETIX - Google Analytics". Its public properties are saved with the connection in the
 * package XML. SelectedProfiles is a comma-separated list of profile ids.
 */
using System;

using Microsoft.SqlServer.Dts.Runtime;

namespace MELMETIX.SSIS.CustomTasks.ConnectionGoogleAnalytics
{
    [DtsConnection(ConnectionType = "MELMETIX - Google Analytics", DisplayName = "Google Analytics")]
    public class GAConnect : ConnectionManagerBase
    {
        public string RefreshToken { get; set; }
        public string quotaUser { get; set; }
        public string SelectedProfiles { get; set; }
    }
}
