/*
 * Adds the generic dimensions selected in GenericNAVDimensionRepository to an analysis model, in
 * one of two forms: live Analysis Management Objects on a Database, or elements in a data model
 * XmlDocument. The AMO path works in three stages. It first adds data source view tables and
 * logical relations, then database dimensions whose attributes bind to those tables, then cube and
 * measure group dimensions joined to fact tables on the company id and a fact column, saving to
 * the server after each stage. The XML path writes the same three stages as tablerelations joins,
 * shared dimensions and cube dimension references. Within a path each stage depends on the one
 * before, mainly through tables added earlier and through the TranslatedName written back onto
 * each checked dimension. For versions whose name starts with lsbi, the AMO path also builds one
 * item variant dimension in the same three stages.
 */
using Accelerator.Utilities;
using Microsoft.AnalysisServices;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Xml;

namespace Accelerator.Core.GenericDimensions
{
    /// <summary>
    /// Each entry point stores its target in a field before its private stages run, and those
    /// stages read only that field, so one instance can serve either path; the timestamp field is
    /// fixed once per instance.
    /// </summary>
    public class DynamicNAVGenericDimensionService
    {
        /// <summary>
        /// Target of the AMO path, set by the Database overload; every AMO stage reads the first
        /// data source view and the dimensions and cubes from it.
        /// </summary>
        private Database amoDatabase;
        /// <summary>
        /// Target of the XML path, set by the XmlDocument overload; the XML stages select the
        /// tablerelations, shareddimensions and cube elements under analysisDatabase from it and
        /// create every new node with it.
        /// </summary>
        private XmlDocument DataModel;
        /// <summary>
        /// UTC time captured when the instance is created, in invariant-culture ISO 8601 form with
        /// milliseconds; every lastmodified attribute written by the XML path reuses this one
        /// value, so all elements added through one instance carry the same stamp however long the
        /// run takes.
        /// </summary>
        private readonly string modified = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);

        /// <summary>
        /// Creates generic dimensions.
        /// </summary>
        /// <param name="database">database.</param>
        public void CreateGenericDimensions(Database database)
        {
            // Stored before any stage runs, because the private stages take no parameters and read
            // the database from this field.
            amoDatabase = database;

            // The generic stages run only when at least one fact table link exists; with no links
            // nothing generic is built, even for checked dimensions, while the variant block below
            // is decided on its own.
            if (GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks.Count > 0)
            {
                // Opens a log entry that the PopEntry below closes once all three stages have
                // finished.
                GlobalsRegistry.XmlLog.Log(@"Creating analytical dimensions", LogType.Normal, true, false);
                // Order matters: the tables and relations must be in the data source view before
                // CreateDimensions binds attributes to them, and CreateDimensions sets the
                // TranslatedName that CreateCubeDimensions finds each dimension by.
                CreateDataSourceView();
                CreateDimensions();
                CreateCubeDimensions();

                GlobalsRegistry.XmlLog.PopEntry();
            }

            // LSBI variant dimension
            if (GlobalsRegistry.VersionName.StartsWith("lsbi", true, CultureInfo.InvariantCulture))
            {
                // create in dsv
                CreateLSBIVariantDataSourceView();

                // create dim
                CreateLSBIVariantDimension();

                // add to cube
                CreateLSBIVariantCubeDimensions();
            }

        }

        /// <summary>
        /// XML counterpart of the Database overload: it stores the document, then adds table
        /// relations, shared dimensions and cube dimensions in that order when any fact table link
        /// exists; it has no variant step.
        /// </summary>
        public void CreateGenericDimensions(XmlDocument dataModel)
        {
            // Stored for the private XML stages, which take no parameters and read the document
            // from this field.
            DataModel = dataModel;

            if (GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks.Count > 0)
            {
                GlobalsRegistry.XmlLog.Log(@"Creating analytical dimensions", LogType.Normal, true, false);
                // CreateDataModelSharedDimensions must run before CreateDataModelCubeDimensions
                // because it fills in each checked dimension's TranslatedName, which the cube step
                // writes into the name and bia-dimension attributes.
                CreateDataModelTableRelations();
                CreateDataModelSharedDimensions();
                CreateDataModelCubeDimensions();

                GlobalsRegistry.XmlLog.PopEntry();
            }
        }

