/*
 * Connects over ODBC to a data source whose DSN this class writes into the machine registry before
 * use. Reading the inherited DatabaseConnection calls DatabaseConnectionString, which first runs
 * CreateDSN to rebuild the DSN named BA plus DSNId, then returns a connection string pointing at
 * that DSN. CreateDSN picks one of two driver layouts from registry flags and the product version,
 * reads the driver path from ODBCINST.INI, lists the DSN under ODBC Data Sources and recreates its
 * own key with the connection fields.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.Common;
using Microsoft.Win32;
using Accelerator.Registry;
using System.IO;

namespace Accelerator.Drivers
{
    using Registry = Microsoft.Win32.Registry;
    public class ErpNavisionNativeDriver : ErpDriver
    {
        /// <summary>
        /// Number appended to BA to form the DSN name used by DatabaseConnectionString, e.g. 3
        /// gives BA3.
        /// </summary>
        public int DSNId;
        public string Company;
        public string ProgramFolder;
        /// <summary>
        /// Chooses a local database (Database) over a server connection (Server and NetType) when
        /// CreateDSN writes the DSN.
        /// </summary>
        public bool Local;
        public string NetType;

        public string Server;
        public string Database;
        public string UserName;
        public string Password;
        public bool IntegratedSecurity;

        public ErpNavisionNativeDriver()
            : base(typeof(OdbcConnection))
        { }

        /// <summary>
        /// Points at the fixed DSN BA0, which CreateDSN(true) writes; this method does not create
        /// it.
        /// </summary>
        public override string ServerConnectionString()
        {
            string result = "";
            result += @"Dsn=BA0";
            result += ";Uid=" + UserName;
            result += ";Pwd=" + Password;
            return result;
        }

        public override string DatabaseConnectionString()
        {
            // Navision Native

            CreateDSN(false);
            string result = "";
            result = result + @"Dsn=" + @"BA" + DSNId.ToString(); ;
            // An empty user name is sent as two double-quote characters; a null one leaves Uid
            // empty.
            result = result + ";Uid=" + ((UserName == "") ? "\"\"" : UserName);
            // An empty password leaves Pwd out entirely; a non-empty one is appended as is.
            if (Password != "")
            {
                result = result + ";Pwd=" + ((Password == "") ? "\"\"" : Password);
            }
            return result;
        }

        /// <summary>
        /// Needs write access to HKEY_LOCAL_MACHINE, since every DSN key is created there.
        /// </summary>
        public void CreateDSN(bool ServerDSN)
        {

            string driver = string.Empty;
            string DSNName = string.Empty;
            if (ServerDSN)
            {
                DSNName = "BA0";
            }
            else
            {
                DSNName = string.Format("BA{0}", DSNId);
            }

            // The force flags and the listed product versions use the long-named driver settings
            // below; every other case uses the short-named settings in the else branch.
            if (AcceleratorRegistry.Instance.ForceDODBC || AcceleratorRegistry.Instance.ForceNODBC || GlobalsRegistry.Product.Version == "4.00" || GlobalsRegistry.Product.Version == "5.00" || GlobalsRegistry.Product.Version == "2009")
            {
                RegistryKey Key = null;

                // ForceDODBC or version 5.00 or 2009 selects one driver entry; ForceNODBC or 4.00
                // alone selects the other, and the same choice is repeated when registering the
                // data source name.
                if (AcceleratorRegistry.Instance.ForceDODBC || GlobalsRegistry.Product.Version == "5.00" || GlobalsRegistry.Product.Version == "2009")
                {
                    Key = Registry.LocalMachine.OpenSubKey("Software\\ODBC\\ODBCINST.INI\\Microsoft Dynamics NAV Driver", false);
                } 
                else {
                    Key = Registry.LocalMachine.OpenSubKey("Software\\ODBC\\ODBCINST.INI\\Microsoft Navision Driver", false);
                }
                

                if (Key != null)
                {
                    // When the driver key is absent, driver stays empty and the Driver value
                    // written below is empty.
                    driver = Key.GetValue("Driver").ToString();
                    Key.Close();
                }

                Key = Registry.LocalMachine.CreateSubKey("Software\\ODBC\\ODBC.INI\\ODBC Data Sources");
                if (AcceleratorRegistry.Instance.ForceDODBC || GlobalsRegistry.Product.Version == "5.00" || GlobalsRegistry.Product.Version == "2009")
                {
                    Key.SetValue(DSNName, "Microsoft Dynamics NAV Driver");  
                } else
                {
                    Key.SetValue(DSNName, "Microsoft Navision Driver");
                }
                Key.Close();
                // An existing DSN key is deleted and recreated so no value from an earlier run
                // survives; DeleteSubKey throws if that key has subkeys.
                RegistryKey ExistingKey = Registry.LocalMachine.OpenSubKey(@"Software\ODBC\ODBC.INI\" + DSNName);
                if (ExistingKey != null)
                {
                    ExistingKey.Close();
                    Registry.LocalMachine.DeleteSubKey(@"Software\ODBC\ODBC.INI\" + DSNName);
                }

                Key = Registry.LocalMachine.CreateSubKey("Software\\ODBC\\ODBC.INI\\" + DSNName);

                Key.SetValue("ClosingDate", "yes");
                Key.SetValue("CODEPAGE", "");
                Key.SetValue("CommitCache", "yes");
                Key.SetValue("CompanyName", Company);
                Key.SetValue("DBMSCache", "8000");
                Key.SetValue("Description", "Created by the Accelerator");
                Key.SetValue("Driver", driver);
                Key.SetValue("DrmSpy", "0");
                Key.SetValue("EnableBlob", "yes");
                Key.SetValue("FiltSpy", "0");
                Key.SetValue("Identifiers", "2");
                Key.SetValue("Language", "Neutral");
                Key.SetValue("MaxColSupport", "5000");
                Key.SetValue("NetType", NetType);
                Key.SetValue("NoFiltOpt", "0");
                Key.SetValue("NoIndexes", "0");
                Key.SetValue("NoJoinOpt", "0");
                Key.SetValue("QryPlan", "0");
                Key.SetValue("OptionFieldType", "Integer");
                // Derived from the driver path: a driver file in folder D gives D followed by a
                // backslash; FileInfo rejects an empty path, so this needs the driver key read
                // above.
                Key.SetValue("ProgramFolder", new FileInfo(driver).DirectoryName + @"\");
                // The password is not stored in the DSN in either branch; DatabaseConnectionString
                // passes it in the connection string instead.
                Key.SetValue("PWD", "");
                Key.SetValue("ReadOnly", "no");
                Key.SetValue("RegionalDecSymbol", "no");
                // Local mode names the database and clears the server name; server mode does the
                // opposite.
                if (Local)
                {
                    Key.SetValue("Server", "no");
                    Key.SetValue("DatabaseName", Database);
                    Key.SetValue("ServerName", "");
                }
                else
                {
                    Key.SetValue("Server", "yes");
                    Key.SetValue("DatabaseName", "");
                    Key.SetValue("ServerName", Server);
                }
                Key.SetValue("UserID", UserName);
                Key.SetValue("ViewFileHistory", "");
                Key.SetValue("WindowsLogin", "no");
                Key.Close();
            } else
            {

                RegistryKey Key = Registry.LocalMachine.OpenSubKey("Software\\ODBC\\ODBCINST.INI\\C/ODBC 32 bit", false);
                if (Key != null)
                {
                    driver = Key.GetValue("Driver").ToString();
                    Key.Close();
                }

                Key = Registry.LocalMachine.CreateSubKey("Software\\ODBC\\ODBC.INI\\ODBC Data Sources");
                Key.SetValue(DSNName, "C/ODBC 32 bit");
                Key.Close();
                RegistryKey ExistingKey = Registry.LocalMachine.OpenSubKey(@"Software\ODBC\ODBC.INI\" + DSNName);
                if (ExistingKey != null)
                {
                    ExistingKey.Close();
                    Registry.LocalMachine.DeleteSubKey(@"Software\ODBC\ODBC.INI\" + DSNName);
                }

                Key = Registry.LocalMachine.CreateSubKey("Software\\ODBC\\ODBC.INI\\" + DSNName);
                Key.SetValue("Desc", "Createdby the Accelerator");
                Key.SetValue("Driver", driver);
                // This branch takes the program folder from the field rather than from the driver
                // path.
                Key.SetValue("PPath", ProgramFolder);
                if (Local)
                {
                    Key.SetValue("CSF", "No");
                    Key.SetValue("Database", Database);
                }
                else
                {
                    Key.SetValue("CSF", "Yes");
                    Key.SetValue("SNAME", Server);
                    Key.SetValue("NType", NetType);
                }
                Key.SetValue("CN", Company.Replace('é', 'é'));
                Key.SetValue("UID", UserName);
                Key.SetValue("PWD", "");
                Key.SetValue("CC", "Yes");
                Key.SetValue("CS", "8000");
                Key.SetValue("BE", "Yes");
                // Neither force flag can be set in this branch, so only the product id decides
                // between the two identifier settings.
                if (GlobalsRegistry.Product.Id == "financials" && !(AcceleratorRegistry.Instance.ForceNODBC || AcceleratorRegistry.Instance.ForceDODBC))
                {
                    Key.SetValue("IT", "All Characters");
                }
                else
                {
                    Key.SetValue("IT", "All Except Space");
                }

                Key.SetValue("OPT", "Integer");
                Key.SetValue("ML", "2048");
                Key.SetValue("QTYesNo", "No");
                Key.SetValue("RO", "No");
                Key.SetValue("CD", "Yes");
                Key.SetValue("RD", "No");
                Key.Close();
            };
        }
    }

}
