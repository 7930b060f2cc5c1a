/*
 * Reads, checks and writes the license XML kept in the server data directory, and requests demo
 * licenses from a web service. A single shared instance, built by the static constructor, holds
 * the last computed status and expiration date. UpdateLicenseStatus loads the file and runs
 * ValidateLicense. It then narrows a valid result by accepted license version, server file version
 * and expiry date, and produces a status plus a translated message. Every XPath comes from
 * GetLicenseNodeFormatString, whose choice depends on the server file version, so that setting
 * must be in place before any lookup. The download methods build a product id, call the service
 * and pass the returned node to WriteLicense.
 */
using System;
using System.IO;
using System.Xml;
using Accelerator.melmetix.com.license;
using Accelerator.MELMETIX_Settings;
using Accelerator.Registry;
using MELMETIX.Corelib;


namespace Accelerator.Utilities
{
    public class BIALicenseManager
    {
        /// <summary>
        /// Shared instance, created once by the static constructor; the private constructor keeps
        /// other code from making more.
        /// </summary>
        private static BIALicenseManager instance;

        /// <summary>
        /// Set only when UpdateLicenseStatus gets past the version checks; otherwise it keeps the
        /// value from an earlier call.
        /// </summary>
        DateTime expirationDate;

        /// <summary>
        /// Result of the latest UpdateLicenseStatus call; inside that method a local of the same
        /// name shadows this field until the final assignment.
        /// </summary>
        public LicenseStatus LicenseStatus;

        static BIALicenseManager()
        {
            instance = new BIALicenseManager();
        }

        private BIALicenseManager()
        {

        }

        public static BIALicenseManager Instance
        {
            get
            {
                return instance;
            }
        }

        private string logGuid = string.Empty;
        /// <summary>
        /// Creates a GUID string on first read and returns the same one afterwards. Any assignment
        /// clears the cached value without storing what was assigned, so the next read generates a
        /// new GUID.
        /// </summary>
        public string LogGUID
        {
            get
            {
                if(logGuid == string.Empty)
                {
                    logGuid = System.Guid.NewGuid().ToString();
                }
                return logGuid;
            }
            set
            {
                logGuid = string.Empty;
            }
        }

