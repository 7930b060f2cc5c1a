/*
 * Builds the transfer section for a package without a per-company loop: a single Transfer All
 * tables data flow at package level, returned both as result and as outer executable. If the
 * wrapper holds an Incremental Update - Extract Watermarks SQL task, a new task of that name is
 * created in the package. It copies that task's connection, SQL, result-set type and result
 * bindings and runs before the data flow. PreparePackage clears earlier transfer structure and its
 * constraints.
 */
#region Using Directives

using System;
using Microsoft.SqlServer.Dts.Runtime;
using Accelerator.Core.SSIS.Wrapper;
using Accelerator.Core.TransferModels;
using Microsoft.SqlServer.Dts.Runtime.Enumerators.ADO;
using Microsoft.SqlServer.Dts.Runtime.Enumerators;
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using Accelerator.Registry;

#endregion

namespace Accelerator.Core.SSIS.SsisWriter
{
    public class SsisTypeDWriter : ISsisTypeWriter
    {
        #region Member Variables        
        #endregion        

        public TaskHost GenerateSsisTransferContainer(TransferModel model, out Executable outerExecutable, Package package)
        {            
            // The short overload passes an empty postfix.
            return GenerateSsisTransferContainer(model, out outerExecutable, package, "");            
        }

        public TaskHost GenerateSsisTransferContainer(TransferModel model, out Executable outerExecutable, Package package, string postfix)
        {

            string companyName = SsisPackageUtilities.MakeSafeSSISComponentName(model.Company.Name);            

            TaskHost transferTaskHost = SsisStructureWriter.Instance.CreateDataFlowTask(string.Format("Transfer All tables"), package);
            outerExecutable = transferTaskHost;

            // create execute sql task that will house all incremental watermark logic
            Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ExecuteSQLTask sqlTask = SSISWrapperFacade.Instance.PackageWrapper.GetSqlTask("Incremental Update - Extract Watermarks");
            // Without an existing watermark task, the data flow gets no incremental step in front
            // of it.
            if (sqlTask != null)
            {
                TaskHost TransferIncrementalTask = SsisStructureWriter.Instance.CreateSQLTask(package, "Incremental Update - Extract Watermarks");
                Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ExecuteSQLTask executeSqlTask = (Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ExecuteSQLTask)TransferIncrementalTask.InnerObject;
                executeSqlTask.Connection = sqlTask.Connection;
                executeSqlTask.SqlStatementSourceType = sqlTask.SqlStatementSourceType;
                if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Google)
                {
                    // On the Google platform the existing task's statement is rewritten in place
                    // before being copied, so the wrapper's task also keeps the replaced text.
                    sqlTask.SqlStatementSource = ReplaceIncrementalStartDate(sqlTask.SqlStatementSource);
                }
                executeSqlTask.SqlStatementSource = sqlTask.SqlStatementSource;
                executeSqlTask.IsStoredProcedure = false;
                executeSqlTask.ResultSetType = sqlTask.ResultSetType;
                int counter = 0;
                // Each Add appends a binding at the next index, which GetBinding(counter) fetches
                // to copy the result name and target variable from the source binding at the same
                // position.
                foreach (IDTSResultBinding b in sqlTask.ResultSetBindings)
                {
                    executeSqlTask.ResultSetBindings.Add();
                    IDTSResultBinding resultSetBinding = executeSqlTask.ResultSetBindings.GetBinding(counter);
                    resultSetBinding.ResultName = b.ResultName;
                    resultSetBinding.DtsVariableName = b.DtsVariableName;
                    counter++;
                }
                package.PrecedenceConstraints.Add(TransferIncrementalTask, transferTaskHost);
            }

            return transferTaskHost;
        }

        public void PreparePackage()
        {
            RemovePrecedenceConstraints();
            RemoveExistingTransferSequence();
            RemoveExistingTransfer();
        }

        private void RemoveExistingTransferSequence()
        {
            Sequence sequence = SSISWrapperFacade.Instance.PackageWrapper.GetSequence("Transfers");
            if (sequence != null)
            {
                SSISWrapperFacade.Instance.PackageWrapper.Package.Executables.Remove(sequence);
            }
        }

        private void RemoveExistingTransfer()
        {
            TaskHost foundTaskHost = SSISWrapperFacade.Instance.PackageWrapper.GetMainPipe("Transfer");
            if (foundTaskHost != null)
            {
                SSISWrapperFacade.Instance.PackageWrapper.Package.Executables.Remove(foundTaskHost);
            }
        }        

        /// <summary>
        /// Walks backwards by index so removing a constraint doesn't shift the items not yet
        /// visited; removes those whose downstream executable is the wrapper's Transfer.
        /// </summary>
        private void RemovePrecedenceConstraints()
        {
            PrecedenceConstraints constraints = SSISWrapperFacade.Instance.PackageWrapper.Package.PrecedenceConstraints;

            for (int i = constraints.Count - 1; i >= 0; i--)
            {
                PrecedenceConstraint constraint = constraints[i];

                if (constraint.ConstrainedExecutable == SSISWrapperFacade.Instance.PackageWrapper.Transfer)
                {
                    SSISWrapperFacade.Instance.PackageWrapper.Package.PrecedenceConstraints.Remove(constraint);
                }
            }
        }

        private string ReplaceIncrementalStartDate(string sql)
        {
            // Replaces each occurrence of the fixed literal with CompanyRegistry's StartDate
            // formatted dd-MM-yyyy; a statement without the literal comes back unchanged.
            sql = sql.Replace("01-03-2013", CompanyRegistry.Instance.StartDate.ToString("dd-MM-yyyy"));
            return sql;
        }
    }
}
