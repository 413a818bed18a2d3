namespace Obrefen.EIP.DeviceConfiguration {
    using System;
    using System.Xml.Serialization;
    
    /// <summary>
    /// Reads the device configuration service of the device. Declared so far: the calls throw until
    /// the service client is written.
    /// </summary>
    public class DeviceConfigurationServiceHelper {
        public string Device { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        
        public void SetupService() {
            throw new NotImplementedException();
        }
        
        public DeviceInformationResponse GetDeviceInformation() {
            throw new NotImplementedException();
        }
    }
    
    /// <summary>The device information as the service returns it: an XML document in a string.</summary>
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
        public string[] EIPBrowsersSupported;
    }
}
