/*
 * Holds one column entry of the ID table file, with its name, numeric ID and SQL column ID, filled
 * from the attributes of an XML element.
 */
using System;
using System.Xml;

namespace Accelerator.Core.ProductRename.Service.NAV
{
    public class NavisionIDColumn
    {
        public string Name;
        public int Id;
        public int SqlColumnId;

        /// <summary>
        /// A missing attribute leaves its field unchanged; a non-numeric id or sqlcolid makes
        /// Convert.ToInt32 throw a FormatException.
        /// </summary>
        public void LoadFromXml(XmlNode columnNode)
        {
            if (columnNode != null)
            {
                XmlNode nameNode = columnNode.Attributes.GetNamedItem("name");
                if (nameNode != null)
                {
                    Name = nameNode.Value;
                }

                XmlNode idNode = columnNode.Attributes.GetNamedItem("id");
                if (idNode != null)
                {
                    Id = Convert.ToInt32(idNode.Value);
                }

                XmlNode sqlColNode = columnNode.Attributes.GetNamedItem("sqlcolid");
                if (sqlColNode != null)
                {
                    // A sqlcolid of -1 is not stored, so SqlColumnId keeps its earlier value,
                    // which is 0 for a new object.
                    if (Convert.ToInt32(sqlColNode.Value) != -1)
                    {
                        SqlColumnId = Convert.ToInt32(sqlColNode.Value);
                    }
                }
            }
        }
    }
}
