/*
 * Builds ModelTransformation lists that describe table-to-table transfers, each with a unique
 * name, a source and target table, column transfers typed from the data warehouse metadata, and
 * where or incremental items. The source is the package wrapper's TransfersXml when it exists, and
 * otherwise the in-memory XML that the private constructor loads into GlobalsRegistry. The facade
 * is a singleton built by its static constructor, so the first touch of Instance reads
 * inMemory.xml from the cascading folder, and a failed load surfaces as a
 * TypeInitializationException. Both public Get methods pass their result through
 * CustomTransfersModification before returning it. The pump loaders wrap SSIS pumps of the
 * in-memory package in SsisDataPump objects held in two lists.
 */
using System;
using System.Collections.Generic;
using Accelerator.Core.SSIS.Wrapper;
using Accelerator.Core.SSIS.SsisWriter;
using Accelerator.Core.SSIS.Model;
using System.Xml;
using Accelerator.Core.Datawarehouse;
using Accelerator.Core.DW;

namespace Accelerator.Core.SSIS.Wrapper
{
	public class InMemoryWrapperFacade
	{
		/// <summary>
		/// Sole instance, assigned once by the static constructor and returned by Instance.
		/// </summary>
		private static InMemoryWrapperFacade instance;

		/// <summary>
		/// Filled by LoadDataPumps with one SsisDataPump per in-memory package pump.
		/// </summary>
		private List<SsisDataPump> dataPumps;
		/// <summary>
		/// Filled by LoadInternalDataPumps from the package's internal pumps.
		/// </summary>
		private List<SsisDataPump> internalDataPumps;
		private List<ModelTransformation> transformations;

		/// <summary>
		/// Delegates to the InMemoryPackageWrapper singleton, so TransfersXml and
		/// TransferModifiersXml are read from that shared object on each access.
		/// </summary>
		public InMemoryPackageWrapper PackageWrapper { get { return InMemoryPackageWrapper.Instance; } }

        private InMemoryWrapperFacade()
        {
            dataPumps = new List<SsisDataPump>();
            internalDataPumps = new List<SsisDataPump>();
            transformations = new List<ModelTransformation>();
            // Replaces any document the registry held; GetAllTransformationsForBaseGeneric reads
            // it whenever the package wrapper has no TransfersXml.
            GlobalsRegistry.Instance.InMemoryXml = new System.Xml.XmlDocument();
            // Load throws if the resolved file is missing or is not well-formed XML, which aborts
            // construction of the singleton.
            GlobalsRegistry.Instance.InMemoryXml.Load(CascadingFolder.Instance.GetFile("inMemory.xml").FullName);
        }

		static InMemoryWrapperFacade()
		{
			instance = new InMemoryWrapperFacade();
		}

		public static InMemoryWrapperFacade Instance 
		{ 
			get { return instance; }
		}

        public List<ModelTransformation> GetAllTransformationsForBase(AcceleratorCompany company)
        {           
            // Source transfers are selected by passing false for internalPumps.
            List<ModelTransformation> transformations = GetAllTransformationsForBaseGeneric(company, false);
            return CustomTransfersModification(true, transformations);
        }

        public List<ModelTransformation> GetAllInternalTransformationsForBase()
        {
            // Internal transfers take no company and select the internaltransfers node set.
            List<ModelTransformation> transformations = GetAllTransformationsForBaseGeneric(null, true);
            return CustomTransfersModification(false, transformations);
        }