        /// <summary>
        /// Returns Invalid, Expired or Valid, sets Message to the matching translated text and
        /// stores the result in the LicenseStatus field. License.xml must exist in the data
        /// directory and parse, because load errors are not caught here. Each later check runs only
        /// while the status is still Valid, so the first failing check decides the message.
        /// </summary>
        public LicenseStatus UpdateLicenseStatus(out string Message)
        {
            // Starts as Invalid with the LicensePage1 message; only a passing ValidateLicense
            // lifts it to Valid.
            LicenseStatus LicenseStatus = LicenseStatus.Invalid;

            Message = Translator.TranslateUI("LicensePage1");
            DirectoryInfo DestinationRoot = MELMETIXSuiteSettings.Instance.ANTServerDataDirectory;
            XmlDocument LicenseDoc = new XmlDocument();
            LicenseDoc.Load(DestinationRoot.FullName + @"\License.xml");

            if (this.ValidateLicense(LicenseDoc))
            {
                LicenseStatus = LicenseStatus.Valid;
            }
            
            // The version element must be one of the listed years, or the status falls back to
            // Invalid. The leading slash makes the path absolute from the document root.
            if (LicenseStatus == LicenseStatus.Valid && int.Parse(XmlEx.Value(LicenseDoc, "/" + this.GetLicenseNodeFormatString() + "/version/text()")) != 2009 &&
                int.Parse(XmlEx.Value(LicenseDoc, "/" + this.GetLicenseNodeFormatString() + "/version/text()")) != 2010 &&
                int.Parse(XmlEx.Value(LicenseDoc, "/" + this.GetLicenseNodeFormatString() + "/version/text()")) != 2011 &&
                int.Parse(XmlEx.Value(LicenseDoc, "/" + this.GetLicenseNodeFormatString() + "/version/text()")) != 2013 &&
                int.Parse(XmlEx.Value(LicenseDoc, "/" + this.GetLicenseNodeFormatString() + "/version/text()")) != 2014 &&
                int.Parse(XmlEx.Value(LicenseDoc, "/" + this.GetLicenseNodeFormatString() + "/version/text()")) != 2015 &&
                int.Parse(XmlEx.Value(LicenseDoc, "/" + this.GetLicenseNodeFormatString() + "/version/text()")) != 2017 &&
                int.Parse(XmlEx.Value(LicenseDoc, "/" + this.GetLicenseNodeFormatString() + "/version/text()")) != 2018 &&
                int.Parse(XmlEx.Value(LicenseDoc, "/" + this.GetLicenseNodeFormatString() + "/version/text()")) != 2019 &&
                int.Parse(XmlEx.Value(LicenseDoc, "/" + this.GetLicenseNodeFormatString() + "/version/text()")) != 2019 &&
                int.Parse(XmlEx.Value(LicenseDoc, "/" + this.GetLicenseNodeFormatString() + "/version/text()")) != 2021 
                )
            {
                LicenseStatus = LicenseStatus.Invalid;
                Message = Translator.TranslateUI("LicensePage1");
            }
            try
            {
                // A version minus 2000 that is below the server file version is rejected. For
                // example, version 2019 gives 19, which is less than a file version of "21", so
                // the status becomes Invalid. A parse failure in this block is swallowed and
                // leaves the status unchanged.
                if (LicenseStatus == LicenseStatus.Valid &&
                    int.Parse(XmlEx.Value(LicenseDoc, "/" + this.GetLicenseNodeFormatString() + "/version/text()")) - 2000 < int.Parse(GlobalsRegistry.Instance.AntserverFileVersion))
                {
                    LicenseStatus = LicenseStatus.Invalid;
                    Message = Translator.TranslateUI("LicensePage1");
                }
            }
            catch
            {
            }

            if (LicenseStatus == LicenseStatus.Valid)
            {
                // Read by fixed positions, so the text must be shaped like yyyy-MM-dd. Characters
                // 0–3 give the year, 5–6 the month and 8–9 the day; the separators are not
                // checked.
                string ExpirationDate = XmlEx.Value(LicenseDoc, "/" + this.GetLicenseNodeFormatString() +
                    "/expirationdate/text()");
                this.expirationDate =
                    new DateTime(int.Parse(ExpirationDate.Substring(0, 4)),
                    int.Parse(ExpirationDate.Substring(5, 2)),
                    int.Parse(ExpirationDate.Substring(8, 2)));
                // A license expiring today stays Valid; only a strictly earlier date gives
                // Expired.
                if (this.expirationDate < DateTime.Today)
                {
                    LicenseStatus = LicenseStatus.Expired;
                    Message = string.Format(Translator.TranslateUI("LicensePage3"), this.expirationDate.ToLongDateString());
                }
            }

            if (LicenseStatus == LicenseStatus.Valid)
            {
                GlobalsRegistry.LicenseKey = XmlEx.Value(LicenseDoc, "/" + GetLicenseNodeFormatString() + "/serialnumber/text()");
                // An expiration equal to this fixed value selects a message that shows the serial
                // number instead of the date.
                if (this.expirationDate != new DateTime(3000, 1, 1))
                {
                    Message =
                         string.Format(
                         Translator.TranslateUI("LicensePage2"), this.expirationDate.ToLongDateString());
                }
                else
                {
                    Message = string.Format(Translator.TranslateUI("LicensePage13"), GlobalsRegistry.LicenseKey);
                }
            }

            this.LicenseStatus = LicenseStatus;
            return LicenseStatus;
        }

        /// <summary>
        /// Deep-copies the node into a fresh document so that the relative XPath in the private
        /// overload resolves from the document root. The node passed in should therefore be the
        /// license element itself.
        /// </summary>
        public bool ValidateLicense(XmlNode licenseNode)
        {
            XmlDocument Document = new XmlDocument();
            Document.AppendChild(Document.ImportNode(licenseNode, true));
            return ValidateLicense(Document);
        }

