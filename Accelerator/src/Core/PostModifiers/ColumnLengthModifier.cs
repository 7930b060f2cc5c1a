/*
 * Widens warehouse string columns whose ERP source column is longer than the length the transfer
 * expects. Execute calls ModifyLengths, which calls Modify. Modify walks each column transfer of
 * each transformation, reads the source table from the ERP database and compares lengths. When it
 * widens a column, it updates both the warehouse table and the matching destination column of any
 * transformation that reads from that target table.
 */
using System;
using System.Collections.Generic;

namespace Accelerator.Core.PostModifiers
{
    public class ColumnLengthModifier
    {
        private Core.InstallationActions.ActionStatus ModifyLengths(List<Core.TransferModels.TransferModel> models)
        {
            InstallationActions.ActionStatus status = InstallationActions.ActionStatus.Success;
            try
            {
                status = Modify(models);
            }
            catch (Exception)
            {
                status = InstallationActions.ActionStatus.Error;
            }

            return status;
        }

        /// <summary>
        /// Catches its own exceptions and returns Error, so the handler in ModifyLengths is reached
        /// only if something outside this try fails. Columns widened before an exception stay
        /// widened.
        /// </summary>
        public InstallationActions.ActionStatus Modify(List<Core.TransferModels.TransferModel> models)
        {
            InstallationActions.ActionStatus actionStatus = InstallationActions.ActionStatus.Success;

            try
            {
                foreach (Core.TransferModels.TransferModel transferModel in models)
                {
                    foreach (Core.SSIS.Model.ModelTransformation transformation in transferModel.Transformations)
                    {
                        foreach (Core.SSIS.Model.ModelColumnTransformation ct in transformation.Transfers)
                        {
                            // Transfers with a preformatted source are skipped, because their name
                            // is an expression, not a column that can be looked up.
                            if ((ct.FromColumn != null) && (!ct.FromColumn.Preformatted))
                            {
                                // The source table is read once for each column transfer, not once
                                // for each transformation.
                                ErpTable erpTable = transferModel.Company.ErpDatabase.ReadTable(transformation.SourceTable.Name);
                                if (erpTable != null)
                                {
                                    ErpColumn erpColumn = erpTable.FindColumn(ct.FromColumn.Name);
                                    // Widening happens only for an nvarchar source and a DT_WSTR
                                    // destination that is strictly shorter, so columns only ever
                                    // grow. For example, an ERP nvarchar(60) feeding a destination
                                    // of length 30 qualifies, and the new length is whatever
                                    // StringLength returns for 60.
                                    if ((erpColumn != null) && (erpColumn.DataType.Datatype == "nvarchar")
                                        && (ct.ToColumn.DataType == SSISVirtualRuntimeDataType.DT_WSTR)
                                        && (erpColumn.DataType.Length > ct.ToColumn.Length))
                                    {
                                        int newLength = transferModel.Company.ErpDatabase.StringLength(erpColumn.DataType.Length);
                                        ct.ToColumn.Length = newLength;
                                        Datawarehouse.DatawarehouseFactory.Instance.Datawarehouse.UpdateColumnLength(transformation.TargetTable.Name, ct.ToColumn.Name, newLength);
                                        // Update IndetifyChanges if exists
                                        SSIS.Model.ModelTransformation mt = SSIS.Repository.SsisTransformationRepository.Instance.FindViaTransformationFromSourceName(transformation.TargetTable.Name);
                                        if(mt != null)
                                        {
                                            SSIS.Model.ModelDestinationColumn mdc = mt.GetDestinationColumn(ct.ToColumn.Name);
                                            if (mdc != null)
                                            {
                                                mdc.Length = newLength;
                                                Datawarehouse.DatawarehouseFactory.Instance.Datawarehouse.UpdateColumnLength(mt.TargetTable.Name, mdc.Name, newLength);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                actionStatus = InstallationActions.ActionStatus.Error;
            }
            return actionStatus;
        }

        public InstallationActions.ActionStatus Execute(List<Core.TransferModels.TransferModel> models)
        {
            return ModifyLengths(models);
        }
    }
}
