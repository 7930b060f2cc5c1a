/*
 * Builds and holds the in-memory tables and views of the data warehouse from DataWarehouse.xml and
 * an optional TransferModifiers.xml in the product version folder. LoadDatawarehouse reads every
 * table and view element and keeps those tied to an active business area, or all of them when only
 * one area is registered. It then removes the tables listed for exclusion and adds the extra
 * tables from the modifiers file. AddTable and AddView skip any name already present, ignoring
 * case, so the first entry for a name wins. The two lists have no initializer, so
 * ResetDatawarehouse or the setters must supply them before loading or searching.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Accelerator.Core.Datawarehouse;
using Accelerator.Core.Datawarehouse.Implementation;
using Accelerator.Data;
using Accelerator.Registry;
using MELMETIX.Corelib;

#endregion

namespace Accelerator.Core.DW
{
    /// <summary>
    ///     Struct representation of the datawarehouse
    /// </summary>
    public class DataWarehouse : IDatawarehouse
    {
        /// <summary>
        ///     Tables- internaly used object
        /// </summary>
        private List<IDWTable> tables;

        private List<IDWView> views;

        /// <summary>
        ///     Tables (reprasentation of the datawarehouse tables)
        /// </summary>
        public List<IDWTable> Tables
        {
            get { return tables; }
            set { tables = value; }
        }

        /// <summary>
        ///     Views (reprasentation of the datawarehouse views)
        /// </summary>
        public List<IDWView> Views
        {
            get { return views; }
            set { views = value; }
        }

        /// <summary>
        ///     Search for table by name
        /// </summary>
        /// <param name="name">Name of the table</param>
        /// <returns>A tabel as DWTable object</returns>
        public IDWTable FindTable(string name)
        {
            IDWTable newtable = null;
            // The name match ignores case and the first match wins; the result is null when no
            // table matches.
            foreach(IDWTable table in tables)
            {
                if(table.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    newtable = table;
                    break;
                }
            }

            return newtable;
        }

        /// <summary>
        ///     Gets all included business areas from the accelerator registry
        /// </summary>
        /// <returns>A list of keys</returns>
        private List<string> GetIncludedBusinessAreas()
        {
            var keys = new List<string>();

            // Collects the license keys of every registered area marked Included, in registry
            // order.
            foreach(BusinessArea area in BusinessAreasRegistry.Instance.BusinessAreas)
            {
                if(area.Included)
                {
                    keys.Add(area.LicenseKey);
                }
            }

            return keys;
        }

        /// <summary>
        ///     Loads the base datawarehouse structrure into memory
        /// </summary>
        public void LoadDatawarehouse()
        {
            // Loads only when no tables are held yet; an earlier load is kept.
            LoadDatawarehouse(false);
        }

        /// <summary>
        ///     Loads the base datawarehouse structrure into memory
        /// </summary>
        /// <param name="forceReload">Forces a reload of the datawarehouse structure,
        ///     good for testing and development</param>
        public void LoadDatawarehouse(bool forceReload)
        {
            // The progress message is posted even when the load returns early below.
            UIProgressMessages.Instance.AddMessage(Translator.TranslateUI("dataWarehouseLoading", new LangContext[1]));

            // Clearing both lists makes the Count check below fail, so the XML is read again.
            if(forceReload)
            {
                tables.Clear();
                views.Clear();
            }

            // Any table in memory counts as already loaded, whether it came from an earlier load
            // or from AddTable, and stops the read; views are not checked.
            if(tables.Count > 0)
            {
                return;
            }

            var datawarehouse = new XmlDocument();
            // The definition file is resolved by CascadingFolder's file lookup and must exist and
            // parse as XML for the load to go on.
            datawarehouse.Load(CascadingFolder.Instance.GetFile("DataWarehouse.xml").FullName);

            // When the modifiers file is missing, this document stays empty and SelectSingleNode
            // on it returns null, so the exclude and extra steps below do nothing.
            var transfers = new XmlDocument();
            if(File.Exists(Path.Combine(GlobalsRegistry.Product.VersionDirectory.FullName, "TransferModifiers.xml")))
            {
                transfers.Load(Path.Combine(GlobalsRegistry.Product.VersionDirectory.FullName, "TransferModifiers.xml"));
            }

            // View the current datawarehouse tables
            foreach(XmlNode node in datawarehouse.SelectNodes("datawarehouse/table"))
            {
                // A table is kept when any of its listed business areas is active; the loop stops
                // at the first active one.
                var areaNodes = node.SelectNodes("businessareas/area");
                var isBaseTable = false;
                foreach(XmlNode areaNode in areaNodes)
                {
                    // Every area element needs a name attribute, or reading Value from the missing
                    // attribute throws.
                    if(BusinessAreasRegistry.Instance.IsBusinessAreaActive(areaNode.Attributes["name"].Value))
                    {
                        isBaseTable = true;
                        break;
                    }
                }

                // With exactly one registered business area every table is kept, for example a
                // table tagged only with an inactive area still loads.
                if(!isBaseTable && BusinessAreasRegistry.Instance.BusinessAreas.Count == 1)
                {
                    isBaseTable = true;
                }

                if(isBaseTable)
                {
                    // AddTable is called before the columns are filled, and the same object is
                    // stored, so later additions show in the stored table; if a table of that name
                    // is already held, this one is filled but not stored.
                    var dwTable = new DWTable();
                    dwTable.Name = XmlEx.Value(node, "@name");
                    dwTable.BaseTable = true;
                    AddTable(dwTable);

                    // All listed areas are recorded, active or not.
                    foreach(XmlNode areaNode in node.SelectNodes("businessareas/area"))
                    {
                        dwTable.BusinessAreas.Add(areaNode.Attributes["name"].Value);
                    }

                    foreach(XmlNode columnNode in node.SelectNodes("column"))
                    {
                        var dwCol = new DWColumn();
                        dwCol.Name = XmlEx.Value(columnNode, "@name");
                        dwCol.DataType = XmlEx.Value(columnNode, "@type");
                        // Numeric attributes go through Convert.ToInt32, so a non-numeric value
                        // throws FormatException; absent length, precision and scale stay null.
                        dwCol.Length = columnNode.Attributes["length"] == null
                            ? (int?) null
                            : Convert.ToInt32(columnNode.Attributes["length"].Value);
                        dwCol.Precision = columnNode.Attributes["precision"] == null
                            ? (int?) null
                            : Convert.ToInt32(columnNode.Attributes["precision"].Value);
                        dwCol.Scale = columnNode.Attributes["scale"] == null
                            ? (int?) null
                            : Convert.ToInt32(columnNode.Attributes["scale"].Value);
                        dwCol.DefaultValue = columnNode.Attributes["default"] != null
                            ? columnNode.Attributes["default"].Value
                            : null;
                        // Identity is true only for the exact text "1" and false otherwise, never
                        // null; Seed falls back to 0 when absent.
                        dwCol.Identity = new bool?(columnNode.Attributes["identity"] != null
                                                       ? columnNode.Attributes["identity"].Value == "1"
                                                       : false);
                        dwCol.Seed = new int?(columnNode.Attributes["seed"] != null
                                                  ? Convert.ToInt32(columnNode.Attributes["seed"].Value)
                                                  : 0);
                        // Columns go straight into the list, not through AddColumn, so duplicate
                        // column names in the XML are kept.
                        dwTable.Columns.Add(dwCol);
                    }

                    foreach(XmlNode indexNode in node.SelectNodes("index"))
                    {
                        var index = new DWIndex();
                        dwTable.Indexes.Add(index);
                        index.Name = XmlEx.Value(indexNode, "@name");
                        foreach(XmlNode columnNode in indexNode.SelectNodes("column"))
                        {
                            // Index columns must name columns already read for this table;
                            // FindColumn matches them ignoring case.
                            var tableColumn = dwTable.FindColumn(XmlEx.Value(columnNode, "@name"));
                            if(tableColumn == null)
                            {
                                // An unknown column name aborts the whole load, leaving the tables
                                // read so far in memory.
                                throw new Exception("Error in datawarehouse xml, index column not found");
                            }
                            var indexColumn = DWIndexColumn.Convert(tableColumn);
                            // IsIncluded is true only for the exact text "True", matched with
                            // case; any other value or a missing attribute makes it a key column.
                            indexColumn.IsIncluded = new bool?(columnNode.Attributes["IsIncluded"] != null
                                                                   ? columnNode.Attributes["IsIncluded"].Value == "True"
                                                                   : false);
                            if(tableColumn != null)
                            {
                                index.Columns.Add(indexColumn);
                            }
                            else
                            {
                                throw new Exception("Error in datawarehouse xml, index column not found");
                            }
                        }
                    }
                }
            }

            // View all the current Views
            foreach(XmlNode node in datawarehouse.SelectNodes("datawarehouse/view"))
            {
                // Views follow the same active-area rule as tables, including the single-area
                // fallback.
                var areaNodes = node.SelectNodes("businessareas/area");
                var isBaseView = false;
                foreach(XmlNode areaNode in areaNodes)
                {
                    if(BusinessAreasRegistry.Instance.IsBusinessAreaActive(areaNode.Attributes["name"].Value))
                    {
                        isBaseView = true;
                        break;
                    }
                }

                if(!isBaseView && BusinessAreasRegistry.Instance.BusinessAreas.Count == 1)
                {
                    isBaseView = true;
                }

                if(isBaseView)
                {
                    IDWView dwView = new DWView();
                    dwView.Name = XmlEx.Value(node, "@name");
                    // The statement is the node's whole inner text, that is all descendant text
                    // joined together.
                    dwView.Statement = node.InnerText;
                    dwView.BaseView = true;
                    // Added before its areas are filled; since the same object is stored, the
                    // areas still reach the stored view unless a view of that name was already
                    // held.
                    AddView(dwView);

                    foreach(XmlNode areaNode in areaNodes)
                    {
                        dwView.BusinessAreas.Add(areaNode.Attributes["name"].Value);
                    }
                }
            }

            if(transfers != null)
            {
                // Remove excluded tables
                var removalNode = transfers.SelectSingleNode("Transfers/exclude");
                if(removalNode != null)
                {
                    // Exclusion runs after the base tables load and before the extras are added,
                    // so an extra table with an excluded name still ends up in the list.
                    foreach(XmlNode node in removalNode.SelectNodes("table"))
                    {
                        var i = 0;
                        // The index only advances when nothing is removed, so adjacent matches are
                        // not skipped: with tables A, X, X, B and X excluded, both X entries go.
                        // The name match here is case-sensitive.
                        while(i < tables.Count)
                        {
                            if(tables[i].Name == node.Attributes["name"].Value)
                            {
                                tables.RemoveAt(i);
                            }
                            else
                            {
                                i++;
                            }
                        }
                    }
                }

                // Add extra tables
                var extra = transfers.SelectSingleNode("Transfers/extra");
                if(extra != null)
                {
                    foreach(XmlNode node in extra.SelectNodes("table"))
                    {
                        // An extra table without an area attribute always loads; one with an area
                        // loads only when that area is active.
                        var area = node.Attributes["area"];
                        if(area == null || BusinessAreasRegistry.Instance.IsBusinessAreaActive(area.Value))
                        {
                            // Extra tables are flagged as base tables too, so ExistsBaseTable and
                            // ExistsBaseTableOrView find them.
                            IDWTable dwTable = new DWTable();
                            dwTable.Name = XmlEx.Value(node, "@destination");
                            dwTable.BaseTable = true;
                            // If a table with the destination name is already held, AddTable keeps
                            // the existing one and the columns built below are discarded with this
                            // object.
                            AddTable(dwTable);

                            // Every extra table starts with the company id column typed int, ahead
                            // of the columns listed in the XML.
                            var dwCol = new DWColumn();
                            dwCol.Name = AcceleratorRegistry.Instance.CompanyIdColumnName;
                            dwCol.DataType = "int";
                            dwTable.Columns.Add(dwCol);
                            foreach(XmlNode columnNode in node.SelectNodes("column"))
                            {
                                dwCol = new DWColumn();
                                // Extra columns take their name from the destination attribute and
                                // their type from datatype, unlike the name and type attributes of
                                // the base file.
                                dwCol.Name = XmlEx.Value(columnNode, "@destination");
                                dwCol.DataType = XmlEx.Value(columnNode, "@datatype");
                                dwCol.Length = columnNode.Attributes["length"] == null
                                    ? (int?) null
                                    : Convert.ToInt32(columnNode.Attributes["length"].Value);
                                dwCol.Precision = columnNode.Attributes["precision"] == null
                                    ? (int?) null
                                    : Convert.ToInt32(columnNode.Attributes["precision"].Value);
                                dwCol.Scale = columnNode.Attributes["scale"] == null
                                    ? (int?) null
                                    : Convert.ToInt32(columnNode.Attributes["scale"].Value);
                                dwCol.DefaultValue = columnNode.Attributes["default"] != null
                                    ? columnNode.Attributes["default"].Value
                                    : null;
                                dwCol.Identity = new bool?(columnNode.Attributes["identity"] != null
                                                               ? columnNode.Attributes["identity"].Value == "1"
                                                               : false);
                                dwCol.Seed = new int?(columnNode.Attributes["seed"] != null
                                                          ? Convert.ToInt32(columnNode.Attributes["seed"].Value)
                                                          : 0);
                                dwTable.Columns.Add(dwCol);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Determines if a table exists
        /// </summary>
        /// <param name="name">Name of the table</param>
        /// <returns>true if exists, otherwise false</returns>
        public bool ExistsTable(string name)
        {
            var exists = false;

            foreach(IDWTable table in tables)
            {
                // This comparison is exact and case-sensitive, unlike the other name lookups here,
                // so a name differing only in case is not found.
                if(table.Name == name)
                {
                    exists = true;
                    break;
                }
            }

            return exists;
        }

        /// <summary>
        ///     Determines if a base table exists
        /// </summary>
        /// <param name="name">Name of the table</param>
        /// <returns>true if exists, otherwise false</returns>
        public bool ExistsBaseTable(string name)
        {
            var exists = false;

            foreach(IDWTable table in tables)
            {
                // Only tables flagged BaseTable count, and the name match ignores case.
                if(table.BaseTable && table.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    exists = true;
                    break;
                }
            }

            return exists;
        }

        /// <summary>
        ///     Determines if a view exists
        /// </summary>
        /// <param name="name">Name of the view</param>
        /// <returns>true if exists, otherwise false</returns>
        private bool ExistsView(string name)
        {
            var exists = false;

            foreach(IDWView view in views)
            {
                if(view.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    exists = true;
                    break;
                }
            }

            return exists;
        }

        /// <summary>
        ///     Determines if a base view exists
        /// </summary>
        /// <param name="name">Name of the view</param>
        /// <returns>true if exists, otherwise false</returns>
        private bool ExistsBaseView(string name)
        {
            var exists = false;

            foreach(IDWView view in views)
            {
                // Only views flagged BaseView count, and the name match ignores case.
                if(view.BaseView && view.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    exists = true;
                    break;
                }
            }

            return exists;
        }

        /// <summary>
        ///     Determines if a table exists
        /// </summary>
        /// <param name="table">A table object</param>
        /// <returns>true if exists, otherwise false</returns>
        private bool ExistsTable(IDWTable table)
        {
            var exists = false;

            // AddTable relies on this case-insensitive check; the loop scans the whole list and
            // returns true if any name matches.
            foreach(IDWTable curTab in tables)
            {
                if(curTab.Name.Equals(table.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    exists = true;
                }
            }

            return exists;
        }

        /// <summary>
        ///     Determines if a view exists
        /// </summary>
        /// <param name="view">A view object</param>
        /// <returns>true if exists, otherwise false</returns>
        private bool ExistsView(IDWView view)
        {
            var exists = false;

            foreach(IDWView curTab in views)
            {
                if(view.Name.Equals(curTab.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    exists = true;
                    break;
                }
            }

            return exists;
        }

        /// <summary>
        ///     Determines if a table or view exists
        /// </summary>
        /// <param name="name">Name of the view</param>
        /// <returns>true if exists, otherwise false</returns>
        public bool ExistsBaseTableOrView(string name)
        {
            // Base tables are checked before base views; a match in either returns true.
            var exists = ExistsBaseTable(name);

            if(!exists)
            {
                exists = ExistsBaseView(name);
            }

            return exists;
        }

        /// <summary>
        ///     Adds a table to the datawarehouse
        /// </summary>
        /// <param name="table">Table as a DWTable object</param>
        public void AddTable(IDWTable table)
        {
            // A duplicate name is ignored without error, so the first table added under a name
            // stays.
            if(!ExistsTable(table))
            {
                tables.Add(table);
            }
        }

        /// <summary>
        ///     Adds a view to the datawarehouse
        /// </summary>
        /// <param name="view">View as a DWView object</param>
        public void AddView(IDWView view)
        {
            // A duplicate view name, ignoring case, is dropped without error.
            if(!ExistsView(view))
            {
                views.Add(view);
            }
        }

        /// <summary>
        ///     Resets the structure of the datawarehouse in memory
        /// </summary>
        public void ResetDatawarehouse()
        {
            // Replaces both lists with new empty ones; references held to the old lists keep their
            // contents.
            tables = new List<IDWTable>();
            views = new List<IDWView>();
        }

        /// <summary>
        ///     Update the length of the column
        /// </summary>
        /// <param name="tableName">Name of the table</param>
        /// <param name="columnName">Name of the column</param>
        /// <param name="newLength">The new length of the column</param>
        public void UpdateColumnLength(string tableName, string columnName, int newLength)
        {
            // An unknown table or column leaves everything unchanged, without error.
            var table = FindTable(tableName);

            if(table != null)
            {
                var column = table.FindColumn(columnName);

                // Only nvarchar columns are changed, and only upward, so a length never shrinks.
                if(column != null && column.DataType == "nvarchar")
                {
                    // A comparison with a null Length is false in C#, so a column with no length
                    // stays unset; with Length 50, newLength 100 gives 100 while newLength 30
                    // leaves 50.
                    if(newLength > column.Length)
                    {
                        column.Length = newLength;
                    }
                }
            }
        }
    }
}
