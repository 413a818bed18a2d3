/*
 * Reads a device's information through its device configuration SOAP service and maps the answer's
 * XML. SetupService must run first: it builds the proxy and fixes its URL from Device. After that,
 * each GetDeviceInformation call attaches a new security header and sends the request. The
 * response carries the information as an XML string. DeviceInformation and its nested classes
 * mirror that XML down to the names of the supported EIP browsers.
 */
namespace Obrefen.EIP.DeviceConfiguration {
    using System;
    using System.Xml.Serialization;
    
    /// <summary>
    /// Reads the device configuration service of the device (plain HTTP), signing every call with a
    /// UsernameToken password digest.
    /// </summary>
    public class DeviceConfigurationServiceHelper {
        private const string FMT_NOSSL_URL = "http://{0}/webservices/office/deviceconfiguration/1";
        private DeviceConfigurationService service;
        
        public string Device { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        
        public void SetupService() {
            service = new DeviceConfigurationService();
            service.Url = String.Format(FMT_NOSSL_URL, Device);
        }
        
        public DeviceInformationResponse GetDeviceInformation() {
            // A new header is built on every call so that each request carries its own nonce and
            // timestamp. If SetupService has not run, service is still null and this line throws
            // NullReferenceException.
            service.Security = XRXWSEHelper.SecurityHeader.Create(User, Password);
            return service.GetDeviceInformation(new GetDeviceInformationRequest());
        }
    }
    
    /// <summary>The device information as the service returns it: an XML document in a string.</summary>
    [XmlTypeAttribute(Namespace="http://www.obrefen.com/webservices/office/deviceconfiguration/1")]
    public class DeviceInformationResponse {
        public string Information;
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://schemas.obrefen.com/office/cui/deviceinformation/1")]
    [XmlRootAttribute(Namespace="http://schemas.obrefen.com/office/cui/deviceinformation/1", IsNullable=false)]
    public class DeviceInformation {
        public DeviceInformationEIP EIP;
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://schemas.obrefen.com/office/cui/deviceinformation/1")]
    public class DeviceInformationEIP {
        public DeviceInformationEIPBrowsers EIPBrowsers;
    }
    
    /// <remarks/>
    [XmlTypeAttribute(Namespace="http://schemas.obrefen.com/office/cui/deviceinformation/1")]
    public class DeviceInformationEIPBrowsers {
        /// <summary>
        /// Each supported browser is written as a Browser child element inside
        /// EIPBrowsersSupported.
        /// </summary>
        [XmlArrayItemAttribute("Browser", IsNullable=false)]
        public string[] EIPBrowsersSupported;
    }
}
