/*
 * Extends the release log label into a regular-weight, indented build entry whose status icon is
 * chosen from the category string. The base constructor builds the panel and hides the status
 * icon. This constructor then turns colour labels on, shows the icon again and picks its image.
 * Hiding the label collapses its whole subtree through the base CollapseAll.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Accelerator.Properties;

namespace Accelerator.Controls
{
    public class BuildLogLabel : ReleaseLogLabel
    {
        public BuildLogLabel(string category) : base(category)
        {
            TextLabel.Font = new Font(this.Font, FontStyle.Regular);
            Padding = new Padding(16, 0, 0, 0);
            this.VisibleChanged +=new EventHandler(BuildLogLabel_VisibleChanged);
            labelimage.Width = 16;
            
            // This must be set before GetStatusImage runs below; otherwise the plus/minus branch
            // would be used instead of the category lookup.
            showColorLabels = true;
            colorLabel.Show();
            colorLabel.Image = GetStatusImage(category);
        }

        /// <summary>
        /// Any category outside the five listed, including the "none" passed by BuildItemLabel,
        /// falls through to the blank default image.
        /// </summary>
        private Image GetStatusImage(string category)
        {
            Image returningImage = ReleaseLog.none;

            if (showColorLabels)
            {
                switch (category)
                {
                    case "red":
                        returningImage = ReleaseLog.red;
                        break;
                    case "yellow":
                        returningImage = ReleaseLog.yellow;
                        break;
                    case "green":
                        returningImage = ReleaseLog.green;
                        break;
                    case "feature":
                        returningImage = ReleaseLog.blue;
                        break;
                    case "change":
                        returningImage = ReleaseLog.purple;
                        break;
                }
            }
            else
            {
                returningImage = (this.plusimage ? ReleaseLog.plus : ReleaseLog.minus);
            }

            return returningImage;
        }

        /// <summary>
        /// Collapsing on hide means the label reappears with its children hidden and the plus image
        /// showing.
        /// </summary>
        private void BuildLogLabel_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible)
            {
                this.CollapseAll(this);
            }
        }
    }
}
