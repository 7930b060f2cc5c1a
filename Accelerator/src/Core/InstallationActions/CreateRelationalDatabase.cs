/*
 * Builds the data warehouse's relational database on the SQL Server instance from the registry
 * settings, replacing any database of the same name. Execute runs a fixed order of steps. It reads
 * the server collation and the model database's file sizes, drops any existing database, and
 * creates the new one with its data and log files. It then grants the Analysis Services logon
 * account read access, creates every warehouse table with its indexes, and finally creates the
 * views whose business areas apply. Any exception stops the run, is logged, and comes back as an
 * Error status with its message.
 */
using System;
using Accelerator.Core.Datawarehouse;
using Accelerator.Registry;
using Microsoft.SqlServer.Management.Smo;
using Accelerator.Utilities;
using Accelerator.Core;
using Accelerator.Core.GenericDimensions;
using Accelerator.Core.GenericDimensions.Implementation;

namespace Accelerator.Core.InstallationActions
{
    public class CreateRelationalDatabase : IInstallAction
    {
        /// <summary>
        /// Set during InstCreateRelationalDatabase, first to any existing database with the target
        /// name and then to the newly created one. The user, tables and views are added to that new
        /// database.
        /// </summary>
        protected Database smoDatabase;
        /// <summary>
        /// The server's model database, read only to size the new data file; it is null if the
        /// server has none.
        /// </summary>
        protected Database modelDatabase;

        #region Public Methods

