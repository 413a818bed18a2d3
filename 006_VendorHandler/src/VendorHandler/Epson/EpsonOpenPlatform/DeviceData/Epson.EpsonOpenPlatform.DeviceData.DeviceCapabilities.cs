/*
 * Capability block inside a GetDeviceData reply: identifiers, versions, setting language, screen
 * size, category, and lists of supported functions, native screens, extra features and platform
 * versions.
 */
namespace VendorHandler.Epson.EpsonOpenPlatform.DeviceData
{
    public class DeviceCapabilities
    {
        public string device_id { get; set; }
        public string config_tag { get; set; }
        public string platform_version { get; set; }
        public string firmware_version { get; set; }
        public string setting_language { get; set; }
        /// <summary>
        /// Screen size comes both in pixels and in microns, and a missing value stays 0.
        /// </summary>
        public int screen_horizontal_pixel { get; set; }
        public int screen_vertical_pixel { get; set; }
        public int screen_horizontal_microns { get; set; }
        public int screen_vertical_microns { get; set; }
        public string[] supporting_functions { get; set; }
        public string[] supported_native_screens { get; set; }
        public string device_category { get; set; }
        public string[] supported_extra_features { get; set; }
        public string[] supported_platform_versions { get; set; }
    }
}
