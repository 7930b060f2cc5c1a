/*
 * Builds the wizard's page graph from the embedded PageGraphStructure XML. LoadGraph picks the
 * product element, creates one page per page element by reflection, and then wires the routes
 * between pages from step elements and imported groups. After wiring, it walks the graph
 * depth-first from the start page and collects, in visit order, every page that has a context id.
 * The wizard field is shared by every lookup, so FindPage and GetStartPage only work after
 * LoadGraph has run. GetContextData maps a context id to the translated title and description
 * shown for that step.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Accelerator.GraphFlow;
using Accelerator.Registry;
using MELMETIX.Corelib;

namespace Accelerator.Structure
{
    public class PageGraphLoader
    {
        private Wizard wizard;
        /// <summary>
        /// Starts empty so ContextList is never null before LoadGraph, which replaces it with the
        /// traversal result.
        /// </summary>
        private List<WizardPage> contextList;

        public PageGraphLoader()
        {
            contextList = new List<WizardPage>();
        }

        public Wizard Wizard
        {
            get
            {
                return wizard;
            }
        }

        public List<WizardPage> ContextList
        {
            get
            {
                return contextList;
            }
        }

        /// <summary>
        /// The order matters: pages are built against the new wizard, steps need every page to
        /// exist, and the traversal follows DestinationPages, so it needs the steps wired first.
        /// </summary>
        public Wizard LoadGraph(string productid, MainForm form)
        {
            wizard = new Wizard(this);
            XmlDocument document = new XmlDocument();
            document.LoadXml(Accelerator.Properties.Resources.PageGraphStructure);
            XmlNode productNode = FindProductNode(productid, document);
            BuildWizardPages(productNode, form);
            contextList = GetGraphContextList();
            return wizard;
        }

        private void BuildWizardPages(XmlNode node, MainForm form)
        {
            string type = "";
            try
            {
                XmlNodeList pages = node.SelectNodes("pages/page");
                foreach (XmlNode pagenode in pages)
                {
                    string className = pagenode.Attributes["classname"].Value;
                    string contextid = (pagenode.Attributes["contextid"] != null) ? pagenode.Attributes["contextid"].Value : "";
                    // Only the presence of the attribute counts, so start="false" still marks the
                    // page as a start page.
                    bool start = (pagenode.Attributes["start"] != null) ? true : false;
                    type = "Accelerator.Pages." + className;
                    // A classname X becomes Accelerator.Pages.X. Type.GetType without an assembly
                    // name searches only the calling assembly and mscorlib, and an unknown name
                    // gives null, which makes CreateInstance throw. The page type needs a
                    // constructor taking (MainForm, Wizard).
                    AcceleratorWizardPage page = (AcceleratorWizardPage)Activator.CreateInstance(Type.GetType(type), new object[] { form, wizard });
                    page.start = start;
                    page.InitializeUI();
                    page.Hide();
                    page.ContextId = contextid;
                    wizard.Pages.Add(page);
                }
            }
            catch (Exception e)
            {
                // Any failure here, including a missing classname attribute, is rethrown with the
                // type name last built and the original exception as the inner exception.
                throw new Exception("Could not create instance of Accelerator Page: " + type + ".\n\n" + e.Message, e);
            }

            // Routes from imported groups are collected before the product's own step elements, so
            // AddStep receives them first.
            List<XmlNode> steplist = new List<XmlNode>();

            foreach (XmlNode importNode in node.SelectNodes("steps/import"))
            {
                XmlNodeList groupSteps = LoadGroup(importNode, importNode.Attributes["name"].Value);
                if (groupSteps != null)
                {
                    foreach (XmlNode groupStep in groupSteps)
                    {
                        steplist.Add(groupStep);
                    }
                }
            }

            foreach (XmlNode stepNode in node.SelectNodes("steps/step"))
            {
                steplist.Add(stepNode);
            }

            foreach (XmlNode step in steplist)
            {
                string fromPageName = string.Format("Accelerator.Pages.{0}", step.Attributes["from"].Value);
                string toPageName = string.Format("Accelerator.Pages.{0}", step.Attributes["to"].Value);
                string cond = (step.Attributes["condition"] != null) ? step.Attributes["condition"].Value : "";
                // Both from and to must name pages declared above, because FindPage returns null
                // for any other name.
                AcceleratorWizardPage fromPage = FindPage(fromPageName);
                AcceleratorWizardPage toPage = FindPage(toPageName);
                // A step without a condition becomes the default route, so step from="A" to="B" is
                // added as A's "next" route.
                if (cond == "")
                {
                    cond = "next";
                }

                fromPage.AddStep(cond, toPage);
            }
        }

        /// <summary>
        /// Groups are looked up under the document root, outside any product, so several products
        /// can import the same group. Null means no group has that name, and the import then adds
        /// nothing.
        /// </summary>
        private XmlNodeList LoadGroup(XmlNode node, string name)
        {
            XmlNode group = node.OwnerDocument.SelectSingleNode("structure/group[@name='" + name + "']");
            if (group != null)
            {
                return group.ChildNodes;
            }

            return null;
        }

        /// <summary>
        /// Matches on ToString, which for a class that does not override it is the full type name,
        /// so callers pass names such as Accelerator.Pages.X. Returns null when nothing matches.
        /// </summary>
        public AcceleratorWizardPage FindPage(string pagename)
        {
            AcceleratorWizardPage found = null;
            foreach (WizardPage page in wizard.Pages)
            {
                if (page.ToString() == pagename)
                {
                    found = (AcceleratorWizardPage)page;
                    break;
                }
            }

            return found;
        }

        private bool Validate(XmlNode productNode)
        {
            // The // path searches the whole owning document, not just productNode, so start
            // attributes in other products are counted too.
            return productNode.SelectNodes("//@start").Count == 1;
        }

        /// <summary>
        /// An id lists one or more product names separated by spaces; productid must equal one of
        /// them, so C001 matches "C001 C002" but not C0010. The last match wins; null when none matches.
        /// </summary>
        private XmlNode FindProductNode(string productid, XmlDocument document)
        {
            XmlNode productNode = null;
            foreach (XmlNode candidate in document.SelectNodes("structure/product"))
            {
                if (Array.IndexOf(candidate.Attributes["id"].Value.Split(' '), productid) >= 0)
                {
                    productNode = candidate;
                }
            }

            return productNode;
        }

        /// <summary>
        /// Returns null for any id without a case, such as C001. Only C012 varies: it uses the
        /// in-memory description, or it passes PlatformVersion to string.Format with the data-mart
        /// text.
        /// </summary>
        public ContextData GetContextData(string id)
        {
            ContextData data = null;
            switch (id)
            {
                case "C003":
                    data = new ContextData();
                    data.Header = Translator.TranslateUI("RequirementsTitle", new LangContext[1]);
                    data.Description = Translator.TranslateUI("RequirementsDescription", new LangContext[1]);
                    break;
                case "C006":
                    data = new ContextData();
                    data.Header = Translator.TranslateUI("SourceTitle", new LangContext[1]);
                    data.Description = Translator.TranslateUI("SourceDescription", new LangContext[1]);
                    break;
                case "C007":
                    data = new ContextData();
                    data.Header = Translator.TranslateUI("EulaTitle", new LangContext[1]);
                    data.Description = Translator.TranslateUI("EulaDescription", new LangContext[1]);
                    break;
                case "C008":
                    data = new ContextData();
                    data.Header = Translator.TranslateUI("LicenseTitle", new LangContext[1]);
                    data.Description = Translator.TranslateUI("LicenseDescription", new LangContext[1]);
                    break;
                case "C009":
                    data = new ContextData();
                    data.Header = Translator.TranslateUI("SourceDBTitle", new LangContext[1]);
                    data.Description = Translator.TranslateUI("SourceDBDescription", new LangContext[1]);
                    break;
                case "C012":
                    data = new ContextData();
                    data.Header = Translator.TranslateUI("DataMartTitle", new LangContext[1]);
                    if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
                    {
                        data.Description = Translator.TranslateUI("InMemoryDatabaseDescription", new LangContext[1]);
                    }
                    else
                    {
                        data.Description = string.Format(Translator.TranslateUI("DataMartDescription", new LangContext[1]), AcceleratorRegistry.Instance.PlatformVersion);
                    }
                    break;
                case "C014":
                    data = new ContextData();
                    data.Header = Translator.TranslateUI("InstallationTitle", new LangContext[1]);
                    data.Description = Translator.TranslateUI("InstallationDescription", new LangContext[1]);
                    break;
                case "C015":
                    data = new ContextData();
                    data.Header = Translator.TranslateUI("advancedTitle", new LangContext[1]);
                    data.Description = Translator.TranslateUI("advancedDescription", new LangContext[1]);
                    break;
                case "C016":
                    data = new ContextData();
                    data.Header = Translator.TranslateUI("completedTitle", new LangContext[1]);
                    data.Description = Translator.TranslateUI("completedDescription", new LangContext[1]);
                    break;
                case "C017":
                    data = new ContextData();
                    data.Header = Translator.TranslateUI("loadModelTitle", new LangContext[1]);
                    data.Description = Translator.TranslateUI("loadModelDescription", new LangContext[1]);
                    break;
                case "C018":
                    data = new ContextData();
                    data.Header = Translator.TranslateUI("StartPageTitle", new LangContext[1]);
                    data.Description = Translator.TranslateUI("startPageDescription", new LangContext[1]);
                    break;
            }

            return data;
        }

        private List<WizardPage> GetGraphContextList()
        {
            List<WizardPage> result = new List<WizardPage>();
            // If no page has the start flag, startPage is null and the traversal fails on its
            // first access.
            WizardPage startPage = GetStartPage();
            TraverseAndAddPages(result, startPage);
            return result;
        }

        /// <summary>
        /// The walk is depth-first and pre-order: a page is listed before its destinations, in
        /// DestinationPages enumeration order. The visited flag stops cycles and repeats, and it
        /// stays set after the walk. Pages with an empty ContextId are passed through but not
        /// listed.
        /// </summary>
        private void TraverseAndAddPages(List<WizardPage> result, WizardPage page)
        {
            page.visited = true;
            if (page.ContextId != "")
            {
                result.Add(page);
            }

            foreach (KeyValuePair<string, WizardPage> destination in page.DestinationPages)
            {
                if (!destination.Value.visited)
                {
                    TraverseAndAddPages(result, destination.Value);
                }
            }
        }

        /// <summary>
        /// A linear scan that stops at the first page with an equal ContextId; pages are compared
        /// by id, not by reference.
        /// </summary>
        private bool ExistsContext(List<WizardPage> result, WizardPage page)
        {
            bool exists = false;
            for (int i = 0; !exists && i < result.Count; i++)
            {
                if (result[i].ContextId == page.ContextId)
                {
                    exists = true;
                }
            }

            return exists;
        }

        /// <summary>
        /// Returns the first page in wizard.Pages order whose start flag is set, or null if no page
        /// has it.
        /// </summary>
        public AcceleratorWizardPage GetStartPage()
        {
            AcceleratorWizardPage startPage = null;
            foreach (AcceleratorWizardPage page in wizard.Pages)
            {
                if (page.start)
                {
                    startPage = page;
                    break;
                }
            }

            return startPage;
        }
    }
}
