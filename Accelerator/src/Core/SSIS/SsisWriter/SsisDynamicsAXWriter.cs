/*
 * Builds the Dynamics AX (D365FO) transfer section of an SSIS package. The section is a main data
 * flow task plus, when incremental update is on, three more pieces: an SQL task that reads each
 * target table's latest ModifiedDatetime into a package variable, an SQL task that deletes target
 * rows about to be replaced from a _Stage table, and a second data flow that copies staged rows
 * into the targets. GenerateSsisTransferContainer clears the four task-host fields, lets
 * CreateIncrementalTasks and CreateD365FOCloudElements fill the ones they need, then links
 * whichever exist with precedence constraints. On the D365FOCloud platform the SQL is filtered by
 * a data-area or partition parameter, and package configurations supply those values.
 * PreparePackage removes an earlier Transfers sequence, the Transfer main pipe and the constraints
 * leading into it from the wrapper's package.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using Accelerator.Core.SSIS.Wrapper;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.TransferModels;
using Accelerator.Registry;

#endregion


namespace Accelerator.Core.SSIS.SsisWriter
{
    public class SsisDynamicsAXWriter : ISsisTypeWriter
    {
        #region Member Variables

        /// <summary>
        /// Task hosts created during one GenerateSsisTransferContainer call; each stays null when
        /// its feature is off, and the null checks there decide which precedence constraints get
        /// added.
        /// </summary>
        TaskHost deltaSqlTask = null;
        TaskHost deleteSqlTask = null;
        TaskHost moveToFinalDataFlowTaskHost = null;
        TaskHost generalVariablesSqlTask = null;
        #endregion        

        public TaskHost GenerateSsisTransferContainer(TransferModel model, out Executable outerExecutable, Package package)
        {
            // Cleared on every call because CreateIncrementalTasks creates a task only while its
            // field is null, and it sets up its local ExecuteSQLTask references only at that
            // moment.
            deltaSqlTask = null;
            deleteSqlTask = null;
            moveToFinalDataFlowTaskHost = null;
            generalVariablesSqlTask = null;
            
            // With incremental update off, or with no transformation pumping both modifieddatetime
            // and recid, the three incremental fields stay null and no constraints are added for
            // them.
            CreateIncrementalTasks(package, model);
            CreateD365FOCloudElements(package);

            TaskHost transferTaskHost = SsisStructureWriter.Instance.CreateDataFlowTask(package, "Transfer All tables");                                                                        

            // Resulting order when all tasks exist: the delta task and the general-variables task
            // both lead into the transfer, then the transfer leads to the delete, and the delete
            // leads to the move into final tables.
            if (deltaSqlTask != null && transferTaskHost != null)
            {
                package.PrecedenceConstraints.Add(deltaSqlTask, transferTaskHost);
            }

            if (deleteSqlTask != null && transferTaskHost != null)
            {
                package.PrecedenceConstraints.Add(transferTaskHost, deleteSqlTask );
            }

            // The move follows the delete, so staged rows are copied into targets from which rows
            // with matching RecID have already been removed.
            if (moveToFinalDataFlowTaskHost != null && deleteSqlTask != null)
            {
                package.PrecedenceConstraints.Add(deleteSqlTask, moveToFinalDataFlowTaskHost);                         
            }

            if (generalVariablesSqlTask != null && transferTaskHost != null)
            {
                package.PrecedenceConstraints.Add(generalVariablesSqlTask, transferTaskHost);
            }

            // No outer container is created; the returned transfer task sits directly in the
            // package.
            outerExecutable = null;
            return transferTaskHost;
        }

        /// <summary>
        /// Removes each package-level constraint whose downstream executable is the wrapper's
        /// Transfer. Matches are gathered into a list first so the constraints collection isn't
        /// changed while its enumerator is walking it.
        /// </summary>
        private void RemovePrecedenceConstraints()
        {
            PrecedenceConstraintEnumerator enumerator = SSISWrapperFacade.Instance.PackageWrapper.Package.PrecedenceConstraints.GetEnumerator();
            List<PrecedenceConstraint> constraintsToRemove = new List<PrecedenceConstraint>();

            while (enumerator.MoveNext())
            {
                PrecedenceConstraint constraint = enumerator.Current;
                if (constraint.ConstrainedExecutable == SSISWrapperFacade.Instance.PackageWrapper.Transfer)
                {
                    constraintsToRemove.Add(constraint);
                }
            }

            foreach (PrecedenceConstraint constraint in constraintsToRemove)
            {
                SSISWrapperFacade.Instance.PackageWrapper.Package.PrecedenceConstraints.Remove(constraint);
            }
        }

        private void RemoveExistingTransferSequence()
        {
            // If no sequence named Transfers exists, nothing is removed.
            Sequence sequence = SSISWrapperFacade.Instance.PackageWrapper.GetSequence("Transfers");
            if (sequence != null)
            {
                SSISWrapperFacade.Instance.PackageWrapper.Package.Executables.Remove(sequence);
            }
        }

        private void RemoveExistingTransfer()
        {
            // Same pattern for the main pipe named Transfer: removed only when found.
            TaskHost foundTaskHost = SSISWrapperFacade.Instance.PackageWrapper.GetMainPipe("Transfer");
            if (foundTaskHost != null)
            {
                SSISWrapperFacade.Instance.PackageWrapper.Package.Executables.Remove(foundTaskHost);
            }
        }

		/// <summary>
		/// Acts on the D365FOCloud platform only, adding an SQL task that outputs a
		/// ValidTimeStateEndDate package variable and two package configurations for
		/// ParentDataAreaID and ParentPartitionID. On other platforms it does nothing and
		/// generalVariablesSqlTask stays null.
		/// </summary>
		private void CreateD365FOCloudElements(Package package)
        {
            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud)
            {
                Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ExecuteSQLTask executeSqlTask = null;

                generalVariablesSqlTask = SsisStructureWriter.Instance.CreateSQLTask(package, "Populate General Variables");
                executeSqlTask = (Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ExecuteSQLTask)generalVariablesSqlTask.InnerObject;
                // The task stores the name of the destination .NET connection built from the
                // target connection name plus the .NET suffix.
                executeSqlTask.Connection = SSISWrapperFacade.Instance.CreateDestinationNETConnection(GlobalsRegistry.Data.SsisTargetConnectionName + ".NET", package).Name;
                executeSqlTask.SqlStatementSourceType = Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.SqlStatementSourceType.DirectInput;
                // Starts empty so the separator logic below adds no leading newline before the
                // first statement.
                executeSqlTask.SqlStatementSource = "";
                executeSqlTask.IsStoredProcedure = false;

                //ValidTimeStateEndDate Parameter - ValidTimeStateEndDate
                executeSqlTask.SqlStatementSource += executeSqlTask.SqlStatementSource != "" ? "\n" : "";
                // Builds tomorrow's date as text: style 120 gives yyyy-mm-dd hh:mi:ss, the
                // nvarchar(10) cut keeps only yyyy-mm-dd, and T00:00:00 is appended, giving
                // midnight at the start of the next day.
                executeSqlTask.SqlStatementSource += string.Format("set @{0} = (select convert(nvarchar(10),dateadd(d,1,getdate()),120) + 'T00:00:00')", "ValidTimeStateEndDate");

                // add variable to hold this value
                Microsoft.SqlServer.Dts.Runtime.Variable package_ValidTimeStateEndDatevar = package.Variables.Add("ValidTimeStateEndDate", false, "User", "1900-01-01T00:00:00");

                // map it to outgoing connection.  One thing to remember.  variable will be defined in package, connection in container.  Must get data entered into both tiers
                MapParameter(executeSqlTask, package_ValidTimeStateEndDatevar, Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ParameterDirections.Output);

                var source = CompanyRegistry.Instance.Companies[0];
                package.EnableConfigurations = true;

                // =============          ParentDataAreaID Package Configuration        ==================
                Configuration ParentDataAreaIDConfiguration = package.Configurations.Add();
                ParentDataAreaIDConfiguration.Name = "DataAreaParameterConfiguration";
                // A ConfigFile configuration reads the entry named by ConfigurationString and
                // writes it into the property at PackagePath, here the Value of
                // User::ParentDataAreaID. EnableConfigurations must be true for it to be applied.
                ParentDataAreaIDConfiguration.ConfigurationType = DTSConfigurationType.ConfigFile;
                ParentDataAreaIDConfiguration.ConfigurationString = "ParentDataAreaID"; //fixed naming convention for all partitions connection managers
                ParentDataAreaIDConfiguration.PackagePath = "\\Package.Variables[User::ParentDataAreaID].Properties[Value]";

                // ==========================================================================================

                // =============        ParentPartitionID Package Configuration            ==================
                Configuration ParentPartitionIDConfiguration = package.Configurations.Add();
                ParentPartitionIDConfiguration.Name = "PartitionParameterConfiguration";
                ParentPartitionIDConfiguration.ConfigurationType = DTSConfigurationType.ConfigFile;
                ParentPartitionIDConfiguration.ConfigurationString = "ParentPartitionID";
                // Same pattern for the partition value; these two variables are the ones
                // CreateIncrementalTasks binds as input parameters on the cloud platform.
                ParentPartitionIDConfiguration.PackagePath = "\\Package.Variables[User::ParentPartitionID].Properties[Value]";
                
                // ==========================================================================================
            }
        }

        /// <summary>
        /// Handles each transformation that pumps both modifieddatetime and recid, provided
        /// incremental update is on. For each one it appends a statement to the delta task and one
        /// to the delete task, adds a watermark filter and parameter to the source extraction, and
        /// writes a stage-to-target copy into the move data flow. The shared tasks are created
        /// lazily on the first qualifying transformation.
        /// </summary>
        private void CreateIncrementalTasks(Package package, TransferModel transferModel)
        {
            Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ExecuteSQLTask executeSqlTask = null;
            Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ExecuteSQLTask executeSqlTaskDelete = null;
            // These record which key parameters each task already has bound, so ParentDataAreaID
            // or ParentPartitionID is bound at most once per task however many tables use it.
            List<string> deltaBoundParams = new List<string>();
            List<string> deleteBoundParams = new List<string>();

            // A null model falls back to the first model in the repository.
            if (transferModel == null)
                transferModel = TransferModelRepository.Instance.TransferModels[0];

            foreach (ModelTransformation mT in transferModel.Transformations)
            {
                if (GlobalsRegistry.Instance.IncrementalUpdate)
                {
                    if (mT.IsColumnPumped("modifieddatetime") && (mT.IsColumnPumped("recid")))
                    {
                        // Data-area-specific tables filter on DataAreaID by ParentDataAreaID, all
                        // others on Partition by ParentPartitionID. A source table named
                        // PARTITIONS, in any letter case, filters on PartitionKey instead.
                        string primaryKeyColumn = (mT.d365FODataAreaSpecific) ? "DataAreaID" : "Partition";
                        string primaryKeyParam = (mT.d365FODataAreaSpecific) ? "ParentDataAreaID" : "ParentPartitionID";

                        if (mT.SourceTable.Name.ToUpper() == "PARTITIONS") { primaryKeyColumn = "PartitionKey"; }
                        // Per-table name, e.g. target SalesLine gives SalesLine_Delta; it serves
                        // as the SQL output parameter, the package variable and the extraction
                        // parameter.
                        string VariableName = mT.TargetTable.Name + "_Delta";

                        if (deltaSqlTask == null)
                        {
                            deltaSqlTask = SsisStructureWriter.Instance.CreateSQLTask(package, "Incremental Update - Populate Variables");
                            executeSqlTask = (Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ExecuteSQLTask)deltaSqlTask.InnerObject;
                            executeSqlTask.Connection = SSISWrapperFacade.Instance.CreateDestinationNETConnection(GlobalsRegistry.Data.SsisTargetConnectionName + ".NET", package).Name;
                            executeSqlTask.SqlStatementSourceType = Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.SqlStatementSourceType.DirectInput;
                            executeSqlTask.SqlStatementSource = "";
                            executeSqlTask.IsStoredProcedure = false;
                        }

                        if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud && !deltaBoundParams.Contains(primaryKeyParam))
                        {
                            deltaBoundParams.Add(primaryKeyParam);
                            // MapParameter reads the variable's DataType, so the chosen key
                            // variable must already exist in the package; GetPackageVariableByName
                            // returns null otherwise.
                            Variable foundVariable = (mT.d365FODataAreaSpecific == true) ? GetPackageVariableByName(package, "ParentDataAreaID") : GetPackageVariableByName(package, "ParentPartitionID");                                
                            MapParameter(executeSqlTask, foundVariable , Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ParameterDirections.Input);
                        }

                        // Each later statement goes on its own line; the first gets no separator
                        // because the source starts empty.
                        executeSqlTask.SqlStatementSource += executeSqlTask.SqlStatementSource != "" ? "\n" : "";
                        if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud)
                        {
                            // Example for a non-area-specific target T: set @T_Delta = (select
                            // isnull(max([ModifiedDatetime]), ...) from [T] where [Partition] =
                            // @ParentPartitionID). An empty table yields the fallback value, which
                            // matches the one the package variable is created with below.
                            executeSqlTask.SqlStatementSource += string.Format("set @{0} = (select isnull(max([ModifiedDatetime]),convert(datetime,'01-01-1753',105)) from [{1}] where [{2}] = @{3})", VariableName, EscapeIdentifier(mT.TargetTable.Name), primaryKeyColumn, primaryKeyParam);
                        }
                        else
                        { 
                            executeSqlTask.SqlStatementSource += string.Format("set @{0} = (select isnull(max([ModifiedDatetime]),convert(datetime,'01-01-1753',105)) from [{1}])", VariableName, EscapeIdentifier(mT.TargetTable.Name));
                        }

                        
                        // Created with the same fallback as the SQL so the variable holds a valid
                        // DateTime before the task runs; the Output binding then overwrites it.
                        Microsoft.SqlServer.Dts.Runtime.Variable package_deltaEnd_var = package.Variables.Add(VariableName, false, "User", new DateTime(1753, 1, 1));
                        MapParameter(executeSqlTask, package_deltaEnd_var, Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ParameterDirections.Output);

                        // The delete task is created alongside the first delta statement and uses
                        // the same destination connection naming.
                        if (deleteSqlTask == null)
                        {
                            deleteSqlTask = SsisStructureWriter.Instance.CreateSQLTask(package, "Delete existing transactions to be replaced");
                            executeSqlTaskDelete = (Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ExecuteSQLTask)deleteSqlTask.InnerObject;
                            executeSqlTaskDelete.Connection = SSISWrapperFacade.Instance.CreateDestinationNETConnection(GlobalsRegistry.Data.SsisTargetConnectionName + ".NET", package).Name;
                            executeSqlTaskDelete.SqlStatementSourceType = Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.SqlStatementSourceType.DirectInput;
                            executeSqlTaskDelete.SqlStatementSource = "";
                            executeSqlTaskDelete.IsStoredProcedure = false;
                        }

                        if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud && !deleteBoundParams.Contains(primaryKeyParam))
                        {
                            deleteBoundParams.Add(primaryKeyParam);
                            Variable foundVariable = (mT.d365FODataAreaSpecific == true) ? GetPackageVariableByName(package, "ParentDataAreaID") : GetPackageVariableByName(package, "ParentPartitionID");
                            MapParameter(executeSqlTaskDelete, foundVariable, Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ParameterDirections.Input);
                        }

                        executeSqlTaskDelete.SqlStatementSource += executeSqlTaskDelete.SqlStatementSource != "" ? "\n" : "";

                        if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud)
                        {
                            // Example for target T filtered on Partition: delete from [T] where
                            // [T].[Partition] = @ParentPartitionID and ([RecID] is NULL or exists
                            // (select [RecID] from [T_Stage] where [T].[RecID] = [T_Stage].[RecID]
                            // and [T].[Partition] = [T_Stage].[Partition])). Only rows of the
                            // current key value are touched.
                            executeSqlTaskDelete.SqlStatementSource += string.Format("delete from [{0}] where [{0}].[{3}] = @{4} and ([{1}] is NULL or exists (select [{1}] from [{2}] where [{0}].[{1}] = [{2}].[{1}] and [{0}].[{3}] = [{2}].[{3}]))", EscapeIdentifier(mT.TargetTable.Name), "RecID", EscapeIdentifier(mT.TargetTable.Name + "_Stage"), primaryKeyColumn, primaryKeyParam);
                        }
                        else
                        {
                            // Without the key filter, any target row whose RecID is NULL or
                            // appears in the matching _Stage table is deleted.
                            executeSqlTaskDelete.SqlStatementSource += string.Format("delete from [{0}] where [{1}] is NULL or exists (select [{1}] from [{2}] where [{0}].[{1}] = [{2}].[{1}])", EscapeIdentifier(mT.TargetTable.Name), "RecID", EscapeIdentifier(mT.TargetTable.Name + "_Stage"));
                        }

                        //WhereClause
                        ModelWhereItem modifieddatetimewhere = new ModelWhereItem();
                        // Inserted at index 0 so the watermark condition comes before any existing
                        // where items. It keeps source rows whose MODIFIEDDATETIME column, looked
                        // up by source name, is at or after the value in the _Delta variable.
                        modifieddatetimewhere.WhereType = WhereType.Parameterized;
                        modifieddatetimewhere.ColumnOperator = ">=";
                        modifieddatetimewhere.ColumnName = mT.GetSourceColumnName("MODIFIEDDATETIME");
                        modifieddatetimewhere.ColumnValue = VariableName;
                        mT.WhereItems.Insert(0, modifieddatetimewhere);

                        //map parameter from source extraction
                        SourceParameterMapping map = new SourceParameterMapping();
                        // Binds the extraction parameter, named like the variable, to the _Delta
                        // variable by ID and name. Because the delta task precedes the transfer,
                        // the variable already holds the target's latest value when extraction
                        // starts.
                        map.VariableId = package_deltaEnd_var.ID;
                        map.VariableName = package_deltaEnd_var.Name;
                        map.ParameterName = package_deltaEnd_var.Name;

                        mT.ParameterMappings.Add(map);

                        if (moveToFinalDataFlowTaskHost == null)
                        {
                            moveToFinalDataFlowTaskHost = SsisStructureWriter.Instance.CreateDataFlowTask(package, "Move updated transactions to fact tables");                            
                        }

                        // Builds a copy transformation reading the target's _Stage table into the
                        // target itself. Both tables are clones of the target definition; only the
                        // source is renamed.
                        ModelTransformation extractedTransformation = new ModelTransformation();
                        extractedTransformation.TransformationName = mT.TargetTable.Name;
                        extractedTransformation.FromTables.Add(mT.TargetTable.Name);
                        extractedTransformation.SourceTable = (ModelTable)mT.TargetTable.Clone();
                        extractedTransformation.SourceTable.Name = mT.TargetTable.Name + "_Stage";
                        extractedTransformation.TargetTable = (ModelTable)mT.TargetTable.Clone();
                        extractedTransformation.d365FODataAreaSpecific = mT.d365FODataAreaSpecific;

                        foreach (ModelColumnTransformation column in mT.Transfers)
                        {
                            // Preformatted source columns are skipped. For each other column, a
                            // plain column named after the destination column is read from the
                            // stage table, which is cloned from the target, and mapped unchanged
                            // to a clone of the destination column.
                            if (!column.FromColumn.Preformatted)
                            {
                                ModelColumn reformattedColumn = new ModelColumn();
                                reformattedColumn.Preformatted = false;
                                reformattedColumn.Name = column.ToColumn.Name;

                                ModelDestinationColumn destColumn = new ModelDestinationColumn();
                                destColumn = (ModelDestinationColumn)column.ToColumn.Clone();
                                ModelColumnTransformation newColTransform = new ModelColumnTransformation();
                                newColTransform.Type = Accelerator.Core.SSIS.Model.ModelColumnTransformation.ModelColumnTranformationType.None;
                                newColTransform.FromColumn = reformattedColumn;
                                newColTransform.ToColumn = destColumn;
                                extractedTransformation.Transfers.Add(newColTransform);
                            }
                        }
                      
                        // D365FOCloud uses the cloud variant of the simple table transfer; either
                        // way each table is added to the same move data flow.
                        if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud)
                        {
                            SsisPackageWrapper.Instance.WriteSimpleTableTransferD365FOCloud(package, moveToFinalDataFlowTaskHost, extractedTransformation, true);
                        }
                        else
                        {
                            SsisPackageWrapper.Instance.WriteSimpleTableTransfer(package, moveToFinalDataFlowTaskHost, extractedTransformation, true, "", "");
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Doubles closing brackets so a name stays inside [ ] quoting: a]b becomes a]]b. Null
        /// stays null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }

        /// <summary>
        /// Scans package variables in order and returns the first whose name matches exactly,
        /// comparing ordinally and case-sensitively; returns null when none matches.
        /// </summary>
        private Variable GetPackageVariableByName(Package package, string variableName)
        {
            Variable foundVariable = null;

            VariableEnumerator varEnum = package.Variables.GetEnumerator();               

            while (varEnum.MoveNext())
            {
                Variable packageVariable = varEnum.Current;
                if (packageVariable.Name == variableName) { return packageVariable; }
            }

            return foundVariable;
        }

        private void MapParameter(Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ExecuteSQLTask sqlTaskObject, Variable variable, ParameterDirections direction)
        {
            IDTSParameterBinding binding = sqlTaskObject.ParameterBindings.Add();

            switch (variable.DataType)
            {
                case TypeCode.Boolean:
                    binding.DataType = 3;
                    break;
                case TypeCode.DateTime:
                    binding.DataType = 6;
                    break;
                case TypeCode.String:
                    binding.DataType = 16;
                    break;
            }

            binding.DtsVariableName = variable.Name;
            binding.ParameterDirection = direction;
            binding.ParameterName = variable.Name;
        }

        public void PreparePackage()
        {
            // Constraints into Transfer are removed before the executables themselves.
            RemovePrecedenceConstraints();
            RemoveExistingTransferSequence();
            RemoveExistingTransfer();            
        }
    }
}