        /// <summary>
        /// Installer entry point; the message is empty on success and holds the exception text on
        /// error.
        /// </summary>
        public ActionStatus Execute(out string message)
        {
            return InstCreateRelationalDatabase(out message);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Creates the relational datawarehouse database
        /// </summary>
        private ActionStatus InstCreateRelationalDatabase(out string Message)
        {
            // Stays Success unless an exception reaches one of the catch blocks below.
            ActionStatus status = ActionStatus.Success;
            Message = "";
            try
            {
                try
                {
                    Server smoServer = GlobalsRegistry.GetSmoServer();
                    // The timeout is in seconds, so each SMO command may run for up to an hour.
                    smoServer.ConnectionContext.StatementTimeout = 3600;
                    string collation = smoServer.Information.Collation;
                    // The server collation is made case-insensitive and accent-sensitive, e.g.
                    // Latin1_General_CS_AI becomes Latin1_General_CI_AS. A collation that is
                    // already CI_AS passes through unchanged.
                    collation = collation.Replace("_CS", "_CI");
                    collation = collation.Replace("_AI", "_AS");
                    modelDatabase = smoServer.Databases["model"];

                    // Model file sizes are divided by 1024, turning SMO's kilobytes into
                    // megabytes, and the larger of the configured size and the largest model data
                    // file wins. For example, a setting of 5 and a model file of 8192 KB give 8.
                    double size = GlobalsRegistry.Data.SsdeDbSize;
                    if (modelDatabase != null)
                    {
                        foreach (FileGroup fileGroup in modelDatabase.FileGroups)
                        {
                            foreach (DataFile dataFile in fileGroup.Files)
                            {
                                if (dataFile.Size / 1024.0 > size)
                                    size = dataFile.Size / 1024.0;
                            }
                        }
                    }
                    // An existing database with the target name is dropped with KillDatabase,
                    // which also ends its open connections, so every run starts from an empty
                    // database.
                    smoDatabase = smoServer.Databases[GlobalsRegistry.Data.SsdeDatabaseName];
                    if (smoDatabase != null)
                    {
                        smoServer.KillDatabase(GlobalsRegistry.Data.SsdeDatabaseName);
                    }
                    GlobalsRegistry.XmlLog.Log("Create database: " + GlobalsRegistry.Data.SsdeDatabaseName, LogType.Normal, false, false);

                    // The new database gets the adjusted collation and the simple recovery model.
                    smoDatabase = new Database(smoServer, GlobalsRegistry.Data.SsdeDatabaseName);
                    smoDatabase.Collation = collation;
                    smoDatabase.DatabaseOptions.RecoveryModel = RecoveryModel.Simple;

                    // An explicit PRIMARY filegroup holds one data file named <db>_Data.mdf in the
                    // configured data folder. Its size is converted back from megabytes to
                    // kilobytes, and it grows by 10 percent.
                    FileGroup primaryFileGroup = new FileGroup(smoDatabase, "PRIMARY");
                    smoDatabase.FileGroups.Add(primaryFileGroup);
                    DataFile dataFile1 = new DataFile(primaryFileGroup, GlobalsRegistry.Data.SsdeDatabaseName + "_Data");
                    primaryFileGroup.Files.Add(dataFile1);
                    string fileName = System.IO.Path.Combine(GlobalsRegistry.Data.SsdeDataFolder, GlobalsRegistry.Data.SsdeDatabaseName);
                    dataFile1.FileName = fileName + "_Data.mdf";
                    dataFile1.Size = 1024.0 * size;
                    dataFile1.GrowthType = FileGrowthType.Percent;
                    dataFile1.Growth = 10.0;

                    // The log file sits beside the data file as <db>_Log.ldf, starts at
                    // SsdeLogSize times 1024 kilobytes, and also grows by 10 percent.
                    LogFile logFile1 = new LogFile(smoDatabase, GlobalsRegistry.Data.SsdeDatabaseName + "_Log");
                    smoDatabase.LogFiles.Add(logFile1);
                    string fileName2 = System.IO.Path.Combine(GlobalsRegistry.Data.SsdeDataFolder, GlobalsRegistry.Data.SsdeDatabaseName);
                    logFile1.FileName = fileName2 + "_Log.ldf";
                    logFile1.Size = 1024.0 * GlobalsRegistry.Data.SsdeLogSize;
                    logFile1.GrowthType = FileGrowthType.Percent;
                    logFile1.Growth = 10.0;

                    // The settings above take effect only when Create runs; after it the database
                    // exists, and logins, tables and views can be added to it.
                    smoDatabase.Create();

                    #region Create tables

                    // This call must come after Create because the user is added inside the new
                    // database. Failures in it are logged but do not stop table creation.
                    HandleSQLServerLogin(smoServer, smoDatabase, GlobalsRegistry.Instance.GetASLogonAccount());

                    // Every table in the warehouse definition is created, whatever its business
                    // area, unlike the views below.
                    foreach (Accelerator.Core.DW.IDWTable dwTable in Accelerator.Core.Datawarehouse.DatawarehouseFactory.Instance.Datawarehouse.Tables)
                    {
                        GlobalsRegistry.XmlLog.Log("Create table: " + dwTable.Name, LogType.Notify,false,true);

                        Table table = new Table(smoDatabase, dwTable.Name);
                        foreach (Accelerator.Core.DW.IDWColumn dwColumn in dwTable.Columns)
                        {
                            DataType dataType = DataType.NVarChar(100);

                            // Maps the definition's type name to an SMO type. varchar becomes
                            // nvarchar of the same length, smallint and tinyint widen to int, and
                            // uniqueidentifier is stored as nvarchar(100). Any other name throws
                            // and fails the whole action.
                            switch (dwColumn.DataType)
                            {
                                case "nvarchar":
                                case "varchar":
                                    dataType = DataType.NVarChar((int)dwColumn.Length);
                                    break;
                                case "decimal":
                                    dataType = DataType.Decimal((int)dwColumn.Scale, (int)dwColumn.Precision);
                                    break;
                                case "numeric":
                                    dataType = DataType.Numeric((int)dwColumn.Scale, (int)dwColumn.Precision);
                                    break;
                                case "datetime":
                                    dataType = DataType.DateTime;
                                    break;
                                case "int":
                                case "smallint":
                                case "tinyint":
                                    dataType = DataType.Int; // int is dataType and smallint & tinyint exist as well
                                    break;
                                case "bigint":
                                    dataType = DataType.BigInt;
                                    break;
                                case "ntext":
                                    dataType = DataType.NText;
                                    break;
                                case "binary":
                                    dataType = DataType.Binary((int)dwColumn.Length);
                                    break;
                                case "varbinary":
                                    dataType = DataType.VarBinary((int)dwColumn.Length);
                                    break;
                                case "uniqueidentifier":
                                    dataType = DataType.NVarChar(100);
                                    break;
                                default:
                                    throw new Exception("Unhandled data type: " + dwColumn.DataType);
                            }

                            Column column = new Column(table, dwColumn.Name, dataType);
                            // A default is added only when the definition supplies one. The
                            // constraint is named <table>_<column>_default and its text is used as
                            // given, e.g. getdate() for a datetime column.
                            if (dwColumn.DefaultValue != null)
                            {
                                DefaultConstraint defaultConstraint = column.AddDefaultConstraint(table.Name + "_" + column.Name + "_default");
                                defaultConstraint.Text = dwColumn.DefaultValue;
                            }
                            // Identity is nullable in the definition and null counts as false;
                            // only identity columns read Seed, which is then cast to long.
                            column.Identity = (bool)(dwColumn.Identity == null ? false : dwColumn.Identity);
                            if (column.Identity)
                                column.IdentitySeed = (long)(dwColumn.Seed);
                            table.Columns.Add(column);
                        }
                        // The table must exist on the server before indexes can be created on it,
                        // so the indexes follow Create.
                        table.Create();

                        // Each index takes its columns in definition order. Columns flagged
                        // IsIncluded become included columns, with null treated as false.
                        foreach (Accelerator.Core.DW.IDWIndex dwIndex in dwTable.Indexes)
                        {

                            Index index = new Index(table, dwIndex.Name);
                            foreach (IDWIndexColumn dwColumn in dwIndex.Columns)
                            {
                                IndexedColumn column = new IndexedColumn(index, dwColumn.Name);
                                column.IsIncluded = (bool)(dwColumn.IsIncluded == null ? false : dwColumn.IsIncluded);
                                index.IndexedColumns.Add(column);
                            }
                            index.Create();
                        }
                    }
                    #endregion
                    #region Create views

                    // Views are created after all tables so that their statements can refer to
                    // them.
                    foreach (Accelerator.Core.DW.IDWView dwView in Accelerator.Core.Datawarehouse.DatawarehouseFactory.Instance.Datawarehouse.Views)
                    {
                        bool matchFound = false;

                        // A view qualifies as soon as any one of its business areas is active.
                        foreach (string businessAreaName in dwView.BusinessAreas)
                        {
                            if (BusinessAreasRegistry.Instance.IsBusinessAreaActive(businessAreaName))
                            {
                                matchFound = true;
                                break;
                            }
                        }

                        if (matchFound == false)
                        {
                            // When exactly one business area is registered, every view is created
                            // even if none of its listed areas is active.
                            if (BusinessAreasRegistry.Instance.BusinessAreas.Count == 1)
                            {
                                matchFound = true;
                            }
                        }

                        if (matchFound)
                        {
                            GlobalsRegistry.XmlLog.Log("Create View: " + dwView.Name, LogType.Notify,false,true);
                            View view = new View(smoDatabase, dwView.Name);
                            // The header supplies the CREATE VIEW clause with the name in
                            // brackets, and the body is the stored statement. For example, a view
                            // Sales gets 'create view [Sales] as ' followed by its statement.
                            view.TextHeader = string.Format("create view [{0}] as ", dwView.Name);
                            view.TextBody = dwView.Statement;
                            view.Create();
                        }
                    }
                    #endregion
                    // An empty notify entry closes the run of table and view progress messages.
                    GlobalsRegistry.XmlLog.Log("", LogType.Notify,false,true);
                }
                catch (Exception ex)
                {
                    // An error at any step ends the run here; objects already created, including
                    // the new database, are left in place.
                    GlobalsRegistry.XmlLog.LogException("Error", ex);
                    status = ActionStatus.Error;
                    Message = ex.Message;
                }
                return status;
            }
            catch (Exception ex)
            {
                GlobalsRegistry.XmlLog.LogException("Error", ex);
                Message = ex.Message;
                status = ActionStatus.Error;
            }
            return status;
        }

        /// <summary>
        /// Gives the Analysis Services logon account a Windows login on the server, a user in the
        /// new database, and membership of db_datareader. Built-in service account names are
        /// resolved through their well-known SIDs, and names starting with '.' are rewritten with
        /// the machine name. Exceptions are logged and swallowed, so a login problem does not fail
        /// the database action.
        /// </summary>
        private void HandleSQLServerLogin(Server smoServer, Database smoDatabase, string accountName)
        {
            try
            {
                Login login = null;

                string sqlAccountName;
                // The built-in accounts are looked up by well-known SID, so the login uses the
                // account name this machine reports for them.
                if (accountName == "LocalSystem")
                {
                    sqlAccountName = new System.Security.Principal.SecurityIdentifier("S-1-5-18").Translate(typeof(System.Security.Principal.NTAccount)).Value.ToString();
                }
                else if (accountName.Contains(@"\NetworkService"))
                {
                    sqlAccountName = new System.Security.Principal.SecurityIdentifier("S-1-5-20").Translate(typeof(System.Security.Principal.NTAccount)).Value.ToString();
                }
                else if (accountName.Contains(@"\LocalService"))
                {
                    sqlAccountName = new System.Security.Principal.SecurityIdentifier("S-1-5-19").Translate(typeof(System.Security.Principal.NTAccount)).Value.ToString();
                }
                else if (accountName.StartsWith(@".",true,System.Globalization.CultureInfo.InvariantCulture))
                {
                    sqlAccountName = System.Environment.MachineName + @"\";
                    sqlAccountName += accountName.Substring(1).TrimStart('\\');
                }
                else
                {
                    sqlAccountName = accountName;
                }

                // Existing logins are matched ignoring case, so a login that is already present is
                // reused rather than created again.
                foreach (Login existingLogin in smoServer.Logins)
                {
                    if (existingLogin.Name.Equals(sqlAccountName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        login = existingLogin;
                        break;
                    }
                }

                if (login == null)
                {
                    // When no login is found, a Windows-user login is created for the resolved
                    // name.
                    login = new Login(smoServer, sqlAccountName);
                    login.LoginType = LoginType.WindowsUser;
                    login.Create();
                }

                if (login != null)
                {
                    // The user and the login share the login's name. Membership of db_datareader
                    // gives the account read access to the tables and views in the new database.
                    User user = new User(smoDatabase, login.Name);
                    user.Login = login.Name;
                    user.Create();

                    smoDatabase.Roles["db_datareader"].AddMember(login.Name);
                }
            }
            catch (Exception ex)
            {
                GlobalsRegistry.XmlLog.LogException("Error", ex);
            }
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Returns true when any registered generic dimension targets the given fact table,
        /// comparing names without regard to case. It returns false when none match or the
        /// repository is empty.
        /// </summary>
        protected bool HasGenericDimensions(string TargetFactTableName )
        {
            bool ret = false;

            foreach (DynamicsAXGenericDimensionInfo genericAxDimInfo in GenericAXDimensionRepository.Instance.GenericDimensionInfos)
            {
                if ((string.Compare(genericAxDimInfo.TargetFactTableName, TargetFactTableName, true) == 0))
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }
        #endregion
    }
}
