/*
 * Drives a sign-in dialog along two paths that both end in ShowAccounts. If a stored refresh token
 * exists, authenticate renews it directly. Otherwise the embedded browser opens the authorization
 * page, and GetTitle inspects each loaded page, pulls out the code and passes it to GetAuth. Each
 * step replaces googleConnection and later steps read it, so the steps must run in that order.
 * Failures write to the message box and enable Retry, which reruns authenticate; success sets
 * DialogResult to OK so the caller can read the public fields.
 */
using Accelerator.Pages.PageControls;
using Accelerator.Registry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MELMETIX.SSIS.CustomTasks.CommonGoogleAnalytics;

namespace Accelerator.Pages.UIForms
{
    public partial class GoogleAnalyticsConnectForm : Form
    {
        /// <summary>
        /// Each step assigns the object returned by the service call here instead of changing the
        /// old one.
        /// </summary>
        public OauthConnection googleConnection = new OauthConnection();
        /// <summary>
        /// Filled by ShowAccounts and read by the caller after an OK result.
        /// </summary>
        public List<Account> googleAccounts = new List<Account>();

        public GoogleAnalyticsConnectForm()
        {
            InitializeComponent();
            this.Font = UIRegistry.MainFont;

            Text = Translator.TranslateUI("googleConnectHeading");

            redHeadingDescription1.HeadingText = Translator.TranslateUI("googleConnectDescription");
            buttonRetry.Text = Translator.TranslateUI("retry");
            buttonCancel.Text = Translator.TranslateUI("cancel");

            // Setup browser
            browser.Left = 25;
            // Keeps 25-pixel side margins, so the fixed 641-pixel outer width gives a 591-pixel
            // browser. The height leaves 50 pixels above the button panel for the message box:
            // panel top 494, heading bottom 32 plus 25 gives top 57, so height is 494 - 50 - 57 =
            // 387.
            browser.Width = this.Width - 50;
            browser.Top = redHeadingDescription1.Bottom + 25;
            browser.Height = bottomButtonPanel1.Top - 50 - browser.Top;

            // The refresh call or the first navigation starts once the dialog is shown.
            Shown += (sender, e) => authenticate();
        }
        private void buttonRetry_Click(object sender, EventArgs e)
        {
            // Retry is enabled only after a failure; rerunning authenticate takes the refresh path
            // whenever a refresh token is set.
            authenticate();
        }
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.Cancel;
        }

        private bool validateConnection()
        {
            return true;
        }




        // Confirm and extract authCode
        private void GetTitle(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Runs on every completed page load; the title is lowercased only for the two marker
            // tests.
            var lowerTitle = ((WebBrowser)sender).DocumentTitle.ToLower();
            // After a successful client connection authentication, the code is passed back in the Title of the Text Browser. (How Silly is that!)
            // https://accounts.google.com/signin/oauth/consent?authuser=0
            if (lowerTitle.IndexOf("success code=") > -1)
            {
                browser.Visible = false;
                // extract the code from the string
                var authCode = browser.DocumentTitle.Replace("Success code=", "");
                var documentText = ((WebBrowser)sender).DocumentText;
                var start = documentText.IndexOf("id=\"code\"");
                start = documentText.IndexOf(authCode, start);
                var end = documentText.IndexOf('"', start);
                authCode = documentText.Substring(start, end-start);

                messageTextBox.Text = "User Authorized .. Processing";
                GetAuth(authCode);
            }
            if (lowerTitle.IndexOf("denied error=") > -1)
            {
                messageTextBox.Text = @"User Authorization denied";
                // Starts over with a fresh connection object before asking for authorization
                // again.
                googleConnection = new OauthConnection();
                authenticate();
            }
        }