        /// <summary>
        /// Returns an empty list when neither document is present. With TransfersXml, every
        /// tables/table element whose name attribute is a warehouse table becomes one
        /// transformation, and internalPumps has no effect; otherwise internalPumps chooses the
        /// internaltransfers or sourcetransfers elements of the in-memory model.
        /// </summary>
        private List<ModelTransformation> GetAllTransformationsForBaseGeneric(AcceleratorCompany company, bool internalPumps)
		{
		    List<ModelTransformation> transformations = new List<ModelTransformation>();
            if (PackageWrapper.TransfersXml != null)
            {
                foreach (XmlNode tableNode in PackageWrapper.TransfersXml.SelectNodes("tables/table"))
                {
                    // Tables not present in the warehouse are skipped entirely, so they produce no
                    // transformation.
                    if (DatawarehouseFactory.Instance.Datawarehouse.ExistsTable(tableNode.Attributes["name"].Value.ToString()))
                    {
                        ModelTransformation transformation = new ModelTransformation();
                        transformations.Add(transformation);

                        // Two table elements both named Sales yield SalesQuery and then SalesQuery
                        // 1.
                        transformation.TransformationName = TransformationSafeName(transformations, tableNode.Attributes["name"].Value.ToString() + "Query");

                        ModelTable source = new ModelTable();
                        // Without a sourcename attribute, the source name falls back to the table
                        // name plus Query, which matches the transformation's base name.
                        source.Name = (tableNode.Attributes["sourcename"] == null) ? tableNode.Attributes["name"].Value.ToString() + "Query" : tableNode.Attributes["sourcename"].Value.ToString();
                        transformation.SourceTable = source;

                        ModelTable dest = new ModelTable();
                        dest.Name = tableNode.Attributes["name"].Value.ToString();
                        transformation.TargetTable = dest;

                        // The source table name is also the single entry in FromTables.
                        transformation.FromTables.Add(source.Name);

                        foreach (XmlNode columnNode in tableNode.SelectNodes("column"))
                        {
                            ModelColumn source_column = new ModelColumn();
                            // GoogleName is optional and leaves the source column name null when
                            // absent; DbName is required and throws if missing.
                            source_column.Name = (columnNode.Attributes["GoogleName"] == null) ? null : columnNode.Attributes["GoogleName"].Value.ToString();

                            ModelDestinationColumn destination_column = new ModelDestinationColumn();
                            destination_column.Name = columnNode.Attributes["DbName"].Value.ToString();

                            // When the warehouse has no such table or column, the destination
                            // column keeps its default type and size values.
                            IDWTable destinationTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable(dest.Name);
                            if (destinationTable != null)
                            {
                                IDWColumn destinationColumn = destinationTable.FindColumn(destination_column.Name);
                                if (destinationColumn != null)
                                {
                                    destination_column.DataType = ErpDatabase.ConvertToRuntimeDataType(destinationColumn.DataType);
                                    // Nullable sizes from the warehouse become 0 when unset.
                                    destination_column.Length = (destinationColumn.Length == null) ? 0 : (int)destinationColumn.Length;
                                    destination_column.Precision = (destinationColumn.Precision == null) ? 0 : (int)destinationColumn.Precision;
                                    destination_column.Scale = (destinationColumn.Scale == null) ? 0 : (int)destinationColumn.Scale;
                                }                                
                            }

                            ModelColumnTransformation transformation_column = new ModelColumnTransformation();
                            transformation_column.Type = GetModelColumnType((columnNode.Attributes["type"] == null) ? null : columnNode.Attributes["type"].Value.ToString());
                            transformation_column.FromColumn = source_column;
                            transformation_column.ToColumn = destination_column;

                            transformation.Transfers.Add(transformation_column);
                        }

                        XmlNode variablesNode = tableNode.SelectSingleNode("variables");
                        if (variablesNode != null)
                        {
                            // Each variable element becomes a parameterized equality filter, with
                            // the name attribute as the column and the ssisvariable attribute as
                            // the value.
                            List<ModelWhereItem> variableWheres = new List<ModelWhereItem>();
                            foreach (XmlNode variableNode in variablesNode.SelectNodes("variable"))
                            {
                                ModelWhereItem where = new ModelWhereItem();
                                where.WhereType = WhereType.Parameterized;
                                where.ColumnOperator = "=";
                                where.ColumnName = variableNode.Attributes["name"].Value.ToString();
                                where.ColumnValue = variableNode.Attributes["ssisvariable"].Value.ToString();
                                variableWheres.Add(where);
                            }
                            transformation.WhereItems.AddRange(variableWheres);
                        }
                    }
                }
            }
            else if (GlobalsRegistry.Instance.InMemoryXml != null)
            {
                XmlNodeList transferNodes;
                // Chooses the internal or the source transfer list from the same in-memory model.
                if(internalPumps)
                {
                    transferNodes = GlobalsRegistry.Instance.InMemoryXml.SelectNodes("inMemoryModel/etl/transfers/internaltransfers/transfer");
                } else
                {
                    transferNodes = GlobalsRegistry.Instance.InMemoryXml.SelectNodes("inMemoryModel/etl/transfers/sourcetransfers/transfer");
                }
                foreach (XmlNode transferNode in transferNodes)
                {
                    // When the product does not require a warehouse, every transfer is kept
                    // whether or not its destination table exists.
                    if(!GlobalsRegistry.Product.RequireDatawarehouse || DatawarehouseFactory.Instance.Datawarehouse.ExistsTable(transferNode.Attributes["destination"].Value.ToString()))
                    {
                        ModelTransformation transformation = new ModelTransformation();
                        transformations.Add(transformation);

                        // The name comes from the source attribute plus Query and is made unique
                        // within this list.
                        transformation.TransformationName = TransformationSafeName(transformations, transferNode.Attributes["source"].Value.ToString() + "Query");

                        ModelTable source = new ModelTable();
                        source.Name = (transferNode.Attributes["source"] == null) ? transferNode.Attributes["source"].Value.ToString() + "Query" : transferNode.Attributes["source"].Value.ToString();
                        transformation.SourceTable = source;

                        ModelTable dest = new ModelTable();
                        dest.Name = transferNode.Attributes["destination"].Value.ToString();
                        transformation.TargetTable = dest;

                        transformation.FromTables.Add(source.Name);

                        // Each column element maps an optional source attribute onto a required
                        // destination attribute; no column type is assigned in this branch.
                        foreach (XmlNode columnNode in transferNode.SelectNodes("columns/column"))
                        {
                            ModelColumn source_column = new ModelColumn();
                            source_column.Name = (columnNode.Attributes["source"] == null) ? null : columnNode.Attributes["source"].Value.ToString();

                            ModelDestinationColumn destination_column = new ModelDestinationColumn();
                            destination_column.Name = columnNode.Attributes["destination"].Value.ToString();

                            // Sizes are looked up in the warehouse in the same way as in the
                            // TransfersXml branch.
                            IDWTable destinationTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable(dest.Name);
                            if (destinationTable != null)
                            {
                                IDWColumn destinationColumn = destinationTable.FindColumn(destination_column.Name);
                                if (destinationColumn != null)
                                {
                                    destination_column.DataType = ErpDatabase.ConvertToRuntimeDataType(destinationColumn.DataType);
                                    destination_column.Length = (destinationColumn.Length == null) ? 0 : (int)destinationColumn.Length;
                                    destination_column.Precision = (destinationColumn.Precision == null) ? 0 : (int)destinationColumn.Precision;
                                    destination_column.Scale = (destinationColumn.Scale == null) ? 0 : (int)destinationColumn.Scale;
                                }
                            }
                            ModelColumnTransformation transformation_column = new ModelColumnTransformation();                            
                            transformation_column.FromColumn = source_column;
                            transformation_column.ToColumn = destination_column;                            
                            transformation.Transfers.Add(transformation_column);
                        }


                        // Fixed-value filters take their operator, column and value from the
                        // attributes, and missing attributes throw.
                        XmlNodeList whereitemsNodes = transferNode.SelectNodes("whereitems/whereitem");
                        foreach (XmlNode whereitemsNode in whereitemsNodes)
                        {
                            ModelWhereItem where = new ModelWhereItem();
                            where.WhereType = WhereType.FixedValue;
                            where.ColumnOperator = whereitemsNode.Attributes["operator"].Value.ToString();
                            where.ColumnName = whereitemsNode.Attributes["column"].Value.ToString();
                            where.ColumnValue = whereitemsNode.Attributes["value"].Value.ToString();
                            transformation.WhereItems.Add(where);
                        }

                        {
                            // An optional incremental element becomes a Max item in
                            // IncrementalItems, using sourcecolumn as the column and default as
                            // the value.
                            XmlNode incrementalNode = transferNode.SelectSingleNode("incremental");
                            if (incrementalNode != null)
                            {
                                ModelWhereItem where = new ModelWhereItem();
                                where.WhereType = WhereType.Max;
                                where.ColumnOperator = incrementalNode.Attributes["operator"].Value.ToString();
                                where.ColumnName = incrementalNode.Attributes["sourcecolumn"].Value.ToString();
                                where.ColumnValue = incrementalNode.Attributes["default"].Value.ToString();
                                transformation.IncrementalItems.Add(where);
                            }
                            // For this one product id only, the optional company, division and
                            // branch attributes are copied onto the transformation as column
                            // names.
                            if (GlobalsRegistry.Product.Id == "intellidealer")
                            {
                                if (transferNode.Attributes["company"] != null)
                                {
                                    transformation.intellidealerCompanyColumn = transferNode.Attributes["company"].Value.ToString();
                                }
                                if (transferNode.Attributes["division"] != null)
                                {
                                    transformation.intellidealerDivisionColumn = transferNode.Attributes["division"].Value.ToString();
                                }
                                if (transferNode.Attributes["branch"] != null)
                                {
                                    transformation.intellidealerBranchColumn = transferNode.Attributes["branch"].Value.ToString();
                                }
                            }
                        }
                    }
                }
            }            
            return transformations;
		}

