/*
 * Builds the list of dimension attributes read from the ERP database and records which warehouse
 * fact tables can be linked to them. A single shared repository instance is created on first use
 * of the type. Its construction scans the fact tables used in cubes and stores one link per table
 * that has a DefaultDimension or LedgerDimension column. PopulateGenericDimensions later clears
 * and refills the dimension list, reading from either the D365 cloud data provider or a direct
 * database command. It then drops any Existing-type dimension whose values view lacks the expected
 * columns. The lookup helpers compare codes, names and table names case-insensitively and return
 * the first match.
 */
using Accelerator.Core.Datawarehouse;
using Accelerator.Core.XMLAModel;
using Accelerator.Registry;
using Accelerator.Core.TransferModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.API;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO;
using System.Data.SqlTypes;

namespace Accelerator.Core.GenericDimensions
{
    /// <summary>
    /// Describes how one fact table joins to dimension values, as an ordered list of key pairs.
    /// Each pair holds a fact column and its matching value-table column, with an optional
    /// watermark and operator.
    /// </summary>
    public class DynamicAXGenericDimensionLinkInfo
    {
        private String facttable;
        private List<GenericDimensionLinkKey> keys;

        public DynamicAXGenericDimensionLinkInfo()
        {
            keys = new List<GenericDimensionLinkKey>();
        }

        /// <summary>
        /// Builds a link with a single key that uses the same column name on both sides. For
        /// example, ("FactSales", "DefaultDimension") gives one key whose FactTableKey and
        /// ValueTableKey are both DefaultDimension.
        /// </summary>
        public DynamicAXGenericDimensionLinkInfo(string factTable, string factTableKey)
        {
            facttable = factTable;
            keys = new List<GenericDimensionLinkKey>();
            GenericDimensionLinkKey key = new GenericDimensionLinkKey();
            key.FactTableKey = factTableKey;
            key.ValueTableKey = factTableKey;
            keys.Add(key);
        }

        public String FactTable
        {
            get { return facttable; }
            set { facttable = value; }
        }

        public List<GenericDimensionLinkKey> Keys
        {
            get
            {
                return keys;
            }
            set
            {
                keys = value;
            }
        }

        /// <summary>
        /// Returns the fact-side column names in key order, as a new list on each call.
        /// </summary>
        public List<string> FactKeyNames()
        {
            List<string> factkeys = new List<string>();
            foreach (GenericDimensionLinkKey key in keys)
            {
                factkeys.Add(key.FactTableKey);
            }
            return factkeys;
        }

        /// <summary>
        /// Reads the facttable name and key pairs from a link element and appends them to Keys
        /// without clearing it first, so loading the same node twice duplicates every key. The fact
        /// table name is left as it was when the element or its name attribute is missing.
        /// </summary>
        public void LoadFromXml(System.Xml.XmlNode linkNode)
        {
            System.Xml.XmlNodeList sourcekeysnodes = null;
            System.Xml.XmlNodeList destkeysnodes = null;

            System.Xml.XmlNode factTableNode = linkNode.SelectSingleNode("facttable");
            if (factTableNode != null)
            {
                System.Xml.XmlNode factTableNameAttribute = factTableNode.Attributes.GetNamedItem("name");
                if (factTableNameAttribute != null)
                {
                    this.facttable = factTableNameAttribute.Value;
                }

                sourcekeysnodes = factTableNode.SelectNodes("key");
            }

            System.Xml.XmlNode valueTableNode = linkNode.SelectSingleNode("valuetable");
            if (valueTableNode != null)
            {
                destkeysnodes = valueTableNode.SelectNodes("key");
            }

            // Keys are paired by position, so the nth key under facttable matches the nth key
            // under valuetable. When the two counts differ, or either element is absent, no keys
            // are added.
            if (destkeysnodes != null && sourcekeysnodes != null && destkeysnodes.Count == sourcekeysnodes.Count)
            {
                for (int i = 0; i < destkeysnodes.Count; i++)
                {
                    System.Xml.XmlNode sourceKeyNode = sourcekeysnodes[i];
                    System.Xml.XmlNode destKeyNode = destkeysnodes[i];

                    String valuetablekeyString = string.Empty;
                    String fromtablekeyString = string.Empty;

                    System.Xml.XmlNode fromtablenameAttribute = sourceKeyNode.Attributes.GetNamedItem("name");
                    System.Xml.XmlNode valuetablenameAttribute = destKeyNode.Attributes.GetNamedItem("name");
                    System.Xml.XmlNode watermarkAttribute = sourceKeyNode.Attributes["watermark"];
                    System.Xml.XmlNode operatorAttribute = sourceKeyNode.Attributes["operator"];

                    if (fromtablenameAttribute != null)
                    {
                        fromtablekeyString = fromtablenameAttribute.Value;
                    }

                    if (valuetablenameAttribute != null)
                    {
                        valuetablekeyString = valuetablenameAttribute.Value;
                    }

                    // A pair is kept only when both sides have a non-empty name attribute, so a
                    // pair with a name missing on either side is skipped.
                    if (fromtablekeyString != string.Empty && valuetablekeyString != string.Empty)
                    {
                        GenericDimensionLinkKey key = new GenericDimensionLinkKey();
                        key.FactTableKey = fromtablekeyString;
                        key.ValueTableKey = valuetablekeyString;

                        if (watermarkAttribute != null)
                        {
                            key.Watermark = watermarkAttribute.Value;
                        }
                        if (operatorAttribute != null)
                        {
                            // Parsing ignores case, so "equal" and "EQUAL" give the same value.
                            // Enum.Parse throws on a name that OperatorType does not define.
                            key.Operator = (OperatorType)Enum.Parse(typeof(OperatorType), operatorAttribute.Value, true);
                        }

                        keys.Add(key);
                    }
                }
            }
        }
    }