        /// <summary>
        /// Generics the dimension service create data source view.
        /// </summary>
        private void CreateDataSourceView()
        {
            // Only the first data source view of the database is changed; the dimensions created
            // later bind to this same view by its ID.
            var dsv = amoDatabase.DataSourceViews[0];

            // First pass: one table per checked dimension, mapped by its extended properties to
            // dbo.<TableName> in the relational source. Tables.Add throws a DuplicateNameException
            // if the view already has a table of that name, so each checked dimension needs a
            // distinct table name not yet present.
            foreach (var genericDimension in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
            {
                if (genericDimension.IsChecked)
                {
                    var tableName = genericDimension.TableName;
                    var table = dsv.Schema.Tables.Add(tableName);
                    table.ExtendedProperties.Add("TableType", "Table");
                    table.ExtendedProperties.Add("DbSchemaName", "dbo");
                    table.ExtendedProperties.Add("DbTableName", tableName);
                    table.ExtendedProperties.Add("FriendlyName", tableName);
                    // The six columns follow the dimension table's layout: company and code
                    // identify a value, Name labels it, and ParentCode is what the parent
                    // attribute in CreateDimensions keys on. Code, Name and ParentCode are strings
                    // of at most 100 characters, matching the DataSize 100 used on the attribute
                    // key columns.
                    var column = table.Columns.Add("Company");
                    column.DataType = typeof(int);
                    column.ExtendedProperties.Add("DbColumnName", "Company");

                    column = table.Columns.Add("Code");
                    column.DataType = typeof(string);
                    column.MaxLength = 100;
                    column.ExtendedProperties.Add("DbColumnName", "Code");

                    column = table.Columns.Add("Name");
                    column.DataType = typeof(string);
                    column.MaxLength = 100;
                    column.ExtendedProperties.Add("DbColumnName", "Name");

                    column = table.Columns.Add("Indentation");
                    column.DataType = typeof(int);
                    column.ExtendedProperties.Add("DbColumnName", "Indentation");

                    column = table.Columns.Add("DimensionValueType");
                    column.DataType = typeof(int);
                    column.ExtendedProperties.Add("DbColumnName", "DimensionValueType");

                    column = table.Columns.Add("ParentCode");
                    column.DataType = typeof(string);
                    column.MaxLength = 100;
                    column.ExtendedProperties.Add("DbColumnName", "ParentCode");
                    // Logical key made of the company id column named in the registry plus Code;
                    // the relations in the second pass use it as their parent side, pairing it
                    // column by column with the fact table's company id and fact column.
                    var cols = new DataColumn[2];
                    cols[0] = table.Columns[Registry.AcceleratorRegistry.Instance.CompanyIdColumnName];
                    cols[1] = table.Columns["Code"];
                    // The constraint is named <TableName>_PrimaryKey, and the third argument makes
                    // it the table's primary key; IsLogical marks it as a key of the view only.
                    table.Constraints.Add($"{table.TableName}_PrimaryKey", cols, true).ExtendedProperties.Add("IsLogical", true);
                }
            }

            // Second pass: for every link, and every checked dimension that lists the link's fact
            // table, add a relation from the dimension table to that fact table. A dimension
            // matching two links with the same fact table produces the same relation name twice,
            // which the relation collection rejects with a DuplicateNameException.
            foreach (var linkInfo in GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks)
            {
                foreach (var genericDimension in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
                {
                    if (genericDimension.IsChecked && genericDimension.Facttables.Contains(linkInfo.FactTable))
                    {
                        DataColumn factColumn = null;
                        var cols = new DataColumn[2];
                        // The parent side is the two-column key set in the first pass, so this
                        // relies on the dimension's table having been added there.
                        var parentColumns = dsv.Schema.Tables[genericDimension.TableName].PrimaryKey;
                        DataTable childTable = null;
                        var foundChildTable = false;
                        // Fact tables are matched on the DbTableName extended property, the
                        // relational name that links use, not on the view's TableName; every table
                        // in the view must carry that property, or ToString on the missing value
                        // throws.
                        for (var i = 0; i < dsv.Schema.Tables.Count; i++)
                        {
                            childTable = dsv.Schema.Tables[i];
                            if (childTable.ExtendedProperties["DbTableName"].ToString() == linkInfo.FactTable)
                            {
                                foundChildTable = true;
                                break;
                            }
                        }
                        // When nothing matched, childTable still points at the last table
                        // examined, so it is replaced here by a new table whose columns come from
                        // the data warehouse metadata.
                        if (!foundChildTable)
                        {
                            childTable = AddDSVTable(dsv, linkInfo.FactTable);
                        }

                        // The fact column is added as a 100-character string only if the fact
                        // table lacks it, so an existing column is reused with whatever type and
                        // length it already has; the relation needs its type to equal Code's
                        // string type.
                        if (!childTable.Columns.Contains(genericDimension.FactColumnName))
                        {
                            factColumn = childTable.Columns.Add(genericDimension.FactColumnName);
                            factColumn.DataType = typeof(string);
                            factColumn.MaxLength = 100;
                            factColumn.ExtendedProperties.Add("DbColumnName", genericDimension.FactColumnName);
                        }
                        else
                        {
                            factColumn = childTable.Columns[genericDimension.FactColumnName];
                        }

                        // The child side pairs the fact table's company id column with the fact
                        // column, matching the parent key's company id and Code by position.
                        cols[0] = childTable.Columns[Registry.AcceleratorRegistry.Instance.CompanyIdColumnName];
                        cols[1] = factColumn;
                        // The relation is named <FactTable>_<TableName>, for example
                        // Sales_Department for fact table Sales and dimension table Department,
                        // and IsLogical marks it as a relation of the view only.
                        dsv.Schema.Relations.Add($"{linkInfo.FactTable}_{genericDimension.TableName}", parentColumns, cols).ExtendedProperties.Add("IsLogical", true);
                    }
                }
            }

            // Both updates push the changed view to the server before the dimension stage binds
            // attributes to its tables.
            dsv.Update();
            amoDatabase.Update();
        }

        /// <summary>
        /// Creates LSBI variant data source view.
        /// </summary>
        private void CreateLSBIVariantDataSourceView()
        {
            var dsv = amoDatabase.DataSourceViews[0];

            // The table is built only when at least one variant is checked; otherwise the two
            // Update calls below still run.
            if (GenericNAVDimensionRepository.Instance.HasCheckedVariants())
            {
                // Fixed table name that CreateLSBIVariantDimension binds every attribute to, so
                // the two methods must keep the same name.
                string name = "wdItemVariantDimensions";
                var table = dsv.Schema.Tables.Add(name);
                table.ExtendedProperties.Add("TableType", "Table");
                table.ExtendedProperties.Add("DbSchemaName", "dbo");
                table.ExtendedProperties.Add("DbTableName", name);
                table.ExtendedProperties.Add("FriendlyName", name);

                // The first three columns form the table's key: company id, item number and
                // variant code.
                var column = table.Columns.Add(Registry.AcceleratorRegistry.Instance.CompanyIdColumnName);
                column.DataType = typeof(int);
                column.ExtendedProperties.Add("DbColumnName", Registry.AcceleratorRegistry.Instance.CompanyIdColumnName);

                column = table.Columns.Add("ItemNo");
                column.DataType = typeof(string);
                column.MaxLength = 100;
                column.ExtendedProperties.Add("DbColumnName", "ItemNo");

                column = table.Columns.Add("Code");
                column.DataType = typeof(string);
                column.MaxLength = 100;
                column.ExtendedProperties.Add("DbColumnName", "Code");

                // The descriptions allow 255 characters, as do the per-variant columns below.
                column = table.Columns.Add("Description");
                column.DataType = typeof(string);
                column.MaxLength = 255;
                column.ExtendedProperties.Add("DbColumnName", "Description");

                column = table.Columns.Add("Description2");
                column.DataType = typeof(string);
                column.MaxLength = 255;
                column.ExtendedProperties.Add("DbColumnName", "Description2");

                // One string column per checked variant, named by its ColumnName; the variant
                // dimension adds an attribute over each of these same columns, so the set of
                // checked variants must not change between the two calls.
                foreach (var lsbiVariant in GenericNAVDimensionRepository.Instance.LSBIItemVariants)
                {
                    if (lsbiVariant.IsChecked)
                    {
                        column = table.Columns.Add(lsbiVariant.ColumnName);
                        column.DataType = typeof(string);
                        column.MaxLength = 255;
                        column.ExtendedProperties.Add("DbColumnName", lsbiVariant.ColumnName);
                    }
                }

                // Three-part logical key of company id, ItemNo and Code, named
                // wdItemVariantDimensions_PrimaryKey.
                var cols = new DataColumn[3];
                cols[0] = table.Columns[Registry.AcceleratorRegistry.Instance.CompanyIdColumnName];
                cols[1] = table.Columns["ItemNo"];
                cols[2] = table.Columns["Code"];
                table.Constraints.Add(name + "_PrimaryKey", cols, true).ExtendedProperties.Add("IsLogical", true);
            }

            // Runs even when no variant is checked.
            dsv.Update();
            amoDatabase.Update();
        }

        /// <summary>
        /// Generics the dimension service create dimensions.
        /// </summary>
        private void CreateDimensions()
        {
            // Each checked dimension becomes one database dimension bound to the table added in
            // CreateDataSourceView, so that stage must have run first.
            foreach (var genericDimension in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
            {
                if (genericDimension.IsChecked)
                {
                    // The display name is the dimension's Name plus the translated word for
                    // Dimension, for example Department Dimension with an English translation. Its
                    // file-safe form becomes TranslatedName, which is the database dimension's
                    // name and is stored on the repository object for the cube stage.
                    var dimensionName = genericDimension.Name + " " +
                                Translator.TranslateSolution("Dimension", new LangContext[1]);
                    genericDimension.TranslatedName = Registry.FileFolderRegistry.Instance.MakeSafeFilename(dimensionName);
                    GlobalsRegistry.XmlLog.Log(@"Creating Dimension: " + genericDimension.TranslatedName, LogType.Notify, true, true);
                    // Both the name and the ID are derived from TranslatedName, so checked
                    // dimensions must stay distinct after MakeSafeFilename.
                    var dimension = amoDatabase.Dimensions.Add(genericDimension.TranslatedName, Utils.GetSyntacticallyValidID(genericDimension.TranslatedName, typeof(Dimension)));
                    dimension.Type = DimensionType.Regular;
                    dimension.UnknownMember = UnknownMemberBehavior.Hidden;
                    // The All member uses the display name from before MakeSafeFilename, so it can
                    // differ from the dimension's own name.
                    dimension.AttributeAllMemberName = "All " + dimensionName;

                    //dsv binding
                    dimension.Source = new DataSourceViewBinding(amoDatabase.DataSourceViews[0].ID);
                    dimension.StorageMode = DimensionStorageMode.Molap;
                    // Fact rows whose key matches no dimension member roll up into a visible
                    // unknown member named n/a.
                    dimension.UnknownMember = UnknownMemberBehavior.Visible;
                    dimension.UnknownMemberName = "n/a";

                    //***** Attributes *****
                    var attName = genericDimension.TranslatedName + " Dimension Key";
                    // Fixed name of the parent attribute; every generic dimension gets an
                    // attribute called Hierarchy.
                    var hierarchyName = "Hierarchy";

                    //[Dimension Key]
                    var attribute = dimension.Attributes.Add(attName, Utils.GetSyntacticallyValidID(attName, typeof(DimensionAttribute)));
                    // Key attribute, not shown as a hierarchy, identified by company plus code so
                    // that the same code in two companies gives two members, and labelled from
                    // Name.
                    attribute.Usage = AttributeUsage.Key;
                    attribute.Type = AttributeType.RegularDesignIsNameKey;
                    attribute.AttributeHierarchyVisible = false;
                    attribute.OrderBy = OrderBy.Key;

                    // Key columns must keep this order and type, integer company then
                    // 100-character code, because the granularity attributes in
                    // CreateCubeDimensions supply their key columns in the same order.
                    var dataItem = new DataItem(genericDimension.TableName, "Company");
                    dataItem.DataType = OleDbType.Integer;
                    attribute.KeyColumns.Add(dataItem);

                    dataItem = new DataItem(genericDimension.TableName, "Code");
                    dataItem.DataType = OleDbType.WChar;
                    dataItem.DataSize = 100;
                    attribute.KeyColumns.Add(dataItem);
                    attribute.NameColumn = new DataItem(genericDimension.TableName, "Name");
                    attribute.NameColumn.DataSize = 100;

                    //[Hierarchy]
                    attribute = dimension.Attributes.Add(hierarchyName, Utils.GetSyntacticallyValidID(hierarchyName, typeof(DimensionAttribute)));
                    // Parent usage makes this a parent-child hierarchy: a row's company and
                    // ParentCode are matched against the key attribute's company and Code to find
                    // its parent. For example, a row with ParentCode 100 sits under the row whose
                    // Code is 100 in the same company.
                    attribute.Usage = AttributeUsage.Parent;
                    attribute.Type = AttributeType.RegularDesignIsNameKey;
                    attribute.AttributeHierarchyVisible = true;
                    attribute.OrderBy = OrderBy.Key;

                    dataItem = new DataItem(genericDimension.TableName, "Company");
                    dataItem.DataType = OleDbType.Integer;
                    attribute.KeyColumns.Add(dataItem);

                    dataItem = new DataItem(genericDimension.TableName, "ParentCode");
                    dataItem.DataType = OleDbType.WChar;
                    dataItem.DataSize = 100;
                    attribute.KeyColumns.Add(dataItem);
                    attribute.NameColumn = new DataItem(genericDimension.TableName, "Name");
                    attribute.NameColumn.DataSize = 100;
                    // EstimatedCount is an estimate of the member count, not a limit.
                    attribute.EstimatedCount = 1;

                    //[Name]
                    attribute = dimension.Attributes.Add("Name", Utils.GetSyntacticallyValidID("Name", typeof(DimensionAttribute)));
                    // Name attribute keyed on the Name column alone, so values that share a name
                    // across codes or companies fall into one member.
                    attribute.Usage = AttributeUsage.Regular;
                    attribute.Type = AttributeType.RegularDesignIsNameKey;
                    attribute.AttributeHierarchyVisible = true;
                    attribute.OrderBy = OrderBy.Key;

                    dataItem = new DataItem(genericDimension.TableName, "Name");
                    dataItem.DataType = OleDbType.WChar;
                    dataItem.DataSize = 100;
                    attribute.KeyColumns.Add(dataItem);
                    // Relates the key attribute to Name, so each key member determines one Name;
                    // the relationship itself is named Name_.
                    dimension.KeyAttribute.AttributeRelationships.Add(attribute.ID).Name = "Name_";
                    // Each dimension is updated on its own and its log entry closed; the database
                    // update after the loop then sends everything created here.
                    dimension.Update();
                    GlobalsRegistry.XmlLog.PopEntry();
                }
            }

            GlobalsRegistry.XmlLog.ClearNotification();
            // ExpandFull sends the database together with its dependent objects, which covers
            // every dimension created in the loop.
            amoDatabase.Update(UpdateOptions.ExpandFull);
        }

        /// <summary>
        /// Creates LSBI variant dimension.
        /// </summary>
        private void CreateLSBIVariantDimension()
        {
            // Builds the variant dimension only when a variant is checked, the same guard
            // CreateLSBIVariantDataSourceView uses for the table this dimension binds to.
            if (GenericNAVDimensionRepository.Instance.HasCheckedVariants())
            {
                // Fixed name that CreateLSBIVariantCubeDimensions finds the dimension by.
                var dimensionName = "Item Variant Dimension";
                Dimension dimension = amoDatabase.Dimensions.Add(dimensionName, Utils.GetSyntacticallyValidID(dimensionName, typeof(Dimension)));
                dimension.Type = DimensionType.Regular;
                dimension.UnknownMember = UnknownMemberBehavior.Hidden;
                dimension.AttributeAllMemberName = "All " + dimensionName;

                //dsv binding
                dimension.Source = new DataSourceViewBinding(amoDatabase.DataSourceViews[0].ID);
                dimension.StorageMode = DimensionStorageMode.Molap;
                dimension.UnknownMember = UnknownMemberBehavior.Visible;
                dimension.UnknownMemberName = "n/a";

                //***** Attributes *****
                var key = "KEY";

                //[Dimension Key]
                var attribute = dimension.Attributes.Add(key, Utils.GetSyntacticallyValidID(key, typeof(DimensionAttribute)));
                // Key attribute over company, item number and variant code, the same three columns
                // as the table's logical key, not shown as a hierarchy.
                attribute.Usage = AttributeUsage.Key;
                attribute.Type = AttributeType.RegularDesignIsNameKey;
                attribute.AttributeHierarchyVisible = false;
                attribute.OrderBy = OrderBy.Key;

                // Key column order is company, ItemNo, Code; CreateLSBIVariantCubeDimensions
                // supplies the company and then each link key in turn, so the link keys pair by
                // position with ItemNo and Code.
                var dataItem = new DataItem("wdItemVariantDimensions", "Company");
                dataItem.DataType = OleDbType.Integer;
                attribute.KeyColumns.Add(dataItem);

                dataItem = new DataItem("wdItemVariantDimensions", "ItemNo");
                dataItem.DataType = OleDbType.WChar;
                dataItem.DataSize = 100;
                attribute.KeyColumns.Add(dataItem);

                dataItem = new DataItem("wdItemVariantDimensions", "Code");
                dataItem.DataType = OleDbType.WChar;
                dataItem.DataSize = 100;
                attribute.KeyColumns.Add(dataItem);

                // Members are captioned with the item number, so several variants of one item show
                // the same caption.
                attribute.NameColumn = new DataItem("wdItemVariantDimensions", "ItemNo");
                attribute.NameColumn.DataSize = 100;

                //***** Variants *****
                foreach (var lsbiVariant in GenericNAVDimensionRepository.Instance.LSBIItemVariants)
                {
                    // Each checked variant adds a regular attribute over its own column, named
                    // after the variant's Name; ZeroOrBlank turns null column values into blank
                    // members instead of failing processing.
                    if (lsbiVariant.IsChecked)
                    {
                        //[Variant Dimension]
                        attribute = dimension.Attributes.Add(lsbiVariant.Name, Utils.GetSyntacticallyValidID(lsbiVariant.Name, typeof(DimensionAttribute)));
                        attribute.Usage = AttributeUsage.Regular;
                        attribute.Type = AttributeType.RegularDesignIsNameKey;
                        attribute.AttributeHierarchyVisible = true;
                        attribute.OrderBy = OrderBy.Key;

                        dataItem = new DataItem("wdItemVariantDimensions", lsbiVariant.ColumnName);
                        dataItem.NullProcessing = Microsoft.AnalysisServices.NullProcessing.ZeroOrBlank;
                        dataItem.DataType = OleDbType.WChar;
                        dataItem.DataSize = 255;
                        attribute.KeyColumns.Add(dataItem);
                        attribute.NameColumn = new DataItem("wdItemVariantDimensions", lsbiVariant.ColumnName);
                        attribute.NameColumn.DataSize = 255;
                        attribute.EstimatedCount = 1;
                    }
                }

                //[Description]
                attribute = dimension.Attributes.Add("Description", Utils.GetSyntacticallyValidID("Description", typeof(DimensionAttribute)));
                // Description and Description 2 follow the same pattern as the variant attributes,
                // over fixed 255-character columns.
                attribute.Usage = AttributeUsage.Regular;
                attribute.Type = AttributeType.RegularDesignIsNameKey;
                attribute.AttributeHierarchyVisible = true;
                attribute.OrderBy = OrderBy.Key;

                dataItem = new DataItem("wdItemVariantDimensions", "Description");
                dataItem.NullProcessing = Microsoft.AnalysisServices.NullProcessing.ZeroOrBlank;
                dataItem.DataType = OleDbType.WChar;
                dataItem.DataSize = 255;
                attribute.KeyColumns.Add(dataItem);
                attribute.NameColumn = new DataItem("wdItemVariantDimensions", "Description");
                attribute.NameColumn.DataSize = 255;
                attribute.EstimatedCount = 1;

                //[Description 2]
                attribute = dimension.Attributes.Add("Description 2", Utils.GetSyntacticallyValidID("Description 2", typeof(DimensionAttribute)));
                attribute.Usage = AttributeUsage.Regular;
                attribute.Type = AttributeType.RegularDesignIsNameKey;
                attribute.AttributeHierarchyVisible = true;
                attribute.OrderBy = OrderBy.Key;

                dataItem = new DataItem("wdItemVariantDimensions", "Description2");
                dataItem.NullProcessing = Microsoft.AnalysisServices.NullProcessing.ZeroOrBlank;
                dataItem.DataType = OleDbType.WChar;
                dataItem.DataSize = 255;
                attribute.KeyColumns.Add(dataItem);
                attribute.NameColumn = new DataItem("wdItemVariantDimensions", "Description2");
                attribute.NameColumn.DataSize = 255;
                attribute.EstimatedCount = 1;

                // Updates the dimension, then the whole database with its dependents, inside the
                // guard so nothing is sent when no variant is checked.
                dimension.Update();

                GlobalsRegistry.XmlLog.ClearNotification();
                amoDatabase.Update(UpdateOptions.ExpandFull);
            }
        }

        private void CreateCubeDimensions()
        {
            // For every cube known to the model repository, each checked dimension that marks this
            // cube as checked in its UICubes is joined to every measure group whose fact table it
            // is linked to.
            foreach (var cubeDef in Core.ExtensionModel.SDEModelRepository.Instance.Cubes)
            {
                foreach (var genericDimension in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
                {
                    if (genericDimension.IsChecked)
                    {
                        foreach (var uiCube in genericDimension.UICubes)
                        {
                            if (uiCube.IsChecked && uiCube.CubeName == cubeDef.Name)
                            {
                                // The cube is found by name in the database; FindCube returns null
                                // when no cube has that name.
                                var cube = FindCube(amoDatabase, cubeDef.Name);

                                foreach (MeasureGroup measureGroup in cube.MeasureGroups)
                                {
                                    var table = "";
                                    var tableName = "";
                                    // A measure group's fact table is read from its first
                                    // partition only: a table binding gives the relational and
                                    // view table names directly, and any other source is cast to a
                                    // query binding whose SQL is parsed for the table, a cast that
                                    // throws for any other binding type.
                                    if (measureGroup.Partitions[0].Source is DsvTableBinding)
                                    {
                                        // table holds the relational name compared with the links,
                                        // and tableName holds the view table name used in the
                                        // DataItem bindings below.
                                        table = (cube.DataSourceView.Schema.Tables[((DsvTableBinding)measureGroup.Partitions[0].Source).TableID].ExtendedProperties["DbTableName"].ToString());
                                        tableName = cube.DataSourceView.Schema.Tables[((DsvTableBinding)measureGroup.Partitions[0].Source).TableID].TableName;
                                    }
                                    else
                                    {
                                        // For a query such as SELECT * FROM [dbo].[Sales],
                                        // QueryTableName returns Sales, which is then mapped back
                                        // to the view table whose DbTableName is Sales.
                                        table = QueryTableName(((QueryBinding)measureGroup.Partitions[0].Source).QueryDefinition);
                                        tableName = FindDataSourceViewTableName(amoDatabase, table);
                                    }
                                    // Measure groups whose fact table name came out empty are
                                    // skipped.
                                    if (table != "")
                                    {
                                        foreach (var linkInfo in GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks)
                                        {
                                            // A link counts only when it points at this measure
                                            // group's table and the dimension lists that table
                                            // among its fact tables.
                                            if (linkInfo.FactTable == table && genericDimension.Facttables.Contains(linkInfo.FactTable))
                                            {
                                                // Found by the TranslatedName set in
                                                // CreateDimensions; the cube dimension is reused
                                                // when the cube already has it, so a dimension
                                                // joined to several measure groups is added to the
                                                // cube once.
                                                var dimensionReference = amoDatabase.Dimensions.FindByName(genericDimension.TranslatedName);
                                                CubeDimension cubeDimension;
                                                if (cube.Dimensions.ContainsName(dimensionReference.Name))
                                                {
                                                    cubeDimension = cube.Dimensions.GetByName(dimensionReference.Name);
                                                }
                                                else
                                                {
                                                    GlobalsRegistry.XmlLog.Log(@"Adding cube dimension: " + cubeDef.Name + "." + genericDimension.TranslatedName, LogType.Notify, true, false);
                                                    cubeDimension = cube.Dimensions.Add(dimensionReference.ID);
                                                    GlobalsRegistry.XmlLog.PopEntry();
                                                }
                                                GlobalsRegistry.XmlLog.Log(@"Adding measure group dimension: " + measureGroup.Name + "." + cubeDimension.Name, LogType.Notify, true, false);
                                                GlobalsRegistry.XmlLog.PopEntry();

                                                // Adds the dimension to the measure group with its
                                                // key attribute as granularity; the two key columns
                                                // added below, integer company id and 100-character
                                                // fact column, pair by position with the key
                                                // attribute's Company and Code.
                                                var measureGroupAttribute = measureGroup.Dimensions.Add(cubeDimension.ID).Attributes.Add(dimensionReference.KeyAttribute.ID);
                                                measureGroupAttribute.Type = MeasureGroupAttributeType.Granularity;
                                                var company = new DataItem(tableName, Registry.AcceleratorRegistry.Instance.CompanyIdColumnName, OleDbType.Integer);
                                                company.DataSize = 0;
                                                var factColumn = new DataItem(tableName, genericDimension.FactColumnName, OleDbType.WChar);
                                                factColumn.DataSize = 100;
                                                measureGroupAttribute.KeyColumns.Add(company);
                                                measureGroupAttribute.KeyColumns.Add(factColumn);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // One ExpandFull update at the end sends all cube and measure group changes together.
            amoDatabase.Update(UpdateOptions.ExpandFull);
        }

        /// <summary>
        /// Creates the LSBI variant cube dimensions.
        /// </summary>
        private void CreateLSBIVariantCubeDimensions()
        {
            // Same measure group scan as CreateCubeDimensions, but each cube is included only when
            // a variant is checked for it, and the variant links drive the joins instead of the
            // generic ones.
            foreach (var cubeDef in Core.ExtensionModel.SDEModelRepository.Instance.Cubes)
            {
                if (GenericNAVDimensionRepository.Instance.HasCheckedVariants(cubeDef.Name))
                {
                    var cube = FindCube(amoDatabase, cubeDef.Name);

                    foreach (MeasureGroup measureGroup in cube.MeasureGroups)
                    {
                        var table = "";
                        var tableName = "";
                        if (measureGroup.Partitions[0].Source is DsvTableBinding)
                        {
                            table = (cube.DataSourceView.Schema.Tables[((DsvTableBinding)measureGroup.Partitions[0].Source).TableID].ExtendedProperties["DbTableName"].ToString());
                            tableName = cube.DataSourceView.Schema.Tables[((DsvTableBinding)measureGroup.Partitions[0].Source).TableID].TableName;
                        }
                        else
                        {
                            table = QueryTableName(((QueryBinding)measureGroup.Partitions[0].Source).QueryDefinition);
                            tableName = FindDataSourceViewTableName(amoDatabase, table);
                        }
                        if (table != "")
                        {
                            // Every variant link whose fact table is this measure group's table
                            // joins it to the single Item Variant Dimension.
                            foreach (var linkInfo in GenericNAVDimensionRepository.Instance.LSBIVariantDimensionsLinks)
                            {
                                if (linkInfo.FactTable == table)
                                {
                                    var dimensionReference = amoDatabase.Dimensions.FindByName("Item Variant Dimension");
                                    CubeDimension cubeDimension;
                                    if (cube.Dimensions.ContainsName(dimensionReference.Name))
                                    {
                                        cubeDimension = cube.Dimensions.GetByName(dimensionReference.Name);
                                    }
                                    else
                                    {
                                        GlobalsRegistry.XmlLog.Log(@"Adding cube dimension: " + cubeDef.Name + "." + "Item Variant Dimension", LogType.Notify, true, false);
                                        cubeDimension = cube.Dimensions.Add(dimensionReference.ID);
                                        GlobalsRegistry.XmlLog.PopEntry();
                                    }

                                    GlobalsRegistry.XmlLog.Log(@"Adding measure group dimension: " + measureGroup.Name + "." + cubeDimension.Name, LogType.Notify, true, false);
                                    GlobalsRegistry.XmlLog.PopEntry();

                                    var measureGroupAttribute = measureGroup.Dimensions.Add(cubeDimension.ID).Attributes.Add(dimensionReference.KeyAttribute.ID);
                                    measureGroupAttribute.Type = MeasureGroupAttributeType.Granularity;
                                    // Granularity key columns start with the company id and
                                    // continue with each link key's FactTableKey in the order Keys
                                    // yields them; to line up with the three-part variant key, a
                                    // link supplies the item number key and then the variant code
                                    // key.
                                    var companyItem = new DataItem(tableName, Registry.AcceleratorRegistry.Instance.CompanyIdColumnName, OleDbType.Integer);
                                    companyItem.DataSize = 0;
                                    measureGroupAttribute.KeyColumns.Add(companyItem);

                                    foreach (LSBIVariantDimensionLinkKey key in linkInfo.Keys)
                                    {
                                        var dataItem = new DataItem(tableName, key.FactTableKey, OleDbType.WChar);
                                        dataItem.DataSize = 100;
                                        measureGroupAttribute.KeyColumns.Add(dataItem);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // A single ExpandFull update, which also runs when no cube had checked variants.
            amoDatabase.Update(UpdateOptions.ExpandFull);
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name; returns the first match, or null when there
        /// is none.
        /// </summary>
        private Cube FindCube(Database database, string name)
        {
            Cube f = null;
            foreach (Cube cube in database.Cubes)
            {
                if (cube.Name == name)
                {
                    f = cube;
                    break;
                }
            }
            return f;
        }

        /// <summary>
        /// Gets a list of cube nodes matching the cube name.
        /// </summary>
        /// <param name="cubeName">cube name.</param>
        /// <returns>list of cube nodes.</returns>
        private List<XmlNode> FindCubeNodes(string cubeName)
        {
            // Collects the cube elements whose bia-cube attribute or name attribute equals the
            // given name, the bia-cube matches first; an element that matches on both appears
            // twice in the list.
            var nodeList = new List<XmlNode>();
            var biaCubeNodes = DataModel.SelectNodes("analysisDatabase/cubes/cube[@bia-cube='" + cubeName + "']");
            var namedCubeNodes = DataModel.SelectNodes("analysisDatabase/cubes/cube[@name='" + cubeName + "']");

            foreach (XmlNode child in biaCubeNodes)
            {
                nodeList.Add(child);
            }
            foreach (XmlNode child in namedCubeNodes)
            {
                nodeList.Add(child);
            }
            return nodeList;
        }

        private MeasureGroup FindMeasureGroup(Cube cube, string name)
        {
            // Linear search by exact name over the cube's measure groups; returns the first match,
            // or null when there is none.
            MeasureGroup found = null;
            foreach (MeasureGroup measureGroup in cube.MeasureGroups)
            {
                if (measureGroup.Name == name)
                {
                    found = measureGroup;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// The table a query binding reads: the text between FROM and WHERE (or the end of the query), the last
        /// bracketed part when the name is bracketed.
        /// </summary>
        private static string QueryTableName(string query)
        {
            // FROM is found without regard to case by upper-casing the query, and the table text
            // starts four characters after it; the first occurrence of FROM anywhere in the text
            // is used.
            var pos1 = query.ToUpper().IndexOf("FROM") + 4;
            var pos2 = query.ToUpper().IndexOf("WHERE");
            // With no WHERE, the table text runs to the end of the query.
            if (pos2 < 0)
            {
                pos2 = query.Length;
            }
            var table = query.Substring(pos1, pos2 - pos1).Trim();
            // Example: SELECT * FROM [dbo].[Sales] WHERE x = 1 yields [dbo].[Sales] after
            // trimming; the last [ is at index 6, so the substring starts at 7 with length 13 - 6
            // - 2 = 5, giving Sales. The final character is dropped on the assumption that it is
            // the closing bracket.
            var lpos = table.LastIndexOf("[");
            if (lpos > -1)
            {
                table = table.Substring(lpos + 1, table.Length - lpos - 2);
            }
            return table;
        }

        /// <summary>
        /// Finds the table name in the DSV.
        /// </summary>
        /// <param name="database">the database.</param>
        /// <param name="dbName">the table name.</param>
        /// <returns>dsv name.</returns>
        private string FindDataSourceViewTableName(Database database, string dbName)
        {
            // Maps a relational table name to its view table name through DbTableName; returns an
            // empty string when no view table matches.
            var result = "";
            foreach (DataTable table in database.DataSourceViews[0].Schema.Tables)
            {
                if (table.ExtendedProperties["DbTableName"].ToString() == dbName)
                {
                    result = table.TableName;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the dsv table.
        /// </summary>
        /// <param name="dsv">the dsv.</param>
        /// <param name="tableName">the table name.</param>
        /// <returns>new dsv table.</returns>
        private DataTable AddDSVTable(DataSourceView dsv, string tableName)
        {
            // Adds a view table under the given name with the same extended properties as the
            // dimension tables, then one column for each column the data warehouse metadata lists
            // for that table.
            var result = dsv.Schema.Tables.Add(tableName);
            result.ExtendedProperties.Add("TableType", "Table");
            result.ExtendedProperties.Add("DbSchemaName", "dbo");
            result.ExtendedProperties.Add("DbTableName", tableName);
            result.ExtendedProperties.Add("FriendlyName", tableName);

            foreach (var column in Datawarehouse.DatawarehouseFactory.Instance.Datawarehouse.FindTable(tableName).Columns)
            {
                var newColumn = result.Columns.Add(column.Name);
                newColumn.DataType = column.SystemDataType;
                // Only string columns with a known length get MaxLength; other types and strings
                // without a length keep the DataColumn default.
                if (column.Length != null && column.SystemDataType.FullName == "System.String")
                {
                    newColumn.MaxLength = column.Length.Value;
                }
                newColumn.ExtendedProperties.Add("DbColumnName", column.Name);
            }
            return result;
        }

        /// <summary>
        /// Generics the dimension service create data model table relations.
        /// </summary>
        private void CreateDataModelTableRelations()
        {
            // data model file
            // <tablerelations>
            var node = DataModel.SelectSingleNode("analysisDatabase/tablerelations");

            // <table name="xdwDimItem" lastmodified="2012-09-14T07:37:51.493Z" catalog="" schema="">    
            // <table name="ITEM$Item Category" lastmodified="2012-09-14T07:37:51.493Z" catalog="" schema="">    
            // </table>
            foreach (var genericDimension in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
            {
                if (genericDimension.IsChecked)
                {
                    // One table element per checked dimension, matching the tables added in
                    // CreateDataSourceView; catalog and schema are written empty, and lastmodified
                    // carries the instance timestamp.
                    var tableNode = DataModel.CreateElement("table");
                    var tableNameAttr = DataModel.CreateAttribute("name");
                    tableNameAttr.Value = genericDimension.TableName;
                    tableNode.Attributes.Append(tableNameAttr);
                    var tableCatalogAttr = DataModel.CreateAttribute("catalog");
                    tableCatalogAttr.Value = "";
                    tableNode.Attributes.Append(tableCatalogAttr);
                    var tableLastModifiedAttr = DataModel.CreateAttribute("lastmodified");
                    tableLastModifiedAttr.Value = modified;
                    tableNode.Attributes.Append(tableLastModifiedAttr);
                    var tableSchemaAttr = DataModel.CreateAttribute("schema");
                    tableSchemaAttr.Value = "";
                    tableNode.Attributes.Append(tableSchemaAttr);

                    // Appended after the existing table elements, under
                    // analysisDatabase/tablerelations, which must exist in the document.
                    node.AppendChild(tableNode);
                }
            }

            // For each link, and each checked dimension listing the link's fact table, a join from
            // the fact table's element to the dimension table is added.
            foreach (var linkInfo in GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks)
            {
                foreach (var genericDimension in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
                {
                    if (genericDimension.IsChecked && genericDimension.Facttables.Contains(linkInfo.FactTable))
                    {
                        //     <join detailtable="yyyyy" lastmodified="2012-09-14T07:37:53.134Z" detailcatalog="" detailschema="">
                        var relations = DataModel.SelectSingleNode("analysisDatabase/tablerelations/table[@name='" + linkInfo.FactTable + "']");

                        // The fact table's element must already be in tablerelations, since
                        // SelectSingleNode returns null otherwise and the AppendChild below then
                        // throws; the first element with that name receives the join.
                        var joinNode = DataModel.CreateElement("join");
                        var detailTableAttr = DataModel.CreateAttribute("detailtable");
                        detailTableAttr.Value = genericDimension.TableName;
                        joinNode.Attributes.Append(detailTableAttr);
                        var lastModifiedAttr = DataModel.CreateAttribute("lastmodified");
                        lastModifiedAttr.Value = modified;
                        joinNode.Attributes.Append(lastModifiedAttr);
                        var detailCatalogAttr = DataModel.CreateAttribute("detailcatalog");
                        detailCatalogAttr.Value = "";
                        joinNode.Attributes.Append(detailCatalogAttr);
                        var detailSchemaAttr = DataModel.CreateAttribute("detailschema");
                        detailSchemaAttr.Value = "";
                        joinNode.Attributes.Append(detailSchemaAttr);
                        relations.AppendChild(joinNode);

                        //<joincolumn master="" detail="" />
                        var joinColumnNode = DataModel.CreateElement("joincolumn");
                        // The first join column pairs the company id column on both sides; master
                        // names the fact table's column and detail the dimension table's.
                        var masterAttr = DataModel.CreateAttribute("master");
                        masterAttr.Value = Registry.AcceleratorRegistry.Instance.CompanyIdColumnName;
                        joinColumnNode.Attributes.Append(masterAttr);
                        var detailAttr = DataModel.CreateAttribute("detail");
                        detailAttr.Value = Registry.AcceleratorRegistry.Instance.CompanyIdColumnName;
                        joinColumnNode.Attributes.Append(detailAttr);
                        joinNode.AppendChild(joinColumnNode);

                        // The second join column pairs the dimension's fact column on the fact
                        // table with Code on the dimension table, the same pairing the AMO
                        // relation uses.
                        joinColumnNode = DataModel.CreateElement("joincolumn");
                        masterAttr = DataModel.CreateAttribute("master");
                        masterAttr.Value = genericDimension.FactColumnName;
                        joinColumnNode.Attributes.Append(masterAttr);
                        detailAttr = DataModel.CreateAttribute("detail");
                        detailAttr.Value = "Code";
                        joinColumnNode.Attributes.Append(detailAttr);
                        joinNode.AppendChild(joinColumnNode);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the shared dimensions in the datamodel xml.
        /// </summary>
        private void CreateDataModelSharedDimensions()
        {
            // Shared dimensions are appended under analysisDatabase/shareddimensions, which must
            // exist in the document.
            var sharedDimensionsNode = DataModel.SelectSingleNode("analysisDatabase/shareddimensions");

            foreach (var genericDimension in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
            {
                if (genericDimension.IsChecked)
                {
                    // Same naming as CreateDimensions, including writing TranslatedName back onto
                    // the dimension, which CreateDataModelCubeDimensions relies on.
                    var dimensionName = genericDimension.Name + " " +
                                Translator.TranslateSolution("Dimension", new LangContext[1]);
                    genericDimension.TranslatedName = Registry.FileFolderRegistry.Instance.MakeSafeFilename(dimensionName);
                    GlobalsRegistry.XmlLog.Log(@"Creating Dimension: " + genericDimension.TranslatedName, LogType.Notify, true, true);
                    //<dimension name="Currency.Name" displayfolder="Currency" lastmodified="2012-09-14T07:37:53.696Z" type="regular" bia-dimension="Currency" bia-element="Name" bia-tablenamemodifier="" />
                    var dimensionNode = DataModel.CreateElement("dimension");
                    // The dimension element is named <TranslatedName>.Name with display folder
                    // <TranslatedName>, for example Department Dimension.Name in the folder
                    // Department Dimension; bia-element Name ties it to the Name column.
                    sharedDimensionsNode.AppendChild(dimensionNode);
                    var nameAttr = sharedDimensionsNode.OwnerDocument.CreateAttribute("name");
                    nameAttr.Value = genericDimension.TranslatedName + ".Name";
                    dimensionNode.Attributes.Append(nameAttr);
                    var folderAttr = sharedDimensionsNode.OwnerDocument.CreateAttribute("displayfolder");
                    folderAttr.Value = genericDimension.TranslatedName;
                    dimensionNode.Attributes.Append(folderAttr);
                    var lastModifiedAttr = sharedDimensionsNode.OwnerDocument.CreateAttribute("lastmodified");
                    lastModifiedAttr.Value = modified;
                    dimensionNode.Attributes.Append(lastModifiedAttr);
                    var typeAttr = sharedDimensionsNode.OwnerDocument.CreateAttribute("type");
                    typeAttr.Value = "regular";
                    dimensionNode.Attributes.Append(typeAttr);
                    var biaDimensionAttr = DataModel.CreateAttribute("bia-dimension");
                    biaDimensionAttr.Value = genericDimension.TranslatedName;
                    dimensionNode.Attributes.Append(biaDimensionAttr);
                    var biaElementAttr = sharedDimensionsNode.OwnerDocument.CreateAttribute("bia-element");
                    biaElementAttr.Value = "Name";
                    dimensionNode.Attributes.Append(biaElementAttr);
                    var modifierAttr = sharedDimensionsNode.OwnerDocument.CreateAttribute("bia-tablenamemodifier");
                    modifierAttr.Value = "";
                    dimensionNode.Attributes.Append(modifierAttr);

                    //<level name="Key" lastmodified="2012-09-14T07:37:53.696Z" type="regular" order="key">    
                    //  <table catalog="" schema="">    
                    //    Currency   
                    //  </table>    
                    //  <keycolumn datasize="0" datatype="string">    
                    //    Currency   
                    //  </keycolumn> 
                    //</level> 
                    var levelNode = DataModel.CreateElement("level");
                    // The level is first appended to shareddimensions and then to the dimension
                    // element below; AppendChild moves a node that is already in the tree, so the
                    // level ends up only inside the dimension.
                    sharedDimensionsNode.AppendChild(levelNode);
                    var levelNameAttr = sharedDimensionsNode.OwnerDocument.CreateAttribute("name");
                    // The level takes the display name from before MakeSafeFilename.
                    levelNameAttr.Value = dimensionName;
                    levelNode.Attributes.Append(levelNameAttr);
                    var levelLastModifiedAttr = sharedDimensionsNode.OwnerDocument.CreateAttribute("lastmodified");
                    levelLastModifiedAttr.Value = modified;
                    levelNode.Attributes.Append(levelLastModifiedAttr);
                    var levelTypeAttr = sharedDimensionsNode.OwnerDocument.CreateAttribute("type");
                    levelTypeAttr.Value = "regular";
                    levelNode.Attributes.Append(levelTypeAttr);
                    var orderAttr = sharedDimensionsNode.OwnerDocument.CreateAttribute("order");
                    orderAttr.Value = "key";
                    levelNode.Attributes.Append(orderAttr);
                    dimensionNode.AppendChild(levelNode);

                    var tableNode = DataModel.CreateElement("table");
                    // The table element holds the dimension table name as its text. Appending the
                    // same node again leaves it where it is, as the last child; keycolumn and
                    // namecolumn work the same way, so the level's children end up as table,
                    // keycolumn, namecolumn in that order.
                    tableNode.InnerText = genericDimension.TableName;
                    levelNode.AppendChild(tableNode);
                    var catalogAttr = sharedDimensionsNode.OwnerDocument.CreateAttribute("catalog");
                    catalogAttr.Value = "";
                    var schemaAttr = sharedDimensionsNode.OwnerDocument.CreateAttribute("schema");
                    schemaAttr.Value = "";
                    tableNode.Attributes.Append(catalogAttr);
                    tableNode.Attributes.Append(schemaAttr);
                    levelNode.AppendChild(tableNode);

                    var keycolumnNode = DataModel.CreateElement("keycolumn");
                    // The level is keyed and labelled by the Name column, typed string with
                    // datasize 0.
                    keycolumnNode.InnerText = "Name";
                    levelNode.AppendChild(keycolumnNode);
                    var datasizeAttr = sharedDimensionsNode.OwnerDocument.CreateAttribute("datasize");
                    datasizeAttr.Value = "0";
                    keycolumnNode.Attributes.Append(datasizeAttr);
                    var datatypeAttr = sharedDimensionsNode.OwnerDocument.CreateAttribute("datatype");
                    datatypeAttr.Value = "string";
                    keycolumnNode.Attributes.Append(datatypeAttr);
                    levelNode.AppendChild(keycolumnNode);

                    var namecolumnNode = DataModel.CreateElement("namecolumn");
                    namecolumnNode.InnerText = "Name";
                    levelNode.AppendChild(namecolumnNode);
                    var namedatasizeAttr = sharedDimensionsNode.OwnerDocument.CreateAttribute("datasize");
                    namedatasizeAttr.Value = "0";
                    namecolumnNode.Attributes.Append(namedatasizeAttr);
                    var namedatatypeAttr = sharedDimensionsNode.OwnerDocument.CreateAttribute("datatype");
                    namedatatypeAttr.Value = "string";
                    namecolumnNode.Attributes.Append(namedatatypeAttr);
                    levelNode.AppendChild(namecolumnNode);

                    // Closes the log entry opened for this dimension.
                    GlobalsRegistry.XmlLog.PopEntry();
                }
            }

            GlobalsRegistry.XmlLog.ClearNotification();
        }

        private void CreateDataModelCubeDimensions()
        {
            // For each model cube, each checked dimension that is checked for that cube gets a
            // dimension element in every matching cube element.
            foreach (var cubeDef in Core.ExtensionModel.SDEModelRepository.Instance.Cubes)
            {
                foreach (var genericDimension in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
                {
                    if (genericDimension.IsChecked)
                    {
                        foreach (var uiCube in genericDimension.UICubes)
                        {
                            if (uiCube.IsChecked && uiCube.CubeName == cubeDef.Name)
                            {
                                // Cube elements match by bia-cube or by name, so an element that
                                // matches on both is visited twice and receives two dimension
                                // elements.
                                foreach (var cubeNode in FindCubeNodes(cubeDef.Name))
                                {
                                    // <dimension name="Item.Product Group Code" shared="shared">
                                    var dimensionNode = DataModel.CreateElement("dimension");
                                    // Appended straight away; for cube elements without a virtual
                                    // attribute it is removed again below.
                                    cubeNode.AppendChild(dimensionNode);
                                    var nameAttr = cubeNode.OwnerDocument.CreateAttribute("name");
                                    nameAttr.Value = genericDimension.TranslatedName + ".Name";
                                    dimensionNode.Attributes.Append(nameAttr);
                                    var dimensionAttr = DataModel.CreateAttribute("bia-dimension");
                                    dimensionAttr.Value = genericDimension.TranslatedName;
                                    dimensionNode.Attributes.Append(dimensionAttr);
                                    var elementAttr = cubeNode.OwnerDocument.CreateAttribute("bia-element");
                                    elementAttr.Value = "Name";
                                    dimensionNode.Attributes.Append(elementAttr);

                                    // Cube elements without a virtual attribute get a shared
                                    // dimension that is detached and put back only when a link's
                                    // fact table equals the cube's fact attribute, which such
                                    // elements must carry. Several matching links move the same
                                    // node each time, so it is added at most once.
                                    if (cubeNode.Attributes["virtual"] == null)
                                    {
                                        var sharedAttr = cubeNode.OwnerDocument.CreateAttribute("shared");
                                        sharedAttr.Value = "shared";
                                        dimensionNode.Attributes.Append(sharedAttr);
                                        cubeNode.RemoveChild(dimensionNode);

                                        foreach (var linkInfo in GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks)
                                        {
                                            if (linkInfo.FactTable == cubeNode.Attributes["fact"].Value.ToString())
                                            {
                                                cubeNode.AppendChild(dimensionNode);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Cube elements with a virtual attribute keep the
                                        // dimension in all cases, without the shared attribute.
                                        cubeNode.AppendChild(dimensionNode);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
