/*
 * Lets the user define or edit a calculated column: an arithmetic expression in which each "?"
 * marks a parameter, and each parameter is bound to a source column chosen in a combobox. Every
 * edit of the expression recounts the placeholders, adds or removes comboboxes to match, and
 * rebuilds a read-only preview that shows each bound placeholder as [ColumnName]. On OK the inputs
 * are checked in a fixed order, the preview text is sent to a database to derive the result type,
 * and only then is the column created or updated. The combobox order in the panel is the
 * placeholder order, which preview, save and load all rely on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Accelerator.Pages.UIForms
{
	public class CustomErpCalculationDialog : Form
	{
      /// <summary>
      /// True when a column was passed in; then OK updates that column instead of adding a new one,
      /// and the duplicate-name check ignores that column itself.
      /// </summary>
      private bool editMode;
      private ErpCalculatedColumn column;
      /// <summary>
      /// Token that marks a parameter in the expression; counting, preview and save all split or
      /// search on it.
      /// </summary>
      private string placeholderName = "?";
      private List<ErpColumn> columns = new List<ErpColumn>();
      private Core.ExtensionModel.ExtensionTable table;
      /// <summary>
      /// Result type derived by ValidateQueryNew. button2_Click copies it to the column, so
      /// validation must run just before saving.
      /// </summary>
      private Accelerator.ERP_Database.InternalDBDatatype dataType;
      /// <summary>
      /// Characters a keystroke in the expression may produce: the placeholder, parentheses, the
      /// four operators, space and digits.
      /// </summary>
      private char[] validChars = { '?', '(', ')', '+', '-', '*', '/', ' ', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
      /// <summary>
      /// Running bottom edge used by GetTopForDock; it restarts at 0 on each call, so each new
      /// combobox is placed below the lowest one in the panel.
      /// </summary>
      private int comboboxTop;

      private System.ComponentModel.IContainer components;
      private RichTextBox previewRichTextEditor;
      private Accelerator.Pages.PageControls.RedHeadingDescription redHeadingDescription1;
      private Accelerator.Pages.PageControls.BottomButtonPanel bottomButtonPanel1;
      private Button button1;
      private Button button2;
      private Label label1;
      private TextBox nameTextbox;
      private Panel comboboxPanel;
      private Label previewLabel;
      private Label parameterLabel;
      private RichTextBox inputRichTextEdit;
      private Label inputLabel;

		/// <summary>
		/// column is null for a new column; table supplies the source columns offered in the
		/// comboboxes and receives the new column on OK.
		/// </summary>
		public CustomErpCalculationDialog(ErpCalculatedColumn column, Core.ExtensionModel.ExtensionTable table)
		{
			InitializeComponent();
         Font = Accelerator.Registry.UIRegistry.MainFont;
         editMode = column != null;
         this.table = table;
         columns = table.ErpSourceTable.Columns;

         this.column = column;
         if (column != null)
         {
            nameTextbox.Text = column.Name;
            inputRichTextEdit.Text = column.Expression;
            // Builds one combobox per placeholder in the loaded expression, so the loop below has
            // a combobox for each stored parameter.
            inputRichTextEdit_TextChanged(null, null);
            int index = 0;
            foreach (ComboBox c in comboboxPanel.Controls)
            {
               // Restores the i-th combobox to the i-th stored parameter, matched by name among
               // the table's columns. A stored column that no longer exists leaves its combobox
               // empty, which ValidateInput then rejects. column.Columns needs at least one entry
               // per placeholder.
               if(columns.Where(x => x.Name == column.Columns[index].ErpColumn.Name).FirstOrDefault() != null)
                  c.SelectedItem = columns.Where(x => x.Name == column.Columns[index].ErpColumn.Name).First();
               index++;
            }
         }
         else
         {
            nameTextbox.Text = Translator.TranslateUI("newColumnNamePlaceholder");
         }
         button1.Text = Translator.TranslateUI("cancel");
         button2.Text = Translator.TranslateUI("ok");
         Text = Translator.TranslateUI("calculatedColumnTitle");
         label1.Text = Translator.TranslateUI("name");
         inputLabel.Text = Translator.TranslateUI("calculatedColumnInput");
         previewLabel.Text = Translator.TranslateUI("calculatedColumnPreview");
         parameterLabel.Text = Translator.TranslateUI("calculatedColumnParameter");
         redHeadingDescription1.HeadingText = Translator.TranslateUI("calculatedColumnHeadingDescription");
		}

      private void button1_Click(object sender, EventArgs e)
      {
         DialogResult = DialogResult.Cancel;
      }

      private void button2_Click(object sender, EventArgs e)
      {
         if(ValidateInput())
         {
            if (!IsEdit)
            {
               // A new column joins the table's column list before its fields are set; nothing is
               // added when validation fails.
               column = new ErpCalculatedColumn();
               table.ErpSourceTable.Columns.Add(column);
            }
            column.Name = nameTextbox.Text;
            column.Expression = inputRichTextEdit.Text;
            column.DataType = dataType;
            // Parameters are rebuilt from scratch in combobox order, so parameter i always belongs
            // to the i-th placeholder.
            column.Columns.Clear();
            foreach (ComboBox c in comboboxPanel.Controls)
            {
               ErpColumn erpColumn = (ErpColumn)c.SelectedItem;
               Core.ExtensionModel.ExtensionColumn erpExColumn = new Core.ExtensionModel.ExtensionColumn();
               erpExColumn.ErpColumn = erpColumn;
               column.Columns.Add(erpExColumn);
            }
            DialogResult = DialogResult.OK;
         }
      }

      /// <summary>
      /// Checks run in this order: name, expression, every parameter bound, expression accepted by
      /// the database, and a name unique among the other columns. The first failure shows a message
      /// and stops. The database check comes before the name check and sets dataType as a side
      /// effect.
      /// </summary>
      private bool ValidateInput()
      {
         string message;
         string caption = Translator.TranslateUI("error");
         if (String.IsNullOrEmpty(nameTextbox.Text))
         {
            message = Translator.TranslateUI("userDefinedColumnNoName");
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return false;
         }
         if(String.IsNullOrEmpty(inputRichTextEdit.Text))
         {
            message = Translator.TranslateUI("userDefinedColumnNoExpression");
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return false;
         }
         foreach (ComboBox c in comboboxPanel.Controls)
         {
            if (c.SelectedItem == null)
            {
               message = Translator.TranslateUI("userDefinedColumnRowsWithoutContent");
               MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
               return false;
            }
         }
         if (!ValidateQueryNew())
         {
            message = Translator.TranslateUI("expressionValidationFail");
            caption = Translator.TranslateUI("error");
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
         }
         // Compares against every column in the table except the one being edited.
         foreach (ErpColumn column in table.ErpSourceTable.Columns)
         {
            if (column != this.column && column.Name == nameTextbox.Text)
            {
               message = Translator.TranslateUI("userDefinedColumnNameAlreadyExists");
               caption = Translator.TranslateUI("error");
               MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
               return false;
            }
         }
         return true;
      }

      /// <summary>
      /// Returns the Top for the combobox just added. A lone combobox goes to 0. Otherwise comboboxTop
      /// starts at 0 and every control whose bottom lies below comboboxTop moves comboboxTop to that bottom
      /// plus 2. The new combobox is already in the panel with Top 0, so it does not raise comboboxTop. With 21-pixel
      /// comboboxes, the second call gives 23, and the third sees the second's bottom of 44 and
      /// gives 46.
      /// </summary>
      private int GetTopForDock()
      {
         if (comboboxPanel.Controls.Count == 1)
            comboboxTop = 0;
         else
         {
            comboboxTop = 0;
            foreach (Control c in comboboxPanel.Controls)
            {
               comboboxTop = c.Bottom > comboboxTop ? c.Bottom + 2 : comboboxTop;
            }
         }
         return comboboxTop;
      }

      public bool IsEdit
      {
         get
         {
            return editMode;
         }
      }

      private void inputRichTextEdit_TextChanged(object sender, EventArgs e)
      {
         // Splitting on the placeholder yields one more piece than there are placeholders: "? + ?
         // * 2" splits into three pieces, so two comboboxes.
         int numberOfComboboxes = inputRichTextEdit.Text.Split(new string[] { placeholderName }, StringSplitOptions.None).Length - 1;
         if (numberOfComboboxes > comboboxPanel.Controls.Count)
         {
            // Adds only the missing comboboxes, so existing selections stay bound by position.
            for (int i = comboboxPanel.Controls.Count; i < numberOfComboboxes; i++)
            {
               ComboBox cb = new ComboBox();
               // The combobox is added before GetTopForDock runs, which recognizes the first one
               // by a control count of 1.
               comboboxPanel.Controls.Add(cb);
               cb.Width = comboboxPanel.Width - 5;
               cb.Top = GetTopForDock();
               cb.SelectedIndexChanged += new EventHandler(cb_SelectedIndexChanged);
               cb.DisplayMember = "Name";
               cb.ValueMember = "Name";
               cb.Items.Clear();
               foreach (ErpColumn erpColumn in columns)
               {
                  // Only plain source and denormalized columns are offered as parameters; other
                  // column kinds are not.
                  if (erpColumn is ErpSourceColumn || erpColumn is ErpDenormalizedColumn)
                     cb.Items.Add(erpColumn);
               }
            }
         }
         else if (numberOfComboboxes != comboboxPanel.Controls.Count)
         {
            if (numberOfComboboxes == 0)
            {
               foreach (Control c in comboboxPanel.Controls.Cast<Control>().ToList())
                  c.Dispose();
               comboboxPanel.Controls.Clear();
            }
            else
            {
               // Surplus comboboxes are removed from the end, so the remaining placeholders keep
               // the first comboboxes' selections by position.
               while (comboboxPanel.Controls.Count > numberOfComboboxes)
               {
                  Control last = comboboxPanel.Controls[comboboxPanel.Controls.Count - 1];
                  comboboxPanel.Controls.RemoveAt(comboboxPanel.Controls.Count - 1);
                  last.Dispose();
               }
            }
         }
         ResizeComboboxesForScrollBar();
         CreatePreview();
      }

      /// <summary>
      /// When the panel shows its vertical scrollbar, narrows every combobox by the scrollbar width
      /// so that none sits under it.
      /// </summary>
      private void ResizeComboboxesForScrollBar()
      {
         if (comboboxPanel.VerticalScroll.Visible)
         {
            foreach (Control c in comboboxPanel.Controls)
            {
               c.Width = comboboxPanel.Width - SystemInformation.VerticalScrollBarWidth - 5;
            }
         }
      }

      private void cb_SelectedIndexChanged(object sender, EventArgs e)
      {
         CreatePreview();
      }

      public string GetPlaceholderName()
      {
         return placeholderName;
      }

      /// <summary>
      /// Copies the expression and replaces the placeholders one by one with [Name] of the matching
      /// combobox's selection, or leaves "?" where nothing is chosen. Searching resumes past the
      /// end of the inserted text. Example: "?*2" with Amount chosen becomes
      /// "[Amount]*2". Relies on the panel holding one combobox per placeholder, which TextChanged
      /// ensures before calling this.
      /// </summary>
      private void CreatePreview()
      {
         string previewText = inputRichTextEdit.Text;
         int index = previewText.IndexOf(placeholderName);
         int comboboxIndex = 0;
         while (index >= 0)
         {
            previewText = previewText.Remove(index, placeholderName.Length);
            int lengthWithoutPlaceholder = previewText.Length;
            ComboBox selectedCombobox = (ComboBox)comboboxPanel.Controls[comboboxIndex];
            if (selectedCombobox.SelectedItem != null)
            {
               ErpColumn selectedErpColumn = (ErpColumn)selectedCombobox.SelectedItem;
               previewText = previewText.Insert(index, String.Format("[{0}]", selectedErpColumn.Name));
            }
            else
               previewText = previewText.Insert(index, String.Format("{0}", placeholderName));
            comboboxIndex++;
            index = previewText.IndexOf(placeholderName, index + previewText.Length - lengthWithoutPlaceholder);
         }
         previewRichTextEditor.Text = previewText;
      }

      /// <summary>
      /// Asks a database for the type of the preview expression and stores it in dataType. Returns
      /// false when no route applies, when the database returns no type, or when any exception is
      /// thrown.
      /// </summary>
      private bool ValidateQueryNew()
      {
         try
         {
            dataType = null;
            string qualifiedTableName = String.Empty;
            // Without a table data source, and with a SQL Server-type ERP database for the first
            // company, the expression is typed against the bracketed table name, qualified as
            // [schema].[Table] when a schema is set.
            if (this.table.DataSource == null &&
               (Registry.CompanyRegistry.Instance.Companies[0].ErpDatabase is ErpSqlServerDatabase ||
               Registry.CompanyRegistry.Instance.Companies[0].ErpDatabase is ErpNAVSQLServerDatabase))
            {
               if (Registry.AcceleratorRegistry.Instance.DatabaseSchema != null)
               {
                  qualifiedTableName = "[" + Registry.AcceleratorRegistry.Instance.DatabaseSchema + "].[" + table.ErpSourceTable.Name + "]";
               }
               else
               {
                  qualifiedTableName = "[" + table.ErpSourceTable.Name + "]";
               }

               dataType = Registry.CompanyRegistry.Instance.Companies[0].ErpDatabase.ExpressionDataType(qualifiedTableName, previewRichTextEditor.Text);

               // When the first attempt gives no type, every [Name] is replaced by a null cast to
               // that column's type, so the expression is typed from the column types alone.
               if (dataType == null)
               {
                  string query = previewRichTextEditor.Text;
                  foreach (ComboBox cb in comboboxPanel.Controls)
                  {
                     if (cb.SelectedItem != null)
                     {
                        ErpColumn erpC = (ErpColumn)cb.SelectedItem;
                        query = query.Replace("[" + erpC.Name + "]", "(cast(null as " + erpC.DataType.Datatype + "))");
                     }
                  }

                  dataType = Registry.CompanyRegistry.Instance.Companies[0].ErpDatabase.ExpressionDataType(qualifiedTableName, query);
               }
            }
            else if (table.DataSource != null && table.DataSource.ErpDatabase is ErpSqlServerDatabase)
            {
               dataType = table.DataSource.ErpDatabase.ExpressionDataType(table.ErpSourceTable, previewRichTextEditor.Text);
            }
            else if (GlobalsRegistry.Data.Tempdb != null)
            {
               dataType = GlobalsRegistry.Data.Tempdb.ExpressionDataType(table.ErpSourceTable, previewRichTextEditor.Text);
            }
            return dataType != null;
         }
         catch (Exception)
         {
            dataType = null;
            return false;
         }
      }

      /// <summary>
      /// Marks a keystroke as handled, which keeps it out of the text, when its character is
      /// outside validChars and is no control key such as Backspace.
      /// </summary>
      private void inputRichTextEdit_KeyPress(object sender, KeyPressEventArgs e)
      {
         if(!validChars.Contains(e.KeyChar) && !char.IsControl(e.KeyChar))
            e.Handled = true;
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Designer layout. The texts set here are replaced by translations in the constructor.
      /// Comboboxes get their SelectedIndexChanged handler when they are created, not here.
      /// </summary>
      private void InitializeComponent()
      {
         this.previewRichTextEditor = new RichTextBox();
         this.comboboxPanel = new Panel();
         this.button1 = new Button();
         this.button2 = new Button();
         this.nameTextbox = new TextBox();
         this.label1 = new Label();
         this.previewLabel = new Label();
         this.parameterLabel = new Label();
         this.inputRichTextEdit = new RichTextBox();
         this.inputLabel = new Label();
         this.bottomButtonPanel1 = new Accelerator.Pages.PageControls.BottomButtonPanel();
         this.redHeadingDescription1 = new Accelerator.Pages.PageControls.RedHeadingDescription();
         this.SuspendLayout();
         // 
         // previewRichTextEditor
         // 
         this.previewRichTextEditor.BorderStyle = BorderStyle.FixedSingle;
         this.previewRichTextEditor.Location = new Point(15, 226);
         this.previewRichTextEditor.Name = "previewRichTextEditor";
         this.previewRichTextEditor.ReadOnly = true;
         this.previewRichTextEditor.Size = new Size(406, 106);
         this.previewRichTextEditor.TabIndex = 0;
         this.previewRichTextEditor.Text = "";
         // 
         // comboboxPanel
         // 
         this.comboboxPanel.AutoScroll = true;
         this.comboboxPanel.BackColor = Color.White;
         this.comboboxPanel.BorderStyle = BorderStyle.FixedSingle;
         this.comboboxPanel.Location = new Point(439, 108);
         this.comboboxPanel.Name = "comboboxPanel";
         this.comboboxPanel.Padding = new Padding(2);
         this.comboboxPanel.Size = new Size(190, 224);
         this.comboboxPanel.TabIndex = 0;
         // 
         // button1
         // 
         this.button1.Location = new Point(554, 360);
         this.button1.Name = "button1";
         this.button1.Size = new Size(75, 23);
         this.button1.TabIndex = 6;
         this.button1.Text = "button1";
         this.button1.UseVisualStyleBackColor = true;
         this.button1.Click += new EventHandler(this.button1_Click);
         // 
         // button2
         // 
         this.button2.Location = new Point(473, 360);
         this.button2.Name = "button2";
         this.button2.Size = new Size(75, 23);
         this.button2.TabIndex = 5;
         this.button2.Text = "button2";
         this.button2.UseVisualStyleBackColor = true;
         this.button2.Click += new EventHandler(this.button2_Click);
         // 
         // nameTextbox
         // 
         this.nameTextbox.Location = new Point(15, 59);
         this.nameTextbox.Name = "nameTextbox";
         this.nameTextbox.Size = new Size(406, 20);
         this.nameTextbox.TabIndex = 2;
         // 
         // label1
         // 
         this.label1.AutoSize = true;
         this.label1.Location = new Point(12, 43);
         this.label1.Name = "label1";
         this.label1.Size = new Size(33, 13);
         this.label1.TabIndex = 0;
         this.label1.Text = "name";
         // 
         // previewLabel
         // 
         this.previewLabel.AutoSize = true;
         this.previewLabel.Location = new Point(12, 210);
         this.previewLabel.Name = "previewLabel";
         this.previewLabel.Size = new Size(35, 13);
         this.previewLabel.TabIndex = 18;
         this.previewLabel.Text = "label3";
         // 
         // parameterLabel
         // 
         this.parameterLabel.AutoSize = true;
         this.parameterLabel.Location = new Point(436, 92);
         this.parameterLabel.Name = "parameterLabel";
         this.parameterLabel.Size = new Size(35, 13);
         this.parameterLabel.TabIndex = 19;
         this.parameterLabel.Text = "label4";
         // 
         // inputRichTextEdit
         // 
         this.inputRichTextEdit.Location = new Point(15, 108);
         this.inputRichTextEdit.Name = "inputRichTextEdit";
         this.inputRichTextEdit.Size = new Size(406, 99);
         this.inputRichTextEdit.TabIndex = 4;
         this.inputRichTextEdit.Text = "";
         this.inputRichTextEdit.TextChanged += new EventHandler(this.inputRichTextEdit_TextChanged);
         this.inputRichTextEdit.KeyPress += new KeyPressEventHandler(this.inputRichTextEdit_KeyPress);
         // 
         // inputLabel
         // 
         this.inputLabel.AutoSize = true;
         this.inputLabel.Location = new Point(12, 92);
         this.inputLabel.Name = "inputLabel";
         this.inputLabel.Size = new Size(35, 13);
         this.inputLabel.TabIndex = 21;
         this.inputLabel.Text = "label2";
         // 
         // bottomButtonPanel1
         // 
         this.bottomButtonPanel1.Dock = DockStyle.Bottom;
         this.bottomButtonPanel1.Location = new Point(0, 345);
         this.bottomButtonPanel1.Name = "bottomButtonPanel1";
         this.bottomButtonPanel1.Size = new Size(644, 50);
         this.bottomButtonPanel1.TabIndex = 13;
         // 
         // redHeadingDescription1
         // 
         this.redHeadingDescription1.Dock = DockStyle.Top;
         this.redHeadingDescription1.Font = new Font("Verdana", 8.25F);
         this.redHeadingDescription1.HeadingText = "customCalculationDescription";
         this.redHeadingDescription1.Location = new Point(0, 0);
         this.redHeadingDescription1.Margin = new Padding(0);
         this.redHeadingDescription1.Name = "redHeadingDescription1";
         this.redHeadingDescription1.Padding = new Padding(5, 2, 5, 0);
         this.redHeadingDescription1.Size = new Size(644, 32);
         this.redHeadingDescription1.TabIndex = 12;
         // 
         // CustomErpCalculationDialog
         // 
         this.AutoScaleDimensions = new SizeF(6F, 13F);
         this.AutoScaleMode = AutoScaleMode.Font;
         this.BackColor = Color.White;
         this.ClientSize = new Size(644, 395);
         this.Controls.Add(this.inputLabel);
         this.Controls.Add(this.inputRichTextEdit);
         this.Controls.Add(this.nameTextbox);
         this.Controls.Add(this.parameterLabel);
         this.Controls.Add(this.previewLabel);
         this.Controls.Add(this.label1);
         this.Controls.Add(this.comboboxPanel);
         this.Controls.Add(this.previewRichTextEditor);
         this.Controls.Add(this.button2);
         this.Controls.Add(this.button1);
         this.Controls.Add(this.bottomButtonPanel1);
         this.Controls.Add(this.redHeadingDescription1);
         this.FormBorderStyle = FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "CustomErpCalculationDialog";
         this.ShowInTaskbar = false;
         this.StartPosition = FormStartPosition.CenterParent;
         this.Text = "CustomErpCalculationDialog";
         this.ResumeLayout(false);
         this.PerformLayout();
      }
	}
}