    public class GenericAXDimensionRepositoryV2
    {
        private List<DynamicAXGenericDimensionLinkInfo> genericDimensionsLinks;
        private List<GenericDimension> genericDimensions;
        private static GenericAXDimensionRepositoryV2 instance;

        private GenericAXDimensionRepositoryV2()
        {
            genericDimensionsLinks = new List<DynamicAXGenericDimensionLinkInfo>();
            genericDimensions = new List<GenericDimension>();
            LoadGenericDimensionsLinks();
        }

        /// <summary>
        /// The static constructor runs before the first use of the type, and loading the links
        /// reads the cube model and the warehouse. Both services must be usable by then, and any
        /// exception thrown here makes the type unusable.
        /// </summary>
        static GenericAXDimensionRepositoryV2()
        {
            instance = new GenericAXDimensionRepositoryV2();
        }

        public static GenericAXDimensionRepositoryV2 Instance
        {
            get
            {
                return instance;
            }
        }

        public List<DynamicAXGenericDimensionLinkInfo> GenericDimensionLinks
        {
            get
            {
                return genericDimensionsLinks;
            }
        }

        public List<GenericDimension> GenericDimensions
        {
            get
            {
                return genericDimensions;
            }
        }

        /// <summary>
        /// Adds a link for each cube fact table that exists in the warehouse. A table with a
        /// DefaultDimension column is linked on that column, and LedgerDimension is used only when
        /// DefaultDimension is absent. Tables with neither column get no link.
        /// </summary>
        private void LoadGenericDimensionsLinks()
        {
            List<string> factTables = XmlaModelService.Instance.GetFactTablesUsedInCubes();
            foreach (string factTable in factTables)
            {
                if (DatawarehouseFactory.Instance.Datawarehouse.ExistsTable(factTable))
                {
                    if (DatawarehouseFactory.Instance.Datawarehouse.FindTable(factTable).FindColumn("DefaultDimension") != null)
                    {
                        DynamicAXGenericDimensionLinkInfo linkInfo = new DynamicAXGenericDimensionLinkInfo(factTable, "DefaultDimension");
                        this.genericDimensionsLinks.Add(linkInfo);
                    }
                    else if (DatawarehouseFactory.Instance.Datawarehouse.FindTable(factTable).FindColumn("LedgerDimension") != null)
                    {
                        DynamicAXGenericDimensionLinkInfo linkInfo = new DynamicAXGenericDimensionLinkInfo(factTable, "LedgerDimension");
                        this.genericDimensionsLinks.Add(linkInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any dimension is checked, and false for an empty list.
        /// </summary>
        public bool HasCheckedDimensions()
        {
            foreach (GenericDimension item in this.GenericDimensions)
            {
                if (item.IsChecked)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches the code case-insensitively through ToLower, so "ABC" and "abc" count as the
        /// same code.
        /// </summary>
        private bool ExistsGenericDimension(string code)
        {
            bool exists = false;
            for (int i = 0; !exists && (i < this.GenericDimensions.Count); i++)
            {
                if (this.GenericDimensions[i].Code.ToLower() == code.ToLower())
                {
                    exists = true;
                }
            }
            return exists;
        }

        /// <summary>
        /// Despite the Exists prefix, this returns the first dimension whose name matches
        /// case-insensitively, or null when there is none. PopulateGenericDimensions uses it to
        /// spot names that are already taken.
        /// </summary>
        private GenericDimension ExistsGenericDimensionByName(string name)
        {
            GenericDimension gendim = null;
            bool exists = false;
            for (int i = 0; !exists && (i < this.GenericDimensions.Count); i++)
            {
                if (this.GenericDimensions[i].Name.ToLower() == name.ToLower())
                {
                    exists = true;
                    gendim = this.GenericDimensions[i];
                }
            }
            return gendim;
        }

        /// <summary>
        /// Compares table names case-insensitively through string.Compare with ignoreCase set to
        /// true, and stops at the first match.
        /// </summary>
        protected bool HasGenericDimensions(string TargetFactTableName)
        {
            bool exists = false;

            foreach (DynamicAXGenericDimensionLinkInfo info in this.genericDimensionsLinks)
            {
                if (string.Compare(info.FactTable, TargetFactTableName, true) == 0)
                {
                    exists = true;
                    break;
                }
            }
            return exists;
        }

        /// <summary>
        /// Returns the first link whose fact table matches the given name case-insensitively, or
        /// null when none matches.
        /// </summary>
        protected DynamicAXGenericDimensionLinkInfo GetGenericDimensionInfoBySource(string SourceTableName)
        {
            DynamicAXGenericDimensionLinkInfo info = null;
            foreach (DynamicAXGenericDimensionLinkInfo info2 in this.genericDimensionsLinks)
            {
                if (string.Compare(info2.FactTable, SourceTableName, true) == 0)
                {
                    info = info2;
                    break;
                }
            }
            return info;
        }

        /// <summary>
        /// Rebuilds GenericDimensions from the DIMENSIONATTRIBUTE table, then removes Existing
        /// dimensions whose values view does not meet the column check. Any exception is caught by
        /// the outer handler and discarded. The list then keeps whatever rows were added before the
        /// failure, and the view check does not run.
        /// </summary>
        public void PopulateGenericDimensions()
        {
            try
            {
                this.GenericDimensions.Clear();

                string query = string.Format(
                    "select [{0}], [{1}], [{2}], [{3}]",
                    "RECID", "NAME", "TYPE", "VIEWNAME");
                // The PARTITION column is selected only when the product generation is above 2.
                // The SQL then reads: select [RECID], [NAME], [TYPE], [VIEWNAME], [PARTITION] from
                // [DIMENSIONATTRIBUTE] where [TYPE] in (0,1).
                query += GlobalsRegistry.Product.Generation > 2 ? string.Format(", [{0}]", "PARTITION") : "";
                query += string.Format(" from [{0}] where [{1}] in (0,1)", "DIMENSIONATTRIBUTE", "TYPE");

                // The database of the first transfer model's company is used both for reading the
                // rows and for checking the views below.
                ErpDatabase erpDatabase = TransferModelRepository.Instance.TransferModels[0].Company.ErpDatabase;

                try
                {
                    // The cloud path does not use the SQL text built above. It builds a D365Query
                    // with the same table and filter, and it always requests PARTITION.
                    if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud)
                    {
                        //Compose Query
                        FilterCondition cond = new FilterCondition(false);
                        cond = FilterCondition.CreateConstFilterCondition("TYPE", "in", "(0,1)");

                        D365Query d365Query = new D365Query()
                        {
                            TableName = "DIMENSIONATTRIBUTE",
                            Columns = new List<TableColumn>() {new TableColumn("RECID"),   new TableColumn("NAME"),
                                new TableColumn("TYPE"),
                                new TableColumn("VIEWNAME"), new TableColumn("PARTITION") }, WhereConditions = new List<FilterCondition>() { cond }
                        };
                        D365DataProvider data = new D365DataProvider(((Accelerator.ERP_Database.Specific.ErpD365FODatabase)erpDatabase).ConnectionDetails);

                        foreach (DataRow row in data.GetData(d365Query).Rows)
                        {
                            GenericDimension gendim = new GenericDimension();
                            gendim.Code = row["RECID"].ToString();
                            gendim.Name = row["NAME"].ToString();
                            // TYPE "0" maps to Custom, and any other value, which the filter
                            // limits to 1, maps to Existing.
                            AXDimensionType type = row["TYPE"].ToString() == "0" ? AXDimensionType.Custom : AXDimensionType.Existing;
                            gendim.AxDimensionMetadata = new AXDimensionMetadata(type, row["VIEWNAME"].ToString());
                            // When the generation is above 2 and an earlier row already has this
                            // name, the partition is appended to tell the two apart. For example,
                            // two "Department" rows from partitions 1 and 2 become "Department"
                            // and "Department(2)", so the first row keeps its plain name.
                            if (GlobalsRegistry.Product.Generation > 2 && ExistsGenericDimensionByName(gendim.Name) != null)
                            {
                                gendim.Name = gendim.Name + "(" + row["PARTITION"].ToString() + ")";
                            }
                            this.GenericDimensions.Add(gendim);
                        }
                    }
                    else
                    {
                        System.Data.Common.DbCommand command = erpDatabase.GetConnection().CreateCommand();
                        command.CommandType = System.Data.CommandType.Text;
                        command.CommandText = query;
                        // The connection is opened after the command is created but before
                        // ExecuteReader. The finally block closes it only on this non-cloud path.
                        erpDatabase.GetConnection().Open();
                        System.Data.Common.DbDataReader dataReader = command.ExecuteReader();

                        while (dataReader.Read())
                        {
                            GenericDimension gendim = new GenericDimension();
                            gendim.Code = dataReader["RECID"].ToString();
                            gendim.Name = dataReader["NAME"].ToString();
                            // Uses the same TYPE and duplicate-name rules as the cloud branch.
                            AXDimensionType type = dataReader["TYPE"].ToString() == "0" ? AXDimensionType.Custom : AXDimensionType.Existing;
                            gendim.AxDimensionMetadata = new AXDimensionMetadata(type, dataReader["VIEWNAME"].ToString());
                            if (GlobalsRegistry.Product.Generation > 2 && ExistsGenericDimensionByName(gendim.Name) != null)
                            {
                                gendim.Name = gendim.Name + "(" + dataReader["PARTITION"].ToString() + ")";
                            }
                            this.GenericDimensions.Add(gendim);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    if (PlatformRegistry.Instance.DatabasePlatform != ErpDatabasePlatform.D365FOCloud)
                        erpDatabase.GetConnection().Close();
                }

                //Check if table exists and if is correct for use
                int i = 0;
                // The index advances only when a dimension is kept. RemoveAt shifts the next item
                // into position i, so advancing after a removal would skip that item.
                while (i < this.GenericDimensions.Count)
                {
                    // Custom dimensions are kept without checks. Existing ones must have a
                    // readable values view with KEY_, VALUE and NAME columns, and also PARTITION
                    // when the generation is above 2.
                    if (this.GenericDimensions[i].AxDimensionMetadata.Type == AXDimensionType.Existing)
                    {
                        ErpTable erpTable = erpDatabase.ReadTable(this.GenericDimensions[i].AxDimensionMetadata.ValuesViewName);
                        if (erpTable != null)
                        {
                            if (erpTable.ColumnExist("KEY_") && erpTable.ColumnExist("VALUE") && erpTable.ColumnExist("NAME")
                                && (GlobalsRegistry.Product.Generation <= 2 || (GlobalsRegistry.Product.Generation > 2 && erpTable.ColumnExist("PARTITION"))))
                            {
                                // Replaces the stored view name with the name of the table that
                                // was read, which may differ from the stored one, for example in
                                // letter case.
                                this.GenericDimensions[i].AxDimensionMetadata.ValuesViewName = erpTable.Name;
                                i++;
                            }
                            else
                            {
                                genericDimensions.RemoveAt(i);
                            }
                        }
                        else
                        {
                            genericDimensions.RemoveAt(i);
                        }
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

    }
}
