/*
 * Builds a single package-level data flow task for this writer type, without a sequence, loop or
 * SQL task, and clears earlier transfer objects from the package. Every call produces a task named
 * "Transfer All tables", whatever the company, and hands the same task back both as
 * outerExecutable and as the result. PreparePackage removes constraints leading into the wrapper's
 * Transfer executable, then the Transfers sequence, then the main pipe found under "Transfer".
 */
using System.Collections.Generic;
using TaskHost = Microsoft.SqlServer.Dts.Runtime.TaskHost;
using Executable = Microsoft.SqlServer.Dts.Runtime.Executable;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Accelerator.Core.SSIS.Wrapper;
using Accelerator.Core.TransferModels;


namespace Accelerator.Core.SSIS.SsisWriter
{
    public class SsisTypeBWriter : ISsisTypeWriter
    {
        public TaskHost GenerateSsisTransferContainer(TransferModel model, out Executable outerExecutable, Package package)
        {
            // Forwards with an empty postfix.
            return GenerateSsisTransferContainer(model, out outerExecutable, package, "");
        }

        public TaskHost GenerateSsisTransferContainer(TransferModel model, out Executable outerExecutable, Package package, string postfix)
        {
            string ssisSafeName = SsisPackageUtilities.MakeSafeSSISComponentName(model.Company.Name);


            // Formatting with an empty argument array leaves the text unchanged, so the name
            // carries no company name or postfix.
            TaskHost dataFlowTask = SsisStructureWriter.Instance.CreateDataFlowTask(
                                        string.Format("Transfer All tables", new object[] { }),
                                        package);

			// The data flow task sits directly in the package, so it is also the outermost
			// executable.
			outerExecutable = dataFlowTask;
            return dataFlowTask;
        }

        public void PreparePackage()
        {
            // The sequence and pipe removals each do nothing when their lookup returns null.
            RemovePrecedenceConstraints();
            RemoveExistingTransferSequence();
            RemoveExistingTransfer();
        }

        private void RemoveExistingTransferSequence()
        {
            Sequence seq = SSISWrapperFacade.Instance.PackageWrapper.GetSequence("Transfers");

            if (seq != null)
            {
                SSISWrapperFacade.Instance.PackageWrapper.Package.Executables.Remove(seq);
            }
        }

        private void RemoveExistingTransfer()
        {
            TaskHost mainPipe = SSISWrapperFacade.Instance.PackageWrapper.GetMainPipe("Transfer");
            if (mainPipe != null)
            {
                SSISWrapperFacade.Instance.PackageWrapper.Package.Executables.Remove(mainPipe);
            }
        }

        /// <summary>
        /// Method to remove precedence constraints on the package.
        /// The precedence constraint might be connected to the Transfer task, who will be removed by RemoveExistingTransfer()
        /// </summary>
        private void RemovePrecedenceConstraints()
        {
            PrecedenceConstraintEnumerator precedenceConstraintEnumerator;
            precedenceConstraintEnumerator = SSISWrapperFacade.Instance.PackageWrapper.Package.PrecedenceConstraints.GetEnumerator();
            // Matches are collected into a list first so the constraint collection is not modified
            // during enumeration.
            List<PrecedenceConstraint> toRemove = new List<PrecedenceConstraint>();
            while (precedenceConstraintEnumerator.MoveNext())
            {
                PrecedenceConstraint constraint = precedenceConstraintEnumerator.Current;
                // Only constraints whose target is Transfer match; constraints leading out of
                // Transfer stay in the package.
                if (constraint.ConstrainedExecutable == SSISWrapperFacade.Instance.PackageWrapper.Transfer)
                {
                    toRemove.Add(constraint);
                }
            }
            foreach (PrecedenceConstraint constraint in toRemove)
            {
                SSISWrapperFacade.Instance.PackageWrapper.Package.PrecedenceConstraints.Remove(constraint);
            }
        }
    }
}
