/*
 * Shows the rows of a preview query in a read-only grid. The caller builds the table and shows the
 * form modally.
 */
using System.Data;
using System.Windows.Forms;
using Accelerator.Registry;

namespace Accelerator.Pages.UIForms
{
    public partial class PreviewDataForm : Form
    {
        public PreviewDataForm(DataTable table)
        {
            InitializeComponent();
            Font = UIRegistry.MainFont;
            Icon = Accelerator.Properties.Resources.AcceleratorIcon;

            Text = Translator.TranslateUI("preview", default(LangContext));
            closeButton.Text = Translator.TranslateUI("BtnClose", default(LangContext));
            previewGridView.DataSource = table;
        }
    }
}
