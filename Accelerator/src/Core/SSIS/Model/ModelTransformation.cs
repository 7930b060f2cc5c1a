/*
 * Describes one table transfer: the source and target tables, the column mappings that are pumped
 * and those that are skipped, where-conditions, incremental conditions, extra source tables,
 * parameter mappings and a few company, division, branch and data-area settings. The lookup
 * methods scan Transfers, matching source-column names case-insensitively. Clone builds a deep
 * copy, so a caller can change the copy without touching the original.
 */
using System;
using System.Collections.Generic;

namespace Accelerator.Core.SSIS.Model
{
    [Serializable]
    public class ModelTransformation : ICloneable
    {
        private string transformationName;
        private ModelTable sourceTable;
        private ModelTable targetTable;
        /// <summary>
        /// Column mappings that are transferred; all lookup methods search only this list, never
        /// skippedTransfers.
        /// </summary>
        private List<ModelColumnTransformation> transfers;
        private List<ModelColumnTransformation> skippedTransfers;
        private List<string> fromTables;
        private List<ModelWhereItem> whereItems;
        private List<Wrapper.SsisCustomProperty> convertCustomProperties;
        private List<ModelWhereItem> incrementalItems;
        /// <summary>
        /// These public fields sit outside the properties and are copied one by one in Clone.
        /// </summary>
        public string intellidealerCompanyColumn;
        public string intellidealerDivisionColumn;
        public string intellidealerBranchColumn;
        public bool d365FODataAreaSpecific;

        private List<SourceParameterMapping> parameterMappings;

        /// <summary>
        /// Every list starts empty, so callers and Clone can add items right away without null
        /// checks.
        /// </summary>
        public ModelTransformation()
        {
            transfers = new List<ModelColumnTransformation>();
            skippedTransfers = new List<ModelColumnTransformation>();
            whereItems = new List<ModelWhereItem>();
            incrementalItems = new List<ModelWhereItem>();
            fromTables = new List<string>();
            convertCustomProperties = new List<Wrapper.SsisCustomProperty>();
            parameterMappings = new List<SourceParameterMapping>();
        }

        /// <summary>
        /// True if any transfer's source column matches the name, ignoring case. The loop does not
        /// stop at the first match, but the result is the same.
        /// </summary>
        public bool IsColumnPumped(string name)
        {
            bool result = false;
            foreach (ModelColumnTransformation column in transfers)
            {
                if (column.FromColumn.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the destination name of the first transfer whose source column matches
        /// case-insensitively, or null if none does; for example "custno" finds a mapping from
        /// "CUSTNO" and returns its ToColumn name.
        /// </summary>
        public string GetDestinationColumnName(string name)
        {
            string result = null;
            foreach (ModelColumnTransformation column in transfers)
            {
                if (column.FromColumn.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    result = column.ToColumn.Name;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Same search as GetDestinationColumnName, but returns the destination column object
        /// itself, shared rather than copied.
        /// </summary>
        public ModelDestinationColumn GetDestinationColumn(string name)
        {
            ModelDestinationColumn result = null;
            foreach (ModelColumnTransformation column in transfers)
            {
                if (column.FromColumn.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    result = column.ToColumn;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the source name as stored in the model, so a case-insensitive query such as
        /// "custno" gets back the stored spelling, such as "CUSTNO", or null if nothing matches.
        /// </summary>
        public string GetSourceColumnName(string name)
        {
            string result = null;
            foreach (ModelColumnTransformation column in transfers)
            {
                if (column.FromColumn.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    result = column.FromColumn.Name;
                    break;
                }
            }
            return result;
        }

        public List<SourceParameterMapping> ParameterMappings { get => parameterMappings; set => parameterMappings = value; }
        public List<string> FromTables { get => fromTables; set => fromTables = value; }
        public List<Wrapper.SsisCustomProperty> ConvertCustomProperties { get => convertCustomProperties; set => convertCustomProperties = value; }
        public List<ModelWhereItem> WhereItems { get => whereItems; set => whereItems = value; }
        public List<ModelWhereItem> IncrementalItems { get => incrementalItems; set => incrementalItems = value; }
        public string TransformationName { get => transformationName; set => transformationName = value; }
        public ModelTable SourceTable { get => sourceTable; set => sourceTable = value; }
        public ModelTable TargetTable { get => targetTable; set => targetTable = value; }
        public List<ModelColumnTransformation> Transfers { get => transfers; set => transfers = value; }
        public List<ModelColumnTransformation> SkippedTransfers { get => skippedTransfers; set => skippedTransfers = value; }

        /// <summary>
        /// Builds on a fresh instance whose lists are already empty, then adds clones of each
        /// transfer, where item, incremental item, parameter mapping and skipped transfer.
        /// SourceTable and TargetTable must not be null. ConvertCustomProperties is not copied, so
        /// the clone keeps the empty list from the constructor.
        /// </summary>
        public object Clone()
        {
            ModelTransformation result = new ModelTransformation();

            result.TransformationName = this.TransformationName;
            result.SourceTable = (ModelTable)this.SourceTable.Clone();
            result.TargetTable = (ModelTable)this.TargetTable.Clone();

            foreach (var transfer in this.Transfers)
            {
                result.Transfers.Add((ModelColumnTransformation)transfer.Clone());
            }
            foreach (var whereItem in this.WhereItems)
            {
                result.WhereItems.Add((ModelWhereItem)whereItem.Clone());
            }
            foreach (var whereItem in this.IncrementalItems)
            {
                result.IncrementalItems.Add((ModelWhereItem)whereItem.Clone());
            }
            foreach (var mapping in this.ParameterMappings)
            {
                result.ParameterMappings.Add((SourceParameterMapping)mapping.Clone());
            }
            foreach (var transfer in this.SkippedTransfers)
            {
                result.SkippedTransfers.Add((ModelColumnTransformation)transfer.Clone());
            }

            // fromTables gets a new list; strings cannot be changed, so copying the references is
            // enough.
            result.fromTables = new List<string>(fromTables);
            result.intellidealerCompanyColumn = intellidealerCompanyColumn;
            result.intellidealerDivisionColumn = intellidealerDivisionColumn;
            result.intellidealerBranchColumn = intellidealerBranchColumn;
            result.d365FODataAreaSpecific = d365FODataAreaSpecific;

            return result;
        }
    }
}
