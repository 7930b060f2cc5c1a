/*
 * Keeps custom measure controls and custom calculation controls in two lists and shows them
 * stacked in a white, scrollable panel. Adding an entry collapses every existing entry, appends
 * the new one, subscribes to its delete (and, for calculations, edit) events and rebuilds that
 * kind's child controls from its list. Deleting an entry removes it from both its list and the
 * panel, then raises a deletion event with the entry's name. The lists, not the panel's child
 * collection, decide which entries are shown and in what order.
 */
using Accelerator.Registry;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Accelerator.Pages.UIForms
{
    public partial class CustomMeasureTransferContainer : Panel
    {
        /// <summary>
        /// Source of truth for measure entries; AddControls rebuilds the panel's measure children
        /// from this list.
        /// </summary>
        List<CustomMeasureControl> measuresControls;
        List<CustomCalculationControl> calculationsControls;
        /// <summary>
        /// Raised after a measure or a calculation is removed, with CustomMeasureName for measures
        /// or NormalName for calculations.
        /// </summary>
        public event onCustomCalculationOrMeasureDeletedDelegate onCustomCalculationOrMeasureDeleted;
        /// <summary>
        /// Despite its name, raised only when a calculation's edit event fires, with that
        /// calculation's NormalName.
        /// </summary>
        public event onCustomCalculationEditedDelegate onCustomCalculationEditedDeleted;

        
        /// <summary>
        /// Costruttore.
        /// </summary>
        public CustomMeasureTransferContainer()
        {
            InitializeComponent();
            this.Font = UIRegistry.MainFont;

            //set attribute properties
            this.DoubleBuffered = true;
            // Lets the panel scroll once the stacked top-docked entries grow taller than it.
            this.AutoScroll = true;
            this.BackColor = Color.White;

            measuresControls = new List<CustomMeasureControl>();
            calculationsControls = new List<CustomCalculationControl>();
        }

        /// <summary>
        /// Add measures in custom controls.
        /// </summary>
        /// <param name="cac">The measure that will be added in cac controls.</param>
        public void AddMeasureControl(CustomMeasureControl cac)
        {
            // Collapsing every entry of both kinds first means that, after an add, only the new
            // entry can be left expanded.
            foreach(CustomMeasureControl cmc in measuresControls)
            {
                cmc.Collapse();
            }

            foreach(CustomCalculationControl ccc in calculationsControls)
            {
                ccc.Collapse();
            }

            this.measuresControls.Add(cac);
            // The handler removes the entry from the list and the panel, so no caller needs to
            // clean up a deleted entry.
            cac.OnDeleteMeasureControl += Cac_OnDeleteMeasureControl;
            AddControls();
        }

        /// <summary>
        /// Add calculationsnin custom calculations controls.
        /// </summary>
        /// <param name="cac">The measure where the calculation will be applied.</param>
        public void AddCalculationsControl(CustomCalculationControl cac)
        {
            foreach (CustomMeasureControl cmc in measuresControls)
            {
                cmc.Collapse();
            }

            foreach (CustomCalculationControl ccc in calculationsControls)
            {
                ccc.Collapse();
            }

            this.calculationsControls.Add(cac);
            cac.OnDeleteCalculationControl += Cac_OnDeleteCalculationControl;
            cac.OnEditCalculationControl += Cac_OnEditCalculationControl;
            AddCalculationControls();
        }

        private void Cac_OnEditCalculationControl(CustomCalculationControl cac)
        {
            if (onCustomCalculationEditedDeleted != null)
            {
                this.onCustomCalculationEditedDeleted(cac.NormalName);
            }
        }

        void Cac_OnDeleteMeasureControl(CustomMeasureControl cac)
        {
            // Removing it from the list first means the rebuild in AddControls does not add it
            // back.
            this.measuresControls.Remove(cac);
            this.Controls.Remove(cac);
            if (onCustomCalculationOrMeasureDeleted != null)
            {
                this.onCustomCalculationOrMeasureDeleted(cac.CustomMeasureName);
            }
            AddControls();
        }

        void Cac_OnDeleteCalculationControl(CustomCalculationControl cac)
        {
            this.calculationsControls.Remove(cac);
            this.Controls.Remove(cac);
            if (onCustomCalculationOrMeasureDeleted != null)
            {
                this.onCustomCalculationOrMeasureDeleted(cac.NormalName);
            }
            
            AddCalculationControls();
        }
        void AddControls()
        {
            // Only measure controls are removed and added back, so calculation controls stay in
            // place and the measures end up after them in the child collection.
            ClearMeasuresControls();
            foreach (CustomMeasureControl fc in measuresControls)
            {
                fc.Dock = DockStyle.Top;
                this.Controls.Add(fc);
            }
        }

        void ClearMeasuresControls()
        {
            // Walking backwards keeps the remaining indices valid while controls are removed; a
            // forward walk would skip the control after each removed one.
            for (int i = this.Controls.Count - 1; i >= 0; i--)
            {
                Control c = this.Controls[i];
                if (c is CustomMeasureControl)
                {
                    this.Controls.Remove(c);
                }
            }
        }

        void ClearCalculationsControls()
        {
            for (int i = this.Controls.Count - 1; i >= 0; i--)
            {
                Control c = this.Controls[i];
                if (c is CustomCalculationControl)
                {
                    this.Controls.Remove(c);
                }
            }
        }
        void AddCalculationControls()
        {
            ClearCalculationsControls();
            // Each pass adds the list's controls again in list order, so the child order follows
            // the list after every add or delete.
            foreach (CustomCalculationControl fc in calculationsControls)
            {
                fc.Dock = DockStyle.Top;
                this.Controls.Add(fc);
            }
        }
        /// <summary>
        /// Return custom measure controls list.
        /// </summary>
        public List<CustomMeasureControl> GetCustomMeasureControls()
        {
            // Returns the live list itself, so a caller's changes alter this container's state but
            // are not shown until the next add or delete rebuilds the controls.
            return this.measuresControls;
        }

        /// <summary>
        /// Return custom calculation controls list.
        /// </summary>
        public List<CustomCalculationControl> GetCustomCalculationControls()
        {
            return this.calculationsControls;
        }
        /// <summary>
        /// Disegna questo controllo.
        /// </summary>
        /// <param name="e">Parametri.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }
    }
}
