using Accelerator.Properties;
using System.Drawing;
using System.Windows.Forms;

namespace Accelerator.Pages.UIForms;

partial class RetryDialog
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RetryDialog));
        confirmInstallDialogTextBox = new TextBox();
        bottomButtonPanel1 = new Accelerator.Pages.PageControls.BottomButtonPanel();
        retryButton = new Button();
        cancelButton = new Button();
        bottomButtonPanel1.SuspendLayout();
        SuspendLayout();
        // 
        // confirmInstallDialogTextBox
        // 
        confirmInstallDialogTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        confirmInstallDialogTextBox.BorderStyle = BorderStyle.None;
        confirmInstallDialogTextBox.Location = new Point(12, 12);
        confirmInstallDialogTextBox.Multiline = true;
        confirmInstallDialogTextBox.Name = "confirmInstallDialogTextBox";
        confirmInstallDialogTextBox.Size = new Size(527, 142);
        confirmInstallDialogTextBox.TabIndex = 10;
        // 
        // bottomButtonPanel1
        // 
        bottomButtonPanel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        bottomButtonPanel1.Controls.Add(retryButton);
        bottomButtonPanel1.Controls.Add(cancelButton);
        bottomButtonPanel1.Location = new Point(0, 166);
        bottomButtonPanel1.Name = "bottomButtonPanel1";
        bottomButtonPanel1.Size = new Size(551, 36);
        bottomButtonPanel1.TabIndex = 7;
        // 
        // retryButton
        // 
        retryButton.BackColor = SystemColors.ButtonFace;
        retryButton.Location = new Point(386, 7);
        retryButton.Name = "retryButton";
        retryButton.Size = new Size(75, 23);
        retryButton.TabIndex = 19;
        retryButton.Text = "retry";
        retryButton.UseVisualStyleBackColor = true;
        retryButton.Click += yesButton_Click;
        // 
        // cancelButton
        // 
        cancelButton.BackColor = Color.White;
        cancelButton.Location = new Point(467, 7);
        cancelButton.Name = "cancelButton";
        cancelButton.Size = new Size(75, 23);
        cancelButton.TabIndex = 18;
        cancelButton.Text = "cancel";
        cancelButton.UseVisualStyleBackColor = true;
        cancelButton.Click += noButton_Click;
        // 
        // RetryDialog
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = Color.White;
        ClientSize = new Size(551, 202);
        Controls.Add(confirmInstallDialogTextBox);
        Controls.Add(bottomButtonPanel1);
        Icon = Resources.AcceleratorIcon;
        MaximumSize = new Size(567, 240);
        MinimumSize = new Size(567, 240);
        Name = "RetryDialog";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "RetryDialog";
        bottomButtonPanel1.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    private Pages.PageControls.BottomButtonPanel bottomButtonPanel1;
    private TextBox confirmInstallDialogTextBox;
    private Button retryButton;
    private Button cancelButton;
}
