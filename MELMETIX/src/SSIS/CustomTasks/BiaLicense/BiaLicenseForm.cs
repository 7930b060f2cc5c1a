/*
 * Task editor for a BiaLicenseTask, shown by BiaLicenseUI.GetView. It edits the BiaLicenseData the
 * task saves: the Analysis Services connection string, the database, the product id and the areas.
 * Each area row holds the license option and the cubes it unlocks, separated by semicolons. The
 * edits are written back to the data only when OK is pressed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MELMETIX.SSIS.CustomTasks.BiaLicense
{
    public partial class BiaLicenseForm : Form
    {
        private BiaLicenseData licenseData;

        public BiaLicenseForm(BiaLicenseData licenseData)
        {
            InitializeComponent();
            this.licenseData = licenseData;

            textBoxConnectionString.Text = licenseData.ConnectionString;
            textBoxDatabase.Text = licenseData.Database;
            textBoxProductId.Text = licenseData.ProductId;
            foreach (BiaLicenseArea area in licenseData.Areas)
            {
                dataGridViewAreas.Rows.Add(area.LicenseId, string.Join(";", area.Cubes));
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            licenseData.ConnectionString = textBoxConnectionString.Text;
            licenseData.Database = textBoxDatabase.Text;
            licenseData.ProductId = textBoxProductId.Text;
            licenseData.Areas.Clear();
            foreach (DataGridViewRow row in dataGridViewAreas.Rows)
            {
                if (row.IsNewRow)
                {
                    continue;
                }
                BiaLicenseArea area = new BiaLicenseArea();
                area.LicenseId = Convert.ToString(row.Cells[0].Value);
                foreach (string cube in Convert.ToString(row.Cells[1].Value).Split(';'))
                {
                    if (cube.Trim() != "")
                    {
                        area.Cubes.Add(cube.Trim());
                    }
                }
                licenseData.Areas.Add(area);
            }
        }
    }
}
