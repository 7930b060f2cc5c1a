/*
 * Supplies a system-style tool strip renderer that draws everything the base renderer does except
 * the tool strip border.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Accelerator.Pages.UIForms
{
    public class CustomToolStripSystemRenderer : ToolStripSystemRenderer
    {
        #region Constructors

        public CustomToolStripSystemRenderer()
        {
        }

        #endregion Constructors

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }
    }
}
