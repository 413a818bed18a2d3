namespace Obrefen.EIP.DeviceConfiguration {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public delegate void GetAddressBookCompletedEventHandler(object sender, GetAddressBookCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public delegate void GetDeviceCapabilitiesCompletedEventHandler(object sender, GetDeviceCapabilitiesCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public delegate void GetDeviceInformationCompletedEventHandler(object sender, GetDeviceInformationCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public delegate void GetInterfaceVersionCompletedEventHandler(object sender, GetInterfaceVersionCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public delegate void GetWorkflowManagementStateCompletedEventHandler(object sender, GetWorkflowManagementStateCompletedEventArgs e);
    
    /// <remarks/>
    public partial class GetAddressBookCompletedEventArgs : System.EventArgs {
    }
    
    /// <remarks/>
    public partial class GetDeviceCapabilitiesCompletedEventArgs : System.EventArgs {
    }
    
    /// <remarks/>
    public partial class GetDeviceInformationCompletedEventArgs : System.EventArgs {
    }
    
    /// <remarks/>
    public partial class GetInterfaceVersionCompletedEventArgs : System.EventArgs {
    }
    
    /// <remarks/>
    public partial class GetWorkflowManagementStateCompletedEventArgs : System.EventArgs {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.obrefen.com/office/cui/deviceinformation/1")]
    public enum colorSpaceType {
        
        /// <remarks/>
        monochrome,
        
        /// <remarks/>
        color,
    }
}
