/*
 * The heading band at the top of the dialogs: a gradient strip with the dialog's description in
 * dark red. HeadingText is the text shown; the band is docked by the dialogs themselves.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Accelerator.Registry;

namespace Accelerator.Pages.PageControls
{
    public partial class RedHeadingDescription : UserControl
    {
        public RedHeadingDescription()
        {
            InitializeComponent();
        }

        public string HeadingText
        {
            get
            {
                return headingLabel.Text;
            }
            set
            {
                headingLabel.Text = value;
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (ClientRectangle.Width > 0 && ClientRectangle.Height > 0)
            {
                using (Brush brush = new LinearGradientBrush(ClientRectangle, UIRegistry.GetColor("secondGradientColor"), UIRegistry.GetColor("firstGradientColor"), LinearGradientMode.Vertical))
                {
                    e.Graphics.FillRectangle(brush, ClientRectangle);
                }
            }
            else
            {
                base.OnPaintBackground(e);
            }
        }
    }
}
