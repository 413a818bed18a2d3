/*
 * Declares one empty data contract type for each fault detail of the registration service. The
 * types have no data members, so a detail deserializes to an empty object, and only its type tells
 * which error came back. Despite the Exception suffix on several names, none of these types
 * derives from System.Exception. They are detail payloads, carried for example as the T of
 * FaultException<T>, and cannot be thrown themselves.
 */
namespace Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1
{
    // Fault details named by the CUIRegistration contract; no member of them is read.
    [System.Runtime.Serialization.DataContract(Namespace = "http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class InvalidArgumentException { }

    /// <summary>
    /// The data contract name defaults to the class name. A class name together with this namespace
    /// must equal the fault detail element's name and namespace, so renaming a class or editing the
    /// namespace stops that detail from matching.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class RegistrationExistsException { }

    [System.Runtime.Serialization.DataContract(Namespace = "http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class RegistryFullException { }

    [System.Runtime.Serialization.DataContract(Namespace = "http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class BrowserNotSupportedException { }

    [System.Runtime.Serialization.DataContract(Namespace = "http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class FailedAuthentication { }

    [System.Runtime.Serialization.DataContract(Namespace = "http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class FailedNoAuthenticationProvided { }

    [System.Runtime.Serialization.DataContract(Namespace = "http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class IPLockoutException { }

    [System.Runtime.Serialization.DataContract(Namespace = "http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class InternalServerError { }

    [System.Runtime.Serialization.DataContract(Namespace = "http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class AllowSoftKeypadValueError { }

    [System.Runtime.Serialization.DataContract(Namespace = "http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class RegistrationNotFoundException { }

    [System.Runtime.Serialization.DataContract(Namespace = "http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class InvalidChecksumException { }

    [System.Runtime.Serialization.DataContract(Namespace = "http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class InvalidStateException { }

    [System.Runtime.Serialization.DataContract(Namespace = "http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class WebletModificationDisabledException { }

    [System.Runtime.Serialization.DataContract(Namespace = "http://www.obrefen.com/webservices/office/cuiregistration/1")]
    public class RequestMustBeMTOM { }
}
