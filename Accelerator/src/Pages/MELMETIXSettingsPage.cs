/*
 * Wizard page that hosts a single MelmetixAdvancedControl filling contentBox and assigns its
 * default option values before the control's own InitializeUI call. Validation is handed entirely
 * to the control's ValidatePage. The form's left box button is disabled while this page is shown
 * and enabled again when it hides.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;

namespace Accelerator.Pages
{
    class MELMETIXSettingsPage : AcceleratorWizardInstallPage
    {
        MelmetixAdvancedControl melmetixAdvancedControl1;

        public MELMETIXSettingsPage(MainForm Form, GraphFlow.Wizard Wizard): base(Form, Wizard)
        {
            melmetixAdvancedControl1 = new MelmetixAdvancedControl();
            melmetixAdvancedControl1.BackColor = Color.White;
            melmetixAdvancedControl1.Name = "melmetixAdvancedControl1";

            form.Controls.Add(melmetixAdvancedControl1);
        }

        public override bool InitializeUI()
        {
            form.Font = Registry.UIRegistry.MainFont;
            
            // Leaves a 15-pixel margin on the left and right. The bottom meets contentBox's bottom
            // because the Top offset and the Height reduction are both 15.
            melmetixAdvancedControl1.Left = contentBox.Left + 15;
            melmetixAdvancedControl1.Top = contentBox.Top + 15;
            melmetixAdvancedControl1.Width = contentBox.Width - 30;
            melmetixAdvancedControl1.Height = contentBox.Height - 15;
            melmetixAdvancedControl1.BackupMELMETIX = true;
            melmetixAdvancedControl1.ConnectionName = "Analysis";
            melmetixAdvancedControl1.CreateNewConnection = false;
            melmetixAdvancedControl1.DeleteAllAnalysis = true;
            melmetixAdvancedControl1.InstallAnalysisAndReports = true;
            melmetixAdvancedControl1.InstallAnalysisAndReportsInFolder = false;
            melmetixAdvancedControl1.InstallNavigationBar = true;
            melmetixAdvancedControl1.OverwriteExistingAnalysis = true;
            melmetixAdvancedControl1.Padding = new Padding(20, 15, 20, 0);
            melmetixAdvancedControl1.RemoveAllExistingAnalysis = true;
            melmetixAdvancedControl1.TabIndex = 0;

            // Called only after all the property defaults above are assigned.
            melmetixAdvancedControl1.InitializeUI();

            return base.InitializeUI();
        }

        public override bool Hide()
        {
            bool baseReturn = base.Hide();
            
            melmetixAdvancedControl1.Hide();
            this.form.leftBox.ButtonEnabled = true;

            return baseReturn;
        }

        public override bool Show()
        {
            bool baseReturn = base.Show();

            melmetixAdvancedControl1.Show();
            // Disabled only while this page is visible; Hide turns it back on after the base page
            // hides.
            this.form.leftBox.ButtonEnabled = false;

            return baseReturn;
        }

        public override bool Validate()
        {
            // The base result is discarded, so only ValidatePage decides whether the wizard can
            // continue.
            base.Validate();

            return melmetixAdvancedControl1.ValidatePage();
        }
        
    }
}
