/*
 * Asks the update web service, over synchronous SOAP calls, about a newer version and about the
 * release log. Both methods send the same four strings in the same order and differ only in the
 * operation they call. Each returns the reply as a raw XmlNode that the caller must read. Invoke
 * throws when the request fails or the service answers with a fault.
 */
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;

namespace Accelerator.melmetix.com.bia.upgrade
{
    /// <summary>SOAP client of the update web service; its address is the Accelerator_melmetix_com_bia_upgrade_update setting</summary>
    [WebServiceBinding(Name = "UpdateSoap", Namespace = Update.ServiceNamespace)]
    public class Update : SoapHttpClientProtocol
    {
        /// <summary>
        /// Both the binding attribute and each SOAPAction use this namespace, so it has to be a
        /// const and has to match the server's.
        /// </summary>
        internal const string ServiceNamespace = "http://tempuri.org/";

        public Update()
        {
            // The address comes from settings, so pointing at another update server needs no code
            // change.
            this.Url = global::Accelerator.Properties.Settings.Default.Accelerator_melmetix_com_bia_upgrade_update;
        }

        /// <summary>Describes the newest version when it is newer than versionText, else null</summary>
        [SoapDocumentMethod(ServiceNamespace + "GetUpdateInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetUpdateInfo(string versionName, string language, string versionText, string logGuid)
        {
            // Invoke maps this array to the method's parameters by position, so the order here
            // must follow the signature.
            object[] results = this.Invoke("GetUpdateInfo", new object[] { versionName, language, versionText, logGuid });
            return (XmlNode)results[0];
        }

        /// <summary>The release log of the versions, or null</summary>
        [SoapDocumentMethod(ServiceNamespace + "GetDownloadInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetDownloadInfo(string versionName, string language, string versionText, string logGuid)
        {
            // These are the same arguments as in GetUpdateInfo; only the operation name, and with
            // it the SOAPAction, differs.
            object[] results = this.Invoke("GetDownloadInfo", new object[] { versionName, language, versionText, logGuid });
            return (XmlNode)results[0];
        }
    }

    public class GetDownloadInfoCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetDownloadInfoCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    public class GetUpdateInfoCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetUpdateInfoCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }
}
