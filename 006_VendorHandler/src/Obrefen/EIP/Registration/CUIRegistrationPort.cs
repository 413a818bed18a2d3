namespace Obrefen.EIP.Registration {
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [ServiceContractAttribute(Namespace="http://www.obrefen.com/webservices/office/cuiregistration/1", ConfigurationName="CUIRegistrationPort")]
    public interface CUIRegistrationPort {
        
        [OperationContractAttribute(Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/GetInterfaceVersion", ReplyAction="*")]
        [XmlSerializerFormatAttribute()]
        InterfaceVersionResponse GetInterfaceVersion(GetInterfaceVersionRequest1 request);
        
        [OperationContractAttribute(Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutRegistration", ReplyAction="*")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.InvalidArgumentException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutRegistration", Name="InvalidArgumentException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.RegistrationExistsException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutRegistration", Name="RegistrationExistsException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.RegistryFullException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutRegistration", Name="RegistryFullException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.UnsupportedArgumentException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutRegistration", Name="UnsupportedArgumentException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.BrowserNotSupportedException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutRegistration", Name="BrowserNotSupportedException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.FailedAuthentication), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutRegistration", Name="FailedAuthentication")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.FailedNoAuthenticationProvided), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutRegistration", Name="FailedNoAuthenticationProvided")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.IPLockoutException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutRegistration", Name="IPLockoutException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.InternalServerError), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutRegistration", Name="InternalServerError")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.AllowSoftKeypadValueError), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutRegistration", Name="AllowSoftKeypadValueError")]
        [XmlSerializerFormatAttribute()]
        ChecksumResponse1 PutRegistration(PutRegistrationRequest1 request);
        
        [OperationContractAttribute(Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/DeleteRegistration", ReplyAction="*")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.RegistrationNotFoundException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/DeleteRegistration", Name="RegistrationNotFoundException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.InvalidArgumentException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/DeleteRegistration", Name="InvalidArgumentException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.InvalidChecksumException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/DeleteRegistration", Name="InvalidChecksumException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.InvalidStateException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/DeleteRegistration", Name="InvalidStateException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.FailedAuthentication), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/DeleteRegistration", Name="FailedAuthentication")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.FailedNoAuthenticationProvided), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/DeleteRegistration", Name="FailedNoAuthenticationProvided")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.IPLockoutException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/DeleteRegistration", Name="IPLockoutException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.InternalServerError), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/DeleteRegistration", Name="InternalServerError")]
        [XmlSerializerFormatAttribute()]
        VoidResponse1 DeleteRegistration(DeleteRegistrationRequest1 request);
        
        [OperationContractAttribute(Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/UpdateRegistration", ReplyAction="*")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.RegistrationNotFoundException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/UpdateRegistration", Name="RegistrationNotFoundException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.InvalidChecksumException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/UpdateRegistration", Name="InvalidChecksumException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.InvalidStateException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/UpdateRegistration", Name="InvalidStateException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.InvalidArgumentException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/UpdateRegistration", Name="InvalidArgumentException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.UnsupportedArgumentException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/UpdateRegistration", Name="UnsupportedArgumentException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.BrowserNotSupportedException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/UpdateRegistration", Name="BrowserNotSupportedException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.FailedAuthentication), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/UpdateRegistration", Name="FailedAuthentication")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.FailedNoAuthenticationProvided), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/UpdateRegistration", Name="FailedNoAuthenticationProvided")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.IPLockoutException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/UpdateRegistration", Name="IPLockoutException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.InternalServerError), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/UpdateRegistration", Name="InternalServerError")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.AllowSoftKeypadValueError), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/UpdateRegistration", Name="AllowSoftKeypadValueError")]
        [XmlSerializerFormatAttribute()]
        UpdateChecksumResponse UpdateRegistration(UpdateRegistrationRequest1 request);
        
        [OperationContractAttribute(Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/GetRegistration", ReplyAction="*")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.RegistrationNotFoundException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/GetRegistration", Name="RegistrationNotFoundException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.InternalServerError), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/GetRegistration", Name="InternalServerError")]
        [XmlSerializerFormatAttribute()]
        GetRegistrationResponse1 GetRegistration(GetRegistrationRequest1 request);
        
        [OperationContractAttribute(Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/ListRegistrations", ReplyAction="*")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.InternalServerError), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/ListRegistrations", Name="InternalServerError")]
        [XmlSerializerFormatAttribute()]
        ListRegistrationsResponse ListRegistrations(ListRegistrationsRequest1 request);
        
        [OperationContractAttribute(Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutWeblet", ReplyAction="*")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.RegistryFullException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutWeblet", Name="RegistryFullException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.WebletModificationDisabledException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutWeblet", Name="WebletModificationDisabledException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.FailedAuthentication), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutWeblet", Name="FailedAuthentication")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.FailedNoAuthenticationProvided), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutWeblet", Name="FailedNoAuthenticationProvided")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.IPLockoutException), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutWeblet", Name="IPLockoutException")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.InternalServerError), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutWeblet", Name="InternalServerError")]
        [FaultContractAttribute(typeof(Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1.RequestMustBeMTOM), Action="http://xml.namespaces.obrefen.com/enterprise/CUIRegistration/1/PutWeblet", Name="RequestMustBeMTOM")]
        [XmlSerializerFormatAttribute()]
        PutWebletResponse PutWeblet(PutWebletRequest request);
    }
}
