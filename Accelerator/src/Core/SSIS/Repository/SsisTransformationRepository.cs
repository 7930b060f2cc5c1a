/*
 * Singleton repository of transformations. When the type is first used, it fills
 * internalTransformations from BaseModel's internal model and keeps that list for its whole
 * lifetime. The Find functions search that cached internal list, while the Special functions
 * search the first transfer model in TransferModelRepository. The final-table lookups join the
 * two: they find a transfer by source name, then check whether its target is also the source of an
 * internal transformation.
 */
using System.Collections.Generic;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.SSIS.Wrapper;
using Accelerator.Data;
using Accelerator.Registry;
using Accelerator.Core.TransferModels;

namespace Accelerator.Core.SSIS.Repository
{
    public class SsisTransformationRepository
    {
        private static SsisTransformationRepository instance;
        private List<ModelTransformation> internalTransformations;

        /// <summary>
        /// Runs inside the static constructor, so an exception from loading the internal model
        /// surfaces as a TypeInitializationException the first time the class is used.
        /// </summary>
        private SsisTransformationRepository()
        {
            this.internalTransformations = this.GetAllInternalTransformations();
        }

        static SsisTransformationRepository()
        {
            instance = new SsisTransformationRepository();
        }

        public List<ModelTransformation> InternalTransformations => this.internalTransformations;

        public static SsisTransformationRepository Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Reports progress as "company: transformation" for each base transformation and returns
        /// copies, so changes to the returned list do not reach the facade's model.
        /// </summary>
        public List<ModelTransformation> GetAllTransformations(AcceleratorCompany company)
        {
            var transformationsList = new List<ModelTransformation>();
            foreach (var transformation in BaseModel.Instance.GetBaseModel(company))
            {
                UIProgressMessages.Instance.AddMessage($"{company.Name}: {transformation.TransformationName}");
                var t = (ModelTransformation)transformation.Clone();
                // Clones the clone; the stored item shares no objects with the base model entry.
                transformationsList.Add((ModelTransformation)t.Clone());
            }
            return transformationsList;
        }

        private List<ModelTransformation> GetAllInternalTransformations()
        {
            var transformationsList = new List<ModelTransformation>();
            foreach (var transformation in BaseModel.Instance.GetInternalBaseModel())
            {
                var t = (ModelTransformation)transformation.Clone();
                transformationsList.Add((ModelTransformation)t.Clone());
            }

            return transformationsList;
        }

        #region Find functions

