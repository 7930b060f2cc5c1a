/*
 * Rewrites a view XML file in place through a fixed sequence of passes over one loaded
 * XmlDocument. It settles the default cube and points database and dbName references at the
 * configured connection name. In cube-merge mode it renames measures through RenameMeasure and
 * redirects cubes to Master. It then translates titles, texts and formats and removes trigger
 * files whose first folder DisableTriggerFile rejects. Last come the platform-specific dimension
 * and member-key fixes and raw-text virtual path rewrites before saving. Several steps depend on
 * this order, as noted below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;
using Accelerator.Registry;
using Accelerator.Core.ExtensionModel;
using Accelerator.Core.XMLAModel;

namespace Accelerator.Utilities
{
    public class TARGITXViewHandler : MELMETIXViewAndAnalysisHandler
    {
        public TARGITXViewHandler(string filename) : base(filename) { }

        public override void RewriteFile(string connectionname)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(this.filename);

            // The default cube becomes Master when cubes are merged. Otherwise an unlicensed cube
            // is swapped for the first licensed one, and it stays as it is when no licensed cube
            // exists.
            XmlNode defaultCubeNode = doc.SelectSingleNode("//defaultcube/metadata");
            if (defaultCubeNode != null)
            {
                XmlAttribute cubeAttrib = defaultCubeNode.Attributes["cube"];
                if (cubeAttrib != null)
                {
                    if (GlobalsRegistry.Instance.MergeCubes && !GlobalsRegistry.Instance.MergeCubesKeepBase)
                    {
                        cubeAttrib.Value = "Master";
                    }
                    else if (!XmlaModelRepository.Instance.IsCubeLicensed(cubeAttrib.Value.ToString()))
                    {
                        var licensedCubeName = XmlaModelRepository.Instance.GetFirstLicensedCube();
                        if (!string.IsNullOrEmpty(licensedCubeName))
                        {
                            cubeAttrib.Value = licensedCubeName;
                        }
                    }
                }
            }

            // Sets the database attribute, where present, on every metadata element at any depth.
            foreach (XmlNode node in doc.SelectNodes("//metadata"))
            {
                if (node.Attributes["database"] != null)
                {
                    node.Attributes["database"].Value = GlobalsRegistry.Instance.EMConnectionName;
                }

                // Measures are looked up with the element's original cube, so this must run before
                // the cube is set to Master below; afterwards, no rename item would match.
                if (GlobalsRegistry.Instance.MergeCubes && !GlobalsRegistry.Instance.MergeCubesKeepBase && node.Attributes["cube"] != null)
                {
                    if (node.Attributes["measure"] != null)
                    {
                        node.Attributes["measure"].Value = RenameMeasure(node.Attributes["cube"].Value, node.Attributes["measure"].Value);
                    }
                    // Nested metadata measures, such as those inside a formula, are renamed
                    // against the outer element's cube.
                    var formulaNodes = node.SelectNodes(".//metadata");
                    foreach (XmlNode formulaNode in formulaNodes)
                    {
                        if (formulaNode.Attributes["measure"] != null)
                        {
                            formulaNode.Attributes["measure"].Value = RenameMeasure(node.Attributes["cube"].Value, formulaNode.Attributes["measure"].Value);
                        }
                    }
                    node.Attributes["cube"].Value = "Master";
                }
            }

            // The passes below set the connection name on specific database, dbName and name
            // attributes, each only where the attribute exists.
            foreach (XmlNode node in doc.SelectNodes("melmetixView/data/object/metadata"))
            {
                if (node.Attributes["database"] != null)
                {
                    node.Attributes["database"].Value = GlobalsRegistry.Instance.EMConnectionName;
                }
            }
            if (doc.SelectSingleNode("melmetixView").Attributes["defaultDatabase"] != null)
            {
                doc.SelectSingleNode("melmetixView").Attributes["defaultDatabase"].Value = GlobalsRegistry.Instance.EMConnectionName;
            }

            foreach (XmlNode node in doc.SelectNodes("melmetixView/data/object"))
            {
                if (node.Attributes["dbName"] != null)
                {
                    node.Attributes["dbName"].Value = GlobalsRegistry.Instance.EMConnectionName;
                }
            }
            foreach (XmlNode node in doc.SelectNodes("melmetixView/timesliders/timeslider"))
            {
                if (node.Attributes["dbName"] != null)
                {
                    node.Attributes["dbName"].Value = GlobalsRegistry.Instance.EMConnectionName;
                }
            }

            foreach (XmlNode node in doc.SelectNodes("melmetixView/layout/object/dynamicdatarefs"))
            {
                if (node.Attributes["database"] != null)
                {
                    node.Attributes["database"].Value = GlobalsRegistry.Instance.EMConnectionName;
                }
            }
            foreach (XmlNode node in doc.SelectNodes("melmetixView/data/object/gridOptions/dynamiclabeldatarefs"))
            {
                if (node.Attributes["database"] != null)
                {
                    node.Attributes["database"].Value = GlobalsRegistry.Instance.EMConnectionName;
                }
            }

            foreach (XmlNode node in doc.SelectNodes("melmetixView/globalCriteria/dimension"))
            {
                if (node.Attributes["database"] != null)
                {
                    node.Attributes["database"].Value = GlobalsRegistry.Instance.EMConnectionName;
                }
            }

            // In merge mode, the hierarchy children of each criteria database also get their
            // cubeorigin set to Master.
            foreach (XmlNode node in doc.SelectNodes("melmetixView/globalCriteria/database"))
            {
                if (node.Attributes["name"] != null)
                {
                    node.Attributes["name"].Value = GlobalsRegistry.Instance.EMConnectionName;
                }

                if (GlobalsRegistry.Instance.MergeCubes && !GlobalsRegistry.Instance.MergeCubesKeepBase)
                {
                    foreach (XmlNode hierarchyNode in node.SelectNodes("hierarchy"))
                    {
                        if (hierarchyNode.Attributes["cubeorigin"] != null)
                        {
                            hierarchyNode.Attributes["cubeorigin"].Value = "Master";
                        }
                    }
                }
            }

            foreach (XmlNode node in doc.SelectNodes("melmetixView/data/object/localCriteria/database"))
            {
                if (node.Attributes["name"] != null)
                {
                    node.Attributes["name"].Value = GlobalsRegistry.Instance.EMConnectionName;
                }

                if (GlobalsRegistry.Instance.MergeCubes && !GlobalsRegistry.Instance.MergeCubesKeepBase)
                {
                    foreach (XmlNode hierarchyNode in node.SelectNodes("hierarchy"))
                    {
                        if (hierarchyNode.Attributes["cubeorigin"] != null)
                        {
                            hierarchyNode.Attributes["cubeorigin"].Value = "Master";
                        }
                    }
                }
            }
			
			// <database name="Sage X3 v125 Enhanced" elementname="Sage X3 v125 Enhanced">
            foreach (XmlNode node in doc.SelectNodes("//database"))
            {
                // Matches database elements at any depth, so the name and cubeorigin rules also
                // reach those outside the two paths above.
                if (node.Attributes["name"] != null)
                {
                    node.Attributes["name"].Value = GlobalsRegistry.Instance.EMConnectionName;
                }

                if (GlobalsRegistry.Instance.MergeCubes && !GlobalsRegistry.Instance.MergeCubesKeepBase)
                {
                    foreach (XmlNode hierarchyNode in node.SelectNodes("hierarchy"))
                    {
                        if (hierarchyNode.Attributes["cubeorigin"] != null)
                        {
                            hierarchyNode.Attributes["cubeorigin"].Value = "Master";
                        }
                    }
                }
            }

            foreach (XmlNode node in doc.SelectNodes("melmetixView/criteriaBar/dimension"))
            {
                string text = node.InnerText;
                // Replaces the text from the first "[" up to, but not including, the first "]"
                // with "[" plus the connection name; for example, "[OldDb].[Dim]" becomes
                // "[Conn].[Dim]".
                int start = text.IndexOf('[');
                int length = text.IndexOf(']') - start;
                text = text.Remove(start, length);
                text = text.Insert(start, "[" + GlobalsRegistry.Instance.EMConnectionName);
                node.InnerText = text;
            }


            // XPath is case-sensitive, so this lowercase criteriabar path reaches different
            // elements than the criteriaBar pass above.
            foreach (XmlNode node in doc.SelectNodes("melmetixView/criteriabar/hierarchy"))
            {
                if (node.Attributes["database"] != null)
                {
                    node.Attributes["database"].Value = GlobalsRegistry.Instance.EMConnectionName;
                }
            }

            // The first modified element at any depth has its user attribute set to a fixed value.
            XmlNode licensedownnode = doc.SelectSingleNode("//modified");
            if (licensedownnode != null)
            {
                licensedownnode.Attributes["user"].Value = "MELMETIX BI Accelerator";
            }

            // Each line element that carries an n attribute has its text replaced by its
            // translation.
            var titles = doc.SelectNodes("//line[@n]");
            foreach (XmlNode title in titles)
            {
                string translatedtitle = Translator.TranslateVFS(title.InnerText);
                title.InnerText = translatedtitle;
            }

            var contentTitles = doc.SelectNodes("//object//formula//title");
            foreach (XmlNode contentTitle in contentTitles)
            {
                string translatedContentTitle = Translator.TranslateVFS(contentTitle.InnerText);
                contentTitle.InnerText = translatedContentTitle;
            }

            // For each product language, an element named by the language code and holding that
            // language's translation is appended to the text element's parent. For example,
            // <title><text>Sales</text></title> with languages da and de gains <da> and <de> after
            // <text>.
            var contentTexts = doc.SelectNodes("//title//text");
            foreach (XmlNode contentText in contentTexts)
            {
                foreach (AccLanguage lang in GlobalsRegistry.ProductLanguages)
                {
                    string translatedContentText = Translator.TranslateVFSToLanguage(contentText.InnerText, lang.Code);
                    XmlNode newChild = doc.CreateElement(lang.Code);
                    newChild.InnerText = translatedContentText;
                    contentText.ParentNode.AppendChild(newChild);
                }
            }


            // The format attribute of each dynamic member format member is translated where
            // present.
            var formats = doc.SelectNodes("//dynamicmemberformat//member");
            foreach (XmlNode format in formats)
            {
                if (format.Attributes["format"] != null)
                {
                    string translatedText = Translator.TranslateVFS(format.Attributes["format"].Value);
                    format.Attributes["format"].Value = translatedText;
                }
            }

            // Inside each layout's text, the quoted DatabaseName value is set to the connection
            // name, matched case-insensitively. The pattern needs one space after the colon and a
            // comma after the value.
            var jsonDatabases = doc.SelectNodes("//object//layout");
            foreach (XmlNode jsonDatabase in jsonDatabases)
            {
                string jsonLine = jsonDatabase.InnerText;

                string searchStr = "\"DatabaseName\": \".*\",";
                Regex regExMatcher = new Regex(searchStr, RegexOptions.IgnoreCase);
                jsonDatabase.InnerText = regExMatcher.Replace(jsonLine, "\"DatabaseName\": \"" + GlobalsRegistry.Instance.EMConnectionName + "\",");
            }

            var tickformats = doc.SelectNodes("//gauge/tickscale/tickscaleformat/format");
            foreach (XmlNode tickformat in tickformats)
            {
                string tickformatLine = tickformat.InnerText;
                // Tick formats are translated section by section. With ";" present, each section
                // that has letters and is wrapped in double quotes is translated and requoted, and
                // other sections are kept; for example, 0;"Below" translates only Below. Without
                // ";", a quoted format with letters is unquoted, translated and requoted.
                if (Regex.Matches(tickformatLine, @"[a-zA-Z]").Count > 0 && tickformatLine.Contains(";"))
                {
                    string temptickinfo = "";
                    var formatstrings = tickformatLine.Split(new[] { ";" }, StringSplitOptions.None);
                    for (int i = 0; i < formatstrings.Length; i++)
                    {
                        if (Regex.Matches(formatstrings[i], @"[a-zA-Z]").Count > 0 && formatstrings[i].Substring(0, 1) == "\"" && formatstrings[i].Substring(formatstrings[i].Length - 1, 1) == "\"")
                        {
                            var tempFormat = formatstrings[i].Replace("\"", "");
                            tempFormat = Translator.TranslateVFS(tempFormat);
                            temptickinfo = temptickinfo + (i > 0 ? ";" : "") + "\"" + tempFormat + "\"";
                        }
                        else
                        {
                            temptickinfo = temptickinfo + (i > 0 ? ";" : "") + formatstrings[i];
                        }
                    }
                    tickformat.InnerText = temptickinfo;
                }
                else if (Regex.Matches(tickformatLine, @"[a-zA-Z]").Count > 0 && (tickformatLine.Substring(0, 1) == "\"" && tickformatLine.Substring(tickformatLine.Length - 1, 1) == "\""))
                {
                    tickformatLine = tickformatLine.Replace("\"", "");
                    tickformatLine = Translator.TranslateVFS(tickformatLine);
                    tickformat.InnerText = "\"" + tickformatLine + "\"";
                }
            }

            // If the owner of the feature is not enabled, then disable the trigger file.
            List<XmlNode> triggerfilesToRemove = new List<XmlNode>();

            // Removals are collected and applied after the loop so the node list is not changed
            // while it is enumerated. The same list is cleared and reused for triggerfile
            // elements.
            var triggerFileOptions = doc.SelectNodes("//option[@name='TriggerFile']");
            foreach (XmlNode triggerFileOption in triggerFileOptions)
            {
                if (DisableTriggerFile(triggerFileOption.InnerText))
                {
                    triggerfilesToRemove.Add(triggerFileOption);
                }
                else if (GlobalsRegistry.Instance.InstallSampleAnalysisInFolder && String.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacdk", true) != 0)
                {
                    triggerFileOption.InnerText = triggerFileOption.InnerText.Replace("vfs://Global/", "vfs://Global/" + GlobalsRegistry.Instance.EMConnectionName + "/");
                }
            }
            foreach (var remove in triggerfilesToRemove)
            {
                remove.ParentNode.RemoveChild(remove);
            }

            triggerfilesToRemove.Clear();

            var triggerFiles = doc.SelectNodes("//triggerfile");
            foreach (XmlNode triggerFile in triggerFiles)
            {
                if (DisableTriggerFile(triggerFile.InnerText))
                {
                    triggerfilesToRemove.Add(triggerFile);
                }
                else if (GlobalsRegistry.Instance.InstallSampleAnalysisInFolder && String.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacdk", true) != 0)
                {
                    triggerFile.InnerText = triggerFile.InnerText.Replace("vfs://Global/", "vfs://Global/" + GlobalsRegistry.Instance.EMConnectionName + "/");
                }
            }
            foreach (var remove in triggerfilesToRemove)
            {
                remove.ParentNode.RemoveChild(remove);
            }

            // Under the same platform and product condition as the text handler, dimension and
            // hierarchy both become "dimension.hierarchy". Member keys in member-kind global
            // criteria are cut to their last level before ".&[".
            if (AcceleratorRegistry.Instance.PlatformName == "InMemory" &&
                GlobalsRegistry.Product.Id != "intellidealer")
            {
                foreach (XmlNode node in doc.SelectNodes("melmetixView//metadata"))
                {
                    if (node.Attributes["dimension"] != null && node.Attributes["hierarchy"] != null)
                    {
                        string fulldim = node.Attributes["dimension"].Value + "." + node.Attributes["hierarchy"].Value;
                        node.Attributes["dimension"].Value = fulldim;
                        node.Attributes["hierarchy"].Value = fulldim;
                    }
                }

                foreach (XmlNode criteriumNode in doc.SelectNodes("melmetixView/globalCriteria/criterium[@kind='member']"))
                {
                    XmlNode memberNode = criteriumNode.SelectSingleNode("operator/member");
                    if (memberNode != null && memberNode.Attributes["key"] != null)
                    {
                        string memberkey = memberNode.Attributes["key"].Value;
                        // A key with a single level, such as "[Year].&[2017]", finds its last "["
                        // at position 0 and stays unchanged, as does one beginning with ".&[".
                        int start = memberkey.IndexOf(".&[");
                        if (start > 0)
                        {
                            string rest = memberkey.Substring(start);
                            memberkey = memberkey.Remove(start);
                            start = memberkey.LastIndexOf("[");
                            if (start > 0)
                            {
                                memberkey = memberkey.Substring(start);
                                memberNode.Attributes["key"].Value = memberkey + rest;
                            }
                        }
                    }
                }
            }

            // The platform biacdk uses the same filenames as for biacdk
            if (String.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacdk", true) == 0)
            {
                // These replacements work on the serialized XML, so they reach attribute values
                // and text alike; assigning InnerXml reparses the whole document.
                doc.InnerXml = doc.InnerXml.Replace("vfs://Global/Landing Page.xview", "vfs://Global/General/Landing Page.xview");
                doc.InnerXml = doc.InnerXml.Replace("vfs://Global/Home Page.xview", "vfs://Global/General/Home Page.xview");

                if (GlobalsRegistry.Instance.InstallSampleAnalysisInFolder)
                {
                    doc.InnerXml = doc.InnerXml.Replace("vfs://Global/", "vfs://Global/" + GlobalsRegistry.Instance.EMConnectionName + "/");
                }
            }


            // Saves over the same path the document was loaded from.
            doc.Save(this.filename);
        }

        private bool DisableTriggerFile(string triggerPath)
        {
            bool remove = false;
            // Platform independent? vfs://Global/" 
            string path = triggerPath.Replace("vfs://Global/", "");
            // Example: "Add-ons/Advanced SSIS Monitoring/Data/Tasks.xview"
            if (!string.IsNullOrEmpty(path))
            {
                int index = path.IndexOf("/");
                if (index >= 0)
                {
                    path = path.Substring(0, index); // "Add-ons"
                    // General is always used and never removed
                    if (path.Equals("General", StringComparison.InvariantCultureIgnoreCase))
                    {
                        remove = false;
                    }
                    else
                    {
                        remove = !BusinessAreasRegistry.Instance.IsBusinessAreaActiveByName(path);
                    }
                }
            }
            return remove;
        }

        /// <summary>
        /// Returns the To name of the first measure or calculation rename item whose cube and From
        /// both match exactly, with case-sensitive comparison. If no item matches, the measure is
        /// returned unchanged.
        /// </summary>
        private string RenameMeasure(string cube, string measure)
        {
            string res = measure;

            foreach (var item in SDEModelRepository.Instance.CubeElementsForRenaming)
            {
                if (item.Type == CubeElementRenameItem.CubeElementType.Calculation || item.Type == CubeElementRenameItem.CubeElementType.Measure)
                {
                    // Find measure
                    if (item.Cube == cube && item.From == measure)
                    {
                        res = item.To;
                        break;
                    }
                }
            }

            return res;
        }
    }
}
