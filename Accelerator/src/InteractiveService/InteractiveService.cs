using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Accelerator.InteractiveService {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3056.0")]
    public delegate void CanOpenInteractiveValueCompletedEventHandler(object sender, CanOpenInteractiveValueCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3056.0")]
    public delegate void GetInteractiveValueCompletedEventHandler(object sender, GetInteractiveValueCompletedEventArgs e);
}
