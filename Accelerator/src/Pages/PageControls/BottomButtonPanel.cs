/*
 * Draws a fixed-height panel for the bottom button row. It is filled with one registry colour and
 * topped by a one-pixel border line in a second registry colour.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Accelerator.Registry;
namespace Accelerator.Pages.PageControls
{
    public class BottomButtonPanel : Panel
    {
        private System.ComponentModel.IContainer components;

        public BottomButtonPanel()
        {
            InitializeComponent();
            // Set after InitializeComponent, so it overrides the designer height of 106 while the
            // width of 574 stays.
            this.Height = 50;
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            // Define brush and pen
            using (System.Drawing.SolidBrush myBrush = new System.Drawing.SolidBrush(UIRegistry.GetColor("bottomButtonPanelColor")))
                e.Graphics.FillRectangle(myBrush, this.ClientRectangle);

            // The border runs along y = 0 across the full width, drawn over the fill painted just
            // before.
            using (Pen grayPen = new Pen(UIRegistry.GetColor("bottomButtonBorderColor")))
                // Draw above
                e.Graphics.DrawLine(grayPen, 0, 0, this.Width, 0);
        }

        /// <summary>
        /// Resizing invalidates and repaints at once, so the fill and border are redrawn at the new
        /// size.
        /// </summary>
        private void BottomButtonPanel_Resize(object sender, EventArgs e)
        {
            // Redraw upon resizing.
            this.Invalidate();
            this.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // BottomButtonPanel
            // 
            this.SuspendLayout();
            this.Name = "BottomButtonPanel";
            this.Size = new Size(574, 106);
            this.Resize += new System.EventHandler(BottomButtonPanel_Resize);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
