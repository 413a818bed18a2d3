/*
 * Talks to the device's HTTPS JSON endpoint under epsonhello/ through one RestClient built in the
 * constructor. Configure posts a ConfigurationData using the admin password, GetConfig reads it
 * back with either the access token or the admin password, and GetDeviceData requests capability
 * sections with the token. Every path is built by CreateUrl or CreateAdminUrl, which put the
 * credential in the query string.
 */
using log4net;
using RestSharp;
using VendorHandler.Epson.EpsonOpenPlatform.Network;
using VendorHandler.Epson.EpsonOpenPlatform.Response;
using VendorHandler.Epson.EpsonOpenPlatform.Service;
using VendorHandler.Epson.EpsonOpenPlatform.OpenPlatform;
using Newtonsoft.Json;
using VendorHandler.Epson.EpsonOpenPlatform.DeviceData;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using VendorHandler.Epson.EpsonOpenPlatform.AccessControl;

namespace VendorHandler.Epson.EpsonOpenPlatform
{
    public class ConnectionService
    {
        private string _ip;
        private string _accessToken;

        private RestClient Client;

        public string Password { get; set; }

        public string URL { get; private set; }

        private readonly ILog log = LogManager.GetLogger(typeof(ConnectionService));

        /// <summary>
        /// Field initializers run before the constructor body, so URL always starts with https.
        /// </summary>
        private bool IsSSL = true;



        public ConnectionService(string ip, string accessToken, string adminPassword = null)
        {
            _ip = ip;
            _accessToken = accessToken;
            Password = adminPassword;
            URL = $"http{(IsSSL ? "s" : "")}://{_ip}/epsonhello/";
            Client = new RestClient(URL);
        }

        /// <summary>
        /// Appends the token without encoding: "getdevicedata" becomes
        /// "getdevicedata?access_token=T".
        /// </summary>
        private string CreateUrl(string method)
        {
            return method + "?access_token=" + _accessToken;
        }

        /// <summary>
        /// Encodes the password, so characters such as &amp; or = cannot break the query string.
        /// </summary>
        private string CreateAdminUrl(string method)
        {
            return method + "?admin_password=" + WebUtility.UrlEncode(Password);
        }

        public ConfigureResponse Configure(ConfigurationData data, bool noReboot = false)
        {
            // no_reboot is joined with & because CreateAdminUrl has already opened the query with
            // ?.
            var request = new RestRequest($"{CreateAdminUrl("configure")}&no_reboot={(noReboot ? "true" : "false")}", Method.POST);
            request.AddParameter("application/json", Serialize(data), ParameterType.RequestBody);

            var response = Client.Execute<ConfigureResponse>(request);

            // Both an HTTP failure and an empty body lead to logging and a null return.
            if (response.IsSuccessful && response.Data != null)
            {
                return response.Data;
            }

            log.Error($"Error in response, status code: {response.StatusCode}, message: {response.ErrorMessage}");

            return null;

        }

        public ConfigurationData GetConfig(bool extraFields = false, bool useAdmin = false)
        {
            string url;

            if (useAdmin)
            {
                url = CreateAdminUrl("getconfig");
            }
            else
            {
                url = CreateUrl("getconfig");
            }

            var request = new RestRequest(url, Method.POST);
            request.AddJsonBody(new
            {
                extra = extraFields
            });

            // The typed result is ignored and Content is parsed again with Newtonsoft. There is no
            // status check, so an error body fills the inherited error and reason fields.
            var response = Client.Execute<ConfigurationData>(request);

            return Deserialize<ConfigurationData>(response.Content);
        }

        public GetDeviceDataResponse GetDeviceData(string[] section, int seq = 0, bool extraFields = false)
        {
            var request = new RestRequest(CreateUrl("getdevicedata"), Method.POST);
            request.AddJsonBody(new
            {
                section = section,
                seq = seq,
                extra = extraFields
            });

            // Returns RestSharp's Data without a status check, so callers get whatever was
            // deserialized, including error fields.
            return Client.Execute<GetDeviceDataResponse>(request).Data;
        }

        private string Serialize(object data)
        {
            // Null properties are dropped, but int properties are never null, so an unset int is
            // sent as 0.
            JsonSerializerSettings opts = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };

            return JsonConvert.SerializeObject(data, opts);
        }

        private T Deserialize<T>(string json)
        {
            // JSON nulls are skipped, which leaves each property at its default instead of setting
            // it to null.
            JsonSerializerSettings opts = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };

            return JsonConvert.DeserializeObject<T>(json, opts);
        }
    }
}
