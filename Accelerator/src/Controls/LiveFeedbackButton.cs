/*
 * One action on the completed page: a link with the action's heading above a label with its
 * description. Clicking the link raises OnLiveAction; disabling the control disables the link.
 */
using System.Windows.Forms;
using Accelerator.Registry;

namespace Accelerator.Controls
{
    public partial class LiveFeedbackButton : UserControl
    {
        public event LiveActionDelegate OnLiveAction;

        public LiveFeedbackButton()
        {
            InitializeComponent();
            this.Font = UIRegistry.MainFont;
            this.headingLinkLabel.Font = UIRegistry.PropertyPageSubHeadingFont;
        }

        public string Heading
        {
            get
            {
                return headingLinkLabel.Text;
            }
            set
            {
                headingLinkLabel.Text = value;
            }
        }

        public string Description
        {
            get
            {
                return descriptionLabel.Text;
            }
            set
            {
                descriptionLabel.Text = value;
            }
        }

        private void headingLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (OnLiveAction != null)
            {
                OnLiveAction(this);
            }
        }
    }
}
