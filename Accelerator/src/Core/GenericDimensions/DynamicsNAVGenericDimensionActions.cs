/*
 * Holds small data classes and one shared repository that gathers analytical dimensions and LSBI
 * item variants from every registered company. The repository is built on first use. It then reads
 * dimension link entries from Accelerator.xml and keeps only those whose fact table is in a used
 * cube. It reads ItemVariants links as well when the version name starts with "lsbi".
 * PopulateGenericDimensions and PopulateLSBIItemVariants query each company's ERP database, fill
 * the shared lists and merge entries by code. LSBIItemVariantSQL reads the per-company counts that
 * PopulateLSBIItemVariants records, so that call has to come first for each company.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using Accelerator.Core.XMLAModel;
using Accelerator.Core.ProductRename.Service.NAV;
using Accelerator.Registry;
using Accelerator.Data;
using Accelerator.Core.TransferModels;
using Accelerator.Core.GenericDimensions;
using Accelerator.ERP_Database.Specific;

namespace Accelerator.Core.GenericDimensions
{
    /// <summary>
    /// Filled by GenericAXDimensionRepository.LoadGenericDimensions: pairs a transformation's
    /// source and target fact table with the highest DIMENSION column index found in the source
    /// table (1 to 9).
    /// </summary>
    public class DynamicsAXGenericDimensionInfo
    {
        private string sourceFactTableName;

        public string SourceFactTableName
        {
            get { return sourceFactTableName; }
            set { sourceFactTableName = value; }
        }

        private string targetFactTableName;

        public string TargetFactTableName
        {
            get { return targetFactTableName; }
            set { targetFactTableName = value; }
        }

        private int dimensionCount;

        public int DimensionCount
        {
            get { return dimensionCount; }
            set { dimensionCount = value; }
        }
    }

    /// <summary>
    /// Holds a fact-table key, a value-table key, a comparison operator and a watermark string; it
    /// has no logic of its own.
    /// </summary>
    public class GenericDimensionLinkKey
    {
        private string facttablekey;
        private string valuetablekey;
        private string watermark;
        private OperatorType myOperator;

        public string FactTableKey
        {
            get { return facttablekey; }
            set { facttablekey = value; }
        }

        public OperatorType Operator
        {
            get { return myOperator; }
            set { myOperator = value; }
        }

        public string Watermark
        {
            get { return watermark; }
            set { watermark = value; }
        }

        public string ValueTableKey
        {
            get { return valuetablekey; }
            set { valuetablekey = value; }
        }
    }

    /// <summary>
    /// The single instance is created by the static constructor. As a result, Accelerator.xml is
    /// read and the cube model is consulted the first time any member of the class is touched. An
    /// exception there surfaces as a TypeInitializationException and leaves the type unusable for
    /// the rest of the process. The list properties return the live lists, so callers that add or
    /// remove items change the shared state.
    /// </summary>
    public class GenericNAVDimensionRepository
    {

        private static GenericNAVDimensionRepository instance;
        private List<DynamicNAVGenericDimensionLinkInfo> genericNAVDimensionsLinks;
        private List<LSBIVariantDimensionLinkInfo> lsbiVariantDimensionsLinks;
        private List<GenericDimension> genericNAVDimensions;
        private List<LSBIItemVariant> lsbiItemVariants;
        /// <summary>
        /// One entry per company whose three variant tables were resolved; rebuilt by
        /// PopulateLSBIItemVariants and read by LSBIItemVariantSQL through
        /// GetCompanyDimensionsObject.
        /// </summary>
        private List<LSBIItemVariantCompanyDimensionsCount> lsbiCompanyDimensionCounts;

        static GenericNAVDimensionRepository()
        {
            instance = new GenericNAVDimensionRepository();
        }

        private GenericNAVDimensionRepository()
        {
            genericNAVDimensionsLinks = new List<DynamicNAVGenericDimensionLinkInfo>();
            lsbiVariantDimensionsLinks = new List<LSBIVariantDimensionLinkInfo>();
            genericNAVDimensions = new List<GenericDimension>();
            lsbiItemVariants = new List<LSBIItemVariant>();
            lsbiCompanyDimensionCounts = new List<LSBIItemVariantCompanyDimensionsCount>();
            // Generic dimension links are always loaded. Variant links are loaded only when the
            // version name starts with "lsbi", ignoring case, so LSBIVariantDimensionsLinks stays
            // empty otherwise.
            LoadGenericDimensionsLinkXML();

            if (GlobalsRegistry.VersionName.StartsWith("lsbi", true, CultureInfo.InvariantCulture))
            {
                LoadLSBIVariantsLinkXML();
            }
        }

        public static GenericNAVDimensionRepository Instance
        {
            get
            {
                return instance;
            }
        }

        public List<LSBIVariantDimensionLinkInfo> LSBIVariantDimensionsLinks
        {
            get
            {
                return lsbiVariantDimensionsLinks;
            }
        }

        public List<DynamicNAVGenericDimensionLinkInfo> GenericNAVDimensionLinks
        {
            get
            {
                return genericNAVDimensionsLinks;
            }
        }

        public List<GenericDimension> GenericNAVDimensions
        {
            get
            {
                return genericNAVDimensions;
            }
        }

        public List<LSBIItemVariant> LSBIItemVariants
        {
            get
            {
                return lsbiItemVariants;
            }
        }

        public List<LSBIItemVariantCompanyDimensionsCount> LSBICompanyDimensionCounts
        {
            get
            {
                return lsbiCompanyDimensionCounts;
            }
        }

        private void LoadGenericDimensionsLinkXML()
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // The file location comes from CascadingFolder; a load or parse failure propagates out
            // of the constructor and therefore out of type initialization.
            xmlDoc.Load(CascadingFolder.Instance.GetFile("Accelerator.xml").FullName);

            XmlNodeList links = xmlDoc.SelectNodes("accelerator/analyticaldimensions/link");
            foreach (XmlNode node in links)
            {
                DynamicNAVGenericDimensionLinkInfo info = new DynamicNAVGenericDimensionLinkInfo();
                info.LoadFromXml(node);

                // Links whose fact table is not in a used cube are dropped, so later lookups by
                // that fact table find nothing.
                if (XmlaModelService.Instance.IsFactTableInUsedCube(info.FactTable))
                {
                    genericNAVDimensionsLinks.Add(info);
                }
            }
        }

        /// <summary>
        /// Same flow as LoadGenericDimensionsLinkXML, but reads the accelerator/ItemVariants/link
        /// nodes into the variant link list.
        /// </summary>
        private void LoadLSBIVariantsLinkXML()
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.Load(CascadingFolder.Instance.GetFile("Accelerator.xml").FullName);

            XmlNodeList links = xmlDoc.SelectNodes("accelerator/ItemVariants/link");
            foreach (XmlNode node in links)
            {
                LSBIVariantDimensionLinkInfo info = new LSBIVariantDimensionLinkInfo();
                info.LoadFromXml(node);

                if (XmlaModelService.Instance.IsFactTableInUsedCube(info.FactTable))
                {
                    lsbiVariantDimensionsLinks.Add(info);
                }
            }
        }

        /// <summary>
        /// Case-insensitive code lookup that keeps one entry per code when several companies list
        /// the same code; the loop condition stops at the first hit.
        /// </summary>
        private bool ExistsGenericDimension(string code)
        {
            bool result = false;

            for (int i = 0; i < this.GenericNAVDimensions.Count && !result; i++)
            {
                if (this.GenericNAVDimensions[i].Code.ToLower() == code.ToLower())
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Case-insensitive code lookup over the variant list, used so each variant code is added
        /// once across all companies.
        /// </summary>
        private bool ExistsLSBIItemVariant(string code)
        {
            bool result = false;

            for (int i = 0; i < this.LSBIItemVariants.Count && !result; i++)
            {
                if (this.LSBIItemVariants[i].Code.ToLower() == code.ToLower())
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first dimension whose name matches ignoring case, or null. Names are
        /// compared as currently stored; during PopulateGenericDimensions they do not yet carry the
        /// code suffix added at its end.
        /// </summary>
        private GenericDimension ExistsGenericDimensionByName(string name)
        {
            GenericDimension result = null;

            bool doContinue = false;

            for (int i = 0; i < this.GenericNAVDimensions.Count && !doContinue; i++)
            {
                if (this.GenericNAVDimensions[i].Name.ToLower() == name.ToLower())
                {
                    doContinue = true;

                    result = this.GenericNAVDimensions[i];
                }
            }

            return result;
        }

        /// <summary>
        /// Variant counterpart of ExistsGenericDimensionByName: returns the first variant whose
        /// name matches ignoring case, or null.
        /// </summary>
        private LSBIItemVariant ExistsLSBIItemVariantByName(string name)
        {
            LSBIItemVariant result = null;

            bool doContinue = false;

            for (int i = 0; i < this.LSBIItemVariants.Count && !doContinue; i++)
            {
                if (this.LSBIItemVariants[i].Name.ToLower() == name.ToLower())
                {
                    doContinue = true;

                    result = this.LSBIItemVariants[i];
                }
            }

            return result;
        }

        /// <summary>
        /// True as soon as one loaded link's FactTable equals the given name ignoring case.
        /// </summary>
        protected bool HasGenericDimensions(string TargetFactTableName)
        {
            bool retVal = false;

            foreach (DynamicNAVGenericDimensionLinkInfo info in this.genericNAVDimensionsLinks)
            {
                if (String.Compare(info.FactTable, TargetFactTableName, true) == 0)
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the first link whose FactTable equals the given name ignoring case, or null when
        /// none does.
        /// </summary>
        protected DynamicNAVGenericDimensionLinkInfo GetGenericDimensionInfoBySource(string SourceTableName)
        {
            DynamicNAVGenericDimensionLinkInfo retVal = null;

            foreach (DynamicNAVGenericDimensionLinkInfo info in this.genericNAVDimensionsLinks)
            {
                if (String.Compare(info.FactTable, SourceTableName, true) == 0)
                {
                    retVal = info;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Rebuilds GenericNAVDimensions from every company and keeps the first row seen for each
        /// code, ignoring case. When a new code has a name already used by another code, both
        /// entries are remembered; once all companies are read, each gets its code appended.
        /// Example: D1 "Dept" is stored, then D2 "Dept" arrives; both are remembered and end as
        /// "Dept D1" and "Dept D2". A later D3 "Dept" finds D1, which is already remembered, so
        /// only D3 is added and becomes "Dept D3". An exception reaching the outer catch is
        /// swallowed, leaving the list as far as it got and skipping the renaming step.
        /// </summary>
        public void PopulateGenericDimensions()
        {
            try
            {
                List<GenericDimension> distinctNamedDimensions = new List<GenericDimension>();

                string dimensionEnumerationTableName = "";
                string dimensionCodeColumnName = "";
                string dimensionValueColumnName = "";

                this.GenericNAVDimensions.Clear();

                foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
                {
                    // Business Central databases are read through their own API by table id 348
                    // and field ids 1 and 2, with no hand-built SQL; field 1 supplies Code and
                    // field 2 supplies Name.
                    if (company.ErpDatabase is ErpD365BCDatabase)
                    {

                        dimensionEnumerationTableName = ((ErpD365BCDatabase)company.ErpDatabase).ReadTableById(348, company).Name;

                        List<string> columnNames = new List<string>();

                        dimensionCodeColumnName = ((ErpD365BCDatabase)company.ErpDatabase).ColumnNameById(348, 1, company);
                        dimensionValueColumnName = ((ErpD365BCDatabase)company.ErpDatabase).ColumnNameById(348, 2, company);

                        columnNames.Add(dimensionCodeColumnName);
                        columnNames.Add(dimensionValueColumnName);

                        // ReadAllData returns just the two requested columns, which are then read
                        // by name per row.
                        DataTable dimensionValues = ((ErpD365BCDatabase)company.ErpDatabase).ReadAllData(dimensionEnumerationTableName, columnNames);

                        if (dimensionValues.Rows.Count > 0)
                        {
                            foreach (DataRow row in dimensionValues.Rows)
                            {
                                GenericDimension newDimension = new GenericDimension();

                                newDimension.Code = row[dimensionCodeColumnName].ToString();
                                newDimension.Name = row[dimensionValueColumnName].ToString();

                                // A code already stored, from this or an earlier company, is
                                // ignored, so the first company's name for a code wins.
                                if (!this.ExistsGenericDimension(newDimension.Code))
                                {
                                    GenericDimension existingDimension = this.ExistsGenericDimensionByName(newDimension.Name);

                                    if (existingDimension != null)
                                    {
                                        distinctNamedDimensions.Add(newDimension);

                                        bool import = false;
                                        // The existing dimension is remembered only once, checked
                                        // by exact name and code, so a third code sharing the name
                                        // does not add it again.
                                        for (int i = 0; !import && i < distinctNamedDimensions.Count; i++)
                                        {
                                            if (distinctNamedDimensions[i].Name == existingDimension.Name && distinctNamedDimensions[i].Code == existingDimension.Code)
                                            {
                                                import = true;
                                            }
                                        }

                                        if (!import)
                                        {
                                            distinctNamedDimensions.Add(existingDimension);
                                        }
                                    }

                                    // The new dimension is stored even when its name clashes; the
                                    // clash is resolved by the suffix step after all companies are
                                    // read.
                                    this.GenericNAVDimensions.Add(newDimension);
                                }
                            }
                        }
                    }
                    else
                    {
                        DbCommand cmd = company.ErpDatabase.GetConnection().CreateCommand();
                        cmd.CommandType = System.Data.CommandType.Text;

                        // For other platforms the translated table name for id 348 is looked up
                        // and then rewritten for this company.
                        dimensionEnumerationTableName = ((DynamicsNAVAcceleratorData)GlobalsRegistry.Data).FindTranslatedNavisionTableNameById(company, 348);

                        if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
                        {
                            if (GlobalsRegistry.Product.Generation >= ERPGeneration.BC)
                            {
                                // From the BC generation on, everything before the first "$" is
                                // replaced with this company's name: "Old$X$Y" becomes
                                // "<company>$X$Y".
                                dimensionEnumerationTableName = company.Name + dimensionEnumerationTableName.Substring(dimensionEnumerationTableName.IndexOf("$"));
                            }
                            else
                            {
                                // Older generations use a greedy regex, so the split falls at the
                                // last "$": "Old$X$Y" becomes "<company>$Y". In the replacement
                                // text "$$" yields a literal "$" placed before the tablename
                                // group.
                                dimensionEnumerationTableName = Regex.Replace(
                                    dimensionEnumerationTableName,
                                    @"(?<company>.+)\$(?<tablename>.+)", company.Name + @"$$${tablename}"
                                    );
                            }

                            // The rewritten name then passes through RenameHelper.MakeSafeName; on
                            // non-SQL Server platforms the translated name is used as returned.
                            dimensionEnumerationTableName = RenameHelper.MakeSafeName(company, dimensionEnumerationTableName, false);
                        }

                        // Double quotes make the name, which contains "$" on the SQL Server path,
                        // a single delimited identifier in the SELECT.
                        dimensionEnumerationTableName = String.Format("\"{0}\"", dimensionEnumerationTableName);

                        // The C/SIDE path asks for ADO names by field ids 1 and 2, the SQL Server
                        // path by column ids 2 and 3. In both cases the first name selected is the
                        // code and the second is the name.
                        if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Cside)
                        {
                            dimensionCodeColumnName = ((ErpNAVNativeDatabase)company.ErpDatabase).ColumnAdoNameById(348, 1, company);
                            dimensionValueColumnName = ((ErpNAVNativeDatabase)company.ErpDatabase).ColumnAdoNameById(348, 2, company);
                        }
                        else
                        {
                            dimensionCodeColumnName = ((ErpNAVSQLServerDatabase)company.ErpDatabase).ColumnAdoNameByColId(348, 2, company);
                            dimensionValueColumnName = ((ErpNAVSQLServerDatabase)company.ErpDatabase).ColumnAdoNameByColId(348, 3, company);
                        }

                        // The column order in this SELECT decides which reader ordinal is Code and
                        // which is Name below.
                        cmd.CommandText = String.Format("select {0}, {1} from {2}",
                                                        dimensionCodeColumnName, dimensionValueColumnName, dimensionEnumerationTableName
                                                        );
                        try
                        {
                            company.ErpDatabase.GetConnection().Open();

                            DbDataReader reader = cmd.ExecuteReader();

                            while (reader.Read())
                            {
                                GenericDimension newDimension = new GenericDimension();

                                // GetString reads by ordinal: 0 is the code column and 1 is the
                                // name column.
                                newDimension.Code = reader.GetString(0);
                                newDimension.Name = reader.GetString(1);

                                if (!this.ExistsGenericDimension(newDimension.Code))
                                {
                                    GenericDimension existingDimension = this.ExistsGenericDimensionByName(newDimension.Name);

                                    if (existingDimension != null)
                                    {
                                        distinctNamedDimensions.Add(newDimension);

                                        bool import = false;
                                        for (int i = 0; !import && i < distinctNamedDimensions.Count; i++)
                                        {
                                            if (distinctNamedDimensions[i].Name == existingDimension.Name && distinctNamedDimensions[i].Code == existingDimension.Code)
                                            {
                                                import = true;
                                            }
                                        }

                                        if (!import)
                                        {
                                            distinctNamedDimensions.Add(existingDimension);
                                        }
                                    }

                                    this.GenericNAVDimensions.Add(newDimension);
                                }
                            }

                        }
                        catch (Exception)
                        {
                            // A company whose dimensions cannot be read is skipped; the other companies are still read.
                        }
                        finally
                        {
                            // Runs whether the read succeeded or not, so the next company starts
                            // with the connection closed.
                            company.ErpDatabase.GetConnection().Close();
                        }
                    }
                }

                // Runs once, after all companies: every remembered entry, including the first
                // holder of a shared name, gets a space plus its code appended.
                foreach (GenericDimension item in distinctNamedDimensions)
                {
                    item.Name = item.Name + " " + item.Code;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds LSBIItemVariants and the per-company counts. For each company it resolves
        /// tables 5401, 10001414 and 10001412. When all three resolve, it reads the Code column of
        /// the last one and adds codes not seen yet (ignoring case) with Name equal to Code. It
        /// then counts the "Variant Dimension N" columns of the registration table. A company that
        /// fails at any step is skipped by the outer catch and gets no count entry.
        /// </summary>
        public void PopulateLSBIItemVariants()
        {
            this.LSBIItemVariants.Clear();
            this.lsbiCompanyDimensionCounts.Clear();

            foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
            {
                try
                {
                    int dimensions = 0;

                    DbCommand cmd = company.ErpDatabase.GetConnection().CreateCommand();
                    cmd.CommandType = System.Data.CommandType.Text;

                    string extendedItemVariantsTablename = "";
                    string itemVariantsTablename = "";
                    string itemVariantRegistrationTable = "";

                    itemVariantsTablename = ((DynamicsNAVAcceleratorData)GlobalsRegistry.Data).FindTranslatedNavisionTableNameById(company, 5401);
                    itemVariantRegistrationTable = ((DynamicsNAVAcceleratorData)GlobalsRegistry.Data).FindTranslatedNavisionTableNameById(company, 10001414);
                    extendedItemVariantsTablename = ((DynamicsNAVAcceleratorData)GlobalsRegistry.Data).FindTranslatedNavisionTableNameById(company, 10001412);

                    // If any of the three names is null, the company contributes no variants and
                    // gets no count entry.
                    if (itemVariantsTablename != null && itemVariantRegistrationTable != null && extendedItemVariantsTablename != null)
                    {
                        // Only the extended variants table name is rewritten for the company,
                        // using the same "$" rules as PopulateGenericDimensions; the other two
                        // names are stored as returned.
                        if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
                        {
                            if (GlobalsRegistry.Product.Generation >= ERPGeneration.BC)
                            {
                                extendedItemVariantsTablename = company.Name + extendedItemVariantsTablename.Substring(extendedItemVariantsTablename.IndexOf("$"));
                            }
                            else
                            {
                                extendedItemVariantsTablename = Regex.Replace(
                                    extendedItemVariantsTablename,
                                    @"(?<company>.+)\$(?<tablename>.+)", company.Name + @"$$${tablename}"
                                    );
                            }

                            extendedItemVariantsTablename = RenameHelper.MakeSafeName(company, extendedItemVariantsTablename, false);
                        }

                        // Square brackets delimit the names here; rows come ordered by Code, so
                        // each company's new codes are appended in code order.
                        cmd.CommandText = String.Format("select [{0}] from [{1}] order by [{0}]",
                                                        "Code", extendedItemVariantsTablename
                                                        );

                        try
                        {
                            company.ErpDatabase.GetConnection().Open();

                            DbDataReader reader = cmd.ExecuteReader();

                            while (reader.Read())
                            {
                                LSBIItemVariant newDimension = new LSBIItemVariant();

                                newDimension.Code = reader.GetString(0);
                                // Variants have no separate description here, so Name repeats the
                                // code.
                                newDimension.Name = newDimension.Code;

                                if (!this.ExistsLSBIItemVariant(newDimension.Code))
                                {
                                    this.LSBIItemVariants.Add(newDimension);
                                }

                            }
                        }
                        catch (Exception)
                        {
                            // The rethrow passes the error to the outer catch once finally has
                            // closed the connection, so this company is skipped with no count
                            // entry.
                            throw;
                        }
                        finally
                        {
                            company.ErpDatabase.GetConnection().Close();
                        }

                        //count dimensions
                        int dimNr = 1;
                        // Probes "Variant Dimension 1", "2" and so on in the registration table
                        // until the first missing column; dimensions keeps the last one found. If
                        // columns 1 to 3 exist, the probe for 4 fails and dimensions is 3; with
                        // none it stays 0. Columns after a gap are not counted.
                        bool exists = true;
                        while (exists)
                        {
                            exists = company.ErpDatabase.ReadTable(itemVariantRegistrationTable).ColumnExist("Variant Dimension " + dimNr.ToString());
                            if (exists)
                            {
                                dimensions = dimNr;
                            }
                            dimNr++;
                        }

                        // The entry stores the count and the three table names that
                        // LSBIItemVariantSQL splices into its query.
                        LSBIItemVariantCompanyDimensionsCount comp = new LSBIItemVariantCompanyDimensionsCount(company, dimensions);

                        comp.ItemVariantTable = itemVariantsTablename;
                        comp.ItemVariantRegistrationTable = itemVariantRegistrationTable;
                        comp.ExtendedVariantDimensionsTable = extendedItemVariantsTablename;

                        this.lsbiCompanyDimensionCounts.Add(comp);
                    }
                }
                catch (Exception)
                {
                    // A company whose variants cannot be read is skipped; the other companies are still read.
                }
            }
        }
        
        /// <summary>
        /// Maps OperatorType to its SQL comparison text; any value not listed falls to "&lt;&gt;".
        /// </summary>
        private string ResolveOperator(OperatorType type)
        {
            string myOperator = string.Empty;

            switch (type)
            {
                case OperatorType.EqualTo:
                    myOperator = "=";
                    break;
                case OperatorType.GreaterThan:
                    myOperator = ">";
                    break;
                case OperatorType.GreaterThanOrEqualTo:
                    myOperator = ">=";
                    break;
                case OperatorType.LessThan:
                    myOperator = "<";
                    break;
                case OperatorType.LessThanOrEqualTo:
                    myOperator = "<=";
                    break;
                default:
                    myOperator = "<>";
                    break;
            }

            return myOperator;
        }

        /// <summary>
        /// Builds a SELECT for one company listing each item variant with its item number, code and
        /// descriptions, plus one column per known LSBI variant code. Each such column is a CASE
        /// over the company's dimension count. It picks "Variant Dimension i" where the joined
        /// row's dimension number equals i, and yields 'n/a' when nothing matches. Returns an empty
        /// string when the company has no count entry.
        /// </summary>
        public string LSBIItemVariantSQL(AcceleratorCompany company)
        {
            string sqlString = string.Empty;

            LSBIItemVariantCompanyDimensionsCount compDimObj = GetCompanyDimensionsObject(company);

            if (compDimObj != null)
            {
                string itemNoColumn = RenameHelper.MakeSafeName(company, "Item No.", true);
                string variantDimColumn = RenameHelper.MakeSafeName(company, "Dimension No.", true);

                List<string> joinClasuses = new List<string>();
                List<string> columnClauses1 = new List<string>();

                foreach (LSBIItemVariant lsbiVariant in this.lsbiItemVariants)
                {
                    // Example with two dimensions and code "SIZE": "when [SIZE].[<dim no column>]
                    // = 1 then [Variant Dimension 1]", the same for 2, then else NULL end wrapped
                    // in isnull(...,'n/a') and named by ColumnName.
                    string columnClause = "\nisnull(case";

                    for (int i = 1; i <= compDimObj.DimensionCount; i++)
                    {
                        columnClause += String.Format("\nwhen [{0}].[{1}] = " + i.ToString() + " then [{2}" + i.ToString() + "]",
                                                      lsbiVariant.Code, variantDimColumn, "Variant Dimension "
                                                      );
                    }

                    columnClause += @"
else
NULL
end,'n/a') as [" + lsbiVariant.ColumnName + "]";


                    columnClauses1.Add(columnClause);

                    // Quotes are doubled only for the WHERE literal; the alias and column
                    // references use the raw code inside square brackets.
                    string codeLiteral = lsbiVariant.Code.Replace("'", "''");

                    string joinClause = @"
left outer join";
                    // Each variant code gets its own left join on a subquery of the extended table
                    // filtered to that code and aliased by the code. Rows match when the
                    // registration table's item number equals the subquery's Item and both
                    // Framework Code values are equal.
                    joinClause += String.Format(@"
(select [{0}],[{1}],[{2}],[{3}] from [{4}] where [{1}] = '{8}') as [{5}] on [{6}].[{7}] = [{5}].[{2}] and [{6}].[{0}] = [{5}].[{0}]",
                        "Framework Code", "Code", "Item", variantDimColumn, compDimObj.ExtendedVariantDimensionsTable, lsbiVariant.Code, compDimObj.ItemVariantRegistrationTable, itemNoColumn, codeLiteral
                        );
                    joinClause += @"
";

                    joinClasuses.Add(joinClause);
                }

                // The company id is emitted as a literal first column named by
                // CompanyIdColumnName, so each row carries its company.
                sqlString += @"select " +
                             company.Id.ToString() + @" as """ + AcceleratorRegistry.Instance.CompanyIdColumnName + @"""," +
                             @"
[" + compDimObj.ItemVariantTable + @"].[" + itemNoColumn + @"] as ItemNo,
[" + compDimObj.ItemVariantTable + @"].[Code],
[" + compDimObj.ItemVariantTable + @"].[Description],
[" + compDimObj.ItemVariantTable + @"].[Description 2] as Description2";

                // Variant columns follow the fixed columns in the same order as the variant list.
                foreach (string column in columnClauses1)
                {
                    sqlString += @",
" + column
;
                }

                // The item variant table drives the query, and the registration table is
                // left-joined on item number and on its Variant equal to the variant's Code. A
                // variant with no registration row still appears, with 'n/a' in every variant
                // column.
                sqlString += string.Format(@"
from
[{0}]
left outer join
[{1}]
on
[{0}].[{2}]=[{1}].[{2}]
and
[{0}].[{3}]=[{1}].[{4}]", compDimObj.ItemVariantTable, compDimObj.ItemVariantRegistrationTable, itemNoColumn, "Code", "Variant");

                // Per-variant joins are appended after the registration join because their ON
                // clauses refer to the registration table.
                foreach (string join in joinClasuses)
                {
                    sqlString += join;
                }
            }

            return sqlString;
        }

        /// <summary>
        /// Linear search by company Id; returns the first match, or null when
        /// PopulateLSBIItemVariants recorded nothing for that company.
        /// </summary>
        private LSBIItemVariantCompanyDimensionsCount GetCompanyDimensionsObject(AcceleratorCompany company)
        {
            LSBIItemVariantCompanyDimensionsCount compObj = null;

            foreach (LSBIItemVariantCompanyDimensionsCount companyDimensionCount in this.lsbiCompanyDimensionCounts)
            {
                if (companyDimensionCount.Company.Id == company.Id)
                {
                    compObj = companyDimensionCount;
                    break;
                }
            }

            return compObj;
        }


        /// <summary>
        /// True when any LSBI variant is checked, whatever its cubes.
        /// </summary>
        public bool HasCheckedVariants()
        {
            bool checkedVar = false;

            foreach (LSBIItemVariant var in this.lsbiItemVariants)
            {
                if (var.IsChecked)
                {
                    checkedVar = true;
                    break;
                }
            }

            return checkedVar;
        }

        /// <summary>
        /// True when a checked variant lists a UICube whose CubeName equals the given name exactly,
        /// including case; otherwise false.
        /// </summary>
        public bool HasCheckedVariants(string cube)
        {
            bool checkedVar = false;

            foreach (LSBIItemVariant var in this.lsbiItemVariants)
            {
                if (var.IsChecked)
                {
                    foreach (UICube lsbiVariantCube in var.UICubes)
                    {
                        if (lsbiVariantCube.CubeName == cube)
                        {
                            return true;
                        }
                    }
                }
            }

            return checkedVar;
        }
    }

    /// <summary>
    /// Check state of one cube for the UI; Check, required by ICheckable, only sets IsChecked.
    /// </summary>
    public class UICube : ICheckable
    {
        public string DisplayName;
        public string CubeName;
        public bool IsChecked;
        public XmlaCube UsedCube;

        public void Check(bool checkValue)
        {
            this.IsChecked = checkValue;
        }
    }
}
