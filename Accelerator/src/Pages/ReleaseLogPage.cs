/*
 * Shows the release log of the newer version the update check found: per release its builds,
 * each marked with its category colour, and under each build its items, collapsed until the
 * build's expander is clicked. The log is asked from the update service each time the page is
 * shown; nothing is shown when the service has no answer. The links lead back to the upgrade
 * page ("back") or on to the menu ("menupage").
 */
using System;
using System.Windows.Forms;
using System.Xml;
using Accelerator.Controls;
using Accelerator.Registry;
using Accelerator.Utilities;

namespace Accelerator.Pages
{
    internal class ReleaseLogPage : AcceleratorWizardPage
    {
        protected LinkMenu linkMenu;
        private MenuItemDocBack backItem;
        private MenuItemUpgContinue continueItem;
        private Panel logPanel;

        public ReleaseLogPage(MainForm Form, GraphFlow.Wizard Wizard)
            : base(Form, Wizard, ImageRegistry.Instance.ImgLargeBackground)
        {
            logPanel = new Panel();
            logPanel.AutoScroll = true;
            logPanel.BackColor = System.Drawing.Color.White;
            form.Controls.Add(logPanel);

            linkMenu = new LinkMenu(form, false);
            linkMenu.Vertical = false;
            backItem = new MenuItemDocBack(this);
            continueItem = new MenuItemUpgContinue(this);
            linkMenu.Add(backItem);
            linkMenu.Add(continueItem);
        }

        public override bool InitializeUI()
        {
            bool returnValue = base.InitializeUI();
            form.Font = UIRegistry.MainFont;

            backItem.InitUI();
            continueItem.InitUI();

            logPanel.Left = 50;
            logPanel.Top = 200;
            logPanel.Width = form.ClientSize.Width - 2 * logPanel.Left;
            logPanel.Height = form.ClientSize.Height - logPanel.Top - 80;
            logPanel.Hide();

            linkMenu.ItemGap = 50;
            linkMenu.Left = logPanel.Left;
            linkMenu.Top = logPanel.Bottom + 20;
            return returnValue;
        }

        public override bool Show()
        {
            LoadReleaseLog();
            logPanel.Show();
            logPanel.BringToFront();
            linkMenu.Show();
            return base.Show();
        }

        public override bool Hide()
        {
            logPanel.Hide();
            linkMenu.Hide();
            return base.Hide();
        }

        /// <summary>
        /// Fills the panel from the service answer. Labels are docked to the top, so they are
        /// added in reverse order to appear in document order.
        /// </summary>
        private void LoadReleaseLog()
        {
            logPanel.Controls.Clear();
            XmlNode log = null;
            try
            {
                melmetix.com.bia.upgrade.Update updateService = new melmetix.com.bia.upgrade.Update();
                log = updateService.GetDownloadInfo(GlobalsRegistry.VersionName, "w1", GlobalsRegistry.VersionText, BIALicenseManager.Instance.LogGUID);
            }
            catch (Exception)
            {
                //nothing to show
            }
            if (log == null)
            {
                return;
            }

            System.Collections.Generic.List<Control> labels = new System.Collections.Generic.List<Control>();
            foreach (XmlNode releaseNode in log.SelectNodes("release"))
            {
                ReleaseLogLabel releaseLabel = new ReleaseLogLabel("none");
                releaseLabel.LabelText = AttributeValue(releaseNode, "name");
                labels.Add(releaseLabel);
                foreach (XmlNode buildNode in releaseNode.SelectNodes("build"))
                {
                    BuildLogLabel buildLabel = new BuildLogLabel(AttributeValue(buildNode, "category"));
                    buildLabel.LabelText = AttributeValue(buildNode, "name");
                    releaseLabel.AddSubItem(buildLabel);
                    labels.Add(buildLabel);
                    foreach (XmlNode itemNode in buildNode.SelectNodes("item"))
                    {
                        BuildItemLabel itemLabel = new BuildItemLabel();
                        itemLabel.LabelText = itemNode.InnerText.Trim();
                        buildLabel.AddSubItem(itemLabel);
                        labels.Add(itemLabel);
                    }
                }
            }

            for (int i = labels.Count - 1; i >= 0; i--)
            {
                labels[i].Dock = DockStyle.Top;
                logPanel.Controls.Add(labels[i]);
            }
            foreach (Control label in labels)
            {
                if (label is BuildLogLabel)
                {
                    ((BuildLogLabel)label).CollapseAll((BuildLogLabel)label);
                }
            }
        }

        private static string AttributeValue(XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes[name];
            return attribute != null ? attribute.Value : "";
        }
    }
}
