/*
 * Loads the table and column ID list from the locale file NavisionIds.xml and answers lookups of a
 * table by its W1 name. The single instance is built in the static constructor. The file is
 * therefore read once, on first use of the class, and the resulting list is shared by all callers
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Xml;


namespace Accelerator.Core.ProductRename.Service.NAV
{
    public class NavisionIDService
    {
        #region Variables
        private static NavisionIDService instance;
        List<NavisionIdTable> navisionIdTables;

        #endregion

        #region Constructors

        private NavisionIDService()
        {
            navisionIdTables = new List<NavisionIdTable>();
            XmlDocument doc = new XmlDocument();
            doc.Load(CascadingFolder.Instance.GetLocaleFile("NavisionIds.xml").FullName);

            foreach (XmlNode node in doc.SelectNodes("navisionids/table"))
            {
                NavisionIdTable navIdTable = new NavisionIdTable();
                navIdTable.LoadFromXml(node);
                navisionIdTables.Add(navIdTable);
            }
        }

        /// <summary>
        /// If loading the file throws, the type fails to initialise and every later access to
        /// Instance throws TypeInitializationException.
        /// </summary>
        static NavisionIDService()
        {
            instance = new NavisionIDService();
        }



        #endregion

        #region Properties

        public static NavisionIDService Instance
        {
            get { return instance; }
        }

        public List<NavisionIdTable> NavisionIdTables { get { return navisionIdTables; } }

        #endregion

        #region Methods

        public NavisionIdTable FindNavisionIdTableFromW1Name(AcceleratorCompany company, string w1Name)
        {
            // Only a trailing ']' is removed; a leading '[' stays in the name being compared.
            if (w1Name.EndsWith("]")) {
                w1Name = w1Name.Substring(0, w1Name.Length - 1);
            }

            bool found = false;

            int i = 0;
            NavisionIdTable result = null;
            while (found == false && i < navisionIdTables.Count)
            {
                // Returns the first entry whose safe name equals the safe form of w1Name. For
                // native and ErpD365BCDatabase databases, a match of the ODBC forms also counts;
                // for example, "Cust. Ledger Entry" and "Cust__Ledger_Entry" match when
                // MakeODBCName applies its space and dot rule. Null means no entry matched.
                if (RenameHelper.MakeSafeName(company, navisionIdTables[i].Name, false) == RenameHelper.MakeSafeName(company, w1Name, false) || (company.ErpDatabase is Accelerator.ErpNAVNativeDatabase && RenameHelper.MakeODBCName(navisionIdTables[i].Name) == RenameHelper.MakeODBCName(w1Name)) || (company.ErpDatabase is Accelerator.ERP_Database.Specific.ErpD365BCDatabase && RenameHelper.MakeODBCName(navisionIdTables[i].Name) == RenameHelper.MakeODBCName(w1Name)))
                {
                    result = navisionIdTables[i];
                    found = true;
                }

                i++;
            }
            
            return result;
        }

        #endregion

    }
}
