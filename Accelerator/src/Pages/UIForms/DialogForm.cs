/*
 * Shows a Summary as a read-only table: the summary's heading row gives the column captions and
 * every summary row becomes one list row. The title goes into the window caption and the
 * summary's own title into the heading band.
 */
using System.Windows.Forms;
using Accelerator.Pages.UISummary;
using Accelerator.Registry;

namespace Accelerator.Pages.UIForms
{
    public partial class DialogForm : Form
    {
        public DialogForm(Summary summary, string title)
        {
            InitializeComponent();
            Font = UIRegistry.MainFont;
            Icon = Accelerator.Properties.Resources.AcceleratorIcon;

            Text = title;
            redHeadingDescription1.HeadingText = summary.Title;
            closeButton.Text = Translator.TranslateUI("BtnClose", default(LangContext));

            for (int column = 0; column < summary.AmountColumns; column++)
            {
                summaryListView.Columns.Add(summary.Heading.GetText(column), (summaryListView.ClientSize.Width - 4) / summary.AmountColumns);
            }

            foreach (SummaryRow row in summary.Rows)
            {
                ListViewItem item = new ListViewItem(row.GetText(0));
                for (int column = 1; column < summary.AmountColumns; column++)
                {
                    item.SubItems.Add(row.GetText(column));
                }
                summaryListView.Items.Add(item);
            }
        }
    }
}
