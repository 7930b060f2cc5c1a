/*
 * Shows a retry prompt. The constructor fills the designer's controls with the heading, translated
 * button labels and the messages. Each click handler sets DialogResult, which closes a modally
 * shown dialog with Yes for retry or No for cancel.
 */
using Accelerator.Registry;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Accelerator.Pages.UIForms;

public partial class RetryDialog : Form
{
    public RetryDialog(string heading, List<string> messages)
    {
        InitializeComponent();

        Font = UIRegistry.MainFont;

        Text = heading;
        retryButton.Text = Translator.TranslateUI("retry", default(LangContext));
        cancelButton.Text = Translator.TranslateUI("cancel", default(LangContext));

        confirmInstallDialogTextBox.Clear();

        // Two newlines go before every message but the first, so messages A and B show as A, a
        // blank line, then B.
        bool first = true;

        foreach (string message in messages)
        {
            if (first)
            {
                first = false;
            }
            else
            {
                confirmInstallDialogTextBox.AppendText(Environment.NewLine);
                confirmInstallDialogTextBox.AppendText(Environment.NewLine);
            }

            confirmInstallDialogTextBox.AppendText(message);
        }
    }

    private void yesButton_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Yes;
    }

    private void noButton_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.No;
    }
}
