/*
 * Shows a fixed-size modal dialog in which the user picks one language from a combo box. The
 * constructor fills the box from the given list, translates the captions and preselects the entry
 * whose Code matches the given code. OK closes the dialog only once a language is selected;
 * otherwise an error box appears and the dialog stays open. After the dialog closes, the caller
 * reads the choice through GetLanguage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Accelerator.Properties;
using Accelerator.Registry;

namespace Accelerator.Pages.UIForms
{
    /// <summary>
    /// Form window to present a list of languages to the user to select syncronously.
    /// </summary>
    public class LanguageSelectForm : Form
    {
        #region Windows Form Designer Code

        private System.ComponentModel.IContainer components;
        private Button buttonOK;
        private Button buttonCancel;
        private ComboBox languageCombobox;
        private Label languageLabel;
        

        #region Form Control Wire-up Code

        public LanguageSelectForm(List<AccLanguage> languages, string selectedLanguageCode)
        {
            InitializeComponent();

            this.Font = UIRegistry.MainFont;

            this.Text = Translator.TranslateUI("LblSourceLanguage", new LangContext[1]);

            this.languageLabel.Text = Translator.TranslateUI("LblSourceLanguage", new LangContext[1]);
            this.buttonOK.Text = Translator.TranslateUI("ok", new LangContext[1]);
            this.buttonCancel.Text = Translator.TranslateUI("cancel", new LangContext[1]);
            
            // Stays -1 when no Code matches, so the box opens empty and the user must pick before
            // OK is accepted; when several languages share the code, the last one wins.
            int selectedIndex = -1;

            foreach (AccLanguage language in languages)
            {
                // The objects themselves are stored, and DisplayMember "Name" decides the text
                // shown, so GetLanguage can cast SelectedItem back to AccLanguage.
                int index = languageCombobox.Items.Add(language);
                if (language.Code == selectedLanguageCode)
                {
                    selectedIndex = index;
                }
            }

            languageCombobox.SelectedIndex = selectedIndex;
        }


        private void buttonOK_Click(object sender, EventArgs e)
        {
            // DialogResult is set only after a successful check, because assigning it closes a
            // modal form.
            if (this.ValidateForm() == true)
            {
                DialogResult = DialogResult.OK;
            }
        }

        private bool ValidateForm()
        {
            bool validated = true;

            //Request that a language was selected
            if (languageCombobox.SelectedIndex == -1)
            {
                string errorTitle = Translator.TranslateUI("error", new LangContext[1]);

                MessageBox.Show(Translator.TranslateUI("pleaseSelectLanguage", new LangContext[1]), errorTitle);
                return false;
            }

            return validated;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }


        #endregion Form Control Wire-up Code


        /// <summary>
        /// The selected language from the dropdown box.
        /// Null if nothing was chosen.
        /// </summary>
        public AccLanguage GetLanguage()
        {
            // Null here covers both a cancelled dialog and no selection, since Cancel does not
            // clear the box.
            AccLanguage selectedLanguage = null;
            if (this.languageCombobox.SelectedIndex != -1)
            {
                selectedLanguage = (AccLanguage)this.languageCombobox.SelectedItem;
            }
            return selectedLanguage;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LanguageSelectForm));
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.languageCombobox = new ComboBox();
            this.languageLabel = new Label();
            this.SuspendLayout();
            //
            // buttonOK
            //
            this.buttonOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonOK.Location = new Point(133, 63);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "ok";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonCancel.Location = new Point(214, 63);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // columnCombobox
            //
            this.languageCombobox.DisplayMember = "Name";
            this.languageCombobox.FormattingEnabled = true;
            this.languageCombobox.Location = new Point(12, 29);
            this.languageCombobox.Name = "columnCombobox";
            this.languageCombobox.Size = new Size(277, 21);
            this.languageCombobox.TabIndex = 4;
            //
            // sortOrderColumnLabel
            //
            this.languageLabel.AutoSize = true;
            this.languageLabel.Location = new Point(13, 13);
            this.languageLabel.Name = "sortOrderColumnLabel";
            this.languageLabel.Size = new Size(85, 13);
            this.languageLabel.TabIndex = 5;
            this.languageLabel.Text = "sortOrderColumn";
            // 
            // LanguageSelectForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(301, 98);
            this.Controls.Add(this.languageLabel);
            this.Controls.Add(this.languageCombobox);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Icon = Resources.AcceleratorIcon;
            this.MaximizeBox = false;
            this.MaximumSize = new Size(317, 136);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(317, 136);
            this.Name = "LanguageSelectForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "selectLanguage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows Form Designer Code
    }
}
