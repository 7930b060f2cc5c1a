/*
 * Builds the wizard page where the user picks the source product, solution language, database
 * platform, database architecture and business areas, and turns those picks into shared registry
 * settings. The constructor creates the controls on the shared main form. InitializeUI lays them
 * out and fills the product and language lists. Choosing a product runs Validate and then rebuilds
 * the platform, architecture and business-area lists for that product. Validate writes the
 * product, locale, data object, SSIS writer type, platform and architecture into GlobalsRegistry
 * and PlatformRegistry, and SetConditions derives the page's Condition string from them. Show and
 * Hide set which rows each product displays.
 */
using Accelerator;
using Accelerator.GraphFlow;
using Accelerator.Registry;
using System;
using System.Drawing;
using System.Management;
using System.Windows.Forms;

namespace Accelerator.Pages
{
	/// <summary>
	/// Several handlers here both read and write GlobalsRegistry.Product, so the order in which
	/// selection events fire decides which product a branch sees.
	/// </summary>
	public class ProductPage : AcceleratorWizardInstallPage
	{
		/// <summary>
		/// Pairs a database platform value with the text shown in cbxPlatform through DisplayMember
		/// "FriendlyName". Validate and SetConditions read Platform back from the selected item,
		/// and for mscrm SetConditions also inspects FriendlyName.
		/// </summary>
		private class PlatformData
		{
			private ErpDatabasePlatform platform;
			private string friendlyname;
			public ErpDatabasePlatform Platform
			{
				get
				{
					return this.platform;
				}
				set
				{
					this.platform = value;
				}
			}
			public string FriendlyName
			{
				get
				{
					return this.friendlyname;
				}
				set
				{
					this.friendlyname = value;
				}
			}
			public PlatformData()
			{
			}
		}

		/// <summary>
		/// Pairs an architecture value with the text shown in cbxArchitecture through DisplayMember
		/// "FriendlyName". Validate copies Architecture from the selected item into
		/// PlatformRegistry.
		/// </summary>
		private class ArchitectureData
		{
			private ErpDatabaseArchitecture architecture;
			private string friendlyname;
			public ErpDatabaseArchitecture Architecture
			{
				get
				{
					return this.architecture;
				}
				set
				{
					this.architecture = value;
				}
			}
			public string FriendlyName
			{
				get
				{
					return this.friendlyname;
				}
				set
				{
					this.friendlyname = value;
				}
			}
			public ArchitectureData()
			{
			}
		}
		protected Label lblProduct;

		protected ComboBox cbxProduct;

		protected Label lblLanguage;

		protected ComboBox cbxLanguage;

		protected Label lblArchitecture;

		protected ComboBox cbxArchitecture;

		private Label lblPlatform;

		private ComboBox cbxPlatform;

		/// <summary>
		/// Holds BusinessArea objects, not strings. The ItemCheck handler copies each new check
		/// state into the item's Included flag.
		/// </summary>
		protected CheckedListBox lstBusinessAreas;

		protected Label lblBusinessAreas;
		/// <summary>
		/// Only creates the controls, adds them to the shared form and wires the three handlers.
		/// Position, size, text and list contents are all set later in InitializeUI.
		/// </summary>
		public ProductPage(MainForm Form, Accelerator.GraphFlow.Wizard Wizard) : base(Form, Wizard)
		{
			this.lblProduct = new Label();
			this.form.Controls.Add(this.lblProduct);
			this.cbxProduct = new ComboBox();
			this.cbxProduct.SelectedIndexChanged += new EventHandler(this.cbxProduct_SelectedIndexChanged);
			this.form.Controls.Add(this.cbxProduct);
			this.lblLanguage = new Label();
			this.form.Controls.Add(this.lblLanguage);
			this.cbxLanguage = new ComboBox();
			this.form.Controls.Add(this.cbxLanguage);
			this.lblPlatform = new Label();
			this.form.Controls.Add(this.lblPlatform);
			this.cbxPlatform = new ComboBox();
			this.cbxPlatform.SelectedIndexChanged += new EventHandler(this.cbxPlatform_SelectedIndexChanged);
			this.form.Controls.Add(this.cbxPlatform);
			this.lblArchitecture = new Label();
			this.form.Controls.Add(this.lblArchitecture);
			this.cbxArchitecture = new ComboBox();
			this.form.Controls.Add(this.cbxArchitecture);
			this.lblBusinessAreas = new Label();
			this.form.Controls.Add(this.lblBusinessAreas);
			this.lstBusinessAreas = new CheckedListBox();
			this.lstBusinessAreas.ItemCheck += new ItemCheckEventHandler(this.lstBusinessAreas_ItemCheck);
			this.form.Controls.Add(this.lstBusinessAreas);
		}

