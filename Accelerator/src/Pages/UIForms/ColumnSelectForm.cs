/*
 * Fills a combo box with the source table's column objects, shown by their Name, and preselects
 * the given column. OK and Cancel only set DialogResult, which closes the modal dialog; the caller
 * then reads the pick through GetOrderByColumn.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Accelerator.Core.ExtensionModel;
using Accelerator.Registry;

namespace Accelerator.Pages.UIForms
{
    public class ColumnSelectForm : Form
    {
        private IContainer components;

        private Button buttonOK;

        private Button buttonCancel;

        private ComboBox columnCombobox;

        private Label sortOrderColumnLabel;

        /// <summary>
        /// table and its ErpSourceTable must be non-null, because the loop enumerates their
        /// Columns; column may be null or absent from that list.
        /// </summary>
        public ColumnSelectForm(ExtensionTable table, ErpColumn column)
        {
            // This must run first: it creates the buttons, combo box and label that the lines
            // below set texts on, so any earlier access would hit null fields.
            this.InitializeComponent();
            base.Font = UIRegistry.MainFont;
            // Translated labels overwrite the placeholder texts that InitializeComponent sets.
            base.Text = Translator.TranslateUI("selectOrderByColumn", new LangContext[1]);
            sortOrderColumnLabel.Text = Translator.TranslateUI("OrderByColumn", new LangContext[1]);
            buttonOK.Text = Translator.TranslateUI("ok", new LangContext[1]);
            buttonCancel.Text = Translator.TranslateUI("cancel", new LangContext[1]);
            foreach (ErpColumn tableColumn in table.ErpSourceTable.Columns)
            {
                // The ErpColumn object itself is stored, not its name; DisplayMember "Name"
                // supplies the shown text, which is why GetOrderByColumn can cast SelectedItem
                // back to ErpColumn.
                columnCombobox.Items.Add(tableColumn);
            }
            // A column not in the list, or null, leaves SelectedIndex at -1, so nothing is
            // preselected.
            columnCombobox.SelectedItem = column;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // ValidateForm returns true unconditionally, so every OK click sets DialogResult.OK
            // and ends the dialog.
            if (this.ValidateForm())
            {
                base.DialogResult = DialogResult.OK;
            }
        }

        private bool ValidateForm()
        {
            return true;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult to anything but None ends ShowDialog; no validation runs on
            // this path.
            base.DialogResult = DialogResult.Cancel;
        }

        public ErpColumn GetOrderByColumn()
        {
            ErpColumn result = null;
            // SelectedIndex -1 means no pick, so null is returned; this covers the case where no
            // column was preselected and the user chose nothing.
            if (columnCombobox.SelectedIndex != -1)
            {
                result = (ErpColumn)columnCombobox.SelectedItem;
            }
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only when the call comes from Dispose() rather than a
            // finalizer, and only if it was created.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The base call disposes the form along with the child controls in its Controls
            // collection, which InitializeComponent filled.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Equal minimum and maximum sizes keep the dialog fixed at 317 by 136.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ColumnSelectForm));
            buttonOK = new Button();
            buttonCancel = new Button();
            columnCombobox = new ComboBox();
            sortOrderColumnLabel = new Label();
            SuspendLayout();
            buttonOK.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            buttonOK.Location = new Point(133, 63);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(75, 23);
            buttonOK.TabIndex = 1;
            buttonOK.Text = "ok";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += buttonOK_Click;
            buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            buttonCancel.Location = new Point(214, 63);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = "cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += buttonCancel_Click;
            columnCombobox.DisplayMember = "Name";
            columnCombobox.FormattingEnabled = true;
            columnCombobox.Location = new Point(12, 29);
            columnCombobox.Name = "columnCombobox";
            columnCombobox.Size = new Size(277, 21);
            columnCombobox.TabIndex = 4;
            sortOrderColumnLabel.AutoSize = true;
            sortOrderColumnLabel.Location = new Point(13, 13);
            sortOrderColumnLabel.Name = "sortOrderColumnLabel";
            sortOrderColumnLabel.Size = new Size(85, 13);
            sortOrderColumnLabel.TabIndex = 5;
            sortOrderColumnLabel.Text = "sortOrderColumn";
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(301, 98);
            Controls.Add(sortOrderColumnLabel);
            Controls.Add(columnCombobox);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOK);
            Icon = Accelerator.Properties.Resources.AcceleratorIcon;
            MaximizeBox = false;
            MaximumSize = new Size(317, 136);
            MinimizeBox = false;
            MinimumSize = new Size(317, 136);
            Name = "ColumnSelectForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "selectSortOrderColumn";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
