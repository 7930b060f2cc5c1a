/*
 * Requests licences from the licence web service with synchronous SOAP calls. One method fetches a
 * licence by key. Two ask for a demo licence from the same customer details, and the download
 * variant also sends a country. Each method passes its arguments positionally to Invoke and
 * returns the reply as an XmlNode, leaving the parsing to the caller. The event argument classes
 * only hand an exception, a cancel flag and a user state to AsyncCompletedEventArgs and add no
 * members of their own.
 */
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;

namespace Accelerator.melmetix.com.license
{
    /// <summary>SOAP client of the licence web service; its address is the licence service setting of Properties/Settings</summary>
    [WebServiceBinding(Name = "LicenseSoap", Namespace = License.ServiceNamespace)]
    public class License : SoapHttpClientProtocol
    {
        /// <summary>
        /// This namespace is used by the binding attribute and prefixed to every SOAPAction, so it
        /// must be a const and must equal the server's namespace.
        /// </summary>
        internal const string ServiceNamespace = "http://tempuri.org/";

        public License()
        {
            // The address is read from settings when the client is constructed; setting Url
            // afterwards overrides it for this instance only.
            this.Url = global::Accelerator.Properties.Settings.Default.Accelerator_targitlicense_License;
        }

        [SoapDocumentMethod(ServiceNamespace + "GetLicense", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetLicense(string licenseKey)
        {
            // This returns whatever node the service puts in its response; a fault from the
            // service surfaces as a SoapException from Invoke rather than as a returned value.
            object[] results = this.Invoke("GetLicense", new object[] { licenseKey });
            return (XmlNode)results[0];
        }

        [SoapDocumentMethod(ServiceNamespace + "GetNewDemoLicense", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetNewDemoLicense(string productId, string company, string firstName, string lastName, string email, string productVersion)
        {
            // The six values must stay in the order of the parameter list, because Invoke pairs
            // them with the parameters by position.
            object[] results = this.Invoke("GetNewDemoLicense", new object[] { productId, company, firstName, lastName, email, productVersion });
            return (XmlNode)results[0];
        }

        /// <summary>
        /// The SOAPAction becomes the namespace followed by DownloadDemoLicense. Wrapped puts the
        /// seven arguments as children of one request element, and Literal writes them as plain XML
        /// without SOAP encoding.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "DownloadDemoLicense", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode DownloadDemoLicense(string productId, string company, string firstName, string lastName, string email, string productVersion, string country)
        {
            // The country goes last, after productVersion, matching the seventh parameter that
            // GetNewDemoLicense lacks.
            object[] results = this.Invoke("DownloadDemoLicense", new object[] { productId, company, firstName, lastName, email, productVersion, country });
            return (XmlNode)results[0];
        }
    }

    public class DownloadDemoLicenseCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// The constructor is internal, so only code in this assembly can create these completion
        /// arguments.
        /// </summary>
        internal DownloadDemoLicenseCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    public class GetAnonymousAzureDemoLicenseCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Like the classes around it, this passes its three arguments straight to the base.
        /// </summary>
        internal GetAnonymousAzureDemoLicenseCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    public class GetAzureDemoLicenseCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetAzureDemoLicenseCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    public class GetAzureDemoLicenseWithCountryCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetAzureDemoLicenseWithCountryCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    public class GetDemoLicenseCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetDemoLicenseCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    public class GetDemoLicenseWithCountryCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetDemoLicenseWithCountryCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    public class GetLicenseCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetLicenseCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    public class GetNewDemoLicenseCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetNewDemoLicenseCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    public class GetUpdatedLicenseCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetUpdatedLicenseCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    public class GetUpdatedLicenseItemCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetUpdatedLicenseItemCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    public class IsLicenseValidCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal IsLicenseValidCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }
}
