/*
 * A SOAP client for the support web service, with three synchronous operations. Each operation
 * passes its arguments to Invoke under the operation's name, and the client posts them to the Url
 * taken from settings in the constructor. Only UploadData returns a value. The two event-argument
 * classes carry only the exception, cancel flag and user state from AsyncCompletedEventArgs; they
 * hold no result.
 */
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;

namespace Accelerator.BIASupport
{
    /// <summary>SOAP client of the support web service; its address is the Accelerator_BIASupport_BIASupport setting</summary>
    [WebServiceBinding(Name = "BIASupportSoap", Namespace = BIASupport.ServiceNamespace)]
    public class BIASupport : SoapHttpClientProtocol
    {
        /// <summary>
        /// Each SOAP action is built from this value plus the operation name, and it is also the
        /// request and response namespace, so changing it changes all three.
        /// </summary>
        internal const string ServiceNamespace = "http://tempuri.org/";

        public BIASupport()
        {
            this.Url = global::Accelerator.Properties.Settings.Default.Accelerator_BIASupport_BIASupport;
        }

        [SoapDocumentMethod(ServiceNamespace + "LogLicense", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void LogLicense(string licenseCode, string logGuid)
        {
            // Invoke maps the object array to this method's parameters by position, so the array
            // must stay in the same order as the signature.
            this.Invoke("LogLicense", new object[] { licenseCode, logGuid });
        }

        [SoapDocumentMethod(ServiceNamespace + "LogCompletion", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void LogCompletion(string completionXml, string licenseCode, string logGuid)
        {
            this.Invoke("LogCompletion", new object[] { completionXml, licenseCode, logGuid });
        }

        [SoapDocumentMethod(ServiceNamespace + "UploadData", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode UploadData(XmlNode data, string licenseCode, string logGuid)
        {
            object[] results = this.Invoke("UploadData", new object[] { data, licenseCode, logGuid });
            // The first entry of the results array is the web method's return value, here the XML
            // node from the response.
            return (XmlNode)results[0];
        }
    }

    public class FindSolutionsCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal FindSolutionsCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    public class UploadDataCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal UploadDataCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }
}
