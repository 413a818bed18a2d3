/*
 * Top-level configuration object that Configure posts and GetConfig returns, grouping the network,
 * access control, platform and service sections.
 */
using log4net;
using Newtonsoft.Json;
using RestSharp;
using System.Net.Http;
using VendorHandler.Epson.EpsonOpenPlatform.AccessControl;
using VendorHandler.Epson.EpsonOpenPlatform.DeviceData;
using VendorHandler.Epson.EpsonOpenPlatform.Network;
using VendorHandler.Epson.EpsonOpenPlatform.OpenPlatform;
using VendorHandler.Epson.EpsonOpenPlatform.Response;
using VendorHandler.Epson.EpsonOpenPlatform.Service;

namespace VendorHandler.Epson.EpsonOpenPlatform
{
    /// <summary>
    /// Inheriting error and reason lets an error reply deserialize into this same type. Sections
    /// left null are omitted when Serialize writes the body.
    /// </summary>
    public class ConfigurationData : ErrorResponse
    {
        public NetworkSettings NetworkSettings { get; set; }
        public AccessControlSettings AccessControlSettings { get; set; }
        public OpenPlatformSettings OpenPlatformSettings { get; set; }
        public Services Services { get; set; }
    }
}
