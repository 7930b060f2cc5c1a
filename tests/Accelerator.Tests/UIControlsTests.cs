/*
 * Drives WinForms dialogs and page controls of the extension model and the advanced pages
 * in-process, finding child controls by name with Find and FindButton and clicking or setting them
 * as a user would. Small ErpDatabase subclasses give sources with fixed tables. Tests that touch
 * SDEModelRepository or CompanyRegistry add their own cubes, dimensions or companies and remove or
 * restore them in finally. WebServiceTests.RunClosingMessageBoxes closes and collects message
 * boxes, and the tests assert the exact translated texts shown; modal dialogs opened from a button
 * are answered by a timer on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Accelerator.Core.ExtensionModel;
using Accelerator.ERP_Database;
using Accelerator.Pages.Advanced;
using Accelerator.Pages.PageControls;
using Accelerator.Pages.UIForms;
using Accelerator.Registry;
using Xunit;

namespace Accelerator.Tests
{
    /// <summary>
    /// Drives the dialogs and page controls through their own controls (found by name), the way a
    /// user would. Message boxes the controls show are closed by a background watcher.
    /// </summary>
    public class UIControlsTests
    {
        /// <summary>
        /// A source with no tables; ReadTable gives null for any name.
        /// </summary>
        private class MemoryDatabase : ErpDatabase
        {
            public override List<string> GetTables(bool includeViews) { return new List<string>(); }
            public override ErpTable ReadTable(string TableName) { return null; }
        }

        /// <summary>A source database with one table, Region (Code, Name).</summary>
        private class RegionDatabase : ErpDatabase
        {
            public override List<string> GetTables(bool includeViews) { return new List<string> { "Region" }; }
            /// <summary>
            /// Builds a new table for whatever name is asked, with the columns Code and Name, both
            /// nvarchar.
            /// </summary>
            public override ErpTable ReadTable(string TableName)
            {
                ErpTable table = new ErpTable { Name = TableName };
                table.Columns.Add(new ErpSourceColumn { Name = "Code", DataType = new InternalDBDatatype { Datatype = "nvarchar" } });
                table.Columns.Add(new ErpSourceColumn { Name = "Name", DataType = new InternalDBDatatype { Datatype = "nvarchar" } });
                return table;
            }
        }

        /// <summary>A source database that lists the table Region but cannot read it.</summary>
        private class UnreadableDatabase : ErpDatabase
        {
            public override List<string> GetTables(bool includeViews) { return new List<string> { "Region" }; }
            public override ErpTable ReadTable(string TableName) { return null; }
        }

        /// <summary>
        /// Searches all descendants for the name; Single throws when none or several match, and the
        /// cast throws when the type differs, so a renamed control fails the test at once.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        private static ToolStripButton FindButton(Control parent, string name)
        {
            // Toolbar buttons are items, not controls, so they are looked up on the one ToolStrip
            // named toolStrip1 among the parent's descendants.
            return parent.Controls.Find("toolStrip1", true).OfType<ToolStrip>().Single().Items.OfType<ToolStripButton>().Single(b => b.Name == name);
        }

        /// <summary>The model repository needs a product and a first company before its first use.</summary>
        private static void EnsureModel()
        {
            // Only what is missing is filled, so a product or company set earlier is kept.
            if (GlobalsRegistry.Product == null)
            {
                GlobalsRegistry.Product = GlobalsRegistry.Products[0];
            }
            if (CompanyRegistry.Instance.Companies.Count == 0)
            {
                CompanyRegistry.Instance.Companies.Add(new AcceleratorCompany(new MemoryDatabase()) { Name = "CRONUS" });
            }
        }

        /// <summary>
        /// Builds an extendable table named Sales Line with one decimal column of the given name,
        /// held in its ErpSourceTable.
        /// </summary>
        private static ExtensionTable FactTable(string columnName)
        {
            ErpTable erpTable = new ErpTable();
            erpTable.Name = "Sales Line";
            erpTable.LogicalName = "Sales Line";
            erpTable.Columns.Add(new ErpSourceColumn { Name = columnName, DataType = new InternalDBDatatype { Datatype = "decimal" } });
            return new ExtensionTable { ErpSourceTable = erpTable, LogicalName = erpTable.Name, IsExtendable = true };
        }

        [Fact]
        public void CustomMeasuresFormOkStoresTheNewMeasureOnTheRepositoryCube()
        {
            EnsureModel();
            ExtensionCube cube = ExtensionCube.CreateInstance();
            cube.Name = "UITestSales";
            cube.DisplayName = "UITestSales";
            // The fact table's one column, Amount, is what the tree offers under the first table
            // node.
            cube.FactTables.Add(FactTable("Amount"));
            // The cube goes into the repository so FindCube finds it after OK; it is removed in
            // finally.
            SDEModelRepository.Instance.Cubes.Add(cube);
            try
            {
                using (CustomMeasuresForm form = new CustomMeasuresForm(cube, true))
                {
                    // Shown non-modally, so the test keeps control and can click the buttons
                    // itself.
                    form.Show();
                    TreeView tree = Find<TreeView>(form, "tablesTreeView");
                    // The first child of the first node is the Amount column.
                    tree.SelectedNode = tree.Nodes[0].Nodes[0];
                    FindButton(form, "addMeasureButton").PerformClick();
                    Find<Button>(form, "okButton").PerformClick();

                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
                // Single: OK must have stored exactly one measure on the cube.
                ExtensionSelectedMeasure measure = SDEModelRepository.Instance.FindCube("UITestSales").SelectedExtensionMeasures.Single();
                Assert.Equal("Amount", measure.Name);
                // The decimal column added this way gets SUM as its function.
                Assert.Equal("SUM", measure.Function);
            }
            finally
            {
                SDEModelRepository.Instance.Cubes.Remove(cube);
            }
        }

        [Fact]
        public void CustomDimensionFormOkStoresTheNewAttributeOnTheRepositoryDimension()
        {
            EnsureModel();
            ExtensionTable table = FactTable("Region");
            ExtensionSharedDimension dimension = ExtensionSharedDimension.CreateInstance();
            dimension.Name = "UITestCustomer";
            // The key attribute's table has one column, Region, which the tree offers for the new
            // attribute.
            dimension.Attributes.Add(new ExtensionAttribute { Name = "Customer", UsageType = UsageType.Key, SpecificExtensionTable = table });
            SDEModelRepository.Instance.SharedDimensions.Add(dimension);
            try
            {
                using (CustomDimensionForm form = new CustomDimensionForm(dimension, true, true))
                {
                    form.Show();
                    TreeView tree = Find<TreeView>(form, "tablesTreeView");
                    tree.SelectedNode = tree.Nodes[0].Nodes[0];
                    FindButton(form, "addAttributeButton").PerformClick();
                    Find<Button>(form, "okButton").PerformClick();

                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
                ExtensionAttribute attribute = SDEModelRepository.Instance.FindDimensionFromName("UITestCustomer").SelectedExtensionAttributes.Single();
                Assert.Equal("Region", attribute.Name);
                // The new attribute keeps the very table object it came from.
                Assert.Same(table, attribute.SpecificExtensionTable);
            }
            finally
            {
                SDEModelRepository.Instance.SharedDimensions.Remove(dimension);
            }
        }

        /// <summary>
        /// The toolbar button opens AddDimensionForm and then CustomDimensionForm modally; a timer on
        /// the same thread answers them as a user would. Dialogs still open after ten seconds are
        /// closed, so a stuck dialog fails the test instead of hanging it.
        /// </summary>
        [Fact]
        public void NewDimensionButtonAddsADimensionThatKeepsItsKey()
        {
            EnsureModel();
            List<AcceleratorCompany> savedCompanies = CompanyRegistry.Instance.Companies;
            // The companies are replaced, not extended, so the new-dimension dialog lists
            // RegionDatabase's table; the old list is restored in finally.
            CompanyRegistry.Instance.Companies = new List<AcceleratorCompany> { new AcceleratorCompany(new RegionDatabase()) { Name = "CRONUS" } };
            // The program always has shared dimensions; the tree is refreshed through its selected node.
            ExtensionSharedDimension existing = ExtensionSharedDimension.CreateInstance();
            existing.Name = "UITestCustomer";
            existing.Attributes.Add(new ExtensionAttribute { Name = "Customer", UsageType = UsageType.Key, SpecificExtensionTable = FactTable("No") });
            SDEModelRepository.Instance.SharedDimensions.Add(existing);
            TabPage page = new TabPage();
            DimensionExtensionControl control = new DimensionExtensionControl();
            page.Controls.Add(control);
            // UI first, then data, as the wizard initializes its pages.
            control.InitializeUI();
            control.InitializeData();
            int ticks = 0;
            // Ticks every 100 ms on the UI thread; it fires while the modal dialogs run their
            // message loops.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // The visible forms at this tick, with the dialog the button opened among them.
                List<Form> open = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
                // After 100 ticks every visible form is closed, which ends the modal loops so
                // PerformClick returns and the asserts fail.
                if (++ticks > 100)
                {
                    open.ForEach(f => f.Close());
                    return;
                }
                // A message box beside the dialog means it refused; the dialogs are then left to time out.
                bool refused = open.Exists(f => f.GetType().Name == "MessageBoxForm");
                AddDimensionForm add = refused ? null : open.OfType<AddDimensionForm>().FirstOrDefault();
                CustomDimensionForm custom = refused ? null : open.OfType<CustomDimensionForm>().FirstOrDefault();
                if (add != null)
                {
                    Find<TextBox>(add, "nameTextbox").Text = "UITestRegion";
                    Find<TextBox>(add, "displayNameTextbox").Text = "Region";
                    // Index 0 is Region, the only table listed; checking the first key node picks
                    // Code as the key.
                    Find<ComboBox>(add, "sourceTableDropDown").SelectedIndex = 0;
                    Find<TreeView>(add, "keyColumnsTreeView").Nodes[0].Checked = true;
                    Find<Button>(add, "okButton").PerformClick();
                }
                else if (custom != null)
                {
                    TreeView tree = Find<TreeView>(custom, "tablesTreeView");
                    // The second column, Name, is added as the regular attribute.
                    tree.SelectedNode = tree.Nodes[0].Nodes[1];
                    FindButton(custom, "addAttributeButton").PerformClick();
                    Find<Button>(custom, "okButton").PerformClick();
                }
            };
            try
            {
                timer.Start();
                // PerformClick returns only when both dialogs have closed; the timer runs during
                // it and is stopped right after.
                FindButton(control, "newDimensionToolStripButton").PerformClick();
                timer.Stop();

                ExtensionSharedDimension dimension = SDEModelRepository.Instance.FindDimensionFromName("UITestRegion");
                ExtensionAttribute key = dimension.SelectedExtensionAttributes.Single(a => a.UsageType == UsageType.Key);
                Assert.Equal("Code", key.Columns.Single().ErpColumn.Name);
                Assert.Equal("Region", dimension.KeyAttributeTable.ErpSourceTable.Name);
                Assert.Equal("Name", dimension.SelectedExtensionAttributes.Single(a => a.UsageType == UsageType.Regular).Name);
                // The shared-dimension tree must hold a node tagged with the new dimension object.
                Assert.Contains(Find<TreeView>(control, "SharedDimensionsTree").Nodes.Cast<TreeNode>(), n => n.Tag == dimension);
            }
            finally
            {
                timer.Dispose();
                // Removes the prepared dimension by reference and the one the dialogs created by
                // name.
                SDEModelRepository.Instance.SharedDimensions.RemoveAll(d => d == existing || d.Name == "UITestRegion");
                CompanyRegistry.Instance.Companies = savedCompanies;
                page.Dispose();
            }
        }

        /// <summary>
        /// The add button builds its company on an OLE DB connection, which mono does not implement,
        /// so the company enters the control's list directly.
        /// </summary>
        [Fact]
        public void ManualCompanyControlPutsItsCompaniesIntoCompanyRegistry()
        {
            List<AcceleratorCompany> savedCompanies = CompanyRegistry.Instance.Companies;
            CompanyRegistry.Instance.Companies = new List<AcceleratorCompany>();
            try
            {
                ManualCompanyControl control = new ManualCompanyControl();
                AcceleratorCompany company = new AcceleratorCompany(new MemoryDatabase()) { Name = "Main office" };
                Find<ListBox>(control, "companiesListBox").Items.Add(company);

                // Validating copies the list box's companies into the registry, which is checked
                // by reference next.
                Assert.True(control.ValidateControl());
                Assert.Same(company, CompanyRegistry.Instance.Companies.Single());
            }
            finally
            {
                CompanyRegistry.Instance.Companies = savedCompanies;
            }
        }

        [Fact]
        public void TimeTabWithFiscalYearNumberMissingFailsValidationAndSaysWhy()
        {
            // valid starts true, so the assert fails if validation never ran.
            bool valid = true;
            // Runs the action, closing each message box it shows, and returns their texts in
            // order.
            List<string> shown = WebServiceTests.RunClosingMessageBoxes(() =>
            {
                using (Form host = new Form())
                {
                    TabControl tabs = new TabControl();
                    host.Controls.Add(tabs);
                    tabs.TabPages.Add(new TabPage());
                    AdvancedTimeControl control = new AdvancedTimeControl();
                    tabs.TabPages[0].Controls.Add(control);
                    control.InitializeUI();
                    control.InitializeData();
                    Find<CheckBox>(control, "fiscalCheckBox").Checked = true;
                    // The fifth year-name option with an empty text box is the case the TimeError1
                    // text is shown for.
                    Find<ComboBox>(control, "yearNameCombo").SelectedIndex = 4;
                    Find<TextBox>(control, "yearNameTextBox").Text = "";

                    valid = control.ValidatePage();
                }
            });

            Assert.False(valid);
            // Exactly one box, with the TimeError1 text.
            Assert.Equal(Translator.TranslateUI("TimeError1"), Assert.Single(shown));
        }

        [Fact]
        public void CdkOrganizationTabKeepsTheChosenUnitWhenShownAgain()
        {
            AccProduct savedProduct = GlobalsRegistry.Product;
            AcceleratorData savedData = GlobalsRegistry.Data;
            List<AcceleratorCompany> savedCompanies = CompanyRegistry.Instance.Companies;
            try
            {
                GlobalsRegistry.Product = new AccProduct { Id = "intellidealer", Version = "1", Folder = "IntelliDealer", SubFolder = "1" };
                GlobalsRegistry.Data = new CDKIntelliDealerAcceleratorData();
                // One company carrying one company code and one division, which becomes the tree's
                // first unit.
                CompanyRegistry.Instance.Companies = new List<AcceleratorCompany>
                {
                    new AcceleratorCompany(new MemoryDatabase())
                    {
                        Name = "Main", intellidealerCompanyCode = "01", intellidealerCompanyName = "Main",
                        intellidealerDivisionCode = "10", intellidealerDivisionName = "Parts"
                    }
                };
                using (Form host = new Form())
                {
                    CDKAdvancedOrganizationControl control = new CDKAdvancedOrganizationControl();
                    host.Controls.Add(control);
                    host.Show();
                    control.InitializeUI();
                    control.InitializeData();
                    // Clearing All lets units be chosen one at a time.
                    Find<CheckBox>(control, "allCheckBox").Checked = false;
                    TreeView tree = Find<TreeView>(control, "organizationTreeView");
                    tree.SelectedNode = tree.Nodes[0].Nodes[0];
                    // Adds the selected unit to the chosen list.
                    Find<Button>(control, "addButton").PerformClick();
                    Assert.True(control.ValidatePage());

                    // The advanced page fills its tabs again each time it is shown, e.g. after Back.
                    control.InitializeData();

                    // After the refill the choice must survive: All stays cleared and one unit
                    // stays listed.
                    Assert.False(Find<CheckBox>(control, "allCheckBox").Checked);
                    Assert.Single(Find<ListBox>(control, "selectedList").Items);
                    Assert.True(control.ValidatePage());
                    // The data object holds one chosen unit, not a second copy.
                    Assert.Single(((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).selectedOrganizationalUnits);
                }
            }
            finally
            {
                GlobalsRegistry.Product = savedProduct;
                GlobalsRegistry.Data = savedData;
                CompanyRegistry.Instance.Companies = savedCompanies;
            }
        }

        [Fact]
        public void InMemoryTabNotYetShownRefusesAnEmptyDatabaseName()
        {
            bool valid = true;
            List<string> shown = WebServiceTests.RunClosingMessageBoxes(() =>
            {
                using (Form host = new Form())
                {
                    // The form is never shown, so the boxes cannot take the focus, as on a tab not selected.
                    AdvancedInMemoryControl control = new AdvancedInMemoryControl();
                    host.Controls.Add(control);
                    // The start date is set to a month back; the one box expected is about the
                    // name.
                    Find<DateTimePicker>(control, "tableLoadStartDate").Value = DateTime.Today.AddMonths(-1);

                    valid = control.ValidatePage();
                }
            });

            Assert.False(valid);
            Assert.Equal(Translator.TranslateUI("illegalCharsInPath"), Assert.Single(shown));
        }

        /// <summary>On the database tab not yet shown, an illegal name or a transfer count that is no number fails and says why.</summary>
        [Fact]
        public void DatabaseTabNotYetShownRefusesAnIllegalNameOrATransferCountThatIsNoNumber()
        {
            // Each entry is the box to spoil, its bad text and the UI key of the expected message;
            // e.g. Sales* in the cube database box must give illegalCharsInPath.
            foreach (string[] entry in new[] { new[] { "cubeDatabaseTextbox", "Sales*", "illegalCharsInPath" }, new[] { "concurrentTransfersTextbox", "abc", "concurrentTransfersMustBePositiveInteger" } })
            {
                bool valid = true;
                List<string> shown = WebServiceTests.RunClosingMessageBoxes(() =>
                {
                    using (Form host = new Form())
                    {
                        // The form is never shown, so the boxes cannot take the focus, as on a tab not selected.
                        AdvancedDatabaseControl control = new AdvancedDatabaseControl();
                        host.Controls.Add(control);
                        // All four name boxes first get a valid name, so only the spoiled entry
                        // can fail.
                        foreach (string box in new[] { "cubeDatabaseTextbox", "relationalDatabaseTextBox", "ssisPackageTextBox", "sqlAgentJobTextBox" })
                        {
                            Find<TextBox>(control, box).Text = "Sales";
                        }
                        Find<TextBox>(control, entry[0]).Text = entry[1];

                        valid = control.ValidatePage();
                    }
                });

                Assert.False(valid);
                Assert.Equal(Translator.TranslateUI(entry[2]), Assert.Single(shown));
            }
        }

        /// <summary>The new-calculation dialog names the empty box it asks for and refuses the name of a measure.</summary>
        [Fact]
        public void NewCalculationDialogNamesTheEmptyBoxAndRefusesAMeasuresName()
        {
            // One measure, Sales, which the calculation can use and whose name a new calculation
            // may not take.
            List<CustomUICalculationSource> measures = new List<CustomUICalculationSource> { new CustomUICalculationSource { Name = "Sales", DisplayName = "Sales" } };
            DialogResult result = DialogResult.None;
            List<string> shown = WebServiceTests.RunClosingMessageBoxes(() =>
            {
                using (CustomCalculationDialog dialog = new CustomCalculationDialog(measures, null, ExtensionCube.CreateInstance(), false))
                {
                    dialog.Show();
                    // The ? in the expression gets a combo box in comboboxPanel to choose its
                    // measure.
                    Find<RichTextBox>(dialog, "inputRichTextEdit").Text = "? * 2";
                    Find<Panel>(dialog, "comboboxPanel").Controls.OfType<ComboBox>().Single().SelectedIndex = 0;
                    // The first OK with an empty name must give the no-name text.
                    Find<TextBox>(dialog, "nameTextbox").Text = "";
                    Find<Button>(dialog, "buttonOK").PerformClick();
                    // The second OK with the measure's name must give the name-exists text.
                    Find<TextBox>(dialog, "nameTextbox").Text = "Sales";
                    Find<TextBox>(dialog, "displayNameTextbox").Text = "Revenue";
                    Find<Button>(dialog, "buttonOK").PerformClick();
                    result = dialog.DialogResult;
                }
            });

            // Both boxes in this order, and neither OK closes the dialog with OK.
            Assert.Equal(new[] { Translator.TranslateUI("userDefinedCalculationNoName"), Translator.TranslateUI("userDefinedCalculationNameExists") }, shown);
            Assert.NotEqual(DialogResult.OK, result);
        }

        /// <summary>The new-hierarchy dialog names the empty box it asks for.</summary>
        [Fact]
        public void NewHierarchyDialogNamesTheEmptyBox()
        {
            List<string> shown = WebServiceTests.RunClosingMessageBoxes(() =>
            {
                // Empty element lists; only the empty name is tested.
                using (CustomHierarchyDialog dialog = new CustomHierarchyDialog(new List<InProgressUIElement>(), new List<InProgressUIElement>(), null, ExtensionSharedDimension.CreateInstance(), false))
                {
                    dialog.Show();
                    Find<TextBox>(dialog, "nameTextbox").Text = "";
                    Find<Button>(dialog, "okButton").PerformClick();
                }
            });

            Assert.Equal(Translator.TranslateUI("userDefinedHierarchyNoName"), Assert.Single(shown));
        }

        /// <summary>The expression box of a new calculated column keeps out letters but lets Backspace through.</summary>
        [Fact]
        public void CalculatedColumnExpressionBoxKeepsOutLetters()
        {
            using (CustomErpCalculationDialog dialog = new CustomErpCalculationDialog(null, FactTable("Amount")))
            {
                RichTextBox box = Find<RichTextBox>(dialog, "inputRichTextEdit");
                // OnKeyPress is protected, so reflection raises the KeyPress handling as a typed
                // key would.
                System.Reflection.MethodInfo keyPress = typeof(Control).GetMethod("OnKeyPress", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                KeyPressEventArgs letter = new KeyPressEventArgs('x');
                KeyPressEventArgs backspace = new KeyPressEventArgs('\b');

                keyPress.Invoke(box, new object[] { letter });
                keyPress.Invoke(box, new object[] { backspace });

                // Handled true discards the letter; Backspace stays unhandled so it still deletes.
                Assert.True(letter.Handled);
                Assert.False(backspace.Handled);
            }
        }

        /// <summary>Deleting an attribute card, confirmed with Yes, tells the container's listeners its name.</summary>
        [Fact]
        public void DeletingAnAttributeCardRaisesTheDeletionEvent()
        {
            EnsureModel();
            ExtensionTable table = FactTable("Region");
            List<string> deleted = new List<string>();
            // The second argument makes the watcher answer the confirmation with Yes.
            WebServiceTests.RunClosingMessageBoxes(() =>
            {
                using (CustomFieldTransferContainer container = new CustomFieldTransferContainer())
                {
                    // The card is for the table's first column, Region, whose name the event must
                    // carry.
                    container.AddAttributeControl(new CustomAttributeControl(table, table.ErpSourceTable.Columns[0], true));
                    container.onCustomHierarchyOrAttributeDeleted += name => deleted.Add(name);
                    // OnClick is protected and is invoked by reflection on the delete picture box,
                    // as a click would.
                    typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Invoke(Find<PictureBox>(container, "deletePictureBox"), new object[] { EventArgs.Empty });

                    Assert.Empty(container.GetCustomAttributeControls());
                }
            }, "Yes");

            Assert.Equal(new[] { "Region" }, deleted);
        }

        /// <summary>
        /// Opens the add-transaction-table dialog for the cube over the company CRONUS on the source given, picks
        /// the first table, lets choose set the rest and presses OK; returns the message boxes shown.
        /// </summary>
        /// <summary>A cube with one dimension, Customer, whose shared dimension has the given key attribute.</summary>
        private static ExtensionCube CubeWithCustomerDimension(ExtensionAttribute key)
        {
            // A shared dimension holding only the given attribute, inside a cube dimension and a
            // cube that starts with no fact tables.
            ExtensionSharedDimension shared = ExtensionSharedDimension.CreateInstance();
            shared.Name = "UITestCustomer";
            shared.Attributes.Add(key);
            ExtensionCubeDimension cubeDimension = ExtensionCubeDimension.CreateInstance();
            cubeDimension.Name = "UITestCustomer";
            cubeDimension.DisplayName = "Customer";
            cubeDimension.SharedDimension = shared;
            ExtensionCube cube = ExtensionCube.CreateInstance();
            cube.Name = "UITestSales";
            cube.Dimensions.Add(cubeDimension);
            return cube;
        }

        /// <summary>
        /// The dialog result is copied out through formResult because an out parameter cannot be
        /// used inside a lambda; it is read before the form is disposed.
        /// </summary>
        private static List<string> PressOkInAddTransactionTable(ErpDatabase source, ExtensionCube cube, Action<AddTransactionTable> choose, out DialogResult result)
        {
            List<AcceleratorCompany> savedCompanies = CompanyRegistry.Instance.Companies;
            // One company on the given source, so the table combo lists that source's tables; the
            // old list is restored in finally.
            CompanyRegistry.Instance.Companies = new List<AcceleratorCompany> { new AcceleratorCompany(source) { Name = "CRONUS" } };
            DialogResult formResult = DialogResult.None;
            try
            {
                List<string> shown = WebServiceTests.RunClosingMessageBoxes(() =>
                {
                    using (AddTransactionTable form = new AddTransactionTable(cube, null, true))
                    {
                        form.Show();
                        Find<ComboBox>(form, "transactionTableCombo").SelectedIndex = 0;
                        choose(form);
                        Find<Button>(form, "okButton").PerformClick();
                        formResult = form.DialogResult;
                    }
                });
                result = formResult;
                return shown;
            }
            finally
            {
                CompanyRegistry.Instance.Companies = savedCompanies;
            }
        }

        /// <summary>
        /// OK with a link that fails its check shows the error and keeps the dialog open; the cube
        /// must not gain the fact table.
        /// </summary>
        [Fact]
        public void AddTransactionTableRefusedByItsLinksLeavesTheCubeUnchanged()
        {
            EnsureModel();
            // The key attribute has no columns.
            ExtensionCube cube = CubeWithCustomerDimension(new ExtensionAttribute { Name = "Customer", UsageType = UsageType.Key, SpecificExtensionTable = FactTable("No") });

            DialogResult result;
            List<string> shown = PressOkInAddTransactionTable(new RegionDatabase(), cube, form =>
            {
                TreeView tree = Find<TreeView>(form, "dimensionTreeView");
                // Selects the Customer dimension, the tree's only node.
                tree.SelectedNode = tree.Nodes[0];
                // Linking via a dimension without choosing one fails the link's check.
                Find<RadioButton>(form, "viaDimRadio").Checked = true;
            }, out result);

            Assert.Equal(Translator.TranslateUI("addTableErrorSelectTableAndKeys"), Assert.Single(shown));
            Assert.NotEqual(DialogResult.OK, result);
            // The refused OK leaves the cube without a fact table.
            Assert.Empty(cube.FactTables);
        }

        /// <summary>A link via the fact table needs a fact column for every key column, not just the last.</summary>
        [Fact]
        public void AddTransactionTableRefusesALinkWithAnEmptyKeyPair()
        {
            EnsureModel();
            ExtensionAttribute key = new ExtensionAttribute { Name = "Customer", UsageType = UsageType.Key, SpecificExtensionTable = FactTable("No") };
            // Two key columns, No and Region, so the grid has two rows to fill.
            key.Columns.Add(new ExtensionColumn { Name = "No", ErpColumn = new ErpSourceColumn { Name = "No" } });
            key.Columns.Add(new ExtensionColumn { Name = "Region", ErpColumn = new ErpSourceColumn { Name = "Region" } });
            ExtensionCube cube = CubeWithCustomerDimension(key);

            DialogResult result;
            List<string> shown = PressOkInAddTransactionTable(new RegionDatabase(), cube, form =>
            {
                TreeView tree = Find<TreeView>(form, "dimensionTreeView");
                tree.SelectedNode = tree.Nodes[0];
                Find<RadioButton>(form, "viaFactRadio").Checked = true;
                // Only the second key column gets its fact column.
                Find<DataGridView>(form, "dimensionGrid").Rows[1].Cells[0].Value = "Code";
            }, out result);

            Assert.Equal(Translator.TranslateUI("addTableErrorSelectTableAndKeys"), Assert.Single(shown));
            Assert.NotEqual(DialogResult.OK, result);
            Assert.Empty(cube.FactTables);
        }

        /// <summary>OK on a table the source cannot read says so and keeps the dialog open.</summary>
        [Fact]
        public void AddTransactionTableOkOnAnUnreadableTableShowsAnError()
        {
            EnsureModel();
            ExtensionCube cube = ExtensionCube.CreateInstance();
            cube.Name = "UITestSales";

            DialogResult result;
            // choose does nothing; the first listed table, Region, cannot be read.
            List<string> shown = PressOkInAddTransactionTable(new UnreadableDatabase(), cube, form => { }, out result);

            Assert.Equal(Translator.TranslateUI("noTransactionTableSelected"), Assert.Single(shown));
            Assert.NotEqual(DialogResult.OK, result);
            Assert.Empty(cube.FactTables);
        }

        /// <summary>Going on from the online CRM company page twice leaves each chosen company once in the registry.</summary>
        [Fact]
        public void CrmOnlineCompanyPageAddsEachCompanyOnceWhenValidatedTwice()
        {
            List<AcceleratorCompany> savedCompanies = CompanyRegistry.Instance.Companies;
            CompanyRegistry.Instance.Companies = new List<AcceleratorCompany>();
            try
            {
                // A main form hosts the page graph loaded for the id biacrm, from which the
                // company page is taken.
                using (Accelerator.MainForm form = new Accelerator.MainForm())
                {
                    Accelerator.Structure.PageGraphLoader loader = new Accelerator.Structure.PageGraphLoader();
                    loader.LoadGraph("biacrm", form);
                    AcceleratorWizardPage page = loader.FindPage("Accelerator.Pages.MSCRMOnlineCompanyPage");
                    // pageControl is a private field of the page, read by reflection to reach its
                    // list box.
                    Control pageControl = (Control)page.GetType().GetField("pageControl", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page);
                    AcceleratorCompany company = new AcceleratorCompany(new MemoryDatabase()) { Name = "Main office" };
                    // Added checked, so the company counts as chosen.
                    Find<CheckedListBox>(pageControl, "companiesListBox").Items.Add(company, true);

                    // Validating twice, as going on, back and on again does.
                    Assert.True(page.Validate());
                    Assert.True(page.Validate());

                    // The registry holds the company once, by reference.
                    Assert.Same(company, CompanyRegistry.Instance.Companies.Single());
                }
            }
            finally
            {
                CompanyRegistry.Instance.Companies = savedCompanies;
            }
        }
    }
}
