using System.Collections.Generic;

namespace Accelerator.Pages.UIMessaging
{
    /// <summary>
    /// The warnings the pages raise, one per page key and translation key.
    /// </summary>
    public class UIMessageRepository
    {
        private static readonly UIMessageRepository instance = new UIMessageRepository();
        private List<UIMessage> messages = new List<UIMessage>();

        private UIMessageRepository()
        {
        }

        public static UIMessageRepository Instance
        {
            get { return instance; }
        }

        public List<UIMessage> Messages
        {
            get { return messages; }
        }

        /// <summary>
        /// Adds the message, replacing one with the same page key and translation key.
        /// </summary>
        public void AddMessage(UIMessage message)
        {
            RemoveMessage(message.PageKey, message.TranslationKey);
            messages.Add(message);
        }

        public void RemoveMessage(string pageKey, string translationKey)
        {
            messages.RemoveAll(m => m.PageKey == pageKey && m.TranslationKey == translationKey);
        }

        public List<UIMessage> GetMessages(string pageKey)
        {
            return messages.FindAll(m => m.PageKey == pageKey);
        }
    }
}
