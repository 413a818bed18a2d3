namespace Obrefen.EIP.DeviceConfiguration {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    // The proxy of the device configuration service: only the operation the code calls. The WS-Security
    // header (WSE3 is not to be had) is an XRXWSEHelper.SecurityHeader, made afresh for every call.
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="DeviceConfigurationBinding", Namespace="http://www.obrefen.com/webservices/office/deviceconfiguration/1")]
    public partial class DeviceConfigurationService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public XRXWSEHelper.SecurityHeader Security;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Security")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://xml.namespaces.obrefen.com/enterprise/DeviceConfiguration/1/GetDeviceInformation", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetDeviceInformationResponse", Namespace="http://www.obrefen.com/webservices/office/deviceconfiguration/1")]
        public DeviceInformationResponse GetDeviceInformation([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.obrefen.com/webservices/office/deviceconfiguration/1")] GetDeviceInformationRequest GetDeviceInformationRequest) {
            object[] results = this.Invoke("GetDeviceInformation", new object[] {
                        GetDeviceInformationRequest});
            return ((DeviceInformationResponse)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obrefen.com/webservices/office/deviceconfiguration/1")]
    public partial class GetDeviceInformationRequest {
    }
    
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
