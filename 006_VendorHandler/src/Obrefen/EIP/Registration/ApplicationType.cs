namespace Obrefen.EIP.Registration {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public enum ApplicationType {
        
        /// <remarks/>
        xeSERVICE,
        
        /// <remarks/>
        xeACCOUNTING,
        
        /// <remarks/>
        xeAUTHORIZATION,
        
        /// <remarks/>
        xeAUTHENTICATION,
    }
}