        /// <summary>
        /// Returns true without reading the document when the platform-independent version name
        /// equals biacdk2, ignoring case. Otherwise the license needs an options group named after
        /// the business areas product id, and on the InMemory platform also an INMEMORY option.
        /// </summary>
        private bool ValidateLicense(XmlDocument licenseDocument)
        {
            bool returnvalue = false;
            if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacdk2", true) == 0)
            {
                returnvalue = true;
            }
            else
            {
                returnvalue = licenseDocument.SelectSingleNode(this.GetLicenseNodeFormatString() + "/options/group[@name=\"" +
                                GlobalsRegistry.Instance.BusinessAreasProductId + "\"]") != null;
                if (returnvalue && AcceleratorRegistry.Instance.PlatformName == "InMemory")
                {
                    returnvalue = licenseDocument.SelectSingleNode(this.GetLicenseNodeFormatString() + "/options/option[@name=\"INMEMORY\"]") != null;
                }
            }
            return returnvalue;
        }

        /// <summary>
        /// Returns the serial number text. It returns the literal NONE when the data directory is
        /// unset, the file is missing or the serialnumber element is absent.
        /// </summary>
        public string GetLicenseCode()
        {
            string licenseCode = "NONE";
            if (MELMETIXSuiteSettings.Instance.ANTServerDataDirectory != null)
            {
                string licenseFile = Path.Combine(MELMETIXSuiteSettings.Instance.ANTServerDataDirectory.FullName, "License.xml");
                if (File.Exists(licenseFile))
                {
                    XmlDocument licensePage = new XmlDocument();
                    licensePage.Load(licenseFile);
                    XmlNode licenseKeyNode = licensePage.SelectSingleNode(GetLicenseNodeFormatString() + "/serialnumber");
                    if (licenseKeyNode != null)
                    {
                        licenseCode = licenseKeyNode.InnerText;
                    }
                }
            }
            return licenseCode;
        }

        /// <summary>
        /// File versions 13, 14, 15, 17, 18, 19 and 21 read licenseversion 3, and 11 reads
        /// licenseversion 2. Any other value, including null, uses the unversioned path. The result
        /// is relative, and callers needing an absolute path prepend a slash.
        /// </summary>
        public string GetLicenseNodeFormatString()
        {
            if (GlobalsRegistry.Instance.AntserverFileVersion == "13"
                || GlobalsRegistry.Instance.AntserverFileVersion == "14"
                || GlobalsRegistry.Instance.AntserverFileVersion == "15"
                || GlobalsRegistry.Instance.AntserverFileVersion == "17"
                || GlobalsRegistry.Instance.AntserverFileVersion == "18"
                || GlobalsRegistry.Instance.AntserverFileVersion == "19"
                || GlobalsRegistry.Instance.AntserverFileVersion == "21")
            {
                return "license/licenseversion[@number=\"3\"]/signed-block";
            }
            else
            if (GlobalsRegistry.Instance.AntserverFileVersion == "11")
            {
                return "license/licenseversion[@number=\"2\"]/signed-block";
            }
            else
            {
                return "license/signed-block";
            }
        }

        /// <summary>
        /// Returns an empty ErrorObject on success. It returns LicensePage5 plus the exception text
        /// when the request throws or returns nothing, and LicensePage7 when saving fails.
        /// </summary>
        public ErrorObject DownloadDemoLicense(string firstName, string lastName, string company, string email)
        {
            ErrorObject eo = new ErrorObject();
            XmlNode tmpNode = null;
            License licService = new License();
            try
            {
                // Majors 21, 19, 18, 17, 15 and 14 append their year. Other majors go by build
                // number: below 5711 gives 2011, 5711 to 5797 gives 2013, and 5798 or more gives
                // 2013v3. For example, version name abc with major 14 on InMemory yields
                // ABC2014INMEM.
                string productId = GlobalsRegistry.PlatformIndependentVersionName.ToUpper();
                if (MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion == 21)
                {
                    productId += "2021";
                }
                else if (MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion == 19)
                {
                    productId += "2019";
                }
                else if (MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion == 18)
                {
                    productId += "2018";
                }
                else if (MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion == 17)
                {
                    productId += "2017";
                }
                else if (MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion == 15)
                {
                    productId += "2015";
                }
                else if (MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion == 14)
                {
                    productId += "2014";
                }
                else if (MELMETIXSuiteSettings.Instance.MELMETIXBuildNumber < 5711)
                {
                    productId += "2011";
                }
                else if (MELMETIXSuiteSettings.Instance.MELMETIXBuildNumber >= 5711 && MELMETIXSuiteSettings.Instance.MELMETIXBuildNumber < 5798)
                {
                    productId += "2013";
                }
                else
                {
                    productId += "2013v3";
                }
                if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
                {
                    productId += "INMEM";
                }
                // Formatted as Major.Minor.0.Build, so 5, 2 and build 310 give 5.2.0.310.
                string productVersion = GlobalsRegistry.Major.ToString() + '.' + GlobalsRegistry.Minor.ToString() + ".0." + GlobalsRegistry.Build.ToString();
                tmpNode = licService.GetNewDemoLicense(productId, company, firstName, lastName, email, productVersion);
                if (tmpNode == null)
                {
                    // Routes an empty reply through the same catch and message as a service
                    // failure.
                    throw new Exception("Invalid License");
                }
            }
            catch (Exception e)
            {
                return new ErrorObject(Translator.TranslateUI("LicensePage5") + "\n\n" + e.Message);
            }
            if (!this.WriteLicense(tmpNode))
            {
                return new ErrorObject(Translator.TranslateUI("LicensePage7"));
            }

            return eo;
        }

