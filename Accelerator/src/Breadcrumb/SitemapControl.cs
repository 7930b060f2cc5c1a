/*
 * Draws a two-band step indicator. The top 32 pixels hold one image per step, each overlapping its
 * neighbour, with a label over each. The bottom 32 pixels show the current step's description over
 * a vertical gradient. InitializeBreadCrumb builds one hidden label per crumb from the BreadCrumb
 * list. Each background paint then reads every crumb's State to pick its image, enable or disable
 * its label, and remember the current crumb for OnPaint. ToggleEnable leaves a flag on every label
 * that painting honours only for current and visited steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Accelerator.Breadcrumb
{
    public class SitemapControl : UserControl
    {
        public event PageChangeDelegate OnPageChanged;
        /// <summary>
        /// Each step image is drawn 90 by 32 pixels, and with the 10-pixel overlap step i starts at
        /// i * 80, so step 2 spans 160 to 250.
        /// </summary>
        private int imageWidth = 90;
        private int imageHeight = 32;
        private int imageOverlap = 10;
        private Rectangle mapRectangle;
        private Rectangle descriptionRectangle;
        private BreadCrumb breadCrumb;
        private List<Label> labels;
        /// <summary>
        /// OnPaint draws this crumb's description. InitializeBreadCrumb sets it to the first crumb,
        /// and each background paint sets it to whichever crumb is Current.
        /// </summary>
        private Crumb currentCrumb;
        public  Accelerator.GraphFlow.Wizard wizard;
        private IContainer components;

        public SitemapControl()
        {
            InitializeComponent();
            TabStop = false;			
            Resize += SitemapControl_Resize;
            DoubleBuffered = true;
            Height = 64;
            // No labels are created here; InitializeBreadCrumb builds them from this BreadCrumb's
            // crumbs.
            breadCrumb = new BreadCrumb(this);
            labels = new List<Label>();
            BackColor = Color.FromArgb(255, 255, 255);	
        }

 

   
        /// <summary>
        /// Stores the flag as the Boolean's string form in each label's AccessibleDescription,
        /// where OnPaintBackground reads it back. Nothing here repaints, so the labels change only
        /// at the next paint.
        /// </summary>
        public void ToggleEnable(Boolean enabled)
        {
            foreach (Label label in labels)
            {
                label.AccessibleDescription = enabled.ToString();
            }
        }

        /// <summary>
        /// Creates one hidden, transparent label per crumb and tags it with that crumb so painting
        /// can read its state. Labels are added in crumb order, which is the order the steps are
        /// drawn. The first crumb becomes current, so at least one crumb must exist and this must
        /// run before OnPaint reads currentCrumb.
        /// </summary>
        public void InitializeBreadCrumb()
        {
            foreach (Crumb crumb in breadCrumb.GetBreadCrumb())
            {
                // Sets the control's own font, which labels without a font of their own take from
                // their parent.
                Font = Accelerator.Registry.UIRegistry.BreadCrumbFont;
                Label label = new Label();
                label.BackColor = Color.Transparent;
                label.Text = crumb.Heading;
                label.Tag = crumb;
                label.ForeColor = Color.DarkGray;
                labels.Add(label);
                label.Visible = false;
                Controls.Add(label);
            }
            currentCrumb = breadCrumb.GetBreadCrumb()[0];
        }

        public BreadCrumb BreadCrumb
        {
            get { return breadCrumb;  }
            set { breadCrumb = value; }
        }

        void SitemapControl_Resize(object sender, EventArgs e)
        {
            // The top half holds the step images and the bottom half the description band,
            // matching the 64-pixel height set in the constructor.
            mapRectangle = new Rectangle(0, 0, Width, 32);
            descriptionRectangle = new Rectangle(0, 32, Width, 32);
            Invalidate();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // The gradient runs top to bottom, from secondGradientColor to firstGradientColor,
            // across the description band only.
            using (Brush brush = new System.Drawing.Drawing2D.LinearGradientBrush(descriptionRectangle, Accelerator.Registry.UIRegistry.GetColor("secondGradientColor"), Accelerator.Registry.UIRegistry.GetColor("firstGradientColor"), System.Drawing.Drawing2D.LinearGradientMode.Vertical))
                e.Graphics.FillRectangle(brush, descriptionRectangle);
            e.Graphics.DrawLine(System.Drawing.Pens.DarkGray, 0, descriptionRectangle.Bottom - 1, Width, descriptionRectangle.Bottom - 1);
            int left = 0;
            for (int i = 0; i < labels.Count; i++)
            {
                                Image bImage = null;
                Crumb crumb = (Crumb)labels[i].Tag;
                // Only current and visited steps can be enabled. A null flag means ToggleEnable
                // was never called and counts as enabled; any string other than true's form
                // disables the label.
                if (crumb.State == BreadCrumbState.Current || crumb.State == BreadCrumbState.Visited)
                {
                    bool buttonEnabled = true;
                    if (labels[i].AccessibleDescription != null)
                    {
                        buttonEnabled = labels[i].AccessibleDescription == true.ToString();
                    }

                    labels[i].Enabled = buttonEnabled;

                    if (crumb.State == BreadCrumbState.Current)
                    {
                       
                       // Remembering the current crumb here keeps OnPaint, which runs after
                       // background painting, showing the description of the step now marked
                       // Current.
                       currentCrumb = crumb;

                    }
                }
                else
                {
                    labels[i].Enabled = false;
                    
                }

                // The first and last positions use start and finish images, and every step between
                // uses the step image, each in active, visited or unvisited form.
                if (i == 0)
                {
                    switch (crumb.State)
                    {
                        case BreadCrumbState.Current:
                            bImage = Properties.Resources.active_start;
                            break;
                        case BreadCrumbState.NotVisited:
                            bImage = Accelerator.Properties.Resources.unvisited_start;
                            break;
                        case BreadCrumbState.Visited:
                            bImage = Accelerator.Properties.Resources.visited_start;
                            break;
                    }
                }
                else if (i == labels.Count - 1)
                {
                    switch (crumb.State)
                    {
                        case BreadCrumbState.Current:
                            bImage = Accelerator.Properties.Resources.active_finish;
                            break;
                        case BreadCrumbState.NotVisited:
                            bImage = Accelerator.Properties.Resources.unvisited_finish;
                            break;
                        case BreadCrumbState.Visited:
                            bImage = Accelerator.Properties.Resources.visited_finish;
                            break;
                    }
                }
                else
                {
                    switch (crumb.State)
                    {
                        case BreadCrumbState.Current:
                            bImage = Accelerator.Properties.Resources.active_step;
                            break;
                        case BreadCrumbState.NotVisited:
                            bImage = Accelerator.Properties.Resources.unvisited_step;
                            break;
                        case BreadCrumbState.Visited:
                            bImage = Accelerator.Properties.Resources.visited_step;
                            break;
                    }
                }

                e.Graphics.DrawImage(bImage, left, 0, imageWidth, imageHeight);
                Label label = labels[i];
                // AutoSize is turned on before Width is read, so the centring uses the width that
                // fits the label's text.
                label.AutoSize = true;
                // Centres the label on its image: a 40-pixel-wide label at step 1 gets 80 + 45 -
                // 20 = 105. For step 0, left is 0, so both branches give the same value.
                int labelOffset = imageWidth / 2 - label.Width / 2;
                label.Left = i == 0 ? imageWidth / 2 - label.Width / 2 : left + labelOffset;
                label.Top = 8;
                label.Visible = true;
                // White text sits on the active image and black on the others, replacing the dark
                // gray given at creation.
                label.ForeColor = crumb.State == BreadCrumbState.Current ? Color.White : Color.Black;
                // Advancing by 80 rather than 90 makes each image overlap the previous one by 10
                // pixels.
                left += imageWidth - imageOverlap;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The description is inset 5 pixels at the sides and 2 at the top and bottom, and
            // wraps inside the band.
            e.Graphics.DrawString(currentCrumb.Description, Accelerator.Registry.UIRegistry.BreadCrumbFont, Brushes.GhostWhite,
                new Rectangle(descriptionRectangle.X + 5, descriptionRectangle.Y + 2, descriptionRectangle.Width - 10, descriptionRectangle.Height - 4));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

   

        private void InitializeComponent()
        {
            SuspendLayout();
            //
            // SitemapControl
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "SitemapControl";
            ResumeLayout(false);
        }
    }
}
