/*
 * Adds company scoping to transfer models and warehouse tables, depending on the product id. For
 * "dynamicsax", transformations that pump DATAAREAID get a filter listing the registered
 * companies, and the filter also checks partition when the generation is above 2. The "ga" product
 * gets nothing added. Other products get a constant company-id column in every transfer.
 * AddCompanyColumn and GetCompanyColumnTemplate describe the matching warehouse columns.
 */
using Accelerator.Core.InstallationActions;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.TransferModels;
using Accelerator.Registry;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Accelerator.Core.PostModifiers
{
    public class AddCompanyModifier
    {
        /// <summary>
        /// Applies the company change to every transformation of every model. The first exception
        /// stops the loop and returns Error, and any transformations already changed stay changed.
        /// </summary>
        private InstallationActions.ActionStatus AddCompany(List<TransferModel> models)
        {
            InstallationActions.ActionStatus actionStatus = InstallationActions.ActionStatus.Success;
            try
            {
                foreach (TransferModel transferModel in models)
                {
                    foreach (ModelTransformation transformation in transferModel.Transformations)
                    {
                        AddCompanyColumnTransformation(transferModel, transformation);
                    }
                }
            }
            catch (Exception)
            {
                actionStatus = InstallationActions.ActionStatus.Error;
            }
            return actionStatus;
        }

        /// <summary>
        /// Doubles single quotes so a company code can sit inside a SQL string literal. For
        /// example, O'Neil becomes O''Neil, and null is returned unchanged.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public void AddCompanyColumnTransformation(TransferModel transferModel, ModelTransformation transformation)
        {
            if (GlobalsRegistry.Product.Id == "dynamicsax")
            {
                if (transformation.IsColumnPumped("DATAAREAID"))
                {
                    if (GlobalsRegistry.Product.Generation > 2)
                    {
                        bool partitionPumped = transformation.IsColumnPumped("PARTITION");
                        ModelWhereItem whereItem = new ModelWhereItem();
                        whereItem.WhereType = WhereType.Hardcoded;
                        // The item is added to the list before its value is built. This is fine
                        // because the list holds the same object, which is filled in by the code
                        // below.
                        transformation.WhereItems.Add(whereItem);
                        whereItem.ColumnValue = "";
                        foreach (AcceleratorCompany ac in Registry.CompanyRegistry.Instance.Companies)
                        {
                            if (whereItem.ColumnValue != "")
                            {
                                whereItem.ColumnValue += "\nOR\n";
                            }
                            if (partitionPumped)
                            {
                                whereItem.ColumnValue += "(";
                            }
                            // With companies usmf and demf in partition 1 and PARTITION pumped,
                            // the value becomes "((DATAAREAID = 'usmf' AND PARTITION =
                            // 1)\nOR\n(DATAAREAID = 'demf' AND PARTITION = 1))". Without PARTITION
                            // pumped, each part is just the DATAAREAID comparison.
                            whereItem.ColumnValue += string.Format("DATAAREAID = '{0}'", EscapeLiteral(ac.Code));
                            if (partitionPumped)
                            {
                                whereItem.ColumnValue += string.Format(" AND PARTITION = {0})", ac.PartitionID);
                            }
                        }
                        whereItem.ColumnValue = "(" + whereItem.ColumnValue + ")";
                    }
                    else
                    {
                        ModelWhereItem whereItem = new ModelWhereItem();
                        whereItem.ColumnName = "DATAAREAID";
                        whereItem.ColumnOperator = "in";
                        whereItem.WhereType = WhereType.FixedValue;
                        transformation.WhereItems.Add(whereItem);
                        string values = "(";
                        foreach (AcceleratorCompany ac in Registry.CompanyRegistry.Instance.Companies)
                        {
                            values += string.Format("'{0}'", EscapeLiteral(ac.Code));
                            values += ",";
                        }
                        // Drops the trailing comma, so companies usmf and demf give
                        // "('usmf','demf')".
                        values = values.Substring(0, values.Length - 1);
                        values += ")";
                        whereItem.ColumnValue = values;
                    }
                }
            }


            else if (GlobalsRegistry.Product.Id == "ga")
            {

            }
            else
            {
                Core.SSIS.Model.ModelColumnTransformation newTransformation = new Core.SSIS.Model.ModelColumnTransformation();
                ModelColumn fromColumn = new ModelColumn();
                fromColumn.Preformatted = true;
                // The source side is a constant expression rather than a real column. For example,
                // a company Id of 3 and a column name of CompanyId give: 3 as "CompanyId".
                // Preformatted marks it so that column-based steps, such as length widening, skip
                // it.
                fromColumn.Name = string.Format("{0} as \"{1}\"", transferModel.Company.Id, Registry.AcceleratorRegistry.Instance.CompanyIdColumnName);
                ModelDestinationColumn toColumn = new ModelDestinationColumn();
                toColumn.Name = Registry.AcceleratorRegistry.Instance.CompanyIdColumnName;
                toColumn.DataType = SSISVirtualRuntimeDataType.DT_I4;
                newTransformation.FromColumn = fromColumn;
                newTransformation.ToColumn = toColumn;
                transformation.Transfers.Add(newTransformation);
            }
        }

        /// <summary>
        /// Adds the warehouse columns that match the company filtering in
        /// AddCompanyColumnTransformation. For "dynamicsax" these are DataAreaID as nvarchar(100),
        /// plus Partition as bigint when the generation is above 2. For every other product id it
        /// is a single int company-id column.
        /// </summary>
        public void AddCompanyColumn(DW.IDWTable table)
        {
            if (GlobalsRegistry.Product.Id == "dynamicsax")
            {
                DW.IDWColumn column = new DW.DWColumn();
                column.Name = "DataAreaID";
                column.DataType = "nvarchar";
                column.Length = 100;
                table.AddColumn(column);
                if (GlobalsRegistry.Product.Generation > 2)
                {
                    column = new DW.DWColumn();
                    column.Name = "Partition";
                    column.DataType = "bigint";
                    table.AddColumn(column);
                }
            }
            else
            {
                DW.IDWColumn column = new DW.DWColumn();
                column.Name = Registry.AcceleratorRegistry.Instance.CompanyIdColumnName;
                column.DataType = "int";
                table.AddColumn(column);
            }
        }

        public InstallationActions.ActionStatus Execute(List<TransferModel> models)
        {
            return AddCompany(models);
        }

        /// <summary>
        /// Returns null for "dynamicsax", so callers must handle a missing template. For every
        /// other product id, the template is an int column named after the company-id column.
        /// </summary>
        public DW.IDWColumn GetCompanyColumnTemplate()
        {
            DW.IDWColumn column = null;
            if (GlobalsRegistry.Product.Id != "dynamicsax")
            {
                column = new DW.DWColumn();
                column.Name = Registry.AcceleratorRegistry.Instance.CompanyIdColumnName;
                column.DataType = "int";
            }
            return column;
        }
    }
}
