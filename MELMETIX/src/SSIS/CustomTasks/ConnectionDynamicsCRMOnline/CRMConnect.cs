/*
 * SSIS connection manager for a Dynamics CRM Online organisation, created by the package for the
 * moniker "MELMETIX - Dynamics CRM Online". Its public properties are saved with the connection in
 * the package XML. The password is held only as EncryptedPassword, protected for the current
 * Windows user, so the package never carries it in plain text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

using Microsoft.SqlServer.Dts.Runtime;

namespace MELMETIX.SSIS.CustomTasks.ConnectionDynamicsCRMOnline
{
    [DtsConnection(ConnectionType = "MELMETIX - Dynamics CRM Online", DisplayName = "Dynamics CRM Online")]
    public class CRMConnect : ConnectionManagerBase
    {
        public string ServerName { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Base64 text of the password protected with DataProtectionScope.CurrentUser.
        /// </summary>
        public string EncryptedPassword { get; set; }
        public string Organization { get; set; }
        public string Uri { get; set; }
        public string InstallMode { get; set; }

        public void SetEncryptedPassword(string password)
        {
            byte[] protectedPassword = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser);
            EncryptedPassword = Convert.ToBase64String(protectedPassword);
        }
    }
}
