/*
 * Singleton that builds and caches the transfer models for all registered companies. Initialize
 * picks the transformation type from the version name, then loads models with a factory chosen by
 * that type, either one model per company or one for all companies. TransferModels loads lazily
 * while the cached list is empty, and every load also runs the pre-modification tasks. Data source
 * models sit in a separate list, filled only through its setter and looked up by transformation
 * name.
 */
#region using

using System;
using System.Collections.Generic;
using System.Globalization;
using Accelerator.Core.Modifiers;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.TransferModels.Repository;
using Accelerator.Registry;

#endregion

namespace Accelerator.Core.TransferModels
{
    /// <summary>
    ///     TransferModel Repository
    /// </summary>
    [Serializable]
    public class TransferModelRepository
    {
        private static TransferModelRepository instance;
        private List<TransferModel> models;
        private List<TransferModel> dataSourceModels;

        /// <summary>
        /// This default applies when models load through TransferModels without Initialize having
        /// run first.
        /// </summary>
        private SsisTransformationType transformationType = SsisTransformationType.OneTransferForEachCompany;

        private TransferModelRepository()
        {
            this.models = new List<TransferModel>();
            this.dataSourceModels = new List<TransferModel>();
        }

        /// <summary>
        /// The static constructor creates the single instance before the class is first used.
        /// </summary>
        static TransferModelRepository()
        {
            instance = new TransferModelRepository();
        }

        /// <summary>
        ///     The instance of the TransferModelRepository
        /// </summary>
        public static TransferModelRepository Instance
        {
            get { return instance; }
        }

        public List<TransferModel> DataSourceModels
        {
            get { return dataSourceModels; }
            set { dataSourceModels = value; }
        }

        public void Initialize()
        {
            // The prefix checks ignore case, so a version name starting with any of these three
            // strings selects the all-companies type; any other name gets one transfer per
            // company.
            if(GlobalsRegistry.VersionName.StartsWith("biaax", true, CultureInfo.InvariantCulture) ||
               GlobalsRegistry.VersionName.StartsWith("biagoogleanalytics", true, CultureInfo.InvariantCulture) ||
               GlobalsRegistry.VersionName.StartsWith("biacdk", true, CultureInfo.InvariantCulture))
            {
                Instance.TransformationType = SsisTransformationType.OneTransferForAllCompanies;
            }
            else
            {
                Instance.TransformationType = SsisTransformationType.OneTransferForEachCompany;
            }

            LoadTransferModels();
        }

        /// <summary>
        ///     All the TransferModels
        /// </summary>
        public List<TransferModel> TransferModels
        {
            get
            {
                // An empty list triggers a load, so if the factory returns no models the load and
                // the pre-modification tasks repeat on every read.
                if(this.models.Count == 0)
                {
                    LoadTransferModels();
                }

                return this.models;
            }
        }

        public TransferModel GetDataSourceModel(string name)
        {
            TransferModel model = null;
            foreach(var m in dataSourceModels)
            {
                // Names are compared exactly, with case, and the first match wins; null is
                // returned when none match.
                if(m.TransformationName == name)
                {
                    model = m;
                    break;
                }
            }

            return model;
        }

        public SsisTransformationType TransformationType
        {
            get { return transformationType; }
            set { transformationType = value; }
        }

        private void LoadTransferModels()
        {
            IModelFactory factory = null;
            if(TransformationType == SsisTransformationType.OneTransferForEachCompany)
            {
                factory = new SingleModelFactory();
            }
            else
            {
                factory = new MultiModelFactory();
            }

            // Replaces the cached list as a whole; the pre-modification tasks run only after the
            // new models exist.
            this.models = factory.CreateModels(CompanyRegistry.Instance.Companies);
            PreModificationService.Instance.RunPreModificationTasks();
        }

        public bool AXIncrementalTransfer(string tableName)
        {
            bool retVal = false;
            // Only the first model's transformations are checked, so models must already be
            // loaded, since an empty list makes this index throw. The result is true only when
            // incremental update is on and the transformation targeting tableName pumps both
            // "modifieddatetime" and "recid".
            foreach(var trans in models[0].Transformations)
            {
                if(GlobalsRegistry.Instance.IncrementalUpdate && trans.TargetTable.Name == tableName &&
                   trans.IsColumnPumped("modifieddatetime") && trans.IsColumnPumped("recid"))
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }
    }
}
