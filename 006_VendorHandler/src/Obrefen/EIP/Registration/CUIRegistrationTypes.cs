/*
 * Holds the XML shapes of the device's CUI registration service in two layers. The first layer is
 * plain XmlSerializer types for body content: the Registration record and the put, update, delete,
 * get and list requests. The second layer is unwrapped message contracts (the classes ending in 1,
 * and PutWebletRequest), each of which places one such body as the only element of a SOAP body.
 * Update and delete carry a checksum next to the entry or name, matching the checksum that
 * ListRegistrationsResponseElement reports for each entry.
 */
namespace Obrefen.EIP.Registration {
    using System;
    using System.Xml.Serialization;
    
    // Data and message types of the CUIRegistration service, written from their callers: only the
    // members the code uses. The WS-Security header is added by XRXWSEHelper.PasswordDigestBehavior,
    // so the Security members of the messages are not part of the message. The body members also name
    // their namespace in an XmlElement attribute: Mono's WCF takes it from there only, not from
    // MessageBodyMember (on .NET both say the same).
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class Registration {
        public string Name;
        public string Description;
        public string VendorName;
        public string Url;
        public string SmallIconUrl;
        public string ToolsIconUrl;
        public string DescriptionUrl;
        public bool IsDisabled;
        public bool AllowSoftKeypad;
        /// <summary>
        /// This follows the XmlSerializer Specified pattern. AllowSoftKeypad is written only while
        /// this flag is true, so leaving it false omits the element instead of sending false.
        /// </summary>
        [XmlIgnoreAttribute()]
        public bool AllowSoftKeypadSpecified;
        public string[] Uses;
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class PutRegistrationRequest {
        /// <summary>
        /// XmlSerializer uses the field names as element names, so lowercase names such as entry,
        /// checksum and name must keep their exact case.
        /// </summary>
        public Registration entry;
        public string BrowserType;
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class UpdateRegistrationRequest {
        public Registration entry;
        /// <summary>
        /// checksum is an int, so it is always written, and it is 0 when the caller never set it.
        /// </summary>
        public int checksum;
        public string BrowserType;
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class DeleteRegistrationRequest {
        /// <summary>
        /// Deletion names the entry only by its name and checksum, not by a full Registration.
        /// </summary>
        public string name;
        public int checksum;
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class GetRegistrationRequest {
        public string name;
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class GetRegistrationResponse {
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class ListRegistrationsRequest {
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class ListRegistrationsResponseElement {
        /// <summary>
        /// One entry of a listing: its name and the checksum that a later update or delete sends
        /// back.
        /// </summary>
        public string name;
        public int checksum;
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class GetInterfaceVersionRequest {
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class InterfaceVersion {
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class ChecksumResponse {
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class VoidResponse {
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class PutWebletRequestType {
        /// <summary>
        /// XmlSerializer writes a byte array as base64Binary text.
        /// </summary>
        public byte[] WebletFile;
    }
    
    /// <remarks/>
    public class SecurityHeaderType {
    }
    
    /// <remarks/>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class PutRegistrationRequest1 {
        public SecurityHeaderType Security;
        /// <summary>
        /// With IsWrapped=false this element sits directly in the SOAP body, with no wrapper named
        /// after the contract. Order=0 makes it the first and only body part.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1", Order=0)]
        [XmlElementAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
        public PutRegistrationRequest PutRegistrationRequest;
    }
    
    /// <remarks/>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UpdateRegistrationRequest1 {
        public SecurityHeaderType Security;
        /// <summary>
        /// Same layout as PutRegistrationRequest1, with the update request as the single body
        /// element.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1", Order=0)]
        [XmlElementAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
        public UpdateRegistrationRequest UpdateRegistrationRequest;
    }
    
    /// <remarks/>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DeleteRegistrationRequest1 {
        public SecurityHeaderType Security;
        /// <summary>
        /// Same layout as PutRegistrationRequest1, with the delete request as the single body
        /// element.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1", Order=0)]
        [XmlElementAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
        public DeleteRegistrationRequest DeleteRegistrationRequest;
    }
    
    /// <remarks/>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class PutWebletRequest {
        public SecurityHeaderType Security;
        /// <summary>
        /// Name fixes the body element name as PutWebletRequest. The field is called
        /// PutWebletRequest1 because C# forbids a member named like its enclosing class.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PutWebletRequest", Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1", Order=0)]
        [XmlElementAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1")]
        public PutWebletRequestType PutWebletRequest1;
    }
}
