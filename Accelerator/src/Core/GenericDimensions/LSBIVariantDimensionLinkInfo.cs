/*
 * Describes how a fact table links to a variant dimension value table through ordered key pairs,
 * read from an XML link element. Besides the keys, the element supplies a numeric id, an update
 * type, a join-on-id flag and the name of the value table. LinkTableName derives the link table
 * name from the fact table.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;

namespace Accelerator.Core.GenericDimensions
{
    public class LSBIVariantDimensionLinkInfo
    {
        private int id;
        private String facttable;
        private String dimensionValueTable;
        private bool joinOnId = false;
        private UpdateType update;
        private List<LSBIVariantDimensionLinkKey> keys;

        public LSBIVariantDimensionLinkInfo()
        {
            keys = new List<LSBIVariantDimensionLinkKey>();
        }

        /// <summary>
        /// Prefixes the fact table name, so a FactTable of "Sales" gives "gdDimensionsSales". When
        /// FactTable is null, the result is just "gdDimensions".
        /// </summary>
        public String LinkTableName
        {
            get
            {
                return "gdDimensions" + FactTable;
            }
        }

        public UpdateType Update
        {
            get { return update; }
            set { update = value; }
        }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public String FactTable
        {
            get { return facttable; }
            set { facttable = value; }
        }

        public String DimensionValueTable
        {
            get { return dimensionValueTable; }
            set { dimensionValueTable = value; }
        }

        public bool JoinOnId
        {
            get
            {
                return joinOnId;
            }
            set
            {
                joinOnId = value;
            }
        }

        public List<LSBIVariantDimensionLinkKey> Keys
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

        public List<string> FactKeyNames()
        {
            List<string> factkeys = new List<string>();
            foreach (LSBIVariantDimensionLinkKey key in keys)
            {
                factkeys.Add(key.FactTableKey);
            }
            return factkeys;
        }

        /// <summary>
        /// Fills the link from an element holding facttable and valuetable children, and appends
        /// the keys to the existing list. Attributes that are missing leave the matching fields as
        /// they were, except the two defaults noted below.
        /// </summary>
        public void LoadFromXml(XmlNode linkNode)
        {
            XmlNodeList sourcekeysnodes = null;
            XmlNodeList destkeysnodes = null;

            XmlNode joinonidAttribute = linkNode.Attributes.GetNamedItem("joinonid");
            if (joinonidAttribute != null)
            {
                // Only the exact lowercase text "true" sets the flag. "True", "1" and a missing
                // attribute all give false.
                JoinOnId = joinonidAttribute.Value == "true";
            }
            else
            {
                JoinOnId = false;
            }

            XmlNode factTableNode = linkNode.SelectSingleNode("facttable");
            if (factTableNode != null)
            {
                XmlNode factTableNameAttribute = factTableNode.Attributes.GetNamedItem("name");
                if (factTableNameAttribute != null)
                {
                    this.facttable = factTableNameAttribute.Value;
                }

                XmlNode idAttribute = factTableNode.Attributes["id"];
                if (idAttribute != null)
                {
                    // Convert.ToInt32 throws on text that is not a whole number.
                    this.id = Convert.ToInt32(idAttribute.Value);
                }

                XmlNode updatetype = factTableNode.Attributes["updatetype"];
                if (updatetype != null)
                {
                    // Update types are matched without regard to case. A missing attribute sets
                    // None, but when the facttable element itself is missing, Update is not
                    // changed.
                    update = (UpdateType)Enum.Parse(typeof(UpdateType), updatetype.Value, true);
                }
                else
                {
                    Update = UpdateType.None;
                }

                sourcekeysnodes = factTableNode.SelectNodes("key");
            }

            XmlNode valueTableNode = linkNode.SelectSingleNode("valuetable");
            if (valueTableNode != null)
            {
                XmlNode factTableNameAttribute = valueTableNode.Attributes.GetNamedItem("name");
                if (factTableNameAttribute != null)
                {
                    this.DimensionValueTable = factTableNameAttribute.Value;
                }
                destkeysnodes = valueTableNode.SelectNodes("key");
            }

            // Keys are paired by position, the nth under facttable with the nth under valuetable.
            // When the counts differ, or either element is absent, no keys are added.
            if (destkeysnodes != null && sourcekeysnodes != null && destkeysnodes.Count == sourcekeysnodes.Count)
            {
                for (int i = 0; i < destkeysnodes.Count; i++)
                {
                    XmlNode sourceKeyNode = sourcekeysnodes[i];
                    XmlNode destKeyNode = destkeysnodes[i];

                    String valuetablekeyString = string.Empty;
                    String fromtablekeyString = string.Empty;

                    XmlNode fromtablenameAttribute = sourceKeyNode.Attributes.GetNamedItem("name");
                    XmlNode valuetablenameAttribute = destKeyNode.Attributes.GetNamedItem("name");
                    XmlNode watermarkAttribute = sourceKeyNode.Attributes["watermark"];
                    XmlNode operatorAttribute = sourceKeyNode.Attributes["operator"];

                    if (fromtablenameAttribute != null)
                    {
                        fromtablekeyString = fromtablenameAttribute.Value;
                    }

                    if (valuetablenameAttribute != null)
                    {
                        valuetablekeyString = valuetablenameAttribute.Value;
                    }

                    // Pairs with an empty or missing name on either side are skipped. Watermark
                    // and operator come only from the fact-side key.
                    if (fromtablekeyString != string.Empty && valuetablekeyString != string.Empty)
                    {
                        LSBIVariantDimensionLinkKey key = new LSBIVariantDimensionLinkKey();
                        key.FactTableKey = fromtablekeyString;
                        key.ValueTableKey = valuetablekeyString;

                        if (watermarkAttribute != null)
                        {
                            key.Watermark = watermarkAttribute.Value;
                        }
                        if (operatorAttribute != null)
                        {
                            key.Operator = (OperatorType)Enum.Parse(typeof(OperatorType), operatorAttribute.Value, true);
                        }

                        keys.Add(key);
                    }
                }
            }
        }
    }
}
