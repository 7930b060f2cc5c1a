/*
 * Builds the Dynamics GP transfer section of an SSIS package, in which one data flow runs once per
 * company database. GenerateSsisTransferContainer puts a record-set load flow and a ForEach loop
 * into a new sequence, and the loop walks the rows of the User::CompanyRecordSet object variable.
 * Inside the loop, a watermark SQL task copied from the wrapper's IncUpdateWatermarks task runs
 * before the per-company transfer data flow. The sequence is returned as the outer executable and
 * the data flow as the result. PreparePackage removes the old Transfers sequence and each package
 * constraint touching the wrapper's TransferLoop.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Enumerators;
using Microsoft.SqlServer.Dts.Runtime.Enumerators.ADO;
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using Accelerator.Core.SSIS.Wrapper;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.TransferModels;

#endregion

namespace Accelerator.Core.SSIS.SsisWriter
{
    public class SsisDynamicsGPWriter : ISsisTypeWriter
    {
        #region Member Variables
       
        #endregion        

        public TaskHost GenerateSsisTransferContainer(TransferModel model, out Executable outerExecutable, Package package)
        {            

            Sequence sequence = SsisStructureWriter.Instance.CreateSequence("Transfers for all companies", package);

            // The company name is used only to label the transfer data flow.
            string companyName = SsisPackageUtilities.MakeSafeSSISComponentName(model.Company.Name);
            TaskHost recordSetFlow = SsisStructureWriter.Instance.CreateRecordSetLoadFlow(package, sequence, RecordSetMode.DynamicsGP);//Dynamics GP            
            ForEachLoop transferLoop = SsisStructureWriter.Instance.CreateForEachLoop(sequence, "Transfer - Loop databases");

            // An ADO enumerator over the first table of the object variable; each row sets
            // User::Company from column 0 and User::DatabaseName from column 2.
            transferLoop.ForEachEnumerator = SSISWrapperFacade.Instance.PackageWrapper.CreateForeachEnumeratorHost(ForeachType.ADO);
            ForEachADOEnumerator enumerator = transferLoop.ForEachEnumerator.InnerObject as ForEachADOEnumerator;
            enumerator.Type = ADOEnumerationType.EnumerateRowsInFirstTable;
            enumerator.DataObjectVariable = "User::CompanyRecordSet";

            ForEachVariableMapping companyMapping = transferLoop.VariableMappings.Add();
            ForEachVariableMapping databaseMapping = transferLoop.VariableMappings.Add();            
            companyMapping.VariableName = "User::Company";
            companyMapping.ValueIndex = 0;
            databaseMapping.VariableName = "User::DatabaseName";
            databaseMapping.ValueIndex = 2;

            // Within the sequence, the record-set flow runs before the loop.
            sequence.PrecedenceConstraints.Add(recordSetFlow, transferLoop);

            TaskHost TransferIncrementalTask = SsisStructureWriter.Instance.CreateSQLTask(transferLoop, "Incremental Update - Extract Watermarks", "Execute SQL Task");
            Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ExecuteSQLTask executeSqlTask = (Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ExecuteSQLTask)TransferIncrementalTask.InnerObject;
            
            // Connection and SQL text are copied from the wrapper's IncUpdateWatermarks task;
            // parameters come from the watermark parameter service.
            executeSqlTask.Connection = SSISWrapperFacade.Instance.PackageWrapper.IncUpdateWatermarks.Connection;
            executeSqlTask.SqlStatementSourceType = SqlStatementSourceType.DirectInput;
            executeSqlTask.SqlStatementSource = SSISWrapperFacade.Instance.PackageWrapper.IncUpdateWatermarks.SqlStatementSource;
            executeSqlTask.IsStoredProcedure = false;

            TransferParameterMappings(executeSqlTask);
            
            TaskHost transferTaskHost = SsisStructureWriter.Instance.CreateDataFlowTask(transferLoop, string.Format("Transfer All tables - {0}", companyName));
            // On every iteration the watermark task precedes the transfer.
            transferLoop.PrecedenceConstraints.Add(TransferIncrementalTask, transferTaskHost);

            outerExecutable = sequence;
            return transferTaskHost;
        }

        /// <summary>
        /// Removes constraints where TransferLoop is either the upstream or the downstream
        /// executable; matches are collected first so the collection isn't changed during
        /// enumeration.
        /// </summary>
        private void RemovePrecedenceConstraints()
        {
            PrecedenceConstraintEnumerator enumerator = SSISWrapperFacade.Instance.PackageWrapper.Package.PrecedenceConstraints.GetEnumerator();
            List<PrecedenceConstraint> toRemove = new List<PrecedenceConstraint>();

            while (enumerator.MoveNext())
            {
                PrecedenceConstraint constraint = enumerator.Current;
                if (constraint.ConstrainedExecutable == SSISWrapperFacade.Instance.PackageWrapper.TransferLoop || constraint.PrecedenceExecutable == SSISWrapperFacade.Instance.PackageWrapper.TransferLoop)
                {
                    toRemove.Add(constraint);
                }
            }

            foreach (PrecedenceConstraint constraint in toRemove)
            {
                SSISWrapperFacade.Instance.PackageWrapper.Package.PrecedenceConstraints.Remove(constraint);
            }
        }

        private void RemoveExistingTransferSequence()
        {
            Sequence sequence = SSISWrapperFacade.Instance.PackageWrapper.GetSequence("Transfers");
            if (sequence != null)
            {
                SSISWrapperFacade.Instance.PackageWrapper.Package.Executables.Remove(sequence);
            }
        }

        private void AddVariableMappings(ForEachLoop loop)
        {
            foreach (SsisVariableMapping mapping in SsisTransferLoopVariableService.Instance.Variables)
            {
                ForEachVariableMapping variable = loop.VariableMappings.Add();
                variable.VariableName = mapping.VariableName;
                variable.ValueIndex = mapping.Index;
            }
        }

        /// <summary>
        /// Adds one binding per configured mapping, copying data type, variable, direction and
        /// parameter name as given.
        /// </summary>
        private void TransferParameterMappings(Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ExecuteSQLTask sqlTaskObject)
        {
            foreach (SsisParameterMapping mapping in SsisWatermarksParameterService.Instance.Parameters)
            {
                IDTSParameterBinding binding = sqlTaskObject.ParameterBindings.Add();
                binding.DataType = mapping.DataType;
                binding.DtsVariableName = mapping.VariableName;
                binding.ParameterDirection = mapping.Direction;
                binding.ParameterName = mapping.ParameterName;
            }
        }

        /// <summary>
        /// No main Transfer pipe is removed here, only constraints and the Transfers sequence.
        /// </summary>
        public void PreparePackage()
        {
            RemovePrecedenceConstraints();
            RemoveExistingTransferSequence();
        }
    }
}
