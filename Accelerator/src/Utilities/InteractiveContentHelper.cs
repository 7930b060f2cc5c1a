/*
 * Opens help addresses fetched from an interactive web service in the default browser, keyed by
 * the constants declared here. Each request also carries the license code and log GUID from the
 * license manager. Failures appear as translated error boxes rather than exceptions.
 */
using System;
using System.Windows.Forms;
using Accelerator.InteractiveService;

namespace Accelerator.Utilities
{
    public class InteractiveContentHelper
    {
        /// <summary>
        /// Appends the version name with each listed year removed and the rest upper-cased, so
        /// abc2019 gives VideoLinkDimensionsABC. These values are fixed when the type is first
        /// used.
        /// </summary>
        public static readonly string DIMENSIONVIDEO = "VideoLinkDimensions" + GlobalsRegistry.VersionName.Replace("2005", "")
           .Replace("2008", "").Replace("2012", "").Replace("2014", "").Replace("2016", "").Replace("2017", "").Replace("2019", "").ToUpper();
        public static readonly string MEASURESVIDEO = "VideoLinkMeasures" + GlobalsRegistry.VersionName.Replace("2005", "")
              .Replace("2008", "").Replace("2012", "").Replace("2014", "").Replace("2016", "").Replace("2017", "").Replace("2019", "").ToUpper();
         
        public static readonly string DATASOURCESVIDEO = "VideoLinkDataSources" + GlobalsRegistry.VersionName.Replace("2005", "")
            .Replace("2008", "").Replace("2012", "").Replace("2014", "").Replace("2016", "").Replace("2017", "").Replace("2019", "").ToUpper();
		
        public static readonly string BASICTUTORIALVIDEO = "VideoLinkTutorial";
        public static readonly string BASICOTHERTUTORIALVIDEO = "VideoLinkOtherTutorial";

        public static void OpenInteractiveUrl(string key)
        {
            try
            {
                BIAInteractiveService interactiveService = new BIAInteractiveService();
                string licenseCode = BIALicenseManager.Instance.GetLicenseCode();
                string logGUID = BIALicenseManager.Instance.LogGUID;
                string returnValue = interactiveService.GetInteractiveValue(key, licenseCode, logGUID);
                Uri interactiveUri;
                // Only an absolute http or https address from the trimmed reply is launched; an
                // empty reply or any other scheme shows the error box.
                if (!string.IsNullOrEmpty(returnValue)
                    && Uri.TryCreate(returnValue.Trim(), UriKind.Absolute, out interactiveUri)
                    && (interactiveUri.Scheme == Uri.UriSchemeHttp || interactiveUri.Scheme == Uri.UriSchemeHttps))
                {
                    System.Diagnostics.Process.Start(interactiveUri.AbsoluteUri);
                }
                else
                {
                    string message = Translator.TranslateUI("errorOpeningUrl");
                    string heading = Translator.TranslateUI("error");
                    MessageBox.Show(message, heading);
                }
            }
            catch (Exception e)
            {
                // Service or launch exceptions show the same box with the exception text appended.
                string message = Translator.TranslateUI("errorOpeningUrl") + "\n\n" + e.Message;
                string heading = Translator.TranslateUI("error");
                MessageBox.Show(message, heading);
            }
        }

        /// <summary>
        /// Any exception, including an unreachable service, yields false.
        /// </summary>
        public static bool CanOpenInteractiveUrl(string key)
        {
            try
            {
                BIAInteractiveService interactiveService = new BIAInteractiveService();
                return interactiveService.CanOpenInteractiveValue(key);
            }
            catch
            {
                return false;
            }
        }
    }
}
