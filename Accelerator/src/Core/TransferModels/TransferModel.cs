#region using

using System;
using System.Collections.Generic;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.SSIS.Repository;
using Accelerator.Core.SSIS.SsisWriter;

#endregion

namespace Accelerator.Core.TransferModels
{
    /// <summary>
    ///     A model containing transfers about how data should be moved from the ERP source to
    ///     the accelerator datawarehouse
    /// </summary>
    [Serializable]
    public class TransferModel
    {
        private AcceleratorCompany company;
        private ErpDatabasePlatform platform;
        private string transformationName;
        private bool serialize;
        private List<ModelTransformation> transformations;
        private List<ModelTransformation> skippedTransformations;
        private SsisWriterType transformationWriterType;
        private List<PreTransferTask> preTransferTasks;
        private string connectionId;
        private string dataSourceName;

        public TransferModel()
        {
            this.transformations = new List<ModelTransformation>();
        }

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="company">A company registry reflecting an ERP company</param>
        /// <param name="platform">A ERP platform</param>
        public TransferModel(AcceleratorCompany company, ErpDatabasePlatform platform)
        {
            if(company == null || platform == ErpDatabasePlatform.None)
            {
                throw new ArgumentNullException("Neither of the arguments must be null or empty");
            }

            this.company = company;
            this.platform = platform;
            this.transformations = new List<ModelTransformation>();
            this.skippedTransformations = new List<ModelTransformation>();
            this.serialize = false;
        }

        /// <summary>
        ///     Company for the model
        /// </summary>
        public AcceleratorCompany Company
        {
            get { return company; }
        }

        public List<PreTransferTask> PreTransferTasks
        {
            get { return preTransferTasks; }
            set { preTransferTasks = value; }
        }

        public string ConnectionId
        {
            get { return connectionId; }
            set { connectionId = value; }
        }

        public string DataSourceName
        {
            get { return dataSourceName; }
            set { dataSourceName = value; }
        }

        public SsisWriterType TransformationWriterType
        {
            get { return transformationWriterType; }
            set { transformationWriterType = value; }
        }

        /// <summary>
        ///     The ERP platform of the transfer
        /// </summary>
        public ErpDatabasePlatform Platform
        {
            get { return platform; }
            set { platform = value; }
        }

        /// <summary>
        ///     Used for debugging purposes, should the model be serialized after it is completed
        /// </summary>
        public bool Serialize
        {
            get { return serialize; }
            set { serialize = value; }
        }

        /// <summary>
        ///     All the transformations of the models,
        ///     every transformation reflects a table, like CustTable or Inventtable
        /// </summary>
        public List<ModelTransformation> Transformations
        {
            get { return transformations; }
            set { transformations = value; }
        }

        public string TransformationName
        {
            get { return transformationName; }
            set { transformationName = value; }
        }

        /// <summary>
        ///     Transformations that was skipped since no columns was pumped between the source and destination
        /// </summary>
        public List<ModelTransformation> SkippedTransformations
        {
            get { return skippedTransformations; }
            set { skippedTransformations = value; }
        }

        /// <summary>
        ///     Generates a list of tables that have incremental settings
        /// </summary>
        /// <returns>A comma seperated list of table names</returns>
        public string IncrementalTablesList()
        {
            var sb = "";
            foreach(var transformation in transformations)
            {
                if(transformation.IncrementalItems.Count > 0)
                {
                    sb = sb + ", " + transformation.SourceTable.Name;
                }
            }

            if(sb.Length > 1)
            {
                sb = sb.Remove(0, 2);
            }

            return sb;
        }

        /// <summary>
        ///     Finds a transformation from a given destination table name
        /// </summary>
        /// <param name="name">The table name of the destination table</param>
        /// <returns>A ModelTransformation or null if no match was found</returns>
        public ModelTransformation FindTransformationFromDestinationTable(string name, out bool isvia)
        {
            isvia = false;
            ModelTransformation activeTransformation = null;
            //Find the destination table
            foreach(var transformation in this.Transformations)
            {
                if(transformation.TargetTable.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    activeTransformation = transformation;
                    break;
                }
            }

            // The destination table could not be found, is it maybe via?
            if(activeTransformation == null)
            {
                isvia = true;
                // Find the original table (ie. CustTrans instead of CustTrans_via_PackingSlipTrans)
                string originalName = SsisTransformationRepository.Instance.FindViaTableName(name);
                foreach(var transformation in this.Transformations)
                {
                    if(transformation.TargetTable.Name.Equals(originalName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        activeTransformation = transformation;
                        break;
                    }
                }
            }

            return activeTransformation;
        }

        /// <summary>
        ///     Finds a transformation from a given source table name
        /// </summary>
        /// <param name="name">The table name of the source table</param>
        /// <returns>A ModelTransformation or null if no match was found</returns>
        public ModelTransformation FindTransformationFromSourceTable(string name)
        {
            ModelTransformation activeTransformation = null;
            //Find the source table
            foreach(var transformation in this.Transformations)
            {
                if(transformation.SourceTable.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    activeTransformation = transformation;
                    break;
                }
            }

            return activeTransformation;
        }

        /// <summary>
        ///     Sum of the transfers for the model
        /// </summary>
        /// <returns>Number of transfers</returns>
        public int ColumnTransferCount()
        {
            var sum = 0;
            foreach(var trans in transformations)
            {
                sum += trans.Transfers.Count;
            }

            return sum;
        }
    }
}
