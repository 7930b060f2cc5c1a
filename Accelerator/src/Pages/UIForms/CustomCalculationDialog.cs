/*
 * Lets the user define a calculated measure as an arithmetic expression in which each "?" stands
 * for a measure picked from a combo box. Every edit of the input box rebuilds the combo box list
 * so there is one box per "?", in the same order, and then refreshes a read-only preview that
 * shows the chosen display names. On OK, the name fields, the row selections and the expression
 * are checked. The expression is checked by turning each "?" into a number, compiling it as C# and
 * running it. The caller reads the result from Getcalculation only after the dialog returns OK,
 * because that method expects every combo box to have a selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Accelerator.Core.ExtensionModel;
using Accelerator.Pages.PageControls;
using Accelerator.Registry;

namespace Accelerator.Pages.UIForms
{
    public class CustomCalculationDialog : Form
    {
        /// <summary>
        /// The placeholder marker, used for counting rows and building the preview.
        /// ValidateExpression replaces a literal "?" instead of reading this field, so the two must
        /// stay the same.
        /// </summary>
        private String placeholderName = "?";

        /// <summary>
        /// Chooses whether new combo boxes show each measure's DisplayName or its Name; the value
        /// member is always Name.
        /// </summary>
        private bool useDisplayName;

        public CustomCalculationDialog(List<CustomUICalculationSource> measures, UserDefinedCalculation calculation, ExtensionCube cube, bool useDisplayName)
        {
            InitializeComponent();

            //Set font in form
            Font = UIRegistry.MainFont;

            this.useDisplayName = useDisplayName;

            var hasCalculation = calculation != null;
            editMode = hasCalculation;

            this.cube = cube;
            this.measures = measures;

            if (hasCalculation)
            {
                nameTextbox.Text = calculation.Name;
                displayNameTextbox.Text = calculation.DisplayName;
                inputRichTextEdit.Text = calculation.Expression;

                // In edit mode this call creates one combo box per "?" in the saved expression, so
                // the loop below has boxes to fill. The loop reads MeasureNames by position and
                // expects at least as many entries as boxes. If a saved measure name is no longer
                // in the list, its box stays empty, and ValidateInput later rejects the dialog.
                inputRichTextEdit_TextChanged(null, null);

                int index = 0;
                foreach (ComboBox cb in comboboxPanel.Controls)
                {
                    var foundMeasure = measures.Where(x => x.Name == calculation.MeasureNames[index]).FirstOrDefault();
                    if (foundMeasure != null)
                    {
                        cb.SelectedItem = measures.Where(x => x.Name == calculation.MeasureNames[index]).First();
                    }
                    index++;
                }
            }
            else
            {
                // A new calculation starts with translated placeholder text in both name fields
                // rather than empty boxes, so the non-empty checks in ValidateInput pass unless
                // the user clears them.
                nameTextbox.Text = Translator.TranslateUI("newCalculationNamePlaceholder");
                displayNameTextbox.Text = Translator.TranslateUI("newCalculationDisplaynamePlaceholder");
            }

            //Translate
            buttonCancel.Text = Translator.TranslateUI("cancel");
            buttonOK.Text = Translator.TranslateUI("ok");
            Text = Translator.TranslateUI("customCalculationTitle");
            label1.Text = Translator.TranslateUI("name");
            displayNameLabel.Text = Translator.TranslateUI("displayName");
            inputLabel.Text = Translator.TranslateUI("customCalculationInput");
            previewLabel.Text = Translator.TranslateUI("customCalculationPreview");
            parameterLabel.Text = Translator.TranslateUI("customCalculationParameter");

            redHeadingDescription1.HeadingText = Translator.TranslateUI("customCalculationDescription");
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // DialogResult is set only when validation passes, so a failed check leaves the modal
            // dialog open for correction.
            if (ValidateInput())
            {
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure, so the user only ever
        /// sees one warning at a time. The expression is compiled only after the cheaper text
        /// checks have passed.
        /// </summary>
        private bool ValidateInput()
        {
            string errorMsg;
            string errorCaption = Translator.TranslateUI("error");
            if (string.IsNullOrEmpty(displayNameTextbox.Text))
            {
                errorMsg = Translator.TranslateUI("userDefinedCalculationNoDisplayName");
                MessageBox.Show(errorMsg, errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (string.IsNullOrEmpty(nameTextbox.Text))
            {
                errorMsg = Translator.TranslateUI("userDefinedCalculationNoName");
                MessageBox.Show(errorMsg, errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (GlobalsRegistry.ContainsIllegalChars(nameTextbox.Text))
            {
                errorMsg = Translator.TranslateUI("DataMartPage7") + "\n" + GlobalsRegistry.IllegalCharsString();
                MessageBox.Show(errorMsg, errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (string.IsNullOrEmpty(inputRichTextEdit.Text))
            {
                errorMsg = Translator.TranslateUI("userDefinedCalculationNoExpression");
                MessageBox.Show(errorMsg, errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (comboboxPanel.Controls.Count == 0)
            {
                errorMsg = Translator.TranslateUI("userDefinedCalculationNoRows");
                MessageBox.Show(errorMsg, errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (!ValidateExpression())
            {
                errorMsg = Translator.TranslateUI("expressionValidationFail");
                errorCaption = Translator.TranslateUI("error");
                MessageBox.Show(errorMsg, errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // The duplicate check runs only for new calculations. It compares the entered name
            // against each measure's Name and ignores case, so "sales" clashes with an existing
            // "Sales".
            if (!editMode && measures.Where(x => x.Name.Equals(nameTextbox.Text, StringComparison.InvariantCultureIgnoreCase)).Any())
            {
                errorMsg = Translator.TranslateUI("userDefinedCalculationNameExists");
                errorCaption = Translator.TranslateUI("error");
                MessageBox.Show(errorMsg, errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Every row must have a selection, because Getcalculation casts each SelectedItem and
            // reads its Name.
            foreach (var cb in comboboxPanel.Controls)
            {
                if (((ComboBox)cb).SelectedItem == null)
                {
                    errorMsg = Translator.TranslateUI("userDefinedCalculationRowsWithoutContent");
                    MessageBox.Show(errorMsg, errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Holds the last computed top position between calls instead of being reset on each one.
        /// </summary>
        private int comboboxTop = 0;

        /// <summary>
        /// Computes where a newly added combo box should go. The box is already in the panel when
        /// this runs, so a single box goes to 0. Otherwise the result is the lowest bottom edge
        /// found plus a 2-pixel gap; for example, rows ending at 21 and 44 put the next box at 46.
        /// </summary>
        int GetTopForDock()
        {
            if (comboboxPanel.Controls.Count == 1)
            {
                comboboxTop = 0;
            }
            else
            {
                foreach (Control a in comboboxPanel.Controls)
                {
                    comboboxTop = (a.Bottom > comboboxTop) ? a.Bottom + 2 : comboboxTop;
                }
            }
            return comboboxTop;
        }

        private bool editMode = false;

        /// <summary>
        /// Gets a value indicating whether if we are in edit mode
        /// </summary>
        public bool IsEdit { get { return editMode; } }

        /// <summary>
        /// Wraps the expression in a static Evaluate method returning double, compiles it in memory
        /// and invokes it. Any compile error becomes an ArgumentException. Integer results such as
        /// "1+2" convert implicitly to double in the return statement.
        /// </summary>
        private double ProcessCommand(string command)
        {
            Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();
            System.CodeDom.Compiler.CompilerParameters cp = new System.CodeDom.Compiler.CompilerParameters();
            cp.GenerateExecutable = false;
            cp.GenerateInMemory = true;
            var sourceCode =
                    "namespace ns{" +
                        "using System;" +
                        "class class1{" +
                            "public static double Evaluate(){" +
                                "return " +
                                    command + ";" +
                            "}" +
                        "}" +
                    "} ";
            var cr = provider.CompileAssemblyFromSource(cp, new string[] { sourceCode });
            if (cr.Errors.Count > 0)
            {
                throw new ArgumentException("Expression cannot be evaluated, please use a valid C# expression");
            }
            var ov = cr.CompiledAssembly.GetType("ns.class1").GetMethod("Evaluate");
            return (double)ov.Invoke(null, null);
        }

        /// <summary>
        /// The only characters accepted in an expression: the placeholder, parentheses, the four
        /// operators, space and digits.
        /// </summary>
        private char[] validChars = new char[] { '?', '(', ')', '+', '-', '*', '/', ' ', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
        List<CustomUICalculationSource> measures = new List<CustomUICalculationSource>();

        private void inputRichTextEdit_TextChanged(object sender, EventArgs e)
        {
            // Splitting on "?" yields one more piece than there are markers; for example, "?+?"
            // splits into "", "+", "", which gives a count of 2.
            int placeholderCount = inputRichTextEdit.Text.Split(new[] { placeholderName }, StringSplitOptions.None).Length - 1;
            if (placeholderCount > comboboxPanel.Controls.Count) //need more rows
            {
                // New boxes are appended after the existing ones, so the selections already made
                // for earlier placeholders are kept.
                for (int i = comboboxPanel.Controls.Count; i < placeholderCount; i++)
                {
                    var comboBox = new System.Windows.Forms.ComboBox();
                    comboboxPanel.Controls.Add(comboBox);
                    comboBox.Width = comboboxPanel.Width - 5;
                    comboBox.Top = GetTopForDock();
                    // Add event handler
                    comboBox.SelectedIndexChanged += cb_SelectedIndexChanged;

                    comboBox.DisplayMember = useDisplayName ? "DisplayName" : "Name";
                    comboBox.ValueMember = "Name";

                    // Add items
                    comboBox.Items.Clear();

                    foreach (CustomUICalculationSource measure in measures)
                    {
                        comboBox.Items.Add(measure);
                    }
                }
            }
            else if (placeholderCount < comboboxPanel.Controls.Count) //need less rows
            {
                if (placeholderCount == 0)
                {
                    comboboxPanel.Controls.Clear();
                }
                else
                {
                    // Rows are removed from the end. Selections are tied to position, not to a
                    // particular "?", so deleting a middle "?" moves the later selections onto
                    // different placeholders.
                    while (comboboxPanel.Controls.Count > placeholderCount)
                    {
                        comboboxPanel.Controls.RemoveAt(comboboxPanel.Controls.Count - 1);
                    }
                }
            }
            // Resizing and then the preview run after every change, so the preview always sees
            // exactly one combo box per "?".
            ResizeComboboxesForScrollBar();
            CreatePreview();
        }

        /// <summary>
        /// When the auto-scrolling panel shows its vertical bar, every box is narrowed by the bar
        /// width so no box sits under it.
        /// </summary>
        void ResizeComboboxesForScrollBar()
        {
            if (comboboxPanel.VerticalScroll.Visible)
            {
                foreach (var control in comboboxPanel.Controls)
                {
                    ((Control)control).Width = comboboxPanel.Width - SystemInformation.VerticalScrollBarWidth - 5;
                }
            }
        }

        private void cb_SelectedIndexChanged(object sender, EventArgs e)
        {
            CreatePreview();
        }

        /// <summary>
        /// Gets the character placeholder for the measures in the expression
        /// </summary>
        /// <returns>Placeholder name</returns>
        public String GetPlaceholderName()
        {
            return placeholderName;
        }

        /// <summary>
        /// Replaces the n-th "?" with the n-th combo box's choice, shown as "[DisplayName]", or
        /// keeps the "?" if nothing is chosen. For example, with the input "? * ?" and only the
        /// first box set to a measure shown as Sales, the preview is "[Sales] * ?". It relies on
        /// the panel holding at least as many boxes as there are markers.
        /// </summary>
        private void CreatePreview()
        {
            string previewText = inputRichTextEdit.Text;
            int index = previewText.IndexOf(placeholderName);
            int order = 0;
            while (index >= 0)
            {
                previewText = previewText.Remove(index, placeholderName.Length);

                ComboBox cb = (ComboBox)comboboxPanel.Controls[order];

                if (cb.SelectedItem != null)
                {
                    CustomUICalculationSource selectedMeasure = (CustomUICalculationSource)cb.SelectedItem;
                    previewText = previewText.Insert(index, String.Format("[{0}]", selectedMeasure.DisplayName));
                }
                else
                {
                    previewText = previewText.Insert(index, String.Format("{0}", placeholderName));
                }

                order++;
                // The search resumes one character after the insert point, so a "?" that was put
                // back for an unselected row is not matched again.
                index = previewText.IndexOf(placeholderName, index + 1);
            }

            previewRichTextEditor.Text = previewText;
        }

        CustomUICalculationSource FindCalculationSource(string name)
        {
            return measures.Where(x => x.DisplayName == name).FirstOrDefault();
        }

        ExtensionCube cube;

        /// <summary>
        /// Builds a new calculation from the current fields. MeasureNames is filled in combo box
        /// order, which is the order of the placeholders in the expression.
        /// </summary>
        public UserDefinedCalculation Getcalculation()
        {
            UserDefinedCalculation calculation = new UserDefinedCalculation();

            calculation.Name = nameTextbox.Text;
            calculation.DisplayName = displayNameTextbox.Text;
            calculation.Expression = inputRichTextEdit.Text;

            foreach (var cb in comboboxPanel.Controls)
            {
                CustomUICalculationSource selectedMeasure = (CustomUICalculationSource)((ComboBox)cb).SelectedItem;
                calculation.MeasureNames.Add(selectedMeasure.Name);
            }

            return calculation;
        }

        private void button3_Click(object sender, EventArgs e)
        {
            string message;
            string title;
            if (ValidateExpression())
            {
                message = Translator.TranslateUI("expressionValidationSuccess");
                title = Translator.TranslateUI("success");
                MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                message = Translator.TranslateUI("expressionValidationFail");
                title = Translator.TranslateUI("error");
                MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns false for any character outside validChars, then substitutes the double literal
        /// 100d for each "?" and compiles the result. For example, "(? - ?) / 2" becomes "(100d -
        /// 100d) / 2", which evaluates to 0. The computed value is thrown away, and any exception
        /// from compiling or running the expression counts as a failure.
        /// </summary>
        private bool ValidateExpression()
        {
            try
            {
                if (inputRichTextEdit.Text.Any(c => !char.IsWhiteSpace(c) && !validChars.Contains(c)))
                {
                    return false;
                }
                //100 as placeholder instead of ?
                string exp = inputRichTextEdit.Text.Replace("?", "100d");
                ProcessCommand(exp);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void inputRichTextEdit_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!validChars.Contains(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RichTextBox previewRichTextEditor;
        private RedHeadingDescription redHeadingDescription1;
        private BottomButtonPanel bottomButtonPanel1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox nameTextbox;
        private System.Windows.Forms.Label displayNameLabel;
        private System.Windows.Forms.TextBox displayNameTextbox;
        private System.Windows.Forms.Panel comboboxPanel;
        private System.Windows.Forms.Label previewLabel;
        private System.Windows.Forms.Label parameterLabel;
        private System.Windows.Forms.RichTextBox inputRichTextEdit;
        private System.Windows.Forms.Label inputLabel;

        /// <summary>
        /// Disposes the designer component container together with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed layout. comboboxPanel starts empty and has AutoScroll turned on, so
        /// rows added at runtime can scroll, which ResizeComboboxesForScrollBar checks for. The
        /// caption texts set here are replaced by translations in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.previewRichTextEditor = new System.Windows.Forms.RichTextBox();
            this.comboboxPanel = new System.Windows.Forms.Panel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.nameTextbox = new System.Windows.Forms.TextBox();
            this.displayNameLabel = new System.Windows.Forms.Label();
            this.displayNameTextbox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.previewLabel = new System.Windows.Forms.Label();
            this.parameterLabel = new System.Windows.Forms.Label();
            this.inputRichTextEdit = new System.Windows.Forms.RichTextBox();
            this.inputLabel = new System.Windows.Forms.Label();
            this.bottomButtonPanel1 = new BottomButtonPanel();
            this.redHeadingDescription1 = new RedHeadingDescription();
            this.SuspendLayout();
            // 
            // previewRichTextEditor
            // 
            this.previewRichTextEditor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.previewRichTextEditor.Location = new System.Drawing.Point(15, 248);
            this.previewRichTextEditor.Name = "previewRichTextEditor";
            this.previewRichTextEditor.ReadOnly = true;
            this.previewRichTextEditor.Size = new System.Drawing.Size(406, 84);
            this.previewRichTextEditor.TabIndex = 0;
            this.previewRichTextEditor.Text = "";
            // 
            // comboboxPanel
            // 
            this.comboboxPanel.AutoScroll = true;
            this.comboboxPanel.BackColor = System.Drawing.Color.White;
            this.comboboxPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.comboboxPanel.Location = new System.Drawing.Point(439, 145);
            this.comboboxPanel.Name = "comboboxPanel";
            this.comboboxPanel.Padding = new System.Windows.Forms.Padding(2);
            this.comboboxPanel.Size = new System.Drawing.Size(190, 187);
            this.comboboxPanel.TabIndex = 0;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(554, 360);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "button1";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(473, 360);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 5;
            this.buttonOK.Text = "button2";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // nameTextbox
            // 
            this.nameTextbox.BackColor = System.Drawing.Color.White;
            this.nameTextbox.Location = new System.Drawing.Point(15, 59);
            this.nameTextbox.Name = "nameTextbox";
            this.nameTextbox.Size = new System.Drawing.Size(406, 20);
            this.nameTextbox.TabIndex = 2;
            // 
            // displayNameLabel
            // 
            this.displayNameLabel.AutoSize = true;
            this.displayNameLabel.Location = new System.Drawing.Point(14, 85);
            this.displayNameLabel.Name = "displayNameLabel";
            this.displayNameLabel.Size = new System.Drawing.Size(33, 13);
            this.displayNameLabel.TabIndex = 2;
            this.displayNameLabel.Text = "name";
            // 
            // displayNameTextbox
            // 
            this.displayNameTextbox.BackColor = System.Drawing.Color.White;
            this.displayNameTextbox.Location = new System.Drawing.Point(15, 101);
            this.displayNameTextbox.Name = "displayNameTextbox";
            this.displayNameTextbox.Size = new System.Drawing.Size(406, 20);
            this.displayNameTextbox.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 43);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(33, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "name";
            // 
            // previewLabel
            // 
            this.previewLabel.AutoSize = true;
            this.previewLabel.Location = new System.Drawing.Point(12, 232);
            this.previewLabel.Name = "previewLabel";
            this.previewLabel.Size = new System.Drawing.Size(35, 13);
            this.previewLabel.TabIndex = 18;
            this.previewLabel.Text = "label3";
            // 
            // parameterLabel
            // 
            this.parameterLabel.AutoSize = true;
            this.parameterLabel.Location = new System.Drawing.Point(436, 129);
            this.parameterLabel.Name = "parameterLabel";
            this.parameterLabel.Size = new System.Drawing.Size(35, 13);
            this.parameterLabel.TabIndex = 19;
            this.parameterLabel.Text = "label4";
            // 
            // inputRichTextEdit
            // 
            this.inputRichTextEdit.BackColor = System.Drawing.Color.White;
            this.inputRichTextEdit.Location = new System.Drawing.Point(15, 145);
            this.inputRichTextEdit.Name = "inputRichTextEdit";
            this.inputRichTextEdit.Size = new System.Drawing.Size(406, 84);
            this.inputRichTextEdit.TabIndex = 4;
            this.inputRichTextEdit.Text = "";
            this.inputRichTextEdit.TextChanged += new System.EventHandler(this.inputRichTextEdit_TextChanged);
            // 
            // inputLabel
            // 
            this.inputLabel.AutoSize = true;
            this.inputLabel.Location = new System.Drawing.Point(14, 129);
            this.inputLabel.Name = "inputLabel";
            this.inputLabel.Size = new System.Drawing.Size(35, 13);
            this.inputLabel.TabIndex = 21;
            this.inputLabel.Text = "label2";
            // 
            // bottomButtonPanel1
            // 
            this.bottomButtonPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomButtonPanel1.Location = new System.Drawing.Point(0, 345);
            this.bottomButtonPanel1.Name = "bottomButtonPanel1";
            this.bottomButtonPanel1.Size = new System.Drawing.Size(644, 50);
            this.bottomButtonPanel1.TabIndex = 13;
            // 
            // redHeadingDescription1
            // 
            this.redHeadingDescription1.Dock = System.Windows.Forms.DockStyle.Top;
            this.redHeadingDescription1.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.redHeadingDescription1.HeadingText = "customCalculationDescription";
            this.redHeadingDescription1.Location = new System.Drawing.Point(0, 0);
            this.redHeadingDescription1.Margin = new System.Windows.Forms.Padding(0);
            this.redHeadingDescription1.Name = "redHeadingDescription1";
            this.redHeadingDescription1.Padding = new System.Windows.Forms.Padding(5, 2, 5, 0);
            this.redHeadingDescription1.Size = new System.Drawing.Size(644, 32);
            this.redHeadingDescription1.TabIndex = 12;
            // 
            // CustomCalculationDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(644, 395);
            this.Controls.Add(this.inputLabel);
            this.Controls.Add(this.inputRichTextEdit);
            this.Controls.Add(this.nameTextbox);
            this.Controls.Add(this.parameterLabel);
            this.Controls.Add(this.displayNameTextbox);
            this.Controls.Add(this.displayNameLabel);
            this.Controls.Add(this.previewLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboboxPanel);
            this.Controls.Add(this.previewRichTextEditor);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.bottomButtonPanel1);
            this.Controls.Add(this.redHeadingDescription1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomCalculationDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CustomCalculationDialogcs";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// An item shown in each combo box. Name is what the calculation stores and what edit mode
    /// matches on, while DisplayName appears in the preview.
    /// </summary>
    public class CustomUICalculationSource
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
    }
}
