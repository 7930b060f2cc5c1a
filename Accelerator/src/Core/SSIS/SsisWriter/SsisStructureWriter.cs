/*
 * Builds the control-flow and data-flow structure of SSIS packages through the SSIS runtime and
 * pipeline object models, using a single shared instance. Container helpers add sequences and
 * foreach loops, and task helpers add Execute SQL, Data Flow and Execute Package tasks to a
 * package, sequence or loop. The larger builders combine these: they take connections from
 * SSISWrapperFacade, read settings from the registries, and wire OLE DB sources to OLE DB or
 * Recordset destinations. Pipeline components are configured in a fixed order: instantiate,
 * provide properties, set properties, refresh metadata against the connection, attach the path,
 * then select input columns.
 */
using System;
using System.Collections.Generic;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Tasks.ExecutePackageTask;
using Accelerator.Registry;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.SSIS.Repository;
using System.Windows.Forms;
using Accelerator.Core.SSIS.Wrapper;

namespace Accelerator.Core.SSIS.SsisWriter
{
    /// <summary>
    /// Holds no per-call state, so the one shared instance can be used by all callers. Each created
    /// object is owned by the package or container it was added to.
    /// </summary>
    public class SsisStructureWriter
    {
        private static SsisStructureWriter instance;

        private SsisStructureWriter() { }

        /// <summary>
        /// The static constructor runs once, before the first access to Instance. That makes the
        /// shared instance available without locking.
        /// </summary>
        static SsisStructureWriter()
        {
            instance = new SsisStructureWriter();
        }

        public static SsisStructureWriter Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Adds a Sequence container directly under the package and names it with the title as
        /// given. The cast is needed because Executables.Add returns a plain Executable.
        /// </summary>
        public Microsoft.SqlServer.Dts.Runtime.Sequence CreateSequence(string title, Microsoft.SqlServer.Dts.Runtime.Package package)
        {
            Microsoft.SqlServer.Dts.Runtime.Sequence _sequence = (Microsoft.SqlServer.Dts.Runtime.Sequence)package.Executables.Add("STOCK:Sequence");
            _sequence.Name = title;
            return _sequence;
        }

        /// <summary>
        /// Nested overload that adds the new Sequence inside an existing sequence instead of at
        /// package level.
        /// </summary>
        public Microsoft.SqlServer.Dts.Runtime.Sequence CreateSequence(string title, Microsoft.SqlServer.Dts.Runtime.Sequence sequence)
        {
            Microsoft.SqlServer.Dts.Runtime.Sequence _sequence = (Microsoft.SqlServer.Dts.Runtime.Sequence)sequence.Executables.Add("STOCK:Sequence");
            _sequence.Name = title;
            return _sequence;
        }

        /// <summary>
        /// Unlike sequences, loop names go through MakeSafeSSISComponentName, so the stored Name
        /// can differ from the title passed in.
        /// </summary>
        public ForEachLoop CreateForEachLoop(Sequence sequence, string title)
        {
            ForEachLoop _loop = (Microsoft.SqlServer.Dts.Runtime.ForEachLoop)sequence.Executables.Add("STOCK:FOREACHLOOP");
            _loop.Name = SsisPackageUtilities.MakeSafeSSISComponentName(title);
            return _loop;
        }

        public ForEachLoop CreateForEachLoop(Package package, string title)
        {
            ForEachLoop _loop = (Microsoft.SqlServer.Dts.Runtime.ForEachLoop)package.Executables.Add("STOCK:FOREACHLOOP");
            _loop.Name = SsisPackageUtilities.MakeSafeSSISComponentName(title);
            return _loop;
        }

        /// <summary>
        /// Adds two writable User variables to the package, ParentDataAreaID and ParentPartitionID,
        /// holding the first registered company's Code and PartitionID as strings. It expects
        /// CompanyRegistry to hold at least one company.
        /// </summary>
        public void CreateD365FOCloudElements(Package package)
        {
            AcceleratorCompany company = CompanyRegistry.Instance.Companies[0];
            package.Variables.Add("ParentDataAreaID", false, "User", Convert.ToString(company.Code));
            package.Variables.Add("ParentPartitionID", false, "User", Convert.ToString(company.PartitionID));
        }

