/*
 * A panel that shows one log line as an expand image, an optional status icon and a text label,
 * and acts as a node in a tree of such lines. Children registered with AddSubItem are not placed
 * by this class; it only switches their visibility. Clicking the expand image shows or hides the
 * direct children. CollapseAll hides the whole subtree and resets the plus image.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Accelerator.Properties;
using System.Collections.Generic;

namespace Accelerator.Controls
{
    public class ReleaseLogLabel : Panel
    {
        #region variables

        /// <summary>
        /// Expand/collapse image; it stays empty until the label has a child.
        /// </summary>
        protected PictureBox labelimage;
        protected PictureBox colorLabel;
        private Label textLabel;
        /// <summary>
        /// Child lines this label expands and collapses. They are not added to this panel's
        /// Controls.
        /// </summary>
        private List<Control> subItems;
        
        /// <summary>
        /// True while the plus image is shown, meaning the children count as collapsed. Each
        /// effective click on the image flips it.
        /// </summary>
        public bool plusimage = true;
        public bool showColorLabels;

        #endregion

        public ReleaseLogLabel(string category)
        {
            textLabel = new Label();
            labelimage = new PictureBox();
            colorLabel = new PictureBox();
            
            this.Controls.Add(labelimage);
            this.Controls.Add(textLabel);
            this.Controls.Add(colorLabel);

            // Controls at the back of the z-order dock first, so the expand image takes the far
            // left, then the status icon, and the text fills the rest.
            labelimage.SendToBack();

            this.AutoSize = false;

            textLabel.Height = 13;
            textLabel.BackColor = Color.Transparent;
            
            textLabel.ForeColor = Color.Black;
            textLabel.Font = new Font(this.Font, FontStyle.Bold);
            
            // The panel is exactly one text line high, 13 pixels.
            this.Height = textLabel.Height;
            
            colorLabel.Width = 16;
            colorLabel.Dock = DockStyle.Left;
            colorLabel.SizeMode = PictureBoxSizeMode.CenterImage;
            
            labelimage.Width = 16;
            labelimage.Dock = DockStyle.Left;
            labelimage.SizeMode = PictureBoxSizeMode.CenterImage;
            
            textLabel.Dock = DockStyle.Fill;

            labelimage.Click += new EventHandler(labelimage_Click);

            subItems = new List<Control>();

            // Hidden by default; BuildLogLabel shows it again for status icons.
            colorLabel.Hide();
        }

        /// <summary>
        /// Shows the plus image once a child exists. With no children the expand image stays empty
        /// and clicks on it do nothing.
        /// </summary>
        private void UpdateExpandable()
        {
            if (subItems.Count > 0)
            {
                labelimage.Image = ReleaseLog.plus;
            }
        }

        /// <summary>
        /// For example, when plusimage is true the children are toggled, the minus image is shown,
        /// and plusimage becomes false.
        /// </summary>
        private void labelimage_Click(object sender, EventArgs e)
        {
            if (subItems.Count > 0)
            {
                ToggleSubItems(this);
                labelimage.Image = (plusimage ? ReleaseLog.minus : ReleaseLog.plus);
                plusimage = !plusimage;
            }
        }

        #region public properties
        
        public Image LabelImage
        {
            get { return labelimage.Image; }
            set { labelimage.Image = value; this.Invalidate(); }
        }
        
        public Label TextLabel
        {
            get { return textLabel; }
            set { textLabel = value; this.Invalidate(); }
        }
        
        public string LabelText
        {
            get { return textLabel.Text; }
            set { textLabel.Text = value; this.Invalidate(); }
        }

        #endregion
       
        /// <summary>
        /// Recursively hides every descendant, and each label that has children gets plusimage true
        /// and the plus image again. Every sub-item is cast to ReleaseLogLabel, so only such labels
        /// may be added here. Example: a parent with one child that has one grandchild ends with
        /// the child and grandchild hidden, and the parent and child both showing plus.
        /// </summary>
        public void CollapseAll(ReleaseLogLabel label)
        {
            foreach (Control control in label.subItems)
            {
                control.Visible = false;
                CollapseAll((ReleaseLogLabel)control);
            }
            if (label.subItems.Count > 0)
            {
                label.plusimage = true;
                label.labelimage.Image = ReleaseLog.plus;
            }
        }

        /// <summary>
        /// Only direct children are flipped. Each child's own current value is inverted rather than
        /// all being set to one value.
        /// </summary>
        private void ToggleSubItems(ReleaseLogLabel label)
        {
            foreach (Control control in label.subItems)
            {
                control.Visible = !control.Visible;
            }
        }

        /// <summary>
        /// Only records the child; the caller must still place it in a container for it to appear.
        /// </summary>
        public void AddSubItem(Control control)
        {
            this.subItems.Add(control);
            this.UpdateExpandable();
        }

        #region disposable and component code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {           
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
