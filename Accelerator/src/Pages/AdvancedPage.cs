/*
 * Lays out wizard pages that share a white content area, a footer strip with left, home and right
 * buttons, and the breadcrumb under the header image. The base page hooks the form's Paint and the
 * right button's Click on Show and unhooks them on Hide, so every Show needs a matching Hide to
 * avoid duplicate handlers. AdvancedPage hosts an AdvancedTabControl whose IAdvancedPage controls
 * are refreshed on Show and checked in order on Validate.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Accelerator.GraphFlow;
using Accelerator.Properties;
using Accelerator.Registry;
using Accelerator.Pages.Advanced;

namespace Accelerator.Pages
{
    public class AcceleratorWizardInstallPage : AcceleratorWizardPage
    {

        protected Rectangle contentBox;
        protected Rectangle buttonBox;
   
        public AcceleratorWizardInstallPage(MainForm Form, Wizard Wizard)
            : base(Form, Wizard,ImageRegistry.Instance.ImgSmallBackground)
        {
            int buttonHeight = 60;
            int border = 1;
            // buttonBox is still an empty Rectangle here, so its Height adds 0. For example, with
            // a client area of 800×600, a 100-pixel header and a 30-pixel breadcrumb, the content
            // box starts at 130 and is 410 high and 799 wide.
            contentBox = new Rectangle(0, background.Height + form.breadCrumbControl.Height, form.ClientSize.Width - border, form.ClientSize.Height - background.Height - buttonBox.Height - form.breadCrumbControl.Height - buttonHeight);
            // The footer strip takes the bottom 60 pixels of the client area.
            buttonBox = new Rectangle(0, form.ClientSize.Height - buttonHeight, form.ClientSize.Width, buttonHeight);
            form.breadCrumbControl.Left = 0;
            form.breadCrumbControl.Top = background.Height;
            form.breadCrumbControl.Width = form.Width;
            int space = 5;
            // The home button is centred, and the right and left buttons sit 5 pixels from it. For
            // example, with a client width of 800 and a home image 50 wide, home sits at 375,
            // right at 430 and left at 330.
            int center = form.ClientSize.Width /2;
            form.leftBox.Left =  center - space -40 -Resources.Home.Width / 2;
            form.rightBox.Left = center +  space + Resources.Home.Width / 2;
            form.homeBox.Left = center - Resources.Home.Width / 2;
            form.leftBox.Top = buttonBox.Top + 2;
            form.rightBox.Top = buttonBox.Top + 2;
            form.homeBox.Top = buttonBox.Top + 5;

            
        }

        public void Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            int borderWidth = 1;
            // A gradient from white to white, so the content box is filled with solid white. A
            // 1-pixel white line is then drawn just above the stretched footer image.
            System.Drawing.Drawing2D.LinearGradientBrush bgBrush = new System.Drawing.Drawing2D.LinearGradientBrush(contentBox,Color.White,Color.White, 0f);
            e.Graphics.FillRectangle(bgBrush,contentBox);
            e.Graphics.DrawImage(Resources.footer, buttonBox);
            SolidBrush brush = new SolidBrush(Color.White);
            e.Graphics.FillRectangle(brush, 0, buttonBox.Top - borderWidth, form.ClientSize.Width, borderWidth);
            brush.Dispose();
            bgBrush.Dispose();
        }

        public void NextClick(object sender, EventArgs e)
        {
            // Clicking the right button advances the wizard.
            wizard.Next(true);
        }

        public override bool InitializeUI()
        {
            return base.InitializeUI();
        }

        public override bool Show()
        {
            form.Paint += Paint;
            form.rightBox.Click += NextClick;
            form.leftBox.BringToFront();
            form.leftBox.Show();
            form.rightBox.BringToFront();
            form.rightBox.Show();
            form.homeBox.BringToFront();
            form.homeBox.Show();
            form.breadCrumbControl.Show();
            // Marks this page's Crumb as current, which recomputes the state of every other crumb.
            form.breadCrumbControl.BreadCrumb.SetCurrentCrumb(Crumb);
            return base.Show();
        }

        public override bool Hide()
        {
            form.Paint -= Paint;
            form.rightBox.Click -= NextClick;
            form.leftBox.Hide();
            form.rightBox.Hide();
            form.homeBox.Hide();
            form.breadCrumbControl.Hide();
            return base.Hide();
        }

    }
    public class AdvancedPage : AcceleratorWizardInstallPage
    {
        AdvancedTabControl advancedTabPanel;
        public AdvancedPage(MainForm Form, Wizard Wizard)
            : base(Form, Wizard)
        {
            advancedTabPanel = new AdvancedTabControl();
            // The tab control is added to the form once, when the page is built; Show and Hide
            // only toggle its visibility.
            form.Controls.Add(advancedTabPanel);
        }

        private void buttonPanel_OnLinkClicked(string condition)
        {
            // Stores the clicked link's condition and then advances the wizard.
            Condition = condition;
            wizard.Next(true);
        }

        public override bool Hide()
        {
            advancedTabPanel.Hide();
            return base.Hide();
        }

        /// <summary>
        /// Sizes the tab panel to fit inside contentBox and initializes each IAdvancedPage control,
        /// without calling the base InitializeUI.
        /// </summary>
        public override bool InitializeUI()
        {

                form.Font = UIRegistry.MainFont;
                advancedTabPanel.Left = 2;
                advancedTabPanel.Top = contentBox.Top + 5;
                advancedTabPanel.Width = contentBox.Width - 1;
                advancedTabPanel.Height = contentBox.Height - 22;

                foreach (TabPage page in advancedTabPanel.Tabs)
                {
                    foreach (Control ctrl in page.Controls)
                    {
                        if (ctrl is IAdvancedPage)
                        {
                            ((IAdvancedPage)ctrl).InitializeUI();
                        }

                    }
                }
                return true;
        }

        public override bool Show()
        {
            IAdvancedPage summaryPage = null;

            foreach (TabPage page in advancedTabPanel.Tabs)
            {
                foreach (Control ctrl in page.Controls)
                {
                    // Each IAdvancedPage loads its data before building its UI.
                    if (ctrl is IAdvancedPage)
                    {
                        IAdvancedPage adv = (IAdvancedPage)ctrl;
                        adv.InitializeData();
                        adv.InitializeUI();
                    }
                    if (ctrl is AdvancedSummaryControl)
                    {
                        summaryPage = (ctrl as IAdvancedPage);
                    }
                }
            }
            // The summary control is initialized once more after the loop, so it rebuilds after
            // every tab has loaded its data.
            if (summaryPage != null)
            {
                summaryPage.InitializeUI();
            }
            advancedTabPanel.Show();
            advancedTabPanel.InitializeUI();

            // Back is disabled on this page; Next and Home are enabled.
            form.leftBox.ButtonEnabled = false;
            form.rightBox.ButtonEnabled = true;
            form.homeBox.ButtonEnabled = true;
            return base.Show();
        }

        public override bool Validate()
        {
            bool valid;
            valid = true;
            valid = base.Validate();
            // A "Default" condition is changed to "install" before the tabs are checked.
            if (Condition == "Default")
            {
                Condition = "install";
            }
            foreach (TabPage page in advancedTabPanel.Tabs)
            {
                foreach (Control ctrl in page.Controls)
                {
                    if (ctrl is IAdvancedPage)
                    {
                        // Because &= does not short-circuit, the first control checked is still
                        // validated when base.Validate has already failed. After the first
                        // failure, both loops stop and the remaining tabs are not validated.
                        valid &= ((IAdvancedPage)ctrl).ValidatePage();
                    }
                    if (!valid)
                    {
                        break;
                    }
                }
                if (!valid)
                {
                    break;
                }
            }
            return valid;
        }
    }
}
