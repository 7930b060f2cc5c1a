/*
 * Holds one user-facing message: heading, description, type, the page it belongs to, a page key
 * and a translation key.
 */
namespace Accelerator.Pages.UIMessaging
{
    public class UIMessage
    {
        private string pagekey;
        private string translationKey;
        private string heading;
        private string description;
        private string pageName;
        private UIMessageType messageType;

        /// <summary>
        /// The message argument becomes MessageType. Callers pass heading, description, type, page
        /// name, page key and translation key, in that order.
        /// </summary>
        public UIMessage(string heading, string description, UIMessageType message, string pageName, string pagekey, string translationKey)
        {
            this.heading = heading;
            this.description = description;
            this.messageType = message;
            this.pageName = pageName;
            this.pagekey = pagekey;
            this.translationKey = translationKey;
        }

        // Properties       

        public string Heading
        {
            get { return heading; }
            set { heading = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// MessageType, PageKey and TranslationKey are fixed at construction, while Heading,
        /// Description and PageName can be changed later.
        /// </summary>
        public UIMessageType MessageType
        {
            get { return messageType; }
        }

        public string PageName
        {
            get { return pageName; }
            set { pageName = value; }
        }

        public string PageKey
        {
            get { return pagekey; }
        }

        public string TranslationKey
        {
            get { return translationKey; }
        }
    }
}
