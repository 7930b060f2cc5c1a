/*
 * Asks for the name of a new display folder. On OK the folder joins the folders created in this
 * session in SDEModelRepository, so the folder lists that are rebuilt afterwards contain it; a
 * name the repository already lists is not added twice. GetFolderName returns the typed name.
 */
using System;
using System.Windows.Forms;
using Accelerator.Core.ExtensionModel;
using Accelerator.Registry;

namespace Accelerator.Pages.UIForms
{
    public partial class AddDisplayFolderForm : Form
    {
        public AddDisplayFolderForm()
        {
            InitializeComponent();
            Font = UIRegistry.MainFont;
            Icon = Accelerator.Properties.Resources.AcceleratorIcon;

            Text = Translator.TranslateUI("displayFolderNew", default(LangContext));
            redHeadingDescription1.HeadingText = Translator.TranslateUI("displayFolder", default(LangContext));
            nameLabel.Text = Translator.TranslateUI("name", default(LangContext));
            okButton.Text = Translator.TranslateUI("ok", default(LangContext));
            cancelButton.Text = Translator.TranslateUI("cancel", default(LangContext));
            okButton.Enabled = false;
        }

        public string GetFolderName()
        {
            return nameTextBox.Text.Trim();
        }

        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            okButton.Enabled = GetFolderName() != "";
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (SDEModelRepository.Instance.GetDisplayFolderByName(GetFolderName()) == null)
            {
                ExtensionDisplayFolder folder = new ExtensionDisplayFolder(GetFolderName());
                folder.Origin = ExtensionOrigin.UserCreated;
                SDEModelRepository.Instance.UserSessionNewDisplayFolders.Add(folder);
            }
            DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
