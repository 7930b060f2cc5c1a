using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Accelerator.Core.ExtensionModel;
using Accelerator.Registry;
using ExtensionDimensionType = Accelerator.Core.XMLAModel.BIADimensionType;

namespace Accelerator.Pages.UIForms
{
    public class DimensionLinkControl : UserControl
    {
        ExtensionCubeDimension dimension;
        ExtensionCube cube;
        ExtensionAttribute attribute;
        bool customFact;
        ExtensionTable extensionTable;
        ExtensionSharedDimension extensionDimension;
        public List<ExtensionCubeDimension> UIWorkDimensions = new List<ExtensionCubeDimension>();

        ExtensionCubeUsage currentUsage;

        bool useCubeNames;

        int DimensionGridTopPlacement;
        int DimensionGridLabelTopPlacement;
        int DimensionGridHeight;

        private IContainer components = null;
        private Label selectDimensionLabel;
        private ComboBox selectDimensionCombo;
        private ComboBox selectTableCombo;
        private Label selectTableLabel;
        private DataGridView dimensionGrid;
        private Label selectKeyPairLabel;
        private DataGridViewComboBoxColumn leftColumn;
        private DataGridViewTextBoxColumn rightColumn;
        private GroupBox methodGroup;
        private RadioButton radioNone;
        private RadioButton viaFactRadio;
        private RadioButton viaDimRadio;

        public DimensionLinkControl(ExtensionCubeDimension cubeDimension, ExtensionCube cube, bool useCubeNames, bool customFactTable, ExtensionTable table)
        {
            InitializeComponent();
            this.Font = UIRegistry.MainFont;

            DimensionGridLabelTopPlacement = selectKeyPairLabel.Top;
            DimensionGridTopPlacement = dimensionGrid.Top;
            DimensionGridHeight = dimensionGrid.Height;

            extensionTable = table;
            customFact = customFactTable;
            attribute = cubeDimension.SharedDimension.FindKeyExtensionSelectedAttribute();
            dimension = cubeDimension;
            this.cube = cube;
            this.useCubeNames = useCubeNames;
            extensionDimension = cubeDimension.SharedDimension;

            selectDimensionLabel.Text = Translator.TranslateUI("summaryHeading");
            selectTableLabel.Text = Translator.TranslateUI("addTableSourceTableHeading");
            selectKeyPairLabel.Text = Translator.TranslateUI("selectKeyPairText");
            dimensionGrid.Columns[0].HeaderText = Translator.TranslateUI("addTableSourceColumnsHeading");
            dimensionGrid.Columns[1].HeaderText = Translator.TranslateUI("addTableDestinationColumnsHeading");

            methodGroup.Text = Translator.TranslateUI("addDimensionMethodGroupText");
            viaDimRadio.Text = Translator.TranslateUI("dimensionViaDimensionText");
            radioNone.Text = Translator.TranslateUI("noneViaDimensionText");
            viaFactRadio.Text = Translator.TranslateUI("dimensionViaFactText");

            currentUsage = GetUsage();

            radioNone.Checked = true;

            if (currentUsage != null)
            {
                if (currentUsage.UsageType == ViaUsageType.ViaDimension)
                {
                    viaDimRadio.Checked = true;
                }
                else if (currentUsage.UsageType == ViaUsageType.ViaFact)
                {
                    viaFactRadio.Checked = true;
                }
            }

            SetUsageSelectUI();
        }
        private ExtensionCubeUsage GetUsage()
        {
            ExtensionCubeUsage result = null;

            foreach (var usage in dimension.SharedDimension.CubeUsages)
            {
                if ((usage.Cube.Name == cube.Name) && (usage.CubeDimension.Name == dimension.Name) && (usage.FactTable.ErpSourceTable.Name == extensionTable.ErpSourceTable.Name) && (usage.FactTable.DataSource == extensionTable.DataSource))
                {
                    result = usage;
                }
            }

            return result;
        }