        // Obtain authorization to connect to Goolgle
        public void authenticate()
        {
            // first looking for a saved refresh token
            if (!string.IsNullOrEmpty(googleConnection.state.RefreshToken))
            {
                messageTextBox.Text = @"Refreshing Authentication";
                try
                {
                    googleConnection.state.AccessToken = "";
                    // The refresh returns a new connection; service errors come back in its Error
                    // property, while thrown exceptions go to the catch below.
                    googleConnection = OauthConnection.ConnectionRefresh(googleConnection);
                    if (googleConnection.Error != null)
                    {
                        buttonRetry.Enabled = true;
                        messageTextBox.Text = @"Error Renewing Authentication: " + googleConnection.Error.DisplayMessage;
                    }
                    else
                    {
                        messageTextBox.Text = @"Authentication Acquired";
                        ShowAccounts(googleConnection);
                    }
                }
                catch (Exception e)
                {
                    buttonRetry.Enabled = true;
                    messageTextBox.Text = @"AcquireConnection Failed: " + e.Message;
                }
            }
            else // normal dialog
            {
                messageTextBox.Text = @"Waiting for User Authentication";
                // Loading authURI raises DocumentCompleted, which carries the flow on in GetTitle.
                googleConnection = OauthConnection.RequestAuth();
                browser.Url = googleConnection.authURI;
            }
        }

        // Method to fetch Auth Code from Google that was generated on user connection in browser
        public void GetAuth(string AuthCode)
        {
            messageTextBox.Text = @"Processing User Authentication";
            // put the mouse cursor into the wait mode
            Cursor.Current = Cursors.WaitCursor;

            // Because the response is no longer immediate, it can't be done in the same service call so we enter a short wait period
            System.Threading.Thread.Sleep(10000);

            // Make call to converge the user Auth code into a Google access token for control/integreation request
            googleConnection = OauthConnection.ProcessUserAuthorization(googleConnection, AuthCode);

            //revert cursor back from wait mode
            Cursor.Current = Cursors.Default;
            if (googleConnection.Error != null)
            {
                // Retry will rerun authenticate with the connection returned here.
                buttonRetry.Enabled = true;
                messageTextBox.Text = @"Error ProcessUserAuthorization" + googleConnection.Error.DisplayMessage;

            }
            else
            {
                ShowAccounts(googleConnection);
            }
        }

        // Fetch the Connection to Google Analytics Accounts avaialble to the User in Google Account
        public void ShowAccounts(OauthConnection connection)
        {
            // Cleared first, so a failed call never leaves accounts from an earlier attempt.
            googleAccounts = new List<Account>();
            try
            {
                messageTextBox.Text = @"Requesting User Account list";

                //Get the Accounts from Google
                Cursor.Current = Cursors.WaitCursor;
                // Service errors arrive inside the first returned account rather than being
                // thrown. An empty list makes First throw, which the catch handles.
                googleAccounts = Account.GetAccounts(connection);

                // Check if there was an error in the call
                if (googleAccounts.First().RequestErrorFromGoogle != null)
                {
                    buttonRetry.Enabled = true;
                    // This reason gets a fuller explanation; any other reason shows the service's
                    // own message.
                    if (googleAccounts.First().RequestErrorFromGoogle.ErrorReason == "insufficientPermissions")
                    {
                        messageTextBox.Text = @"The current authenticated user does not have access to any Google analytics accounts. Check Google analytics to ensure that this user has access to the desired account(s) or use a different Google Analytics Account.";
                    }
                    else
                    {
                        messageTextBox.Text = googleAccounts.First().RequestErrorFromGoogle.DisplayMessage;
                    }
                }
                else
                {
                    messageTextBox.Text = @"Accounts Loaded";
                    // This is the only path that closes the dialog with OK.
                    DialogResult = DialogResult.OK;
                }
                Cursor.Current = Cursors.Default;
            }
            catch (Exception e)
            {
                buttonRetry.Enabled = true;
                messageTextBox.Text = @"Error Loading Accounts:" + e.Message;
            }
        }
    }
}
