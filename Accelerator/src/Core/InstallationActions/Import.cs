/*
 * Implements installation steps that each return an ActionStatus and an out message. The steps
 * configure and import in-memory ETL, rebuild the in-memory database with an external import
 * program, restore one or several cube databases from backup files, fully process the cube
 * database with a user-driven retry, and tune cube estimates and aggregation designs. Most steps
 * catch exceptions, log them through GlobalsRegistry.XmlLog and return Error with the exception
 * text instead of throwing. Connection strings, database names and paths come from
 * GlobalsRegistry, ConnectionStringRegistry and the cascading folder, so these must be set before
 * any step runs. TableKey holds a table name with its ordered key column names.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Management;
using System.Xml;
using System.Globalization;
using Accelerator;
using Microsoft.AnalysisServices;
using System.Data;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Management.Common;
using System.Timers;
using System.Xml.Linq;
using System.IO.Compression;
using System.Diagnostics;
using System.Security.Principal;
using Accelerator.Core.InstallationActions;
using System.Runtime.InteropServices.ComTypes;

namespace Accelerator.Core.InstallationActions
{
    /// <summary>
    /// Pairs a table name with an ordered list of key column names. Duplicates are allowed.
    /// KeyColumnIndex returns the position of the first match, or -1 when the column is absent, as
    /// List.IndexOf does.
    /// </summary>
    public class TableKey
    {
        public string TableName;
        public List<string> KeyColumns;

        public TableKey(string tableName)
        {
            TableName = tableName;
            KeyColumns = new List<string>();
        }

        public void AddKeyColumn(string keyColumn) 
        { 
            KeyColumns.Add(keyColumn);
        }

        public int KeyColumnIndex(string keyColumn)
        {
            return KeyColumns.IndexOf(keyColumn);
        }
    }
}

namespace Accelerator.Core.InstallationActions
{
    /// <summary>
    /// Runs the ETL configuration step first and moves on to the import only when that step returns
    /// Success. Otherwise the configuration step's status and message are returned unchanged.
    /// </summary>
    public class ImportInMemoryETL : IInstallAction
    {
        public ActionStatus Execute(out string message)
        {
            var actionStatus = ActionStatus.Success;

            var action = new ConfigureInMemoryETLAction();
            actionStatus = action.Execute(out message);
            if (actionStatus == ActionStatus.Success)
            {
                actionStatus = InstImportInMemoryETL(out message);
            }
            return actionStatus;
        }

        private ActionStatus InstImportInMemoryETL(out string Message)
        {
            int actionStatus = 4;
            Message = "";
            return (ActionStatus)actionStatus;
        }
    }
    /// <summary>
    /// Rebuilds the in-memory database. It unloads any loaded copy, deletes its data file and runs
    /// the external import program on the database's .imp file. The result is judged by the exit
    /// code.
    /// </summary>
    public class DeployInMemoryDatabase : IInstallAction
    {
        public ActionStatus Execute(out string message)
        {
            return InstDeployInMemoryDatabase(out message);
        }

        private ActionStatus InstDeployInMemoryDatabase(out string Message)
        {
            Message = "";
            ActionStatus ActionStatus = ActionStatus.Success;

            Process p = null;
            try
            {
                targitdb.IPClient ipClient = null;
                bool connected = false;
                bool exists = false;
                string szOutput = "";
                System.Collections.Generic.List<string> emptyDatabaseList = new System.Collections.Generic.List<string>();

                // The constructor reports through connected whether it reached the server. When it
                // did not, the listing and unload are skipped, but the data file is still deleted
                // and the import still runs.
                ipClient = new targitdb.IPClient(
                    GlobalsRegistry.Data.InMemoryServer,
                    GlobalsRegistry.Data.InMemoryPort,
                    GlobalsRegistry.Data.InMemoryUserName,
                    GlobalsRegistry.Data.InMemoryPassword,
                    out connected, true);
                try
                {
                if (connected)
                {
                    // Database names come back as an object array. Each entry is converted to a
                    // string and compared, case-sensitively, with SsdeDatabaseName, which also
                    // names the in-memory database.
                    foreach (object obj in (object[])ipClient.listDatabases())
                    {
                        if (System.Convert.ToString(obj) == GlobalsRegistry.Data.SsdeDatabaseName)
                        {
                            exists = true;
                            break;
                        }
                    }
                    if (exists)
                    {
                        // Only a database found in the list is unloaded. szOutput receives the
                        // server's reply text, but nothing below reads it.
                        ipClient.unload(GlobalsRegistry.Data.SsdeDatabaseName, ref szOutput);
                    }
                }
                }
                finally
                {
                    // close runs whether or not listing or unloading threw, so the connection is
                    // released before the file delete and the import.
                    ipClient.close();
                }
                // The data file named after the database is removed from InMemoryDataFolder, so
                // the import starts without the old file.
                if (File.Exists(System.IO.Path.Combine(GlobalsRegistry.Instance.InMemoryDataFolder.FullName, GlobalsRegistry.Data.SsdeDatabaseName + ".targitdb")))
                {
                    File.Delete(System.IO.Path.Combine(GlobalsRegistry.Instance.InMemoryDataFolder.FullName, GlobalsRegistry.Data.SsdeDatabaseName + ".targitdb"));
                }

                string toLog;
                toLog = "";

                p = new Process();
                p.StartInfo.FileName = GlobalsRegistry.Instance.InMemoryImportExecutable;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.ErrorDialog = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.WorkingDirectory = Path.GetDirectoryName(GlobalsRegistry.Instance.InMemoryImportExecutable);
                // The single argument is the quoted path DataFolder\Name.imp. For example, folder
                // C:\Data and name Sales give "C:\Data\Sales.imp". The quotes keep a folder path
                // with spaces together as one argument.
                p.StartInfo.Arguments = "\"" + GlobalsRegistry.Data.InMemoryDataFolder + @"\" + GlobalsRegistry.Data.SsdeDatabaseName + ".imp" + "\"";

                System.Threading.Tasks.Task<string> errorTask = null;
                if (p.Start())
                {
                    // Standard error is read asynchronously while standard output is read to the
                    // end on this thread. Reading both synchronously, one after the other, can
                    // block if the child fills one pipe while this thread waits on the other.
                    errorTask = p.StandardError.ReadToEndAsync();
                    toLog = p.StandardOutput.ReadToEnd();
                    Console.WriteLine(toLog);
                    p.WaitForExit();
                }
                // A non-zero exit code is the only failure signal. The message is the code in
                // parentheses, a blank line, the captured output and then the error text. For
                // example, exit code 2 gives "(2)" followed by both streams.
                if (p.ExitCode != 0)
                {
                    string szOutputError = errorTask.Result;
                    Message = "(" + p.ExitCode + ")" + "\r\n\r\n" + toLog + "\r\n" + szOutputError;
                    GlobalsRegistry.XmlLog.LogException("Error", new Exception(szOutputError + "\r\n" + Message));
                    ActionStatus = ActionStatus.Error;
                }
                else
                {
                    // On success the program's standard output is written to the log as a normal
                    // entry.
                    GlobalsRegistry.XmlLog.Log(toLog, Utilities.LogType.Normal);
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed connection, file delete or process start,
                // becomes Error with the exception text as the message.
                GlobalsRegistry.XmlLog.LogException("Error", ex);
                Message = ex.Message;
                ActionStatus = ActionStatus.Error;
            }
            finally
            {
                if (p != null)
                {
                    // Close frees the process resources whether the run succeeded or threw.
                    p.Close();
                }
            }

            return ActionStatus;
        }
    }
    /// <summary>
    /// Tunes the cube database's metadata from the relational data. Each dimension attribute gets
    /// an estimated member count. Each measure group gets an estimated row count and a newly
    /// designed aggregation design on its first partition.
    /// </summary>
    public class OptimizeCubeDatabase : IInstallAction
    {
        public ActionStatus Execute(out string message)
        {
            return InstOptimizeCubeDatabase(out message);
        }

        private ActionStatus InstOptimizeCubeDatabase(out string Message)
        {
            Message = "";
            ActionStatus ActionStatus = ActionStatus.Success;

            Server server = new Server();

            try
            {
                // Two connections are used: the Analysis Services server for cube metadata, and an
                // SMO server for count queries against the SQL Server database named by
                // SsdeDatabaseName.
                server.Connect(Accelerator.Registry.ConnectionStringRegistry.Instance.CubeConnectionString);

                Microsoft.SqlServer.Management.Smo.Server smo = GlobalsRegistry.GetSmoServer();
                try
                {
                    // ConnectTimeout 0 removes the connect time limit, and StatementTimeout 3600
                    // allows each count query up to 3600 seconds (one hour).
                    smo.ConnectionContext.ConnectTimeout = 0;
                    smo.ConnectionContext.StatementTimeout = 3600;

                    Microsoft.SqlServer.Management.Smo.Database smodb = smo.Databases[GlobalsRegistry.Data.SsdeDatabaseName];

                    Database sdb = server.Databases[GlobalsRegistry.Data.SsasDatabaseName];
                    // Each Log call passing true is balanced by a PopEntry further down, in
                    // reverse order. Per attribute, two entries are opened and then two popped.
                    // Per dimension, two are opened and two popped after the attribute loop, and
                    // this one is popped after all dimensions. Adding or removing a Log(..., true)
                    // needs a matching PopEntry change.
                    GlobalsRegistry.XmlLog.Log("Optimizing Dimensions", Utilities.LogType.Normal, true);
                    foreach (Dimension dimension in sdb.Dimensions)
                    {
                        GlobalsRegistry.XmlLog.Log("Optimizing dimension: " + dimension.Name, Utilities.LogType.Normal, true);
                        GlobalsRegistry.XmlLog.Log("Update estimated count (attributes)", Utilities.LogType.Normal, true);
                        foreach (DimensionAttribute attribute in dimension.Attributes)
                        {
                            GlobalsRegistry.XmlLog.Log("Optimizing Attribute: " + attribute.Name, Utilities.LogType.Normal, true);
                            string query = "";
                            string tablename = "";
                            // Each key column's binding is resolved to its data source view table
                            // and column. The table name comes from the DbTableName property of
                            // the first key column's table only, so later key columns add column
                            // names but never change the table queried.
                            foreach (DataItem di in attribute.KeyColumns)
                            {
                                ColumnBinding b = (ColumnBinding)di.Source;
                                System.Data.DataTable tbl = dimension.DataSourceView.Schema.Tables[b.TableID];
                                if (tablename == "")
                                {
                                    tablename = tbl.ExtendedProperties["DbTableName"].ToString();
                                    Console.WriteLine(tbl.ExtendedProperties["DbTableName"].ToString() + " " + dimension.Name + " " + attribute.Name);
                                }

                                System.Data.DataColumn col = tbl.Columns[b.ColumnID];
                                if (query != "")
                                {
                                    query += ",";
                                }
                                // A computed column contributes its SQL expression instead of a
                                // bracketed column name. With several key columns it is aliased as
                                // expr plus the column name, because every column of the derived
                                // table in the distinct subquery needs a name.
                                if (col.ExtendedProperties["ComputedColumnExpression"] != null)
                                {
                                    query += col.ExtendedProperties["ComputedColumnExpression"].ToString();
                                    if (attribute.KeyColumns.Count > 1)
                                    {
                                        query += " as expr" + col.ColumnName;
                                    }
                                }
                                else
                                {
                                    query += "[" + col.ExtendedProperties["DbColumnName"] + "]";
                                }
                            }

                            // With a single key the query is select count(distinct([Col])) from
                            // [Table]. A composite key is counted through a distinct subquery,
                            // because count(distinct ...) takes one expression. For example, key
                            // columns Year and Month on table Dates give select count(*) from
                            // (select distinct [Year],[Month] from [Dates]) as tmp.
                            if (attribute.KeyColumns.Count > 1)
                            {
                                query = "select count(*) from (select distinct " + query + " from [" + tablename + @"]) as tmp";
                            }
                            else
                            {
                                query = "select count(distinct(" + query + ")) from [" + tablename + "]";
                            }

                            GlobalsRegistry.XmlLog.Log("Attribute count query: " + query, Utilities.LogType.Normal, true);

                            // The first cell of the first row is unboxed as int, the type SQL
                            // Server's count returns.
                            int cnt = (int)smodb.ExecuteWithResults(query).Tables[0].Rows[0].ItemArray[0];
                            // A zero count is raised to 1, so an attribute over an empty table
                            // still gets a positive estimate.
                            if (cnt == 0)
                            {
                                cnt = 1;
                            }
                            attribute.EstimatedCount = cnt;

                            GlobalsRegistry.XmlLog.Log("Count: " + cnt.ToString(), Utilities.LogType.Normal);
                            GlobalsRegistry.XmlLog.PopEntry();
                            GlobalsRegistry.XmlLog.PopEntry();
                        }
                        // One dimension.Update after the attribute loop sends the new
                        // EstimatedCount of all its attributes to the server.
                        dimension.Update();
                        GlobalsRegistry.XmlLog.PopEntry();
                        GlobalsRegistry.XmlLog.PopEntry();
                    }
                    GlobalsRegistry.XmlLog.PopEntry();


                    GlobalsRegistry.XmlLog.Log("Update estimated rows/storage design (measure groups)", Utilities.LogType.Normal, true);

                    foreach (Cube cube in sdb.Cubes)
                    {
                        GlobalsRegistry.XmlLog.Log("Cube: " + cube.Name, Utilities.LogType.Normal, true);

                        foreach (MeasureGroup mg in cube.MeasureGroups)
                        {
                            GlobalsRegistry.XmlLog.Log("Storage design for: " + mg.Name, Utilities.LogType.Normal, true);

                            System.Data.DataSet ds = null;
                            string getrowsql;
                            // Row counts use only the first partition's source. A query binding is
                            // wrapped as select count(*) from (query) TMP. A table binding counts
                            // the rows of the table named by its DbTableName property.
                            if (mg.Partitions[0].Source is QueryBinding)
                            {
                                getrowsql = ((QueryBinding)mg.Partitions[0].Source).QueryDefinition;
                                getrowsql = "select count(*) from (" + getrowsql + ") TMP";
                            }
                            else
                            {
                                string itemname = cube.DataSourceView.Schema.Tables[((DsvTableBinding)mg.Partitions[0].Source).TableID].ExtendedProperties["DbTableName"].ToString();
                                getrowsql = "select count(*) from [" + itemname + "]";
                            }
                            GlobalsRegistry.XmlLog.Log("Row count query: " + getrowsql, Utilities.LogType.Normal, true);

                            ds = smodb.ExecuteWithResults(getrowsql);
                            int cnt = 1; // empty partitions exist
                            // If the query returns no row, or the cell cannot be unboxed as int,
                            // cnt stays 1. Unlike in the attribute loop, the cast failure is
                            // swallowed here.
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                try
                                {
                                    cnt = (int)ds.Tables[0].Rows[0].ItemArray[0];
                                }
                                catch (Exception)
                                {
                                }
                            }
                            if (cnt == 0)
                            {
                                cnt = 1;
                            }
                            // The estimate goes on the measure group, saved right away. It also
                            // goes on its first partition, whose value is sent by the partition
                            // update below when a design was attached, or with the cube update at
                            // the end of the cube loop.
                            mg.EstimatedRows = cnt;
                            mg.Update();

                            Partition pt = mg.Partitions[0];
                            pt.EstimatedRows = cnt;
                            GlobalsRegistry.XmlLog.Log("Rows: " + cnt.ToString(), Utilities.LogType.Normal);

                            // Detaching the partition from its current design first means no
                            // partition still references a design when all the designs are dropped
                            // below.
                            if (pt.AggregationDesign != null)
                            {
                                pt.AggregationDesignID = "";
                                pt.Update(UpdateOptions.AlterDependents);
                            }

                            // remove all aggregation designs
                            for (int l = mg.AggregationDesigns.Count - 1; l >= 0; l--)
                            {
                                // Designs are dropped from the last index down, so removing one
                                // does not shift the indexes still to be visited.
                                mg.AggregationDesigns[l].Drop();
                            }
                            // ExpandFull sends the measure group together with its child objects
                            // before the new design is added.
                            mg.Update(UpdateOptions.ExpandFull);

                            //------- set up aggregation design

                            AggregationDesign ad = new AggregationDesign();
                            // The new design is named after the measure group, for example Sales
                            // AggregationDesign. Its ID is that name made valid by the AMO
                            // utility. InitializeDesign prepares it for the repeated
                            // DesignAggregations calls.
                            ad = mg.AggregationDesigns.Add(mg.Name + " AggregationDesign", Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(mg.Name + " AggregationDesign", typeof(AggregationDesign)));
                            ad.InitializeDesign();

                            // Each DesignAggregations call adds aggregations and returns, in AMO's
                            // order, the optimization percentage, the storage estimate, the number
                            // of aggregations and whether designing has finished. The four
                            // variables here receive those values in that order.
                            double ExpectedCountReduction = 0;
                            double ExpectedPerformanceGain = 0;
                            long EstimatedAggregationRowCount = 0;
                            bool Permitted = false;
                            int minnumberofaggregates = 25;
                            int limit = 4; // random number...
                            int step = 20;
                            int upperlimit = 100;
                            int numloops = 0;
                            long lastaggcount = 0;

                            // we want to have at least 25 aggregates, too many and they will become useless
                            do
                            {
                                // After each call the loop keeps going while the count is under
                                // 100, or while optimization times (4 - (count - 100) / 20) is not
                                // below the count. The division is integer division, so the
                                // multiplier drops by one every 20 aggregations past 100. At 120
                                // aggregations and 30 percent, 30*3=90 < 120, so the loop stops.
                                // At exactly 100 and 30 percent, 120 is not below 100, so it
                                // continues.
                                ad.DesignAggregations(
                                    out ExpectedCountReduction,
                                    out ExpectedPerformanceGain,
                                    out EstimatedAggregationRowCount,
                                    out Permitted);
                                // if no aggregates are permitted or we have looped too many times
                                if (Permitted || numloops > 100) break;

                                // numloops counts consecutive calls in which the count did not
                                // rise above the best seen so far. It resets to 0 whenever the
                                // count grows, and more than 100 such calls ends the loop at the
                                // check above.
                                if (EstimatedAggregationRowCount <= lastaggcount)
                                {
                                    numloops++;
                                }
                                else
                                {
                                    lastaggcount = EstimatedAggregationRowCount;
                                    numloops = 0;
                                }

                                // This check stops early when there are more than 25 and fewer
                                // than 100 aggregations and the optimization times 4 is below the
                                // count. For example, 40 aggregations at 8 percent give 8*4=32 <
                                // 40, so the loop ends.
                                if (EstimatedAggregationRowCount > minnumberofaggregates && EstimatedAggregationRowCount < upperlimit && ExpectedCountReduction * limit < EstimatedAggregationRowCount)
                                {
                                    // break off when there are a reasonable number of aggregates already and more do not look feasible
                                    break;
                                }
                            } while (
                                EstimatedAggregationRowCount < upperlimit
                                || !(ExpectedCountReduction * (limit - (EstimatedAggregationRowCount - upperlimit) / step) < EstimatedAggregationRowCount));
                            // The annotation below stores the same optimization value rounded to a
                            // whole number by the # format, so 31.6 becomes 32.
                            GlobalsRegistry.XmlLog.Log("Aggregation optimization: " + ExpectedCountReduction.ToString("##.##0"), Utilities.LogType.Normal);
                            GlobalsRegistry.XmlLog.PopEntry();
                            GlobalsRegistry.XmlLog.PopEntry();
                            // The design is finalized before the first partition is pointed at its
                            // ID. That link is saved by the cube update at the end of the cube
                            // loop.
                            ad.FinalizeDesign();

                            //link the aggregation to the partition
                            mg.Partitions[0].AggregationDesignID = ad.ID;
                            // Clearing first leaves the partition with exactly one
                            // AggregationPercent annotation.
                            pt.Annotations.Clear();
                            pt.Annotations.Add("AggregationPercent", ExpectedCountReduction.ToString("#"));
                        }
                        GlobalsRegistry.XmlLog.PopEntry();
                        // ExpandFull sends the cube with its measure groups and partitions, saving
                        // the estimated rows, design links and annotations set in the loop.
                        cube.Update(UpdateOptions.ExpandFull);
                    }
                    GlobalsRegistry.XmlLog.PopEntry();
                    GlobalsRegistry.XmlLog.PopEntry();
                    GlobalsRegistry.XmlLog.PopEntry();
                }
                catch (Exception ex)
                {
                    // Any error after the Analysis Services connection, including a failing count
                    // query, ends the whole step at that point instead of skipping the object.
                    GlobalsRegistry.XmlLog.LogException("Error", ex);
                    Message = ex.Message;
                    ActionStatus = ActionStatus.Error;
                }
                finally
                {
                    if (server.Connected)
                    {
                        server.Disconnect();
                    }
                }
            }
            catch (Exception ex)
            {
                // This handler catches a failed Analysis Services connect or a failure getting the
                // SMO server.
                GlobalsRegistry.XmlLog.LogException("Error", ex);
                Message = ex.Message;
                ActionStatus = ActionStatus.Error;
            }
            finally
            {
                if (server.Connected)
                {
                    server.Disconnect();
                }
            }
            return ActionStatus;
        }
    }
    /// <summary>
    /// Fully processes the cube database. When an error looks retryable, it asks the user whether
    /// to try again, and it loops until success, a non-retryable error or a declined retry.
    /// </summary>
    public class ProcessCubeDatabaseRetry : IInstallAction
    {
        public ActionStatus Execute(out string message)
        {
            return InstProcessCubeDatabaseRetry(out message);
        }

        private ActionStatus InstProcessCubeDatabaseRetry(out string Message)
        {
            Server server = null;
            Message = "";
            bool TryAgain = true;
            ActionStatus ActionStatus = ActionStatus.Success;

            while (TryAgain)
            {
                // Message and status are reset at the start of every attempt, so a later success
                // does not return an earlier error text.
                Message = "";
                ActionStatus = ActionStatus.Success;
                try
                {
                    server = new Server();
                    server.Connect(Accelerator.Registry.ConnectionStringRegistry.Instance.CubeConnectionString);

                    Database sdb = server.Databases[GlobalsRegistry.Data.SsasDatabaseName];

                    // This error configuration is used only when the version name starts with the
                    // checked prefix, ignoring case. It sets a very high key error limit, converts
                    // key errors to the unknown member, and reports and continues past missing,
                    // duplicate and null keys, so bad keys do not stop processing.
                    ErrorConfiguration ec = new ErrorConfiguration();
                    ec.KeyErrorLimit = 999999999999L;
                    ec.KeyErrorLimitAction = KeyErrorLimitAction.StopLogging;
                    ec.KeyErrorAction = KeyErrorAction.ConvertToUnknown;
                    ec.KeyNotFound = ErrorOption.ReportAndContinue;
                    ec.KeyDuplicate = ErrorOption.ReportAndContinue;
                    ec.NullKeyConvertedToUnknown = ErrorOption.ReportAndContinue;
                    ec.NullKeyNotAllowed = ErrorOption.ReportAndContinue;
                    if (GlobalsRegistry.VersionName.StartsWith("lsbi", true, System.Globalization.CultureInfo.InvariantCulture))
                    {
                        sdb.Process(ProcessType.ProcessFull, ec);

                    }
                    else
                    {
                        sdb.Process(ProcessType.ProcessFull);
                    }

                    // A successful attempt leaves the loop here, and the finally still disconnects
                    // first.
                    break;
                }
                catch (Exception ex)
                {
                    // we need to catch exceptions, like the following:
                    // 2018-07-24: Failed to save modifications to the server. Error returned: 'OLE DB provider "SQLNCLI11" for linked server "(null)" returned message "Invalid authorization specification".
                    Message = ex.Message;
                    ActionStatus = ActionStatus.Error;
                    // Only messages judged retryable open the retry dialog, which shows the
                    // Analysis Services logon account, a heading and the exception text. A Yes
                    // answer loops for another attempt. The error is logged only when the user
                    // declines or the error is not retryable.
                    if (IsProcessingErrorRetryable(Message))
                    {
                        string caption = Translator.TranslateUI("error");
                        caption += " - ";
                        caption += Translator.TranslateUI("InstProcessCubeDatabase");

                        System.Collections.Generic.List<string> MessageList = new System.Collections.Generic.List<string>();
                        MessageList.Add(string.Format(Translator.TranslateUI("warningASServiceLogonAccount"), GlobalsRegistry.Instance.GetASLogonAccount()));
                        MessageList.Add(Translator.TranslateUI("ClmInstallationMessage") + ":");
                        MessageList.Add(ex.Message);
                        Accelerator.Pages.UIForms.RetryDialog msgBox = new Accelerator.Pages.UIForms.RetryDialog(caption, MessageList);

                        if (msgBox.ShowDialog() == DialogResult.Yes)
                        {
                            TryAgain = true;
                        }
                        else
                        {
                            GlobalsRegistry.XmlLog.LogException("Error", ex);
                            TryAgain = false;
                        }
                    }
                    else
                    {
                        GlobalsRegistry.XmlLog.LogException("Error", ex);
                        TryAgain = false;
                    }
                }
                finally
                {
                    // Each attempt creates and connects its own Server and disconnects it before
                    // the next attempt.
                    server.Disconnect();
                }

                // After a successful attempt the loop ends. After an error, TryAgain holds the
                // choice made above.
                if (ActionStatus == ActionStatus.Success)
                {
                    TryAgain = false;
                }
            }
            return ActionStatus;
        }

        /// <summary>
        /// A message counts as retryable when, ignoring case, it mentions both ole db and odbc, and
        /// it also contains 28000 or 42000 exactly. A text with odbc and 28000 but no ole db
        /// returns false.
        /// </summary>
        private bool IsProcessingErrorRetryable(string message)
        {
            /* 
           OLE DB provider "SQLNCLI11" for linked server "(null)" returned message "Invalid authorization specification".
           OLE DB error: OLE DB or ODBC error: Invalid authorization specification; 
           
           OLE DB provider "SQLNCLI11" for linked server "(null)" returned message "Adaptive Server connection failed". 
           OLE DB error: OLE DB or ODBC error: Adaptive Server connection failed; 
           */
            if (message.ToLower().Contains("ole db") && message.ToLower().Contains("odbc") && message.Contains("28000"))
                return true;
            if (message.ToLower().Contains("ole db") && message.ToLower().Contains("odbc") && message.Contains("42000"))
                return true;
            return false;
        }
    }
    /// <summary>
    /// Restores each cube database listed in the configuration XML from its own backup file. Once
    /// every restore has succeeded, it adds the role to each database.
    /// </summary>
    public class RestoreMultipleCubeDatabases : IInstallAction
    {
        public ActionStatus Execute(out string message)
        {
            return InstRestoreMultipleCubeDatabases(out message);
        }

        private ActionStatus InstRestoreMultipleCubeDatabases(out string Message)
        {
            ActionStatus ActionStatus = ActionStatus.Success;
            Message = "";
            XmlDocument doc = new XmlDocument();
            // The list comes from the accelerator/databases/database elements of Accelerator.xml,
            // found through the cascading folder. Each element needs name and filename attributes.
            // The file is loaded before the try, so a load failure throws out of this method.
            doc.Load(CascadingFolder.Instance.GetFile("Accelerator.xml").FullName);
            XmlNodeList list = doc.SelectNodes("accelerator/databases/database");

            try
            {
                foreach (XmlNode node in list)
                {
                    // Each element gets its own connection and is handled in turn: copy the
                    // backup, drop any old database, restore, disconnect and delete the copy.
                    GlobalsRegistry.XmlLog.Log("Restoring Cube Database into: " + node.Attributes["name"].Value.ToString(), Utilities.LogType.Normal);

                    Server server = new Server();
                    server.Connect(Accelerator.Registry.ConnectionStringRegistry.Instance.CubeConnectionString);
                    FileInfo file;
                    try
                    {

                    string backupdir = server.ServerProperties["BackupDir"].Value;
                    file = new FileInfo(System.IO.Path.Combine(backupdir, node.Attributes["filename"].Value.ToString()));
                    int count = 0;
                    // The copy gets a free name in the server's BackupDir: Name.abf, then
                    // Name0.abf, Name1.abf and so on. For example, if Sales.abf and Sales0.abf
                    // exist, the copy becomes Sales1.abf.
                    while (file.Exists) //make unique filenames
                    {
                        file = new FileInfo(System.IO.Path.Combine(backupdir, node.Attributes["filename"].Value.ToString().Replace(".abf", "") + count.ToString() + ".abf"));
                        count++;
                    }

                    FileInfo bcpfile = new FileInfo(CascadingFolder.Instance.GetFile(node.Attributes["filename"].Value.ToString()).FullName);
                    // The source backup, found through the cascading folder by its filename
                    // attribute, is copied to that free path. Any existing database with the
                    // element's name is dropped before the restore.
                    bcpfile.CopyTo(file.FullName, true);
                        if (server.Databases.ContainsName(node.Attributes["name"].Value.ToString()))
                        {
                            server.Databases.GetByName(node.Attributes["name"].Value.ToString()).Drop();
                        }
                        server.Restore(file.FullName, node.Attributes["name"].Value.ToString(), true);
                    }
                    finally
                    {
                        server.Disconnect();
                    }
                    // Refresh re-reads the file state before the temporary copy is deleted. When
                    // the restore throws, the exception leaves the loop after the disconnect and
                    // this cleanup does not run.
                    file.Refresh();
                    if (file.Exists)
                    {
                        file.Delete();
                    }
                    ActionStatus = ActionStatus.Success;
                }
            }
            catch (Exception ex)
            {
                // The first failing database stops the loop. Databases restored earlier stay in
                // place, but no roles are created for any of them.
                GlobalsRegistry.XmlLog.LogException("Error", ex);
                Message = ex.Message;
                ActionStatus = ActionStatus.Error;
            }

            // Roles are added only after every listed database restored. CreateRole reports
            // nothing, so role failures never change the returned status.
            if (ActionStatus == ActionStatus.Success)
            {
                foreach (XmlNode node in list)
                {
                    CreateRole(node.Attributes["name"].Value.ToString());
                }
            }
            return ActionStatus;
        }

        /// <summary>
        /// Adds a role with read, read-definition and administer rights on the database and read on
        /// every cube. Its member is the account from the ANTServerLogonAccount setting. Any
        /// failure in these steps is swallowed.
        /// </summary>
        private void CreateRole(string DatabaseName)
        {
            Server server = new Server();
            server.Connect(Accelerator.Registry.ConnectionStringRegistry.Instance.CubeConnectionString);

            try
            {
                Database db = server.Databases[DatabaseName];
                string asLogonAccount = Accelerator.MELMETIX_Settings.MELMETIXSuiteSettings.Instance.ANTServerLogonAccount;
                string transLogonAccount;
                // Built-in service accounts are translated to their local names through the
                // well-known SIDs: S-1-5-18 for LocalSystem, S-1-5-20 for NetworkService and
                // S-1-5-19 for LocalService. This way the name the system reports for that account
                // is used.
                if (asLogonAccount == "LocalSystem")
                {
                    SecurityIdentifier source = new SecurityIdentifier("S-1-5-18");
                    transLogonAccount = ((NTAccount)source.Translate(typeof(NTAccount))).Value.ToString();
                }
                else if (asLogonAccount.Contains("\\NetworkService"))
                {
                    SecurityIdentifier source = new SecurityIdentifier("S-1-5-20");
                    transLogonAccount = ((NTAccount)source.Translate(typeof(NTAccount))).Value.ToString();
                }
                else if (asLogonAccount.Contains("\\LocalService"))
                {
                    SecurityIdentifier source = new SecurityIdentifier("S-1-5-19");
                    transLogonAccount = ((NTAccount)source.Translate(typeof(NTAccount))).Value.ToString();
                }
                else if (asLogonAccount.StartsWith(".", true, System.Globalization.CultureInfo.InvariantCulture))
                {
                    // A name starting with a dot, such as .\svcuser, becomes MACHINE\svcuser using
                    // this computer's name. Any other name is used as given.
                    transLogonAccount = System.Environment.MachineName + "\\";
                    transLogonAccount += asLogonAccount.Substring(1).TrimStart('\\');
                }
                else
                {
                    transLogonAccount = asLogonAccount;
                }

                // The role is saved before the permissions are added, so its ID is known on the
                // server. Each permission is saved with its own Update, and the member is added
                // last with a second role update.
                Role role = db.Roles.Add("MELMETIX");
                role.Update();
                DatabasePermission dbp = db.DatabasePermissions.Add(role.ID);
                dbp.Read = ReadAccess.Allowed;
                dbp.ReadDefinition = ReadDefinitionAccess.Allowed;
                dbp.Administer = true;
                dbp.Update();
                foreach (Cube cube in db.Cubes)
                {
                    CubePermission cubep = cube.CubePermissions.Add(role.ID);
                    cubep.Read = ReadAccess.Allowed;
                    cubep.Update();
                }

                role.Members.Add(new RoleMember(transLogonAccount));
                role.Update();
            }
            catch (Exception)
            {

                //no MDX MELMETIX cube permission 
            }
            finally
            {
                server.Disconnect();
            }

        }
    }
    /// <summary>
    /// Restores the single cube database from CubeDatabase.abf, found through the cascading folder,
    /// under SsasDatabaseName. On success it adds the role to that database.
    /// </summary>
    public class RestoreCubeDatabase : IInstallAction
    {
        public ActionStatus Execute(out string message)
        {
            return InstRestoreCubeDatabase(out message);
        }
    
        private ActionStatus InstRestoreCubeDatabase(out string Message)
        {
            ActionStatus ActionStatus = ActionStatus.Success;
            Message = "";
            try
            {
                GlobalsRegistry.XmlLog.Log("Restoring Cube Database into: " + GlobalsRegistry.Data.SsasDatabaseName, Utilities.LogType.Normal);

                Server server = new Server();
                server.Connect(Accelerator.Registry.ConnectionStringRegistry.Instance.CubeConnectionString);
                FileInfo file;
                try
                {

                string backupdir = server.ServerProperties["BackupDir"].Value;
                file = new FileInfo(System.IO.Path.Combine(backupdir, "CubeDatabase.abf"));
                int count = 0;
                // This uses the same free-name search as the multi-database restore:
                // CubeDatabase.abf, then CubeDatabase0.abf, CubeDatabase1.abf and so on.
                while (file.Exists) //make unique filenames
                {
                    file = new FileInfo(System.IO.Path.Combine(backupdir, "CubeDatabase" + count.ToString() + ".abf"));
                    count++;
                }


                FileInfo bcpfile = new FileInfo(CascadingFolder.Instance.GetFile("CubeDatabase.abf").FullName);
                bcpfile.CopyTo(file.FullName, true);
                    if (server.Databases.ContainsName(GlobalsRegistry.Data.SsasDatabaseName))
                    {
                        server.Databases.GetByName(GlobalsRegistry.Data.SsasDatabaseName).Drop();
                    }
                    // An existing database with the target name is dropped before the restore.
                    server.Restore(file.FullName, GlobalsRegistry.Data.SsasDatabaseName, true);
                }
                finally
                {
                    server.Disconnect();
                }
                // The temporary copy in BackupDir is removed after disconnecting. A failed restore
                // skips this step and is returned as Error.
                file.Refresh();
                if (file.Exists)
                {
                    file.Delete();
                }
                ActionStatus = ActionStatus.Success;
            }
            catch (Exception ex)
            {
                GlobalsRegistry.XmlLog.LogException("Error", ex);
                Message = ex.Message;
                ActionStatus = ActionStatus.Error;
            }
            // CreateRole swallows its own errors, so they never change the result returned here.
            if (ActionStatus == ActionStatus.Success)
            {
                CreateRole(GlobalsRegistry.Data.SsasDatabaseName);
            }
            return ActionStatus;
        }

        /// <summary>
        /// This uses the same role setup and account translation as
        /// RestoreMultipleCubeDatabases.CreateRole.
        /// </summary>
        private void CreateRole(string DatabaseName)
        {
            //CREATE ROLE 
            Server server = new Server();
            server.Connect(Accelerator.Registry.ConnectionStringRegistry.Instance.CubeConnectionString);
            try
            {
                Database db = server.Databases[DatabaseName];
                string asLogonAccount = MELMETIX_Settings.MELMETIXSuiteSettings.Instance.ANTServerLogonAccount;
                string transLogonAccount;
                    if (asLogonAccount == "LocalSystem")
                    {
                        SecurityIdentifier source = new SecurityIdentifier("S-1-5-18");
                        transLogonAccount = ((NTAccount)source.Translate(typeof(NTAccount))).Value.ToString();
                    }
                    else if (asLogonAccount.Contains("\\NetworkService"))
                    {
                        SecurityIdentifier source = new SecurityIdentifier("S-1-5-20");
                        transLogonAccount = ((NTAccount)source.Translate(typeof(NTAccount))).Value.ToString();
                    }
                    else if (asLogonAccount.Contains(@"\LocalService"))
                    {
                        SecurityIdentifier source = new SecurityIdentifier("S-1-5-19");
                        transLogonAccount = ((NTAccount)source.Translate(typeof(NTAccount))).Value.ToString();
                    }
                    else if (asLogonAccount.StartsWith("."))
                    {
                        transLogonAccount = System.Environment.MachineName + "\\";
                        transLogonAccount +=  asLogonAccount.Substring(1).TrimStart('\\');
                    }
                    else
                    {
                        transLogonAccount = asLogonAccount;
                    }


                Role role = db.Roles.Add("MELMETIX");
                role.Update();
                DatabasePermission dbp = db.DatabasePermissions.Add(role.ID);
                dbp.Read = ReadAccess.Allowed;
                dbp.ReadDefinition = ReadDefinitionAccess.Allowed;
                dbp.Administer = true;
                dbp.Update();
                foreach (Cube cube in db.Cubes)
                {
                    CubePermission cubep = cube.CubePermissions.Add(role.ID);
                    cubep.Read = ReadAccess.Allowed;
                    cubep.Update();
                }

                role.Members.Add(new RoleMember(transLogonAccount));
                role.Update();
            }
            catch (Exception)
            {

                //no MDX MELMETIX cube permission 
            }
            finally
            {
                server.Disconnect();
            }
            
        }
    }
}
