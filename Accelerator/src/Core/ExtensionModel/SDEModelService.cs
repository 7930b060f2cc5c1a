/*
 * Brings the transfer models, warehouse schema and DSV objects in line with the extension model
 * held by SDEModelRepository. UpdateModel runs fixed passes: a Dimension Set ID pass, extension
 * columns of master and data-source tables, cube measures, shared-dimension attributes with their
 * relation chains, cube usages, then MODIFIEDDATETIME/RECID columns for "dynamicsax". Each pass
 * finds or creates a ModelTransformation, adds a column transfer with AddColumnTransformation and
 * a warehouse column with AddDWColumn, and often mirrors the column into a downstream
 * transformation through AddFinalTransformationFromSource. All state lives in shared singleton
 * repositories; an exception stops the run and is returned as ActionStatus.Error.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using Accelerator.Core.Datawarehouse;
using Accelerator.Core.DSVModel;
using Accelerator.Core.DW;
using Accelerator.Core.GenericDimensions;
using Accelerator.Core.GenericDimensions.Implementation;
using Accelerator.Core.InstallationActions;
using Accelerator.Core.PostModifiers;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.SSIS.Repository;
using Accelerator.Core.TransferModels;
using Accelerator.ERP_Database;
using Accelerator.ERP_Database.Specific;
using Accelerator.Registry;
using Accelerator.Utilities;

#endregion NameSpaces

namespace Accelerator.Core.ExtensionModel
{
	/// <summary>
	/// Description of SDEModelService.
	/// </summary>
	public class SDEModelService
	{
		/// <summary>
		/// Returns ActionStatus.Success with Message left empty, or ActionStatus.Error with the
		/// exception's message after logging it. The passes depend on their order: the
		/// cube-reference pass calls EnsureInnerRelationSchema, which reads the transformations and
		/// DSV tables that the measure and attribute passes create, and the last pass, run only
		/// when Product.Id is "dynamicsax", sees every transformation added before it. Most steps
		/// search for an existing transfer, warehouse column or transformation before adding one,
		/// and copy the names they find back into the extension objects.
		/// </summary>
		public ActionStatus UpdateModel(out string Message)
		{
			// The out parameter must be assigned before any exit; it stays empty on success and is
			// overwritten only in the catch block.
			Message = "";

			// One try block covers every pass, so an exception in any helper ends the whole
			// update; the catch block does not undo additions already made to the repositories.
			try
			{
				// Shared by all passes and reassigned inside each loop over transfer models; after
				// such a loop it holds the transformation from the last transfer model visited,
				// and that is the one the following final-transformation lookup and DSV table use.
				ModelTransformation transformation = null;
				// Only GetCompanyColumnTemplate is used from this instance: when it returns a
				// template, key attributes get a column of that name inserted at position 0 of
				// their Columns.
				AddCompanyModifier addCompanyModifier = new AddCompanyModifier();
                // The Dimension Set ID pass runs only when the ERP generation is above
                // ERPGeneration.Nav5 and VersionName starts with "lsbi" ignoring case; otherwise
                // processing starts with the master data extension columns.
                if (GlobalsRegistry.Product.Generation > ERPGeneration.Nav5 && GlobalsRegistry.VersionName.StartsWith("lsbi", StringComparison.InvariantCultureIgnoreCase))
                {
                    //Ensure Dimension Set ID column in the fact tables
                    #region 
                    List<string> factTables;
                    // Destination table names whose transformation should carry a Dimension Set ID
                    // column: one entry per generic NAV dimension link, plus fVendorLedgerEntry
                    // when the FINANCE business area is active.
                    factTables = new List<string>();

                    for (int i = 0; i < GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks.Count; i++)
                    {
                        factTables.Add(GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks[i].FactTable);
                    }

                    // The vendor ledger fact table is added by its literal name even when no
                    // generic dimension link lists it.
                    if (BusinessAreasRegistry.Instance.IsBusinessAreaActive("FINANCE"))
                    {
                        factTables.Add("fVendorLedgerEntry");
                    }

                    foreach (string factTable in factTables)
                    {
                        // The fact table is checked against every transfer model, each with its
                        // own Company and ERP database, so each model's transformation gets the
                        // column independently.
                        foreach (TransferModel transferModel in TransferModelRepository.Instance.TransferModels)
                        {
                            bool isTransformationDimensionTable = false;
                            ErpTable erpTable = null;
                            ErpColumn erpColumn = null;

                            // Finds the transformation whose destination is the fact table; the
                            // out flag is not read in this pass. Models without such a
                            // transformation add nothing.
                            ModelTransformation linkTransformation = transferModel.FindTransformationFromDestinationTable(factTable, out isTransformationDimensionTable);
                            if (linkTransformation != null)
                            {
                                // The source table is read from the ERP database of this model's
                                // company by the transformation's source table name; if the
                                // database returns null nothing is added for this model.
                                erpTable = transferModel.Company.ErpDatabase.ReadTable(linkTransformation.SourceTable.Name);
                                if (erpTable != null)
                                {
                                    bool dimensionSetColumExist = false;
                                    // The presence check compares the lower-cased source column
                                    // name with "dimension set id", so a transfer from that column
                                    // in any letter case counts as present and the model is left
                                    // unchanged.
                                    foreach (ModelColumnTransformation columnTransformation in linkTransformation.Transfers)
                                    {
                                        if (columnTransformation.FromColumn.Name.ToLower() == "dimension set id")
                                        {
                                            dimensionSetColumExist = true;
                                            break;
                                        }
                                    }
                                    if (!dimensionSetColumExist)
                                    {
                                        //zet Dimension Set ID kolom als alleen factTable in een GenericLink object gevonden werd
                                        erpColumn = erpTable.FindColumn("dimension set id");
                                        // When the ERP table really has the column, all three
                                        // layers get it: a column transfer from the ERP name, a
                                        // warehouse column named DimensionSetID, and a mirrored
                                        // column on any downstream transformation.
                                        if (erpColumn != null)
                                        {
                                            //Add column transformation with column existing in ERP-source column
                                            AddColumnTransformation(linkTransformation, erpTable, erpColumn);

                                            // The warehouse column is named DimensionSetID
                                            // directly instead of camel-casing the ERP name;
                                            // AddDWColumn returns the existing column if the
                                            // target table already has one of that name.
                                            IDWColumn addedFactTableColumn = AddDWColumn(linkTransformation, erpTable.FindColumn(erpColumn.Name), "DimensionSetID");

                                            // Needs the column just returned by AddDWColumn,
                                            // because its Length, Precision and Scale become the
                                            // sizes of the downstream destination column.
                                            AddFinalTransformationFromSource(linkTransformation, erpColumn, addedFactTableColumn);
                                        }
                                        else
                                        {
                                            //Add column transformation with column not existing in ERP-source column
                                            erpColumn = new ErpSourceColumn();
                                            // Without a source column no transfer is added; a
                                            // synthetic int column named DimensionSetID only gives
                                            // AddDWColumn a type to copy. Its Datatype "int"
                                            // matches none of the uniqueidentifier, float or bit
                                            // cases, so the warehouse column is created as int
                                            // with Length, Precision and Scale 0.
                                            erpColumn.Name = "DimensionSetID";
                                            erpColumn.DataType = new InternalDBDatatype();
                                            erpColumn.DataType.Datatype = "int";
                                            erpColumn.DataType.Precision = 0;
                                            erpColumn.DataType.Scale = 0;
                                            erpColumn.DataType.Length = 0;

                                            // Only the warehouse column and the downstream mirror
                                            // are created here; no column transfer of this
                                            // transformation feeds the new column.
                                            IDWColumn addedFactTableColumn = AddDWColumn(linkTransformation, erpColumn, "DimensionSetID");

                                            AddFinalTransformationFromSource(linkTransformation, erpColumn, addedFactTableColumn);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion NAV
                }

                //Ensure Extension Columns / Calculated / Denormalized
                #region MasterDataSource
                foreach (ErpTable table in CompanyRegistry.Instance.Companies[0].ErpDatabase.Tables)
                {
                    // Extension columns are taken from the ERP database of the first company only;
                    // the same definitions are then applied to every transfer model, with table
                    // names resolved per company.
                    foreach (ErpColumn column in table.Columns)
                    {
                        // Only calculated and denormalized columns are processed here; other
                        // columns of the table are left as they are.
                        if (column is ErpCalculatedColumn || column is ErpDenormalizedColumn)
                        {
                            GlobalsRegistry.XmlLog.Log("Initialize column: " + table.Name + "." + column.Name, LogType.Notify);

                            // The ExtensionColumn wraps the ERP column; its Name is filled below
                            // with the warehouse column name found or created for it.
                            ExtensionColumn extensionColumn = new ExtensionColumn();
                            extensionColumn.ErpColumn = column;

                            // Columns this table must deliver: the extension column first, then
                            // for a calculated column its input columns, or for a denormalized
                            // column the join column of each key pair. Example: a denormalized
                            // column with two key pairs gives three entries.
                            var columns = new List<ExtensionColumn>();
                            columns.Add(extensionColumn);

                            //put join columns in a list
                            if (column is ErpCalculatedColumn)
                            {
                                foreach (var column2 in (column as ErpCalculatedColumn).Columns)
                                {
                                    columns.Add(column2);
                                }
                            }
                            else if (column is ErpDenormalizedColumn)
                            {
                                // Columns the lookup table of the denormalization must deliver:
                                // the looked-up FromColumn and the JoinFromColumn of each key
                                // pair. They are set up in the lookup table's own transformation
                                // before this table's columns, and their Name values later serve
                                // as index keys.
                                var otherColumns = new List<ExtensionColumn>();
                                otherColumns.Add((column as ErpDenormalizedColumn).FromColumn);

                                // Each key pair feeds both lists, so with two pairs otherColumns
                                // ends with three entries: the FromColumn and two join-from
                                // columns.
                                foreach (var columnKeyPair in (column as ErpDenormalizedColumn).KeyPairs)
                                {
                                    columns.Add(columnKeyPair.JoinColumn);
                                    otherColumns.Add(columnKeyPair.JoinFromColumn);
                                }

                                // A FromTable with a DataSource is handled in that data source's
                                // transfer model, otherwise in every company transfer model.
                                // Either overload also sets FromTable.DSVTable, which the index
                                // step below reads.
                                if ((column as ErpDenormalizedColumn).FromTable.DataSource != null)
                                {
                                    AddColumnsToTransformations((column as ErpDenormalizedColumn).FromTable.DataSource, (column as ErpDenormalizedColumn).FromTable, otherColumns);
                                }
                                else
                                {
                                    AddColumnsToTransformations((column as ErpDenormalizedColumn).FromTable, otherColumns);
                                }
                            }

                            // Each company transfer model gets the columns; the table name is
                            // resolved for that model's company before the lookup, so the same
                            // logical table can map to a different source name per company.
                            foreach (TransferModel transferModel in TransferModelRepository.Instance.TransferModels)
                            {
                                transformation = transferModel.FindTransformationFromSourceTable(GlobalsRegistry.Instance.ResolveActualTableName(table.Name, transferModel.Company));
                                if (transformation != null)
                                {
                                    //Make sure column is in all transfermodels
                                    foreach (ExtensionColumn tempColumn in columns)
                                    {
                                        bool columnFound = false;
                                        foreach (ModelColumnTransformation columnTransformation in transformation.Transfers)
                                        {
                                            // Exact, case-sensitive match on the source column
                                            // name. On a match the existing destination name is
                                            // copied into tempColumn.Name, so later steps use the
                                            // name already in the warehouse instead of a
                                            // camel-cased one.
                                            if (columnTransformation.FromColumn.Name == tempColumn.ErpColumn.Name)
                                            {
                                                columnFound = true;
                                                tempColumn.Name = columnTransformation.ToColumn.Name;
                                                break;
                                            }
                                        }

                                        // A missing column gets a transfer, a warehouse column
                                        // requested under ToCamelCase of the ERP name, and a
                                        // mirror on any downstream transformation; tempColumn.Name
                                        // takes the name AddDWColumn returned, which may belong to
                                        // an existing column or be normalized for "dynamicsax".
                                        if (!columnFound)
                                        {
                                            AddColumnTransformation(transformation, table, tempColumn.ErpColumn);
                                            IDWColumn addedColumn = AddDWColumn(transformation, table.FindColumn(tempColumn.ErpColumn.Name), GlobalsRegistry.Instance.ToCamelCase(tempColumn.ErpColumn.Name));
                                            AddFinalTransformationFromSource(transformation, tempColumn.ErpColumn, addedColumn);
                                            tempColumn.Name = addedColumn.Name;
                                        }
                                    }
                                    // Skips the creation code below, which runs only when this
                                    // model has no transformation for the table.
                                    continue;
                                }

                                //No common transformation type found
                                transformation = new ModelTransformation();
                                // No transformation reads this table yet, so one is built: source
                                // name resolved for the company, target name from the logical name
                                // with its f, d or t prefix, and the logical name as
                                // TransformationName.
                                transformation.SourceTable = new ModelTable();
                                transformation.SourceTable.Name = GlobalsRegistry.Instance.ResolveActualTableName(table.Name, transferModel.Company);
                                transformation.TargetTable = new ModelTable();
                                transformation.TargetTable.Name = ToDWTableNameFromLogicalName(null, table.LogicalName);
                                transferModel.Transformations.Add(transformation);
                                transformation.TransformationName = table.LogicalName;
                                transformation.FromTables.Add(transformation.SourceTable.Name);

                                // The four-argument overload recomputes the warehouse table name
                                // from the ERP table's logical name with a null data source, which
                                // gives the same name as TargetTable above; the new table also
                                // gets the company column.
                                AddDWTable(null, transformation, table, ToDWTableNameFromLogicalName(null, table.LogicalName));

                                //Make sure column is in all transfermodels
                                foreach (ExtensionColumn tempColumn in columns)
                                {
                                    // Same find-or-add loop as above, run against the new
                                    // transformation; every column not matched by one of its
                                    // transfers is added with warehouse column and mirror.
                                    bool columnFound = false;
                                    foreach (ModelColumnTransformation columnTransformation in transformation.Transfers)
                                    {
                                        if (columnTransformation.FromColumn.Name == tempColumn.ErpColumn.Name)
                                        {
                                            columnFound = true;
                                            tempColumn.Name = columnTransformation.ToColumn.Name;
                                            break;
                                        }
                                    }

                                    if (!columnFound)
                                    {
                                        AddColumnTransformation(transformation, table, tempColumn.ErpColumn);
                                        IDWColumn addedColumn = AddDWColumn(transformation, table.FindColumn(tempColumn.ErpColumn.Name), GlobalsRegistry.Instance.ToCamelCase(tempColumn.ErpColumn.Name));
                                        AddFinalTransformationFromSource(transformation, tempColumn.ErpColumn, addedColumn);
                                        tempColumn.Name = addedColumn.Name;
                                    }
                                }
                            }

                            //FinalTransformation -  Maybe it was generated during installation and only modified
                            ModelTransformation finalTransformation = SsisTransformationRepository.Instance.FindViaTransformationFromSourceName(transformation.TargetTable.Name);
                            // If SsisTransformationRepository has a transformation reading from
                            // this target table, the DSV table is registered under that
                            // transformation's target instead. The transformation checked is the
                            // one from the last transfer model visited.
                            if (finalTransformation != null)
                            {
                                transformation = finalTransformation;
                            }

                            // EnsureDSVTable receives a new DSVTable carrying only the warehouse
                            // table name; matching it against entries already registered is left
                            // to SDEModelRepository.
                            DSVTable dsvTable = new DSVTable();
                            dsvTable.DBTableName = transformation.TargetTable.Name;
                            SDEModelRepository.Instance.EnsureDSVTable(dsvTable);

                            //Add index for denormalized columns since they use lookup query
                            if (column is ErpDenormalizedColumn)
                            {
                                // Key lists for the two indexes a denormalized lookup gets:
                                // sourceKeys on the lookup table, destinationKeys on this table,
                                // and updateKeys as the second list for the lookup table's index.
                                List<string> sourceKeys = new List<string>();
                                List<string> destinationKeys = new List<string>();
                                List<string> updateKeys = new List<string>();

                                // Unless Product.Id is "dynamicsax", the company id column leads
                                // both key lists.
                                if (GlobalsRegistry.Product.Id != "dynamicsax")
                                {
                                    sourceKeys.Add((AcceleratorRegistry.Instance.CompanyIdColumnName));
                                    destinationKeys.Add((AcceleratorRegistry.Instance.CompanyIdColumnName));
                                }

                                // Key pairs add their warehouse names in pair order; these Name
                                // values were set by the find-or-add steps above. Example: company
                                // column C and one pair with JoinFrom ItemNo and Join No give
                                // sourceKeys [C, ItemNo] and destinationKeys [C, No].
                                foreach (ErpDenormalizationKeyPair pair in (column as ErpDenormalizedColumn).KeyPairs)
                                {
                                    sourceKeys.Add(pair.JoinFromColumn.Name);
                                    destinationKeys.Add(pair.JoinColumn.Name);
                                }
                                // The looked-up column goes into updateKeys only for functions
                                // other than Sum and Average; for those two the second list stays
                                // empty.
                                if ((column as ErpDenormalizedColumn).Function != ErpDenormalizationFunction.Sum && (column as ErpDenormalizedColumn).Function != ErpDenormalizationFunction.Average)
                                {
                                    updateKeys.Add((column as ErpDenormalizedColumn).FromColumn.Name);
                                }

                                // FromTable.DSVTable was set by AddColumnsToTransformations a few
                                // steps earlier, so this call must stay after it; if the warehouse
                                // has no table of that name no index is requested.
                                IDWTable idwTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable((column as ErpDenormalizedColumn).FromTable.DSVTable.DBTableName);
                                if (idwTable != null)
                                {
                                    idwTable.EnsureIndex(sourceKeys, updateKeys, "");
                                }

                                // Index on this table's join keys, with an empty second list;
                                // skipped when the warehouse has no table of the DSV name.
                                idwTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable(dsvTable.DBTableName);

                                if (idwTable != null)
                                {
                                    idwTable.EnsureIndex(destinationKeys, new List<string>(), "");
                                }
                            }
                        }
                    }
                }

                //Ensure Extension Columns / Calculated / Denormalized
                foreach (ExtensionDataSource extensionDataSource in SDEModelRepository.Instance.DataSources)
                {
                    // Same procedure for the tables of each extension data source, but with the
                    // data source's own transfer model instead of the company models, without
                    // downstream mirroring, and with source table names used unresolved.
                    foreach (ErpTable table in extensionDataSource.ErpDatabase.Tables)
                    {
                        foreach (ErpColumn column in table.Columns)
                        {
                            if (column is ErpCalculatedColumn || column is ErpDenormalizedColumn)
                            {
                                GlobalsRegistry.XmlLog.Log("Initialize column: " + extensionDataSource.Name + "." + table.Name + "." + column.Name, LogType.Notify);

                                ExtensionColumn extensionColumn = new ExtensionColumn();
                                extensionColumn.ErpColumn = column;

                                List<ExtensionColumn> columns = new List<ExtensionColumn>();
                                columns.Add(extensionColumn);

                                //put join columns in a list
                                if (column is ErpCalculatedColumn)
                                {
                                    foreach (var column2 in (column as ErpCalculatedColumn).Columns)
                                    {
                                        columns.Add(column2);
                                    }
                                }
                                else if (column is ErpDenormalizedColumn)
                                {
                                    List<ExtensionColumn> otherColumns = new List<ExtensionColumn>();
                                    otherColumns.Add((column as ErpDenormalizedColumn).FromColumn);

                                    foreach (var columnKeyPair in (column as ErpDenormalizedColumn).KeyPairs)
                                    {
                                        columns.Add(columnKeyPair.JoinColumn);
                                        otherColumns.Add(columnKeyPair.JoinFromColumn);
                                    }

                                    if ((column as ErpDenormalizedColumn).FromTable.DataSource != null)
                                    {
                                        AddColumnsToTransformations((column as ErpDenormalizedColumn).FromTable.DataSource, (column as ErpDenormalizedColumn).FromTable, otherColumns);
                                    }
                                    else
                                    {
                                        AddColumnsToTransformations((column as ErpDenormalizedColumn).FromTable, otherColumns);
                                    }
                                }

                                // The data source's transfer model is looked up by name; a missing
                                // one is created and registered in DataSourceModels, so later
                                // lookups by the same name find it.
                                TransferModel transferModel = TransferModelRepository.Instance.GetDataSourceModel(extensionDataSource.Name);
                                if (transferModel == null)
                                {
                                    GlobalsRegistry.XmlLog.Log("Initialize transfer model: " + extensionDataSource.Name, LogType.Notify);
                                    transferModel = new TransferModel();
                                    transferModel.TransformationName = extensionDataSource.Name;
                                    // Excel file databases get
                                    // ErpDatabasePlatform.ExcelDatasourceODBC, every other
                                    // database type ErpDatabasePlatform.DSV.
                                    transferModel.Platform = extensionDataSource.ErpDatabase is ErpExcelFileDatabase ? ErpDatabasePlatform.ExcelDatasourceODBC : ErpDatabasePlatform.DSV;
                                    transferModel.DataSourceName = extensionDataSource.Name;
                                    TransferModelRepository.Instance.DataSourceModels.Add(transferModel);
                                }

                                // The lookup uses table.Name directly, since data-source tables
                                // are not resolved per company.
                                transformation = transferModel.FindTransformationFromSourceTable(table.Name);

                                if (transformation != null)
                                {
                                    //Make sure column is in all transfermodels
                                    foreach (ExtensionColumn tempColumn in columns)
                                    {
                                        bool columnFound = false;
                                        foreach (ModelColumnTransformation columnTransformation in transformation.Transfers)
                                        {
                                            if (columnTransformation.FromColumn.Name == tempColumn.ErpColumn.Name)
                                            {
                                                columnFound = true;
                                                tempColumn.Name = columnTransformation.ToColumn.Name;
                                                break;
                                            }
                                        }

                                        if (!columnFound)
                                        {
                                            AddColumnTransformation(transformation, table, tempColumn.ErpColumn);
                                            IDWColumn addedColumn = AddDWColumn(transformation, table.FindColumn(tempColumn.ErpColumn.Name), GlobalsRegistry.Instance.ToCamelCase(tempColumn.ErpColumn.Name));
                                            // No AddFinalTransformationFromSource call follows
                                            // here, so downstream transformations are not extended
                                            // in data-source passes.
                                            tempColumn.Name = addedColumn.Name;
                                        }
                                    }
                                }
                                else
                                {
                                    //No common transformation type found
                                    transformation = new ModelTransformation();
                                    // TransformationName is the source table name here, unlike the
                                    // company passes which use the logical name, and the target
                                    // name carries the data source name before the logical name.
                                    transformation.SourceTable = new ModelTable();
                                    transformation.SourceTable.Name = table.Name;
                                    transformation.TargetTable = new ModelTable();
                                    transformation.TargetTable.Name = ToDWTableNameFromLogicalName(extensionDataSource, table.LogicalName);
                                    transferModel.Transformations.Add(transformation);
                                    transformation.TransformationName = transformation.SourceTable.Name;
                                    transformation.FromTables.Add(transformation.SourceTable.Name);

                                    // The three-argument overload uses the given name as is, which
                                    // already holds the data source name and the prefix.
                                    AddDWTable(extensionDataSource, transformation, ToDWTableNameFromLogicalName(extensionDataSource, table.LogicalName));

                                    //Make sure column is in all transfermodels
                                    foreach (ExtensionColumn tempColumn in columns)
                                    {
                                        bool columnFound = false;
                                        foreach (ModelColumnTransformation columnTransformation in transformation.Transfers)
                                        {
                                            if (columnTransformation.FromColumn.Name == tempColumn.ErpColumn.Name)
                                            {
                                                columnFound = true;
                                                tempColumn.Name = columnTransformation.ToColumn.Name;
                                                break;
                                            }
                                        }

                                        if (!columnFound)
                                        {
                                            AddColumnTransformation(transformation, table, tempColumn.ErpColumn);
                                            // In the creation branch the ERP column itself is
                                            // passed, instead of looking it up again in the table
                                            // as the existing-transformation branch does.
                                            IDWColumn addedColumn = AddDWColumn(transformation, tempColumn.ErpColumn, GlobalsRegistry.Instance.ToCamelCase(tempColumn.ErpColumn.Name));
                                            tempColumn.Name = addedColumn.Name;
                                        }
                                    }
                                }

                                // The DSV table names this transformation's target directly;
                                // data-source passes do not check for a downstream transformation.
                                DSVTable dsvTable = new DSVTable();
                                dsvTable.DBTableName = transformation.TargetTable.Name;
                                SDEModelRepository.Instance.EnsureDSVTable(dsvTable);

                                //Add index for denormalized columns since they use lookup query
                                if (column is ErpDenormalizedColumn)
                                {
                                    List<string> sourceKeys = new List<string>();
                                    List<string> destinationKeys = new List<string>();
                                    List<string> updateKeys = new List<string>();

                                    if (GlobalsRegistry.Product.Id != "dynamicsax")
                                    {
                                        sourceKeys.Add((AcceleratorRegistry.Instance.CompanyIdColumnName));
                                        destinationKeys.Add((AcceleratorRegistry.Instance.CompanyIdColumnName));
                                    }

                                    foreach (ErpDenormalizationKeyPair pair in (column as ErpDenormalizedColumn).KeyPairs)
                                    {
                                        sourceKeys.Add(pair.JoinFromColumn.Name);
                                        destinationKeys.Add(pair.JoinColumn.Name);
                                    }
                                    if ((column as ErpDenormalizedColumn).Function != ErpDenormalizationFunction.Sum && (column as ErpDenormalizedColumn).Function != ErpDenormalizationFunction.Average)
                                    {
                                        updateKeys.Add((column as ErpDenormalizedColumn).FromColumn.Name);
                                    }

                                    // The lookup table's DSV table, set by
                                    // AddColumnsToTransformations above, names the table that
                                    // receives the source-key index.
                                    IDWTable idwTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable((column as ErpDenormalizedColumn).FromTable.DSVTable.DBTableName);
                                    if (idwTable != null)
                                    {
                                        idwTable.EnsureIndex(sourceKeys, updateKeys, "");    
                                    }

                                    idwTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable(dsvTable.DBTableName);

                                    if (idwTable != null)
                                    {
                                        idwTable.EnsureIndex(destinationKeys, new List<string>(), "");    
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion MasterDataSource

                #region Cubes
                // Cube pass: each selected measure gets a column on its source table's warehouse
                // table and its DSVColumn set to the warehouse column name. Three cases: a company
                // table already bound to a DSV table, a company table without one, and a
                // data-source table.
                foreach (ExtensionCube extensionCube in SDEModelRepository.Instance.Cubes)
                {
                    foreach (ExtensionSelectedMeasure extensionM in extensionCube.SelectedExtensionMeasures)
                    {
                        GlobalsRegistry.XmlLog.Log("Initialize measure: " + extensionCube.Name + "." + extensionM.Name, LogType.Notify);
                        if (extensionM.SourceTable.DataSource == null)
                        {
                            // A DSV table is already bound, so in each company model the
                            // transformation is found by that destination table name, and the
                            // lookup's out flag decides below whether the column is also copied to
                            // the table named by the DSV table.
                            if (extensionM.SourceTable.DSVTable != null)
                            {
                                foreach (TransferModel transferModel in TransferModelRepository.Instance.TransferModels)
                                {
                                    // Starts true, but FindTransformationFromDestinationTable must
                                    // assign it as an out argument, so the initial value is never
                                    // read.
                                    bool IsTransformationDimensionTable = true;
                                    transformation = transferModel.FindTransformationFromDestinationTable(extensionM.SourceTable.DSVTable.DBTableName, out IsTransformationDimensionTable);
                                    // A plain source column already transferred only needs its
                                    // destination name; IsColumnPumped and
                                    // GetDestinationColumnName are both asked with the source
                                    // column name.
                                    if (extensionM.SourceColumn is ErpSourceColumn && transformation.IsColumnPumped(extensionM.SourceColumn.Name))
                                    {
                                        extensionM.DSVColumn = transformation.GetDestinationColumnName(extensionM.SourceColumn.Name);
                                    }
                                    else
                                    {
                                        bool existingColumnFound = false;
                                        // A calculated or denormalized column counts as present
                                        // when the warehouse table of the DSV name has a column
                                        // named by ToCamelCase of the ERP name; the name found
                                        // there is stored.
                                        if(extensionM.SourceColumn is ErpCalculatedColumn || extensionM.SourceColumn is ErpDenormalizedColumn)
                                        {
                                            if(DatawarehouseFactory.Instance.Datawarehouse.FindTable(extensionM.SourceTable.DSVTable.DBTableName).FindColumn(GlobalsRegistry.Instance.ToCamelCase(extensionM.SourceColumn.Name))!=null)
                                            {
                                                extensionM.DSVColumn = DatawarehouseFactory.Instance.Datawarehouse.FindTable(extensionM.SourceTable.DSVTable.DBTableName).FindColumn(GlobalsRegistry.Instance.ToCamelCase(extensionM.SourceColumn.Name)).Name;
                                                existingColumnFound = true;
                                            }
                                        }
                                        if (!existingColumnFound)
                                        {
                                            // A missing column is added to the transformation's
                                            // target table, looked up again from the ERP source
                                            // table by name so the ERP column type drives the
                                            // warehouse type.
                                            IDWColumn addedWarehouseColumn = AddDWColumn(transformation, extensionM.SourceTable.ErpSourceTable.FindColumn(extensionM.SourceColumn.Name), GlobalsRegistry.Instance.ToCamelCase(extensionM.SourceColumn.Name));
                                            //wijzigingen doorvoeren in facttables als isFactTable = true
                                            if (IsTransformationDimensionTable)
                                            {
                                                // With the out flag set, a clone of the new column
                                                // is also added to the warehouse table named by the
                                                // DSV table, and the transformation that
                                                // SsisTransformationRepository finds under that name
                                                // gets a pass-through transfer from the new column's
                                                // name.
                                                IDWTable factTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable(extensionM.SourceTable.DSVTable.DBTableName);
                                                IDWColumn newColumn = (IDWColumn)addedWarehouseColumn.Clone();
                                                factTable.AddColumn(newColumn);
                                            }
                                            // The source transfer is added after the warehouse
                                            // column; for calculated and denormalized columns
                                            // AddColumnTransformation adds nothing, since it only
                                            // creates transfers for ErpSourceColumn.
                                            AddColumnTransformation(transformation, extensionM.SourceTable.ErpSourceTable, extensionM.SourceColumn);
                                            //wijzigingen doorvoeren in facttables als isFactTable = true
                                            if (IsTransformationDimensionTable)
                                            {
                                                ModelTransformation factTransformation = SsisTransformationRepository.Instance.FindViaTransformationFromName(extensionM.SourceTable.DSVTable.DBTableName);
                                                ModelColumnTransformation factColumnTransformation = new ModelColumnTransformation();
                                                ModelColumn fromColumn = new ModelColumn();
                                                fromColumn.Name = addedWarehouseColumn.Name;
                                                fromColumn.Preformatted = false;
                                                factColumnTransformation.FromColumn = fromColumn;
                                                ModelDestinationColumn destinationColumn = new ModelDestinationColumn();
                                                // The destination type comes from the ERP data type
                                                // while sizes come from the warehouse column: Length
                                                // falls back to 0 when unset, and Precision and
                                                // Scale are read with .Value, so they must hold
                                                // values, which AddDWColumn assigns on each branch
                                                // where it creates a column.
                                                destinationColumn.DataType = ErpDatabase.ConvertToRuntimeDataType(extensionM.SourceColumn.DataType);
                                                destinationColumn.Length = addedWarehouseColumn.Length.GetValueOrDefault();
                                                destinationColumn.Precision = addedWarehouseColumn.Precision.Value;
                                                destinationColumn.Scale = addedWarehouseColumn.Scale.Value;
                                                destinationColumn.Name = addedWarehouseColumn.Name;
                                                factColumnTransformation.ToColumn = destinationColumn;
                                                // The pass-through transfer is added only when the
                                                // target transformation does not yet pump a column
                                                // of that name, so repeated runs do not duplicate
                                                // it.
                                                if (!factTransformation.IsColumnPumped(addedWarehouseColumn.Name))
                                                {
                                                    factTransformation.Transfers.Add(factColumnTransformation);
                                                }
                                            }
                                            // DSVColumn is set to the camel-cased ERP name, the
                                            // name that was passed to AddDWColumn above.
                                            extensionM.DSVColumn = GlobalsRegistry.Instance.ToCamelCase(extensionM.SourceColumn.Name);
                                        }
                                    }
                                    // Re-registers the bound DSV table; the else branch gives the
                                    // source table a DSV table named after the transformation's
                                    // target.
                                    if(extensionM.SourceTable.DSVTable != null)
                                    {
                                        SDEModelRepository.Instance.EnsureDSVTable(extensionM.SourceTable.DSVTable);
                                    }
                                    else
                                    {
                                        DSVTable addedWarehouseTable = new DSVTable();
                                        extensionM.SourceTable.DSVTable = addedWarehouseTable;
                                        addedWarehouseTable.DBTableName = transformation.TargetTable.Name;
                                        SDEModelRepository.Instance.EnsureDSVTable(addedWarehouseTable);
                                    }
                                }
                            }
                            else
                            {
                                // No DSV table yet: each company model's transformation is found
                                // by the resolved source table name, or created.
                                foreach (TransferModel transferModel in TransferModelRepository.Instance.TransferModels)
                                {
                                    transformation = transferModel.FindTransformationFromSourceTable(GlobalsRegistry.Instance.ResolveActualTableName(extensionM.SourceTable.ErpSourceTable.Name, transferModel.Company));
                                    if (transformation != null)
                                    {
                                        bool inColumnTransformationList = false;
                                        // Plain source columns are matched by exact name against
                                        // the transfers; on a match DSVColumn takes the existing
                                        // destination name.
                                        if (extensionM.SourceColumn is ErpSourceColumn)
                                        {
                                            //Ensure Column Transfer
                                            foreach (var column in transformation.Transfers)
                                            {
                                                if (column.FromColumn.Name == extensionM.SourceColumn.Name)
                                                {
                                                    inColumnTransformationList = true;
                                                    extensionM.DSVColumn = column.ToColumn.Name;
                                                    break;
                                                }
                                            }
                                        }
                                        else if (extensionM.SourceColumn is ErpCalculatedColumn || extensionM.SourceColumn is ErpDenormalizedColumn)
                                        {
                                            if (DatawarehouseFactory.Instance.Datawarehouse.FindTable(transformation.TargetTable.Name).FindColumn(GlobalsRegistry.Instance.ToCamelCase(extensionM.SourceColumn.Name)) != null)
                                            {
                                                inColumnTransformationList = true;
                                                extensionM.DSVColumn = DatawarehouseFactory.Instance.Datawarehouse.FindTable(transformation.TargetTable.Name).FindColumn(GlobalsRegistry.Instance.ToCamelCase(extensionM.SourceColumn.Name)).Name;
                                            }
                                        }
                                        // Adds transfer, warehouse column and downstream mirror,
                                        // and stores the camel-cased name in DSVColumn.
                                        if (!inColumnTransformationList)
                                        {
                                            AddColumnTransformation(transformation, extensionM.SourceTable.ErpSourceTable, extensionM.SourceColumn);
                                            IDWColumn addedColumn = AddDWColumn(transformation, extensionM.SourceTable.ErpSourceTable.FindColumn(extensionM.SourceColumn.Name), GlobalsRegistry.Instance.ToCamelCase(extensionM.SourceColumn.Name));
                                            extensionM.DSVColumn = GlobalsRegistry.Instance.ToCamelCase(extensionM.SourceColumn.Name);

                                            AddFinalTransformationFromSource(transformation, extensionM.SourceColumn, addedColumn);
                                        }
                                    }
                                    else
                                    {
                                        //No common transformation type found
                                        transformation = new ModelTransformation();
                                        // Builds the transformation for a table this company model
                                        // does not read yet, named like the master-data pass:
                                        // resolved source name, prefixed target name from the
                                        // logical name, logical name as TransformationName.
                                        transformation.SourceTable = new ModelTable();
                                        transformation.SourceTable.Name = GlobalsRegistry.Instance.ResolveActualTableName(extensionM.SourceTable.ErpSourceTable.Name, transferModel.Company);
                                        transformation.TargetTable = new ModelTable();
                                        transformation.TargetTable.Name = ToDWTableNameFromLogicalName(null, extensionM.SourceTable.ErpSourceTable.LogicalName);
                                        transferModel.Transformations.Add(transformation);
                                        transformation.TransformationName = extensionM.SourceTable.ErpSourceTable.LogicalName;
                                        transformation.FromTables.Add(transformation.SourceTable.Name);

                                        AddDWTable(null, transformation, extensionM.SourceTable.ErpSourceTable, ToDWTableNameFromLogicalName(null, extensionM.SourceTable.ErpSourceTable.LogicalName));

                                        // Add DataArea Column for AX so that it can be used in Trans, Fact Table and Dimension Name / Description View
                                        if (GlobalsRegistry.Product.Id == "dynamicsax" && extensionM.SourceTable.ErpSourceTable.ColumnExist("DATAAREAID"))
                                        {
                                            // For "dynamicsax" sources, the new transformation
                                            // also transfers DATAAREAID, and PARTITION when the
                                            // generation is above 2 and the column exists;
                                            // AddColumnTransformation renames them to DataAreaID
                                            // and Partition, and only transfers are added here, no
                                            // warehouse columns.
                                            AddColumnTransformation(transformation, extensionM.SourceTable.ErpSourceTable,extensionM.SourceTable.ErpSourceTable.FindColumn("DATAAREAID"));
                                            if (GlobalsRegistry.Product.Generation > 2 && extensionM.SourceTable.ErpSourceTable.ColumnExist("PARTITION"))
                                            {
                                                AddColumnTransformation(transformation, extensionM.SourceTable.ErpSourceTable,extensionM.SourceTable.ErpSourceTable.FindColumn("PARTITION"));
                                            }
                                        }

                                        bool inColumnTransformationList = false;
                                        // Same find-or-add rules as for an existing
                                        // transformation, now against the new one.
                                        if (extensionM.SourceColumn is ErpSourceColumn)
                                        {
                                            foreach (var column in transformation.Transfers)
                                            {
                                                if (column.FromColumn.Name == extensionM.SourceColumn.Name)
                                                {
                                                    inColumnTransformationList = true;
                                                    extensionM.DSVColumn = column.ToColumn.Name;
                                                    break;
                                                }
                                            }
                                        }
                                        else if (extensionM.SourceColumn is ErpCalculatedColumn || extensionM.SourceColumn is ErpDenormalizedColumn)
                                        {
                                            if (DatawarehouseFactory.Instance.Datawarehouse.FindTable(transformation.TargetTable.Name).FindColumn(GlobalsRegistry.Instance.ToCamelCase(extensionM.SourceColumn.Name)) != null)
                                            {
                                                inColumnTransformationList = true;
                                                extensionM.DSVColumn = DatawarehouseFactory.Instance.Datawarehouse.FindTable(transformation.TargetTable.Name).FindColumn(GlobalsRegistry.Instance.ToCamelCase(extensionM.SourceColumn.Name)).Name;
                                            }
                                        }

                                        if (!inColumnTransformationList)
                                        {
                                            AddColumnTransformation(transformation, extensionM.SourceTable.ErpSourceTable, extensionM.SourceColumn);
                                            IDWColumn addedColumn = AddDWColumn(transformation, extensionM.SourceTable.ErpSourceTable.FindColumn(extensionM.SourceColumn.Name), GlobalsRegistry.Instance.ToCamelCase(extensionM.SourceColumn.Name));
                                            extensionM.DSVColumn = GlobalsRegistry.Instance.ToCamelCase(extensionM.SourceColumn.Name);

                                            AddFinalTransformationFromSource(transformation, extensionM.SourceColumn, addedColumn);
                                        }
                                    }

                                    //Ensure Generic Dimension Columns
                                    foreach (var column in AnalyticalDimensionColumns(extensionM.SourceTable.ErpSourceTable, extensionCube, transformation))
                                    {
                                        // Generic dimension columns reported by
                                        // AnalyticalDimensionColumns are added when no transfer
                                        // with the exact same source name exists; that call may
                                        // also register a generic dimension link or info for this
                                        // table.
                                        bool found = false;
                                        foreach (var columnTransformation in transformation.Transfers)
                                        {
                                            if (columnTransformation.FromColumn.Name == column.Name)
                                            {
                                                found = true;
                                                break;
                                            }
                                        }

                                        if (!found)
                                        {
                                            AddColumnTransformation(transformation, extensionM.SourceTable.ErpSourceTable, column);
                                            IDWColumn addedColumn = AddDWColumn(transformation, extensionM.SourceTable.ErpSourceTable.FindColumn(column.Name), GlobalsRegistry.Instance.ToCamelCase(column.Name));
                                            AddFinalTransformationFromSource(transformation, column, addedColumn);
                                        }
                                    }
                                }		
                                //FinalTransformation -  Maybe it was generated during installation and only modified
                                ModelTransformation finalTransformation = SsisTransformationRepository.Instance.FindViaTransformationFromSourceName(transformation.TargetTable.Name);
                                // The final-transformation check uses the transformation from the
                                // last company model; when a downstream transformation exists, the
                                // measure's DSV table names its target table.
                                if (finalTransformation != null)
                                {
                                    transformation = finalTransformation;
                                }

                                // Ensure DSV Table
                                DSVTable dsvTable = new DSVTable();
                                // Binds the measure's source table to a DSV table, so the next run
                                // takes the bound-DSV-table branch for this measure.
                                extensionM.SourceTable.DSVTable = dsvTable;
                                dsvTable.DBTableName = transformation.TargetTable.Name;
                                SDEModelRepository.Instance.EnsureDSVTable(dsvTable);

                                // Tables are related to the company table on the company id column
                                // unless Product.Id is "dynamicsax"; then the relation targets
                                // dDataArea, mapping DataAreaID to ID, plus Partition to Partition
                                // above generation 2. Example: generation 3 gives source keys
                                // [DataAreaID, Partition] and destination keys [ID, Partition].
                                if (GlobalsRegistry.Product.Id != "dynamicsax")
                                {
                                    // Ensure Dsv Relationship
                                    DSVRelationship dsvRelation = new DSVRelationship();
                                    dsvRelation.SourceTable = dsvTable.DBTableName;
                                    dsvRelation.DestinationTable = AcceleratorRegistry.Instance.CompanyTableName;
                                    dsvRelation.SourceKeys.Add((AcceleratorRegistry.Instance.CompanyIdColumnName));
                                    dsvRelation.DestinationKeys.Add((AcceleratorRegistry.Instance.CompanyIdColumnName));
                                    
                                    SDEModelRepository.Instance.EnsureDSVRelation(dsvRelation);
                                }
                                else
                                {
                                    DSVRelationship dsvRelation = new DSVRelationship();
                                    dsvRelation.SourceTable = dsvTable.DBTableName;
                                    dsvRelation.DestinationTable = "dDataArea";
                                    dsvRelation.SourceKeys.Add("DataAreaID");
                                    dsvRelation.DestinationKeys.Add("ID");

                                    if (GlobalsRegistry.Product.Generation > 2)
                                    {
										dsvRelation.SourceKeys.Add("Partition");
                                    	dsvRelation.DestinationKeys.Add("Partition");
									}
                                    
                                    SDEModelRepository.Instance.EnsureDSVRelation(dsvRelation);
                                }
                            }
                        }
                        else
                        {
                            // Data-source measure: the data source's transfer model is found or
                            // created, then the transformation for the ERP table by its unresolved
                            // name.
                            TransferModel transferModel = TransferModelRepository.Instance.GetDataSourceModel(extensionM.SourceTable.DataSource.Name);
                            if (transferModel == null)
                            {
                                GlobalsRegistry.XmlLog.Log("Initialize transfer model: " + extensionM.SourceTable.DataSource.Name, LogType.Notify);
                                transferModel = new TransferModel();
                                transferModel.TransformationName = extensionM.SourceTable.DataSource.Name;
                                transferModel.Platform = extensionM.SourceTable.DataSource.ErpDatabase is ErpExcelFileDatabase ? ErpDatabasePlatform.ExcelDatasourceODBC : ErpDatabasePlatform.DSV;
                                transferModel.DataSourceName = extensionM.SourceTable.DataSource.Name;
                                TransferModelRepository.Instance.DataSourceModels.Add(transferModel);
                            }

                            transformation = transferModel.FindTransformationFromSourceTable(extensionM.SourceTable.ErpSourceTable.Name);

                            if (transformation == null)
                            {
                                GlobalsRegistry.XmlLog.Log("Initialize transformation: " + extensionM.SourceTable.DataSource.Name + "." + extensionM.SourceTable.ErpSourceTable.Name, LogType.Notify);
                                transformation = new ModelTransformation();
                                transformation.SourceTable = new ModelTable();
                                transformation.SourceTable.Name = extensionM.SourceTable.ErpSourceTable.Name;
                                transformation.TargetTable = new ModelTable();
                                // The target name has the data source name before the logical
                                // name, then the f, d or t prefix; TransformationName joins data
                                // source name and table name with an underscore.
                                var erpSourceTableName = ToDWTableNameFromLogicalName(extensionM.SourceTable.DataSource, extensionM.SourceTable.ErpSourceTable.LogicalName);
                                transformation.TargetTable.Name = erpSourceTableName;
                                transferModel.Transformations.Add(transformation);
                                transformation.TransformationName = extensionM.SourceTable.DataSource.Name + "_" + extensionM.SourceTable.ErpSourceTable.Name;
                                transformation.FromTables.Add(transformation.SourceTable.Name);

                                AddDWTable(extensionM.SourceTable.DataSource, transformation, erpSourceTableName);
                            }

                            // Only ErpSourceColumn measures are looked up among the transfers;
                            // other kinds always go to the add step, where AddColumnTransformation
                            // adds nothing for them and AddDWColumn returns the warehouse column
                            // if it already exists.
                            bool found = false;
                            if (extensionM.SourceColumn is ErpSourceColumn)
                            {
                                foreach (ModelColumnTransformation columnTransformation in transformation.Transfers)
                                {
                                    if (columnTransformation.FromColumn.Name == extensionM.SourceColumn.Name)
                                    {
                                        found = true;
                                        extensionM.DSVColumn = columnTransformation.ToColumn.Name;
                                        break;
                                    }
                                }
                            }
                            if (!found)
                            {
                                GlobalsRegistry.XmlLog.Log("Initialize transformation column: " + extensionM.SourceTable.DataSource.Name + "." + extensionM.SourceTable.ErpSourceTable.Name + "." + extensionM.SourceColumn.Name, LogType.Notify);
                                AddColumnTransformation(transformation, extensionM.SourceTable.ErpSourceTable, extensionM.SourceColumn);
                                AddDWColumn(transformation, extensionM.SourceTable.ErpSourceTable.FindColumn(extensionM.SourceColumn.Name), GlobalsRegistry.Instance.ToCamelCase(extensionM.SourceColumn.Name));
                                extensionM.DSVColumn = GlobalsRegistry.Instance.ToCamelCase(extensionM.SourceColumn.Name);
                            }
                            // A DSV table that is already bound is re-registered; a new one is
                            // bound and related to the company table or, for "dynamicsax", to
                            // dDataArea as in the company branch.
                            if (extensionM.SourceTable.DSVTable != null)
                            {
                                SDEModelRepository.Instance.EnsureDSVTable(extensionM.SourceTable.DSVTable);
                            }
                            else
                            {
                                DSVTable erpSourceDsvTable = new DSVTable();
                                extensionM.SourceTable.DSVTable = erpSourceDsvTable;
                                erpSourceDsvTable.DBTableName = transformation.TargetTable.Name;
                                SDEModelRepository.Instance.EnsureDSVTable(erpSourceDsvTable);

                                if (GlobalsRegistry.Product.Id != "dynamicsax")
                                {
                                    DSVRelationship dsvRelation = new DSVRelationship();
                                    dsvRelation.SourceTable = erpSourceDsvTable.DBTableName;
                                    dsvRelation.DestinationTable = AcceleratorRegistry.Instance.CompanyTableName;
                                    dsvRelation.SourceKeys.Add((AcceleratorRegistry.Instance.CompanyIdColumnName));
                                    dsvRelation.DestinationKeys.Add((AcceleratorRegistry.Instance.CompanyIdColumnName));
                                    SDEModelRepository.Instance.EnsureDSVRelation(dsvRelation);
                                }
                                else
                                {
                                    DSVRelationship dsvRelation = new DSVRelationship();
                                    dsvRelation.SourceTable = erpSourceDsvTable.DBTableName;
                                    dsvRelation.DestinationTable = "dDataArea";
                                    dsvRelation.SourceKeys.Add("DataAreaID");
                                    dsvRelation.DestinationKeys.Add("ID");

                                    if (GlobalsRegistry.Product.Generation > 2)
                                    {
										dsvRelation.SourceKeys.Add("Partition");
                                    	dsvRelation.DestinationKeys.Add("Partition");
									}
                                    
                                    SDEModelRepository.Instance.EnsureDSVRelation(dsvRelation);
                                }
                            }

                            // When the data source maps companies through a column
                            // (ColumnWithCompanyName), the column named by MappingValue is read
                            // from the data source table and transferred too; if the table has no
                            // such column nothing is added.
                            DataSourceTableMapping dataSourceMapping = extensionM.SourceTable.DataSource.GetSourceMapping(extensionM.SourceTable.ErpSourceTable.Name);
                            if (dataSourceMapping != null && dataSourceMapping.Type == DataSourceTableMappingType.ColumnWithCompanyName)
                            {
                                ErpTable table = extensionM.SourceTable.DataSource.ErpDatabase.ReadTable(extensionM.SourceTable.ErpSourceTable.Name);
                                ErpColumn column = table.FindColumn(dataSourceMapping.MappingValue);
                                if (column != null)
                                {
                                    bool inColumnTransformationList = false;
                                    // Only source columns are checked for an existing transfer;
                                    // any other kind goes straight to the add step.
                                    if (column is ErpSourceColumn)
                                    {
                                        //Ensure ColumnTransfer
                                        foreach (var tempColumn in transformation.Transfers)
                                        {
                                            if (tempColumn.FromColumn.Name == column.Name)
                                            {
                                                inColumnTransformationList = true;
                                                break;
                                            }
                                        }
                                    }

                                    if (!inColumnTransformationList)
                                    {
                                        AddColumnTransformation(transformation, extensionM.SourceTable.ErpSourceTable, column);
                                        // The column found in the freshly read table is passed to
                                        // AddDWColumn as is.
                                        AddDWColumn(transformation, column, GlobalsRegistry.Instance.ToCamelCase(column.Name));
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion Cubes

                #region Shared Dimensions
                // Ensure Attributes
                foreach (ExtensionSharedDimension extensionSharedDimension in SDEModelRepository.Instance.SharedDimensions)
                {
                    // Build all column attribute transformations and Ensure dsv table
                    foreach (ExtensionAttribute extensionAttribute in extensionSharedDimension.SelectedExtensionAttributes)
                    {
                        GlobalsRegistry.XmlLog.Log("Initialize attribute: " + extensionSharedDimension.Name + "." + extensionAttribute.Name, LogType.Notify);
                        // Attribute tables follow the same three cases as measures: bound DSV
                        // table, unbound company table, data-source table. Each case ends by
                        // walking the dimension's relation chain.
                        if (extensionAttribute.SpecificExtensionTable.DataSource == null)
                        {
                            if (extensionAttribute.SpecificExtensionTable.DSVTable != null)
                            {
                                foreach (TransferModel transferModel in TransferModelRepository.Instance.TransferModels)
                                {
                                    bool IsTransformationDimensionTable = true;
                                    // With a bound DSV table, the transformation is found by that
                                    // destination name in each company model.
                                    transformation = transferModel.FindTransformationFromDestinationTable(extensionAttribute.SpecificExtensionTable.DSVTable.DBTableName, out IsTransformationDimensionTable);
                                    // PopulateAllAttributeColumns returns the attribute's columns
                                    // plus its order-by column; setting column.Name here changes
                                    // those same ExtensionColumn objects held by the attribute.
                                    foreach (var column in PopulateAllAttributeColumns(extensionAttribute))
                                    {
                                        if (column.ErpColumn is ErpSourceColumn && transformation.IsColumnPumped(column.ErpColumn.Name))
                                        {
                                            column.Name = transformation.GetDestinationColumnName(column.ErpColumn.Name);
                                        }
                                        else
                                        {
                                            if(column.ErpColumn is ErpCalculatedColumn || column.ErpColumn is ErpDenormalizedColumn)
                                            {
                                                if(DatawarehouseFactory.Instance.Datawarehouse.FindTable(extensionAttribute.SpecificExtensionTable.DSVTable.DBTableName).FindColumn(GlobalsRegistry.Instance.ToCamelCase(column.ErpColumn.Name))!=null)
                                                {
                                                    column.Name = DatawarehouseFactory.Instance.Datawarehouse.FindTable(extensionAttribute.SpecificExtensionTable.DSVTable.DBTableName).FindColumn(GlobalsRegistry.Instance.ToCamelCase(column.ErpColumn.Name)).Name;
                                                    // A calculated or denormalized column already in the
                                                    // warehouse table only has its name recorded;
                                                    // continue skips the add steps for it.
                                                    continue;
                                                }
                                            }
                                            IDWColumn addedWarehouseColumn = AddDWColumn(transformation, extensionAttribute.SpecificExtensionTable.ErpSourceTable.FindColumn(column.ErpColumn.Name), GlobalsRegistry.Instance.ToCamelCase(column.ErpColumn.Name));
                                            //wijzigingen doorvoeren in facttables als isFactTable = true
                                            if (IsTransformationDimensionTable) 
                                            {
                                                // As in the measure pass, the out flag makes the new
                                                // column also appear on the DSV-named table, with a
                                                // pass-through transfer in the transformation
                                                // registered under that name.
                                                IDWTable factTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable(extensionAttribute.SpecificExtensionTable.DSVTable.DBTableName);
                                                IDWColumn newColumn = (IDWColumn)addedWarehouseColumn.Clone();
                                                factTable.AddColumn(newColumn);
                                            }
                                            AddColumnTransformation(transformation, extensionAttribute.SpecificExtensionTable.ErpSourceTable, column.ErpColumn);
                                            //wijzigingen doorvoeren in facttables als isFactTable = true
                                            if (IsTransformationDimensionTable)
                                            {
                                                ModelTransformation factTransformation = SsisTransformationRepository.Instance.FindViaTransformationFromName(extensionAttribute.SpecificExtensionTable.DSVTable.DBTableName);
                                                ModelColumnTransformation factColumnTransformation = new ModelColumnTransformation();
                                                ModelColumn fromColumn = new ModelColumn();
                                                fromColumn.Name = addedWarehouseColumn.Name;
                                                fromColumn.Preformatted = false;
                                                factColumnTransformation.FromColumn = fromColumn;
                                                ModelDestinationColumn destinationColumn = new ModelDestinationColumn();
                                                destinationColumn.DataType = ErpDatabase.ConvertToRuntimeDataType(column.ErpColumn.DataType);
                                                destinationColumn.Length = addedWarehouseColumn.Length.GetValueOrDefault();
                                                destinationColumn.Precision = addedWarehouseColumn.Precision.Value;
                                                destinationColumn.Scale = addedWarehouseColumn.Scale.Value;
                                                destinationColumn.Name = addedWarehouseColumn.Name;
                                                factColumnTransformation.ToColumn = destinationColumn;
                                                if (!factTransformation.IsColumnPumped(addedWarehouseColumn.Name))
                                                {
                                                    factTransformation.Transfers.Add(factColumnTransformation);
                                                }
                                            }

                                            column.Name = GlobalsRegistry.Instance.ToCamelCase(column.ErpColumn.Name);
                                        }
                                    }
                                }

                                // For key attributes, when AddCompanyModifier provides a company
                                // column template, a column carrying only that name is inserted at
                                // index 0 of Columns.
                                if (addCompanyModifier.GetCompanyColumnTemplate() != null && extensionAttribute.UsageType == UsageType.Key)
                                {
                                    ExtensionColumn columnForCompanyId = new ExtensionColumn();
                                    columnForCompanyId.Name = addCompanyModifier.GetCompanyColumnTemplate().Name;
                                    extensionAttribute.Columns.Insert(0, columnForCompanyId);
                                }

                                // Re-registers the bound DSV table before the relation walk.
                                SDEModelRepository.Instance.EnsureDSVTable(extensionAttribute.SpecificExtensionTable.DSVTable);
                                
                                //Ensure Relation Columns
                                ExtensionJoin relation = FindRelation(extensionAttribute.ExtensionDimension.Relations, extensionAttribute.SpecificExtensionTable.ErpSourceTable.Name, extensionAttribute.SpecificExtensionTable.DataSource);
                                // Walks the relation chain toward its start: the join whose
                                // destination is the current table, then the join whose
                                // destination is that join's source table, until none matches.
                                // Example: with joins B to C and A to B and attribute table C, the
                                // loop visits B to C then A to B. Only user-created joins get
                                // their schema ensured.
                                while (relation != null)
                                {
                                    if (relation.JoinOrigin == ExtensionOrigin.UserCreated)
                                    {
                                        EnsureInnerRelationSchema(relation, extensionSharedDimension);
                                    }

                                    relation = FindRelation(extensionAttribute.ExtensionDimension.Relations, relation.SourceTable.ErpSourceTable.Name, relation.SourceTable.DataSource);
                                }
                            }
                            else
                            {
                                foreach (TransferModel transferModel in TransferModelRepository.Instance.TransferModels)
                                {
                                    // Unbound company table: each company model's transformation
                                    // is found by the resolved source name.
                                    transformation = transferModel.FindTransformationFromSourceTable(GlobalsRegistry.Instance.ResolveActualTableName(extensionAttribute.SpecificExtensionTable.ErpSourceTable.Name, transferModel.Company));
                                    if (transformation != null)
                                    {
                                        foreach (var column in PopulateAllAttributeColumns(extensionAttribute))
                                        {
                                            bool found = false;
                                            if (column.ErpColumn is ErpSourceColumn)
                                            {
                                                foreach (var columnTransformation in transformation.Transfers)
                                                {
                                                    if (columnTransformation.FromColumn.Name == column.ErpColumn.Name)
                                                    {
                                                        found = true;
                                                        column.Name = columnTransformation.ToColumn.Name;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (column.ErpColumn is ErpCalculatedColumn || column.ErpColumn is ErpDenormalizedColumn)
                                            {
                                                if (DatawarehouseFactory.Instance.Datawarehouse.FindTable(transformation.TargetTable.Name).FindColumn(GlobalsRegistry.Instance.ToCamelCase(column.ErpColumn.Name)) != null)
                                                {
                                                    found = true;
                                                    column.Name = DatawarehouseFactory.Instance.Datawarehouse.FindTable(transformation.TargetTable.Name).FindColumn(GlobalsRegistry.Instance.ToCamelCase(column.ErpColumn.Name)).Name;
                                                }
                                            }

                                            if (!found)
                                            {
                                                AddColumnTransformation(transformation, extensionAttribute.SpecificExtensionTable.ErpSourceTable, column.ErpColumn);
                                                IDWColumn addedWarehouseColumn = AddDWColumn(transformation, extensionAttribute.SpecificExtensionTable.ErpSourceTable.FindColumn(column.ErpColumn.Name), GlobalsRegistry.Instance.ToCamelCase(column.ErpColumn.Name));
                                                column.Name = GlobalsRegistry.Instance.ToCamelCase(column.ErpColumn.Name);
                                                AddFinalTransformationFromSource(transformation, column.ErpColumn, addedWarehouseColumn);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Looked up before creation: the dimension join that
                                        // targets this table supplies its destination columns,
                                        // which are transferred into the new transformation so the
                                        // join keys exist on the new warehouse table.
                                        ExtensionJoin destinationJoin = extensionSharedDimension.FindJoinFromDestinationTable(extensionAttribute.SpecificExtensionTable.ErpSourceTable.Name);
                                        
                                        //No common transformation type found
                                        transformation = new ModelTransformation();
                                        transformation.SourceTable = new ModelTable();
                                        transformation.SourceTable.Name = GlobalsRegistry.Instance.ResolveActualTableName(extensionAttribute.SpecificExtensionTable.ErpSourceTable.Name, transferModel.Company);
                                        transformation.TargetTable = new ModelTable();
                                        transformation.TargetTable.Name = ToDWTableNameFromLogicalName(null, extensionAttribute.SpecificExtensionTable.ErpSourceTable.LogicalName);
                                        transferModel.Transformations.Add(transformation);
                                        transformation.TransformationName = extensionAttribute.SpecificExtensionTable.ErpSourceTable.LogicalName;
                                        transformation.FromTables.Add(transformation.SourceTable.Name);

                                        AddDWTable(null, transformation, extensionAttribute.SpecificExtensionTable.ErpSourceTable, ToDWTableNameFromLogicalName(null, extensionAttribute.SpecificExtensionTable.ErpSourceTable.LogicalName));
                            
                                        // Warehouse columns here are looked up by select.Name and
                                        // named by ToCamelCase(select.Name), while the transfer
                                        // uses select.ErpColumn.
                                        if (destinationJoin != null)
                                        {
                                            foreach (ExtensionColumn select in destinationJoin.DestinationColumns)
                                            {
                                                AddColumnTransformation(transformation, extensionAttribute.SpecificExtensionTable.ErpSourceTable, select.ErpColumn);
                                                AddDWColumn(transformation, extensionAttribute.SpecificExtensionTable.ErpSourceTable.FindColumn(select.Name), GlobalsRegistry.Instance.ToCamelCase(select.Name));
                                            }
                                        }

                                        foreach (var column in PopulateAllAttributeColumns(extensionAttribute))
                                        {
                                            bool found = false;
                                            if (column.ErpColumn is ErpSourceColumn)
                                            {
                                                foreach (var columnTransformation in transformation.Transfers)
                                                {
                                                    if (columnTransformation.FromColumn.Name == column.ErpColumn.Name)
                                                    {
                                                        found = true;
                                                        column.Name = columnTransformation.ToColumn.Name;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (column.ErpColumn is ErpCalculatedColumn || column.ErpColumn is ErpDenormalizedColumn)
                                            {
                                                if (DatawarehouseFactory.Instance.Datawarehouse.FindTable(transformation.TargetTable.Name).FindColumn(GlobalsRegistry.Instance.ToCamelCase(column.ErpColumn.Name)) != null)
                                                {
                                                    found = true;
                                                    column.Name = DatawarehouseFactory.Instance.Datawarehouse.FindTable(transformation.TargetTable.Name).FindColumn(GlobalsRegistry.Instance.ToCamelCase(column.ErpColumn.Name)).Name;
                                                }
                                            }

                                            if (!found)
                                            {
                                                AddColumnTransformation(transformation, extensionAttribute.SpecificExtensionTable.ErpSourceTable, column.ErpColumn);
                                                IDWColumn addedWarehouseColumn = AddDWColumn(transformation, extensionAttribute.SpecificExtensionTable.ErpSourceTable.FindColumn(column.ErpColumn.Name), GlobalsRegistry.Instance.ToCamelCase(column.ErpColumn.Name));
                                                column.Name = GlobalsRegistry.Instance.ToCamelCase(column.ErpColumn.Name);

                                                AddFinalTransformationFromSource(transformation, column.ErpColumn, addedWarehouseColumn);
                                            }
                                        }
                                    }
                                }

                                // Key attributes get the company column at index 0 once all
                                // company models are processed.
                                if (addCompanyModifier.GetCompanyColumnTemplate() != null && extensionAttribute.UsageType == UsageType.Key)
                                {
                                    ExtensionColumn columnForCompanyId = new ExtensionColumn();
                                    columnForCompanyId.Name = addCompanyModifier.GetCompanyColumnTemplate().Name;
                                    extensionAttribute.Columns.Insert(0, columnForCompanyId);
                                }
                                
                                //FinalTransformation -  Maybe it was generated during installation and only modified
                                ModelTransformation finalTransformation = SsisTransformationRepository.Instance.FindViaTransformationFromSourceName(transformation.TargetTable.Name);
                                // With a downstream transformation reading this target, the
                                // attribute's DSV table names the downstream table instead.
                                if (finalTransformation != null)
                                {
                                    transformation = finalTransformation;
                                }

                                // Ensure DSV Table
                                DSVTable addedWarehouseTable = new DSVTable();
                                // Binds the attribute table to the DSV table, so the next run
                                // takes the bound branch for this attribute.
                                extensionAttribute.SpecificExtensionTable.DSVTable = addedWarehouseTable;
                                addedWarehouseTable.DBTableName = transformation.TargetTable.Name;
                                SDEModelRepository.Instance.EnsureDSVTable(addedWarehouseTable);
                                
                                //Ensure Relation Columns
                                ExtensionJoin relation = FindRelation(extensionAttribute.ExtensionDimension.Relations, extensionAttribute.SpecificExtensionTable.ErpSourceTable.Name, extensionAttribute.SpecificExtensionTable.DataSource);
                                // Must follow the DSV binding, because EnsureInnerRelationSchema
                                // uses the destination table's DSVTable for dimensions whose key
                                // attribute table is not extendable.
                                while (relation != null)
                                {
                                    if (relation.JoinOrigin == ExtensionOrigin.UserCreated)
                                    {
                                        EnsureInnerRelationSchema(relation, extensionSharedDimension);
                                    }

                                    relation = FindRelation(extensionAttribute.ExtensionDimension.Relations, relation.SourceTable.ErpSourceTable.Name, relation.SourceTable.DataSource);
                                }
                            }
                        }
                        else
                        {
                            // Data-source attribute: the data source's transfer model and the
                            // table's transformation are found or created as for data-source
                            // measures.
                            TransferModel transferModel = TransferModelRepository.Instance.GetDataSourceModel(extensionAttribute.SpecificExtensionTable.DataSource.Name);
                            if (transferModel == null)
                            {
                                GlobalsRegistry.XmlLog.Log("Initialize transfer model: " + extensionAttribute.SpecificExtensionTable.DataSource.Name, LogType.Notify);
                                transferModel = new TransferModel();
                                transferModel.TransformationName = extensionAttribute.SpecificExtensionTable.DataSource.Name;
                                transferModel.Platform = (extensionAttribute.SpecificExtensionTable.DataSource.ErpDatabase is ErpExcelFileDatabase ? ErpDatabasePlatform.ExcelDatasourceODBC : ErpDatabasePlatform.DSV);
                                transferModel.DataSourceName = extensionAttribute.SpecificExtensionTable.DataSource.Name;
                                TransferModelRepository.Instance.DataSourceModels.Add(transferModel);
                            }

                            transformation = transferModel.FindTransformationFromSourceTable(extensionAttribute.SpecificExtensionTable.ErpSourceTable.Name);

                            if (transformation == null)
                            {
                                GlobalsRegistry.XmlLog.Log("Initialize transformation: " + extensionAttribute.SpecificExtensionTable.DataSource.Name + "." + extensionAttribute.SpecificExtensionTable.ErpSourceTable.Name, LogType.Notify);
                                transformation = new ModelTransformation();
                                transformation.SourceTable = new ModelTable();
                                transformation.SourceTable.Name = extensionAttribute.SpecificExtensionTable.ErpSourceTable.Name;
                                transformation.TargetTable = new ModelTable();

                                // table2 holds the warehouse name with data source name and
                                // prefix; the three-argument AddDWTable overload uses it
                                // unchanged.
                                string table2 = ToDWTableNameFromLogicalName(extensionAttribute.SpecificExtensionTable.DataSource, extensionAttribute.SpecificExtensionTable.ErpSourceTable.LogicalName);
                                transformation.TargetTable.Name = table2;
                                transferModel.Transformations.Add(transformation);
                                transformation.TransformationName = extensionAttribute.SpecificExtensionTable.DataSource.Name + "_" + extensionAttribute.SpecificExtensionTable.ErpSourceTable.Name;
                                transformation.FromTables.Add(transformation.SourceTable.Name);

                                AddDWTable(extensionAttribute.SpecificExtensionTable.DataSource, transformation, table2);
                            }

                            // Only source columns are matched against the transfers; other kinds
                            // go to the add step, where only the warehouse column can be created.
                            foreach (var column in PopulateAllAttributeColumns(extensionAttribute))
                            {
                                bool found = false;
                                if (column.ErpColumn is ErpSourceColumn)
                                {
                                    foreach (ModelColumnTransformation columnTransformation in transformation.Transfers)
                                    {
                                        if (columnTransformation.FromColumn.Name == column.ErpColumn.Name)
                                        {
                                            found = true;
                                            column.Name = columnTransformation.ToColumn.Name;
                                            break;
                                        }
                                    }
                                }

                                if (!found)
                                {
                                    GlobalsRegistry.XmlLog.Log("Initialize transformation column: " + extensionAttribute.SpecificExtensionTable.DataSource.Name + "." + extensionAttribute.SpecificExtensionTable.ErpSourceTable.Name + "." + column.ErpColumn.Name, LogType.Notify);
                                    AddColumnTransformation(transformation, extensionAttribute.SpecificExtensionTable.ErpSourceTable, column.ErpColumn);
                                    IDWColumn addedWarehouseColumn = AddDWColumn(transformation, extensionAttribute.SpecificExtensionTable.ErpSourceTable.FindColumn(column.ErpColumn.Name), GlobalsRegistry.Instance.ToCamelCase(column.ErpColumn.Name));
                                    column.Name = GlobalsRegistry.Instance.ToCamelCase(column.ErpColumn.Name);
                                }
                            }

                            // A bound DSV table is re-registered; otherwise one named after the
                            // transformation's target is bound to the attribute table.
                            if (extensionAttribute.SpecificExtensionTable.DSVTable != null)
                            {
                                SDEModelRepository.Instance.EnsureDSVTable(extensionAttribute.SpecificExtensionTable.DSVTable);
                            }
                            else
                            {
                                //Ensure dsv table
                                DSVTable dsvTable = new DSVTable();
                                extensionAttribute.SpecificExtensionTable.DSVTable = dsvTable;
                                dsvTable.DBTableName = transformation.TargetTable.Name;
                                SDEModelRepository.Instance.EnsureDSVTable(dsvTable);
                            }

                            // Add Table Key Column for All Attribute Tables.
                            if (addCompanyModifier.GetCompanyColumnTemplate() != null && extensionAttribute.UsageType == UsageType.Key)
                            {
                                // Company column at index 0 for key attributes, as in the company
                                // branches.
                                ExtensionColumn columnForCompanyId = new ExtensionColumn();
                                columnForCompanyId.Name = addCompanyModifier.GetCompanyColumnTemplate().Name;
                                extensionAttribute.Columns.Insert(0, columnForCompanyId);
                            }

                            // Same company-name mapping column handling as for data-source
                            // measures.
                            DataSourceTableMapping dataSourceMapping = extensionAttribute.SpecificExtensionTable.DataSource.GetSourceMapping(extensionAttribute.SpecificExtensionTable.ErpSourceTable.Name);
                            if (dataSourceMapping != null && dataSourceMapping.Type == DataSourceTableMappingType.ColumnWithCompanyName)
                            {
                                ErpTable table = extensionAttribute.SpecificExtensionTable.DataSource.ErpDatabase.ReadTable(extensionAttribute.SpecificExtensionTable.ErpSourceTable.Name);
                                ErpColumn column = table.FindColumn(dataSourceMapping.MappingValue);
                                if (column != null)
                                {
                                    bool inColumnTransformationList = false;
                                    if (column is ErpSourceColumn)
                                    {
                                        //Ensure ColumnTransfer
                                        foreach (var tempColumn in transformation.Transfers)
                                        {
                                            if (tempColumn.FromColumn.Name == column.Name)
                                            {
                                                inColumnTransformationList = true;
                                                break;
                                            }
                                        }
                                    }

                                    if (!inColumnTransformationList)
                                    {
                                        AddColumnTransformation(transformation, extensionAttribute.SpecificExtensionTable.ErpSourceTable, column);
                                        AddDWColumn(transformation, column, GlobalsRegistry.Instance.ToCamelCase(column.Name));
                                    }
                                }
                            }

                            // Ensure relation
                            ExtensionJoin relation = FindRelation(extensionAttribute.ExtensionDimension.Relations, extensionAttribute.SpecificExtensionTable.ErpSourceTable.Name, extensionAttribute.SpecificExtensionTable.DataSource);
                            // Relation chain walk, run after the DSV binding above for the same
                            // reason as in the company branches.
                            while (relation != null)
                            {
                                if (relation.JoinOrigin == ExtensionOrigin.UserCreated)
                                {
                                    EnsureInnerRelationSchema(relation, extensionSharedDimension);
                                }

                                relation = FindRelation(extensionAttribute.ExtensionDimension.Relations, relation.SourceTable.ErpSourceTable.Name, relation.SourceTable.DataSource);
                            }
                        }
                    }
                }
                #endregion Shared Dimensions

                #region Cube References
                // Runs after all attribute passes so the relation schema finds the transformations
                // and DSV tables they created; each cube usage gets its relation from
                // EnsureInnerRelationSchema.
                foreach (ExtensionSharedDimension extensionSharedDimension in SDEModelRepository.Instance.SharedDimensions)
                {
                    foreach (ExtensionCubeUsage cubeuse in extensionSharedDimension.CubeUsages)
                    {
                        GlobalsRegistry.XmlLog.Log("Initialize cube reference: " + cubeuse.Cube.Name + "." + extensionSharedDimension.Name, LogType.Notify);
                        // Stores the relationship built for the last transfer model visited inside
                        // EnsureInnerRelationSchema, or null if there were no transfer models.
                        cubeuse.DsvRelation = EnsureInnerRelationSchema(cubeuse.Join, extensionSharedDimension);
                        // The usage's fact table is replaced by the cube's own extension fact
                        // table with the same logical name and data source, as returned by
                        // FindExtensionFactTableByLogicalName.
                        cubeuse.FactTable = cubeuse.Cube.FindExtensionFactTableByLogicalName(cubeuse.FactTable.ErpSourceTable.LogicalName, cubeuse.FactTable.DataSource);
                    }
                }
                #endregion Cube References

                #region Mandatory Columns
                // Each transformation of the first transfer model is checked against the first
                // company's ERP table; tables not found there are skipped, and a table with
                // neither column is left unchanged.
                if (GlobalsRegistry.Product.Id == "dynamicsax") // add MODIFIEDDATETIME,RECID columns to each table for Change Tracking
                {
                    foreach (ModelTransformation trans in TransferModelRepository.Instance.TransferModels[0].Transformations)
                    {
                        ErpTable table = CompanyRegistry.Instance.Companies[0].ErpDatabase.ReadTable(trans.SourceTable.Name);
                        if (table != null)
                        {
                            List<ErpColumn> columnList = new List<ErpColumn>();
                            ErpColumn modifiedDatetimeColumn = table.FindColumn("modifieddatetime");
                            ErpColumn recIdColumn = table.FindColumn("recid");
                            if (modifiedDatetimeColumn != null || recIdColumn != null)
                            {
                                if (modifiedDatetimeColumn != null)
                                {
                                    columnList.Add(modifiedDatetimeColumn);
                                }
                                if (recIdColumn != null)
                                {
                                    columnList.Add(recIdColumn);
                                }

                                // Example: a table with RECID only gets one transfer and one
                                // warehouse column; AddColumnTransformation names the destination
                                // RecID, and AddDWColumn does too when the camel-cased name still
                                // equals RECID ignoring case.
                                foreach (ErpColumn column in columnList)
                                {
                                    bool found = false;
                                    foreach (var columnTransformation in trans.Transfers)
                                    {
                                        if (columnTransformation.FromColumn.Name == column.Name)
                                        {
                                            found = true;
                                            break;
                                        }
                                    }

                                    if (!found)
                                    {
                                        AddColumnTransformation(trans, table, column);
                                        AddDWColumn(trans, column, GlobalsRegistry.Instance.ToCamelCase(column.Name));
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion Mandatory Columns
			}
			catch (Exception ex)
			{
				// Only the message reaches the caller; the full exception goes to the XML log
				// before the error status is returned.
				Message = ex.Message;
				GlobalsRegistry.XmlLog.LogException("Error", ex);
				return ActionStatus.Error;
			}
			
			return ActionStatus.Success;
		}
		
        /// <summary>
        /// Mirrors a new warehouse column into the downstream transformation that reads this
        /// transformation's target table, if SsisTransformationRepository has one: the column is
        /// cloned onto the downstream target table and a transfer with the same name on both sides
        /// is added unless one is already pumped. Without a downstream transformation nothing
        /// happens.
        /// </summary>
        private static void AddFinalTransformationFromSource(ModelTransformation transformation, ErpColumn sourceColumn, IDWColumn addedColumn)
        {
            ModelTransformation finalTransformation = SsisTransformationRepository.Instance.FindViaTransformationFromSourceName(transformation.TargetTable.Name);
            if (finalTransformation != null)
            {
                IDWTable factTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable(finalTransformation.TargetTable.Name);
                IDWColumn newColumn = (IDWColumn)addedColumn.Clone();
                factTable.AddColumn(newColumn);
                ModelColumnTransformation finalColumnTransformation = new ModelColumnTransformation();
                ModelColumn fromColumn = new ModelColumn();
                fromColumn.Name = addedColumn.Name;
                fromColumn.Preformatted = false;
                finalColumnTransformation.FromColumn = fromColumn;
                ModelDestinationColumn destinationColumn = new ModelDestinationColumn();
                // Type from the ERP column, sizes from the warehouse column. Example: a float
                // source becomes a warehouse decimal with Precision 38 and Scale 20, so the
                // downstream destination gets 38 and 20, and Length 0 when the warehouse Length
                // has no value.
                destinationColumn.DataType = ErpDatabase.ConvertToRuntimeDataType(sourceColumn.DataType);
                destinationColumn.Length = addedColumn.Length.GetValueOrDefault();
                destinationColumn.Precision = addedColumn.Precision.Value;
                destinationColumn.Scale = addedColumn.Scale.Value;
                destinationColumn.Name = addedColumn.Name;
                finalColumnTransformation.ToColumn = destinationColumn;
                if (!finalTransformation.IsColumnPumped(addedColumn.Name))
                {
                    finalTransformation.Transfers.Add(finalColumnTransformation);
                }
            }
        }

        /// <summary>
        /// Returns the first join whose destination ERP table name equals tablename and whose
        /// destination DataSource equals dataSource by ==, or null. A null dataSource matches joins
        /// whose destination DataSource is null; the relation walks in UpdateModel call this
        /// repeatedly to step from a table to its source.
        /// </summary>
        private ExtensionJoin FindRelation(List<ExtensionJoin> relations, string tablename, ExtensionDataSource dataSource)
        {
            ExtensionJoin relation = null;
            foreach (ExtensionJoin select in relations)
            {
                if (select.DestinationTable.ErpSourceTable.Name == tablename && select.DestinationTable.DataSource == dataSource)
                {
                    relation = select;
                    break;
                }
            }

            return relation;
        }

        /// <summary>
        /// Returns the warehouse column with the requested name on the transformation's target
        /// table, creating it from the ERP column's type when missing. The target table must
        /// already exist in the warehouse, and inputColumn must be non-null whenever the column has
        /// to be created.
        /// </summary>
        private IDWColumn AddDWColumn(ModelTransformation inputTransformation, ErpColumn inputColumn, string destinationColumnName)
        {
            IDWTable table = DatawarehouseFactory.Instance.Datawarehouse.FindTable(inputTransformation.TargetTable.Name);
			
			// For "dynamicsax" the name is normalized before the lookup, so DATAAREAID,
			// MODIFIEDDATETIME, RECID and, above generation 2, PARTITION in any letter case get
			// fixed spellings; AddColumnTransformation applies the same rules, so transfer and
			// warehouse names agree.
			if(GlobalsRegistry.Product.Id == "dynamicsax" && destinationColumnName.Equals("DATAAREAID", StringComparison.InvariantCultureIgnoreCase))
            {
            	destinationColumnName = "DataAreaID";
            }
			if(GlobalsRegistry.Product.Id == "dynamicsax" && destinationColumnName.Equals("MODIFIEDDATETIME", StringComparison.InvariantCultureIgnoreCase))
            {
            	destinationColumnName = "ModifiedDatetime";
            }
			if(GlobalsRegistry.Product.Id == "dynamicsax" && destinationColumnName.Equals("RECID", StringComparison.InvariantCultureIgnoreCase))
            {
            	destinationColumnName = "RecID";
            }
            // Generation 1 only: a name starting with DIMENSION in any case gets every uppercase
            // DIMENSION replaced. Example: DIMENSION2_ becomes Dimension2_, while a name starting
            // with lowercase dimension passes the check but Replace, being case-sensitive, leaves
            // it unchanged.
            if(GlobalsRegistry.Product.Id == "dynamicsax" && GlobalsRegistry.Product.Generation == 1 && destinationColumnName.StartsWith("DIMENSION", StringComparison.InvariantCultureIgnoreCase))
            {
            	destinationColumnName = destinationColumnName.Replace("DIMENSION", "Dimension");
            }
            if(GlobalsRegistry.Product.Id == "dynamicsax" && GlobalsRegistry.Product.Generation > 2 && destinationColumnName.Equals("PARTITION", StringComparison.InvariantCultureIgnoreCase))
            {
            	destinationColumnName = "Partition";
            }
            
			// Lookup after normalization; an existing column is returned unchanged, whatever its
			// type.
			IDWColumn addedColumn = table.FindColumn(destinationColumnName);

            if (addedColumn == null)
            {
                ErpColumn erpColumn = inputColumn;
                IDWColumn IDWColumnForAdding = DatawarehouseFactory.Instance.CreateColumn();
                // Type mapping: uniqueidentifier becomes nvarchar with Length 100, float becomes
                // decimal(38,20), bit becomes int with Precision and Scale 0, anything else is
                // copied with its Length, Precision and Scale. Float and bit leave Length as
                // CreateColumn set it.
                if (erpColumn.DataType.Datatype == "uniqueidentifier")
                {
                    IDWColumnForAdding.DataType = "nvarchar";
                    IDWColumnForAdding.Length = 100;
                    IDWColumnForAdding.Precision = 0;
                    IDWColumnForAdding.Scale = 0;
                }
                else if (erpColumn.DataType.Datatype == "float")
                {
                    IDWColumnForAdding.DataType = "decimal";
                    IDWColumnForAdding.Precision = 38;
                    IDWColumnForAdding.Scale = 20;
                }
                else if (erpColumn.DataType.Datatype == "bit")
                {
                    IDWColumnForAdding.DataType = "int";
                    IDWColumnForAdding.Precision = 0;
                    IDWColumnForAdding.Scale = 0;
                }
                else
                {
                    IDWColumnForAdding.DataType = erpColumn.DataType.Datatype;
                    IDWColumnForAdding.Length = erpColumn.DataType.Length;
                    IDWColumnForAdding.Precision = erpColumn.DataType.Precision;
                    IDWColumnForAdding.Scale = erpColumn.DataType.Scale;
                }
                // Columns created here are not identity columns and carry the normalized name.
                IDWColumnForAdding.Identity = false;
                IDWColumnForAdding.Name = destinationColumnName;
                table.AddColumn(IDWColumnForAdding);

                return IDWColumnForAdding;
            }

            return addedColumn;
        }

        /// <summary>
        /// Creates and registers a non-base warehouse table whose name is computed from
        /// inputTable.LogicalName and the data source with ToDWTableNameFromLogicalName, so the f,
        /// d or t prefix is applied here.
        /// </summary>
        public void AddDWTable(ExtensionDataSource source, ModelTransformation inputTransformation, ErpTable inputTable, string inputTableName)
        {
            IDWTable IDWTable = DatawarehouseFactory.Instance.CreateTable();
            IDWTable.Name = ToDWTableNameFromLogicalName(source, inputTable.LogicalName);
            IDWTable.BaseTable = false;

            AddCompanyModifier addCompanyModifier = new AddCompanyModifier();
            addCompanyModifier.AddCompanyColumn(IDWTable);

            // AddCompanyColumn runs on the new table before AddTable registers it with the
            // warehouse.
            DatawarehouseFactory.Instance.Datawarehouse.AddTable(IDWTable);
        }

        /// <summary>
        /// Same as the other overload, but the given name is used as is; data-source callers pass a
        /// name that already holds the data source name and prefix.
        /// </summary>
        public void AddDWTable(ExtensionDataSource source, ModelTransformation inputTransformation, string inputTableName)
        {
            IDWTable IDWTable = DatawarehouseFactory.Instance.CreateTable();
            IDWTable.Name = inputTableName;
            IDWTable.BaseTable = false;

            AddCompanyModifier addCompanyModifier = new AddCompanyModifier();
            addCompanyModifier.AddCompanyColumn(IDWTable);

            DatawarehouseFactory.Instance.Datawarehouse.AddTable(IDWTable);
        }

        /// <summary>
        /// Adds one column transfer to the transformation and returns it, but only for
        /// ErpSourceColumn input; for calculated, denormalized or other column kinds the returned
        /// ModelColumnTransformation is empty and nothing is added. It does not check Transfers for
        /// an existing entry, so callers search first.
        /// </summary>
        private ModelColumnTransformation AddColumnTransformation(ModelTransformation inputTransformation, ErpTable inputTable, ErpColumn inputColumn)
        {
            ModelColumnTransformation IDWColumnTransformation = new ModelColumnTransformation();
            if (inputColumn is ErpSourceColumn)
            {
                ModelColumn fromColumn = new ModelColumn();
                fromColumn.Name = inputColumn.Name;
                fromColumn.Preformatted = false;

                // The destination name goes through the same "dynamicsax" normalization as
                // AddDWColumn, then through ToCamelCase.
                string toColumnName = inputColumn.Name;
                if(GlobalsRegistry.Product.Id == "dynamicsax" && toColumnName.Equals("DATAAREAID", StringComparison.InvariantCultureIgnoreCase))
	            {
	            	toColumnName = "DataAreaID";
	            }
				if(GlobalsRegistry.Product.Id == "dynamicsax" && toColumnName.Equals("MODIFIEDDATETIME", StringComparison.InvariantCultureIgnoreCase))
	            {
	            	toColumnName = "ModifiedDatetime";
	            }
				if(GlobalsRegistry.Product.Id == "dynamicsax" && toColumnName.Equals("RECID", StringComparison.InvariantCultureIgnoreCase))
	            {
	            	toColumnName = "RecID";
	            }
	            if(GlobalsRegistry.Product.Id == "dynamicsax" && GlobalsRegistry.Product.Generation == 1 && toColumnName.StartsWith("DIMENSION", StringComparison.InvariantCultureIgnoreCase))
	            {
	            	toColumnName = toColumnName.Replace("DIMENSION", "Dimension");
	            }
				if(GlobalsRegistry.Product.Id == "dynamicsax" && GlobalsRegistry.Product.Generation > 2 && toColumnName.Equals("PARTITION", StringComparison.InvariantCultureIgnoreCase))
	            {
	            	toColumnName = "Partition";
	            }
	            
				// An existing destination column of the transformation with that camel-cased name
				// is reused; otherwise a new destination column is typed from the ERP data type.
				ModelDestinationColumn toColumn = inputTransformation.GetDestinationColumn(GlobalsRegistry.Instance.ToCamelCase(toColumnName));
                if (toColumn == null)
                {
                    toColumn = new ModelDestinationColumn();
                    toColumn.Name = GlobalsRegistry.Instance.ToCamelCase(toColumnName);
                    toColumn.DataType = ErpDatabase.ConvertToRuntimeDataType(inputColumn.DataType);
                    // Size rules mirror AddDWColumn: a uniqueidentifier that converts to DT_WSTR
                    // gets Length 100, a float that converts to DT_NUMERIC gets Precision 38 and
                    // Scale 20, a bit that converts to DT_NUMERIC gets 0 and 0, and any other case
                    // copies Length, Precision and Scale from the ERP type.
                    if (toColumn.DataType == SSISVirtualRuntimeDataType.DT_WSTR && inputColumn.DataType.Datatype == "uniqueidentifier")
                    {
                        toColumn.Length = 100;
                    }
                    else if (toColumn.DataType == SSISVirtualRuntimeDataType.DT_NUMERIC && inputColumn.DataType.Datatype == "float")
                    {
                        toColumn.Precision = 38;
                        toColumn.Scale = 20;
                    }
                    else if (toColumn.DataType == SSISVirtualRuntimeDataType.DT_NUMERIC && inputColumn.DataType.Datatype == "bit")
                    {
                        toColumn.Precision = 0;
                        toColumn.Scale = 0;
                    }
                    else
                    {
                        toColumn.Length = inputColumn.DataType.Length;
                        toColumn.Precision = inputColumn.DataType.Precision;
                        toColumn.Scale = inputColumn.DataType.Scale;
                    }
                }
                IDWColumnTransformation.FromColumn = fromColumn;
                IDWColumnTransformation.ToColumn = toColumn;
                inputTransformation.Transfers.Add(IDWColumnTransformation);
            }
            return IDWColumnTransformation;
        }

        private ExtensionTable FindTable(string name)
        {
            return null;
        }

        /// <summary>
        /// For every transfer model, makes sure the tables on both sides of a join are transformed
        /// and carry their key columns, then builds a DSVRelationship between the warehouse tables
        /// and registers it. Returns the relationship from the last transfer model visited, or null
        /// when there are none. When the join's source table belongs to a data source, every
        /// iteration works on that data source's model instead of the iteration's company model.
        /// </summary>
        private DSVRelationship EnsureInnerRelationSchema(ExtensionJoin innerRelation, ExtensionSharedDimension dimension)
        {
            ModelTransformation innerTransformation = null;
            ModelTransformation outerTransformation = null;
            DSVTable innerRelationTransformationTable = null;
            DSVRelationship newInnerRelation = null;

            AddCompanyModifier addCompanyModifier = new AddCompanyModifier();
            foreach (TransferModel transferModel in TransferModelRepository.Instance.TransferModels)
            {
                TransferModel transferModelReference;
                string erpSourceTableName;
                string erpSourceTableLogicalName;
                // Company source table: the model of this iteration and the company-resolved name.
                // Data-source table: the data source's model and the plain name, with the data
                // source name in the target name.
                if (innerRelation.SourceTable.DataSource == null)
                {
                    transferModelReference = transferModel;
                    innerTransformation = transferModelReference.FindTransformationFromSourceTable(GlobalsRegistry.Instance.ResolveActualTableName(innerRelation.SourceTable.ErpSourceTable.Name, transferModelReference.Company));
                    erpSourceTableName = GlobalsRegistry.Instance.ResolveActualTableName(innerRelation.SourceTable.ErpSourceTable.Name, transferModelReference.Company);
                    erpSourceTableLogicalName = ToDWTableNameFromLogicalName(null, innerRelation.SourceTable.ErpSourceTable.LogicalName);
                }
                else
                {
                    transferModelReference = TransferModelRepository.Instance.GetDataSourceModel(innerRelation.SourceTable.DataSource.Name);
                    innerTransformation = transferModelReference.FindTransformationFromSourceTable(innerRelation.SourceTable.ErpSourceTable.Name);
                    erpSourceTableName = innerRelation.SourceTable.ErpSourceTable.Name;
                    erpSourceTableLogicalName = ToDWTableNameFromLogicalName(innerRelation.SourceTable.DataSource, innerRelation.SourceTable.ErpSourceTable.LogicalName);
                }
                // Creates the source-side transformation when missing, named from the values
                // chosen above, and seeds it with the destination columns of the dimension join
                // that targets this table, so the table's own join keys exist.
                if (innerTransformation == null)
                {
                    innerTransformation = new ModelTransformation();
                    innerTransformation.SourceTable = new ModelTable();
                    innerTransformation.SourceTable.Name = erpSourceTableName;
                    innerTransformation.TargetTable = new ModelTable();
                    innerTransformation.TargetTable.Name = erpSourceTableLogicalName;
                    transferModelReference.Transformations.Add(innerTransformation);
                    innerTransformation.TransformationName = innerRelation.SourceTable.ErpSourceTable.LogicalName;
                    innerTransformation.FromTables.Add(innerTransformation.SourceTable.Name);

                    // Called with a null data source, so the warehouse table is named from the
                    // logical name alone.
                    AddDWTable(null, innerTransformation, innerRelation.SourceTable.ErpSourceTable, ToDWTableNameFromLogicalName(null, innerRelation.SourceTable.ErpSourceTable.LogicalName));

                    //Add all Columns For Inner Relation Table
                    ExtensionJoin relation = dimension.FindJoinFromDestinationTable(innerRelation.SourceTable.ErpSourceTable.Name);
                    // The if has no braces and guards only the foreach that follows.
                    if (relation != null)
                    foreach (ExtensionColumn select in relation.DestinationColumns)
                    {
                        AddColumnTransformation(innerTransformation, relation.DestinationTable.ErpSourceTable, select.ErpColumn);
                        AddDWColumn(innerTransformation, relation.DestinationTable.ErpSourceTable.FindColumn(select.Name), GlobalsRegistry.Instance.ToCamelCase(select.Name));
                    }
                }

                // Source-side join columns are matched case-insensitively, unlike the exact
                // matches in UpdateModel; only ErpSourceColumn entries are searched, others always
                // go to the add step.
                foreach (ExtensionColumn select in innerRelation.SourceColumns)
                {
                    bool found = false;
                    if (select.ErpColumn is ErpSourceColumn)
                    {
                        foreach (ModelColumnTransformation columnTransformation in innerTransformation.Transfers)
                        {
                            if (columnTransformation.FromColumn.Name.Equals(select.ErpColumn.Name, StringComparison.InvariantCultureIgnoreCase))
                            {
                                found = true;
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        AddColumnTransformation(innerTransformation, innerRelation.SourceTable.ErpSourceTable, select.ErpColumn);
                        // Warehouse column looked up from the source ERP table by select.Name,
                        // followed by the downstream mirror.
                        IDWColumn IDWColumnForAdding = AddDWColumn(innerTransformation, innerRelation.SourceTable.ErpSourceTable.FindColumn(select.Name), GlobalsRegistry.Instance.ToCamelCase(select.Name));
                        AddFinalTransformationFromSource(innerTransformation, select.ErpColumn, IDWColumnForAdding);
                    }
                }

                // Stays empty unless the dimension's key attribute table is extendable; then it
                // holds the destination table's source name in the model chosen for it.
                string destinationTable2 = "";

                // For an extendable key attribute table, the destination side is handled like the
                // source side, except that its transformation is only found, not created, so it
                // must already exist before its join columns are ensured.
                if (dimension.KeyAttributeTable.IsExtendable) // if Dynamic Shared Dimension
                {

                    if (innerRelation.DestinationTable.DataSource == null)
                    {
                        transferModelReference = transferModel;
                        outerTransformation = transferModelReference.FindTransformationFromSourceTable(GlobalsRegistry.Instance.ResolveActualTableName(innerRelation.DestinationTable.ErpSourceTable.Name, transferModelReference.Company));
                        destinationTable2 = GlobalsRegistry.Instance.ResolveActualTableName(innerRelation.DestinationTable.ErpSourceTable.Name, transferModelReference.Company);
                    }
                    else
                    {
                        transferModelReference = TransferModelRepository.Instance.GetDataSourceModel(innerRelation.DestinationTable.DataSource.Name);
                        outerTransformation = transferModelReference.FindTransformationFromSourceTable(innerRelation.DestinationTable.ErpSourceTable.Name);
                        destinationTable2 = innerRelation.DestinationTable.ErpSourceTable.Name;
                    }

                    foreach (ExtensionColumn select in innerRelation.DestinationColumns)
                    {
                        bool found = false;
                        foreach (ModelColumnTransformation columnTransformation in outerTransformation.Transfers)
                        {
                            if (columnTransformation.FromColumn.Name.Equals(select.ErpColumn.Name, StringComparison.InvariantCultureIgnoreCase))
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            AddColumnTransformation(outerTransformation, innerRelation.DestinationTable.ErpSourceTable, select.ErpColumn);
                            IDWColumn IDWColumnForAdding = AddDWColumn(outerTransformation, innerRelation.DestinationTable.ErpSourceTable.FindColumn(select.ErpColumn.Name), GlobalsRegistry.Instance.ToCamelCase(select.ErpColumn.Name));
                            AddFinalTransformationFromSource(outerTransformation, select.ErpColumn, IDWColumnForAdding);
                        }
                    }
                }

                //FinalTransformation -  Maybe it was generated during installation and only modified
                ModelTransformation finalTransformation = SsisTransformationRepository.Instance.FindViaTransformationFromSourceName(innerTransformation.TargetTable.Name);
                // If a downstream transformation reads the source-side target table, the relation
                // and its source keys use that downstream table instead.
                if (finalTransformation != null)
                {
                    innerTransformation = finalTransformation;
                }

                innerRelationTransformationTable = new DSVTable();
                innerRelationTransformationTable.DBTableName = innerTransformation.TargetTable.Name;
                // Registers the source-side DSV table named after the possibly replaced
                // transformation's target.
                SDEModelRepository.Instance.EnsureDSVTable(innerRelationTransformationTable);

                newInnerRelation = new DSVRelationship();
                newInnerRelation.SourceTable = innerTransformation.TargetTable.Name;


                // Destination of the relation: for extendable dimensions, the target of the
                // destination table's transformation or of its downstream transformation;
                // otherwise the destination table's bound DSV table, which UpdateModel binds
                // during the attribute pass.
                if (dimension.KeyAttributeTable.IsExtendable)
                {
                    string destinationTable = transferModelReference.FindTransformationFromSourceTable(destinationTable2).TargetTable.Name;
                    finalTransformation = SsisTransformationRepository.Instance.FindViaTransformationFromSourceName(destinationTable);
                    if (finalTransformation != null)
                    {
                        destinationTable = finalTransformation.TargetTable.Name;
                    }
                    newInnerRelation.DestinationTable = destinationTable;
                }
                else
                {
                    newInnerRelation.DestinationTable = innerRelation.DestinationTable.DSVTable.DBTableName;
                }

                // Source keys: for "dynamicsax" data-source tables, DATAAREAID and, above
                // generation 2, PARTITION map to the fixed names DataAreaID and Partition; every
                // other column is found on the source-side warehouse table by ToCamelCase of its
                // ERP name and must exist there.
                foreach (ExtensionColumn column in innerRelation.SourceColumns)
                {
                    if (GlobalsRegistry.Product.Id == "dynamicsax" && innerRelation.SourceTable.DataSource != null && column.Name.ToUpper() == "DATAAREAID")
                    {
                        newInnerRelation.SourceKeys.Add("DataAreaID");
                    }
                    else if(GlobalsRegistry.Product.Id == "dynamicsax" && GlobalsRegistry.Product.Generation > 2 && innerRelation.SourceTable.DataSource != null && column.Name.ToUpper() == "PARTITION")
                    {
                    	newInnerRelation.SourceKeys.Add("Partition");
                    }
                    else
                    {
                        newInnerRelation.SourceKeys.Add(DatawarehouseFactory.Instance.Datawarehouse.FindTable(innerTransformation.TargetTable.Name).FindColumn(GlobalsRegistry.Instance.ToCamelCase(column.ErpColumn.Name)).Name);
                    }
                }

                // Destination keys: extendable dimensions use the destination transformation's
                // output name for source columns, or the camel-cased warehouse column for
                // calculated and denormalized ones; other dimensions use the ExtensionColumn's
                // Name as already stored.
                foreach (ExtensionColumn select in innerRelation.DestinationColumns)
                {
                    if (dimension.KeyAttributeTable.IsExtendable)
                    {
                        if (select.ErpColumn is ErpSourceColumn)
                        {
                            newInnerRelation.DestinationKeys.Add(transferModelReference.FindTransformationFromSourceTable(destinationTable2).GetDestinationColumnName(select.ErpColumn.Name));
                        }
                        else if (select.ErpColumn is ErpCalculatedColumn || select.ErpColumn is ErpDenormalizedColumn)
                        {
                            newInnerRelation.DestinationKeys.Add(DatawarehouseFactory.Instance.Datawarehouse.FindTable(innerRelation.DestinationTable.DSVTable.DBTableName).FindColumn(GlobalsRegistry.Instance.ToCamelCase(select.ErpColumn.Name)).Name);
                        }
                    }
                    else
                    {
                        newInnerRelation.DestinationKeys.Add(select.Name);
                    }
                }

                // For extendable dimensions with a company column template, the company column is
                // inserted first on both sides. Example: keys [ItemNo] and [No] become [C, ItemNo]
                // and [C, No] for company column C.
                if (addCompanyModifier.GetCompanyColumnTemplate() != null && dimension.KeyAttributeTable.IsExtendable)
                {
                    newInnerRelation.SourceKeys.Insert(0, addCompanyModifier.GetCompanyColumnTemplate().Name);
                    newInnerRelation.DestinationKeys.Insert(0, addCompanyModifier.GetCompanyColumnTemplate().Name);
                }

                // Registered once per transfer model iteration; matching against relations already
                // registered is left to SDEModelRepository.
                SDEModelRepository.Instance.EnsureDSVRelation(newInnerRelation);
            }

            return newInnerRelation;
        }

        /// <summary>
        /// Builds a new list of the attribute's columns followed by its order-by column when that
        /// column and its ErpColumn are set. The list is new but holds the attribute's own
        /// ExtensionColumn objects, so names set by callers stick to the attribute.
        /// </summary>
        private List<ExtensionColumn> PopulateAllAttributeColumns(ExtensionAttribute attribute)
        {
            List<ExtensionColumn> extensionCollumns = new List<ExtensionColumn>();
            extensionCollumns.AddRange(attribute.Columns);

            if (attribute.OrderByColumn != null && attribute.OrderByColumn.ErpColumn != null)
            {
                extensionCollumns.Add(attribute.OrderByColumn);
            }
            return extensionCollumns;
        }

        /// <summary>
        /// Returns the ERP columns a cube's source table must transfer for generic dimensions and,
        /// as a side effect, registers a generic dimension link or info for the table's warehouse
        /// name when none exists yet. Returns an empty list when the cube has no generic dimensions
        /// or no branch matches.
        /// </summary>
        private List<ErpColumn> AnalyticalDimensionColumns(ErpTable table, ExtensionCube cube, ModelTransformation transformation)
        {
            List<ErpColumn> columns = new List<ErpColumn>();
            if (cube.HasGenericDimensions)
            {
                // For Product.Id "dynamicsnav" above ERPGeneration.Nav5, the first source column
                // named dimension set id in any case is returned; the loop then stops whether or
                // not a link was added.
                if (GlobalsRegistry.Product.Id == "dynamicsnav" && GlobalsRegistry.Product.Generation > ERPGeneration.Nav5)
                {
                    foreach (ErpColumn column in table.Columns)
                    {
                        if (column is ErpSourceColumn && column.Name.ToLower() == "dimension set id")
                        {
                            columns.Add(column);

                            bool exist = false;
                            string tableName;

                            // The warehouse name is the transformation's target when one is given,
                            // otherwise the name ToDWTableNameFromLogicalName builds for a company
                            // table.
                            if (transformation != null)
                            {
                                tableName = transformation.TargetTable.Name;
                            }
                            else
                            {
                                tableName = ToDWTableNameFromLogicalName(null, table.LogicalName);
                            }

                            foreach (DynamicNAVGenericDimensionLinkInfo link in GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks)
                            {
                                if (tableName == link.FactTable)
                                {
                                    exist = true;
                                    break;
                                }
                            }

                            // An existing link for the table ends the search; the column stays in
                            // the result so its transfer is still ensured.
                            if (exist)
                            {
                                break;
                            }

                            // New link: full update, not joined on Id, values from
                            // tStageDimensionSetEntry, keyed on the camel-cased column on both
                            // sides with GreaterThan and no watermark.
                            DynamicNAVGenericDimensionLinkInfo newlink = new DynamicNAVGenericDimensionLinkInfo();
                            newlink.FactTable = tableName;
                            newlink.DimensionValueTable = "tStageDimensionSetEntry";
                            newlink.Id = table.Id;
                            newlink.JoinOnId = false;
                            newlink.Update = UpdateType.Full;

                            GenericDimensionLinkKey key = new GenericDimensionLinkKey();
                            key.FactTableKey = GlobalsRegistry.Instance.ToCamelCase(column.Name);
                            key.ValueTableKey = GlobalsRegistry.Instance.ToCamelCase(column.Name);
                            key.Operator = OperatorType.GreaterThan;
                            key.Watermark = null;
                            newlink.Keys.Add(key);
                            GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks.Add(newlink);

                            // Every checked generic dimension that contains this cube gets the
                            // table added to Facttables once.
                            foreach (GenericDimension dimension in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
                            {
                                if (dimension.IsChecked && dimension.ContainsCheckedCube(cube.Name) && !dimension.ContainsFactTable(tableName))
                                {
                                    dimension.Facttables.Add(tableName);
                                }
                            }
                            break;
                        }
                    }
                }
                else if (GlobalsRegistry.Product.Id == "dynamicsax")
                {
                    // Above generation 1 and with checked dimensions, the first source column
                    // named defaultdimension or ledgerdimension in any case is returned and linked
                    // the same way, without a value table.
                    if (GlobalsRegistry.Product.Generation > 1)
                    {
                        if (GenericAXDimensionRepositoryV2.Instance.HasCheckedDimensions())
                        {
                            foreach (ErpColumn column in table.Columns)
                            {
                                if (column is ErpSourceColumn)
                                {
                                    if (column.Name.ToLower() == "defaultdimension" || column.Name.ToLower() == "ledgerdimension")
                                    {
                                        columns.Add(column);

                                        bool exist = false;
                                        string tableName;

                                        if (transformation != null)
                                        {
                                            tableName = transformation.TargetTable.Name;
                                        }
                                        else
                                        {
                                            tableName = ToDWTableNameFromLogicalName(null, table.LogicalName);
                                        }

                                        foreach (DynamicAXGenericDimensionLinkInfo link in GenericAXDimensionRepositoryV2.Instance.GenericDimensionLinks)
                                        {
                                            if (tableName == link.FactTable)
                                            {
                                                exist = true;
                                                break;
                                            }
                                        }
                                        if (exist)
                                        {
                                            break;
                                        }
                                        DynamicAXGenericDimensionLinkInfo newlink = new DynamicAXGenericDimensionLinkInfo();
                                        newlink.FactTable = tableName;


                                        GenericDimensionLinkKey key = new GenericDimensionLinkKey();
                                        key.FactTableKey = GlobalsRegistry.Instance.ToCamelCase(column.Name);
                                        key.ValueTableKey = GlobalsRegistry.Instance.ToCamelCase(column.Name);
                                        key.Operator = OperatorType.GreaterThan;
                                        key.Watermark = null;
                                        newlink.Keys.Add(key);
                                        GenericAXDimensionRepositoryV2.Instance.GenericDimensionLinks.Add(newlink);

                                        foreach (GenericDimension dimension in GenericAXDimensionRepositoryV2.Instance.GenericDimensions)
                                        {
                                            if (dimension.IsChecked && dimension.ContainsCheckedCube(cube.Name) && !dimension.ContainsFactTable(tableName))
                                            {
                                                dimension.Facttables.Add(tableName);
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Generation 1 or lower: no columns are returned; instead a
                        // DynamicsAXGenericDimensionInfo is added for the target table unless one
                        // already names it.
                        bool exist = false;
                        string tableName;

                        if (transformation != null)
                        {
                            tableName = transformation.TargetTable.Name;
                        }
                        else
                        {
                            tableName = ToDWTableNameFromLogicalName(null, table.LogicalName);
                        }

                        foreach (DynamicsAXGenericDimensionInfo dimensionInfo in GenericAXDimensionRepository.Instance.GenericDimensionInfos)
                        {
                            if (tableName == dimensionInfo.TargetFactTableName)
                            {
                                exist = true;
                                break;
                            }
                        }

                        if (!exist)
                        {
                            // DimensionCount is the highest i from 1 to 9 for which the table has
                            // DIMENSION (i = 1) or DIMENSIONi_ (i from 2). Example: DIMENSION,
                            // DIMENSION2_ and DIMENSION5_ give 5, since gaps are not checked; with
                            // no such column no info is added.
                            int maxNumber = 0;
                            for (int i = 1; i < 10; i++)
                            {
                                if (i == 1)
                                {
                                    if (table.FindColumn("DIMENSION") != null)
                                    {
                                        maxNumber = Math.Max(maxNumber, i);
                                    }
                                }
                                else
                                {
                                    if (table.FindColumn("DIMENSION" + i + "_") != null)
                                    {
                                        maxNumber = Math.Max(maxNumber, i);
                                    }
                                }
                            }

                            if (maxNumber > 0)
                            {
                                DynamicsAXGenericDimensionInfo dimensionInfo = new DynamicsAXGenericDimensionInfo();
                                dimensionInfo.SourceFactTableName = transformation.SourceTable.Name;
                                dimensionInfo.TargetFactTableName = transformation.TargetTable.Name;
                                dimensionInfo.DimensionCount = maxNumber;
                                GenericAXDimensionRepository.Instance.GenericDimensionInfos.Add(dimensionInfo);
                            }
                        }
                    }
                }
            }

            return columns;
        }

        /// <summary>
        /// Company variant: in each company transfer model, finds or creates the transformation for
        /// the resolved table, points table.DSVTable at its target, ensures each column and stores
        /// its warehouse name in the ExtensionColumn. After the loop the final target is registered
        /// as a warehouse table.
        /// </summary>
        private void AddColumnsToTransformations(ExtensionTable table, List<ExtensionColumn> columns)
        {
            ModelTransformation transformation = null;
            foreach (TransferModel transferModel in TransferModelRepository.Instance.TransferModels)
            {
                transformation = transferModel.FindTransformationFromSourceTable(GlobalsRegistry.Instance.ResolveActualTableName(table.ErpSourceTable.Name, transferModel.Company));
                if (transformation != null)
                {
                    //Ensure dsv table
                    table.DSVTable = new DSVTable();
                    table.DSVTable.DBTableName = transformation.TargetTable.Name;

                    foreach (ExtensionColumn extensionColumn in columns)
                    {
                        bool columnFound = false;
                        foreach (ModelColumnTransformation columnTransformation in transformation.Transfers)
                        {
                            if (columnTransformation.FromColumn.Name == extensionColumn.ErpColumn.Name)
                            {
                                extensionColumn.Name = columnTransformation.ToColumn.Name;
                                columnFound = true;
                                break;
                            }
                        }

                        if (!columnFound)
                        {
                            AddColumnTransformation(transformation, table.ErpSourceTable, extensionColumn.ErpColumn);
                            IDWColumn addedColumn = AddDWColumn(transformation, table.ErpSourceTable.FindColumn(extensionColumn.ErpColumn.Name), GlobalsRegistry.Instance.ToCamelCase(extensionColumn.ErpColumn.Name));
                            extensionColumn.Name = addedColumn.Name;

                            AddFinalTransformationFromSource(transformation, extensionColumn.ErpColumn, addedColumn);
                        }
                    }
                    // Skips creation for models that already read the table.
                    continue;
                }

                // No common transformation type found
                string warehouseTableName = ToDWTableNameFromLogicalName(null, table.ErpSourceTable.LogicalName);
                transformation = new ModelTransformation();
                transformation.SourceTable = new ModelTable();
                transformation.SourceTable.Name = GlobalsRegistry.Instance.ResolveActualTableName(table.ErpSourceTable.Name, transferModel.Company);
                transformation.TargetTable = new ModelTable();
                transformation.TargetTable.Name = warehouseTableName;
                transferModel.Transformations.Add(transformation);
                transformation.TransformationName = table.ErpSourceTable.LogicalName;
                transformation.FromTables.Add(transformation.SourceTable.Name);

                AddDWTable(null, transformation, table.ErpSourceTable, warehouseTableName);

                //Ensure dsv table
                table.DSVTable = new DSVTable();
                table.DSVTable.DBTableName = warehouseTableName;

                foreach (ExtensionColumn extensionColumn in columns)
                {
                    bool columnFound = false;
                    foreach (ModelColumnTransformation columnTransformation in transformation.Transfers)
                    {
                        if (columnTransformation.FromColumn.Name == extensionColumn.ErpColumn.Name)
                        {
                            extensionColumn.Name = columnTransformation.ToColumn.Name;
                            columnFound = true;
                            break;
                        }
                    }

                    if (!columnFound)
                    {
                        AddColumnTransformation(transformation, table.ErpSourceTable, extensionColumn.ErpColumn);
                        IDWColumn addedColumn = AddDWColumn(transformation, table.ErpSourceTable.FindColumn(extensionColumn.ErpColumn.Name), GlobalsRegistry.Instance.ToCamelCase(extensionColumn.ErpColumn.Name));
                        extensionColumn.Name = addedColumn.Name;

                        AddFinalTransformationFromSource(transformation, extensionColumn.ErpColumn, addedColumn);
                    }
                }
            }

            // Uses the transformation of the last transfer model visited; a downstream
            // transformation replaces it for the registration below.
            ModelTransformation finalTransformation = SsisTransformationRepository.Instance.FindViaTransformationFromSourceName(transformation.TargetTable.Name);
            if (finalTransformation != null)
            {
                transformation = finalTransformation;
            }

            //Add dsv table (if it doesnt exist already)
            DSVTable dsvTable = new DSVTable();
            dsvTable.DBTableName = transformation.TargetTable.Name;
            // The table is registered through EnsureWarehouseTable rather than EnsureDSVTable.
            SDEModelRepository.Instance.EnsureWarehouseTable(dsvTable);
        }

        /// <summary>
        /// Data-source variant: works on the data source's transfer model, creating it if missing,
        /// adds no downstream mirrors, and registers the target table through EnsureWarehouseTable.
        /// </summary>
        private void AddColumnsToTransformations(ExtensionDataSource source, ExtensionTable table, List<ExtensionColumn> columns)
        {
            ModelTransformation transformation = null;
            TransferModel transferModel = TransferModelRepository.Instance.GetDataSourceModel(source.Name);
            if (transferModel == null)
            {
                GlobalsRegistry.XmlLog.Log("Initialize transfer model: " + source.Name, LogType.Notify);
                transferModel = new TransferModel();
                transferModel.TransformationName = source.Name;
                transferModel.Platform = source.ErpDatabase is ErpExcelFileDatabase ? ErpDatabasePlatform.ExcelDatasourceODBC : ErpDatabasePlatform.DSV;
                transferModel.DataSourceName = source.Name;
                TransferModelRepository.Instance.DataSourceModels.Add(transferModel);
            }

            transformation = transferModel.FindTransformationFromSourceTable(table.ErpSourceTable.Name);

            if (transformation != null)
            {
                //Ensure dsv table
                table.DSVTable = new DSVTable();
                table.DSVTable.DBTableName = transformation.TargetTable.Name;

                foreach (ExtensionColumn extensionColumn in columns)
                {
                    bool columnFound = false;
                    foreach (ModelColumnTransformation columnTransformation in transformation.Transfers)
                    {
                        if (columnTransformation.FromColumn.Name == extensionColumn.ErpColumn.Name)
                        {
                            extensionColumn.Name = columnTransformation.ToColumn.Name;
                            columnFound = true;
                            break;
                        }
                    }

                    if (!columnFound)
                    {
                        AddColumnTransformation(transformation, table.ErpSourceTable, extensionColumn.ErpColumn);
                        IDWColumn addedColumn = AddDWColumn(transformation, table.ErpSourceTable.FindColumn(extensionColumn.ErpColumn.Name), GlobalsRegistry.Instance.ToCamelCase(extensionColumn.ErpColumn.Name));
                        extensionColumn.Name = addedColumn.Name;
                    }
                }
            }
            else
            {
                string warehouseTableName = ToDWTableNameFromLogicalName(source, table.ErpSourceTable.LogicalName);
                transformation = new ModelTransformation();
                transformation.SourceTable = new ModelTable();
                transformation.SourceTable.Name = table.ErpSourceTable.Name;
                transformation.TargetTable = new ModelTable();
                transformation.TargetTable.Name = warehouseTableName;
                transferModel.Transformations.Add(transformation);
                transformation.TransformationName = transformation.SourceTable.Name;
                transformation.FromTables.Add(transformation.SourceTable.Name);

                AddDWTable(source, transformation, warehouseTableName);

                //Ensure dsv table
                table.DSVTable = new DSVTable();
                table.DSVTable.DBTableName = warehouseTableName;

                foreach (ExtensionColumn extensionColumn in columns)
                {
                    bool columnFound = false;
                    foreach (ModelColumnTransformation columnTransformation in transformation.Transfers)
                    {
                        if (columnTransformation.FromColumn.Name == extensionColumn.ErpColumn.Name)
                        {
                            extensionColumn.Name = columnTransformation.ToColumn.Name;
                            columnFound = true;
                            break;
                        }
                    }

                    if (!columnFound)
                    {
                        AddColumnTransformation(transformation, table.ErpSourceTable, extensionColumn.ErpColumn);
                        // In the creation branch AddDWColumn receives the ERP column itself rather
                        // than a fresh lookup from the table.
                        IDWColumn addedColumn = AddDWColumn(transformation, extensionColumn.ErpColumn, GlobalsRegistry.Instance.ToCamelCase(extensionColumn.ErpColumn.Name));
                        extensionColumn.Name = addedColumn.Name;
                    }
                }
            }

            //Add dsv table (if it doesnt exist already)
            DSVTable dsvTable = new DSVTable();
            dsvTable.DBTableName = transformation.TargetTable.Name;
            SDEModelRepository.Instance.EnsureWarehouseTable(dsvTable);
        }

        /// <summary>
        /// Example: logical name Sales Line with no data source gives the prefix plus
        /// ToCamelCase("Sales Line"); with data source Budget it gives the prefix plus
        /// ToCamelCase("Budget_Sales Line"). The prefix is chosen from the bare logical name, not
        /// the combined one.
        /// </summary>
        private string ToDWTableNameFromLogicalName(ExtensionDataSource source, string input)
        {
            string tableName = source == null ? input : source.Name + "_" + input;
            tableName = GlobalsRegistry.Instance.ToCamelCase(tableName);
            tableName = TablePrefix(source, input) + tableName;
            return tableName;
        }

        /// <summary>
        /// Returns "f" when any cube fact table has this logical name and the same data source,
        /// else "d" when any shared dimension's unique ERP extension table matches, else "t"; a
        /// table that is both gets "f". Data sources are compared with ==, so a null source matches
        /// tables whose DataSource is null.
        /// </summary>
        private string TablePrefix(ExtensionDataSource source, string erpTableLogicalName)
        {
            foreach (var cube in SDEModelRepository.Instance.Cubes)
            {
                foreach (var factTable in cube.FactTables)
                {
                    if (factTable.ErpSourceTable != null && factTable.DataSource == source && factTable.ErpSourceTable.LogicalName == erpTableLogicalName)
                    {
                        return "f";
                    }
                }
            }

            foreach (var dimension in SDEModelRepository.Instance.SharedDimensions)
            {
                foreach (var table in dimension.GetUniqueERPExtensionTables())
                {
                    if (table.ErpSourceTable != null && table.DataSource == source && table.ErpSourceTable.LogicalName == erpTableLogicalName)
                    {
                        return "d";
                    }
                }
            }

            return "t";
        }
    }
}
