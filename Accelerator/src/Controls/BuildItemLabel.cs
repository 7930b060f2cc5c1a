/*
 * A build log item line. It is grayed out, indented twice as far as a build entry, and shows text
 * only. It passes category none and then hides both image boxes.
 */
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Accelerator.Properties;

namespace Accelerator.Controls
{
    public class BuildItemLabel : BuildLogLabel
    {
        public BuildItemLabel() : base("none")
        {
            plusimage = false;
            Padding = new Padding(32, 0, 0, 0);
            TextLabel.ForeColor = Color.Gray;

            labelimage.Hide();
            colorLabel.Hide();
        }
    }
}