        /// <summary>
        /// Same product id rules and result handling as DownloadDemoLicense, but the service call
        /// also receives the country.
        /// </summary>
        public ErrorObject DownloadDemoLicenseWithCountry(string firstName, string lastName, string company, string email, string country)
        {
            ErrorObject eo = new ErrorObject();
            XmlNode tmpNode = null;
            License licService = new License();
            try
            {
                string productId = GlobalsRegistry.PlatformIndependentVersionName.ToUpper();
                if (MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion == 21)
                {
                    productId += "2021";
                }
                else if (MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion == 19)
                {
                    productId += "2019";
                }
                else if (MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion == 18)
                {
                    productId += "2018";
                }
                else if (MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion == 17)
                {
                    productId += "2017";
                }
                else if (MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion == 15)
                {
                    productId += "2015";
                }
                else if (MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion == 14)
                {
                    productId += "2014";
                }
                else if (MELMETIXSuiteSettings.Instance.MELMETIXBuildNumber < 5711)
                {
                    productId += "2011";
                }
                else if (MELMETIXSuiteSettings.Instance.MELMETIXBuildNumber >= 5711 && MELMETIXSuiteSettings.Instance.MELMETIXBuildNumber < 5798)
                {
                    productId += "2013";
                }
                else
                {
                    productId += "2013v3";
                }
                if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
                {
                    productId += "INMEM";
                }
                string productVersion = GlobalsRegistry.Major.ToString() + '.' + GlobalsRegistry.Minor.ToString() + ".0." + GlobalsRegistry.Build.ToString();
                tmpNode = licService.DownloadDemoLicense(productId, company, firstName, lastName, email, productVersion, country);
                if (tmpNode == null)
                {
                    throw new Exception("Invalid License");
                }
            }
            catch (Exception e)
            {
                return new ErrorObject(Translator.TranslateUI("LicensePage5") + "\n\n" + e.Message);
            }
            if (!this.WriteLicense(tmpNode))
            {
                return new ErrorObject(Translator.TranslateUI("LicensePage7"));
            }

            return eo;
        }

        /// <summary>
        /// Accepts only a node named license. It removes key children from the caller's own node,
        /// then writes a deep copy with a utf-8 declaration to license.xml in the data directory.
        /// Returns false for any other node name or when any step throws.
        /// </summary>
        public bool WriteLicense(XmlNode Node)
        {
            bool returnvalue = Node.Name == "license";
            if (returnvalue)
            {
                try
                {
                    //Remove all previus license keys
                    foreach (XmlNode n in Node.SelectNodes("key"))
                    {
                        Node.RemoveChild(n);
                    }

                    XmlDocument Doc = new XmlDocument();

                    XmlProcessingInstruction PI = Doc.CreateProcessingInstruction("xml", @"version=""1.0"" encoding=""utf-8""");
                    Doc.AppendChild(PI);
                    XmlNode newNode = Doc.ImportNode(Node, true);
                    Doc.AppendChild(newNode);
                    DirectoryInfo DestinationRoot = MELMETIXSuiteSettings.Instance.ANTServerDataDirectory;
                    Doc.Save(DestinationRoot.FullName + "\\license.xml");
                }
                catch (Exception)
                {
                    returnvalue = false;
                }

            }

            return returnvalue;
        }
    }
}
