/*
 * Edits the user-defined measures and calculations of one cube. The left tree lists the cube's
 * fact tables with their columns; a column becomes a measure card in the transfer container on
 * the right, and a calculation is defined in CustomCalculationDialog and becomes a calculation
 * card. Further fact tables come in through AddTransactionTable. The cards hold the edits; only
 * OK writes them into the cube's SelectedExtensionMeasures and SelectedExtensionCalculations,
 * after the names have been checked, so Cancel leaves the cube's measures as they were.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Accelerator.Core.ExtensionModel;
using Accelerator.Registry;

namespace Accelerator.Pages.UIForms
{
    public partial class CustomMeasuresForm : Form
    {
        /// <summary>
        /// The cube whose extension measures and calculations are edited. It is read while the form
        /// is open, but its two selected lists are replaced only in okButton_Click.
        /// </summary>
        private ExtensionCube cube;
        /// <summary>
        /// Chooses display names over internal names for the window title and the calculation
        /// sources. The cards receive the negated value as a constructor argument.
        /// </summary>
        private bool useDisplayNames;

        /// <summary>
        /// The measures a calculation can refer to. The same list object is handed to every
        /// calculation card and refilled before a calculation dialog opens.
        /// </summary>
        private List<CustomUICalculationSource> calculationSources = new List<CustomUICalculationSource>();

        /// <summary>
        /// Existing measures are handed to their cards as the cube's own objects. Existing
        /// calculations are cloned first, so the calculation cards never hold the objects in
        /// cube.SelectedExtensionCalculations.
        /// </summary>
        public CustomMeasuresForm(ExtensionCube cube, bool useDisplayNames)
        {
            InitializeComponent();
            Font = UIRegistry.MainFont;
            Icon = Accelerator.Properties.Resources.AcceleratorIcon;
            this.cube = cube;
            this.useDisplayNames = useDisplayNames;

            Text = Translator.TranslateUI("advUserDefinedMeasures", default(LangContext)) + " - " + (useDisplayNames ? cube.DisplayName : cube.Name);
            redHeadingDescription1.HeadingText = Translator.TranslateUI("extensionMeasuresHeading", default(LangContext));
            addTableButton.Text = Translator.TranslateUI("addTransactionTableFormTitle", default(LangContext));
            addMeasureButton.Text = Translator.TranslateUI("addMeasure", default(LangContext));
            addCalculationButton.Text = Translator.TranslateUI("customCalculationTitle", default(LangContext));
            okButton.Text = Translator.TranslateUI("ok", default(LangContext));
            cancelButton.Text = Translator.TranslateUI("cancel", default(LangContext));
            addTableButton.Image = Accelerator.Properties.Resources.AddTable;
            addMeasureButton.Image = Accelerator.Properties.Resources.AddMeasure;
            addCalculationButton.Image = Accelerator.Properties.Resources.AddCalculation;

            // When a calculation card reports an edit or delete, the shared source list is
            // refilled without that calculation's name. This keeps the card's own calculation out
            // of the list it is edited against.
            transferContainer.onCustomCalculationEditedDeleted += new onCustomCalculationEditedDelegate(transferContainer_CalculationEdited);

            foreach (ExtensionSelectedMeasure measure in cube.SelectedExtensionMeasures)
            {
                transferContainer.AddMeasureControl(new CustomMeasureControl(measure.SourceTable, measure.SourceColumn, measure, cube, !useDisplayNames));
            }
            foreach (UserDefinedCalculation calculation in cube.SelectedExtensionCalculations)
            {
                AddCalculationControl((UserDefinedCalculation)calculation.Clone());
            }

            // Built last, once the cards exist. It also leaves the add-measure button disabled
            // until a column is selected.
            PopulateTables();
        }

        private void PopulateTables()
        {
            // Suspending redraw avoids flicker during the rebuild. Clearing first lets this method
            // run again after a table is added without duplicating nodes.
            tablesTreeView.BeginUpdate();
            tablesTreeView.Nodes.Clear();
            foreach (ExtensionTable table in cube.GetUniqueFactTables())
            {
                TreeNode tableNode = new TreeNode(table.ErpSourceTable.LogicalName);
                // The Tag values are what AddSelectedMeasure reads back. A column node's parent
                // Tag must be the ExtensionTable, because it is cast without a check.
                tableNode.Tag = table;
                foreach (ErpColumn column in table.ErpSourceTable.Columns)
                {
                    TreeNode columnNode = new TreeNode(column.Name);
                    columnNode.Tag = column;
                    tableNode.Nodes.Add(columnNode);
                }
                tablesTreeView.Nodes.Add(tableNode);
            }
            // TreeView.Sort orders nodes alphabetically by text, both the table nodes and the
            // columns within each table.
            tablesTreeView.Sort();
            tablesTreeView.EndUpdate();
            // A rebuild drops the selection, so the button stays off until AfterSelect lands on a
            // column node.
            addMeasureButton.Enabled = false;
        }

        private void AddCalculationControl(UserDefinedCalculation calculation)
        {
            // Every card receives the same calculationSources object, so any refill of that list
            // is seen by all cards at once.
            CustomCalculationControl control = new CustomCalculationControl(calculationSources, calculation, cube, !useDisplayNames);
            control.UseDisplayName = useDisplayNames;
            transferContainer.AddCalculationsControl(control);
        }

        /// <summary>
        /// Refills the calculation sources from the cube's standard measures and calculations and
        /// the cards in the form, leaving out the calculation named exclude.
        /// </summary>
        private void RefreshCalculationSources(string exclude)
        {
            // The list is rebuilt from scratch in this order: standard measures, cube
            // calculations, measure cards, then calculation cards. Duplicates are not removed.
            // With exclude null, every calculation card is included.
            calculationSources.Clear();
            foreach (ExtensionMeasure measure in cube.StandardMeasures)
            {
                calculationSources.Add(new CustomUICalculationSource() { Name = measure.Name, DisplayName = useDisplayNames ? measure.DisplayName : measure.Name });
            }
            foreach (ExtensionCalculation calculation in cube.Calculations)
            {
                calculationSources.Add(new CustomUICalculationSource() { Name = calculation.Name, DisplayName = useDisplayNames ? calculation.DisplayName : calculation.Name });
            }
            foreach (CustomMeasureControl control in transferContainer.GetCustomMeasureControls())
            {
                calculationSources.Add(new CustomUICalculationSource() { Name = control.CustomMeasureName, DisplayName = useDisplayNames ? control.CustomMeasureDisplayName : control.CustomMeasureName });
            }
            foreach (CustomCalculationControl control in transferContainer.GetCustomCalculationControls())
            {
                if (control.NormalName != exclude)
                {
                    calculationSources.Add(new CustomUICalculationSource() { Name = control.NormalName, DisplayName = useDisplayNames ? control.DisplayName : control.NormalName });
                }
            }
        }

        private void transferContainer_CalculationEdited(string name)
        {
            RefreshCalculationSources(name);
        }

        private void tablesTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Only column nodes enable the button. Selecting a table node disables it again.
            addMeasureButton.Enabled = e.Node != null && e.Node.Tag is ErpColumn;
        }

        private void tablesTreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // AddSelectedMeasure works from SelectedNode, so the clicked node is selected first,
            // which also raises AfterSelect. Double-clicking a table node adds nothing.
            tablesTreeView.SelectedNode = e.Node;
            AddSelectedMeasure();
        }

        private void addMeasureButton_Click(object sender, EventArgs e)
        {
            AddSelectedMeasure();
        }

        private void AddSelectedMeasure()
        {
            TreeNode node = tablesTreeView.SelectedNode;
            if (node != null && node.Tag is ErpColumn)
            {
                // Passing null as the existing measure makes a fresh card. Each call adds another
                // card, so one column can be added more than once. Clashing names surface only
                // when OK runs ValidateInput.
                CustomMeasureControl control = new CustomMeasureControl((ExtensionTable)node.Parent.Tag, (ErpColumn)node.Tag, null, cube, !useDisplayNames);
                transferContainer.AddMeasureControl(control);
            }
        }

        private void addCalculationButton_Click(object sender, EventArgs e)
        {
            // Passing null makes every measure and every existing calculation card available to
            // the new calculation.
            RefreshCalculationSources(null);
            CustomCalculationDialog dialog = new CustomCalculationDialog(calculationSources, null, cube, useDisplayNames);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                AddCalculationControl(dialog.Getcalculation());
            }
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // whatever the result.
            dialog.Close();
            dialog.Dispose();
        }

        private void addTableButton_Click(object sender, EventArgs e)
        {
            // After OK the tree is rebuilt from the cube, so it reflects whatever the dialog
            // changed there.
            AddTransactionTable dialog = new AddTransactionTable(cube, null, useDisplayNames);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                PopulateTables();
            }
            dialog.Close();
            dialog.Dispose();
        }

        /// <summary>
        /// Every card needs a name and a display name, and no name may occur twice among the cards
        /// or among the cube's standard measures and calculations. A calculation may only refer to
        /// measures that still exist.
        /// </summary>
        private string ValidateInput()
        {
            // Collects lower-cased names, so duplicate detection ignores case. Measure cards are
            // checked before calculation cards, and the first error found is returned.
            List<string> names = new List<string>();
            foreach (CustomMeasureControl control in transferContainer.GetCustomMeasureControls())
            {
                string error = ValidateName(control.CustomMeasureName, control.CustomMeasureDisplayName, names);
                if (error != null)
                {
                    return error;
                }
            }
            foreach (CustomCalculationControl control in transferContainer.GetCustomCalculationControls())
            {
                string error = ValidateName(control.NormalName, control.DisplayName, names);
                if (error != null)
                {
                    return error;
                }
            }

            // A second pass over the calculation cards, against a fresh full source list. A true
            // result from ValidateUserDefinedCalculation is reported as a missing measure, naming
            // that calculation.
            RefreshCalculationSources(null);
            List<string> sourceNames = new List<string>();
            foreach (CustomUICalculationSource source in calculationSources)
            {
                sourceNames.Add(source.Name);
            }
            foreach (CustomCalculationControl control in transferContainer.GetCustomCalculationControls())
            {
                if (control.ValidateUserDefinedCalculation(sourceNames))
                {
                    return Translator.TranslateUI("userDefinedCalculationMeasureMissing", default(LangContext)) + ": " + control.NormalName;
                }
            }
            return null;
        }

        private string ValidateName(string name, string displayName, List<string> names)
        {
            // Whitespace-only names count as empty, because they are trimmed before the
            // comparison.
            if (name.Trim() == "")
            {
                return Translator.TranslateUI("userDefinedCalculationNoName", default(LangContext));
            }
            if (displayName.Trim() == "")
            {
                return Translator.TranslateUI("userDefinedCalculationNoDisplayName", default(LangContext)) + ": " + name;
            }
            // Example: a measure card named "Revenue" puts "revenue" in the list. A later
            // calculation card named "revenue" then fails with the name-exists message plus ":
            // revenue".
            if (names.Contains(name.ToLowerInvariant()) || cube.ExistsMeasureByName(name) || cube.ExistsCalculationByName(name))
            {
                return Translator.TranslateUI("userDefinedCalculationNameExists", default(LangContext)) + ": " + name;
            }
            // A name is recorded only after it passes all checks, so the first occurrence is
            // accepted and the second one is reported.
            names.Add(name.ToLowerInvariant());
            return null;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            string error = ValidateInput();
            if (error != null)
            {
                // Returning without setting DialogResult keeps the form open with the cards
                // unchanged, so the user can correct the input.
                MessageBox.Show(error, Translator.TranslateUI("error", default(LangContext)), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Fresh lists are built from the cards and assigned as a whole. The cube is therefore
            // touched only after validation passes, and removed cards disappear from it.
            List<ExtensionSelectedMeasure> measures = new List<ExtensionSelectedMeasure>();
            foreach (CustomMeasureControl control in transferContainer.GetCustomMeasureControls())
            {
                measures.Add(new ExtensionSelectedMeasure()
                {
                    Name = control.CustomMeasureName,
                    DisplayName = control.CustomMeasureDisplayName,
                    Cube = cube,
                    FormatString = control.Format,
                    Function = control.Function,
                    SourceColumn = control.Column,
                    SourceTable = control.Table,
                    Visible = control.Visible,
                    DisplayFolder = control.DisplayFolder
                });
            }
            List<UserDefinedCalculation> calculations = new List<UserDefinedCalculation>();
            foreach (CustomCalculationControl control in transferContainer.GetCustomCalculationControls())
            {
                calculations.Add(control.GetUserDefinedCalculation());
            }
            cube.SelectedExtensionMeasures = measures;
            cube.SelectedExtensionCalculations = calculations;
            // Setting DialogResult on a modal form closes it and becomes the ShowDialog result.
            DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Nothing is written back, so the cube keeps its measures and calculations as they
            // were before the form opened.
            DialogResult = DialogResult.Cancel;
        }
    }
}
