/*
 * Describes how a fact table links to a dimension value table, filled from an XML link element by
 * LoadFromXml. That method reads a joinonid attribute, a facttable child (name, id, updatetype,
 * key children) and a valuetable child (name, key children), then pairs the key children by
 * position into GenericDimensionLinkKey entries in Keys. LinkTableName and FactKeyNames are
 * computed from this state, so they reflect whatever LoadFromXml or the setters last set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Accelerator.Core.GenericDimensions
{
    public class DynamicNAVGenericDimensionLinkInfo
    {
        private int id;
        private string facttable;
        private string dimensionValueTable;
        private bool joinOnId;
        private UpdateType update;
        /// <summary>
        /// Starts empty from the constructor; LoadFromXml appends to it without clearing, so
        /// loading twice accumulates entries.
        /// </summary>
        private List<GenericDimensionLinkKey> keys;
        public DynamicNAVGenericDimensionLinkInfo()
        {
            this.keys = new List<GenericDimensionLinkKey>();

        }


        public string LinkTableName
        {
            get
            {
                // Built from FactTable on each read, e.g. FactTable "Sales" gives
                // "gdDimensionsSales"; a null FactTable gives just "gdDimensions".
                return "gdDimensions" + this.FactTable;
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
        public string FactTable
        {
            get { return facttable; }
            set { facttable = value; }
        }
        public string DimensionValueTable
        {
            get { return dimensionValueTable; }
            set { dimensionValueTable = value; }
        }
        public bool JoinOnId
        {
            get { return joinOnId; }
            set { joinOnId = value; }
        }
        public List<GenericDimensionLinkKey> Keys
        {
            get
            {
                return this.keys;
            }
            set
            {
                this.keys = value;
            }
        }
        public List<string> FactKeyNames()
        {
            // Returns a new list in the same order as Keys, so index i here matches Keys[i].
            List<string> keynames = new List<string>();
            foreach (var key in this.keys)
            {
                keynames.Add(key.FactTableKey);
            }
            return keynames;
        }
        public void LoadFromXml(XmlNode linkNode)
        {


            XmlNodeList factkeyNodes = null;
            XmlNodeList valuekeyNodes = null;

            // The match is case-sensitive: only the exact string "true" sets JoinOnId; any other
            // value or a missing attribute leaves it false.
            XmlNode joinonIdnode = linkNode.Attributes.GetNamedItem("joinonid");
            if (joinonIdnode != null)
            {
                this.JoinOnId = joinonIdnode.Value == "true";
            }
            else
            {
                this.JoinOnId = false;
            }

            XmlNode facttablenode = linkNode.SelectSingleNode("facttable");
            XmlNode dimensionvaluetablenode;

            //load fact table columns nodes
            if (facttablenode != null)
            {
                XmlNode factmame = facttablenode.Attributes.GetNamedItem("name");
                if (factmame != null)
                {
                    this.facttable = factmame.Value;
                }
                // Convert.ToInt32 throws if the id attribute is not a valid integer.
                XmlNode idattrib = facttablenode.Attributes["id"];
                if (idattrib != null)
                {
                    this.id = Convert.ToInt32(idattrib.Value);
                }
                XmlNode updateattrib = facttablenode.Attributes["updatetype"];
                if (updateattrib != null)
                {
                    // Case-insensitive parse, so "full" and "Full" both match; a name not in
                    // UpdateType throws.
                    this.update = (UpdateType)Enum.Parse(typeof(UpdateType), updateattrib.Value, true);
                }
                else
                {
                    // This default applies only when a facttable element exists; without that
                    // element, Update keeps its earlier value.
                    this.Update = UpdateType.None;
                }
                factkeyNodes = facttablenode.SelectNodes("key");
            }
            dimensionvaluetablenode = linkNode.SelectSingleNode("valuetable");
            //load dimension table mappings column nodes
            if (dimensionvaluetablenode != null)
            {
                XmlNode mame = dimensionvaluetablenode.Attributes.GetNamedItem("name");
                if (mame != null)
                {
                    this.dimensionValueTable = mame.Value;
                }
                valuekeyNodes = dimensionvaluetablenode.SelectNodes("key");

            }


            //check and load in mappings between fact table link columns and dimension table link columns as key pairs
            if ((valuekeyNodes != null) && (factkeyNodes != null))
            {
                // Keys are paired by position, so both sides must list the same number of key
                // elements; if the counts differ, no keys are loaded and no error is raised.
                if (valuekeyNodes.Count == factkeyNodes.Count)
                {
                    for (int cnt = 0; cnt < valuekeyNodes.Count; cnt++)
                    {
                        XmlNode gfactNode = factkeyNodes[cnt];
                        XmlNode gvalueNode = valuekeyNodes[cnt];

                        string valueKey = string.Empty; ;
                        string factKey = string.Empty;
                        XmlNode factColumn = gfactNode.Attributes.GetNamedItem("name");
                        XmlNode valueColumn = gvalueNode.Attributes.GetNamedItem("name");
                        // Watermark and operator are read only from the fact-side key element; the
                        // same attributes on the value-side key are ignored.
                        XmlNode prefix = gfactNode.Attributes["watermark"];

                        XmlNode joinoperator = gfactNode.Attributes["operator"];


                        if (factColumn != null)
                        {
                            factKey = factColumn.Value;
                        }
                        if (valueColumn != null)
                        {
                            valueKey = valueColumn.Value;
                        }
                        // A pair is skipped when either side lacks a name, but the loop index
                        // still advances, so later pairs keep their positional matching.
                        if (factKey != string.Empty && valueKey != string.Empty)
                        {
                            GenericDimensionLinkKey newlink = new GenericDimensionLinkKey();
                            newlink.FactTableKey = factKey;
                            newlink.ValueTableKey = valueKey;
                            if (prefix != null)
                            {
                                newlink.Watermark = prefix.Value;
                            }
                            if (joinoperator != null)
                            {
                                // Parsed case-insensitively like updatetype; an unknown operator
                                // name throws and stops loading of the remaining pairs.
                                newlink.Operator = (OperatorType)Enum.Parse(typeof(OperatorType), joinoperator.Value, true);
                            }

                            this.keys.Add(newlink);
                        }
                    }
                }
            }




        }
     }

}
