/*
 * Parameters for installing or removing the app, read from JSON with short property names. The
 * server fields are combined into BaseUrl, and the device fields are passed to the vendor
 * services.
 */
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace AppReg.models {
    public class InstallData {
        [JsonProperty("ip")]
        public String ServerAddress { get; set; }

        [JsonProperty("port")]
        public String ServerPort { get; set; }

        [JsonProperty("port_s")]
        public String ServerSecurePort { get; set; }

        [JsonProperty("mu")]
        public String ModuleUrl { get; set; }

        [JsonProperty("appname")]
        public String AppName { get; set; }

        [JsonProperty("vu")]
        public String VendorUrl { get; set; }

        [JsonProperty("devid")]
        public String DeviceId { get; set; }

        [JsonProperty("id")]
        public String Id { get; set; }

        [JsonProperty("uuid")]
        public String Uuid { get; set; }

        /// <summary>
        /// Remains NULL when "v" is absent from the JSON. Newtonsoft reads an enum from its integer
        /// value or its name.
        /// </summary>
        [JsonProperty("v")]
        public DeviceVendor Vendor { get; set; } = DeviceVendor.NULL;

        [JsonProperty("l")]
        public String Login { get; set; }

        [JsonProperty("p")]
        public String Password { get; set; }

        [JsonProperty("sn")]
        public String SerialNo { get; set; }

        [JsonProperty("devaddr")]
        public String DeviceAddress { get; set; }

        [JsonProperty("ca")]
        public String Certificate { get; set; }

        /// <summary>
        /// Has no JsonProperty, so the JSON key is the property name itself.
        /// </summary>
        public bool Install { get; set; }

        public string BaseUrl {
            get {
                return "https://" + ServerAddress + ":" + ServerSecurePort;
            }
        }
    }
}
