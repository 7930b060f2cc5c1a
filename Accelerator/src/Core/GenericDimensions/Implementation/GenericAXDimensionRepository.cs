/*
 * Finds fact transformations whose source table has generic DIMENSION columns and records how
 * many, in one shared repository instance. LoadGenericDimensions walks every transfer model's
 * transformations whose target name starts with "f". For each, it probes the source table for
 * numbered dimension columns and stores an info entry when any exist. GenericDimensionCount and
 * both lookups read the GenericDimensionInfos list, so LoadGenericDimensions has to run before
 * them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.Common;
using Accelerator.Core.XMLAModel;
using Accelerator.Core.ProductRename.Service.NAV;
using Accelerator.Registry;
using Accelerator.Core.TransferModels;
using Accelerator.Core.SSIS.Model;

namespace Accelerator.Core.GenericDimensions.Implementation
{
    public class GenericAXDimensionRepository
    {
		
        #region Singleton
        private static GenericAXDimensionRepository instance;

        static GenericAXDimensionRepository()
        {
            instance = new GenericAXDimensionRepository();
        }
        #endregion

        /// <summary>
        /// Highest DimensionCount over all infos; 0 when the list is empty.
        /// </summary>
        public int GenericDimensionCount
        {
            get
            {
                int result = 0;
                foreach (DynamicsAXGenericDimensionInfo info in this.GenericDimensionInfos)
                {
                    result = Math.Max(result, info.DimensionCount);
                }
                return result;
            }
        }

        /// <summary>
        /// Appends to GenericDimensionInfos without clearing it first, so calling it again adds the
        /// same tables again; the lookups still return the first match.
        /// </summary>
        public void LoadGenericDimensions()
        {
            foreach (TransferModel model in TransferModelRepository.Instance.TransferModels)
            {
                foreach (ModelTransformation transformation in model.Transformations)
                {
                    // StartsWith without a comparison option is case-sensitive, so targets
                    // starting with "F" are not scanned.
                    if (transformation.TargetTable.Name.StartsWith("f"))
                    {
                        int dimensionCount = 0;

                        // Index 1 probes "DIMENSION"; indexes 2 to 9 probe "DIMENSION2_" to
                        // "DIMENSION9_". The count is the highest index found, gaps included:
                        // DIMENSION and DIMENSION3_ alone give 3.
                        for (int i = 1; i < 10; i++)
                        {
							string dimension;
							
							if (i == 1)
							{
								dimension = "DIMENSION";
							}
							else
							{
								dimension = "DIMENSION" + i.ToString() + "_";
							}
                        
                            bool columnExists = model.Company.ErpDatabase.ColumnExists(transformation.SourceTable.Name, dimension);

                            if (columnExists)
                            {
                                dimensionCount = Math.Max(dimensionCount, i);
                            }
                        }

                        if (dimensionCount > 0)
                        {
                            DynamicsAXGenericDimensionInfo info = new DynamicsAXGenericDimensionInfo();

                            info.SourceFactTableName = transformation.SourceTable.Name;
                            info.TargetFactTableName = transformation.TargetTable.Name;
                            info.DimensionCount = dimensionCount;

                            this.GenericDimensionInfos.Add(info);
                        }
                    }
                }
            }
        }

        public static GenericAXDimensionRepository Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Matches on the target table name, ignoring case.
        /// </summary>
        public bool HasGenericDimensions(string TargetFactTableName)
        {
            bool retVal = false;

            foreach (DynamicsAXGenericDimensionInfo info in this.GenericDimensionInfos)
            {
                if (String.Compare(info.TargetFactTableName, TargetFactTableName, true) == 0)
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Matches on the source table name ignoring case; returns null when none matches.
        /// </summary>
        public DynamicsAXGenericDimensionInfo GetGenericDimensionInfoBySource(string SourceTableName)
        {
            DynamicsAXGenericDimensionInfo retVal = null;

            foreach (DynamicsAXGenericDimensionInfo info in this.GenericDimensionInfos)
            {
                if (String.Compare(info.SourceFactTableName, SourceTableName, true) == 0)
                {
                    retVal = info;
                    break;
                }
            }

            return retVal;
        }
		
        /// <summary>
        /// Filled here only by LoadGenericDimensions; public, so callers share and can change the
        /// same list.
        /// </summary>
        public List<DynamicsAXGenericDimensionInfo> GenericDimensionInfos = new List<DynamicsAXGenericDimensionInfo>();
    }
}
