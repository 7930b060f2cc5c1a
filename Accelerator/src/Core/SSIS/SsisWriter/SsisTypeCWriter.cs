/*
 * Builds the per-company transfer container for this writer type: a Sequence holding a for-each
 * loop with one item and a data flow task, without a watermark SQL step. Loop variables come from
 * SsisTransferLoopVariableService, and the single enumerator item supplies the company id, the
 * safe company name and the literal "SQL" to them by position. The Sequence is returned through
 * outerExecutable and the data flow task as the result. PreparePackage removes the Transfers
 * sequence first and then the precedence constraints that touch the wrapper's TransferLoop.
 */
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using System;
using System.Collections.Generic;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Enumerators.Item;
using Accelerator.Core.SSIS.Wrapper;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Accelerator.Core.TransferModels;
using Executable = Microsoft.SqlServer.Dts.Runtime.Executable;
using TaskHost = Microsoft.SqlServer.Dts.Runtime.TaskHost;




namespace Accelerator.Core.SSIS.SsisWriter
{
    public class SsisTypeCWriter : ISsisTypeWriter
    {
        public TaskHost GenerateSsisTransferContainer(TransferModel model, out Executable outerExecutable, Package package)
        {
            // Forwards with an empty postfix.
            return GenerateSsisTransferContainer(model, out outerExecutable, package, "");
        }

        public TaskHost GenerateSsisTransferContainer(TransferModel model, out Executable outerExecutable, Package package, string postfix)
        {
            // The outer Sequence uses the company's SSISSafeName, while the loop and data flow
            // names are built from Name through MakeSafeSSISComponentName.
            Sequence parent = SsisStructureWriter.Instance.CreateSequence("Transfers for " + model.Company.SSISSafeName, package);
            string ssisSafeName = SsisPackageUtilities.MakeSafeSSISComponentName(model.Company.Name);
            ForEachLoop forEachLoop = SsisStructureWriter.Instance.CreateForEachLoop(parent,
                                                       string.Format("Transfer all tables - {0}", ssisSafeName));
            
            // Mappings are attached before the enumerator is created; their ValueIndex values
            // refer to the positions of the three item values added below.
            AddVariableMappings(forEachLoop);

            forEachLoop.ForEachEnumerator = SSISWrapperFacade.Instance.PackageWrapper.CreateForeachEnumeratorHost(ForeachType.Item);

            // One item gives one loop pass: value 0 is the company id, 1 the safe name and 2 the
            // literal "SQL".
            ForEachItem enumeratorItem = (forEachLoop.ForEachEnumerator.InnerObject as ForEachItemEnumerator).Items.Add();
            enumeratorItem.Add().Value = model.Company.Id;
            enumeratorItem.Add().Value = ssisSafeName;
            enumeratorItem.Add().Value = "SQL";


            TaskHost dataFlowTask = SsisStructureWriter.Instance.CreateDataFlowTask(forEachLoop,
                                                                    string.Format("Transfer All tables - {0}", ssisSafeName));
			// The caller receives the outer Sequence for placement, while the returned data flow
			// task is the one nested in the loop.
			outerExecutable = parent;
            return dataFlowTask;
        }

        public void PreparePackage()
        {
            // The sequence is removed before the constraints here, in the opposite order from the
            // TypeA writer.
            RemoveExistingTransferSequence();
            RemovePrecedenceConstraints();
        }

        /// <summary>
        /// Adds one binding per SsisWatermarksParameterService entry, copying data type, variable
        /// name, direction and parameter name onto the given Execute SQL task.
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

        private void AddVariableMappings(ForEachLoop loop)
        {
            foreach (SsisVariableMapping mapping in SsisTransferLoopVariableService.Instance.Variables)
            {
                ForEachVariableMapping customMapping1
                    = loop.VariableMappings.Add();

                customMapping1.VariableName = mapping.VariableName;
                customMapping1.ValueIndex = mapping.Index;
            }
        }

        private void RemoveExistingTransferLoop()
        {

            // TransferLoop is removed from TransfersSequence only when that sequence holds at
            // least one executable.
            if (SSISWrapperFacade.Instance.PackageWrapper.TransfersSequence.Executables.Count > 0)
            {
                SSISWrapperFacade.Instance.PackageWrapper.TransfersSequence.Executables.Remove(
                SSISWrapperFacade.Instance.PackageWrapper.TransferLoop);
            }
        }

        private void RemovePrecedenceConstraints()
        {
            PrecedenceConstraintEnumerator precedenceConstraintEnumerator;
            precedenceConstraintEnumerator = SSISWrapperFacade.Instance.PackageWrapper.Package.PrecedenceConstraints.GetEnumerator();
            // Matches are gathered first so the constraint collection is not changed while it is
            // enumerated.
            List<PrecedenceConstraint> constraintsToRemove = new List<PrecedenceConstraint>();
            while (precedenceConstraintEnumerator.MoveNext())
            {
                PrecedenceConstraint constraint = precedenceConstraintEnumerator.Current;
                // A constraint matches when TransferLoop is at either end.
                if (constraint.ConstrainedExecutable == SSISWrapperFacade.Instance.PackageWrapper.TransferLoop
                    || constraint.PrecedenceExecutable == SSISWrapperFacade.Instance.PackageWrapper.TransferLoop)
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
            Sequence seq = SSISWrapperFacade.Instance.PackageWrapper.GetSequence("Transfers");

            // When no Transfers sequence is found, nothing is removed.
            if (seq != null)
            {
                SSISWrapperFacade.Instance.PackageWrapper.Package.Executables.Remove(seq);
            }
        }
    }
}
