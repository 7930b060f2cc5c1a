/*
 * Builds text-link menus on a WinForms MainForm and the wizard actions behind their entries.
 * LinkMenuItem is a label that changes color on hover and can put a preview image in its menu's
 * shared PictureBox. LinkMenu adds items to the form and lays them out in a vertical or horizontal
 * run. Header items are non-clickable titles. Clickable subclasses override Execute to open an
 * interactive URL, launch a local installer, or set a Condition on their wizard page and advance
 * the form's pages. Each subclass's InitUI sets its translated text.
 */
using Accelerator.Registry;
using Accelerator.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Accelerator
{
    public class LinkMenuItem : Label
    {
        /// <summary>
        /// Setting true also switches the cursor to a hand, but setting false leaves the cursor as
        /// it was.
        /// </summary>
        public bool Clickable
        {
            get { return clickable; }
            set
            {
                clickable = value;
                if (clickable) this.Cursor = Cursors.Hand;
            }
        }
        /// <summary>
        /// Defaults to true, so an item is clickable until a subclass such as HeaderItem turns it
        /// off.
        /// </summary>
        protected bool clickable = true;
        /// <summary>
        /// Preview shown in the menu's shared picture box while the item is hovered; null means no
        /// preview.
        /// </summary>
        public Image ImgVisualizer;
        /// <summary>
        /// Set by LinkMenu.Add; the hover handlers reach the shared picture box through this
        /// reference.
        /// </summary>
        internal LinkMenu menu;

        public LinkMenuItem()
        {
            this.AutoSize = true;
            this.BackColor = Color.Transparent;

            // Click is wired to the virtual Execute, so subclasses supply their action by
            // overriding it.
            this.Click += Execute;
            this.MouseEnter += Hover;
            this.MouseLeave += Unhover;
        }

        public void Hover(object sender, EventArgs e)
        {
            // Headers and hidden items get no highlight.
            if (Clickable && Visible)
            {
                this.ForeColor = UIRegistry.GetColor("hoverColor");
                if (ImgVisualizer != null)
                {
                    // The shared box is sized to the image so the whole preview shows.
                    menu.pbxVisualizer.Image = ImgVisualizer;
                    menu.pbxVisualizer.Width = ImgVisualizer.Width;
                    menu.pbxVisualizer.Height = ImgVisualizer.Height;
                    menu.pbxVisualizer.Show();
                }
            }
        }

        public void Unhover(object sender, EventArgs e)
        {
            // Only clickable items are reset, and the color returns to black rather than to the
            // color it had before hovering.
            if (Clickable)
            {
                this.ForeColor = Color.Black;
                if (ImgVisualizer != null)
                {
                    menu.pbxVisualizer.Hide();
                }
            }
        }

        /// <summary>
        /// Empty here; subclasses override it, and some call this base version at the end.
        /// </summary>
        public virtual void Execute(object sender, EventArgs e)
        {
        }


    }

    public class LinkMenu
    {
        internal MainForm form;
        /// <summary>
        /// List order is the display order used by Show.
        /// </summary>
        protected List<LinkMenuItem> items = new List<LinkMenuItem>();
        /// <summary>
        /// Created only when Visualize is true and shared by every item in the menu.
        /// </summary>
        internal PictureBox pbxVisualizer;
        public bool Visualize;

        public bool Vertical = true;
        public int Left;
        public int Top;
        /// <summary>
        /// HeaderGap is added before any header that is not first. ItemGap is the step between
        /// items: a fixed offset when vertical, and a gap after the previous item's width when
        /// horizontal.
        /// </summary>
        public int HeaderGap = 40;
        public int ItemGap = 20;
        public int VisualizerLeft;
        public int VisualizerTop;

        public LinkMenu(MainForm Form, bool Visualize)
        {
            form = Form;
            this.Visualize = Visualize;
            items = new List<LinkMenuItem>();
            if (this.Visualize == true)
            {
                pbxVisualizer = new PictureBox();
                pbxVisualizer.Hide();
                pbxVisualizer.BackColor = Color.Transparent;
                form.Controls.Add(pbxVisualizer);
                // Added to the form at construction; items added later are brought in front of it.
                pbxVisualizer.BringToFront();
            }
        }

        public void Add(LinkMenuItem Item)
        {
            // The back reference must be set here, because hovering an item with an image uses
            // menu.pbxVisualizer.
            Item.menu = this;
            items.Add(Item);
            form.Controls.Add(Item);
            Item.BringToFront();
        }

        public int ItemCount()
        {
            return items.Count;
        }

        public void Show()
        {
            if (Visualize)
            {
                // The box is placed and shown on every Show, even before any hover, holding
                // whatever image was last set.
                pbxVisualizer.Left = VisualizerLeft;
                pbxVisualizer.Top = VisualizerTop;
                pbxVisualizer.Show();
            }
            int position;

            // Example, vertical with Top 100 and default gaps: a header at 100 moves position to
            // 110, then items at 130 and 150, a second header at 190 moves it to 200, and the next
            // item lands at 220.
            if (Vertical)
                position = Top;
            else
                position = Left;

            for (int i = 0; i < items.Count; i++)
            {
                LinkMenuItem item = items[i];

                // The cross-axis coordinate is the same for every item.
                if (Vertical)
                    item.Left = Left;
                else
                    item.Top = Top;

                if (i > 0)
                {
                    // When vertical, ItemGap alone is added, so item height is not taken into
                    // account.
                    if (item.Clickable)
                        position += (Vertical ? ItemGap : items[i - 1].Width + ItemGap);
                    else
                        position += HeaderGap;
                }
                if (Vertical)
                    item.Top = position;
                else
                    item.Left = position;

                // Added after the header is placed, so the item following a header is pushed 10
                // pixels further.
                if (!item.Clickable)
                    position += 10;

                item.BringToFront();
                item.Show();
            }
        }

        public void Hide()
        {
            foreach (LinkMenuItem item in items)
            {
                item.Hide();
            }
            if (Visualize)
                pbxVisualizer.Hide();
        }
    }

    /// <summary>
    /// Represents a menu Item which serves as a menu header (and thus is not directly clickable).
    /// </summary>
    public class HeaderItem : LinkMenuItem
    {
        public HeaderItem() : base()
        {
        }

        /// <summary>
        /// Turning Clickable off here leaves the default cursor, since the setter only changes it
        /// when true.
        /// </summary>
        public virtual void SetText(string Title)
        {
            Text = Title;
            Clickable = false;
            Font = UIRegistry.MenuHeaderFont;
            ForeColor = Color.Black;
        }
    }


    public class ClickableItem : LinkMenuItem
    {
        protected AcceleratorWizardPage parentPage;

        /// <summary>
        /// The page is kept so subclasses can set its Condition and move the wizard forward.
        /// </summary>
        public ClickableItem(AcceleratorWizardPage parentPage) : base()
        {
            this.Clickable = true;
            this.Font = UIRegistry.MenuItemFont;
            this.ForeColor = Color.Black;
            this.parentPage = parentPage;
        }

        public void SetText(string text)
        {
            this.Text = text;
        }
    }



    public class MenuItemPrepare : HeaderItem
    {
        public MenuItemPrepare() : base()
        {
        }

        public void InitUI()
        {
            // The context argument is a one-element array holding its default element.
            this.SetText(Translator.TranslateUI("MenuItemPrepare", new LangContext[1]));
        }
    }

    public class MenuItemDocumentation : ClickableItem
    {
        public MenuItemDocumentation(AcceleratorWizardPage page) : base(page)
        {
            ImgVisualizer = ImageRegistry.Instance.ImgMenuRead;
        }

        public void InitUI()
        {
            this.SetText(Translator.TranslateUI("MenuItemDocumentation", new LangContext[1]));
        }

        public override void Execute(object sender, EventArgs e)
        {
            // Removes the listed year substrings and "inmemory" from the version name and
            // uppercases the rest. For example "Pro2017" becomes "PRO" and the key
            // "DocumentationPRO". Without an interactive URL for that key, the wizard goes to the
            // "documentation" branch instead.
            string tag = GlobalsRegistry.VersionName.Replace("2005", "").Replace("2008", "").Replace("2012", "").Replace("2014", "").Replace("2016", "").Replace("2017", "").Replace("2019", "").Replace("inmemory", "").ToUpper();
            string key = "Documentation" + tag;
            if (InteractiveContentHelper.CanOpenInteractiveUrl(key))
                InteractiveContentHelper.OpenInteractiveUrl(key);
            else
            {
                parentPage.Condition = "documentation";
                parentPage.form.Pages.Next(true);
            }
        }

    }

    public class MenuItemWatchTutorial : ClickableItem
    {

        public MenuItemWatchTutorial(AcceleratorWizardPage page) : base(page)
        {
            ImgVisualizer = ImageRegistry.Instance.ImgMenuRead;
        }

        public void InitUI()
        {
            this.SetText(Translator.TranslateUI("MenuItemWatchTutorial", new LangContext[1]));
        }

        public override void Execute(object sender, EventArgs e)
        {
            // Unlike the documentation item, this does not remove "inmemory", so such names keep
            // "INMEMORY" in the key.
            string tag = GlobalsRegistry.VersionName.Replace("2005", "").Replace("2008", "").Replace("2012", "").Replace("2014", "").Replace("2016", "").Replace("2017", "").Replace("2019", "").ToUpper();
            InteractiveContentHelper.OpenInteractiveUrl("VideoLink" + tag);
        }
    }



    public class MenuItemInstallSuite : ClickableItem
    {
        public MenuItemInstallSuite(AcceleratorWizardPage page) : base(page)
        {
            ImgVisualizer = ImageRegistry.Instance.ImgMenuInstall;
        }

        public void InitUI()
        {
            this.SetText(Translator.TranslateUI("MenuItemInstallSuite", new LangContext[1]));
            // Enabled if the download URL can be opened or the installer file exists next to the
            // executable.
            this.Enabled = InteractiveContentHelper.CanOpenInteractiveUrl("DownloadLinkSuite2014");
            if (!this.Enabled)
                this.Enabled = File.Exists(Path.Combine(GlobalsRegistry.Instance.GetExePath(), @"Common\Analysis\MELMETIXDecisionSuite64.msi"));
        }

        public override void Execute(object sender, EventArgs e)
        {
            // The local installer is preferred over the download link, which is the reverse of the
            // order InitUI checks them in.
            if (File.Exists(Path.Combine(GlobalsRegistry.Instance.GetExePath(), @"Common\Analysis\MELMETIXDecisionSuite64.msi")))
            {
                using (Process process = new Process())
                {
                process.StartInfo.FileName = Path.Combine(GlobalsRegistry.Instance.GetExePath(), @"Common\Analysis\MELMETIXDecisionSuite64.msi");
                process.StartInfo.CreateNoWindow = true;
                // Shell execute lets Windows open the .msi with its associated handler.
                // WaitForExit then blocks the calling thread until the installer closes.
                process.StartInfo.UseShellExecute = true;
                if (process.Start())
                    process.WaitForExit();
                }
            }
            else
                InteractiveContentHelper.OpenInteractiveUrl("DownloadLinkSuite2014");
            // The base Execute does nothing.
            base.Execute(sender, e);
        }
    }


    public class MenuItemRequirements : ClickableItem
    {
        public MenuItemRequirements(AcceleratorWizardPage page) : base(page)
        {
            ImgVisualizer = ImageRegistry.Instance.ImgMenuCheck;
        }

        public void InitUI()
        {
            this.SetText(Translator.TranslateUI("MenuItemRequirements", new LangContext[1]));
        }

        public override void Execute(object sender, EventArgs e)
        {
            // Set before advancing so the pages that follow can read which path was chosen.
            GlobalsRegistry.pageTag = "noinstall";

            parentPage.Condition = "requirements";
            parentPage.form.Pages.Next(true);
            base.Execute(sender, e);
        }

    }

    public class MenuItemInstall : HeaderItem
    {
        public MenuItemInstall() : base()
        {
        }

        public void InitUI()
        {
            this.SetText(Translator.TranslateUI("MenuItemInstall", new LangContext[1]));
        }
    }

    public class MenuItemAccelerator : ClickableItem
    {
        public MenuItemAccelerator(AcceleratorWizardPage page) : base(page)
        {
            ImgVisualizer = ImageRegistry.Instance.ImgMenuInstall;
        }

        public void InitUI()
        {
            this.SetText(Translator.TranslateUI("MenuItemAccelerator", new LangContext[1]));
        }

        public override void Execute(object sender, EventArgs e)
        {
            // Same sequence as the requirements item, but tagged "install" with the "install"
            // condition.
            GlobalsRegistry.pageTag = "install";

            parentPage.Condition = "install";
            parentPage.form.Pages.Next(true);
            base.Execute(sender, e);
        }
    }
}
