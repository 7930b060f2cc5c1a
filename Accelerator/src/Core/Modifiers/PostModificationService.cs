/*
 * A process-wide singleton holds an ordered list of modify tasks, chosen once from the product id
 * when the type is first used; RunPostModificationTasks applies each task in turn to the shared
 * TransferModelRepository models. Column length and company handling always run first, followed by
 * the product-specific dimension tasks.
 */
using System;
using System.Collections.Generic;
using Accelerator.Core.XMLAModel;
using Accelerator.Core.ProductRename.Service;
using Accelerator.Core.TransferModels;
using Accelerator.Core.InstallationActions;
using Accelerator.Core.PostModifiers;

namespace Accelerator.Core.Modifiers
{
    public class PostModificationService
    {
        private List<IModifyTask> postTasks;

        private static PostModificationService instance;

        /// <summary>
        /// The static constructor runs only once, so GlobalsRegistry.Product must already be set
        /// when Instance is first read; a later change of product does not rebuild the task list.
        /// </summary>
        static PostModificationService()
        {
            instance = new PostModificationService();
        }

        private PostModificationService()
        {
            postTasks = new List<IModifyTask>();
			
            postTasks.Add(new PostModifiers.ColumnLengthService());
            postTasks.Add(new PostModifiers.AddCompanyService());

            if (GlobalsRegistry.Product.Id != "dynamicsax")
            {
                postTasks.Add(new GenericDimensions.Implementation.AddNAVGenericDimensionTables());
            }
            else
            {
                postTasks.Add(new GenericDimensions.Axapta.Implementation.AddAXGenericDimensionTables());
                postTasks.Add(new GenericDimensions.Axapta.Implementation.AddAXIncrementalStagingTables());
            }         
        }

        public static PostModificationService Instance
        {
            get
            {
                return instance;
            }
        }

        public ActionStatus RunPostModificationTasks()
        {
            ActionStatus result = ActionStatus.Success;

            foreach (IModifyTask task in postTasks)
            {
                try
                {
                    ActionStatus taskResult = task.Execute(TransferModelRepository.Instance.TransferModels);
                    // A non-Success status replaces the running result, so the last failing task
                    // decides: Error from one task followed by Warning from a later one returns
                    // Warning.
                    if (taskResult != ActionStatus.Success)
                    {
                        result = taskResult;
                    }
                }
                catch (Exception)
                {
                    // A rethrown exception ends the loop, so the remaining tasks do not run and no
                    // status is returned.
                    throw;
                }
            }

            return result;
        }
    }
}
