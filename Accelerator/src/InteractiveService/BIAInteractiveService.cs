/*
 * Calls the interactive content web service with synchronous SOAP requests. The constructor points
 * the client at the configured address. Each public method packs its arguments into an object
 * array, hands it to the base class's Invoke and casts the first returned element to its result
 * type. The two event argument classes only pass an exception, a cancel flag and a user state to
 * their base.
 */
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace Accelerator.InteractiveService
{
    /// <summary>SOAP client of the interactive content (links) web service; its address is the Accelerator_InteractiveService_BIAInteractiveService setting</summary>
    [WebServiceBinding(Name = "BIAInteractiveServiceSoap", Namespace = BIAInteractiveService.ServiceNamespace)]
    public class BIAInteractiveService : SoapHttpClientProtocol
    {
        /// <summary>
        /// This is a const so the binding attribute can use it; it also prefixes every SOAPAction,
        /// so it must match the server's namespace.
        /// </summary>
        internal const string ServiceNamespace = "http://tempuri.org/";

        public BIAInteractiveService()
        {
            // The address is read from settings on each construction; setting Url afterwards
            // overrides it for this instance.
            this.Url = global::Accelerator.Properties.Settings.Default.Accelerator_InteractiveService_BIAInteractiveService;
        }

        [SoapDocumentMethod(ServiceNamespace + "GetInteractiveValue", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetInteractiveValue(string key, string licenseCode, string logGuid)
        {
            // Invoke finds this method's serialization settings by name and pairs the array with
            // its parameters by position, so the order must follow the signature.
            object[] results = this.Invoke("GetInteractiveValue", new object[] { key, licenseCode, logGuid });
            return (string)results[0];
        }

        [SoapDocumentMethod(ServiceNamespace + "CanOpenInteractiveValue", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool CanOpenInteractiveValue(string key)
        {
            // Only the key is sent, without the licence code and log identifier that
            // GetInteractiveValue passes.
            object[] results = this.Invoke("CanOpenInteractiveValue", new object[] { key });
            return (bool)results[0];
        }
    }

    public class CanOpenInteractiveValueCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal CanOpenInteractiveValueCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    public class GetInteractiveValueCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetInteractiveValueCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }
}
