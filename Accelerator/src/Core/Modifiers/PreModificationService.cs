/*
 * Runs the pre-modification tasks over all transfer models through one shared instance; the task
 * list holds a single RenameService.
 */
using System;
using System.Collections.Generic;
using Accelerator.Core.XMLAModel;
using Accelerator.Core.ProductRename.Service;
using Accelerator.Core.TransferModels;
using Accelerator.Core.InstallationActions;
using Accelerator.Data;

namespace Accelerator.Core.Modifiers
{
    public class PreModificationService
    {
        private List<IModifyTask> preTasks;

        private static PreModificationService instance;

        static PreModificationService()
        {
            instance = new PreModificationService();
        }

        private PreModificationService()
        {
            preTasks = new List<IModifyTask>();
            preTasks.Add(new ProductRename.Service.RenameService());
        }

        public static PreModificationService Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Posts a progress message, then passes the repository's transfer models to each task in
        /// order. The returned status is that of the last task run. Exceptions propagate to the
        /// caller and stop later tasks.
        /// </summary>
        public ActionStatus RunPreModificationTasks()
        {
            UIProgressMessages.Instance.AddMessage(Translator.TranslateUI("transferModelsLoading", new LangContext[1]));

            ActionStatus result = ActionStatus.Success;

            foreach (IModifyTask task in preTasks)
            {
                try
                {
                    result = task.Execute(TransferModelRepository.Instance.TransferModels);
                }
                catch (Exception)
                {
                    throw;
                }
            }

            return result;
        }
    }
}