		/// <summary>
		/// Runs for user clicks and also for each SetItemCheckState call made in
		/// PopulateBusinessAreas.
		/// </summary>
		private void lstBusinessAreas_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// The item at e.Index is cast directly, so the list must contain only BusinessArea
			// objects.
			BusinessArea businessArea = (BusinessArea)this.lstBusinessAreas.Items[e.Index];
			businessArea.Included = (e.NewValue == CheckState.Checked);
			// A check on an area whose license key the registry does not accept is turned back to
			// unchecked, unless the current product id is "ga". Unchecking is never blocked.
			if (e.NewValue == CheckState.Checked && !BusinessAreasRegistry.Instance.IsBusinessAreaLicensed(businessArea.LicenseKey) && GlobalsRegistry.Product.Id != "ga")
			{
				e.NewValue = CheckState.Unchecked;
			}
		}
		/// <summary>
		/// Sets fonts, names, translated texts and sizes first, then positions. Positions depend on
		/// the widths of the AutoSize labels once their text is set. The lists are filled last,
		/// because selecting a product fires the product handler.
		/// </summary>
		public override bool InitializeUI()
		{
			this.form.Font = UIRegistry.MainFont;
			this.lblProduct.Name = "LblSourceProduct";
			this.lblProduct.Top = this.contentBox.Top + 56;
			this.lblProduct.AutoSize = true;
			this.lblProduct.BackColor = Color.Transparent;
			this.lblProduct.Text = Translator.TranslateUI("LblSourceProduct", new LangContext[1]);
			this.cbxProduct.Name = "CbxSourceProduct";
			// Each input sits 3 pixels above its label's top, and each following label starts 20
			// pixels below the previous label's bottom.
			this.cbxProduct.Top = this.lblProduct.Top - 3;
			this.cbxProduct.Width = 350;
			this.cbxProduct.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbxProduct.DisplayMember = "DisplayName";
			this.lblLanguage.Name = "LblSourceLanguage";
			this.lblLanguage.Top = this.lblProduct.Bottom + 20;
			this.lblLanguage.AutoSize = true;
			this.lblLanguage.BackColor = Color.Transparent;
			this.lblLanguage.Text = Translator.TranslateUI("LblSourceLanguage", new LangContext[1]);
			this.cbxLanguage.Name = "CbsSourceLanguage";
			this.cbxLanguage.Top = this.lblLanguage.Top - 3;
			this.cbxLanguage.Width = 350;
			this.cbxLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbxLanguage.DisplayMember = "Name";
			this.lblPlatform.Name = "LblSourcePlatform";
			this.lblPlatform.Top = this.lblLanguage.Bottom + 20;
			this.lblPlatform.AutoSize = true;
			this.lblPlatform.BackColor = Color.Transparent;
			this.lblPlatform.Text = Translator.TranslateUI("LblSourcePlatform", new LangContext[1]);
			// The platform and architecture rows start hidden. The product handler and Show make
			// them visible per product.
			this.lblPlatform.Visible = false;
			this.cbxPlatform.Name = "CbxSourcePlatform";
			this.cbxPlatform.Top = this.lblPlatform.Top - 3;
			this.cbxPlatform.Width = 350;
			this.cbxPlatform.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbxPlatform.Visible = false;
			this.cbxPlatform.DisplayMember = "FriendlyName";
			this.lblArchitecture.Name = "LblSourceArchitecture";
			this.lblArchitecture.Top = this.lblPlatform.Bottom + 20;
			this.lblArchitecture.AutoSize = true;
			this.lblArchitecture.BackColor = Color.Transparent;
			this.lblArchitecture.Text = Translator.TranslateUI("LblSourceArchitecture", new LangContext[1]);
			this.lblArchitecture.Visible = false;
			this.cbxArchitecture.Name = "CbxSourceArchitecture";
			this.cbxArchitecture.Top = this.lblArchitecture.Top - 3;
			this.cbxArchitecture.Width = 350;
			this.cbxArchitecture.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbxArchitecture.Visible = false;
			this.cbxArchitecture.DisplayMember = "FriendlyName";
			this.lblBusinessAreas.Top = this.lblArchitecture.Bottom + 20;
			this.lblBusinessAreas.AutoSize = true;
			this.lblBusinessAreas.BackColor = Color.Transparent;
			this.lblBusinessAreas.Text = Translator.TranslateUI("lblBusinessAreas", new LangContext[1]);
			this.lblBusinessAreas.Visible = false;
			this.lstBusinessAreas.BorderStyle = BorderStyle.FixedSingle;
			this.lstBusinessAreas.Top = this.lblBusinessAreas.Top - 3;
			// Matches the list width to the 350-pixel combo width so all input columns line up.
			this.lstBusinessAreas.Width = this.cbxPlatform.Width;
			this.lstBusinessAreas.Height = 150;
			this.lstBusinessAreas.DisplayMember = "Name";
			this.lstBusinessAreas.CheckOnClick = true;
			this.lstBusinessAreas.Items.Clear();
			// Row width is the label width, a 15-pixel gap and the input width. The widest of the
			// five rows is used to center the block on the form.
			int productRowWidth = this.lblProduct.Width + 15 + this.cbxProduct.Width;
			int languageRowWidth = this.lblLanguage.Width + 15 + this.cbxLanguage.Width;
			int platformRowWidth = this.lblPlatform.Width + 15 + this.cbxPlatform.Width;
			int architectureRowWidth = this.lblArchitecture.Width + 15 + this.cbxArchitecture.Width;
			int businessAreasRowWidth = this.lblBusinessAreas.Width + 15 + this.lstBusinessAreas.Width;
			int widestRowWidth = (productRowWidth > languageRowWidth) ? productRowWidth : languageRowWidth;
			widestRowWidth = ((widestRowWidth > platformRowWidth) ? widestRowWidth : platformRowWidth);
			widestRowWidth = ((widestRowWidth > architectureRowWidth) ? widestRowWidth : architectureRowWidth);
			widestRowWidth = ((widestRowWidth > businessAreasRowWidth) ? widestRowWidth : businessAreasRowWidth);
			// The block's left edge centers the widest row, using integer division. For example, a
			// form 800 wide with a widest row of 500 gives 400 - 250 = 150, so every label is
			// placed at 120.
			int rowsLeft = this.form.Width / 2 - widestRowWidth / 2;
			this.lblProduct.Left = rowsLeft - 30;
			this.lblLanguage.Left = rowsLeft - 30;
			this.lblPlatform.Left = rowsLeft - 30;
			this.lblArchitecture.Left = rowsLeft - 30;
			this.lblBusinessAreas.Left = rowsLeft - 30;
			// Takes the rightmost label edge so that all inputs share one column, 15 pixels to its
			// right.
			int labelsRight = (this.lblProduct.Right > this.lblLanguage.Right) ? this.lblProduct.Right : this.lblLanguage.Right;
			labelsRight = ((labelsRight > this.lblPlatform.Right) ? labelsRight : this.lblPlatform.Right);
			labelsRight = ((labelsRight > this.lblArchitecture.Right) ? labelsRight : this.lblArchitecture.Right);
			labelsRight = ((labelsRight > this.lblBusinessAreas.Right) ? labelsRight : this.lblBusinessAreas.Right);
			this.cbxPlatform.Left = labelsRight + 15;
			this.cbxLanguage.Left = labelsRight + 15;
			this.cbxProduct.Left = labelsRight + 15;
			this.cbxArchitecture.Left = labelsRight + 15;
			this.lstBusinessAreas.Left = labelsRight + 15;
			this.cbxProduct.Items.Clear();
			foreach (AccProduct product in GlobalsRegistry.Products)
			{
				this.cbxProduct.Items.Add(product);
			}
			this.cbxLanguage.Items.Clear();
			foreach (AccLanguage language in GlobalsRegistry.ProductLanguages)
			{
				this.cbxLanguage.Items.Add(language);
			}
			// The language is selected before the product. Setting the product index fires
			// cbxProduct_SelectedIndexChanged, which calls Validate, and Validate casts
			// cbxLanguage.SelectedItem to read its Code.
			this.cbxLanguage.SelectedIndex = 0;
			this.cbxProduct.SelectedIndex = 0;
			// By this point the product handler may already have filled the architecture list, for
			// example for the NAV family of ids.
			if (this.cbxArchitecture.Items.Count > 0)
			{
				this.cbxArchitecture.SelectedIndex = 0;
			}
			return base.InitializeUI();
		}
		public override bool InitializeData()
		{
			return base.InitializeData();
		}
		public override void ResetPage()
		{
			base.ResetPage();
		}
		/// <summary>
		/// Rebuilds the platform, architecture and business-area choices each time the selected
		/// product changes.
		/// </summary>
		private void cbxProduct_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Validate runs first because it stores the newly chosen item in
			// GlobalsRegistry.Product. Every branch below reads that value. If Validate returns
			// false, none of the lists are rebuilt.
			if (this.Validate())
			{
				this.lstBusinessAreas.Items.Clear();
				this.PopulateBusinessAreas();
				this.cbxPlatform.Items.Clear();
				// Re-enables the platform list, because the NAV branch may have disabled it for an
				// earlier product.
				this.cbxPlatform.Enabled = true;
				// Offers SQL Server first in all cases. Oracle is added only when Generation is
				// below 2. Cloud is added only when Generation is above 3 and PlatformVersion is
				// at least 2012. For example, Generation 1 gives SQL Server and Oracle, Generation
				// 4 on 2016 gives SQL Server and Cloud, and Generation 2 or 3 gives SQL Server
				// alone.
				if (GlobalsRegistry.Product.Id == "dynamicsax" || GlobalsRegistry.Product.Id == "axapta")
				{
					ProductPage.PlatformData sqlServer = new ProductPage.PlatformData
					{
						Platform = ErpDatabasePlatform.SqlServer,
						FriendlyName = Translator.TranslateUI("BtnDynamicsAXSqlServer", new LangContext[1])
					};
					this.cbxPlatform.Items.Add(sqlServer);

					if (GlobalsRegistry.Product.Generation < 2)
					{
                        ProductPage.PlatformData oracle = new ProductPage.PlatformData
                        {
                            Platform = ErpDatabasePlatform.Oracle,
                            FriendlyName = Translator.TranslateUI("BtnDynamicsAXOracle", new LangContext[1])
                        };
                        this.cbxPlatform.Items.Add(oracle);
                    }

                    if (GlobalsRegistry.Product.Generation > 3 && AcceleratorRegistry.Instance.PlatformVersion >= 2012)
					{
						ProductPage.PlatformData cloud = new ProductPage.PlatformData
						{
							Platform = ErpDatabasePlatform.D365FOCloud,
							FriendlyName = "Cloud"
						};
						this.cbxPlatform.Items.Add(cloud);
					}

					// This branch leaves the architecture list and its visibility as they were,
					// and keeps the platform list enabled even when it has only one entry.
					this.cbxPlatform.SelectedIndex = 0;
					this.cbxPlatform.Visible = true;
					this.lblPlatform.Visible = true;
					
					return;
				}
				// The NAV family always gets SQL Server, and may also get the native option and a
				// cloud option, depending on generation, version and detected drivers.
				if (GlobalsRegistry.Product.Id == "dynamicsnav" || GlobalsRegistry.Product.Id == "navision" || GlobalsRegistry.Product.Id == "financials")
				{
					ProductPage.PlatformData sqlServer = new ProductPage.PlatformData
					{
						Platform = ErpDatabasePlatform.SqlServer,
						FriendlyName = Translator.TranslateUI("BtnDynamicsNAVSqlServer", new LangContext[1])
					};
					this.cbxPlatform.Items.Add(sqlServer);
					// The native option is considered only for Generation 2 or lower and when
					// PlatformName is not "InMemory". The version then decides which
					// detected-driver flag is required.
					if (GlobalsRegistry.Product.Generation <= 2 && AcceleratorRegistry.Instance.PlatformName != "InMemory")
					{
						ProductPage.PlatformData native = new ProductPage.PlatformData
						{
							Platform = ErpDatabasePlatform.Cside,
							FriendlyName = Translator.TranslateUI("BtnDynamicsNAVNative", new LangContext[1])
						};
						// Version "5.00" needs DodbcDetected, version "4.00" needs NodbcDetected,
						// and any other version accepts any of the three flags.
						if (GlobalsRegistry.Product.Version == "5.00")
						{
							if (AcceleratorRegistry.Instance.DodbcDetected)
							{
								this.cbxPlatform.Items.Add(native);
							}
						}
						else if (GlobalsRegistry.Product.Version == "4.00")
						{
							if (AcceleratorRegistry.Instance.NodbcDetected)
							{
								this.cbxPlatform.Items.Add(native);
							}
						}
						else if (AcceleratorRegistry.Instance.NodbcDetected || AcceleratorRegistry.Instance.CodbcDetected || AcceleratorRegistry.Instance.DodbcDetected)
						{
							this.cbxPlatform.Items.Add(native);
						}
					}

					// Cloud is offered when the version is "365BC" or Generation is 5 or more, and
					// only when PlatformVersion is at least 2012.
					if (GlobalsRegistry.Product.Version == "365BC"
						|| GlobalsRegistry.Product.Generation >= 5)
                    {
						if (AcceleratorRegistry.Instance.PlatformVersion >= 2012)
						{
							ProductPage.PlatformData cloud = new ProductPage.PlatformData
							{
								Platform = ErpDatabasePlatform.D365BCCloud,
								FriendlyName = "Cloud"
							};
							this.cbxPlatform.Items.Add(cloud);
						}
					}

					// When SQL Server is the only entry, the list is shown but disabled.
					if (this.cbxPlatform.Items.Count == 1)
					{
						this.cbxPlatform.Enabled = false;
					}
					this.cbxPlatform.SelectedIndex = 0;
					this.cbxPlatform.Visible = true;
					this.lblPlatform.Visible = true;
					this.cbxArchitecture.Items.Clear();
					ProductPage.ArchitectureData singleDatabase = new ProductPage.ArchitectureData
					{
						Architecture = ErpDatabaseArchitecture.SingleDatabase,
						FriendlyName = Translator.TranslateUI("architectureSingleDatabase", new LangContext[1])
					};
					this.cbxArchitecture.Items.Add(singleDatabase);
					ProductPage.ArchitectureData multipleDatabases = new ProductPage.ArchitectureData
					{
						Architecture = ErpDatabaseArchitecture.MultipleDatabases,
						FriendlyName = Translator.TranslateUI("architectureMultipleDatabases", new LangContext[1])
					};
					this.cbxArchitecture.Items.Add(multipleDatabases);
					// Single and multiple databases are always offered. Multi-tenant is added only
					// when Generation is above 3.
					if (GlobalsRegistry.Product.Generation > 3)
					{
						ProductPage.ArchitectureData multiTenant = new ProductPage.ArchitectureData
						{
							Architecture = ErpDatabaseArchitecture.MultiTenant,
							FriendlyName = Translator.TranslateUI("architectureMultiTenant", new LangContext[1])
						};
						this.cbxArchitecture.Items.Add(multiTenant);
					}
					this.cbxArchitecture.SelectedIndex = 0;
					return;
				}
				else if (GlobalsRegistry.Product.Id == "businessone")
				{
					// For this id, and the two that follow, both rows are hidden and the platform
					// list stays empty. Validate then falls back to a default platform, and the
					// architecture becomes None.
					this.cbxPlatform.Visible = false;
					this.lblPlatform.Visible = false;
					this.cbxArchitecture.Visible = false;
					this.lblArchitecture.Visible = false;
					return;
				}
				else if (GlobalsRegistry.Product.Id == "great plains")
				{
					this.cbxPlatform.Visible = false;
					this.lblPlatform.Visible = false;
					this.cbxArchitecture.Visible = false;
					this.lblArchitecture.Visible = false;
					return;
				}
				else if (GlobalsRegistry.Product.Id == "dynamics sl")
				{
					this.cbxPlatform.Visible = false;
					this.lblPlatform.Visible = false;
					this.cbxArchitecture.Visible = false;
					this.lblArchitecture.Visible = false;
					return;
				}
				else if (GlobalsRegistry.Product.Id == "intellidealer")
				{
					// DB2 is added but no index is selected, so SelectedItem stays null.
					// Validate's fallback therefore decides the platform for this id.
					ProductPage.PlatformData db2 = new ProductPage.PlatformData
					{
						Platform = ErpDatabasePlatform.DB2,
						FriendlyName = "DB2"
					};
					this.cbxPlatform.Items.Add(db2);
					this.cbxPlatform.Visible = false;
					this.lblPlatform.Visible = false;
					this.cbxArchitecture.Visible = false;
					this.lblArchitecture.Visible = false;
					return;
				}
				else if (GlobalsRegistry.Product.Id == "ga")
				{
					this.cbxPlatform.Visible = false;
					this.lblPlatform.Visible = false;
					this.cbxArchitecture.Visible = false;
					this.lblArchitecture.Visible = false;
					// Unlike the branch above, the single Google entry is also selected, so
					// Validate stores it as the database platform.
					ProductPage.PlatformData google = new ProductPage.PlatformData
					{
						Platform = ErpDatabasePlatform.Google,
						FriendlyName = Translator.TranslateUI("googlePlatformName", new LangContext[1])
					};
					this.cbxPlatform.Items.Add(google);
					this.cbxPlatform.SelectedIndex = 0;
					return;
				}
				else
				{
					// Any id not handled above returns here, leaving an empty, enabled platform
					// list.
					if (!(GlobalsRegistry.Product.Id == "mscrm"))
					{
						return;
					}

					// Only these three versions show a platform choice. Both cloud entries carry
					// CRMOnline, and SetConditions tells them apart by the "365" in the Office 365
					// entry's text.
					if (GlobalsRegistry.Product.Version == "2013" || GlobalsRegistry.Product.Version == "2015" || GlobalsRegistry.Product.Version == "2016")
					{
						this.cbxPlatform.Visible = true;
						this.lblPlatform.Visible = true;
						this.cbxArchitecture.Visible = false;
						this.lblArchitecture.Visible = false;
						ProductPage.PlatformData crmOnline365 = new ProductPage.PlatformData
						{
							Platform = ErpDatabasePlatform.CRMOnline,
							FriendlyName = Translator.TranslateUI("CloudPlatformName", new LangContext[1]) + " (Office 365)"
						};
						ProductPage.PlatformData crmOnline = new ProductPage.PlatformData
						{
							Platform = ErpDatabasePlatform.CRMOnline,
							FriendlyName = Translator.TranslateUI("CloudPlatformName", new LangContext[1])
						};
						ProductPage.PlatformData sqlServer = new ProductPage.PlatformData
						{
							Platform = ErpDatabasePlatform.SqlServer,
							FriendlyName = Translator.TranslateUI("SqlServerPlatformName", new LangContext[1])
						};
						// Adding SQL Server first makes it the default selection at index 0.
						this.cbxPlatform.Items.Add(sqlServer);
						this.cbxPlatform.Items.Add(crmOnline);
						this.cbxPlatform.Items.Add(crmOnline365);
						this.cbxPlatform.SelectedIndex = 0;
						return;
					}
					// Other mscrm versions hide both rows and leave the platform list empty.
					this.cbxPlatform.Visible = false;
					this.lblPlatform.Visible = false;
					this.cbxArchitecture.Visible = false;
					this.lblArchitecture.Visible = false;
					return;
				}
			}
		}
		/// <summary>
		/// Acts only when PlatformIndependentVersionName matches "bianav", ignoring case. It resets
		/// the architecture to its first entry. It disables the architecture choice when the cloud
		/// platform is picked for a "365BC" or Generation 5+ product, and enables it in every other
		/// case.
		/// </summary>
		private void cbxPlatform_SelectedIndexChanged(object sender, EventArgs e)
		{

			if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "bianav", true) == 0)
			{
				if (this.cbxArchitecture.Items.Count > 0)
				{
					this.cbxArchitecture.SelectedIndex = 0;
				}

				// Only these products can offer D365BCCloud in the platform list, so only they
				// need the enable check against the selected platform.
				if (GlobalsRegistry.Product.Version == "365BC"
						|| GlobalsRegistry.Product.Generation >= 5)
				{
					if (((ProductPage.PlatformData)this.cbxPlatform.SelectedItem).Platform == ErpDatabasePlatform.D365BCCloud)
					{
						this.cbxArchitecture.Enabled = false;
					}
					else
					{
						this.cbxArchitecture.Enabled = true;
					}
				}
				else
				{
					this.cbxArchitecture.Enabled = true;
				}
			}
		}
		/// <summary>
		/// Hides all ten controls this page added to the shared form before the base class hides
		/// its own parts.
		/// </summary>
		public override bool Hide()
		{
			this.lblProduct.Hide();
			this.cbxProduct.Hide();
			this.lblLanguage.Hide();
			this.cbxLanguage.Hide();
			this.lblPlatform.Hide();
			this.cbxPlatform.Hide();
			this.lblArchitecture.Hide();
			this.cbxArchitecture.Hide();
			this.lstBusinessAreas.Hide();
			this.lblBusinessAreas.Hide();
			return base.Hide();
		}
		/// <summary>
		/// Shows controls in stages. Later Visible = false assignments override earlier Show calls
		/// for the same product, so the order of these blocks decides the result.
		/// </summary>
		public override bool Show()
		{
			this.lblProduct.Show();
			this.cbxProduct.Show();
			this.lblLanguage.Show();
			this.cbxLanguage.Show();
			// The business-area row appears only when the registry holds more than one area. With
			// a single area the list stays hidden, and Validate's empty-selection check, which
			// tests Visible, does not apply.
			if (BusinessAreasRegistry.Instance.BusinessAreas.Count > 1)
			{
				this.lstBusinessAreas.Show();
				this.lblBusinessAreas.Show();
			}
			// The architecture row is shown only for "dynamicsnav" with SQL Server selected. The
			// cast assumes a platform entry is selected for that product.
			if (GlobalsRegistry.Product.Id == "dynamicsnav" && ((ProductPage.PlatformData)this.cbxPlatform.SelectedItem).Platform == ErpDatabasePlatform.SqlServer)
			{
				this.lblArchitecture.Show();
				this.cbxArchitecture.Show();
			}
			// Shows the platform row for every id except "businessone". The blocks below hide it
			// again for specific ids.
			if (GlobalsRegistry.Product.Id != "businessone")
			{
				this.lblPlatform.Show();
				this.cbxPlatform.Show();
			}
			if (GlobalsRegistry.Product.Id == "superoffice")
			{
				this.lblPlatform.Visible = false;
				this.cbxPlatform.Visible = false;
				this.cbxArchitecture.Visible = false;
				this.lblArchitecture.Visible = false;
			}
			if (GlobalsRegistry.Product.Id == "great plains")
			{
				this.lblPlatform.Visible = false;
				this.cbxPlatform.Visible = false;
				this.cbxArchitecture.Visible = false;
				this.lblArchitecture.Visible = false;
			}
			if (GlobalsRegistry.Product.Id == "dynamics sl")
			{
				this.lblPlatform.Visible = false;
				this.cbxPlatform.Visible = false;
				this.cbxArchitecture.Visible = false;
				this.lblArchitecture.Visible = false;
			}
			if (GlobalsRegistry.Product.Id == "intellidealer")
			{
				this.lblPlatform.Visible = false;
				this.cbxPlatform.Visible = false;
				this.cbxArchitecture.Visible = false;
				this.lblArchitecture.Visible = false;
			}
			if (GlobalsRegistry.Product.Id == "ga")
			{
				this.lblPlatform.Visible = false;
				this.cbxPlatform.Visible = false;
				this.cbxArchitecture.Visible = false;
				this.lblArchitecture.Visible = false;
			}
			// Version names ending in one of these demo suffixes hide platform, architecture and
			// business areas regardless of product.
			if (GlobalsRegistry.VersionName.EndsWith("demo2005") || GlobalsRegistry.VersionName.EndsWith("demo2008") || GlobalsRegistry.VersionName.EndsWith("demo2012") || GlobalsRegistry.VersionName.EndsWith("demo2014") || GlobalsRegistry.VersionName.EndsWith("demo2016") || GlobalsRegistry.VersionName.EndsWith("demo2017") || GlobalsRegistry.VersionName.EndsWith("demo2019"))
			{
				this.lblPlatform.Visible = false;
				this.cbxPlatform.Visible = false;
				this.cbxArchitecture.Visible = false;
				this.lblArchitecture.Visible = false;
				this.lstBusinessAreas.Hide();
				this.lblBusinessAreas.Hide();
			}
			return base.Show();
		}
		/// <summary>
		/// After the base check passes, commits the page's selections to the shared registries and
		/// sets Condition. It then rejects an empty business-area selection, and for "biacdk" a
		/// selection larger than the licensed count. Registry writes stay in place even when these
		/// later checks turn the result to false.
		/// </summary>
		public override bool Validate()
		{
			bool flag = base.Validate();
			if (flag)
			{
				// Product and locale are stored on every successful base validation. The product
				// handler depends on this to see the new product.
				GlobalsRegistry.Product = (AccProduct)this.cbxProduct.SelectedItem;
				AcceleratorRegistry.Instance.SolutionLocale = ((AccLanguage)this.cbxLanguage.SelectedItem).Code;
				// PlatformIndependentVersionName, compared ignoring case, chooses both the data
				// object and the SSIS writer type. Several names share a writer type.
				if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biaax", true) == 0)
				{
					GlobalsRegistry.Data = new DynamicsAXAcceleratorData();
					PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.DynamicsAX;
				}
				else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "bianav", true) == 0 || string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "lsbi", true) == 0)
				{
					GlobalsRegistry.Data = new DynamicsNAVAcceleratorData();
					PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.TypeA;
				}
				else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biasapbo", true) == 0)
				{
					GlobalsRegistry.Data = new SAPAcceleratorData();
					PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.TypeC;
				}
				else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biaso", true) == 0)
				{
					GlobalsRegistry.Data = new SOAcceleratorData();
					PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.TypeB;
				}
				else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacrm", true) == 0)
				{
					GlobalsRegistry.Data = new MSCRMAcceleratorData();
					PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.TypeB;
				}
				else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biagoogleanalytics", true) == 0)
				{
					GlobalsRegistry.Data = new GoogleAnalyticsAcceleratorData();
					PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.TypeD;
				}
				else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biagp", true) == 0)
				{
					GlobalsRegistry.Data = new GPAcceleratorData();
					PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.DynamicsGP;
				}
				else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biasl", true) == 0)
				{
					GlobalsRegistry.Data = new SLAcceleratorData();
					PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.TypeA;
				}
				else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacdk", true) == 0)
				{
					GlobalsRegistry.Data = new CDKIntelliDealerAcceleratorData();
					PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.TypeA;
				}
				else if (GlobalsRegistry.PlatformIndependentVersionName.EndsWith("demo"))
				{
					// Reached for any remaining name that ends in "demo". This test, unlike the
					// comparisons above, is case-sensitive.
					GlobalsRegistry.Data = new DemoAcceleratorData();
					PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.TypeA;
				}
				else
				{
					// Any other name throws. The message shows VersionName, not the name that was
					// compared.
					throw new Exception("Unknown product ID: " + GlobalsRegistry.VersionName);
				}
				// A null selection happens when the product handler left the list empty or
				// unselected. In that case "biacdk" defaults to DB2 and everything else defaults
				// to SQL Server.
				ProductPage.PlatformData platformData = (ProductPage.PlatformData)this.cbxPlatform.SelectedItem;
				if (platformData != null)
				{
					PlatformRegistry.Instance.DatabasePlatform = platformData.Platform;
				}
				else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacdk", true) == 0)
				{
					PlatformRegistry.Instance.DatabasePlatform = ErpDatabasePlatform.DB2;
				}
				else
				{
					PlatformRegistry.Instance.DatabasePlatform = ErpDatabasePlatform.SqlServer;
				}
				// With no architecture entry selected, None is stored.
				ProductPage.ArchitectureData architectureData = (ProductPage.ArchitectureData)this.cbxArchitecture.SelectedItem;
				if (architectureData != null)
				{
					PlatformRegistry.Instance.Architecture = architectureData.Architecture;
				}
				else
				{
					PlatformRegistry.Instance.Architecture = ErpDatabaseArchitecture.None;
				}
				// Runs after DatabasePlatform is written, because SetConditions reads
				// PlatformRegistry.Instance.DatabasePlatform for mscrm.
				this.SetConditions();
			}
			// Fails only when the list is visible and nothing is checked. A hidden list skips this
			// check.
			if (flag && this.lstBusinessAreas.CheckedItems.Count == 0 && this.lstBusinessAreas.Visible)
			{
				flag = false;
				MessageBox.Show(Translator.TranslateUI("noBusinessAreaSelected", new LangContext[1]), Translator.TranslateUI("error", new LangContext[1]), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			if (flag)
			{
				if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacdk", true) == 0)
				{
					int num = BusinessAreasRegistry.Instance.BusinessAreasLicensedCount();
					// For "biacdk", the number of checked areas may not exceed the licensed count.
					// For example, with 3 licensed and 4 checked, validation fails and the message
					// ends with ": 3".
					if (this.lstBusinessAreas.CheckedItems.Count > num)
					{
						flag = false;
						MessageBox.Show(Translator.TranslateUI("numberOfLicensedBusinessAreas", new LangContext[1]) + ": " + num.ToString(), Translator.TranslateUI("error", new LangContext[1]), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
			}
			return flag;
		}
		/// <summary>
		/// Fills the list from a freshly reloaded registry. Each area starts checked when its
		/// license key is accepted, or when the product id is "ga" and the area is marked as
		/// selected by default; otherwise it starts unchecked.
		/// </summary>
		private void PopulateBusinessAreas()
		{
			this.lstBusinessAreas.Items.Clear();
			// The registry is reloaded before reading, so the list reflects the areas for the
			// product Validate just stored.
			BusinessAreasRegistry.Instance.Reload();
			this.lstBusinessAreas.ItemCheck += new ItemCheckEventHandler(this.lstBusinessAreas_ItemCheck);
			foreach (BusinessArea businessArea in BusinessAreasRegistry.Instance.BusinessAreas)
			{
				this.lstBusinessAreas.Items.Add(businessArea);
				int index = this.lstBusinessAreas.Items.IndexOf(businessArea);
				// SetItemCheckState raises ItemCheck, so the handler also runs here and sets
				// Included. For "ga", a default area without a license stays checked, because the
				// handler's revert skips that id.
				if (BusinessAreasRegistry.Instance.IsBusinessAreaLicensed(businessArea.LicenseKey) || (GlobalsRegistry.Product.Id == "ga" && businessArea.SelectedDefault))
				{
					this.lstBusinessAreas.SetItemCheckState(index, CheckState.Checked);
				}
				else
				{
					this.lstBusinessAreas.SetItemCheckState(index, CheckState.Unchecked);
				}
			}
		}
		/// <summary>
		/// Chooses the Condition string from the product id, the selected platform entry and, for
		/// mscrm, the platform stored by Validate. If no branch matches, Condition keeps its
		/// earlier value.
		/// </summary>
		private void SetConditions()
		{
			ProductPage.PlatformData platformData = (ProductPage.PlatformData)this.cbxPlatform.SelectedItem;
			if (GlobalsRegistry.Product.Id == "businessone")
			{
				// "businessone" has no selectable platform, so a SQL Server entry is substituted.
				// This lets the block below run and set "businessone".
				platformData = new ProductPage.PlatformData
				{
					Platform = ErpDatabasePlatform.SqlServer,
					FriendlyName = Translator.TranslateUI("BtnDynamicsAXSqlServer", new LangContext[1])
				};
			}
			else if (GlobalsRegistry.Product.Id == "superoffice")
			{
				this.Condition = "superoffice";
			}
			else if (GlobalsRegistry.Product.Id == "intellidealer")
			{
				this.Condition = "intellidealer";
			}
			else if (GlobalsRegistry.Product.Id == "mscrm")
			{
				// Uses the DatabasePlatform written by Validate, so it must run after that
				// assignment.
				if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.CRMOnline)
				{
					// Both cloud entries share CRMOnline, so the "365" in the selected entry's
					// friendly name picks "mscrmonline365" over "mscrmonline".
					if (((ProductPage.PlatformData)this.cbxPlatform.SelectedItem).FriendlyName.Contains("365"))
					{
						this.Condition = "mscrmonline365";
					}
					else
					{
						this.Condition = "mscrmonline";
					}
				}
				else
				{
					this.Condition = "mscrm";
				}
			}
			else if (GlobalsRegistry.Product.Id == "great plains")
			{
				this.Condition = "greatplains";
			}
			else if (GlobalsRegistry.Product.Id == "dynamics sl")
			{
				this.Condition = "dynamicssl";
			}
			else if (GlobalsRegistry.Product.Id == "ga")
			{
				this.Condition = "googleanalytics";
			}
			// Reached with a non-null entry, this block can override the Condition set above. For
			// "ga", the Google entry is non-null, but no id below matches it, so "googleanalytics"
			// stays.
			if (platformData != null)
			{
				// Every AX-family selection gives "sqlserver", whichever platform entry was
				// chosen.
				if (GlobalsRegistry.Product.Id == "dynamicsax" || GlobalsRegistry.Product.Id == "axapta")
				{
					this.Condition = "sqlserver";
					return;
				}
				// SQL Server gives "sqlserver", cloud gives "bccloud", and any other platform in
				// this family gives "native".
				if (GlobalsRegistry.Product.Id == "dynamicsnav" || GlobalsRegistry.Product.Id == "navision" || GlobalsRegistry.Product.Id == "financials")
				{
					if (platformData.Platform == ErpDatabasePlatform.SqlServer)
					{
						this.Condition = "sqlserver";
						return;
					}
					if (platformData.Platform == ErpDatabasePlatform.D365BCCloud)
					{
						this.Condition = "bccloud";
						return;
					}
					this.Condition = "native";
					return;
				}
				else if (GlobalsRegistry.Product.Id == "businessone")
				{
					// Reached through the substituted SQL Server entry created at the top of this
					// method.
					this.Condition = "businessone";
				}
			}
		}
	}
}
