/*
 * Collects progress messages in a single shared instance and passes each one to subscribers of
 * OnUIMessageAdded as it is added.
 */
using System.Collections.Generic;

namespace Accelerator.Data
{
    public class UIProgressMessages
    {
        private List<string> messages;
        private static UIProgressMessages instance;

        public event UIMessageAddedDelegate OnUIMessageAdded;

        private UIProgressMessages()
        {
            messages = new List<string>();
        }

        static UIProgressMessages()
        {
            instance = new UIProgressMessages();
        }

        public static UIProgressMessages Instance 
        {
            get
            {
                return instance;
            }
        }


        public void AddMessage(string message)
        {
            messages.Add(message);
            // Handlers run synchronously on the caller's thread; the null check avoids an
            // exception when nobody has subscribed.
            if (OnUIMessageAdded != null)
            {
                OnUIMessageAdded(message);
            }
        }
    }
}
