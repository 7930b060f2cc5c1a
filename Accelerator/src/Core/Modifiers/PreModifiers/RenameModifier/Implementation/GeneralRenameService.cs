/*
 * Checks each transfer model's transformations against the company's ERP tables and rewrites table
 * and column names to the names the database reports. A transformation is moved to
 * SkippedTransformations when its source table is missing, all its transfers lose their columns,
 * or a WHERE or incremental column is missing. A single transfer whose column is missing moves to
 * SkippedTransfers. RenameTable and RenameColumn return their input unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Accelerator.Core.ProductRename.Service;
using Accelerator.Core.TransferModels;
using Accelerator.Core.InstallationActions;
using Accelerator.Core.SSIS.Model;

namespace Accelerator.Core.Modifiers.PreModifiers.RenameModifier.Implementation
{
    public class GeneralRenameService : IProductRenameService
    {
        /// <summary>
        /// Returns Error if anything throws; changes already made to earlier models and
        /// transformations stay in place, and later ones are left as they were.
        /// </summary>
        public ActionStatus PerformRename(List<TransferModel> models)
        {
            ActionStatus result = ActionStatus.Success;

            try
            {
                foreach (TransferModel transferModel in models)
                {
                    int i = 0;
                    // i advances only when the transformation is kept, because Remove shifts the
                    // next item into index i.
                    while (i < transferModel.Transformations.Count)
                    {
                        bool doThrow = false;

                        ModelTransformation transformation = transferModel.Transformations[i];

                        string sourceTableName = transformation.SourceTable.Name;

                        // A null table marks the transformation for skipping without looking at
                        // its columns.
                        ErpTable sourceTableObject = transferModel.Company.ErpDatabase.ReadTable(sourceTableName);
                        
                        if (sourceTableObject == null)
                        {
                            doThrow = true;
                        }
                        else
                        {
                            #region Replace table name in From tables

                            List<string> fromTables = new List<string>();
                            fromTables.Add(sourceTableName);
                            // FromTables becomes a list holding only the source name as given, set
                            // before the table's reported name is applied at the end.
                            transformation.FromTables = fromTables;

                            #endregion
                        }

                        if (!doThrow)
                        {
                            #region Check transfers

                            int j = 0;
                            // Same index rule as the outer loop: j stays put when the current
                            // transfer is removed.
                            while (j < transformation.Transfers.Count)
                            {
                                bool jumpToNextTransfer = false;

                                ModelColumnTransformation modelColumnTransformation = transformation.Transfers[j];

                                string slaveColumnname = modelColumnTransformation.FromColumn.Name;

                                ErpColumn tableColumn = sourceTableObject.FindColumn(slaveColumnname);

                                if (tableColumn == null)
                                {
                                    transformation.SkippedTransfers.Add(modelColumnTransformation);
                                    transformation.Transfers.Remove(modelColumnTransformation);

                                    //we deleted current transfer, so there is no need to increment j
                                    jumpToNextTransfer = true;
                                }
                                else
                                {
                                    // The column takes the name FindColumn reports, which may
                                    // differ from the name in the model.
                                    modelColumnTransformation.FromColumn.Name = tableColumn.Name;
                                }

                                if (!jumpToNextTransfer)
                                {
                                    j++;
                                }
                            }

                            // With no transfers left the transformation is skipped, except for
                            // versions whose name starts with "biacdk", ignoring case, which keep
                            // it.
                            if (transformation.Transfers.Count == 0)
                            {
                                doThrow = true;

                                if(GlobalsRegistry.VersionName.StartsWith("biacdk", true, CultureInfo.InvariantCulture))
                                {
                                    doThrow = false;
                                }
                            }

                            #endregion

                            #region Check and rename WHERE clause

                            // Any missing WHERE column skips the transformation; items before it
                            // have already been renamed.
                            foreach (ModelWhereItem item in transformation.WhereItems)
                            {
                                ErpColumn col = sourceTableObject.FindColumn(item.ColumnName);

                                if (col == null)
                                {
                                    doThrow = true;
                                    break;
                                }

                                item.ColumnName = col.Name;
                            }

                            // Incremental items follow the same rule as the WHERE items.
                            foreach (ModelWhereItem item in transformation.IncrementalItems)
                            {
                                ErpColumn col = sourceTableObject.FindColumn(item.ColumnName);

                                if (col == null)
                                {
                                    doThrow = true;
                                    break;
                                }

                                item.ColumnName = col.Name;
                            }

                            #endregion

                            #region Swap column name with fieldname attributes for Intellidealer when necessary
                            
                            // Only for product id "intellidealer": each set company, division and
                            // branch column takes its found name, or becomes null when not found;
                            // a missing one does not skip the transformation.
                            if(GlobalsRegistry.Product.Id == "intellidealer")
                            {
                                if (transformation.intellidealerCompanyColumn != null)
                                {
                                    ErpColumn compcol = sourceTableObject.FindColumn(transformation.intellidealerCompanyColumn);
                                    transformation.intellidealerCompanyColumn = compcol != null ? compcol.Name : null;
                                }

                                if (transformation.intellidealerDivisionColumn != null)
                                {
                                    ErpColumn divcol = sourceTableObject.FindColumn(transformation.intellidealerDivisionColumn);
                                    transformation.intellidealerDivisionColumn = divcol != null ? divcol.Name : null;
                                }

                                if (transformation.intellidealerBranchColumn != null)
                                {
                                    ErpColumn branchcol = sourceTableObject.FindColumn(transformation.intellidealerBranchColumn);
                                    transformation.intellidealerBranchColumn = branchcol != null ? branchcol.Name : null;
                                }
                            }

                            #endregion

                            // A kept transformation takes the table's reported name and its
                            // D365FODataAreaSpecific flag.
                            if (!doThrow)
                            {
                                transformation.SourceTable.Name = sourceTableObject.Name;
                                transformation.d365FODataAreaSpecific = sourceTableObject.D365FODataAreaSpecific;
                            }
                        }

                        #region Remove from list if doThorow = true

                        // Skipped transformations keep every change made to them above.
                        if (doThrow)
                        {
                            transferModel.SkippedTransformations.Add(transformation);
                            transferModel.Transformations.Remove(transformation);
                        }

                        #endregion

                        if (!doThrow)
                        {
                            i++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                result = ActionStatus.Error;
            }

            return result;
        }

        /// <summary>
        /// Returns the name unchanged; the company argument is not used.
        /// </summary>
        public string RenameTable(string w1Name, AcceleratorCompany company)
        {
            //for "Generic Dimension" package
            return w1Name;
        }

        /// <summary>
        /// Returns the column name unchanged; the company and table names are not used.
        /// </summary>
        public string RenameColumn(string companyName, string tableName, string columnName)
        {
            return columnName;
        }
    }
}
