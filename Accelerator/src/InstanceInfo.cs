using System;
using Accelerator;

namespace Accelerator
{
    /// <summary>
    /// @brief Class containing metadata about a found SQL Server instance
    /// </summary>
    public class InstanceInfo
    {

        /// <summary>
        /// Instance
        /// </summary>
        string instance;
        /// <summary>
        /// Version
        /// </summary>
        string version;
        /// <summary>
        /// Service account
        /// </summary>
        string serviceAccount;

        /// <summary>
        /// Get SQL version
        /// </summary>
        public string Version
        {
            get { return version; }
            set { version = value; }
        }
        /// <summary>
        /// Get SQL Instance
        /// </summary>
        public string Instance
        {
            get { return instance; }
            set { instance = value; }
        }
        /// <summary>
        /// Get service account of SQL instance
        /// </summary>
        public string ServiceAccount
        {
            get { return serviceAccount; }
            set { serviceAccount = value; }
        }

        /// <summary>
        /// Gets the default instance
        /// </summary>
        public string Name
        {
            get
            {
                string s = System.Environment.MachineName;
                if (Instance != null)
                {
                    s += "\\" + Instance;
                }
                return s;
            }
        }
    }
}
