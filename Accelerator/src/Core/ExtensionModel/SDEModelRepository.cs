/*
 * Builds and serves an in-memory extension model of cubes, shared dimensions, data sources, tables
 * and joins. It merges the standard XMLA cube model with a saved project XML node. The repository
 * is a singleton made in the static constructor. Both its private constructor and
 * RefreshRepositoryCubesAndDimensions start from ResetRepository, which empties every list and
 * strips user-defined columns from the first company's ERP tables. A refresh reloads the project
 * model, copies the XMLA cubes, registers data sources and user columns from the XML, then adds
 * user fact tables, dimensions and finally cube usages in two passes; the first failed check
 * returns an ErrorObject and leaves the partly built model in place. The Find and Get methods scan
 * the lists in order and return the first match or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Accelerator.Registry;
using System.IO;
using System.Data;
using Accelerator.Core.PostModifiers;
using Accelerator.Core.XMLAModel;
using Accelerator.Core.TransferModels.Repository;
using Accelerator.ERP_Database;
using Accelerator.Utilities;
using Accelerator.Core.ExtensionModel.ProjectModel;
using Accelerator.Core.DSVModel;
using Accelerator.ERP_Database.Specific;

namespace Accelerator.Core.ExtensionModel
{
    /// <summary>
    /// Single shared instance, reached through Instance. All model state sits in instance lists
    /// that ResetRepository replaces with new empty lists rather than clearing them. A list taken
    /// from a property before a refresh therefore keeps its old contents and is no longer the
    /// repository's list afterwards.
    /// </summary>
    public class SDEModelRepository
    {
        /// <summary>
        /// Runs once, before Instance is first read. Building the instance also runs the
        /// mainDataSource field initializer, which reads CompanyRegistry.Instance.Companies[0], so
        /// the company registry must hold at least one company by the time this class is first
        /// used.
        /// </summary>
        static SDEModelRepository()
        {
            instance = new SDEModelRepository();
        }
        /// <summary>
        /// Starts from the same empty state every refresh starts from, so lookups through Instance
        /// work before any project is loaded and return null or empty results.
        /// </summary>
        private SDEModelRepository()
        {
            ResetRepository();
        }
        /// <summary>
        /// Empties the model and removes user-defined columns from the first company's ERP tables.
        /// The removal is needed because RefreshRepositoryCubesAndDimensions re-adds
        /// ErpCalculatedColumn and ErpDenormalizedColumn entries from the project XML and rejects
        /// any name that ColumnExist already finds, so a second refresh without this sweep would
        /// stop on the columns it added the first time.
        /// </summary>
        private void ResetRepository()
        {
            sharedDimensions = new List<ExtensionSharedDimension>();
            dsvTables = new List<DSVTable>();
            warehouseTables = new List<DSVTable>();
            dsvRelations = new List<DSVRelationship>();
            extensionCubes = new List<ExtensionCube>();
            cubeElementsForRenaming = new List<CubeElementRenameItem>();
            dataSources = new List<ExtensionDataSource>();
            tmpNewFolders = new List<ExtensionDisplayFolder>();
            // Only the first company's database is swept, the same database used for every table
            // that names no data source.
            foreach (ErpTable table in Accelerator.Registry.CompanyRegistry.Instance.Companies[0].ErpDatabase.Tables)
            {
                // An index loop is used instead of foreach, because removing from a collection
                // while enumerating it with foreach throws. j advances only when nothing was
                // removed, since RemoveAt shifts the next column into slot j. Example: [A, Calc1,
                // Denorm1, B]: at j=1 Calc1 goes, Denorm1 moves to 1 and goes, B moves to 1, j
                // becomes 2, leaving [A, B].
                int j = 0;
                while (j < table.Columns.Count)
                {
                    if ((table.Columns[j] is ErpCalculatedColumn) || (table.Columns[j] is ErpDenormalizedColumn))
                    {
                        table.Columns.RemoveAt(j);
                    } else
                    {
                        j++;
                    }
                }
            }
        }

        /// <summary>
        /// Display folders created during the current session. DisplayFolders merges them in after
        /// the folders found on cubes and dimensions. ResetRepository replaces the list with an
        /// empty one, so these folders do not survive a refresh.
        /// </summary>
        public List<ExtensionDisplayFolder> UserSessionNewDisplayFolders
        {
            get { return tmpNewFolders; }
            set { tmpNewFolders = value; }
        }
        /// <summary>
        /// Holds both dimensions copied from the XMLA model and user dimensions built from the
        /// project. FindDimension matches InternalName and FindDimensionFromName matches Name; user
        /// dimensions get the project name in both.
        /// </summary>
        private List<ExtensionSharedDimension> sharedDimensions;
        private List<ExtensionCube> extensionCubes;
        private List<DSVTable> dsvTables;
        private List<DSVTable> warehouseTables;
        private List<DSVRelationship> dsvRelations;
        private List<CubeElementRenameItem> cubeElementsForRenaming;
        private List<ExtensionDataSource> dataSources;
        private List<ExtensionDisplayFolder> tmpNewFolders;

        /// <summary>
        /// Stands for the first company's own ERP database. It is made once with the instance,
        /// ResetRepository leaves it alone, and it is not in dataSources, so GetDataSourceByName
        /// never returns it. Fact tables bound to it store DataSource as null, which is how the
        /// rest of the model marks the main database.
        /// </summary>
        private ExtensionDataSource mainDataSource = new ExtensionDataSource(GlobalsRegistry.Product.DisplayName, CompanyRegistry.Instance.Companies[0].ErpDatabase);

        private static SDEModelRepository instance;

        /// <summary>
        /// The list setters let callers swap whole lists; the next ResetRepository replaces them
        /// again with new empty lists.
        /// </summary>
        public List<DSVTable> DSVTables
        {
            get { return dsvTables; }
            set { dsvTables = value; }
        }

        public List<DSVTable> WarehouseTables
        {
            get { return warehouseTables; }
            set { warehouseTables = value; }
        }

        public List<ExtensionDataSource> DataSources
        {
            get { return dataSources; }
            set { dataSources = value; }
        }

        /// <summary>
        /// Returns true when any cube usage of the dimension points at a cube with the same Name.
        /// The match is by name, not by object, so a cube rebuilt under the same name still counts.
        /// A dimension with no cube usages gives false. ReloadCubeUsages uses this to decide which
        /// cubes receive a cube dimension.
        /// </summary>
        public bool ExistsCubeUsageInDim(ExtensionCube cube, ExtensionSharedDimension dim)
        {
            bool result = false;

            foreach (ExtensionCubeUsage cu in dim.CubeUsages)
            {
                if (cu.Cube.Name == cube.Name)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
        public List<DSVRelationship> DSVRelations
        {
            get { return dsvRelations; }
            set { dsvRelations = value; }
        }

        public List<CubeElementRenameItem> CubeElementsForRenaming
        {
            get { return cubeElementsForRenaming; }
            set { cubeElementsForRenaming = value; }
        }

        public static SDEModelRepository Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Searches the tables of every shared dimension, in list order, for one backed by the ERP
        /// table named erpName and belonging to the named data source. The first match ends both
        /// loops, and null comes back when nothing matches. Names are compared with ==, so the
        /// match is exact and case-sensitive, unlike GetDataSourceByName.
        /// </summary>
        public ExtensionTable FindExtensionTable(string erpName, string dataSource)
        {
            ExtensionTable result = null;
            foreach (ExtensionSharedDimension dimension in sharedDimensions)
            {
                foreach (ExtensionTable et in dimension.GetTables())
                {
                    if (et.ErpSourceTable.Name == erpName)
                    {
                        // A null name means the main database and matches only tables whose
                        // DataSource is null. Example: a table with DataSource null does not match
                        // a request for "Budget", and a table in data source "Budget" matches
                        // "Budget" but not "budget".
                        if ((et.DataSource == null && dataSource == null) ||
                             (et.DataSource != null && dataSource != null && et.DataSource.Name == dataSource))
                        {
                            result = et;
                            break;
                        }
                    }
                }
                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// No setter, but the returned list is the live one, and callers add cubes to it directly
        /// through Instance.Cubes.
        /// </summary>
        public List<ExtensionCube> Cubes
        {
            get { return extensionCubes; }
        }

        public List<ExtensionSharedDimension> SharedDimensions
        {
            get { return sharedDimensions; }
        }

        /// <summary>
        /// Copies only the name. Both callers then set ErpColumn from the endpoint's ERP table and
        /// abort the refresh when the column is not found.
        /// </summary>
        private ExtensionColumn ConvertExternalColumnToExtensionColumn(ProjectColumn column)
        {
            ExtensionColumn extensionColumn = new ExtensionColumn();
            extensionColumn.Name = column.Name;
            return extensionColumn;
        }

        /// <summary>
        /// Builds an External, Extended, non-extendable table for a relation endpoint that no
        /// shared dimension holds yet. With a data source, the name is read as given from that
        /// source's database. Without one, it is qualified through the first company's
        /// MakeQualifiedName and read from the main ERP database. LogicalName keeps the unqualified
        /// project name, while ErpSourceTable carries the table found under the qualified name.
        /// </summary>
        private ExtensionTable ConvertExternalTableToExtensionTable(ProjectTable table)
        {
            ExtensionTable extensionTable = new ExtensionTable();

            extensionTable.TableState = ExternalTableState.External;
            string tableName = table.Name;

            ErpDatabase database;
            if (table.DataSource != null)
            {
                // Both callers get here only after the relation loop resolved this same data
                // source name through GetDataSourceByName and aborted when it was missing.
                extensionTable.DataSource = GetDataSourceByName(table.DataSource);
                database = extensionTable.DataSource.ErpDatabase;
            }
            else
            {
                tableName = CompanyRegistry.Instance.Companies[0].MakeQualifiedName(table.Name);
                database = CompanyRegistry.Instance.Companies[0].ErpDatabase;
            }

            // The relation loop has already read this same name from this same database and
            // checked the result for null before calling here.
            extensionTable.ErpSourceTable = database.ReadTable(tableName);
            extensionTable.LogicalName = table.Name;
            extensionTable.IsExtendable = false;
            extensionTable.Type = ExtensionType.Extended;

            return extensionTable;
        }

        /// <summary>
        /// Adds the table unless one with the same DBTableName is already listed. The comparison is
        /// an exact string match and the first hit stops the scan. The list therefore holds at most
        /// one entry per database table name added through here, and the first entry added wins.
        /// </summary>
        public void EnsureDSVTable(DSVTable table)
        {
            bool hit = false;
            foreach (DSVTable t in dsvTables)
            {
                if (t.DBTableName == table.DBTableName)
                {
                    hit = true;
                    break;
                }
            }
            if (!hit)
            {
                dsvTables.Add(table);
            }
        }

        /// <summary>
        /// Follows the same rule as EnsureDSVTable, but on the separate warehouse list, so one
        /// table can appear in both lists.
        /// </summary>
        public void EnsureWarehouseTable(DSVTable table)
        {
            bool hit = false;
            foreach (DSVTable t in warehouseTables)
            {
                if (t.DBTableName == table.DBTableName)
                {
                    hit = true;
                    break;
                }
            }
            if (!hit)
            {
                warehouseTables.Add(table);
            }
        }


        /// <summary>
        /// Adds the relationship unless an equal one is listed. Two are equal when their source and
        /// destination tables match and every key pair matches at the same position. Key order
        /// therefore matters: keys [A, B] and [B, A] count as different relationships.
        /// DestinationKeys is read with the SourceKeys index, so each relationship needs at least
        /// as many destination keys as source keys.
        /// </summary>
        public void EnsureDSVRelation(DSVRelationship relation)
        {
            bool hit = false;
            foreach (DSVRelationship rel in DSVRelations)
            {
                if (rel.SourceTable == relation.SourceTable && rel.DestinationTable == relation.DestinationTable &&
                    rel.SourceKeys.Count == relation.SourceKeys.Count)
                {
                    int i = 0;
                    bool equalkey = true;
                    // Stops at the first position where either the source or the destination key
                    // differs.
                    while (i < rel.SourceKeys.Count && equalkey != false)
                    {
                        if (rel.SourceKeys[i] != relation.SourceKeys[i] || rel.DestinationKeys[i] != relation.DestinationKeys[i])
                        {
                            equalkey = false;
                        }
                        i++;
                    }
                    if (equalkey)
                    {
                        hit = true;
                        break;
                    }
                }
            }
            if (!hit)
            {
                dsvRelations.Add(relation);
            }

        }

        /// <summary>
        /// Rebuilds the whole model from the XMLA cube model and the project node, and the order of
        /// the steps matters. Data sources are registered before calculated columns, fact tables
        /// and dimensions look them up by name. XMLA dimensions exist before user time dimensions
        /// copy one. Fact tables and dimension joins exist before cube usages are tied to them.
        /// Success returns an ErrorObject made with no arguments.
        /// </summary>
        public Utilities.ErrorObject RefreshRepositoryCubesAndDimensions(XmlNode projectNode)
        {
            // The reset comes first so nothing from an earlier project is merged in; ReloadData
            // then fills ProjectModelRepository, which every later project step reads.
            ResetRepository();
            ReloadData(projectNode);
            // Used only for GetCompanyColumnTemplate. That template lets a key or join column
            // carrying the company column's name stay in the model even when no ERP source column
            // backs it.
            AddCompanyModifier addCompanyModifier = new AddCompanyModifier();
            // The first pass copies every XMLA cube with its visible dimensions, measure groups,
            // measures and calculations, marking what it creates as Base or AutoCreated.
            foreach (XmlaCube xc in XmlaModelRepository.Instance.Cubes)
            {
                ExtensionCube cube = ExtensionCube.CreateInstance();

                extensionCubes.Add(cube);
                cube.BusinessArea = xc.BusinessArea;
                cube.Name = xc.Name;
                cube.DisplayName = xc.DisplayName;
                cube.HasGenericDimensions = xc.HasGenericDimensions;
                cube.HasLSBIVariants = xc.HasLSBIVariants;
                foreach (XmlaDimension xmlaDimension in xc.Dimensions)
                {
                    // Hidden XMLA dimensions create neither a shared dimension nor a cube
                    // dimension.
                    if (xmlaDimension.Visible)
                    {
                        // xd is the shared XMLA dimension with this internal name, and it drives
                        // the copy. The first cube that uses a dimension builds the shared copy;
                        // each later cube only adds its business area and UI strings in the else
                        // branch.
                        XmlaDimension xd = XmlaModelRepository.Instance.FindSharedDimension(xmlaDimension.InternalName);
                        ExtensionSharedDimension exd = FindDimension(xmlaDimension.InternalName);
                        if (exd == null)
                        {
                            exd = ExtensionSharedDimension.CreateInstance();
                            sharedDimensions.Add(exd);
                            exd.InternalName = xd.InternalName;
                            exd.Name = xd.Name;
                            exd.DimensionType = xd.DimensionType;
                            exd.DisplayName = xd.DisplayName;
                            // UI strings have the form "cube: dimension", such as "Sales:
                            // Customer", plus a display-name variant. The else branch builds the
                            // same string to avoid listing a cube twice.
                            exd.CubeUIInformation.Add(string.Format("{0}: {1}", xc.Name, xd.Name));
                            exd.CubeUIDisplayInformation.Add(string.Format("{0}: {1}", xc.DisplayName, xd.DisplayName));
                            exd.InMemoryTableModifier = xd.InMemoryTableModifier;
                            exd.InMemoryDisplayFolderModifier = xd.InMemoryDisplayFolderModifier;

                            foreach (XmlaAttribute xa in xd.Attributes)
                            {
                                ExtensionAttribute attribute = new ExtensionAttribute();

                                exd.Attributes.Add(attribute);
                                attribute.Name = xa.Name;
                                attribute.DisplayName = xa.DisplayName;
                                attribute.Visible = xa.Visible;
                                attribute.UsageType = xa.Usage;
                                if (xa.DisplayFolder != null)
                                {
                                    attribute.DisplayFolder = new ExtensionDisplayFolder(xa.DisplayFolder.Name, xa.DisplayFolder.DisplayName);
                                    attribute.DisplayFolder.Origin = ExtensionOrigin.AutoCreated;
                                }
                                // Each key column is traced from its DSV destination name to the
                                // DSV table. It then goes through the transfer model to the ERP
                                // table and column, keyed by the DSV table's DBTableName. table
                                // and column come back null for data that is not transferred from
                                // the ERP source.
                                foreach (XmlaAttributeSource xas in xa.KeyColumns)
                                {
                                    DSVTable dt = DSVModelRepository.Instance.FindTableFromDestination(xas.SourceTableName);
                                    ErpTable table = TransferModelService.Instance.FindSourceTable(dt.DBTableName);
                                    ErpColumn column = TransferModelService.Instance.FindSourceColumn(dt.DBTableName, xas.SourceColumnName);
                                    // Only the first key column sets the attribute's table, and
                                    // later key columns of the same attribute reuse it.
                                    // IsExtendable is true only when an ERP source table was
                                    // found.
                                    if (attribute.SpecificExtensionTable == null)
                                    {
                                        ExtensionTable et = new ExtensionTable();
                                        et.DSVTable = dt;
                                        et.ErpSourceTable = table;
                                        et.IsExtendable = (table != null);
                                        et.LogicalName = dt.DSVName;
                                        et.TableState = ExternalTableState.Internal;
                                        et.Type = ExtensionType.Base;
                                        attribute.SpecificExtensionTable = et;
                                    }
                                    // && binds tighter than ||, so this reads: (template set and
                                    // its name differs from the column) or column found or no
                                    // template. A key column is left out only when a template
                                    // exists, the column carries the template's name and no ERP
                                    // column backs it. Example with template Company: key Company
                                    // without an ERP column is dropped, while key OrderNo without
                                    // one is kept with ErpColumn unset.
                                    if ((addCompanyModifier.GetCompanyColumnTemplate() != null) &&
                                        (addCompanyModifier.GetCompanyColumnTemplate().Name != xas.SourceColumnName) ||
                                        ((column != null) || (addCompanyModifier.GetCompanyColumnTemplate() == null)))
                                    {
                                        ExtensionColumn ec = new ExtensionColumn();
                                        ec.Name = xas.SourceColumnName;
                                        if (table != null && (column != null))
                                        {
                                            ec.ErpColumn = column;
                                        }
                                        attribute.Columns.Add(ec);
                                        ExtensionAttributeSource eas = new ExtensionAttributeSource();
                                        eas.Table = table;
                                        eas.Column = column;
                                        eas.TableName = xas.SourceTableName;
                                        eas.ColumnName = xas.SourceColumnName;
                                        attribute.Keys.Add(eas);
                                    }
                                }
                            }
                            // Every XMLA hierarchy is copied as selected, Base and AutoCreated.
                            foreach (XmlaHierarchy xh in xd.Hierarchies)
                            {
                                ExtensionHierarchy hierarchy = new ExtensionHierarchy();
                                exd.Hierarchies.Add(hierarchy);
                                hierarchy.Name = xh.Name;
                                hierarchy.DisplayName = xh.DisplayName;
                                hierarchy.Selected = true;
                                hierarchy.Type = ExtensionType.Base;
                                hierarchy.Origin = ExtensionOrigin.AutoCreated;
                            }
                            // Only the first cube's business area is added here; each later cube
                            // adds its own in the else branch.
                            exd.BusinessAreas.Add(xc.BusinessArea);

                            // keytable is the table of the dimension's key attribute and becomes
                            // the source table of every join built below.
                            ExtensionTable keytable = exd.FindKeyExtensionSelectedAttribute().SpecificExtensionTable;

                            // For each non-key attribute whose first key column comes from a table
                            // other than the key table, this looks for a join from the key table
                            // to that table. It tries a direct relationship first and then a path
                            // through one middle table. KeyColumns[0] is read, so each such
                            // attribute needs at least one key column.
                            foreach (XmlaAttribute xa in XmlaModelService.Instance.FindDimensionFromInternalName(xd.InternalName).Attributes)
                            {

                                if (xa.Usage != UsageType.Key && keytable.LogicalName != xa.KeyColumns[0].SourceTableName)
                                {
                                    ExtensionJoin extensionJoin = ExtensionJoin.CreateInstance();

                                    extensionJoin.SourceTable = keytable;

                                    string othertablename = xa.KeyColumns[0].SourceTableName;
                                    // The other table is described from the DSV model and is
                                    // extendable only when the transfer model reports it as
                                    // transferred. No join is made at all when it has no ERP
                                    // source table.
                                    DSVTable otherDSVTable = DSVModelService.Instance.FindTableFromLogicalName(othertablename);
                                    ExtensionTable otherTable = new ExtensionTable();
                                    bool found = true;
                                    otherTable.DSVTable = otherDSVTable;
                                    otherTable.Type = ExtensionType.Base;
                                    otherTable.IsExtendable = TransferModelService.Instance.IsTableTransferred(otherTable.DSVTable.DBTableName);
                                    otherTable.LogicalName = otherDSVTable.FriendlyName;
                                    otherTable.ErpSourceTable = TransferModelService.Instance.FindSourceTable(otherTable.DSVTable.DBTableName);
                                    if (otherTable.ErpSourceTable != null)
                                    {
                                        // With a direct relationship, found takes
                                        // CreateExtensionJoin's result, so the join is added below
                                        // only when every key column resolved.
                                        DSVRelationship relationship = DSVModelService.Instance.FindRelationship(keytable.DSVTable.DSVName, otherTable.DSVTable.DSVName);
                                        if (relationship != null)
                                        {
                                            found = CreateExtensionJoin(relationship, extensionJoin, addCompanyModifier, keytable, otherTable);
                                        }
                                        else
                                        {
                                            // Without a direct relationship, found stays false so
                                            // the direct join is never added. Instead a two-step
                                            // path is tried through the source table of the
                                            // second-level relationship. Example: key table
                                            // Customer, attribute table Region, middle table
                                            // Country adds a Country-to-Region join and a
                                            // Customer-to-Country join, each only if its keys
                                            // resolved.
                                            found = false;
                                            DSVRelationship relationship2level = DSVModelService.Instance.FindSecondLevelRelationship(keytable.DSVTable.DSVName, otherTable.DSVTable.DSVName);
                                            if (relationship2level != null)
                                            {
                                                ExtensionTable middelTable = new ExtensionTable();
                                                middelTable.DSVTable = DSVModelService.Instance.FindTableFromLogicalName(relationship2level.SourceTable);
                                                middelTable.Type = ExtensionType.Base;
                                                middelTable.IsExtendable = TransferModelService.Instance.IsTableTransferred(middelTable.DSVTable.DBTableName);
                                                middelTable.LogicalName = middelTable.DSVTable.FriendlyName;
                                                middelTable.ErpSourceTable = TransferModelService.Instance.FindSourceTable(middelTable.DSVTable.DBTableName);
                                                if (middelTable.ErpSourceTable != null)
                                                {
                                                    ExtensionJoin extensionJoin2 = ExtensionJoin.CreateInstance();

                                                    // CreateExtensionJoin fills the join's columns; the
                                                    // endpoint tables are set only when all keys
                                                    // resolved.
                                                    if (CreateExtensionJoin(relationship2level, extensionJoin2, addCompanyModifier, middelTable, otherTable))
                                                    {
                                                        extensionJoin2.SourceTable = middelTable;
                                                        extensionJoin2.DestinationTable = otherTable;

                                                        if (!exd.Relations.Contains(extensionJoin2))
                                                        {
                                                            exd.Relations.Add(extensionJoin2);
                                                        }

                                                        if (!exd.Relations.Contains(extensionJoin2))
                                                        {
                                                            exd.Relations.Add(extensionJoin2);
                                                        }

                                                        // The first step, key table to middle table, needs
                                                        // its own direct relationship; without one, only the
                                                        // middle-to-other join is kept.
                                                        DSVRelationship relationship2 = DSVModelService.Instance.FindRelationship(keytable.DSVTable.DSVName, middelTable.DSVTable.DSVName);
                                                        if (relationship2 != null)
                                                        {
                                                            ExtensionJoin extensionJoin3 = ExtensionJoin.CreateInstance();
                                                            if (CreateExtensionJoin(relationship2, extensionJoin3, addCompanyModifier, keytable, middelTable))
                                                            {
                                                                extensionJoin3.SourceTable = keytable;
                                                                extensionJoin3.DestinationTable = middelTable;
                                                                if (!exd.Relations.Contains(extensionJoin3))
                                                                {
                                                                    exd.Relations.Add(extensionJoin3);
                                                                }
                                                                if (!exd.Relations.Contains(extensionJoin3))
                                                                {
                                                                    exd.Relations.Add(extensionJoin3);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Reached only for a direct relationship whose keys all
                                        // resolved. The endpoints are set here because
                                        // CreateExtensionJoin only fills columns.
                                        if (found)
                                        {
                                            extensionJoin.DestinationTable = otherTable;
                                            extensionJoin.SourceTable = keytable;
                                            if (!exd.Relations.Contains(extensionJoin))
                                            {
                                                exd.Relations.Add(extensionJoin);
                                            }
                                            if (!exd.Relations.Contains(extensionJoin))
                                            {
                                                exd.Relations.Add(extensionJoin);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The dimension was already built by an earlier cube, so this cube's
                            // business area and UI strings are added, each only once.
                            ExtensionSharedDimension sharedExtensionDimension = FindDimension(xmlaDimension.InternalName);
                            if (!sharedExtensionDimension.BusinessAreas.Contains(xc.BusinessArea))
                            {
                                sharedExtensionDimension.BusinessAreas.Add(xc.BusinessArea);
                            }
                            string cubeDisplayInfo = string.Format("{0}: {1}", xc.Name, sharedExtensionDimension.Name);
                            if (!sharedExtensionDimension.CubeUIInformation.Contains(cubeDisplayInfo))
                            {
                                sharedExtensionDimension.CubeUIInformation.Add(string.Format("{0}: {1}", xc.Name, sharedExtensionDimension.Name));
                                sharedExtensionDimension.CubeUIDisplayInformation.Add(string.Format("{0}: {1}", xc.DisplayName, sharedExtensionDimension.DisplayName));
                            }
                        }

                        // Each visible XMLA dimension also becomes a cube dimension pointing at
                        // the shared one (exd, from either branch). The name check keeps a cube
                        // from holding two dimensions with the same Name.
                        ExtensionCubeDimension extensionCubeDimension = ExtensionCubeDimension.CreateInstance();

                        extensionCubeDimension.Name = xmlaDimension.Name;
                        extensionCubeDimension.DisplayName = xmlaDimension.DisplayName;
                        extensionCubeDimension.SharedDimension = exd;
                        extensionCubeDimension.DimensionOrigin = ExtensionOrigin.AutoCreated;
                        if (cube.FindDimension(extensionCubeDimension.Name) == null)
                        {
                            cube.Dimensions.Add(extensionCubeDimension);
                        }
                    }
                }

                // One fact table per measure group name, so groups that share a name share one
                // fact table.
                foreach (XmlaMeasureGroup measureGroup in xc.MeasureGroups)
                {
                    ExtensionTable factTable = cube.FactTables.Where(x => x.LogicalName == measureGroup.Name).FirstOrDefault();

                    if (factTable == null)
                    {
                        factTable = new ExtensionTable();
                        factTable.LogicalName = measureGroup.Name;
                        if (cube.FactTables.Find(x => x.LogicalName == measureGroup.Name) == null)
                        {
                            cube.FactTables.Add(factTable);
                        }
                        // The table is extendable and linked to a DSV table only when the transfer
                        // model finds an ERP source for the group's DbFactTable; otherwise
                        // DSVTable is null.
                        factTable.ErpSourceTable = TransferModelService.Instance.FindSourceTable(measureGroup.DbFactTable);
                        if (factTable.ErpSourceTable != null)
                        {
                            factTable.IsExtendable = true;
                        }
                        else
                        {
                            factTable.IsExtendable = false;
                        }
                        if (factTable.ErpSourceTable != null)
                        {
                            factTable.DSVTable = DSVModelService.Instance.FindTableFromLogicalName(measureGroup.LogicalFactTableName);
                        }
                        else
                        {
                            factTable.DSVTable = null;
                        }
                        factTable.TableState = ExternalTableState.Internal;
                        factTable.Type = ExtensionType.Base;
                    }

                    // Every measure of the group goes into the cube's StandardMeasures. A display
                    // folder becomes a new AutoCreated folder object with the same name and
                    // display name.
                    foreach (XmlaMeasure xm in measureGroup.Measures)
                    {
                        ExtensionMeasure measure = ExtensionMeasure.CreateInstance(xm.SourceTableId);
                        cube.StandardMeasures.Add(measure);
                        measure.DataType = xm.DataType;
                        measure.FormatString = xm.FormatString;
                        measure.Id = xm.Id;
                        measure.Name = xm.Name;
                        measure.DisplayName = xm.DisplayName;
                        measure.SourceColumnId = xm.SourceColumnId;
                        measure.SourceColumnMode = xm.SourceColumnMode;
                        measure.SourceDataType = xm.SourceDataType;
                        measure.Visible = xm.Visible;
                        if (xm.DisplayFolder != null)
                        {
                            measure.DisplayFolder = new ExtensionDisplayFolder(xm.DisplayFolder.Name, xm.DisplayFolder.DisplayName);
                            measure.DisplayFolder.Origin = ExtensionOrigin.AutoCreated;
                        }
                    }
                }

                // Calculations are copied by name, display name, visibility and display folder
                // only.
                foreach (var xmlaCalculation in xc.Calculations)
                {
                    ExtensionCalculation calc = new ExtensionCalculation();
                    calc.Name = xmlaCalculation.Name;
                    calc.DisplayName = xmlaCalculation.DisplayName;
                    calc.Visible = xmlaCalculation.Visible;
                    if (xmlaCalculation.DisplayFolder != null)
                    {
                        calc.DisplayFolder = new ExtensionDisplayFolder(xmlaCalculation.DisplayFolder.Name, xmlaCalculation.DisplayFolder.DisplayName);
                        calc.DisplayFolder.Origin = ExtensionOrigin.AutoCreated;
                    }

                    cube.Calculations.Add(calc);
                }
            }

            // Registers each datasource node of type mssql or excel in dataSources. name and type
            // are read through the XML attribute indexer, which returns null for a missing
            // attribute, so a node without them throws at .Value instead of producing an
            // ErrorObject. A node of any other type registers nothing and leaves dataSource null.
            if (projectNode != null)
            {
                XmlNode datasourcesNode = projectNode.SelectSingleNode("datasources");
                if (datasourcesNode != null)
                {
                    foreach (XmlNode dataSourceNode in datasourcesNode.SelectNodes("datasource"))
                    {
                        ExtensionDataSource dataSource = null;
                        string name = dataSourceNode.Attributes["name"].Value.ToString();
                        if (dataSourceNode.Attributes["type"].Value.ToString() == "mssql")
                        {
                            ErpSqlServerDatabase database;
                            string server = dataSourceNode.Attributes["server"].Value.ToString();
                            string databaseName = dataSourceNode.Attributes["database"].Value.ToString();
                            // The flag must be exactly the string True. Any other value, including
                            // true, selects a SQL login read from username and encryptedpassword.
                            if (dataSourceNode.Attributes["integratedsecurity"].Value.ToString() == "True")
                            {
                                database = new ErpSqlServerDatabase(server, databaseName, true, "", "");
                            }
                            else
                            {
                                string username = dataSourceNode.Attributes["username"].Value.ToString();
                                // The password is kept encrypted in the project and is decrypted
                                // through GlobalsRegistry.DecryptString just before the connection
                                // object is built.
                                string password = GlobalsRegistry.DecryptString(dataSourceNode.Attributes["encryptedpassword"].Value.ToString());
                                database = new ErpSqlServerDatabase(server, databaseName, false, username, password);
                            }
                            string testMessage = "";
                            // The connection is tested before the source is registered. A failure
                            // aborts the refresh with the data source's name, and testMessage is
                            // not passed on.
                            if (database.TestConnection(out testMessage))
                            {
                                dataSource = new ExtensionDataSource(name, database);
                                dataSources.Add(dataSource);
                            } else
                            {
                                return new Utilities.ErrorObject(Translator.TranslateUI("QueryDataSourceError") + ": " + name);
                            }
                        }
                        else
                            if (dataSourceNode.Attributes["type"].Value.ToString() == "excel")
                            {
                                ErpExcelFileDatabase database;
                                string fileName = dataSourceNode.Attributes["filename"].Value.ToString();
                                // The workbook file must exist at the stored path.
                                // firstrowcolumnnames is optional and defaults to true. Any
                                // exception while opening the file becomes an ErrorObject naming
                                // the data source.
                                if (!File.Exists(fileName))
                                {
                                    return new Utilities.ErrorObject(Translator.TranslateUI("excelDataSourceError") + ": " + name + "\n" + Translator.TranslateUI("excelFileDoesNotExist") + ": " + fileName);
                                }
                                bool firstRowColumnsNames;
                                if (dataSourceNode.Attributes["firstrowcolumnnames"] != null)
                                {
                                    firstRowColumnsNames = (dataSourceNode.Attributes["firstrowcolumnnames"].Value.ToString() == "True");
                                }
                                else
                                {
                                    firstRowColumnsNames = true;
                                }

                                try
                                {
                                    database = new ErpExcelFileDatabase(fileName, firstRowColumnsNames);
                                }
                                catch (Exception)
                                {
                                    return new Utilities.ErrorObject(Translator.TranslateUI("excelDataSourceError") + ": " + name);
                                }
                                dataSource = new ExtensionDataSource(name, database);
                                dataSources.Add(dataSource);
                            }

                        // Source mappings attach to the data source just registered. Enum.Parse is
                        // case-sensitive here and throws on an unknown type name. Every mapping's
                        // table must exist in the data source. OneCompany mappings also need a
                        // known company, and ColumnWithCompanyName mappings need the value to be a
                        // column of that table. Other types get no further check.
                        XmlNode mappingsNode = dataSourceNode.SelectSingleNode("sourcemappings");
                        if (mappingsNode != null)
                        {
                            foreach (XmlNode mappingNode in mappingsNode.SelectNodes("sourcemapping"))
                            {
                                DataSourceTableMappingType type = (DataSourceTableMappingType)Enum.Parse(typeof(DataSourceTableMappingType), mappingNode.Attributes["type"].Value);
                                string tableName = mappingNode.Attributes["table"].Value;
                                string tableValue = mappingNode.Attributes["value"].Value;

                                // ReadTable runs against the source's own database, so the table
                                // name must be the one that source uses.
                                if (dataSource.ErpDatabase.ReadTable(tableName) == null)
                                {
                                    return new Utilities.ErrorObject(Translator.TranslateUI("dataSourceFormHeader") + ": " + name + "\n" + Translator.TranslateUI("ErrorInvalidErpTable") + ": " + tableName);
                                }
                                if (type == DataSourceTableMappingType.OneCompany)
                                {
                                    if (CompanyRegistry.Instance.FindCompany(tableValue) == null)
                                    {
                                        return new Utilities.ErrorObject(Translator.TranslateUI("dataSourceFormHeader") + ": " + name + "\n" + Translator.TranslateUI("companyNotFound") + ": " + tableValue);
                                    }
                                } else
                                {
                                    if (type == DataSourceTableMappingType.ColumnWithCompanyName)
                                    {
                                        if (!dataSource.ErpDatabase.ReadTable(tableName).ColumnExist(tableValue))
                                        {
                                            return new Utilities.ErrorObject(Translator.TranslateUI("dataSourceFormHeader") + ": " + name + "\n" + Translator.TranslateUI("table") + ": " + tableName + "\n" + Translator.TranslateUI("columnNotFound") + ": " + tableValue);
                                        }                                        
                                    }
                                }
                                dataSource.AddSourceMapping(type, tableName, tableValue);
                            }
                        }
                    }
                }
            }

            // Adds user-defined columns from calccolumns to ERP tables, per erptable node: first
            // the denormalized columns, then the calculated ones. A table in a named data source
            // is read under the name as given; a main-database table is read under the first
            // company's qualified name. Columns added to main-database tables are the ones
            // ResetRepository removes on the next refresh.
            if (projectNode != null)
            {
                XmlNode calcColumnsNode = projectNode.SelectSingleNode("calccolumns");
                if (calcColumnsNode != null)
                {
                    foreach (XmlNode node in calcColumnsNode.SelectNodes("erptable"))
                    {
                        ErpTable table = null;
                        ExtensionDataSource dataSource = null;
                        string tableName = node.Attributes["name"].Value.ToString();
                        string qualifiedTableName = tableName;
                        XmlAttribute dsAttribute = node.Attributes["datasource"];
                        if (dsAttribute != null)
                        {
                            // Data sources were registered above, so a name unknown here is
                            // reported as dataSourceNotFound.
                            dataSource = SDEModelRepository.Instance.GetDataSourceByName(dsAttribute.Value.ToString());
                            if (dataSource != null)
                            {
                                table = dataSource.ErpDatabase.ReadTable(qualifiedTableName);
                            } else
                            {
                                return new Utilities.ErrorObject(Translator.TranslateUI("dataSourceNotFound") + ": " + dsAttribute.Value.ToString());
                            }

                        } else {
                            qualifiedTableName = CompanyRegistry.Instance.Companies[0].MakeQualifiedName(tableName);
                            table = CompanyRegistry.Instance.Companies[0].ErpDatabase.ReadTable(qualifiedTableName);
                        }
                        if (table != null)
                        {
                            foreach (XmlNode colNode in node.SelectNodes("denormcolumn"))
                            {
                                // A denormalized column takes its value from a column of another
                                // table (fromtable, fromcolumn), matched through the relation
                                // pairs and combined with the parsed function. Function and
                                // operator names are parsed ignoring case. The new name must not
                                // clash with a column the target table already has.
                                ErpDenormalizedColumn column = new ErpDenormalizedColumn();
                                column.FromTable = new ExtensionTable();
                                column.FromColumn = new ExtensionColumn();
                                column.Name = colNode.Attributes["name"].Value.ToString();
                                if (table.ColumnExist(column.Name))
                                {
                                    return new Utilities.ErrorObject(Translator.TranslateUI("userDefinedColumnNameAlreadyExists") + ": " + column.Name);
                                }
                                column.Function = (ErpDenormalizationFunction)Enum.Parse(typeof(ErpDenormalizationFunction), colNode.Attributes["function"].Value.ToString(), true);
                                XmlAttribute ds2Attribute = colNode.Attributes["datasource"];
                                string fromTableName = colNode.Attributes["fromtable"].Value.ToString();
                                string qualifiedFromTableName = fromTableName;

                                ErpTable fromErpTable = null;
                                ExtensionDataSource fromDataSource = null;
                                // The from-table is resolved like the target table, as given in a
                                // named data source or qualified in the main database. Its data
                                // source is also stored on FromTable for the type check below.
                                if (ds2Attribute != null)
                                {
                                    fromDataSource = SDEModelRepository.Instance.GetDataSourceByName(ds2Attribute.Value.ToString());
                                    if (fromDataSource != null)
                                    {
                                        column.FromTable.DataSource = fromDataSource;
                                        fromErpTable = fromDataSource.ErpDatabase.ReadTable(qualifiedFromTableName);
                                    }
                                    else
                                    {
                                        return new Utilities.ErrorObject(Translator.TranslateUI("dataSourceNotFound") + ": " + ds2Attribute.Value.ToString());
                                    }
                                } else
                                {
                                    qualifiedFromTableName = CompanyRegistry.Instance.Companies[0].MakeQualifiedName(fromTableName);
                                    fromErpTable = CompanyRegistry.Instance.Companies[0].ErpDatabase.ReadTable(qualifiedFromTableName);
                                }
                                if (fromErpTable != null)
                                {
                                    column.FromTable.ErpSourceTable = fromErpTable;
                                    ErpColumn fromCol = fromErpTable.FindColumn(colNode.Attributes["fromcolumn"].Value.ToString());

                                    if (fromCol != null)
                                    {
                                        column.FromColumn.ErpColumn = fromCol;
                                        // Each relation pairs a column of the target table (to)
                                        // with a column of the from-table (from) and an operator.
                                        // A missing column on either side aborts with table.column
                                        // in the message.
                                        foreach (XmlNode linkNode in colNode.SelectNodes("relationcolumns/relation"))
                                        {
                                            ExtensionColumn toCol = new ExtensionColumn();
                                            toCol.ErpColumn = table.FindColumn(linkNode.Attributes["to"].Value.ToString());

                                            ExtensionColumn fromCol3 = new ExtensionColumn();
                                            fromCol3.ErpColumn = fromErpTable.FindColumn(linkNode.Attributes["from"].Value.ToString());
                                            ErpDenormalizationOperator oper = (ErpDenormalizationOperator)Enum.Parse(typeof(ErpDenormalizationOperator), linkNode.Attributes["operator"].Value.ToString(), true);

                                            if (toCol.ErpColumn == null)
                                            {
                                                string errorMessage = Translator.TranslateUI("columnNotFound");
                                                errorMessage += ": " + table.Name + "." + linkNode.Attributes["to"].Value.ToString();
                                                return new Utilities.ErrorObject(errorMessage);
                                            }

                                            if (fromCol3.ErpColumn == null)
                                            {
                                                string errorMessage = Translator.TranslateUI("columnNotFound");
                                                errorMessage += ": " + fromErpTable.Name + "." + linkNode.Attributes["from"].Value.ToString();
                                                return new Utilities.ErrorObject(errorMessage);
                                            }

                                            column.KeyPairs.Add(new ErpDenormalizationKeyPair(toCol, fromCol3, oper));
                                        }
                                    } else
                                    {
                                        string errorMessage = Translator.TranslateUI("columnNotFound");
                                        errorMessage += ": " + fromErpTable.Name + "." + colNode.Attributes["fromcolumn"].Value.ToString();
                                        return new Utilities.ErrorObject(errorMessage);
                                    }
                                } else
                                {
                                    return new Utilities.ErrorObject(Translator.TranslateUI("ErrorInvalidErpTable") + ": " + fromTableName);
                                }
                                // The data type is worked out against the from-table and its data
                                // source, not the target table. Only a column with a known type is
                                // added.
                                if (GetCalculatedColumnDataType(column.FromTable.DataSource, fromErpTable, (ErpDenormalizedColumn)column))
                                {
                                    table.Columns.Add(column);
                                }
                                else
                                {
                                    return new Utilities.ErrorObject(Translator.TranslateUI("invalidDatatypeForAttribute") + ": " + column.Name);
                                }
                            }
                            // A calculated column is an expression over columns of the same table,
                            // listed under sourcecolumns. Every listed column must exist, and the
                            // first missing one is reported. The data type is worked out against
                            // the target table and its data source.
                            foreach (XmlNode colNode in node.SelectNodes("calccolumn"))
                            {
                                ErpCalculatedColumn column = new ErpCalculatedColumn();

                                column.Name = colNode.Attributes["name"].Value.ToString();
                                if (table.ColumnExist(column.Name))
                                {
                                    return new Utilities.ErrorObject(Translator.TranslateUI("userDefinedColumnNameAlreadyExists") + ": " + column.Name);
                                }
                                column.Expression = colNode.Attributes["expression"].Value.ToString();
                                XmlNodeList columnNodes = colNode.SelectSingleNode("sourcecolumns").SelectNodes("sourcecolumn");
                                bool foundAllColumns = true;
                                string errorColName = "";
                                foreach (XmlNode c in columnNodes)
                                {
                                    string cname = c.Attributes["name"].Value.ToString();
                                    if (!table.ColumnExist(cname))
                                    {
                                        foundAllColumns = false;
                                        errorColName = cname;
                                        break;
                                    }

                                    ExtensionColumn fromCol = new ExtensionColumn();
                                    fromCol.ErpColumn = table.FindColumn(cname);
                                    column.Columns.Add(fromCol);
                                }
                                if (!foundAllColumns)
                                {
                                    return new Utilities.ErrorObject(Translator.TranslateUI("columnNotFound") + ": " + errorColName);
                                }
                                if (GetCalculatedColumnDataType(dataSource, table, (ErpCalculatedColumn)column))
                                {
                                    table.Columns.Add(column);
                                }
                                else
                                {
                                    return new Utilities.ErrorObject(Translator.TranslateUI("invalidDatatypeForAttribute") + ": " + column.Name);
                                }
                            }
                        } else 
                        {
                            return new Utilities.ErrorObject(Translator.TranslateUI("ErrorInvalidErpTable") + ": " + tableName);
                        }
                    }
                }
            }

            // Adds user-created fact tables from the project, comparing Origin with the exact
            // string UserCreated. A missing cube is created only when the project defines it as
            // UserCreated, and it gets the user-defined business area. Fact tables whose cube
            // can't be found or created are skipped without an error.
            foreach (ProjectFactTable pf in ProjectModelRepository.Instance.FactTables)
            {
                if (pf.Origin == "UserCreated")
                {
                    ExtensionCube cube = SDEModelRepository.Instance.FindCube(pf.Cube);

                    if (cube == null)
                    {
                        ProjectCube projectCube = ProjectModelRepository.Instance.GetCube(pf.Cube);
                        if (projectCube != null)
                        {
                            if (projectCube.Origin == ExtensionCubeOrigin.UserCreated)
                            {
                                cube = ExtensionCube.CreateInstance();
                                cube.ExtensionCubeOrigion = projectCube.Origin;
                                cube.Name = projectCube.Name;
                                cube.DisplayName = projectCube.DisplayName;
                                cube.BusinessArea = BusinessAreasRegistry.Instance.UserDefinedBusinessArea;
                                // Instance.Cubes is this object's extensionCubes list, so FindCube
                                // sees the new cube from here on.
                                Instance.Cubes.Add(cube);
                            }
                        }
                    }

                    if (cube != null)
                    {
                        ExtensionDataSource dataSource = null;
                        string tableName = pf.ERPTableName;
                        string qualifiedTableName = tableName;
                        if (pf.DataSource != null)
                        {
                            dataSource = SDEModelRepository.Instance.GetDataSourceByName(pf.DataSource);
                            if (dataSource == null)
                            {
                                return new Utilities.ErrorObject(Translator.TranslateUI("dataSourceFormHeader") + ": " + pf.DataSource);
                            }
                        } else
                        {
                            // No data source means the main database. The table name is qualified
                            // only for NAV data on an ErpNAVSQLServerDatabase; otherwise it is
                            // used as given.
                            dataSource = mainDataSource;
                            if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData &&  (dataSource.ErpDatabase is ErpNAVSQLServerDatabase))
                            {
                                qualifiedTableName = CompanyRegistry.Instance.Companies[0].MakeQualifiedName(pf.ERPTableName);
                            }
                        }
                        // An existing fact table with this logical name and data source is kept as
                        // it is, so the project's values do not override it.
                        ExtensionTable extensionFactTable = cube.FindExtensionFactTableByLogicalName(pf.ERPTableName, dataSource);
                        if (extensionFactTable == null)
                        {
                            if (dataSource.ErpDatabase.ReadTable(qualifiedTableName) != null)
                            {
                                extensionFactTable = new ExtensionTable();
                                extensionFactTable.ErpSourceTable = dataSource.ErpDatabase.ReadTable(qualifiedTableName);
                                // Type, state and origin are parsed from project strings ignoring
                                // case, and an unknown name throws. DataSource is set to null for
                                // the main database, following the model's convention.
                                extensionFactTable.Type = (ExtensionType)Enum.Parse(typeof(ExtensionType), pf.Type, true);
                                extensionFactTable.TableState = (ExternalTableState)Enum.Parse(typeof(ExternalTableState), pf.State, true);
                                extensionFactTable.Origin = (ExtensionOrigin)Enum.Parse(typeof(ExtensionOrigin), pf.Origin, true);
                                extensionFactTable.LogicalName = pf.LogicalName;
                                extensionFactTable.IsExtendable = true;
                                extensionFactTable.DataSource = (dataSource == mainDataSource) ? null : dataSource;
                                // This check uses the ERP table's LogicalName and the stored
                                // DataSource rather than the project's table name.
                                if (cube.FindExtensionFactTableByLogicalName(extensionFactTable.ErpSourceTable.LogicalName, extensionFactTable.DataSource) == null)
                                {
                                    cube.FactTables.Add(extensionFactTable);
                                }
                            }
                            else
                            {
                                return new Utilities.ErrorObject(Translator.TranslateUI("dataSourceFormHeader") + ": " + dataSource.Name + "\n" + Translator.TranslateUI("ErrorInvalidErpTable") + ": " + qualifiedTableName);
                            }
                        }

                    }
                }
            }

            // User-created display folders from the project. They are kept in this local list, not
            // in UserSessionNewDisplayFolders, and are used only as a fallback when attributes and
            // hierarchies below name a folder the repository doesn't know.
            List<ExtensionDisplayFolder> createdDisplayFolders = new List<ExtensionDisplayFolder>();
            if (projectNode != null)
            {
                foreach (XmlNode node in projectNode.SelectNodes("displayfolders/displayfolder"))
                {
                    ExtensionDisplayFolder displayFolder = new ExtensionDisplayFolder(node.Attributes["name"].Value, node.Attributes["displayname"].Value);
                    displayFolder.Origin = ExtensionOrigin.UserCreated;
                    createdDisplayFolders.Add(displayFolder);
                }
            }

            // Merges project dimensions into the model. A project dimension whose Name matches a
            // shared dimension enriches it in place, a user-added one builds a new dimension, and
            // any other is skipped. timeAdded is reset per dimension and set whenever a new
            // dimension is built. Only then is the dimension appended at the end, so an existing
            // dimension is not listed twice.
            bool timeAdded = false;
            foreach (ProjectDimension pd in ProjectModelRepository.Instance.Dimensions)
            {
                bool addDimension = true;
                timeAdded = false;

                // The lookup goes by Name, so an XMLA dimension is enriched when its Name equals
                // the project dimension's name.
                ExtensionSharedDimension ed = FindDimensionFromName(pd.Name);

                if ((ed != null) || (pd.UserAdded))
                {
                    if (pd.UserAdded)
                    {
                        // A user-added time dimension takes the attributes, hierarchies and
                        // business areas of the first auto-created time dimension; without such a
                        // dimension the refresh fails.
                        if (pd.IsTime)
                        {
                            ExtensionSharedDimension standardDimension = GetStandardSharedTimeDimension();
                            if (standardDimension == null)
                            {
                                return new Utilities.ErrorObject(Translator.TranslateUI("summaryHeading") + ": " + pd.Name);
                            }
                            timeAdded = true;

                            ed = ExtensionSharedDimension.CreateInstance();
                            ed.DimensionOrigin = (pd.UserAdded) ? ExtensionOrigin.UserCreated : ExtensionOrigin.AutoCreated;
                            ed.DimensionType = BIADimensionType.Time;
                            ed.Attributes = standardDimension.Attributes;
                            ed.Hierarchies = standardDimension.Hierarchies;
                            ed.BusinessAreas = standardDimension.BusinessAreas;
                            ed.Name = pd.Name;
                            ed.DisplayName = pd.DisplayName;
                            ed.InternalName = pd.Name;
                        }
                        else
                        {
                            timeAdded = true;

                            ed = ExtensionSharedDimension.CreateInstance();
                            ed.DimensionOrigin = (pd.UserAdded) ? ExtensionOrigin.UserCreated : ExtensionOrigin.AutoCreated;
                            ed.DimensionType = BIADimensionType.Regular;
                            ed.Name = pd.Name;
                            ed.DisplayName = pd.DisplayName;
                            ed.InternalName = pd.Name;

                            // Build key attribute
                            ProjectAttribute pa = pd.GetKeyAttribute();
                            // A new regular dimension needs a key attribute, or the refresh fails.
                            // Its table is read as given from a named data source, or under the
                            // qualified name from the main database, and every listed column must
                            // exist.
                            if (pa != null)
                            {
                                // Attributes can be in external sources (i.e. another ERP database)
                                string qualifiedTablename = pa.ErpTableName;
                                ExtensionDataSource attributeDataSource = null;
                                ErpDatabase attributeDatabase;
                                ExtensionAttribute attribute = new ExtensionAttribute();
                                if (pa.DataSource != null)
                                {
                                    attributeDataSource = SDEModelRepository.Instance.GetDataSourceByName(pa.DataSource);
                                    if (attributeDataSource == null)
                                    {
                                        return new Utilities.ErrorObject(Translator.TranslateUI("dataSourceNotFound") + ": " + pa.DataSource);
                                    }
                                    attributeDatabase = attributeDataSource.ErpDatabase;
                                } else
                                {
                                    attributeDatabase = CompanyRegistry.Instance.Companies[0].ErpDatabase;
                                    qualifiedTablename = CompanyRegistry.Instance.Companies[0].MakeQualifiedName(pa.ErpTableName);
                                }

                                // When the table can't be read, the refresh fails with the
                                // dimension name and the table name.
                                attribute.Table = attributeDatabase.ReadTable(qualifiedTablename);
                                if (attribute.Table != null)
                                {
                                    foreach (ProjectAttributeColumn attributeColumn in pa.Columns)
                                    {
                                        ExtensionColumn ec = new ExtensionColumn();
                                        ec.Name = attributeColumn.Name;
                                        ec.ErpColumn = attribute.Table.FindColumn(attributeColumn.Name);
                                        if (ec.ErpColumn == null)
                                        {
                                            return new Utilities.ErrorObject(Translator.TranslateUI("table") + ": " + qualifiedTablename + "\n" + Translator.TranslateUI("columnNotFound") + ": " + attributeColumn.Name);
                                        }
                                        attribute.Columns.Add(ec);
                                    }

                                    attribute.Name = pa.Name;
                                    attribute.DisplayName = pa.DisplayName;
                                    attribute.UsageType = pa.Type;
                                    // A key-usage attribute ends up hidden whatever pa.Visible
                                    // says.
                                    attribute.Visible = attribute.UsageType != UsageType.Key && pa.Visible;
                                    attribute.ExtensionDimension = ed;
                                    attribute.Enums = pa.Enums;

                                    // The key table is External, Extended, extendable and
                                    // UserCreated. LogicalName takes the ERP table's name, which
                                    // for the main database is the qualified one, and DataSource
                                    // stays null for the main database.
                                    ExtensionTable table = new ExtensionTable();
                                    table.TableState = ExternalTableState.External;
                                    table.ErpSourceTable = attribute.Table;
                                    table.LogicalName = attribute.Table.Name;
                                    table.IsExtendable = true;
                                    table.Type = ExtensionType.Extended;
                                    table.Origin = ExtensionOrigin.UserCreated;
                                    table.DataSource = attributeDataSource;

                                    attribute.SpecificExtensionTable = table;

                                    // The key attribute goes into SelectedExtensionAttributes,
                                    // where the non-key attributes built below also go.
                                    ed.SelectedExtensionAttributes.Add(attribute);
                                }
                                else
                                {
                                    return new Utilities.ErrorObject(Translator.TranslateUI("summaryHeading") + ": " + pd.Name + "\n" + Translator.TranslateUI("table") + ": " + qualifiedTablename);
                                }
                            }
                            else
                            {
                                return new Utilities.ErrorObject(Translator.TranslateUI("summaryHeading") + ": " + pd.Name);
                            }
                        }
                    }

                    // Adds joins from the relations of the project dimension's table. Both
                    // endpoints must resolve and be readable, or the refresh fails. A relation is
                    // skipped when the dimension already has a join whose destination ERP table
                    // has this name; FindExtensionJoin ignores the data source in that test.
                    if (pd.Table != null)
                    {
                        foreach (ProjectRelation pr in pd.Table.Relations)
                        {
                            string sourceTableName = pr.SourceTable.Name;
                            string destinationTableName = pr.DestinationTable.Name;

                            ErpDatabase sourceTableDatabase;
                            if (pr.SourceTable.DataSource == null)                            
                            {
                                sourceTableName = CompanyRegistry.Instance.Companies[0].MakeQualifiedName(pr.SourceTable.Name);
                                sourceTableDatabase = CompanyRegistry.Instance.Companies[0].ErpDatabase;
                            } else
                            {
                                ExtensionDataSource sourceDataSource = SDEModelRepository.Instance.GetDataSourceByName(pr.SourceTable.DataSource);
                                if (sourceDataSource == null)
                                {
                                    return new Utilities.ErrorObject(Translator.TranslateUI("dataSourceNotFound") + ": " + pr.SourceTable.DataSource);
                                }
                                sourceTableDatabase = sourceDataSource.ErpDatabase;
                            }

                            ErpDatabase destinationTableDatabase;
                            if (pr.DestinationTable.DataSource == null)
                            {
                                destinationTableName = CompanyRegistry.Instance.Companies[0].MakeQualifiedName(pr.DestinationTable.Name);
                                destinationTableDatabase = CompanyRegistry.Instance.Companies[0].ErpDatabase;
                            } else
                            {
                                ExtensionDataSource destinationDataSource = SDEModelRepository.Instance.GetDataSourceByName(pr.DestinationTable.DataSource);
                                if (destinationDataSource == null)
                                {
                                    return new Utilities.ErrorObject(Translator.TranslateUI("dataSourceNotFound") + ": " + pr.DestinationTable.DataSource);
                                }
                                destinationTableDatabase = destinationDataSource.ErpDatabase;
                            }

                            ErpTable sourceErpTable = sourceTableDatabase.ReadTable(sourceTableName);
                            ErpTable destinationErpTable = destinationTableDatabase.ReadTable(destinationTableName);
                            if (sourceErpTable != null && (destinationErpTable != null))
                            {
                                ExtensionJoin externalLink = FindExtensionJoin(ed, destinationErpTable.Name);
                                if (externalLink == null)
                                {
                                    externalLink = ExtensionJoin.CreateInstance();
                                    externalLink.JoinOrigin = ExtensionOrigin.UserCreated;

                                    // Each endpoint reuses an extension table of any listed shared
                                    // dimension with the same ERP name and data source. A new
                                    // dimension is not in sharedDimensions until the end of its
                                    // loop, so its own tables aren't found here, and a new
                                    // External table is built instead.
                                    externalLink.DestinationTable = FindExtensionTable(destinationErpTable.Name, pr.DestinationTable.DataSource);
                                    externalLink.SourceTable = FindExtensionTable(sourceErpTable.Name, pr.SourceTable.DataSource);
                                    if (externalLink.DestinationTable == null)
                                    {
                                        externalLink.DestinationTable = ConvertExternalTableToExtensionTable(pr.DestinationTable);
                                        externalLink.DestinationTable.Origin = ExtensionOrigin.UserCreated;
                                    }
                                    if (externalLink.SourceTable == null)
                                    {
                                        externalLink.SourceTable = ConvertExternalTableToExtensionTable(pr.SourceTable);
                                        externalLink.SourceTable.Origin = ExtensionOrigin.UserCreated;
                                    }

                                    // Primary keys map to destination columns and foreign keys to
                                    // source columns, in project order. Each must exist in its
                                    // endpoint's ERP table.
                                    foreach (ProjectColumn c in pr.PrimaryKeys)
                                    {
                                        ExtensionColumn y = ConvertExternalColumnToExtensionColumn(c);
                                        externalLink.DestinationColumns.Add(y);
                                        ErpColumn z = externalLink.DestinationTable.ErpSourceTable.FindColumn(c.Name);
                                        if (z != null)
                                        {
                                            y.ErpColumn = z;
                                        } else
                                        {
                                            return new Utilities.ErrorObject(Translator.TranslateUI("summaryHeading") + ": " + pd.Name + "\n" + Translator.TranslateUI("table") + ": " + externalLink.DestinationTable.ErpSourceTable.Name + "\n" + Translator.TranslateUI("columnNotFound") + ": " + c.Name);
                                        }
                                    }
                                    foreach (ProjectColumn c in pr.ForeignKeys)
                                    {
                                        ExtensionColumn y = ConvertExternalColumnToExtensionColumn(c);
                                        externalLink.SourceColumns.Add(y);
                                        ErpColumn z = externalLink.SourceTable.ErpSourceTable.FindColumn(c.Name);
                                        if (z != null)
                                        {
                                            y.ErpColumn = z;
                                        } else
                                        {
                                            return new Utilities.ErrorObject(Translator.TranslateUI("summaryHeading") + ": " + pd.Name + "\n" + Translator.TranslateUI("table") + ": " + externalLink.SourceTable.ErpSourceTable.Name + "\n" + Translator.TranslateUI("columnNotFound") + ": " + c.Name);
                                        }
                                    }
                                    ed.Relations.Add(externalLink);
                                }
                            }
                            else
                            {
                                return new Utilities.ErrorObject(Translator.TranslateUI("summaryHeading") + ": " + pd.Name + "\n" + Translator.TranslateUI("table") + ": " + sourceTableName + "\n" + ": " + destinationTableName);
                            }
                        }
                    }

                    // Build other attributes
                    foreach (ProjectAttribute pa in pd.Attributes)
                    {
                        // Key attributes were handled above, so only non-key attributes are built
                        // here, appended after any the dimension already has.
                        if (pa.Type != UsageType.Key)
                        {
                            List<ExtensionColumn> columns = new List<ExtensionColumn>();
                            string qualifiedErpTableName = pa.ErpTableName;
                            // For the main database, the name is qualified and, when that table
                            // can be read, replaced by the ERP table's own Name so it matches how
                            // extension tables store it. The table must already be an endpoint of
                            // one of the dimension's joins or be its key table. The raw project
                            // name is tried as a fallback.
                            if (pa.DataSource == null)
                            {
                                qualifiedErpTableName = CompanyRegistry.Instance.Companies[0].MakeQualifiedName(pa.ErpTableName);
                                ErpTable pTable1 = CompanyRegistry.Instance.Companies[0].ErpDatabase.ReadTable(qualifiedErpTableName);
                                qualifiedErpTableName = (pTable1 != null) ? pTable1.Name : qualifiedErpTableName;
                            }
                            ExtensionTable pTable = FindExtensionTable(ed, qualifiedErpTableName, pa.DataSource);
                            if (pTable == null)
                            {
                                pTable = FindExtensionTable(ed, pa.ErpTableName, pa.DataSource);
                            }
                            if (pTable != null)
                            {
                                foreach (ProjectAttributeColumn attributeColumn in pa.Columns)
                                {
                                    // Every listed column must exist in the table. ec.Name stays
                                    // null, and the column is identified by ErpColumn alone.
                                    ErpColumn c = pTable.ErpSourceTable.FindColumn(attributeColumn.Name);
                                    if (c != null)
                                    {
                                        ExtensionColumn ec = new ExtensionColumn();
                                        ec.ErpColumn = c;
                                        ec.Name = null;
                                        columns.Add(ec);
                                    }
                                    else
                                    {
                                        return new Utilities.ErrorObject(Translator.TranslateUI("summaryHeading") + ": " + pd.Name + "\n" + Translator.TranslateUI("table") + ": " + pTable.ErpSourceTable.Name + "\n" + Translator.TranslateUI("columnNotFound") + ": " + attributeColumn.Name);
                                    }
                                }
                                ExtensionAttribute attribute = new ExtensionAttribute();
                                attribute.Table = pTable.ErpSourceTable;
                                attribute.Columns = columns;
                                attribute.Name = pa.Name;
                                attribute.DisplayName = pa.DisplayName;
                                attribute.UsageType = pa.Type;
                                attribute.Visible = attribute.UsageType != UsageType.Key && pa.Visible;
                                attribute.ExtensionDimension = ed;
                                attribute.SpecificExtensionTable = pTable;
                                attribute.Enums = pa.Enums;
                                attribute.Visible = pa.Visible;

                                // A named folder is looked up first among the repository's
                                // folders, ignoring case, then among the project's folders by
                                // exact name. Single throws for zero or several matches; the empty
                                // catch swallows that and leaves the attribute without a folder.
                                if (!string.IsNullOrEmpty(pa.DisplayFolder))
                                {
                                    attribute.DisplayFolder = SDEModelRepository.Instance.GetDisplayFolderByName(pa.DisplayFolder);
                                    if (attribute.DisplayFolder == null)
                                    {
                                        try
                                        {
                                            attribute.DisplayFolder = (createdDisplayFolders).Single(s => s.Name == pa.DisplayFolder);
                                        }
                                        catch { }
                                    }
                                }

                                // An order-by column that is missing from the table is dropped
                                // without an error.
                                if (pa.OrderByColumn != null)
                                {
                                    ErpColumn c = pTable.ErpSourceTable.FindColumn(pa.OrderByColumn.Name);
                                    if (c != null)
                                    {
                                        ExtensionColumn ec = new ExtensionColumn();
                                        ec.ErpColumn = c;
                                        ec.Name = null;
                                        attribute.OrderByColumn = ec;
                                    }
                                }

                                ed.SelectedExtensionAttributes.Add(attribute);
                            }
                            else
                            {
                                return new Utilities.ErrorObject(Translator.TranslateUI("summaryHeading") + ": " + pd.Name + "\n" + Translator.TranslateUI("table") + ": " + pa.ErpTableName);
                            }
                        }
                    }

                    // Build hierarchies
                    foreach (ProjectHierarchy ph in pd.Hierarchies)
                    {
                        // Project hierarchies are added as selected, Extended and UserCreated.
                        ExtensionHierarchy hierarchy = new ExtensionHierarchy();
                        hierarchy.Name = ph.Name;
                        hierarchy.DisplayName = ph.DisplayName;
                        hierarchy.Origin = ExtensionOrigin.UserCreated;
                        hierarchy.Type = ExtensionType.Extended;
                        hierarchy.Selected = true;

                        if (!string.IsNullOrEmpty(ph.DisplayFolder))
                        {
                            hierarchy.DisplayFolder = SDEModelRepository.Instance.GetDisplayFolderByName(ph.DisplayFolder);
                            if (hierarchy.DisplayFolder == null)
                            {
                                try
                                {
                                    hierarchy.DisplayFolder = (createdDisplayFolders).Single(s => s.Name == ph.DisplayFolder);
                                }
                                catch { }
                            }
                        }

                        // Each level must name an attribute the dimension knows, checked by
                        // AttributeExistsByNameAll, or the refresh fails with the hierarchy and
                        // level names.
                        foreach (string name in ph.Levels)
                        {
                            if (!ed.AttributeExistsByNameAll(name))
                            {
                                return new Utilities.ErrorObject(Translator.TranslateUI("hierarchy") + ": " + ph.Name + "\n" + Translator.TranslateUI("hierarchyLevel") + ": " + name);
                            }
                            hierarchy.Levels.Add(name);
                        }
                        ed.SelectedExtensionHierarchies.Add(hierarchy);
                    }
                    if (addDimension && timeAdded)
                    {
                        sharedDimensions.Add(ed);
                    }
                }
            }

            // Cube usages are loaded in two passes over all dimensions: every via-fact usage
            // first, then every via-dimension usage. A via-dimension usage finds its via dimension
            // in the cube by name, and the first pass may add that cube dimension through
            // ReloadCubeUsages. A failure returns an ErrorObject with empty text.
            foreach (ProjectDimension pd in ProjectModelRepository.Instance.Dimensions)
            {
                ExtensionSharedDimension ed = FindDimensionFromName(pd.Name);
                if (ed != null)
                {
                    // Build cube usages
                    if (pd.CubeUsages.Count > 0 && !ReloadCubeUsages(pd, ed, ViaUsageType.ViaFact))
                    {
                        return new Utilities.ErrorObject("");
                    }
                }
            }

            // Join via dimension
            foreach (ProjectDimension pd in ProjectModelRepository.Instance.Dimensions)
            {
                ExtensionSharedDimension ed = FindDimensionFromName(pd.Name);
                if (ed != null)
                {
                    // Build cube usages
                    if (pd.CubeUsages.Count > 0 && !ReloadCubeUsages(pd, ed, ViaUsageType.ViaDimension))
                    {
                        return new Utilities.ErrorObject("");
                    }
                }
            }
            return new Utilities.ErrorObject();
        }

        /// <summary>
        /// Fills the join's columns from a DSV relationship. Source keys are looked up in
        /// keyTable's DB table and destination keys in otherTable's, through the transfer model. A
        /// column is kept if an ERP column backs it or it carries the company template's name. An
        /// unresolved key sets the result to false, but the loops go on, so the join may hold only
        /// part of its columns, and the caller uses the result to decide whether to keep it.
        /// </summary>
        private bool CreateExtensionJoin(DSVRelationship relationship, ExtensionJoin extensionJoin, AddCompanyModifier modifier, ExtensionTable keyTable, ExtensionTable otherTable)
        {
            bool result = true;
            foreach (string sourceKey in relationship.SourceKeys)
            {
                ExtensionColumn column1 = new ExtensionColumn(sourceKey);
                column1.ErpColumn = TransferModelService.Instance.FindSourceColumn(keyTable.DSVTable.DBTableName, sourceKey);
                // The grouping is (template set and name equals template) or ERP column found.
                // Example with template Company: key Company without an ERP column is kept, while
                // key Code without one makes the result false.
                if ((modifier.GetCompanyColumnTemplate() != null) &&
                    (modifier.GetCompanyColumnTemplate().Name == column1.Name) ||
                    (column1.ErpColumn != null))
                {
                    extensionJoin.SourceColumns.Add(column1);
                }
                else
                {
                    result = false;
                }
            }
            foreach (string destinationKey in relationship.DestinationKeys)
            {
                ExtensionColumn column = new ExtensionColumn(destinationKey);
                column.ErpColumn = TransferModelService.Instance.FindSourceColumn(otherTable.DSVTable.DBTableName, destinationKey);
                if ((modifier.GetCompanyColumnTemplate() != null) &&
                   (modifier.GetCompanyColumnTemplate().Name == column.Name) ||
                   (column.ErpColumn != null))
                {
                    extensionJoin.DestinationColumns.Add(column);
                } else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Loads ProjectModelRepository from the project node; every project-based step of the
        /// refresh reads that repository.
        /// </summary>
        public void ReloadData(XmlNode projectNode)
        {
            ProjectModelRepository.Instance.Load(projectNode);
        }

        /// <summary>
        /// Loads one kind of cube usage onto the shared dimension. It then gives every cube that
        /// now has a usage of that dimension a UserCreated cube dimension, unless the cube already
        /// has a dimension with that Name. When loading fails it returns false and adds no cube
        /// dimensions.
        /// </summary>
        private bool ReloadCubeUsages(ProjectDimension dimension, ExtensionSharedDimension dim, ViaUsageType usageType)
        {
            bool result = LoadCubeUsagesByType(dimension, dim, usageType);
            if (result)
            {
                foreach (ExtensionCube c in Cubes)
                {
                    if (ExistsCubeUsageInDim(c, dim))
                    {
                        ExtensionCubeDimension eciDim = ExtensionCubeDimension.CreateInstance();
                        eciDim.SharedDimension = dim;
                        eciDim.Name = dim.Name;
                        eciDim.DisplayName = dim.DisplayName;
                        eciDim.DimensionOrigin = ExtensionOrigin.UserCreated;
                        if (c.FindDimension(dim.Name) == null)
                        {
                            c.Dimensions.Add(eciDim);
                        }
                    }
                }
            }
            else
            {
                return false;
            }
            return result;
        }

        /// <summary>
        /// Turns the project's cube usages of the given type into ExtensionCubeUsage entries on the
        /// dimension. A usage naming an unknown cube is skipped. Any other unresolved part returns
        /// false at once and leaves the usages added so far in place: a fact table, data source,
        /// join table, join column, via dimension or source table. Reaching the end returns true.
        /// </summary>
        private bool LoadCubeUsagesByType(ProjectDimension projectDimension, ExtensionSharedDimension dimension, ViaUsageType usageType)
        {
            bool result = true;
            foreach (ProjectCubeUsage projectCubeUsage in projectDimension.CubeUsages)
            {
                if (projectCubeUsage.CubeUsage == usageType)
                {
                    ExtensionCube cube = SDEModelRepository.Instance.FindCube(projectCubeUsage.CubeName);
                    if (cube != null)
                    {
                        ExtensionTable factTable = null;
                        ErpTable erpFactTable = null;

                        // An explicit fact table must exist in its database and must already be
                        // one of the cube's fact tables, matched by the ERP LogicalName and data
                        // source.
                        if (projectCubeUsage.FactTable != null)
                        {
                            ExtensionDataSource factDataSource = null;
                            ErpDatabase factDatabase;
                            string factTableName = projectCubeUsage.FactTable;
                            if (projectCubeUsage.FactTableDataSource != null)
                            {
                                factDataSource = SDEModelRepository.Instance.GetDataSourceByName(projectCubeUsage.FactTableDataSource);
                                if (factDataSource == null)
                                {
                                    return false;
                                }
                                factDatabase = factDataSource.ErpDatabase;                                
                            } else
                            {
                                factTableName = CompanyRegistry.Instance.Companies[0].MakeQualifiedName(projectCubeUsage.FactTable);
                                factDatabase = CompanyRegistry.Instance.Companies[0].ErpDatabase;

                            }
                            erpFactTable = factDatabase.ReadTable(factTableName);
                            if (erpFactTable == null)
                            {
                                return false;
                            }
                            else
                            {
                                factTable = cube.FindExtensionFactTableByLogicalName(erpFactTable.LogicalName, factDataSource);
                                if (factTable == null)
                                {
                                    return false;
                                }
                            }
                        }

                        // Only the first join of the usage is read, so a usage needs at least one
                        // join.
                        ProjectCubeUsageJoin join1 = projectCubeUsage.Joins[0];

                        ExtensionJoin extJoin = ExtensionJoin.CreateInstance();
                        extJoin.JoinOrigin = ExtensionOrigin.UserCreated;

                        ErpTable joinTable1 = null;
                        ExtensionDataSource joinTableDataSource = null;
                        ErpDatabase joinTableDatabase;

                        string joinTableName = join1.SourceErpTableName;
                        if (join1.SourceErpTableDataSource != null)
                        {
                            joinTableDataSource = SDEModelRepository.Instance.GetDataSourceByName(join1.SourceErpTableDataSource);
                            if (joinTableDataSource == null)
                            {
                                return false;
                            }
                            joinTableDatabase = joinTableDataSource.ErpDatabase;
                        } else
                        {
                            joinTableName = CompanyRegistry.Instance.Companies[0].MakeQualifiedName(join1.SourceErpTableName);
                            joinTableDatabase = CompanyRegistry.Instance.Companies[0].ErpDatabase;
                        }
                        // The join's source table is resolved like the other tables: as given in a
                        // named data source, or qualified in the main database.
                        joinTable1 = joinTableDatabase.ReadTable(joinTableName);
                        if (joinTable1 == null)
                        {
                            return false;
                        }

                        // Each source column must exist in the join table. For the dynamicsax
                        // product, DATAAREAID, and PARTITION when Generation is above 2, are kept
                        // as name-only columns even when the table lacks them. The upper-case
                        // comparison means dataareaid matches too.
                        foreach (ProjectCubeUsageColumnJoin columnJoin in join1.ColumnJoins)
                        {
                            ExtensionColumn sc1 = null;

                            ErpColumn erpSourceColumn1 = joinTable1.FindColumn(columnJoin.SourceErpColumn);
                            if (erpSourceColumn1 != null)
                            {
                                sc1 = new ExtensionColumn();
                                sc1.ErpColumn = erpSourceColumn1;
                                sc1.Name = erpSourceColumn1.Name;
                            }
                            else
                            {
                                if (GlobalsRegistry.Product.Id == "dynamicsax")
                                {
                                    // Include DATAAREAID (and PARTITION) on joins in the CUBE
                                    if (columnJoin.SourceErpColumn.ToUpper() == "DATAAREAID" || (GlobalsRegistry.Product.Generation > 2 &&
                                                                                                 columnJoin.SourceErpColumn.ToUpper() == "PARTITION"))
                                    {
                                        ExtensionColumn dataAreaIDColumn = new ExtensionColumn();
                                        dataAreaIDColumn.Name = columnJoin.SourceErpColumn;
                                        extJoin.SourceColumns.Add(dataAreaIDColumn);
                                        continue;
                                    }
                                }
                                return false;
                            }

                            extJoin.SourceColumns.Add(sc1);
                        }

                        // The destination side is the dimension's key table, with the key
                        // attribute's columns added in that attribute's order.
                        extJoin.DestinationTable = dimension.KeyAttributeTable;
                        ExtensionAttribute keyAttribute = dimension.FindKeyExtensionSelectedAttribute();
                        ExtensionTable sourceTable = null;

                        //copy columns from the external position join to Extension position join
                        foreach (ExtensionColumn sec in keyAttribute.Columns)
                        {
                            extJoin.DestinationColumns.Add(sec);
                        }

                        ExtensionCubeDimension viaDim = null;
                        // For a via-dimension usage, the source table must be a table of the named
                        // cube dimension's shared dimension. For a via-fact usage, it must be one
                        // of the cube's fact tables.
                        if (projectCubeUsage.CubeUsage == ViaUsageType.ViaDimension)
                        {
                            viaDim = cube.FindDimension(projectCubeUsage.ViaDimension);
                            if (viaDim == null || viaDim.SharedDimension == null)
                            {
                                return false;
                            }
                            else
                            {
                                sourceTable = SDEModelRepository.Instance.FindExtensionTable(viaDim.SharedDimension, joinTable1.Name, join1.SourceErpTableDataSource);
                            }
                        }
                        else
                        {
                            sourceTable = cube.FindExtensionFactTableByLogicalName(joinTable1.LogicalName, joinTableDataSource);
                        }

                        if (sourceTable == null)
                        {
                            return false;
                        }
                        else
                        {
                            extJoin.SourceTable = sourceTable;
                        }

                        // The usage goes to the explicit fact table if one is given. Otherwise it
                        // goes to the source table for via-fact usages, or to every unique fact
                        // table of the cube for via-dimension usages. Each fact table gets its own
                        // ExtensionCubeUsage, all sharing the one extJoin object.
                        List<ExtensionTable> factTables = new List<ExtensionTable>();

                        if (factTable != null)
                        {
                            factTables.Add(factTable);
                        }
                        else
                        {
                            if (projectCubeUsage.CubeUsage == ViaUsageType.ViaFact)
                            {
                                factTables.Add(sourceTable);
                            }
                            else
                            {
                                factTables.AddRange(cube.GetUniqueFactTables());
                            }
                        }

                        foreach (ExtensionTable ft in factTables)
                        {
                            ExtensionCubeUsage extCubeUsage = new ExtensionCubeUsage();
                            extCubeUsage.FactTable = ft;
                            extCubeUsage.Cube = cube;
                            extCubeUsage.ViaDimension = viaDim;
                            extCubeUsage.UsageType = projectCubeUsage.CubeUsage;
                            extCubeUsage.Join = extJoin;

                            // The cube dimension is looked up by the usage's CubeDimension name.
                            // When it is missing, one named after the shared dimension is created
                            // and added, unless that name is already taken.
                            ExtensionCubeDimension dim = cube.FindDimension(projectCubeUsage.CubeDimension);
                            if (dim == null)
                            {
                                dim = ExtensionCubeDimension.CreateInstance();
                                dim.Name = dimension.Name;
                                dim.DisplayName = dimension.DisplayName;
                                dim.SharedDimension = dimension;
                                dim.DimensionOrigin = ExtensionOrigin.UserCreated;
                                if (cube.FindDimension(dim.Name) == null)
                                {
                                    cube.Dimensions.Add(dim);
                                }
                            }

                            extCubeUsage.CubeDimension = dim;
                            dimension.CubeUsages.Add(extCubeUsage);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds a table of this dimension by ERP name and data source name. Joins are scanned in
        /// order, checking each join's source before its destination, then the key attribute table.
        /// A null data source name means the main database and needs DataSource null. Names compare
        /// exactly, and null comes back when nothing matches.
        /// </summary>
        private ExtensionTable FindExtensionTable(ExtensionSharedDimension dimension, string erpTableName, string dataSourceName)
        {
            ExtensionTable result = null;
            foreach (ExtensionJoin link in dimension.Relations)
            {
                if (link.SourceTable.ErpSourceTable.Name == erpTableName)
                {
                    if ((dataSourceName == null && link.SourceTable.DataSource == null) ||
                        (link.SourceTable.DataSource != null && dataSourceName != null && link.SourceTable.DataSource.Name == dataSourceName))
                    {
                        result = link.SourceTable;
                        break;
                    }
                }
                if (link.DestinationTable.ErpSourceTable.Name == erpTableName)
                {
                    if ((dataSourceName == null && link.DestinationTable.DataSource == null) ||
                        (link.DestinationTable.DataSource != null && dataSourceName != null && link.DestinationTable.DataSource.Name == dataSourceName))
                    {
                        result = link.DestinationTable;
                        break;
                    }
                }
            }
            if (result == null)
            {
                if (dimension.KeyAttributeTable.ErpSourceTable.Name == erpTableName)
                {
                    if ((dataSourceName == null && dimension.KeyAttributeTable.DataSource == null) ||
                           (dimension.KeyAttributeTable.DataSource != null && dataSourceName != null && dimension.KeyAttributeTable.DataSource.Name == dataSourceName))
                    {
                        result = dimension.KeyAttributeTable;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the last join whose destination ERP table has this name, because the loop
        /// doesn't stop at a hit. Data sources are not compared, and null comes back when none
        /// matches.
        /// </summary>
        private ExtensionJoin FindExtensionJoin(ExtensionSharedDimension dimension, string erpTableName)
        {
            ExtensionJoin result = null;
            foreach (ExtensionJoin link in dimension.Relations)
            {
                if (link.DestinationTable.ErpSourceTable.Name == erpTableName)
                {
                    result = link;
                }
            }
            return result;
        }

        /// <summary>
        /// The inner break only leaves the key-column loop, so the result is the source table of
        /// the first key column of the last attribute that has any. Example: attributes A from T1,
        /// B with no key columns and C from T2 give T2; no key columns at all give an empty string.
        /// </summary>
        private string FindTable(XmlaDimension dimension)
        {
            string result = "";
            foreach (XmlaAttribute xa in dimension.Attributes)
            {
                foreach (XmlaAttributeSource xas in xa.KeyColumns)
                {
                    result = xas.SourceTableName;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Takes the table of the last key-usage attribute: its first key column's table, or its
        /// name column's table when the key column list is empty. A key attribute whose KeyColumns
        /// is null throws, and no key attribute gives an empty string.
        /// </summary>
        private string FindKeyTable(XmlaDimension dimension)
        {
            string result = "";
            foreach (XmlaAttribute xa in dimension.Attributes)
            {
                if (xa.Usage == UsageType.Key)
                {
                    if (xa.KeyColumns != null)
                    {
                        result = (xa.KeyColumns.Count > 0) ? xa.KeyColumns[0].SourceTableName : xa.NameColumn.SourceTableName;
                    } else
                    {
                        throw ( new Exception("attribute must have key columns"));
                    }
                    
                }
            }
            return result;
        }

        /// <summary>
        /// Matches InternalName exactly and returns the first hit or null. XMLA copies take
        /// InternalName from the XMLA dimension; user dimensions take it from the project name.
        /// </summary>
        public ExtensionSharedDimension FindDimension(string internalName)
        {
            ExtensionSharedDimension result = null;
            foreach (ExtensionSharedDimension dim in sharedDimensions)
            {
                if (dim.InternalName == internalName)
                {
                    result = dim;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Exact Name match; returns the first hit or null.
        /// </summary>
        public ExtensionCube FindCube(string name)
        {
            ExtensionCube result = null;
            foreach (ExtensionCube cube in extensionCubes)
            {
                if (cube.Name == name)
                {
                    result = cube;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Matches Name rather than InternalName; the project-based steps use this lookup.
        /// </summary>
        public ExtensionSharedDimension FindDimensionFromName(string name)
        {
            ExtensionSharedDimension result = null;
            foreach (ExtensionSharedDimension dim in sharedDimensions)
            {
                if (dim.Name == name)
                {
                    result = dim;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Works out a user-defined column's data type by asking a database for the type of its
        /// expression, and returns true only when a type comes back. The while(true) runs once,
        /// since every path breaks or returns, so it acts as a block that break can leave. Any
        /// exception returns false. DataType is cleared first so a stale type can't make a failed
        /// lookup look successful.
        /// </summary>
        private bool GetCalculatedColumnDataType(ExtensionDataSource dataSource, ErpTable table, ErpColumn column)
        {
            column.DataType = null;
            string fullyQualifiedName = String.Empty;
            while (true)
            {
                // If document does not reference a source
                try
                {
                    // With no data source and a SQL Server or NAV SQL main database, the main
                    // database is asked using a bracketed name. Example: schema dbo and table
                    // Sales give [dbo].[Sales], and with no schema set the name is [Sales].
                    if (dataSource == null)
                    {
                        if ((CompanyRegistry.Instance.Companies[0].ErpDatabase is ErpSqlServerDatabase) ||
                                (CompanyRegistry.Instance.Companies[0].ErpDatabase is ErpNAVSQLServerDatabase))
                        {
                            if (AcceleratorRegistry.Instance.DatabaseSchema != null)
                            {
                                fullyQualifiedName = "[" + AcceleratorRegistry.Instance.DatabaseSchema + "].[" + table.Name + "]";
                            } else
                            {
                                fullyQualifiedName = "[" + table.Name + "]";
                            }
                            column.DataType = CompanyRegistry.Instance.Companies[0].ErpDatabase.ExpressionDataType(fullyQualifiedName, column.DatabaseColumnExpression());
                            break;
                        }
                    } 
                    // Otherwise a SQL Server data source answers for itself. Every other case,
                    // including a main database of another kind, falls back to Tempdb when it is
                    // set. With no Tempdb, DataType stays null and the method returns false.
                    if ((dataSource != null) && (dataSource.ErpDatabase is ErpSqlServerDatabase))
                    {
                        column.DataType = dataSource.ErpDatabase.ExpressionDataType(table, column.DatabaseColumnExpression());
                    }
                    else
                        if (GlobalsRegistry.Data.Tempdb != null)
                        {
                            column.DataType = GlobalsRegistry.Data.Tempdb.ExpressionDataType(table, column.DatabaseColumnExpression());
                        }

                    break;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            if (column.DataType == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Case-insensitive, invariant-culture match over registered data sources only, so
        /// mainDataSource is never returned. A null name matches nothing and gives null.
        /// </summary>
        public ExtensionDataSource GetDataSourceByName(string name)
        {
            ExtensionDataSource dataSource = null;
            foreach (ExtensionDataSource ds in dataSources)
            {
                if (ds.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    dataSource = ds;
                    break;
                }
            }
            return dataSource;
        }

        /// <summary>
        /// Returns the first shared dimension that is both AutoCreated and of Time type, or null.
        /// It reads the list through Instance, which is this same object.
        /// </summary>
        private ExtensionSharedDimension GetStandardSharedTimeDimension()
        {
            ExtensionSharedDimension result = null;
            foreach (ExtensionSharedDimension dim in SDEModelRepository.Instance.SharedDimensions)
            {
                if (dim.DimensionOrigin == ExtensionOrigin.AutoCreated && dim.DimensionType == BIADimensionType.Time)
                {
                    result = dim;
                    break;
                }
            }
            return result;
        }


        /// <summary>
        /// Collects distinct display folders by exact Name. It takes them from every cube's
        /// standard measures, calculations, selected measures and selected calculations, then from
        /// every shared dimension's attributes, then from the session's new folders. The first
        /// folder object seen for a name is the one kept. Names containing a backslash or semicolon
        /// are left out. The list is rebuilt and sorted on every call.
        /// </summary>
        public List<ExtensionDisplayFolder> DisplayFolders()
        {
            List<ExtensionDisplayFolder> list = new List<ExtensionDisplayFolder>();

            foreach (ExtensionCube cube in extensionCubes)
            {
                foreach (ExtensionMeasure m in cube.StandardMeasures)
                {
                    bool found = false;
                    if (m.DisplayFolder != null)
                    {
                        foreach (ExtensionDisplayFolder f in list)
                        {
                            if (m.DisplayFolder.Name == f.Name)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            if (!m.DisplayFolder.Name.Contains(@"\") && !m.DisplayFolder.Name.Contains(@";"))
                            {
                                list.Add(m.DisplayFolder);
                            }
                        }
                    }
                }

                foreach (ExtensionCalculation c in cube.Calculations)
                {
                    bool found = false;
                    if (c.DisplayFolder != null)
                    {
                        foreach (ExtensionDisplayFolder f in list)
                        {
                            if (c.DisplayFolder.Name == f.Name)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            if (!c.DisplayFolder.Name.Contains(@"\") && !c.DisplayFolder.Name.Contains(@";"))
                            {
                                list.Add(c.DisplayFolder);
                            }
                        }
                    }
                }

                foreach (ExtensionSelectedMeasure m in cube.SelectedExtensionMeasures)
                {
                    bool found = false;
                    if (m.DisplayFolder != null)
                    {
                        foreach (ExtensionDisplayFolder f in list)
                        {
                            if (m.DisplayFolder.Name == f.Name)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            if (!m.DisplayFolder.Name.Contains(@"\") && !m.DisplayFolder.Name.Contains(@";"))
                            {
                                list.Add(m.DisplayFolder);
                            }
                        }
                    }
                }

                foreach (UserDefinedCalculation c in cube.SelectedExtensionCalculations)
                {
                    bool found = false;
                    if (c.DisplayFolder != null)
                    {
                        foreach (ExtensionDisplayFolder f in list)
                        {
                            if (c.DisplayFolder.Name == f.Name)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            if (!c.DisplayFolder.Name.Contains(@"\") && !c.DisplayFolder.Name.Contains(@";"))
                            {
                                list.Add(c.DisplayFolder);
                            }
                        }
                    }
                }
            }

            foreach (ExtensionSharedDimension dim in sharedDimensions)
            {
                foreach (ExtensionAttribute a in dim.AllAttributes)
                {
                    bool found = false;
                    if (a.DisplayFolder != null)
                    {
                        foreach (ExtensionDisplayFolder f in list)
                        {
                            if (a.DisplayFolder.Name == f.Name)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            if (!a.DisplayFolder.Name.Contains(@"\") && !a.DisplayFolder.Name.Contains(@";"))
                            {
                                list.Add(a.DisplayFolder);
                            }
                        }
                    }
                }
            }

            foreach (ExtensionDisplayFolder f in tmpNewFolders)
            {
                bool found = false;
                foreach (ExtensionDisplayFolder f2 in list)
                {
                    if (f.Name == f2.Name)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    if (!f.Name.Contains(@"\") && !f.Name.Contains(@";"))
                    {
                        list.Add(f);
                    }
                }
            }

            // OrderBy uses the default string comparer, which is culture-sensitive.
            list = list.OrderBy<ExtensionDisplayFolder, string>(o => o.Name).ToList<ExtensionDisplayFolder>();

            return list;
        }

        /// <summary>
        /// Rebuilds DisplayFolders on every call, then returns the first folder in sorted order
        /// whose name matches ignoring case, or null. A folder with a backslash or semicolon in its
        /// name can't be found this way, because DisplayFolders leaves it out.
        /// </summary>
        public ExtensionDisplayFolder GetDisplayFolderByName(string name)
        {
            ExtensionDisplayFolder result = null;
            foreach (ExtensionDisplayFolder f in DisplayFolders())
            {
                if (string.Compare(f.Name, name, true) == 0)
                {
                    result = f;
                    break;
                }
            }
            return result;
        }
    }
}
