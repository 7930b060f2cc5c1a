/*
 * Rewrites a copied navigation bar XML file in place for the current installation. It drops
 * entries for inactive business areas and, when set, prefixes document paths with the connection
 * name. It also adds per-language translations and sets caption font colours for the active skin.
 */
using Accelerator.Utilities;
using System.Xml;
using System.Linq;
using MELMETIX.Corelib;
using Accelerator.MELMETIX_Settings;
using Accelerator.Registry;

namespace Accelerator.Utilities
{
    public class MELMETIXNavBarHandler : MELMETIXViewAndAnalysisHandler
    {

        public MELMETIXNavBarHandler(string filename)
            : base(filename)
        {

        }

        public override void RewriteFile(string connectionname)
        {
            bool addBright = MELMETIXSuiteSettings.Instance.IsBrightNavBarSkin();

            XmlDocument doc = new XmlDocument();
            doc.Load(filename);

            //Remove buttons and sub menus that refer to non active business areas
            foreach (XmlNode buttonNd in doc.SelectNodes(@"navigationbar/menu/button").Cast<XmlNode>().ToList())
            {
                // The button list is snapshotted so that removing nodes does not disturb the loop.
                // A button and its submenu are removed together only when the submenu's name is a
                // known business area that is not active; unknown names stay.
                XmlNode subMenuId = buttonNd.SelectSingleNode("action/menu[@type='submenu']/@id");
                if (subMenuId != null)
                {
                    XmlNode menuNd = doc.SelectSingleNode(string.Format("navigationbar/menu[@id='{0}']", subMenuId.Value));
                    if (menuNd != null)
                    {
                        XmlNode menuName = menuNd.SelectSingleNode("@name");
                        if (menuName != null)
                        {
                            if (BusinessAreasRegistry.Instance.FindBusinessArea(menuName.Value) != null &&
                                !BusinessAreasRegistry.Instance.IsBusinessAreaActive(menuName.Value))
                            {
                                buttonNd.ParentNode.RemoveChild(buttonNd);
                                menuNd.ParentNode.RemoveChild(menuNd);
                            }
                        }
                    }
                }
            }

            if (GlobalsRegistry.Instance.InstallSampleAnalysisInFolder)
            {
                foreach (XmlNode n in doc.SelectNodes("//document"))
                {
                    if (n.InnerText != null)
                    {
                        // With connection name Demo, a document of Sales/Overview becomes
                        // Demo/Sales/Overview.
                        n.InnerText = connectionname + "/" + n.InnerText;
                    }
                }
            }

            foreach (XmlNode n in doc.SelectNodes("//text"))
            {
                // Each text element gains one sibling per product language, named by the language
                // code and holding the translated text.
                foreach (AccLanguage l in GlobalsRegistry.ProductLanguages)
                {
                    string translation = Translator.TranslateVFSToLanguage(n.InnerText, l.Code);
                    XmlNode newNode = doc.CreateElement(l.Code);
                    newNode.InnerText = translation;

                    n.ParentNode.AppendChild(newNode);
                }
            }

            foreach (XmlNode n in doc.SelectNodes(@"//caption/font"))
            {
                XmlAttribute colorAttribute = n.Attributes["color"];
                if (colorAttribute != null)
                {
                    // Black for the bright skin, white otherwise; only fonts that already carry a
                    // color attribute change.
                    colorAttribute.Value = addBright ? "000000" : "FFFFFF";
                }
            }

            doc.Save(filename);
        }

    }
}
