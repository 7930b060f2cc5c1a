/*
 * Gives every table in a data-model XML document a layout position on a designer tab.
 * OrganizeTables first groups table names by tab: each shared dimension's level table goes to its
 * "bia-dimension" tab plus ".Dimension", and each cube's fact table goes to its "bia-cube" tab
 * plus ".Cube". It then calls AddBoundsToNodes once per tab, giving each matching table element a
 * "bounds" child. Tables still without bounds go to the "Misc." tab. Finally it makes sure a "tab"
 * element exists under "designertabs" for every tab name. The grouping list and table list are
 * instance state filled during one call, so reusing an instance carries earlier groups into later
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Accelerator.MELMETIX_Settings
{
    /// <summary>
    /// This class organizes the tables in cube dimensions for displaying purposes.
    /// </summary>
    public class inMemoryEtlOrganizeTables
    {
        /// <summary>
        /// Every table element under any "tablerelations" in the document; set in OrganizeTables
        /// and searched by name when tables are placed.
        /// </summary>
        private XmlNodeList tablesList;
        /// <summary>
        /// Ordered tab name to table names list; a list of pairs rather than a dictionary, so tabs
        /// keep the order in which Add first saw them.
        /// </summary>
        private List<KeyValuePair<string, List<string>>> dimensionTables = new List<KeyValuePair<string, List<string>>>();
        /// <summary>
        /// Size written into each new bounds element; the height also sets the row pitch in
        /// AddBoundsToNodes.
        /// </summary>
        private int BoundWidth = 150;
        private int BoundHeight = 200;

        /// <summary>
        /// Catch-all tab for tables that no dimension or cube claimed.
        /// </summary>
        private string MiscTabName = "Misc.";

        /// <summary>
        /// Registers a tab and optionally a table on it. An empty tab name is ignored, and an empty
        /// table name only creates the tab, as the "Misc." call does.
        /// </summary>
        private void Add(string boundTabName, string boundTable)
        {
            if (!string.IsNullOrEmpty(boundTabName))
            {
                // Find returns a default pair whose Key is null when no tab matches, which is what
                // the next check relies on.
                KeyValuePair<string, List<string>> lTable = dimensionTables.Find(lItem => lItem.Key.Equals(boundTabName.Trim()));

                if (lTable.Key == null)
                {
                    dimensionTables.Add(new KeyValuePair<string, List<string>>(boundTabName.Trim(), new List<string>()));
                    lTable = dimensionTables.Find(lItem => lItem.Key.Equals(boundTabName.Trim()));
                }

                // Skips the table when an entry equal to its trimmed name is already on this tab,
                // so a table bound twice to one tab is listed once.
                if (!string.IsNullOrEmpty(boundTable) && lTable.Key != null && string.IsNullOrEmpty(lTable.Value.Where(x => x.Equals(boundTable.Trim())).FirstOrDefault()))
                {
                    lTable.Value.Add(boundTable);
                }

            }
        }

        /// <summary>
        /// Organize the tables in the cube dimensions for displaying purposes.
        /// </summary>
        public void OrganizeTables(XmlDocument dataModel)
        {
            if (dataModel != null)
            {
                // An XPath starting with "//" searches the whole document, so this and the later
                // selections are not limited to the first node's subtree.
                XmlNode lXmlNode = dataModel.SelectSingleNode("//analysisDatabase");

                if (lXmlNode != null)
                {
                    //The xml with all the tables
                    tablesList = lXmlNode.SelectNodes("//tablerelations/table");
                }

                // Without an analysisDatabase element, tablesList is never set and nothing is
                // changed.
                if (lXmlNode == null) return;

                // Adding "Misc." first places it at the front of dimensionTables, so it also gets
                // the first pass of AddBoundsToNodes, with no tables.
                Add(this.MiscTabName, "");

                foreach (XmlNode lDimension in lXmlNode.SelectNodes("//shareddimensions/dimension"))
                {
                    string lBoundTabName = lDimension.Attributes != null && lDimension.Attributes["bia-dimension"] != null ? lDimension.Attributes["bia-dimension"].Value : string.Empty;
                    // A dimension without "bia-dimension" gets an empty name, which Add ignores,
                    // so its table is left for the Misc. pass.
                    lBoundTabName += !string.IsNullOrEmpty(lBoundTabName) ? ".Dimension" : "";

                    XmlNode lTableElement = lDimension.SelectSingleNode("level/table");

                    if (lTableElement != null)
                    {
                        Add(lBoundTabName, lTableElement.InnerText);
                    }
                }

                foreach (XmlNode lCube in lXmlNode.SelectNodes("//cubes/cube"))
                {
                    string lBoundTabName = lCube.Attributes != null && lCube.Attributes["bia-cube"] != null ? lCube.Attributes["bia-cube"].Value : string.Empty;
                    lBoundTabName += !string.IsNullOrEmpty(lBoundTabName) ? ".Cube" : "";

                    string lBoundTable = lCube.Attributes != null && lCube.Attributes["fact"] != null ? lCube.Attributes["fact"].Value : string.Empty;


                    // Cubes need both a "bia-cube" tab and a "fact" table to be placed.
                    if (!string.IsNullOrEmpty(lBoundTabName) && !string.IsNullOrEmpty(lBoundTable))
                    {
                        Add(lBoundTabName, lBoundTable);
                    }
                }

                List<XmlNode> BoundNodes = new List<XmlNode>();

                foreach (KeyValuePair<string, List<string>> lDimension in dimensionTables)
                {
                    BoundNodes = new List<XmlNode>();

                    foreach (string lTableElement in lDimension.Value)
                    {
                        // Looks up the table by its "name" attribute; only the first match gets
                        // placed.
                        XmlNode lXTable = tablesList.Cast<XmlNode>().Where(o => o.Attributes["name"].Value.Equals(lTableElement)).FirstOrDefault();
                        if (lXTable != null)
                        {
                            BoundNodes.Add(lXTable);
                        }
                    }

                    // Because AddBoundsToNodes skips tables that already have bounds, a table
                    // claimed by two tabs stays on the first one.
                    this.AddBoundsToNodes(dataModel, lDimension.Key, BoundNodes);
                }

                BoundNodes = new List<XmlNode>();

                // Collects whatever the tab passes left without bounds, including tables that
                // already had bounds in the input being excluded.
                foreach (XmlNode tableElement in tablesList)
                {
                    if (tableElement.SelectSingleNode("bounds") == null)
                    {
                        BoundNodes.Add(tableElement);
                    }
                }

                AddBoundsToNodes(dataModel, this.MiscTabName, BoundNodes);

                XmlNode lDesignerTabs = lXmlNode.SelectSingleNode("designertabs");
                if (lDesignerTabs == null)
                {
                    lDesignerTabs = dataModel.CreateElement("designertabs");
                    // A newly created designertabs element is put first under analysisDatabase.
                    lXmlNode.PrependChild(lDesignerTabs);
                }

                foreach (KeyValuePair<string, List<string>> dimension in dimensionTables)
                {
                    var xtab = lDesignerTabs.SelectNodes("tab").Cast<XmlNode>().FirstOrDefault(t => t.Attributes?["name"]?.Value == dimension.Key);
                    if (xtab == null)
                    {
                        xtab = dataModel.CreateElement("tab");
                        xtab.Attributes.Append(dataModel.CreateAttribute("name")).Value = dimension.Key;
                        // Each new tab is prepended, so new tabs end up in reverse order of
                        // dimensionTables, ahead of any tabs already present.
                        lDesignerTabs.PrependChild(xtab);
                    }
                }
            }
        }

        /// <summary>
        /// Stacks the given tables in one column on a tab at x=250. Tables that already have bounds
        /// are left alone and do not use up a row.
        /// </summary>
        private void AddBoundsToNodes(XmlDocument dataModel, string tabName, List<XmlNode> nodesList)
        {
            int lRow = 0;
            if (dataModel != null && !string.IsNullOrEmpty(tabName))
            {
                foreach (XmlNode lTableElement in nodesList)
                {
                    XmlNode lBounds = lTableElement.SelectSingleNode("bounds");

                    if (lBounds == null)
                    {
                        //  Calculate the Y position
                        lRow++;
                        // Rows start at 1 with a 30-pixel gap plus the 200 height each, so row 1
                        // gets y=230 and row 2 gets y=460.
                        int lY = 30 * lRow + BoundHeight * lRow;
                        //  Calculate the X position
                        int lX = 250;
                        //  Finally, create the bounds node

                        lBounds = dataModel.CreateElement("bounds");

                        lBounds.Attributes.Append(dataModel.CreateAttribute("tab")).Value = tabName;
                        lBounds.Attributes.Append(dataModel.CreateAttribute("collapsed")).Value = "false";
                        lBounds.Attributes.Append(dataModel.CreateAttribute("width")).Value = BoundWidth.ToString();
                        lBounds.Attributes.Append(dataModel.CreateAttribute("height")).Value = BoundHeight.ToString();
                        lBounds.Attributes.Append(dataModel.CreateAttribute("x")).Value = lX.ToString();
                        lBounds.Attributes.Append(dataModel.CreateAttribute("y")).Value = lY.ToString();

                        lTableElement.PrependChild(lBounds);
                    }
                }
            }
        }
    }
}