        /// <summary>
        /// Adds the cleanup SQL task only when internal transformations exist. Otherwise it adds
        /// nothing to the container and returns null, so callers must handle a null result.
        /// </summary>
        public TaskHost CreateDynamicsGPCompanyDeletionTask(Package package, Sequence container)
        {
            TaskHost _sqlTask = null;
            if (SsisTransformationRepository.Instance.InternalTransformations.Count > 0)
            {
                _sqlTask = CreateSQLTask(container, "Remove data for deleted companies");
                // The connection is created on the package, not the container, because the task
                // refers to it only by name.
                ConnectionManager connection = SSISWrapperFacade.Instance.CreateDestinationConnection(GlobalsRegistry.Data.SsisTargetConnectionName, package);
                ExecuteSQLTask task = (ExecuteSQLTask)_sqlTask.InnerObject;
                task.Connection = connection.Name;
                task.SqlStatementSourceType = Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.SqlStatementSourceType.DirectInput;
                string _sql = "";
                foreach (ModelTransformation t in SsisTransformationRepository.Instance.InternalTransformations)
                {
                    // Joins the statements with a newline, so the first statement has no leading
                    // newline.
                    if (_sql != "")
                        _sql += "\n";
                    // For target table T, company table C and id column I, this produces "delete
                    // from [T] where not exists (select [I] from [C] where [T].[I] = [C].[I])"
                    // followed by a go line. Rows whose company id no longer appears in the
                    // company table are removed.
                    _sql += string.Format("delete from [{0}] where not exists (select [{1}] from [{2}] where [{3}].[{4}] = [{5}].[{6}])\ngo",
                                                                            t.TargetTable.Name,
                                                                            AcceleratorRegistry.Instance.CompanyIdColumnName,
                                                                            AcceleratorRegistry.Instance.CompanyTableName,
                                                                            t.TargetTable.Name,
                                                                            AcceleratorRegistry.Instance.CompanyIdColumnName,
                                                                            AcceleratorRegistry.Instance.CompanyTableName,
                                                                            AcceleratorRegistry.Instance.CompanyIdColumnName);
                }
                task.SqlStatementSource = _sql;
            }
            return _sqlTask;
        }

