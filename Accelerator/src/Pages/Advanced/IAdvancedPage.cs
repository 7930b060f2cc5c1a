/*
 * Advanced page contract: set up the UI and data, validate, and report issues as UI messages. The
 * ShowMessage delegate carries text.
 */
using Accelerator.Pages.UIMessaging;
using System.Collections.Generic;

namespace Accelerator.Pages.Advanced
{
    public delegate void ShowMessage(string msg);

    public interface IAdvancedPage
    {
        void InitializeUI();

        bool ValidatePage();

        void InitializeData();
        List<UIMessage> GenerateUIMessages();
    }
}
