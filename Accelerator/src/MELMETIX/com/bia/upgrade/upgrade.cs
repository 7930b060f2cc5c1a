using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Accelerator.melmetix.com.bia.upgrade {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3056.0")]
    public delegate void GetDownloadInfoCompletedEventHandler(object sender, GetDownloadInfoCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3056.0")]
    public delegate void GetUpdateInfoCompletedEventHandler(object sender, GetUpdateInfoCompletedEventArgs e);
}