        /// <summary>
        /// Builds a data flow that copies the company list from the SY01500 table on the "GP
        /// System" connection into the company table on the target connection. Column mapping is
        /// matched by name between the query aliases and the destination table.
        /// </summary>
        public TaskHost CreateDynamicsGPCompanyLoadFlow(Package package, Sequence container)
        {
            TaskHost _task = CreateDataFlowTask(container, "Read Companies");
            MainPipe _pipe = (MainPipe)_task.InnerObject;

            IDTSComponentMetaData90 _source = _pipe.ComponentMetaDataCollection.New();
            IDTSComponentMetaData90 _destination = _pipe.ComponentMetaDataCollection.New();

            // Chooses the OLE DB source and destination class IDs that match the configured SQL
            // Server version, from suffix .1 for 2005 up to .7 for 2019. Any unlisted version
            // falls back to the .1 IDs.
            switch (AcceleratorRegistry.Instance.PlatformVersion)
            {
                case SqlServerVersion.SqlServer2005:
                    _source.ComponentClassID = "DTSAdapter.OLEDBSource.1";
                    _destination.ComponentClassID = "DTSAdapter.OLEDBDestination.1";
                    break;
                case SqlServerVersion.SqlServer2008:
                    _source.ComponentClassID = "DTSAdapter.OLEDBSource.2";
                    _destination.ComponentClassID = "DTSAdapter.OLEDBDestination.2";
                    break;
                case SqlServerVersion.SqlServer2012:
                    _source.ComponentClassID = "DTSAdapter.OLEDBSource.3";
                    _destination.ComponentClassID = "DTSAdapter.OLEDBDestination.3";
                    break;
                case SqlServerVersion.SqlServer2014:
                    _source.ComponentClassID = "DTSAdapter.OLEDBSource.4";
                    _destination.ComponentClassID = "DTSAdapter.OLEDBDestination.4";
                    break;
                case SqlServerVersion.SqlServer2016:
                    _source.ComponentClassID = "DTSAdapter.OLEDBSource.5";
                    _destination.ComponentClassID = "DTSAdapter.OLEDBDestination.5";
                    break;
                case SqlServerVersion.SqlServer2017:
                    _source.ComponentClassID = "DTSAdapter.OLEDBSource.6";
                    _destination.ComponentClassID = "DTSAdapter.OLEDBDestination.6";
                    break;
                case SqlServerVersion.SqlServer2019:
                    _source.ComponentClassID = "DTSAdapter.OLEDBSource.7";
                    _destination.ComponentClassID = "DTSAdapter.OLEDBDestination.7";
                    break;
                default:
                    _source.ComponentClassID = "DTSAdapter.OLEDBSource.1";
                    _destination.ComponentClassID = "DTSAdapter.OLEDBDestination.1";
                    break;
            }
            // ProvideComponentProperties must run before any SetComponentProperty call. It creates
            // the properties and the runtime connection slot used at index 0 below.
            CManagedComponentWrapper _srcInstance = _source.Instantiate();
            _srcInstance.ProvideComponentProperties();

            ConnectionManager sysConnection = SSISWrapperFacade.Instance.CreateSystemConnection("GP System", package);
            // Both the ID and the converted connection manager are set. The ID is what is stored
            // in the package, and the object is needed for the metadata refresh below.
            _source.RuntimeConnectionCollection[0].ConnectionManagerID = sysConnection.ID;
            _source.RuntimeConnectionCollection[0].ConnectionManager
                    = DtsConvert.ToConnectionManager90(sysConnection);

            // External metadata is not validated for the source, while the destination below turns
            // it on.
            _source.ValidateExternalMetadata = false;
            _source.Name = "SY01500";
            _srcInstance.SetComponentProperty("AccessMode", 2);
            // The aliases wCompany, wCompanyName and wDatabaseName become the output column names,
            // which later match destination columns by name. Names are trimmed and cast to
            // nvarchar(250).
            string _sql = "select cast([CMPANYID] as int) as wCompany, cast(ltrim(rtrim([CMPNYNAM])) as nvarchar(250)) as wCompanyName, cast(ltrim(rtrim([INTERID])) as nvarchar(250)) as wDatabaseName from [SY01500]";
            // With a fixed company list, a filter is appended. For example, companies with Ids 1
            // and 3 give " where [CMPANYID] in (1,3)". In dynamic mode every row of SY01500 is
            // read.
            if (!CompanyRegistry.Instance.DynamicCompanies)
            {
                _sql += " where [CMPANYID] in (";
                string _companyList = "";
                foreach (AcceleratorCompany c in CompanyRegistry.Instance.Companies)
                {
                    _companyList += _companyList != "" ? "," : "";
                    _companyList += c.Id.ToString();
                }
                _sql += _companyList;
                _sql += ")";
            }
            _srcInstance.SetComponentProperty("SqlCommand", _sql);

            // Metadata is refreshed after SqlCommand is set, so the source's output columns come
            // from the final query. Connections are released right after.
            _srcInstance.AcquireConnections(null);
            _srcInstance.ReinitializeMetaData();
            _srcInstance.ReleaseConnections();

            CManagedComponentWrapper _dstInstance = _destination.Instantiate();
            _dstInstance.ProvideComponentProperties();

            ConnectionManager targerConnection = SSISWrapperFacade.Instance.CreateDestinationConnection(GlobalsRegistry.Data.SsisTargetConnectionName, package);
            _destination.RuntimeConnectionCollection[0].ConnectionManagerID = targerConnection.ID;
            _destination.RuntimeConnectionCollection[0].ConnectionManager
                    = DtsConvert.ToConnectionManager90(targerConnection);

            _destination.ValidateExternalMetadata = true;
            _destination.Name = AcceleratorRegistry.Instance.CompanyTableName;
            // The rows are written to [dbo].[wdCompany], which is also the table the DynamicsGP
            // recordset query reads from.
            _dstInstance.SetComponentProperty("OpenRowset", "[dbo].[wdCompany]");
            _dstInstance.SetComponentProperty("FastLoadKeepIdentity", false);
            _dstInstance.SetComponentProperty("FastLoadKeepNulls", false);
            _dstInstance.SetComponentProperty("FastLoadMaxInsertCommitSize", 0);
            _dstInstance.SetComponentProperty("AccessMode", 3);

            // The path must be attached before GetVirtualInput, so the virtual input exposes the
            // source's output columns.
            _pipe.PathCollection.New().AttachPathAndPropagateNotifications(_source.OutputCollection[0], _destination.InputCollection[0]);
            IDTSInput90 _input = _destination.InputCollection[0];
            IDTSVirtualInput90 _vInput = _input.GetVirtualInput();

            // ReinitializeMetaData with the connection held loads the destination table's columns
            // into the external metadata collection, which is used by the matching loop below.
            _dstInstance.AcquireConnections(null);
            _dstInstance.ReinitializeMetaData();
            _dstInstance.ReleaseConnections();
            // Marks every upstream column read-only, which adds each one to the destination's
            // input column collection.
            foreach (IDTSVirtualInputColumn90 vColumn in _vInput.VirtualInputColumnCollection)
            {
                _dstInstance.SetUsageType(_input.ID, _vInput, vColumn.LineageID, DTSUsageType.UT_READONLY);
            }

            //!!! important to update external metadata columns with target table METADATA
            foreach (IDTSInputColumn90 inputCol in _input.InputColumnCollection)
            {
                // Uses a case-insensitive name comparison and stops at the first match. An input
                // column with no same-named table column is left unmapped.
                foreach (IDTSExternalMetadataColumn90 col in _input.ExternalMetadataColumnCollection)
                {
                    if (string.Compare(col.Name, inputCol.Name, true) == 0)
                    {
                        inputCol.ExternalMetadataColumnID = col.ID;
                        break;
                    }
                }
            }
            return _task;
        }

