/*
 * Shown after a support upload: the support id the service assigned and the solutions it
 * suggested. xmlSolutions is the <solutions> element of the service answer; each child element is
 * one suggestion and its text is listed.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using Accelerator.Registry;

namespace Accelerator.Pages.UIForms
{
    public partial class SupportForm : Form
    {
        public SupportForm(string supportId, string xmlSolutions)
        {
            InitializeComponent();
            Font = UIRegistry.MainFont;
            Icon = Accelerator.Properties.Resources.AcceleratorIcon;

            Text = Translator.TranslateUI("liveSupportHeading", default(LangContext));
            redHeadingDescription1.HeadingText = String.Format(Translator.TranslateUI("liveSupportId{0}", default(LangContext)), supportId);
            okButton.Text = Translator.TranslateUI("ok", default(LangContext));

            XmlDocument document = new XmlDocument();
            document.LoadXml(xmlSolutions);
            foreach (XmlNode solution in document.DocumentElement.ChildNodes)
            {
                if (solution.NodeType == XmlNodeType.Element)
                {
                    solutionsTextBox.AppendText(solution.InnerText.Trim() + Environment.NewLine + Environment.NewLine);
                }
            }
        }
    }
}
