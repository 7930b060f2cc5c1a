using Accelerator.Utilities;
using System.Xml;
using MELMETIX.Corelib;
using Accelerator.MELMETIX_Settings;
using Accelerator.Registry;

namespace Accelerator.Utilities
{
    public class TARGITMelriVikXViewHandler : MELMETIXViewAndAnalysisHandler
    {

       public TARGITMelriVikXViewHandler(string filename)
           :base(filename)
        {
              
        }

        public override void RewriteFile(string connectionname)
        {  
            XmlDocument doc = new XmlDocument();
            doc.Load(filename);

            XmlNode modified_By_node = doc.SelectSingleNode("//modified");

            if (modified_By_node != null)
            {
                // Only the first modified element found anywhere in the document changes.
                modified_By_node.Attributes["user"].Value = "MELMETIX for LS Retail Demo";
            }

            if (GlobalsRegistry.Instance.InstallSampleAnalysisInFolder)
            {
                // Both the option form and the triggerfile element form are rewritten, since
                // either may hold the path.
                foreach (XmlNode xn in doc.SelectNodes("//option[@name='TriggerFile']"))
                {
                    xn.InnerText = xn.InnerText.Replace("vfs://Global/", "vfs://Global/LS Retail/");
                }

                foreach (XmlNode xn in doc.SelectNodes("//triggerfile"))
                {
                    xn.InnerText = xn.InnerText.Replace("vfs://Global/", "vfs://Global/LS Retail/");
                }
            }

           doc.Save(filename);  
        }

    }
}