        /// <summary>
        /// Builds a data flow that reads a list from the target database into an Object variable,
        /// for later looping. The mode chooses the variable, task name, query and recordset name.
        /// </summary>
        public TaskHost CreateRecordSetLoadFlow(Package package, DtsContainer container, RecordSetMode mode)
        {
            TaskHost _task = null;
            if (mode == RecordSetMode.DynamicsGP)
            {
                package.Variables.Add("CompanyRecordSet", false, "User", new object());
                package.Variables.Add("DatabaseName", false, "User", CompanyRegistry.Instance.Companies[0].DatabaseName);
                _task = CreateDataFlowTask(container, "Create companies loop list");
            }
            else if (mode == RecordSetMode.D365FOCloudDataAreaList)
            {
                package.Variables.Add("DataAreaList", false, "User", new object());
                _task = CreateDataFlowTask(container, "Populate DataArea List");
            }
            else if (mode == RecordSetMode.D365FOCloudDataAreaPartitionList)
            {
                package.Variables.Add("DataAreaPartitionList", false, "User", new object());
                _task = CreateDataFlowTask(container, "Populate DataArea List from Partitions");
            }
                
            // The code below assumes one of the three modes set _task.
            MainPipe _pipe = (MainPipe)_task.InnerObject;

            IDTSComponentMetaData90 _source = _pipe.ComponentMetaDataCollection.New();
            IDTSComponentMetaData90 _recordset = _pipe.ComponentMetaDataCollection.New();

            // Uses the same version-to-suffix mapping as the company load flow, but with the
            // Recordset destination in place of the OLE DB destination.
            switch (AcceleratorRegistry.Instance.PlatformVersion)
            {
                case SqlServerVersion.SqlServer2005:
                    _source.ComponentClassID = "DTSAdapter.OLEDBSource.1";
                    _recordset.ComponentClassID = "DTSAdapter.RecordsetDestination.1";
                    break;
                case SqlServerVersion.SqlServer2008:
                    _source.ComponentClassID = "DTSAdapter.OLEDBSource.2";
                    _recordset.ComponentClassID = "DTSAdapter.RecordsetDestination.2";
                    break;
                case SqlServerVersion.SqlServer2012:
                    _source.ComponentClassID = "DTSAdapter.OLEDBSource.3";
                    _recordset.ComponentClassID = "DTSAdapter.RecordsetDestination.3";
                    break;
                case SqlServerVersion.SqlServer2014:
                    _source.ComponentClassID = "DTSAdapter.OLEDBSource.4";
                    _recordset.ComponentClassID = "DTSAdapter.RecordsetDestination.4";
                    break;
                case SqlServerVersion.SqlServer2016:
                    _source.ComponentClassID = "DTSAdapter.OLEDBSource.5";
                    _recordset.ComponentClassID = "DTSAdapter.RecordsetDestination.5";
                    break;
                case SqlServerVersion.SqlServer2017:
                    _source.ComponentClassID = "DTSAdapter.OLEDBSource.6";
                    _recordset.ComponentClassID = "DTSAdapter.RecordsetDestination.6";
                    break;
                case SqlServerVersion.SqlServer2019:
                    _source.ComponentClassID = "DTSAdapter.OLEDBSource.7";
                    _recordset.ComponentClassID = "DTSAdapter.RecordsetDestination.7";
                    break;
                default:
                    _source.ComponentClassID = "DTSAdapter.OLEDBSource.1";
                    _recordset.ComponentClassID = "DTSAdapter.RecordsetDestination.1";
                    break;
            }

            CManagedComponentWrapper _srcInstance = _source.Instantiate();
            _srcInstance.ProvideComponentProperties();

            // Every mode reads from the target connection, including the DynamicsGP mode, which
            // reads the wdCompany table filled by the company load flow.
            ConnectionManager targerConnection = SSISWrapperFacade.Instance.CreateDestinationConnection(GlobalsRegistry.Data.SsisTargetConnectionName, package);
            _source.RuntimeConnectionCollection[0].ConnectionManagerID = targerConnection.ID;
            _source.RuntimeConnectionCollection[0].ConnectionManager
                    = DtsConvert.ToConnectionManager90(targerConnection);

            _source.ValidateExternalMetadata = false;
            _srcInstance.SetComponentProperty("AccessMode", 2);
            if (mode == RecordSetMode.DynamicsGP)
            {
                _srcInstance.SetComponentProperty("SqlCommand",
                        "select [wCompany],[wCompanyName],[wDatabaseName] from [wdCompany]");
                _source.Name = AcceleratorRegistry.Instance.CompanyTableName;
            }
            else if (mode == RecordSetMode.D365FOCloudDataAreaList)
            {
                // Distinct data area IDs produce a single DataAreaID column.
                _srcInstance.SetComponentProperty("SqlCommand", "select distinct [ID] as DataAreaID from [dDataArea]");
            }
            else if (mode == RecordSetMode.D365FOCloudDataAreaPartitionList)
            {
                // Produces one row per partition with its largest data area ID. The partition is
                // cast to nvarchar(100).
                _srcInstance.SetComponentProperty("SqlCommand", "select max([ID]) as [DataAreaID],cast([Partition] as nvarchar(100)) as [Partition] from [dDataArea] group by [Partition]");
            }

            _srcInstance.AcquireConnections(null);
            _srcInstance.ReinitializeMetaData();
            _srcInstance.ReleaseConnections();

            CManagedComponentWrapper _destInstance = _recordset.Instantiate();
            _destInstance.ProvideComponentProperties();
            if (mode == RecordSetMode.DynamicsGP)
            {
                _recordset.Name = "Company Recordset";
                // VariableName must be the namespaced name of the variable added above, so the
                // recordset is stored where later steps look for it.
                _destInstance.SetComponentProperty("VariableName", "User::CompanyRecordSet");
            }
            else if (mode == RecordSetMode.D365FOCloudDataAreaList)
            {
                _recordset.Name = "DataAreaID Recordset";
                _destInstance.SetComponentProperty("VariableName", "User::DataAreaList");
            }
            else if (mode == RecordSetMode.D365FOCloudDataAreaPartitionList)
            {
                _recordset.Name = "DataAreaID Recordset from Partitions";
                _destInstance.SetComponentProperty("VariableName", "User::DataAreaPartitionList");
            }

            // The path is attached before the virtual input is read, for the same reason as in the
            // company flow.
            _pipe.PathCollection.New().AttachPathAndPropagateNotifications(_source.OutputCollection[0], _recordset.InputCollection[0]);
            IDTSInput90 _input = _recordset.InputCollection[0];
            IDTSVirtualInput90 _vInput = _input.GetVirtualInput();

            // The Recordset destination writes to a variable, so no connections are acquired
            // around this refresh.
            _destInstance.ReinitializeMetaData();
            // Every source column is selected read-only, so the recordset holds all query columns
            // in source order.
            foreach (IDTSVirtualInputColumn90 vColumn in _vInput.VirtualInputColumnCollection)
            {
                _destInstance.SetUsageType(_input.ID, _vInput, vColumn.LineageID, DTSUsageType.UT_READONLY);
            }
            return _task;
        }

