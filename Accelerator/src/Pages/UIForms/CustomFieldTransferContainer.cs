/*
 * Keeps a vertical stack of custom attribute and hierarchy controls, docked to the top, inside a
 * scrolling white panel. Adding a control collapses the existing ones, subscribes to its delete
 * (and, for hierarchies, edit) events and rebuilds the panel's children from the two lists. A
 * deletion removes the control from its list and from the panel, rebuilds, then raises
 * onCustomHierarchyOrAttributeDeleted with the control's name. Hierarchy edits are only passed on
 * through onCustomHierarchyEditedDeleted.
 */
using Accelerator.Registry;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Accelerator.Pages.UIForms
{
    public partial class CustomFieldTransferContainer : System.Windows.Forms.Panel
    {
        public event onCustomHierarchyOrAttributeDeletedDelegate onCustomHierarchyOrAttributeDeleted;
        public event onCustomHierarchyEditedDelegate onCustomHierarchyEditedDeleted;
        /// <summary>
        /// These lists decide which children the panel shows; the Controls collection is rebuilt
        /// from them after each add or delete.
        /// </summary>
        List<CustomAttributeControl> attributeControls;
        List<CustomHierarchyControl> hierarchyControls;
        public CustomFieldTransferContainer()
        {
            InitializeComponent();
            this.Font = UIRegistry.MainFont;
            this.DoubleBuffered = true;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            attributeControls = new List<CustomAttributeControl>();
            hierarchyControls = new List<CustomHierarchyControl>();
        }

        public void AddAttributeControl(CustomAttributeControl cac)
        {
            // Collapses the controls already present; the new control is not in the list yet, so
            // its own state is left as it is.
            CloseAllOtherControls();
            attributeControls.Add(cac);
            cac.OnDeleteAttributeControl += cac_OnDeleteAttributeControl;
            // Clears every child, then re-adds all attribute controls followed by all hierarchy
            // controls.
            AddControls();
        }

        private void CloseAllOtherControls()
        {
            foreach (CustomAttributeControl cac in attributeControls)
            {
                cac.Collapse();
            }
            foreach(CustomHierarchyControl chc in hierarchyControls)
            {
                chc.Collapse();
            }
        }

        public void AddHierarchyControl(CustomHierarchyControl chc)
        {
            CloseAllOtherControls();
            hierarchyControls.Add(chc);
            chc.OnDeleteHierarchyControl += chc_OnDeleteHierarchyControl;
            chc.OnEditHierarchyControl += chc_OnEditHierarchyControl;
            // Rebuilds only the hierarchy children, so attribute controls already in the panel are
            // left in place.
            AddHierarchyControls();
        }

        private void chc_OnDeleteHierarchyControl(CustomHierarchyControl chc)
        {
            hierarchyControls.Remove(chc);
            this.Controls.Remove(chc);
            AddHierarchyControls();
            // Raised only after the control has left both the list and the panel, with its
            // NormalName as the argument.
            if (onCustomHierarchyOrAttributeDeleted != null)
            {
                onCustomHierarchyOrAttributeDeleted(chc.NormalName);
            }
        }

        private void chc_OnEditHierarchyControl(CustomHierarchyControl chc)
        {
            // Editing keeps the control in the list and only tells listeners its NormalName.
            if (onCustomHierarchyEditedDeleted != null)
            {
                onCustomHierarchyEditedDeleted(chc.NormalName);
            }
        }

        private void AddHierarchyControls()
        {
            ClearHierarchyControls();
            foreach (CustomHierarchyControl chc in hierarchyControls)
            {
                chc.Dock = DockStyle.Top;
                this.Controls.Add(chc);
            }
        }

        private void ClearHierarchyControls()
        {
            // Walks backward because each removal shifts later indices down; a forward loop would
            // skip the child after each one removed.
            for (int i = this.Controls.Count - 1; i >= 0; i--)
            {
                Control control = this.Controls[i];
                if (control is CustomHierarchyControl)
                {
                    this.Controls.Remove(control);
                }
            }
        }

        void cac_OnDeleteAttributeControl(CustomAttributeControl cac)
        {
            attributeControls.Remove(cac);
            this.Controls.Remove(cac);
            AddControls();
            if (onCustomHierarchyOrAttributeDeleted != null)
            {
                onCustomHierarchyOrAttributeDeleted(cac.GetName());
            }
        }

        private void AddControls()
        {
            // Also removes any child that is in neither list.
            this.Controls.Clear();
            foreach (CustomAttributeControl cac in attributeControls)
            {
                cac.Dock = DockStyle.Top;
                this.Controls.Add(cac);
            }
            foreach (CustomHierarchyControl chc in hierarchyControls)
            {
                chc.Dock = DockStyle.Top;
                this.Controls.Add(chc);
            }
        }


        public List<CustomAttributeControl> GetCustomAttributeControls()
        {
            // Returns the live list, not a copy, so a caller's changes show up at the next
            // rebuild.
            return attributeControls;

        }
        public List<CustomHierarchyControl> GetCustomHierarchyControls()
        {
            return hierarchyControls;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
           
        }
    }
}
