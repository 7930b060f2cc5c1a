/*
 * Represents one table entry of the ID file together with its columns, loaded from an XML table
 * element and its column children, and finds a column by its W1 name.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace Accelerator.Core.ProductRename.Service.NAV
{
    public class NavisionIdTable
    {
        public string Name;
        /// <summary>
        /// SafeName holds the MakeODBCName form of Name, computed once at load time.
        /// </summary>
        public string SafeName;
        public int Id;
        public List<NavisionIDColumn> Columns = new List<NavisionIDColumn>();

        #region Methods
        /// <summary>
        /// Returns the first column whose safe name, in column mode, equals that of w1Name, or
        /// null. Both sides go through MakeSafeName, so platform character replacement does not
        /// prevent a match.
        /// </summary>
        public NavisionIDColumn FindColumnFromW1Name(AcceleratorCompany company, string w1Name)
        {
            bool found = false;
            int i = 0;


            NavisionIDColumn result = null;
            while (found == false && i < Columns.Count)
            {
                if (RenameHelper.MakeSafeName(company, Columns[i].Name, true) == RenameHelper.MakeSafeName(company, w1Name, true))
                {
                    found = true;
                    result = Columns[i];
                }
                i++;
            }

            return result;
        }

        /// <summary>
        /// Columns are appended, so loading the same object twice duplicates them. A missing id
        /// leaves Id at 0, and a non-numeric one throws.
        /// </summary>
        public void LoadFromXml(XmlNode tableNode)
        {
            if (tableNode != null)
            {
                XmlNode nameNode = tableNode.Attributes.GetNamedItem("name");
                if (nameNode != null)
                {
                    Name = nameNode.Value;
                    SafeName = Name;
                    SafeName = RenameHelper.MakeODBCName(Name);
                }

                XmlNode idNode = tableNode.Attributes.GetNamedItem("id");
                if (idNode != null)
                {
                    Id = Convert.ToInt32(idNode.Value);
                }

                XmlNodeList columnNodes = tableNode.SelectNodes("column");
                foreach (XmlNode node in columnNodes)
                {
                    NavisionIDColumn column = new NavisionIDColumn();
                    column.LoadFromXml(node);
                    Columns.Add(column);
                }
            }
        }
        #endregion
    }
}