        private void DimensionLinkControl_Load(object sender, EventArgs e)
        {

        }

        public bool ViaSelected()
        {
            return !radioNone.Checked;
        }

        private void SetUsageSelectUI()
        {
            if (viaFactRadio.Checked)
            {
                selectDimensionLabel.Visible = false;
                selectDimensionCombo.Visible = false;
                selectTableLabel.Visible = false;
                selectTableCombo.Visible = false;
                selectKeyPairLabel.Visible = true;

                dimensionGrid.Visible = true;

                var height = DimensionGridTopPlacement + DimensionGridHeight - selectDimensionLabel.Top;

                selectKeyPairLabel.Top = selectDimensionLabel.Top;
                dimensionGrid.Top = selectDimensionCombo.Top;
                dimensionGrid.Height = height;

                PopulateViaFactUI();
            }

            else if (viaDimRadio.Checked)
            {
                selectDimensionLabel.Visible = true;
                selectDimensionCombo.Visible = true;
                selectTableLabel.Visible = true;
                selectTableCombo.Visible = true;
                selectKeyPairLabel.Visible = true;
                dimensionGrid.Visible = true;

                selectKeyPairLabel.Top = DimensionGridLabelTopPlacement;
                dimensionGrid.Top = DimensionGridTopPlacement;
                dimensionGrid.Height = DimensionGridHeight;

                PopulateViaDimensionUI();
            }

            else
            {
                selectDimensionLabel.Visible = false;
                selectDimensionCombo.Visible = false;
                selectTableLabel.Visible = false;
                selectTableCombo.Visible = false;
                selectKeyPairLabel.Visible = false;
                dimensionGrid.Visible = false;
            }
        }

        public bool IsValid(out string errorMessage)
        {
            errorMessage = "";
            bool valid = true;

            if (viaDimRadio.Checked)
            {
                valid = selectDimensionCombo.Text != "";

                if (valid)
                {
                    valid = selectTableCombo.Text != "";
                }
            }

            if (valid && !(radioNone.Checked))
            {

                valid = dimensionGrid.Rows.Count > 0;

                foreach (DataGridViewRow row in dimensionGrid.Rows)
                {
                    valid = valid && (((DataGridViewComboBoxCell)row.Cells[0]).Value.ToString() != "") && (((DataGridViewTextBoxCell)row.Cells[1]).Value.ToString() != "");
                }
            }

            if (valid && !(radioNone.Checked) && (dimension.SharedDimension.DimensionType == ExtensionDimensionType.Time))
            {
                var column = extensionTable.ErpSourceTable.FindColumn(((DataGridViewComboBoxCell)dimensionGrid.Rows[0].Cells[0]).Value.ToString());

                if (column != null)
                {
                    if (column.DataType.Datatype != "datetime")
                    {
                        errorMessage = Translator.TranslateUI("addTableErrorKeyColumnDatatypeMismatch");
                        valid = false;
                    }
                }
            }



            return valid;
        }

        public ExtensionCubeUsage BuildAndReturnUsage()
        {
            ExtensionCubeUsage result = null;

            string dummy = "";

            if (!IsValid(out dummy))
            {
                return null;
            }

            if (viaDimRadio.Checked)
            {
                ExtensionJoin join = GetExtensionJoin();

                result = new ExtensionCubeUsage();
                result.UsageType = ViaUsageType.ViaDimension;
                result.Cube = cube;
                result.CubeDimension = dimension;
                result.ViaDimension = GetSelectedDimension();
                result.Join = join;
                result.FactTable = extensionTable;
            }
            else if (viaFactRadio.Checked)
            {
                ExtensionJoin join = GetExtensionJoin();

                result = new ExtensionCubeUsage();
                result.UsageType = ViaUsageType.ViaFact;
                result.Cube = cube;
                result.ViaDimension = null;
                result.Join = join;
                result.CubeDimension = dimension;
                result.FactTable = extensionTable;
            }
            else if (radioNone.Checked)
            {
                result = new ExtensionCubeUsage();
                result.UsageType = ViaUsageType.None;
                result.Cube = cube;
                result.CubeDimension = dimension;
            }

            return result;
        }