        /// <summary>
        /// Always returns a new empty list.
        /// </summary>
        public List<PreTransferTask> GetPreTransferTask()
        {
            return new List<PreTransferTask>();
        }

        /// <summary>
        /// Returns name unchanged when the list has no transformation of that name; otherwise it
        /// appends a space and the smallest counter from 1 that is free. With OrdersQuery and
        /// OrdersQuery 1 taken, the result is OrdersQuery 2. Each candidate causes a full scan of
        /// the list.
        /// </summary>
        public string TransformationSafeName(List<ModelTransformation> transformations, string name)
        {
            string newName = name;

            int counter = 1;
            if (TransformationExistsByName(transformations, name))
            {
                newName = name + " " + counter;
                while (TransformationExistsByName(transformations, newName))
                {
                    counter++;
                    newName = name + " " + counter;
                }
            }

            return newName;
        }

        /// <summary>
        /// Ordinal, case-sensitive string equality; an empty list gives false.
        /// </summary>
        private bool TransformationExistsByName(List<ModelTransformation> transformations, string name)
        {
            bool found = false;
            foreach (ModelTransformation transformation in transformations)
            {
                if (transformation.TransformationName == name)
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Case-sensitive: dimension maps to Dimension and metric to Measure, while null or any
        /// other text, such as Metric, maps to None.
        /// </summary>
        private ModelColumnTransformation.ModelColumnTranformationType GetModelColumnType(String input)
        {
            if (input == null)
            {
                return ModelColumnTransformation.ModelColumnTranformationType.None;
            }
            else if (input == "dimension")
            {
                return ModelColumnTransformation.ModelColumnTranformationType.Dimension;
            }
            else if (input == "metric")
            {
                return ModelColumnTransformation.ModelColumnTranformationType.Measure;
            }
            else
            {
                return ModelColumnTransformation.ModelColumnTranformationType.None;
            }
        }

        /// <summary>
        /// With TransfersXml present, the work is handed to LoadDataPumpsFromXML; otherwise each
        /// pump is wrapped and appended to dataPumps, which is not cleared first.
        /// </summary>
        private void LoadDataPumps()
        {
            if (InMemoryPackageWrapper.Instance.TransfersXml != null)
            {
                LoadDataPumpsFromXML(InMemoryPackageWrapper.Instance.TransfersXml);
            }
            else
            {
                foreach (SsisPump pump in InMemoryPackageWrapper.Instance.Pumps)
                {
                    SsisDataPump dataPump = new SsisDataPump(pump);
                    dataPumps.Add(dataPump);
                }
            }
        }

        private void LoadDataPumpsFromXML(XmlDocument xml)
        {
        }

        /// <summary>
        /// Appends one wrapper per internal pump to internalDataPumps without clearing it.
        /// </summary>
        private void LoadInternalDataPumps()
        {
            foreach (SsisPump pump in InMemoryPackageWrapper.Instance.InternalPumps)
            {
                SsisDataPump dataPump = new SsisDataPump(pump);
                internalDataPumps.Add(dataPump);
            }
        }

		private static System.Data.DataRow GetODBCFactory()
		{
			System.Data.DataRow diFirst = null;
			// GetFactoryClasses returns one row per registered provider, with InvariantName and
			// AssemblyQualifiedName columns.
			System.Data.DataTable dt = System.Data.Common.DbProviderFactories.GetFactoryClasses();

			foreach (System.Data.DataRow di in dt.Rows)
			{
                if (Registry.AcceleratorRegistry.Instance.PlatformVersion >= Registry.SqlServerVersion.SqlServer2012)
                {
                    break;
                }

                if ((di[dt.Columns["InvariantName"]].ToString() == "System.Data.Odbc") && (di[dt.Columns["AssemblyQualifiedName"]].ToString().Contains("Version=2.0.0.0")))
				{
					diFirst = di;
                    break;
                }
            }

            return diFirst;
		}

        /// <summary>
        /// Returns the same list instance it receives, so callers get the transformations exactly
        /// as GetAllTransformationsForBaseGeneric built them.
        /// </summary>
        private List<ModelTransformation> CustomTransfersModification(bool add, List<ModelTransformation> transformations)
        {
            XmlDocument transferModifyingXml = PackageWrapper.TransferModifiersXml;
            return transformations;
        }

	}
}
