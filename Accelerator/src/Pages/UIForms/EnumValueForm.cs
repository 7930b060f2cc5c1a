/*
 * Edits the display texts of a column's integer enum values in a two-column grid. The constructor
 * lists each non-null value from the first column of the given table as a read-only, bold ID row,
 * prefilled with its known text. It then appends editable rows for stored enum items that are not
 * already listed. On OK the grid is read back into a new container, which GetEnums returns. Rows
 * without text are left out, so clearing a text drops that value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Accelerator.Utilities;

namespace Accelerator.Pages.UIForms
{
   public class EnumValueForm : Form
   {
      /// <summary>
      /// Holds the passed container while the form fills, then the container rebuilt on OK;
      /// GetEnums returns whichever is current.
      /// </summary>
      EnumContainer Enums;
      private System.ComponentModel.IContainer components;
      private DataGridView dataGridView1;
      private Button buttonOK;
      private Button buttonCancel;
      private DataGridViewTextBoxColumn ID;
      private DataGridViewTextBoxColumn Value;

      public EnumValueForm(DataTable dataTable, EnumContainer enums, ErpColumn column)
      {
         InitializeComponent();
      	Font = Accelerator.Registry.UIRegistry.MainFont;
         DataGridViewCellStyle boldStyle = new DataGridViewCellStyle();
         boldStyle.Font = new Font(dataGridView1.Font.FontFamily, dataGridView1.Font.Size, FontStyle.Bold);
         Enums = enums;
         dataGridView1.Columns[0].HeaderText = column.Name;
         dataGridView1.Columns[1].HeaderText = Translator.TranslateUI("text");
         Text = Translator.TranslateUI("editEnumerationList");
         buttonOK.Text = Translator.TranslateUI("ok");
         buttonCancel.Text = Translator.TranslateUI("cancel");
         foreach (DataRow row in dataTable.Rows)
         {
            // Null and DBNull values get no row. Every other value must convert to int, or the
            // constructor throws.
            if (row[0] != null && row[0] != DBNull.Value)
            {
               int rowIndex = dataGridView1.Rows.Add(1);
               dataGridView1[0, rowIndex].ReadOnly = true;
               dataGridView1[0, rowIndex].Style.ApplyStyle(boldStyle);
               dataGridView1.Rows[rowIndex].Cells[0].Value = row[0].ToString();
               if (enums.Exists(Convert.ToInt32(row[0])))
                  dataGridView1.Rows[rowIndex].Cells[1].Value = enums.GetValue(Convert.ToInt32(row[0]));
            }
         }

         foreach (EnumItem item in Enums)
         {
            // Items already listed from the data table are skipped, so each ID appears once; the
            // appended rows stay editable and deletable.
            if (!ExistsEnumInGridView(item.id))
            {
               int rowIndex = dataGridView1.Rows.Add(1);
               dataGridView1.Rows[rowIndex].Cells[0].Value = item.id.ToString();
               dataGridView1.Rows[rowIndex].Cells[1].Value = item.value;
            }
         }
      }

      private void buttonOK_Click(object sender, EventArgs e)
      {
         if (ValidateForm())
         {
            DialogResult = DialogResult.OK;
         }
      }

      private bool ValidateForm()
      {
         bool isValid = true;
         // Rebuilt on every OK attempt, including failed ones, so GetEnums reflects the last
         // attempt.
         Enums = new EnumContainer();
         foreach (DataGridViewRow row in dataGridView1.Rows)
         {
            
               try
               {
                  // Rows with empty text and the grid's new-row line are skipped.
                  if (row.Cells[1].Value != null && row.Cells[1].Value.ToString() != "" && !row.IsNewRow)
                  {
                     Enums.AddEnum(Convert.ToInt32(row.Cells[0].Value), row.Cells[1].Value.ToString());
                  }
               }
               catch (Exception ex)
               {
                  // A row whose ID does not convert, or that AddEnum rejects, shows its error. The
                  // loop continues, so every bad row is reported and the valid rows are still
                  // added.
                  isValid = false;
                  MessageBox.Show(ex.Message, Translator.TranslateUI("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
               }

         }
         return isValid;
      }

      private void buttonCancel_Click(object sender, EventArgs e)
      {
         DialogResult = DialogResult.Cancel;
      }

      public EnumContainer GetEnums()
      {
         return Enums;
      }
      /// <summary>
      /// Converts each row's ID cell, except the new-row line's, to int and stops at the first
      /// match; an empty cell converts to 0.
      /// </summary>
      private bool ExistsEnumInGridView(int ID)
      {
         bool ret = false;
         foreach (DataGridViewRow row in dataGridView1.Rows)
         {
            if (!row.IsNewRow && Convert.ToInt32(dataGridView1.Rows[row.Index].Cells[0].Value) == ID)
            {
               ret = true;
               break;
            }
         }

         return ret;
      }

      private void dataGridView1_KeyDown(object sender, KeyEventArgs e)
      {
         // Delete removes the row of the first selected cell, but never the new-row line or a row
         // whose ID cell is read-only, that is, a row taken from the data table.
         if (e.KeyCode == Keys.Delete)
         {
            int r = dataGridView1.SelectedCells[0].RowIndex;
            if (r != -1 && !dataGridView1.Rows[r].IsNewRow && !dataGridView1[0, r].ReadOnly)
            {
               dataGridView1.Rows.RemoveAt(r);
            }
         }
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      private void InitializeComponent()
      {
         this.dataGridView1 = new DataGridView();
         this.buttonOK = new Button();
         this.buttonCancel = new Button();
         this.ID = new DataGridViewTextBoxColumn();
         this.Value = new DataGridViewTextBoxColumn();
         ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
         this.SuspendLayout();
         // 
         // dataGridView1
         // 
         this.dataGridView1.AllowUserToResizeRows = false;
         this.dataGridView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         this.dataGridView1.BackgroundColor = SystemColors.Window;
         this.dataGridView1.BorderStyle = BorderStyle.None;
         this.dataGridView1.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
         this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
         this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] { this.ID, this.Value });
         this.dataGridView1.EnableHeadersVisualStyles = false;
         this.dataGridView1.Location = new Point(0, 0);
         this.dataGridView1.MultiSelect = false;
         this.dataGridView1.Name = "dataGridView1";
         this.dataGridView1.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
         this.dataGridView1.RowHeadersVisible = false;
         this.dataGridView1.ScrollBars = ScrollBars.Vertical;
         this.dataGridView1.SelectionMode = DataGridViewSelectionMode.CellSelect;
         this.dataGridView1.Size = new Size(332, 250);
         this.dataGridView1.TabIndex = 0;
         this.dataGridView1.KeyDown += new KeyEventHandler(this.dataGridView1_KeyDown);
         // 
         // buttonOK
         // 
         this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
         this.buttonOK.Location = new Point(164, 258);
         this.buttonOK.Name = "buttonOK";
         this.buttonOK.Size = new Size(75, 23);
         this.buttonOK.TabIndex = 1;
         this.buttonOK.Text = "ok";
         this.buttonOK.UseVisualStyleBackColor = true;
         this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
         // 
         // buttonCancel
         // 
         this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
         this.buttonCancel.Location = new Point(245, 258);
         this.buttonCancel.Name = "buttonCancel";
         this.buttonCancel.Size = new Size(75, 23);
         this.buttonCancel.TabIndex = 2;
         this.buttonCancel.Text = "cancel";
         this.buttonCancel.UseVisualStyleBackColor = true;
         this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
         // 
         // ID
         // 
         this.ID.HeaderText = "ID";
         this.ID.MaxInputLength = 30;
         this.ID.Name = "ID";
         this.ID.SortMode = DataGridViewColumnSortMode.Programmatic;
         // 
         // Value
         // 
         this.Value.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
         this.Value.HeaderText = "Value";
         this.Value.MaxInputLength = 100;
         this.Value.Name = "Value";
         this.Value.SortMode = DataGridViewColumnSortMode.Programmatic;
         // 
         // EnumValueForm
         // 
         this.AutoScaleDimensions = new SizeF(6F, 13F);
         this.AutoScaleMode = AutoScaleMode.Font;
         this.ClientSize = new Size(332, 293);
         this.Controls.Add(this.buttonCancel);
         this.Controls.Add(this.buttonOK);
         this.Controls.Add(this.dataGridView1);
         this.Icon = Accelerator.Properties.Resources.AcceleratorIcon;
         this.MinimumSize = new Size(317, 331);
         this.Name = "EnumValueForm";
         this.ShowInTaskbar = false;
         this.StartPosition = FormStartPosition.CenterParent;
         this.Text = "dimensionAttributePreview";
         ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
         this.ResumeLayout(false);
      }
   }
}