        public TaskHost CreateFileReadTask(Package package, DtsContainer container, string path, string message)
        {
            return null;
        }

        public TaskHost CreateSQLTask(ForEachLoop parent, string title)
        {
            // These two-argument overloads pass an empty description to the three-argument forms.
            return CreateSQLTask(parent, title, "");
        }

        public TaskHost CreateSQLTask(Sequence parent, string title)
        {
            return CreateSQLTask(parent, title, "");
        }

        public TaskHost CreateSQLTask(ForEachLoop parent, string title, string description)
        {
            // Only the name is set on the task. The caller configures the connection and SQL
            // statement through InnerObject, as the deletion task does.
            TaskHost _t = (TaskHost)parent.Executables.Add("STOCK:SQLTask");
            _t.Name = title;
            return _t;
        }

        public TaskHost CreateSQLTask(Sequence parent, string title, string description)
        {
            TaskHost _t = (TaskHost)parent.Executables.Add("STOCK:SQLTask");
            _t.Name = title;
            return _t;
        }

        public TaskHost CreateSQLTask(Package package, string title)
        {
            TaskHost _t = (TaskHost)package.Executables.Add("STOCK:SQLTask");
            _t.Name = title;
            return _t;
        }

        /// <summary>
        /// Dispatches on the container's runtime type, checking ForEachLoop first, then Package,
        /// then Sequence. Any other container returns null without adding a task.
        /// </summary>
        public TaskHost CreateDataFlowTask(DtsContainer parent, string title)
        {
            if (parent is ForEachLoop)
                return CreateDataFlowTask((ForEachLoop)parent, title);
            else if (parent is Package)
                return CreateDataFlowTask((Package)parent, title);
            else if (parent is Sequence)
                return CreateDataFlowTask((Sequence)parent, title);
            else
                return null;
        }

