/*
 * The last tab of the advanced page: lists the messages the other tabs report. InitializeUI asks
 * every other tab for its messages first (the tabs refresh their checks and store the results in
 * UIMessageRepository), then lists everything the repository holds, with the tab each message
 * came from. The page has nothing to store or check.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Accelerator.Pages.UIMessaging;
using Accelerator.Registry;

namespace Accelerator.Pages.Advanced
{
    public partial class AdvancedSummaryControl : UserControl, IAdvancedPage
    {
        public AdvancedSummaryControl()
        {
            InitializeComponent();
            messageImageList.Images.Add(Accelerator.Properties.Resources.information);
            messageImageList.Images.Add(Accelerator.Properties.Resources.exclamation);
            messageImageList.Images.Add(Accelerator.Properties.Resources.error);
        }

        public void InitializeUI()
        {
            this.Font = UIRegistry.MainFont;
            this.Parent.Text = Translator.TranslateUI("advSummaryHeader", default(LangContext));
            pageColumnHeader.Text = Translator.TranslateUI("advSummaryPageColumn", default(LangContext));
            headingColumnHeader.Text = Translator.TranslateUI("advSummaryMessageColumn", default(LangContext));
            descriptionColumnHeader.Text = Translator.TranslateUI("text", default(LangContext));

            AdvancedTabControl tabControl = this.Parent.Parent.Parent as AdvancedTabControl;
            if (tabControl != null)
            {
                foreach (TabPage page in tabControl.Tabs)
                {
                    foreach (Control ctrl in page.Controls)
                    {
                        if (ctrl is IAdvancedPage && ctrl != this)
                        {
                            ((IAdvancedPage)ctrl).GenerateUIMessages();
                        }
                    }
                }
            }

            messagesListView.Items.Clear();
            foreach (UIMessage message in UIMessageRepository.Instance.Messages)
            {
                ListViewItem item = new ListViewItem(message.PageName);
                item.ImageIndex = message.MessageType == UIMessageType.Error ? 2 : (message.MessageType == UIMessageType.Warning ? 1 : 0);
                item.SubItems.Add(message.Heading);
                item.SubItems.Add(message.Description);
                messagesListView.Items.Add(item);
            }
            noMessagesLabel.Visible = messagesListView.Items.Count == 0;
            noMessagesLabel.Text = Translator.TranslateUI("advSummaryNoMessages", default(LangContext));
        }

        public bool ValidatePage()
        {
            return true;
        }

        public void InitializeData()
        {
        }

        public List<UIMessage> GenerateUIMessages()
        {
            return new List<UIMessage>();
        }
    }
}
