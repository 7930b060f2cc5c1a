/*
 * Keeps one shared instance that stores a form passed to Initialize, and shows message boxes with
 * only an OK button and the given icon.
 */
using System.Windows.Forms;

namespace Accelerator.Utilities
{
    public class FormHelper
    {
        private static FormHelper instance;
        private Form form;

        static FormHelper()
        {
            instance = new FormHelper();
        }

        private FormHelper()
        {

        }

        public void Initialize(Form form)
        {
            this.form = form;
        }

        public static FormHelper Instance
        {
            get { return instance; }
        }

        public void ShowMessage(string message, string heading, MessageBoxIcon icon)
        {
            MessageBox.Show(message, heading, MessageBoxButtons.OK, icon);
        }

    }
}