        public ExtensionJoin GetExtensionJoin()
        {
            ExtensionJoin result = ExtensionJoin.CreateInstance();
            result.JoinOrigin = ExtensionOrigin.UserCreated;

            if (viaDimRadio.Checked)
            {
                result.SourceTable = (ExtensionTable)selectTableCombo.SelectedItem;
            }
            else
            {
                result.SourceTable = extensionTable;
            }


            result.DestinationTable = extensionDimension.KeyAttributeTable;

            foreach (DataGridViewRow row in dimensionGrid.Rows)
            {
                ExtensionColumn sourceColumn = new ExtensionColumn();
                sourceColumn.Name = ((DataGridViewComboBoxCell)row.Cells[0]).Value.ToString();
                sourceColumn.ErpColumn = result.SourceTable.ErpSourceTable.FindColumn(sourceColumn.Name);
                result.SourceColumns.Add(sourceColumn);

                ExtensionColumn destinationColumn = new ExtensionColumn();
                destinationColumn.Name = ((DataGridViewTextBoxCell)row.Cells[1]).Value.ToString();
                if (result.DestinationTable.ErpSourceTable != null)
                {
                    destinationColumn.ErpColumn = result.DestinationTable.ErpSourceTable.FindColumn(destinationColumn.Name);
                }
                else
                {
                    destinationColumn.Name = row.Cells[1].Tag.ToString();
                }
                result.DestinationColumns.Add(destinationColumn);
            }

            return result;
        }

        public ExtensionCubeDimension GetSelectedDimension()
        {
            return (ExtensionCubeDimension)selectDimensionCombo.SelectedItem;
        }

        public ExtensionTable GetSelectedTable()
        {
            return (ExtensionTable)selectTableCombo.SelectedItem;
        }

        public List<string> GetPrimaryKeyColumns()
        {
            List<string> result = new List<string>();

            foreach (DataGridViewRow row in dimensionGrid.Rows)
            {
                result.Add(row.Cells[1].Value.ToString());
            }

            return result;
        }

        public List<string> GetForeignKeyColumns()
        {
            List<string> result = new List<string>();

            foreach (DataGridViewRow row in dimensionGrid.Rows)
            {
                result.Add(row.Cells[0].Value.ToString());
            }

            return result;
        }



        private void selectDimensionCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            selectTableCombo.Items.Clear();
            selectTableCombo.Text = "";
            dimensionGrid.Rows.Clear();

            var tables = ((ExtensionCubeDimension)selectDimensionCombo.SelectedItem).SharedDimension.GetUniqueERPExtensionTables();
            selectTableCombo.DisplayMember = "ErpTableLogicalName";

            foreach (var table in tables)
            {
                if (table.ErpSourceTable != null)
                {
                    selectTableCombo.Items.Add(table);
                }
            }
        }

