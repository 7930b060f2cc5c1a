/*
 * Base of the page controls that a wizard page hosts in its content box. The page calls
 * InitializeControl after its own InitializeUI and ValidateControl when it is validated; the base
 * has nothing to set up and nothing to check.
 */
using System.Windows.Forms;

namespace Accelerator.Pages.PageControls
{
    public class BaseControl : UserControl
    {
        public virtual void InitializeControl()
        {
        }

        public virtual bool ValidateControl()
        {
            return true;
        }
    }
}