        public TaskHost CreateDataFlowTask(Package parent, string title)
        {
            // The very high MaximumErrorCount keeps the data flow from failing just because many
            // errors were counted.
            TaskHost _t = (TaskHost)parent.Executables.Add("DTS.Pipeline");
            _t.Name = title;
            _t.Description = "Data Flow Task";
            _t.MaximumErrorCount = 1000000000;
            return _t;
        }

        public TaskHost CreateDataFlowTask(Sequence parent, string title)
        {
            TaskHost _t = (TaskHost)parent.Executables.Add("DTS.Pipeline");
            _t.Name = title;
            _t.Description = "Data Flow Task";
            _t.MaximumErrorCount = 1000000000;
            return _t;
        }

        public TaskHost CreateDataFlowTask(ForEachLoop parent, string title)
        {
            TaskHost _t = (TaskHost)parent.Executables.Add("DTS.Pipeline");
            _t.Name = title;
            _t.Description = "Data Flow Task";
            _t.MaximumErrorCount = 1000000000;
            return _t;
        }

        /// <summary>
        /// Unlike the other data flow overloads, this one sets only the name and leaves Description
        /// and MaximumErrorCount at their defaults.
        /// </summary>
        public TaskHost CreateDataFlowTask(string title, Package package)
        {
            TaskHost _t = (TaskHost)package.Executables.Add("DTS.Pipeline");
            _t.Name = title;
            return _t;
        }

        /// <summary>
        /// Convenience form that places the task at the package's top level by passing the package
        /// as both the owner and the parent.
        /// </summary>
        public Executable CreateExecutePackageTask(Package package, string title, string packagePath, bool executeOutOfProcess)
        {
            return CreateExecutePackageTask(package, package, title, packagePath, executeOutOfProcess);
        }

        /// <summary>
        /// The file connection is always added to the package, even when the task goes into a
        /// nested parent. The task then refers to it by name.
        /// </summary>
        public Executable CreateExecutePackageTask(Package package, IDTSSequence parent, string title, string packagePath, bool executeOutOfProcess)
        {
            ConnectionManager connection = SSISWrapperFacade.Instance.CreateFileConnection(package, title, packagePath);
            TaskHost _t = (TaskHost)parent.Executables.Add("STOCK:ExecutePackageTask");
            _t.Name = title;
            _t.Description = "Execute Package Task";
            ExecutePackageTask task = (ExecutePackageTask)_t.InnerObject;
            task.Connection = connection.Name;
            // Passes the caller's choice of whether the child package runs in a separate process.
            task.ExecuteOutOfProcess = executeOutOfProcess;
            return _t;
        }
    }
}