        /// <summary>
        /// Returns the source table name of the first internal transformation whose target matches,
        /// ignoring case, or an empty string, not null, when nothing matches.
        /// </summary>
        public string FindViaTableName(string destinationTableName)
        {
            string result = "";
            foreach (var t in Instance.InternalTransformations)
            {
                if (t.TargetTable.Name.Equals(destinationTableName, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    result = t.SourceTable.Name;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Despite its name, this matches on TargetTable, ignoring case, and returns the cached
        /// object itself, not a copy, or null.
        /// </summary>
        public ModelTransformation FindViaTransformationFromName(string destinationTableName)
        {
            ModelTransformation result = null;
            foreach (var t in internalTransformations)
            {
                if (t.TargetTable.Name.Equals(destinationTableName, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    result = t;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Case-insensitive match on SourceTable among the internal transformations; returns the
        /// cached instance or null.
        /// </summary>
        public ModelTransformation FindViaTransformationFromSourceName(string sourceTableName)
        {
            ModelTransformation result = null;
            foreach (var t in internalTransformations)
            {
                if (t.SourceTable.Name.Equals(sourceTableName, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    result = t;
                    break;
                }
            }
            return result;
        }
        #endregion

        #region Special functions

        /// <summary>
        /// Two hops: first the target of the first transfer-model entry whose source equals name
        /// exactly (case-sensitive), then, if an internal transformation uses that target as its
        /// source, that transformation's target. For example, A maps to B in the transfer model and
        /// B maps to C internally, so the result is C; without an internal B it stays B, and it is
        /// null if A is not found.
        /// </summary>
        public string FindFinalDestinationTableFromSourceTable(string name)
        {
            string destinationTable = null;

            foreach (ModelTransformation trans in TransferModelRepository.Instance.TransferModels[0].Transformations)
            {
                if (trans.SourceTable.Name == name)
                {
                    destinationTable = trans.TargetTable.Name;
                    break;
                }
            }

            //we found a destination table - is it also a source table
            if (destinationTable != null)
            {
                ModelTransformation s = FindViaTransformationFromSourceName(destinationTable);
                if (s != null)
                    destinationTable = s.TargetTable.Name;
            }

            return destinationTable;
        }

        /// <summary>
        /// Same two-hop lookup as FindFinalDestinationTableFromSourceTable, but returns the
        /// transformation itself: the internal one when the target chains on, otherwise the
        /// transfer-model one.
        /// </summary>
        public ModelTransformation FindFinalTransformationFromSourceTable(string name)
        {
            ModelTransformation t = null;

            foreach (ModelTransformation trans in TransferModelRepository.Instance.TransferModels[0].Transformations)
            {
                if (trans.SourceTable.Name == name)
                {
                    t = trans;
                    break;
                }
            }

            //we found a transformation - is destination table also a source table
            if (t != null)
            {
                ModelTransformation s = FindViaTransformationFromSourceName(t.TargetTable.Name);
                if (s != null)
                    t = s;
            }

            return t;
        }

        /// <summary>
        /// Exact, case-sensitive match on target name in the first transfer model; returns the
        /// first hit or null.
        /// </summary>
        public ModelTransformation FindTransformationFromDestinationTable(string name)
        {
            ModelTransformation t = null;

            foreach (ModelTransformation trans in TransferModelRepository.Instance.TransferModels[0].Transformations)
            {
                if (trans.TargetTable.Name == name)
                {
                    t = trans;
                    break;
                }
            }

            return t;
        }

        /// <summary>
        /// True if any transformation in the first transfer model has exactly this source name; it
        /// scans the whole list without stopping early.
        /// </summary>
        public bool IsSourceTableTransferred(string name)
        {
            bool result = false;
            foreach (ModelTransformation trans in TransferModelRepository.Instance.TransferModels[0].Transformations)
            {
                if (name == trans.SourceTable.Name)
                {
                    result = true;
                }
            }

            return result;
        }

        public ModelTransformation FindTransformationFromSourceTable(string name)
        {
            ModelTransformation t = null;

            foreach (ModelTransformation trans in TransferModelRepository.Instance.TransferModels[0].Transformations)
            {
                if (trans.SourceTable.Name == name)
                {
                    t = trans;
                    break;
                }
            }

            return t;
        }

        /// <summary>
        /// Returns the shared SourceTable object of the first transfer whose target equals
        /// destinationTable exactly, or null.
        /// </summary>
        public ModelTable FindSourceTableFromDestinationTable(string destinationTable)
        {
            ModelTable t = null;

            foreach (ModelTransformation trans in TransferModelRepository.Instance.TransferModels[0].Transformations)
            {
                if (trans.TargetTable.Name == destinationTable)
                {
                    t = trans.SourceTable;
                    break;
                }
            }
            return t;
        }

        /// <summary>
        /// Only the first transformation whose target name matches table.Name is searched; the
        /// outer break runs even when no column matched, so the result is then null even if a later
        /// transformation has the column. table must not be null.
        /// </summary>
        public ModelColumn FindSourceColumn(ModelTable table, string columnName)
        {
            ModelColumn result = null;
            foreach (ModelTransformation t in TransferModelRepository.Instance.TransferModels[0].Transformations)
            {
                if (t.TargetTable.Name == table.Name)
                {
                    foreach (ModelColumnTransformation column in t.Transfers)
                    {
                        if (column.FromColumn.Name == columnName)
                        {
                            result = column.FromColumn;
                            break;
                        }
                    }
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Compares names after CompanyRegistry's StripCompanyName is applied to both sides, and
        /// returns the matching transfer's TargetTable, not its SourceTable.
        /// </summary>
        public ModelTable FindSourceTable(string sourceTableName)
        {
            ModelTable result = null;

            foreach (ModelTransformation trans in TransferModelRepository.Instance.TransferModels[0].Transformations)
            {
                if (CompanyRegistry.Instance.StripCompanyName(trans.SourceTable.Name) == CompanyRegistry.Instance.StripCompanyName(sourceTableName))
                {
                    result = trans.TargetTable;
                    break;
                }
            }

            return result;
        }
        #endregion
    }
}
