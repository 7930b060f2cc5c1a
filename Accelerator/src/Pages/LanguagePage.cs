/*
 * Shows the first wizard page, where the user picks an installation language from the common
 * accelerator XML and clicks an image to continue. InitializeUI fills and places the controls, and
 * the click asks the wizard to move on. Validate stores the chosen locale, asks the upgrade
 * service whether a newer version exists and records the answer in Condition. It then builds one
 * breadcrumb per page of the graph loader's context list and initialises the breadcrumb control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Accelerator.Registry;
using Accelerator.Structure;
using Accelerator.Breadcrumb;
using Accelerator.Utilities;
using MELMETIX.Corelib;

namespace Accelerator.Pages
{
    class LanguagePage : AcceleratorWizardPage
    {
        protected ComboBox cbxLanguageInstallLanguage;
        protected PictureBox pbxLanguageContinue;
        protected Label lblVersion;

        #region construction

        public LanguagePage(MainForm Form, GraphFlow.Wizard Wizard) : base(Form, Wizard, ImageRegistry.Instance.ImgLargeBackground)
        {
            PageType = WizardPageType.Interactive;

            #region components

            this.cbxLanguageInstallLanguage = new ComboBox();
            this.cbxLanguageInstallLanguage.DropDownStyle = ComboBoxStyle.DropDownList;

            this.form.Controls.Add(this.cbxLanguageInstallLanguage);

            this.pbxLanguageContinue = new PictureBox();
            // Clicking the image is this page's only way to advance the wizard.
            this.pbxLanguageContinue.Click += new System.EventHandler(this.pbxLanguageContinueClick);
            this.form.Controls.Add(this.pbxLanguageContinue);

            this.lblVersion = new Label();
            this.form.Controls.Add(this.lblVersion);
            #endregion
        }

        /// <summary>
        /// Sets only the background; the controls used by InitializeUI, Show, Hide and Validate are
        /// created only by the other constructor.
        /// </summary>
        public LanguagePage()
        {
            this.background = ImageRegistry.Instance.ImgLargeBackground;
        }
        #endregion
        #region click

        protected void pbxLanguageContinueClick(object sender, EventArgs e)
        {
            this.wizard.Next(true);
        }

        #endregion
        #region util

        public override bool InitializeUI()
        {
            this.form.Font = UIRegistry.MainFont;

            this.cbxLanguageInstallLanguage.Left = 531;
            this.cbxLanguageInstallLanguage.Top = 370;
            this.cbxLanguageInstallLanguage.Width = 160;
            this.cbxLanguageInstallLanguage.DisplayMember = "Name";

            // Each language element supplies its code and name attributes. The combo box shows
            // Name through DisplayMember, while Validate later reads Code from the selected item.
            XmlNodeList nodeList = GlobalsRegistry.AcceleratorCommonXml.SelectNodes("/accelerator/languages/language");
            this.cbxLanguageInstallLanguage.Items.Clear();

            foreach (XmlNode node in nodeList)
            {
                AccLanguage language = new AccLanguage();
                language.Code = XmlEx.Value(node, "@code");
                language.Name = XmlEx.Value(node, "@name");
                this.cbxLanguageInstallLanguage.Items.Add(language);
            }
            // Selects the first language as the default. If the XML has no language elements, this
            // assignment throws because index 0 does not exist.
            this.cbxLanguageInstallLanguage.SelectedIndex = 0;
            this.cbxLanguageInstallLanguage.BringToFront();

            #region pictureboxes

            this.pbxLanguageContinue.Image = global::Accelerator.Properties.Resources.LanguageContinue;
            this.pbxLanguageContinue.BackColor = System.Drawing.Color.Transparent;
            this.pbxLanguageContinue.Width = this.pbxLanguageContinue.Image.Width;
            this.pbxLanguageContinue.Height = this.pbxLanguageContinue.Image.Height;

            // Set position
            this.pbxLanguageContinue.Left = this.cbxLanguageInstallLanguage.Left + this.cbxLanguageInstallLanguage.Width + 20;
            // Centres the button vertically on the combo box using integer division plus a
            // one-pixel shift; combo height 21 and image height 17 give Top = comboTop + 1 + 2.
            this.pbxLanguageContinue.Top = this.cbxLanguageInstallLanguage.Top + 1 + (this.cbxLanguageInstallLanguage.Height - this.pbxLanguageContinue.Height) / 2;
            this.pbxLanguageContinue.Cursor = Cursors.Hand;
            this.pbxLanguageContinue.BringToFront();

            #endregion

            // Get position            
            int left = 25;
            // These assignments run after the first placement, so the combo box ends at left 25,
            // top 405, and the button is re-centred 20 pixels to its right.
            int top = 405;
            this.cbxLanguageInstallLanguage.Left = left;
            this.cbxLanguageInstallLanguage.Top = top;
            this.pbxLanguageContinue.Top = cbxLanguageInstallLanguage.Top + 1 + (cbxLanguageInstallLanguage.Height - pbxLanguageContinue.Height) / 2;
            this.pbxLanguageContinue.Left = this.cbxLanguageInstallLanguage.Right + 20;

            #region Version label

            this.lblVersion.Name = "LblVersion";
            this.lblVersion.Left = 8;
            // Places the version text 5 pixels above the bottom of the form's client area, using
            // the label's height from before AutoSize is switched on.
            this.lblVersion.Top = form.ClientSize.Height - lblVersion.Height - 5;
            this.lblVersion.BackColor = System.Drawing.Color.Transparent;
            this.lblVersion.AutoSize = true;
            this.lblVersion.Text = GlobalsRegistry.VersionText;

            #endregion

            return base.InitializeUI();
        }

        public override bool Hide()
        {
            this.cbxLanguageInstallLanguage.Hide();
            this.pbxLanguageContinue.Hide();
            return base.Hide();
        }

        public override bool Show()
        {
            this.cbxLanguageInstallLanguage.Show();
            this.pbxLanguageContinue.Show();
            return base.Show();
        }

        private void BuildBreadCrumb(List<MELMETIX.Corelib.WizardPage> contextList, PageGraphLoader graphLoader)
        {
            // The foreach casts each element, so every entry must be an AcceleratorWizardPage.
            // Each page gets a new crumb in list order, filled from the context data for its
            // ContextId and starting as NotVisited.
            foreach (AcceleratorWizardPage page in contextList)
            {
                var contextData = graphLoader.GetContextData(page.ContextId);
                var crumb = this.form.breadCrumbControl.BreadCrumb.AddCrumb();
                page.Crumb = crumb;
                crumb.Heading = contextData.Header;
                crumb.Description = contextData.Description;
                crumb.ContextId = page.ContextId;
                crumb.State = BreadCrumbState.NotVisited;
            }
        }

        public override bool Validate()
        {
            bool valid = base.Validate();
            if (valid)
            {
                // Default outcome; it changes only when the update service returns an update node.
                this.Condition = "nonewversion";

                // Get initial settings
                if (this.PageType == MELMETIX.Corelib.WizardPageType.Automatic)
                {
                    // An automatic page has no user choice, so it is valid only if a locale was
                    // already stored in the registry.
                    valid = AcceleratorRegistry.Instance.InstallationLocale != null;
                }
                else
                {
                    AcceleratorRegistry.Instance.InstallationLocale = ((AccLanguage)this.cbxLanguageInstallLanguage.SelectedItem).Code;
                    #region updatecheck
                    // Any failure of the update request is swallowed. Condition then stays
                    // nonewversion and the wizard is not blocked.
                    try
                    {
                        var updateService = new melmetix.com.bia.upgrade.Update();
                        var logID = BIALicenseManager.Instance.LogGUID;

                        var updateNode = updateService.GetUpdateInfo(GlobalsRegistry.VersionName, "w1",
                            GlobalsRegistry.VersionText,logID);
                        if (updateNode != null)
                        {
                            GlobalsRegistry.UpgradeVersion = XmlEx.Value(updateNode, "@major") + "." +
                                              XmlEx.Value(updateNode, "@minor") + ".0." + XmlEx.Value(updateNode, "@build"); 
                            GlobalsRegistry.UpgradeFolder = XmlEx.Value(updateNode, "@folder");
                            GlobalsRegistry.UpgradeCabFileUrl = XmlEx.Value(updateNode, "@cabfile");
                            this.Condition = "newversion"; 
                        }
                    }
                    catch(Exception)
                    {
                        //ignore
                    }
                    #endregion
                }

                // Build navigation screens
                this.BuildBreadCrumb(this.form.graphLoader.ContextList, this.form.graphLoader);
                this.form.breadCrumbControl.InitializeBreadCrumb();


            }
            return valid;
        }

        #endregion

    }
}
