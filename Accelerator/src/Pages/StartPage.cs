/*
 * Serves as the wizard page that chooses between a new installation and loading a saved project. A
 * project can be picked from a list found under the server data directory's parent, or browsed to
 * with a file dialog. Each time the page is shown it rescans that folder and checks each XML
 * file's header. It sorts the accepted files and fills an owner-drawn list, disabling the list
 * option when nothing is found. One shared handler clears the inputs of whichever options are not
 * checked, and clicking the list or the browse button checks the matching option. Validate sets
 * Condition to "next" or "project". For a project, it records the chosen file globally only after
 * that file's source system loads without error.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Data;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using Accelerator.Registry;
using Accelerator.MELMETIX_Settings;
using Accelerator.Utilities;
using System.Management;
using Accelerator.GraphFlow;

namespace Accelerator.Pages
{
    public class StartPage : AcceleratorWizardInstallPage
    {
        protected ListBox projectList;
        protected RadioButton newRadioButton;
        protected RadioButton projectFromListRadioButton;
        protected RadioButton projectBrowseRadioButton;
        protected TextBox txtBrowse;
        protected Button btnBrowse;
        protected Label noProjectsListLabel;
        protected Label projectsPathLabel;

        /// <summary>
        /// The possible orders for the project list; LoadProjects applies the one held in
        /// sortOrder.
        /// </summary>
        private enum ProjectSortOrder { DateDescending, NameDescending, DateAscending, NameAscending };
        /// <summary>
        /// Never assigned in this class, so it keeps the enum default DateDescending and the list
        /// shows the newest projects first.
        /// </summary>
        private ProjectSortOrder sortOrder;
        /// <summary>
        /// Rebuilt by LoadProjects on each Show. List box indexes match this list's indexes one to
        /// one, and Validate relies on that.
        /// </summary>
        private List<BIAProjectFileInfo> projectFiles;
        /// <summary>
        /// Pixel padding left of and above item text, also added below it when measuring height.
        /// </summary>
        int ItemMargin = 3;
        /// <summary>
        /// Pixel inset of the selection highlight inside an item's bounds.
        /// </summary>
        int SelectMargin = 2;

        /// <summary>
        /// Creates and places every control with fixed coordinates based on contentBox and the form
        /// width; InitializeUI only supplies captions.
        /// </summary>
        public StartPage(MainForm Form, Wizard Wizard)
            : base(Form,Wizard)
        {
            form.Font = UIRegistry.MainFont;

            // New radio button
            newRadioButton = new RadioButton();
            newRadioButton.Name = "newInstallation";
            newRadioButton.Left = 100;
            newRadioButton.Top = contentBox.Top + 45;
            newRadioButton.Width = 250;
            newRadioButton.BackColor = Color.Transparent;
            newRadioButton.CheckedChanged += new EventHandler(RadioCheckedChanged);
            form.Controls.Add(newRadioButton);

            // Load Project From List
            projectFromListRadioButton = new RadioButton();
            projectFromListRadioButton.Name = "loadProjectFromList";
            projectFromListRadioButton.Left = newRadioButton.Left;
            projectFromListRadioButton.Top = newRadioButton.Bounds.Bottom + 15;
            projectFromListRadioButton.Width = 250;
            projectFromListRadioButton.BackColor = Color.Transparent;
            projectFromListRadioButton.CheckedChanged += new EventHandler(RadioCheckedChanged);
            form.Controls.Add(projectFromListRadioButton);

            projectList = new ListBox();
            projectList.Name = "listBoxProjectList";
            projectList.BorderStyle = BorderStyle.FixedSingle;
            projectList.Left = newRadioButton.Left + 19;
            projectList.Top = projectFromListRadioButton.Bottom + 10;
            projectList.AutoSize = false;
            // Form width minus twice the left offset, plus 19; e.g. a 700-pixel form with a list
            // Left of 119 gives 700 - 238 + 19 = 481.
            projectList.Width = form.Width - projectList.Left * 2 + 19;
            projectList.Height = 150;
            projectList.HorizontalScrollbar = false;
            // Variable-height owner drawing lets each two-line entry (name and save date) be
            // measured and painted by the handlers below.
            projectList.DrawMode = DrawMode.OwnerDrawVariable;
            projectList.MeasureItem += new MeasureItemEventHandler(projectList_MeasureItem);
            projectList.DrawItem += new DrawItemEventHandler(projectList_DrawItem);
            projectList.Click += new EventHandler(projectList_Click);
            form.Controls.Add(projectList);

            // Load Project Browse
            projectBrowseRadioButton = new RadioButton();
            projectBrowseRadioButton.Name = "loadProjectBrowse";
            projectBrowseRadioButton.Left = newRadioButton.Left;
            projectBrowseRadioButton.Top = projectList.Bounds.Bottom + 25;
            projectBrowseRadioButton.Width = 250;
            projectBrowseRadioButton.BackColor = Color.Transparent;
            projectBrowseRadioButton.CheckedChanged += new EventHandler(RadioCheckedChanged);
            form.Controls.Add(projectBrowseRadioButton);

            txtBrowse = new TextBox();
            txtBrowse.Name = "txtBrowse";
            txtBrowse.BorderStyle = BorderStyle.FixedSingle;
            txtBrowse.Left = projectList.Left;
            txtBrowse.Top = projectBrowseRadioButton.Bottom + 10;
            txtBrowse.Width = projectList.Width - 32;
            txtBrowse.ReadOnly = true;
            // Disabled and read-only because only BrowseClick sets the path, storing the parsed
            // file info in Tag at the same time.
            txtBrowse.Enabled = false;
            form.Controls.Add(txtBrowse);

            btnBrowse = new Button();
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Left = txtBrowse.Right + 5;
            btnBrowse.Top = txtBrowse.Bounds.Top;
            btnBrowse.Height = txtBrowse.Height;
            btnBrowse.Width = 27;
            btnBrowse.Text = "...";
            btnBrowse.Click += new EventHandler(BrowseClick);
            form.Controls.Add(btnBrowse);

            noProjectsListLabel = new Label();
            noProjectsListLabel.Name = "noProjectsListLabel";
            noProjectsListLabel.TextAlign = ContentAlignment.MiddleCenter;
            noProjectsListLabel.Width = projectList.Width - 50;
            // Centered horizontally and vertically over the list box, where it shows the
            // empty-list message.
            noProjectsListLabel.Left = projectList.Left + (projectList.Width - noProjectsListLabel.Width) / 2;
            noProjectsListLabel.Top = projectList.Top + (projectList.Height - noProjectsListLabel.Height) / 2;
            noProjectsListLabel.BackColor = Color.Transparent;
            noProjectsListLabel.ForeColor = Color.Gray;
            noProjectsListLabel.Font = new Font(form.Font, FontStyle.Italic);
            noProjectsListLabel.AutoEllipsis = true;
            noProjectsListLabel.AutoSize = false;
            form.Controls.Add(noProjectsListLabel);

            projectsPathLabel = new Label();
            projectsPathLabel.Name = "projectsPathLabel";
            projectsPathLabel.Width = projectList.Width;
            projectsPathLabel.Left = projectList.Left;
            projectsPathLabel.Top = projectList.Bounds.Bottom + 3;
            projectsPathLabel.BackColor = Color.Transparent;
            projectsPathLabel.ForeColor = Color.Gray;
            projectsPathLabel.Text = "path";
            // A small 7-point font for the folder path shown under the list.
            projectsPathLabel.Font = new Font(form.Font.FontFamily, 7.0f);
            projectsPathLabel.AutoEllipsis = true;
            projectsPathLabel.AutoSize = false;
            form.Controls.Add(projectsPathLabel);
        }

        /// <summary>
        /// Sets only the translated captions; the layout was fixed in the constructor.
        /// </summary>
        public override bool InitializeUI()
        {
            newRadioButton.Text = Translator.TranslateUI("startPageNewInstallation");
            projectFromListRadioButton.Text = Translator.TranslateUI("startPageLoadProjectFromList");
            projectBrowseRadioButton.Text = Translator.TranslateUI("startPageLoadProjectBrowse");
            noProjectsListLabel.Text = Translator.TranslateUI("startPageNoProjectsFound");
            return base.InitializeUI();
        }

        public override bool Hide()
        {
            projectList.Hide();
            newRadioButton.Hide();
            projectFromListRadioButton.Hide();
            projectBrowseRadioButton.Hide();
            txtBrowse.Hide();
            btnBrowse.Hide();
            noProjectsListLabel.Hide();
            projectsPathLabel.Hide();

            return base.Hide();
        }

        public override bool Show()
        {
            // The wait cursor covers the recursive folder scan and the XML parsing in
            // LoadProjects.
            Cursor.Current = Cursors.WaitCursor;
            LoadProjects();

            projectList.Items.Clear();
            foreach (BIAProjectFileInfo file in projectFiles)
            {
                // Each entry is the file name without extension, then a second line with the save
                // date. That embedded newline is why items need variable-height drawing.
                String item = Path.GetFileNameWithoutExtension(file.File.FullName);
                item += "\n" + Translator.TranslateUI("saveDate") + ": " + file.SavedDate.ToShortDateString();

                projectList.Items.Add(item);
            }

            // With no projects the list option is disabled. If it was the checked choice, the
            // selection falls back to New so that Validate never indexes an empty list.
            if (projectFiles.Count < 1)
            {
                noProjectsListLabel.Show();

                if (projectFromListRadioButton.Checked)
                {
                    newRadioButton.Checked = true;
                }

                projectFromListRadioButton.Enabled = false;
            }
            else
            {
                noProjectsListLabel.Hide();
                projectFromListRadioButton.Enabled = true;
            }


            Cursor.Current = Cursors.Default;

            // On first display none is checked, so New becomes the default.
            if (!newRadioButton.Checked && !projectBrowseRadioButton.Checked && !projectFromListRadioButton.Checked)
            {
                newRadioButton.Checked = true;
            }

            projectList.Show();
            projectsPathLabel.Show();
            newRadioButton.Show();
            projectFromListRadioButton.Show();
            projectBrowseRadioButton.Show();
            txtBrowse.Show();
            btnBrowse.Show();

            if (MELMETIXSuiteSettings.Instance.ANTServerDataDirectory != null)
            {
                // Shows the folder that LoadProjects scans, built from the same parent-directory
                // path.
                projectsPathLabel.Text = MELMETIXSuiteSettings.Instance.ANTServerDataDirectory.Parent.FullName + "\\BIA\\Projects\\..";
            }

            return base.Show();
        }

        /// <summary>
        /// Sets Condition to steer the wizard. Early returns of false keep the user on this page
        /// with an error shown.
        /// </summary>
        public override bool Validate()
        {
            bool ok = base.Validate();

            if (ok)
            {
                if (newRadioButton.Checked)
                {
                    // A new installation clears any project file chosen earlier.
                    GlobalsRegistry.Instance.ProjectFileToLoad = null;
                    Condition = "next";
                }
                else
                {
                    BIAProjectFileInfo file = null;

                    try
                    {
                        if (projectFromListRadioButton.Checked)
                        {
                            // -1 means nothing is selected. Any other index maps straight into
                            // projectFiles because the list was filled from it in the same order.
                            if (projectList.SelectedIndex == -1)
                            {
                                form.ShowErrorMessage(Translator.TranslateUI("startPageSelectProject"));
                                return false;
                            }
                            file = projectFiles[projectList.SelectedIndex];
                        }
                        else
                        {
                            // An empty path means no file was accepted through the dialog.
                            if (txtBrowse.Text == "")
                            {
                                form.ShowErrorMessage(Translator.TranslateUI("startPageSelectProject"));
                                return false;
                            }
                            // The file info parsed in BrowseClick is taken from the text box's Tag
                            // instead of being read again.
                            file = txtBrowse.Tag as BIAProjectFileInfo;
                        }

                        // The project's source system must load before the file is accepted; if it
                        // fails, the returned message is shown and the page stays.
                        ErrorObject error = SolutionSpecificProjectHelper.Instance.LoadProjectSourceSystem(file.File);

                        if (error.Error)
                        {
                            form.ShowErrorMessage(error.ErrorMessage);
                            return false;
                        }

                        // Recorded only after the source system loaded, so a failed load leaves
                        // the previous choice in place.
                        GlobalsRegistry.Instance.ProjectFileToLoad = file.File;
                        Condition = "project";
                    }
                    catch (Exception exception)
                    {
                        // Any exception in the load path is shown as a translated prefix, a blank
                        // line and the exception message.
                        string m = Translator.TranslateUI("exceptionLoadProject");
                        m += "\n\n";
                        m += exception.Message;
                        form.ShowErrorMessage(m);
                        return false;
                    }
                }
            }

            return ok;
        }

        /// <summary>
        /// Starts from an empty list on each call. With no data directory configured, or no
        /// Projects folder, the list stays empty and Show displays the no-projects label.
        /// </summary>
        private void LoadProjects()
        {
            projectFiles = new List<BIAProjectFileInfo>();

            if (MELMETIXSuiteSettings.Instance.ANTServerDataDirectory != null)
            {
                string directory = MELMETIXSuiteSettings.Instance.ANTServerDataDirectory.Parent.FullName + "\\BIA\\Projects";

                if (Directory.Exists(directory))
                {
                    // Descends into all subfolders and keeps only the XML files whose header
                    // passes ValidateProjectHeader.
                    RecursiveFileLoad(new DirectoryInfo(directory), projectFiles);

                    // The LINQ ordering builds a new list, so projectFiles is reassigned instead
                    // of sorted in place.
                    switch (sortOrder)
                    {
                        case ProjectSortOrder.DateAscending:
                            projectFiles = projectFiles.OrderBy(x => x.SavedDate).ToList();
                            break;
                        case ProjectSortOrder.DateDescending:
                            projectFiles = projectFiles.OrderByDescending(x => x.SavedDate).ToList();
                            break;
                        case ProjectSortOrder.NameAscending:
                            projectFiles = projectFiles.OrderBy(x => x.File.Name).ToList();
                            break;
                        case ProjectSortOrder.NameDescending:
                            projectFiles = projectFiles.OrderByDescending(x => x.File.Name).ToList();
                            break;                        
                    }
                }
            }
        }

        /// <summary>
        /// Shared by all three radio buttons and raised for both the option being unchecked and the
        /// one being checked. It clears the inputs belonging to the options not selected, so
        /// Validate sees only data for the current choice.
        /// </summary>
        private void RadioCheckedChanged(object sender, EventArgs e)
        {
            if (newRadioButton.Checked)
            {
                txtBrowse.Text = string.Empty;
                projectList.SelectedIndex = -1;
            }
            else if (projectFromListRadioButton.Checked)
            {
                txtBrowse.Text = string.Empty;
            }
            else if (projectBrowseRadioButton.Checked)
            {
                projectList.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Depth-first: a folder's matching files are added before its subfolders are visited, and
        /// the result is sorted afterwards by LoadProjects.
        /// </summary>
        private void RecursiveFileLoad(DirectoryInfo dir, List<BIAProjectFileInfo> list)
        {
            foreach (FileInfo f in dir.GetFiles("*.xml"))
            {
                BIAProjectFileInfo file = new BIAProjectFileInfo(f);

                if (ValidateProjectHeader(file))
                {
                    list.Add(file);
                }
            }

            foreach (DirectoryInfo d in dir.GetDirectories())
            {
                RecursiveFileLoad(d, list);
            }
        }

        /// <summary>
        /// Checks the browse option first, which makes the shared handler clear the list selection,
        /// and then opens the dialog. Cancelling leaves any earlier path and Tag unchanged.
        /// </summary>
        protected void BrowseClick(object sender, EventArgs e)
        {
            projectBrowseRadioButton.Checked = true;

            OpenFileDialog d = new OpenFileDialog();
            d.Filter = @"XML File (*.xml)|*.xml";
            if (d.ShowDialog() == DialogResult.OK)
            {
                Cursor.Current = Cursors.WaitCursor;

                BIAProjectFileInfo file = new BIAProjectFileInfo(d.FileName);

                // A file whose header fails is rejected with an error, and the text box and Tag
                // keep their earlier values.
                if (ValidateProjectHeader(file))
                {
                    txtBrowse.Text = d.FileName;
                    txtBrowse.Tag = file;
                }
                else
                {
                    form.ShowErrorMessage(Translator.TranslateUI("openProjectCouldNotValidate"));
                }
                Cursor.Current = Cursors.Default;
            }
        }

        protected void projectList_Click(object sender, EventArgs e)
        {
            // Checking this option also clears the browse path through the shared handler.
            projectFromListRadioButton.Checked = true;
        }

        /// <summary>
        /// Returns true only when all of these hold: the root biaproject element has non-empty
        /// verticalid and version attributes, and verticalid matches the platform-independent
        /// version name ignoring case. The timestamp must also parse, the version must be at least
        /// 2, and the element needs a source child. It fills SavedDate and ContainsSourceInfo on
        /// the object it is given. Any read or parse exception yields false.
        /// </summary>
        private bool ValidateProjectHeader(BIAProjectFileInfo file)
        {
            try
            {
                XPathDocument x;
                XmlReaderSettings settings = new XmlReaderSettings();
                // With DTDs ignored and no resolver set, DTD references and external entities are
                // not fetched while reading.
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(file.File.FullName, settings))
                {
                    x = new XPathDocument(reader);
                }
                // Matches a root element named biaproject; any other root gives Count 0 and falls
                // through to false.
                XPathNodeIterator i = x.CreateNavigator().Select("biaproject");

                if (i.Count > 0)
                {
                    i.MoveNext();

                    string versionName = i.Current.GetAttribute("verticalid", "");
                    string version = i.Current.GetAttribute("version", "");
                    string time = i.Current.GetAttribute("timestamp", "");

                    if (!string.IsNullOrEmpty(versionName) && !string.IsNullOrEmpty(version) && string.Compare(GlobalsRegistry.PlatformIndependentVersionName, versionName, true) == 0)
                    {
                        // The timestamp must match this exact pattern; anything else throws and is
                        // caught below as false. SavedDate is set before the version check runs.
                        file.SavedDate = DateTime.ParseExact(time, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

                        // Parsed with a period as the decimal separator whatever the machine
                        // culture; e.g. "2.1" passes, while "1.9" fails and ends at the final
                        // return false.
                        if (Convert.ToDecimal(version, new System.Globalization.CultureInfo("en-US")) >= 2m)
                        {
                            i = i.Current.Select("source");
                            if (i.Count > 0)
                            {
                                // This flag is set only on this success path.
                                file.ContainsSourceInfo = true;

                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }                        
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Height is the measured two-line text height plus ItemMargin above and below; e.g. text
        /// measuring 30.6 pixels gives 30 + 3 * 2 = 36.
        /// </summary>
        private void projectList_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            string text = (string)(sender as ListBox).Items[e.Index];
            SizeF size = e.Graphics.MeasureString(text, form.Font);

            e.ItemHeight = (int)size.Height + ItemMargin * 2;
            e.ItemWidth = (int)size.Width;
        }

        private void projectList_DrawItem(object sender, DrawItemEventArgs e)
        {
            ListBox listBox = (sender as ListBox);
            // DrawItem can be raised with index -1 when the list is empty, and nothing is painted
            // in that case.
            if (e.Index < 0)
            {
                return;
            }
            string text = (string)listBox.Items[e.Index];
            e.DrawBackground();

            // A selected item gets a white full background with a colored rectangle inset by
            // SelectMargin on each side; e.g. a 36-pixel item gets a 32-pixel highlight.
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                Rectangle r = e.Bounds;
                r.X += SelectMargin;
                r.Y += SelectMargin;
                r.Width -= SelectMargin * 2;
                r.Height -= SelectMargin * 2;

                using (SolidBrush whiteBrush = new SolidBrush(System.Drawing.Color.White))
                using (SolidBrush selectBrush = new SolidBrush(UIRegistry.GetColor("firstGradientColor")))
                {
                    e.Graphics.FillRectangle(whiteBrush, e.Bounds);
                    e.Graphics.FillRectangle(selectBrush, r);
                }
                e.Graphics.DrawString(text, form.Font, SystemBrushes.HighlightText, e.Bounds.Left + ItemMargin, e.Bounds.Top + ItemMargin);
            }
            else
            {
                using (SolidBrush b = new System.Drawing.SolidBrush(e.ForeColor))
                {
                    e.Graphics.DrawString(text, form.Font, b, e.Bounds.Left + ItemMargin, e.Bounds.Top + ItemMargin);
                }
            }

            // Draws a light gray separator along the top edge of every item except the first.
            if (e.Index > 0 && e.Index < listBox.Items.Count)
            {
                var startPos = new System.Drawing.Point(e.Bounds.Left + ItemMargin, e.Bounds.Top);
                var endPos = new System.Drawing.Point(e.Bounds.Right - ItemMargin, e.Bounds.Top);

                using (var pen = new System.Drawing.Pen(System.Drawing.Color.LightGray, 1))
                {
                    e.Graphics.DrawLine(pen, startPos, endPos);
                }
                
            }
            
            // Paints the focus rectangle last so it sits on top of the item drawing.
            e.DrawFocusRectangle();
        }
    }

    /// <summary>
    /// Pairs a project file with values read from its header. SavedDate and ContainsSourceInfo stay
    /// at their defaults until ValidateProjectHeader fills them.
    /// </summary>
    public class BIAProjectFileInfo
    {
        public FileInfo File;
        public DateTime SavedDate;
        public bool ContainsSourceInfo;

        public BIAProjectFileInfo(FileInfo file)
        {
            this.File = file;
        }
        /// <summary>
        /// Wraps a path from the file dialog without checking that the file exists;
        /// ValidateProjectHeader reports a missing file as false.
        /// </summary>
        public BIAProjectFileInfo(string fullFileName)
        {
            this.File = new FileInfo(fullFileName);
        }        
    }
}
