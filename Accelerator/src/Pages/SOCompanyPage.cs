/*
 * Hosts a ManualCompanyControl as an install wizard page. The control is sized to the page's
 * content box, and show, hide and validation are passed through to it.
 */
using Accelerator.Pages.PageControls;
using Accelerator.Registry;
using System.Windows.Forms;

namespace Accelerator.Pages
{
    public class SOCompanyPage : AcceleratorWizardInstallPage
    {
        private ManualCompanyControl pageControl;

        public SOCompanyPage(MainForm Form, GraphFlow.Wizard Wizard) : base(Form, Wizard)
        {
            this.pageControl = new ManualCompanyControl();
            this.form.Controls.Add(this.pageControl);
        }
        public override bool InitializeUI()
        {
            // Base initialisation runs first; the control then copies the location and size of
            // contentBox and initialises itself.
            bool result = base.InitializeUI();
            this.form.Font = UIRegistry.MainFont;

            this.pageControl.Location = this.contentBox.Location;
            this.pageControl.Size = this.contentBox.Size;
            this.pageControl.InitializeControl();
            return result;
        }

        public override bool Hide()
        {
            bool success = base.Hide();

            this.pageControl.Hide();
            return success;
        }
        public override bool Show()
        {
            bool success = base.Show();

            this.pageControl.Show();
            return success;
        }
        public override bool Validate()
        {
            // Short-circuits, so the control is validated only when the base page is valid.
            return base.Validate() && pageControl.ValidateControl();
        }

    }
}