        private void selectTableCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            PopulateSelectableColumns();
        }

        private void PopulateSelectableColumns()
        {
            dimensionGrid.Rows.Clear();

            foreach (var attr in extensionDimension.AllAttributes)
            {
                if (attr.UsageType == UsageType.Key)
                {

                    foreach (var col in attr.Columns)
                    {
                        var rowIndex = dimensionGrid.Rows.Add();
                        dimensionGrid.Rows[rowIndex].Cells[0].Value = "";
                        dimensionGrid.Rows[rowIndex].Cells[1].Value = (col.ErpColumn != null) ? col.ErpColumn.Name : "<date>";
                        dimensionGrid.Rows[rowIndex].Cells[1].Tag = col.Name;

                        DataGridViewComboBoxCell leftCell = (DataGridViewComboBoxCell)dimensionGrid.Rows[rowIndex].Cells[0];
                        leftCell.DisplayMember = "Name";
                        leftCell.ValueMember = "Name";

                        leftCell.Items.Clear();

                        ExtensionTable extensionTable;

                        if (viaDimRadio.Checked)
                        {
                            extensionTable = (ExtensionTable)selectTableCombo.SelectedItem;
                        }
                        else
                        {
                            extensionTable = this.extensionTable;
                        }

                        if (GlobalsRegistry.Product.Id == "dynamicsax" && this.extensionTable.DataSource != null && dimensionGrid.Rows[rowIndex].Cells[1].Value.ToString().ToUpper() == "DATAAREAID")
                        {
                            leftCell.Items.Add("DataAreaID");
                            leftCell.Value = "DataAreaID";
                            leftCell.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                            leftCell.ReadOnly = true;
                            dimensionGrid.Rows[rowIndex].Visible = false;
                        }
                        else if (GlobalsRegistry.Product.Id == "dynamicsax" && GlobalsRegistry.Product.Generation > 2 && this.extensionTable.DataSource != null && dimensionGrid.Rows[rowIndex].Cells[1].Value.ToString().ToUpper() == "PARTITION")
                        {
                            leftCell.Items.Add("Partition");
                            leftCell.Value = "Partition";
                            leftCell.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                            leftCell.ReadOnly = true;
                            dimensionGrid.Rows[rowIndex].Visible = false;
                        }
                        else
                        {
                            leftCell.Items.AddRange(extensionTable.ErpSourceTable.Columns.ToArray());
                            dimensionGrid.Rows[rowIndex].Visible = true;
                        }
                    }
                }
            }
        }

        public ExtensionCube GetExtensionCube()
        {
            return cube;
        }

        public ExtensionTable GetExtensionTable()
        {
            return extensionTable;
        }

        public ExtensionCubeDimension GetCubeDimension()
        {
            return dimension;
        }

        private string FindColumnName(string columnERP)
        {
            string result = null;

            int i = 0;
            foreach (var col in extensionDimension.CubeUsages[0].Join.SourceColumns)
            {
                if (col.ErpColumn.Name == columnERP)
                {
                    result = extensionDimension.CubeUsages[0].Join.DestinationColumns[i].ErpColumn.Name;
                    break;
                }
                i++;
            }

            return result;
        }


        public void PopulateControl(ExtensionCubeUsage cubeUsage)
        {
            selectDimensionCombo.SelectedItem = cubeUsage.ViaDimension;
            selectTableCombo.SelectedItem = cubeUsage.Join.SourceTable;

            foreach (var xColumn in cubeUsage.Join.DestinationColumns)
            {
                int i = 0;

                foreach (DataGridViewRow row in dimensionGrid.Rows)
                {
                    string dimensionKey = ((DataGridViewTextBoxCell)row.Cells[1]).Value.ToString();

                    if (xColumn.ErpColumn != null)
                    {
                        if (dimensionKey == xColumn.ErpColumn.Name)
                        {
                            ((DataGridViewComboBoxCell)row.Cells[0]).Value = cubeUsage.Join.SourceColumns[i].ErpColumn.Name;
                        }
                    }
                    else
                    {
                        DataGridViewComboBoxCell theCell = (DataGridViewComboBoxCell)row.Cells[0];

                        if (cubeUsage.CubeDimension.SharedDimension.DimensionType == ExtensionDimensionType.Time)
                        {
                            theCell.Value = cubeUsage.Join.SourceColumns[i].ErpColumn.Name;
                        }
                    }

                    i++;
                }
            }
        }

        private void ViaMethodChanged(object sender, EventArgs e)
        {
            SetUsageSelectUI();
        }

        private void PopulateViaDimensionUI()
        {
            dimensionGrid.Rows.Clear();

            selectDimensionCombo.Items.Clear();
            selectTableCombo.Items.Clear();

            if (useCubeNames)
            {
                selectDimensionCombo.DisplayMember = "Name";
            }
            else
            {
                selectDimensionCombo.DisplayMember = "DisplayName";
            }

            foreach (var dim in cube.Dimensions)
            {
                if (dim.SharedDimension.KeyAttributeTable != null && (dim.SharedDimension.KeyAttributeTable.IsExtendable) && (dim.Name != dimension.Name))
                {
                    selectDimensionCombo.Items.Add(dim);
                }
            }

            foreach (var dim in UIWorkDimensions)
            {
                if (selectDimensionCombo.FindStringExact(dim.Name) == -1)
                {
                    selectDimensionCombo.Items.Add(dim);
                }
            }

            if ((currentUsage != null) && (currentUsage.UsageType == ViaUsageType.ViaDimension))
            {
                selectDimensionCombo.SelectedItem = currentUsage.ViaDimension;
                selectTableCombo.SelectedItem = currentUsage.Join.SourceTable;

                foreach (var xColumn in currentUsage.Join.DestinationColumns)
                {
                    int i = 0;

                    foreach (DataGridViewRow row in dimensionGrid.Rows)
                    {
                        string dimensionKey = ((DataGridViewTextBoxCell)row.Cells[1]).Value.ToString();

                        if (xColumn.ErpColumn != null)
                        {
                            if (dimensionKey == xColumn.ErpColumn.Name)
                            {
                                ((DataGridViewComboBoxCell)row.Cells[0]).Value = currentUsage.Join.SourceColumns[i].ErpColumn.Name;
                            }
                        }
                        else
                        {
                            DataGridViewComboBoxCell theCell = (DataGridViewComboBoxCell)row.Cells[0];

                            if (currentUsage.CubeDimension.SharedDimension.DimensionType == ExtensionDimensionType.Time)
                            {
                                theCell.Value = currentUsage.Join.SourceColumns[i].ErpColumn.Name;
                            }
                        }

                        i++;
                    }
                }
            }
        }

        private void PopulateViaFactUI()
        {
            PopulateSelectableColumns();

            if ((currentUsage != null) && (currentUsage.UsageType == ViaUsageType.ViaFact))
            {
                int i = 0;
                foreach (var xColumn in currentUsage.Join.DestinationColumns)
                {
                    if (GlobalsRegistry.Product.Id == "dynamicsax" && extensionTable.DataSource != null && dimensionGrid.Rows[i].Cells[1].Value.ToString().ToUpper() == "DATAAREAID")
                    {
                        SetKeyPairDestinationColumn("DataAreaID", currentUsage.CubeDimension.SharedDimension.DimensionType == ExtensionDimensionType.Time ? "<date>" : xColumn.ErpColumn.Name);
                    }
                    else if (GlobalsRegistry.Product.Id == "dynamicsax" && GlobalsRegistry.Product.Generation > 2 && extensionTable.DataSource != null && dimensionGrid.Rows[i].Cells[1].Value.ToString().ToUpper() == "PARTITION")
                    {
                        SetKeyPairDestinationColumn("Partition", currentUsage.CubeDimension.SharedDimension.DimensionType == ExtensionDimensionType.Time ? "<date>" : xColumn.ErpColumn.Name);
                    }
                    else
                    {
                        SetKeyPairDestinationColumn(currentUsage.Join.SourceColumns[i].ErpColumn.Name, currentUsage.CubeDimension.SharedDimension.DimensionType == ExtensionDimensionType.Time ? "<date>" : xColumn.ErpColumn.Name);
                    }

                    i++;
                }
            }
        }

        public void SetKeyPairDestinationColumn(string sourceColumn, string destinationColumn)
        {
            foreach (DataGridViewRow row in dimensionGrid.Rows)
            {
                if (((DataGridViewTextBoxCell)row.Cells[1]).Value.ToString() == destinationColumn)
                {
                    ((DataGridViewComboBoxCell)row.Cells[0]).Value = sourceColumn;
                }
            }
        }

        private void dimensionGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dimensionGrid.IsCurrentCellDirty)
            {
                dimensionGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.selectDimensionLabel = new System.Windows.Forms.Label();
            this.selectDimensionCombo = new System.Windows.Forms.ComboBox();
            this.selectTableCombo = new System.Windows.Forms.ComboBox();
            this.selectTableLabel = new System.Windows.Forms.Label();
            this.dimensionGrid = new System.Windows.Forms.DataGridView();
            this.leftColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.rightColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.selectKeyPairLabel = new System.Windows.Forms.Label();
            this.methodGroup = new System.Windows.Forms.GroupBox();
            this.radioNone = new System.Windows.Forms.RadioButton();
            this.viaFactRadio = new System.Windows.Forms.RadioButton();
            this.viaDimRadio = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.dimensionGrid)).BeginInit();
            this.methodGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // selectDimensionLabel
            // 
            this.selectDimensionLabel.AutoSize = true;
            this.selectDimensionLabel.Location = new System.Drawing.Point(0, 62);
            this.selectDimensionLabel.Name = "selectDimensionLabel";
            this.selectDimensionLabel.Size = new System.Drawing.Size(35, 13);
            this.selectDimensionLabel.TabIndex = 0;
            this.selectDimensionLabel.Text = "label1";
            // 
            // selectDimensionCombo
            // 
            this.selectDimensionCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.selectDimensionCombo.FormattingEnabled = true;
            this.selectDimensionCombo.Location = new System.Drawing.Point(3, 78);
            this.selectDimensionCombo.Name = "selectDimensionCombo";
            this.selectDimensionCombo.Size = new System.Drawing.Size(315, 21);
            this.selectDimensionCombo.TabIndex = 1;
            this.selectDimensionCombo.SelectedIndexChanged += new System.EventHandler(this.selectDimensionCombo_SelectedIndexChanged);
            // 
            // selectTableCombo
            // 
            this.selectTableCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.selectTableCombo.FormattingEnabled = true;
            this.selectTableCombo.Location = new System.Drawing.Point(3, 118);
            this.selectTableCombo.Name = "selectTableCombo";
            this.selectTableCombo.Size = new System.Drawing.Size(315, 21);
            this.selectTableCombo.TabIndex = 3;
            this.selectTableCombo.SelectedIndexChanged += new System.EventHandler(this.selectTableCombo_SelectedIndexChanged);
            // 
            // selectTableLabel
            // 
            this.selectTableLabel.AutoSize = true;
            this.selectTableLabel.Location = new System.Drawing.Point(0, 102);
            this.selectTableLabel.Name = "selectTableLabel";
            this.selectTableLabel.Size = new System.Drawing.Size(35, 13);
            this.selectTableLabel.TabIndex = 2;
            this.selectTableLabel.Text = "label1";
            // 
            // dimensionGrid
            // 
            this.dimensionGrid.AllowUserToAddRows = false;
            this.dimensionGrid.AllowUserToDeleteRows = false;
            this.dimensionGrid.AllowUserToResizeColumns = false;
            this.dimensionGrid.AllowUserToResizeRows = false;
            this.dimensionGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dimensionGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dimensionGrid.BackgroundColor = System.Drawing.Color.WhiteSmoke;
            this.dimensionGrid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dimensionGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dimensionGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.leftColumn,
            this.rightColumn});
            this.dimensionGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dimensionGrid.Location = new System.Drawing.Point(3, 158);
            this.dimensionGrid.Name = "dimensionGrid";
            this.dimensionGrid.RowHeadersVisible = false;
            this.dimensionGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dimensionGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dimensionGrid.Size = new System.Drawing.Size(315, 159);
            this.dimensionGrid.TabIndex = 4;
            this.dimensionGrid.CurrentCellDirtyStateChanged += new System.EventHandler(this.dimensionGrid_CurrentCellDirtyStateChanged);
            // 
            // leftColumn
            // 
            this.leftColumn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.leftColumn.HeaderText = "leftColumn";
            this.leftColumn.Name = "leftColumn";
            // 
            // rightColumn
            // 
            this.rightColumn.HeaderText = "rightColumn";
            this.rightColumn.Name = "rightColumn";
            this.rightColumn.ReadOnly = true;
            // 
            // selectKeyPairLabel
            // 
            this.selectKeyPairLabel.AutoSize = true;
            this.selectKeyPairLabel.Location = new System.Drawing.Point(0, 142);
            this.selectKeyPairLabel.Name = "selectKeyPairLabel";
            this.selectKeyPairLabel.Size = new System.Drawing.Size(35, 13);
            this.selectKeyPairLabel.TabIndex = 5;
            this.selectKeyPairLabel.Text = "label1";
            // 
            // methodGroup
            // 
            this.methodGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.methodGroup.BackColor = System.Drawing.Color.White;
            this.methodGroup.Controls.Add(this.radioNone);
            this.methodGroup.Controls.Add(this.viaFactRadio);
            this.methodGroup.Controls.Add(this.viaDimRadio);
            this.methodGroup.Location = new System.Drawing.Point(3, 0);
            this.methodGroup.Margin = new System.Windows.Forms.Padding(3, 0, 3, 8);
            this.methodGroup.Name = "methodGroup";
            this.methodGroup.Size = new System.Drawing.Size(315, 51);
            this.methodGroup.TabIndex = 13;
            this.methodGroup.TabStop = false;
            this.methodGroup.Text = "groupBox1";
            // 
            // radioNone
            // 
            this.radioNone.AutoSize = true;
            this.radioNone.Checked = true;
            this.radioNone.Location = new System.Drawing.Point(7, 19);
            this.radioNone.Name = "radioNone";
            this.radioNone.Size = new System.Drawing.Size(85, 17);
            this.radioNone.TabIndex = 2;
            this.radioNone.TabStop = true;
            this.radioNone.Text = "radioButton1";
            this.radioNone.UseVisualStyleBackColor = true;
            this.radioNone.CheckedChanged += new System.EventHandler(this.ViaMethodChanged);
            // 
            // viaFactRadio
            // 
            this.viaFactRadio.AutoSize = true;
            this.viaFactRadio.Location = new System.Drawing.Point(125, 19);
            this.viaFactRadio.Name = "viaFactRadio";
            this.viaFactRadio.Size = new System.Drawing.Size(85, 17);
            this.viaFactRadio.TabIndex = 1;
            this.viaFactRadio.Text = "radioButton2";
            this.viaFactRadio.UseVisualStyleBackColor = true;
            this.viaFactRadio.CheckedChanged += new System.EventHandler(this.ViaMethodChanged);
            // 
            // viaDimRadio
            // 
            this.viaDimRadio.AutoSize = true;
            this.viaDimRadio.Location = new System.Drawing.Point(277, 19);
            this.viaDimRadio.Name = "viaDimRadio";
            this.viaDimRadio.Size = new System.Drawing.Size(85, 17);
            this.viaDimRadio.TabIndex = 0;
            this.viaDimRadio.Text = "radioButton1";
            this.viaDimRadio.UseVisualStyleBackColor = true;
            this.viaDimRadio.CheckedChanged += new System.EventHandler(this.ViaMethodChanged);
            // 
            // DimensionLinkControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.methodGroup);
            this.Controls.Add(this.selectKeyPairLabel);
            this.Controls.Add(this.dimensionGrid);
            this.Controls.Add(this.selectTableCombo);
            this.Controls.Add(this.selectTableLabel);
            this.Controls.Add(this.selectDimensionCombo);
            this.Controls.Add(this.selectDimensionLabel);
            this.Name = "DimensionLinkControl";
            this.Size = new System.Drawing.Size(321, 320);
            this.Load += new System.EventHandler(this.DimensionLinkControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dimensionGrid)).EndInit();
            this.methodGroup.ResumeLayout(false);
            this.methodGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
