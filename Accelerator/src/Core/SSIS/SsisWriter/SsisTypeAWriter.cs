/*
 * Builds the per-company transfer container for this writer type and clears an earlier transfer
 * layout from the package. GenerateSsisTransferContainer nests a Sequence, a for-each loop with
 * one item, an Execute SQL task that reads incremental-update watermarks and a data flow task,
 * linked so the SQL task runs first in the loop. Loop variables and SQL parameters come from the
 * shared singleton services, and the connection and statement are copied from the package wrapper.
 * PreparePackage drops precedence constraints touching the wrapper's TransferLoop before it
 * removes the Transfers sequence.
 */
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Enumerators.Item;
using Accelerator.Core.SSIS.Wrapper;
using Accelerator.Core.TransferModels;


namespace Accelerator.Core.SSIS.SsisWriter
{
    public class SsisTypeAWriter : ISsisTypeWriter
    {
        public TaskHost GenerateSsisTransferContainer(TransferModel model, out Executable outerExecutable, Package package)
        {
            // The outer Sequence is named from the company's SSISSafeName, while the inner names
            // below are built from Name through MakeSafeSSISComponentName.
            Sequence parent = SsisStructureWriter.Instance.CreateSequence("Transfers for " + model.Company.SSISSafeName, package);
            string ssisSafeName = SsisPackageUtilities.MakeSafeSSISComponentName(model.Company.Name);
            ForEachLoop forEachLoop = SsisStructureWriter.Instance.CreateForEachLoop(parent,
                                                       string.Format("Transfer all tables - {0}", ssisSafeName));

            // Mappings are added before the enumerator exists; each mapping's ValueIndex points at
            // a position in the item filled below.
            AddVariableMappings(forEachLoop);
            forEachLoop.ForEachEnumerator = SSISWrapperFacade.Instance.PackageWrapper.CreateForeachEnumeratorHost(ForeachType.Item);

            // The enumerator holds exactly one item, so the loop body runs once: value 0 is the
            // company id, 1 the safe name and 2 the literal "SQL".
            ForEachItem enumeratorItem = (forEachLoop.ForEachEnumerator.InnerObject as ForEachItemEnumerator).Items.Add();
            enumeratorItem.Add().Value = model.Company.Id;
            enumeratorItem.Add().Value = ssisSafeName;
            enumeratorItem.Add().Value = "SQL";

            TaskHost executeSqlTask = SsisStructureWriter.Instance.CreateSQLTask(forEachLoop,
                                                                 string.Format("Incremental Update - Extract Watermarks - {0}", ssisSafeName),
                                                                 "Execute SQL Task");

            ExecuteSQLTask sqlTaskObject = (ExecuteSQLTask)executeSqlTask.InnerObject;
            // Connection and query text are taken from the wrapper's IncUpdateWatermarks task, so
            // this task runs that same statement inside the loop.
            sqlTaskObject.Connection = SSISWrapperFacade.Instance.PackageWrapper.IncUpdateWatermarks.Connection;
            sqlTaskObject.SqlStatementSourceType = SqlStatementSourceType.DirectInput;
            sqlTaskObject.SqlStatementSource = SSISWrapperFacade.Instance.PackageWrapper.IncUpdateWatermarks.SqlStatementSource;

            // When the generation is above 2 and the version name starts with "lsbi" in any letter
            // case, an extra statement sets the DimensionSetEntry watermark; isnull turns an empty
            // stage table for the company into -1.
            if (GlobalsRegistry.Product.Generation > 2 && GlobalsRegistry.VersionName.StartsWith("lsbi", true, CultureInfo.InvariantCulture))
            {
                sqlTaskObject.SqlStatementSource += "\n\nset @DimensionSetEntry_Watermark = (select isnull(max(DimensionSetID),-1) from tStageDimensionSetEntry where Company = @Company)";
            }

            sqlTaskObject.IsStoredProcedure = false;

            TransferParameterMappings(sqlTaskObject);

            TaskHost dataFlowTask = SsisStructureWriter.Instance.CreateDataFlowTask(forEachLoop,
                                                                    string.Format("Transfer All tables - {0}", ssisSafeName));
			// The default precedence constraint makes the data flow wait for the watermark query
			// to succeed on each loop pass.
			forEachLoop.PrecedenceConstraints.Add(executeSqlTask, dataFlowTask);

			// The caller gets the Sequence as the top-level piece for the package, while the
			// returned task is the data flow nested in the loop.
			outerExecutable = parent;

            return dataFlowTask;
        }

        private void RemovePrecedenceConstraints()
        {
            PrecedenceConstraintEnumerator precedenceConstraintEnumerator;
            precedenceConstraintEnumerator = SSISWrapperFacade.Instance.PackageWrapper.Package.PrecedenceConstraints.GetEnumerator();
            // Matches are gathered first and removed afterwards, so the package's constraint
            // collection is not changed while it is being enumerated.
            List<PrecedenceConstraint> constraintsToRemove = new List<PrecedenceConstraint>();
            while (precedenceConstraintEnumerator.MoveNext())
            {
                PrecedenceConstraint constraint = precedenceConstraintEnumerator.Current;
                // A constraint matches when TransferLoop is at either end, incoming or outgoing.
                if (constraint.ConstrainedExecutable == SSISWrapperFacade.Instance.PackageWrapper.TransferLoop
                    || constraint.PrecedenceExecutable == SSISWrapperFacade.Instance.PackageWrapper.TransferLoop)
                {
                    constraintsToRemove.Add(constraint);
                }
            }
            foreach (PrecedenceConstraint constraintToRemove in constraintsToRemove)
            {
                SSISWrapperFacade.Instance.PackageWrapper.Package.PrecedenceConstraints.Remove(constraintToRemove);
            }
        }

        private void RemoveExistingTransferSequence()
        {
            Sequence seq = SSISWrapperFacade.Instance.PackageWrapper.GetSequence("Transfers");

            // When no Transfers sequence is found, the package is left as it is.
            if (seq != null)
            {
                SSISWrapperFacade.Instance.PackageWrapper.Package.Executables.Remove(seq);
            }
        }

        private void AddVariableMappings(ForEachLoop loop)
        {
            // ValueIndex ties each loop variable to a column of the enumerator item, so the order
            // of the item values added in GenerateSsisTransferContainer decides which variable
            // receives which value.
            foreach (SsisVariableMapping mapping in SsisTransferLoopVariableService.Instance.Variables)
            {
                ForEachVariableMapping customMapping1
                    = loop.VariableMappings.Add();

                customMapping1.VariableName = mapping.VariableName;
                customMapping1.ValueIndex = mapping.Index;
            }
        }

        /// <summary>
        /// Adds one binding per SsisWatermarksParameterService entry, so the bindings follow that
        /// service's order and contents.
        /// </summary>
        private void TransferParameterMappings(ExecuteSQLTask sqlTaskObject)
        {
            foreach (SsisParameterMapping mapping in SsisWatermarksParameterService.Instance.Parameters)
            {
                IDTSParameterBinding param = sqlTaskObject.ParameterBindings.Add();
                param.DataType = mapping.DataType;
                param.DtsVariableName = mapping.VariableName;
                param.ParameterDirection = mapping.Direction;
                param.ParameterName = mapping.ParameterName;
            }
        }

        /// <summary>
        /// Constraints around TransferLoop are removed before the Transfers sequence is taken out
        /// of the package.
        /// </summary>
        public void PreparePackage()
        {
            RemovePrecedenceConstraints();
            RemoveExistingTransferSequence();
        }
    }
}
