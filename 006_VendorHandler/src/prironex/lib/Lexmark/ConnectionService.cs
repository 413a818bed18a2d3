using RestSharp;
using System.IO;
using System.Net;
using System.IO.Compression;
using prironex.lib.Lexmark.Exceptions;
using System.Security.Cryptography.X509Certificates;
using RestSharp.Authenticators;
using prironex.lib.Lexmark.Response;
using prironex.lib.Lexmark.Response.Types;

namespace prironex.lib.Lexmark
{
    /// <summary>
    /// <para>This class establishes a session with a Lexmark MFP and provides access to the MFP's 'webservices'.</para>
    ///
    /// <para>
    /// The documentation for 'webservices' of an individual Lexmark MFP can be accessed at https://&lt;MFP IP-Address&gt;/webservices.
    /// </para>
    ///
    /// <para>
    /// The Lexmark API responses are documented here:
    /// <a href="https://developer.lexmark.com/manual/ewsol-api-webservices-running-embedded-solutions#api_responses">https://developer.lexmark.com/manual/ewsol-api-webservices-running-embedded-solutions#api_responses</a>
    /// but the RESTsharp library is weakly typed, so you need to browse the docs yourself and know the details of each field returned.
    /// All documented fields are part of the handle response object.
    /// </para>
    ///
    /// \htmlonly
    /// <h4>What does it do?</h4>
    ///
    /// &bull; Authenticates with a Lexmark MFP via a <a href="https://&lt;MFP IP-Address&gt;/webservices">Lexmark MFP 'webservices'</a> API. <br>
    /// &bull; Installs, lists, and removes applications. <br>
    /// &bull; Reads and updates application settings. <br>
    /// \endhtmlonly
    ///
    /// @ingroup group_lexmark
    /// </summary>
    public class ConnectionService
    {
        private RestClient client;
        private bool IsAuthorized;
        /// <summary>The IP address of the Lexmark MFP.</summary>
        public string Ip { get; private set; }
        /// <summary>The the Lua app identifier.</summary>
        public string AppId { get; private set; }
        /// <summary>The base URL for accessing Lexmark 'webservices'.</summary>
        public string WebservicesBaseURL { get { return "https://" + Ip + "/webservices"; } }
        /// <summary>Resource path for authentication.</summary>
        public string AuthResource { get; } = "/auth/session";
        /// <summary>Resource path for the 'apps'.</summary>
        public string AppsResource { get; } = "/esf/apps";
        /// <summary>
        /// <para>Creates an instance of this class for a particular Lexmark MFP.</para>
        /// </summary>
        ///
        /// <param name="ip">MFP IP address</param>
        public ConnectionService(string ip)
        {
            Ip = ip;
            // The base URL is fixed when the object is built, and Ip has a private setter, so the
            // client always targets this address.
            client = new RestClient(WebservicesBaseURL);
        }
        /// <summary>
        /// <para>Authenticates with the Lexmark MFP using the provided credentials.</para>
        /// <para>This method must be called before any other API calls can be made.</para>
        /// </summary>
        ///
        /// <param name="username">The MFP admin username.</param>
        /// <param name="password">The MFP admin password.</param>
        /// <returns>Returns true if authentication is successful, false otherwise.</returns>
        public bool Authorize(string username, string password)
        {
            var request = new RestRequest(AuthResource, Method.POST);

            request.AddParameter("grant_type", "password", ParameterType.GetOrPost);
            request.AddParameter("username", username, ParameterType.GetOrPost);
            request.AddParameter("password", password, ParameterType.GetOrPost);

            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddHeader("Accept", "application/json");

            var response = client.Execute<AuthResponse>(request);
            // A successful HTTP status is not enough: an error field in the body also counts as
            // failure. A 2xx response whose body does not deserialize would leave Data null here.
            if (response.IsSuccessful && response.Data.error == null)
            {
                IsAuthorized = true;
                // Every later request on this client sends the returned access token as a bearer
                // token.
                client.Authenticator = new JwtAuthenticator(response.Data.access_token);
                return true;
            }

            return false;
        }
        /// <summary>
        /// <para>Closes the current session with the device if authorized.</para>
        /// <para>If the session is closed successfully, the client's authenticator is cleared,
        /// and the authorization status is set to false.</para>
        /// </summary>
        public void CloseSession()
        {
            if (IsAuthorized)
            {
                var request = new RestRequest(AuthResource, Method.DELETE);

                // If the DELETE fails, the token and the authorized flag are kept, so the session
                // can be closed again.
                if (client.Execute(request).IsSuccessful)
                {
                    IsAuthorized = false;
                    client.Authenticator = null;
                }
            }
        }
        /// <summary>
        /// <para>Checks if the device has an app with the specified app id.</para>
        /// </summary>
        /// <param name="appId">The id of the app to check for.</param>
        public bool HasApp(string appId)
        {
            var appsResponse = ListApps();
            // Each call makes a full ListApps request. Any listing failure comes out as an
            // exception, not as false.
            foreach (var app in appsResponse.apps)
            {
                if (app.id == appId)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// <para>Get the list of all app's installed on the device.</para>
        /// <para>Throws a LexmarkException if the response contains an error.</para>
        /// <returns>Returns a ListAppsResponse.</returns>
        /// </summary>
        public ListAppsResponse ListApps()
        {
            var request = new RestRequest(AppsResource, Method.GET);
            request.AddHeader("Accept", "application/json, application/vnd.lxk.esf.v1.0.0+json");

            var response = client.Execute<ListAppsResponse>(request);

            if (response.IsSuccessful && response.Data.error == null)
            {
                return response.Data;
            }

            // The device's own error message is used when one was deserialized. Otherwise the HTTP
            // status is reported.
            throw new LexmarkException(response.Data?.error != null ? response.Data.error.message : $"Status Code: {response.StatusCode}");
        }
        /// <summary>
        /// <para>Removes an installed app from the device.</para>
        /// <para>If an error is returned an LexmarkException is thrown.</para>
        /// </summary>
        /// <param name="appId">The id of the app to remove.</param>
        public void DeleteApp(string appId)
        {
            var request = new RestRequest(AppsResource + "/" + appId, Method.DELETE);
            var response = client.Execute(request);
            // A 404 counts as success, so deleting an app that is already gone does nothing and
            // does not throw.
            if (response.IsSuccessful || response.StatusCode == HttpStatusCode.NotFound)
            {
                return;
            }
            throw new LexmarkException($"Status Code: {response.StatusCode}");
        }
        /// <summary>
        /// <para>Install an application using the passed .fls file in the MFP.</para>
        /// <para>If an error is returned an LexmarkException is thrown.</para>
        /// </summary>
        /// <param name="filepath">Filepath of the file that is sent to the MFP.</param>
        /// <returns>Returns the installed app</returns>
        public Response.Types.App InstallApp(string filepath)
        {
            var request = new RestRequest(AppsResource, Method.POST);

            // Setting Headers on the Request
            request.AddHeader("Accept", "application/json, application/vnd.lxk.esf.v1.0.0+json");

            // Installing a .fls file...
            request.AddFile(Path.GetFileName(filepath), filepath);

            var response = client.Execute<InstallAppResponse>(request);

            if (response.IsSuccessful && response.Data.error == null)
            {
                return response.Data.app;
            }

            throw new LexmarkException(response.Data?.error != null ? response.Data.error.message : $"Status Code: {response.StatusCode}");
        }
        /// <summary>
        /// <para>Reads the settings of an application already installed on the MFP.</para>
        /// <para>If an error is returned an LexmarkException is thrown.</para>
        /// </summary>
        /// <param name="appId">The id of the app whose settings to read.</param>
        /// <returns>Returns the app settings as plain text.</returns>
        public string ReadAppSettings(string appId)
        {
            // No method is given, so this request is a GET.
            var request = new RestRequest(AppsResource + "/" + appId + "/settings");

            // Setting Headers on the Request
            request.AddHeader("Content-Type", "application/vnd.lxk.esf.v1.0.0+text");
            request.AddHeader("Accept", "application/vnd.lxk.esf.v1.0.0+text");

            var response = client.Execute(request);

            if (response.IsSuccessful)
            {
                // The raw body is returned unparsed. AppSettings.Parse can turn it into key/value
                // pairs.
                return response.Content;
            }

            throw new LexmarkException($"Status Code: {response.StatusCode}");
        }
        /// <summary>
        /// <para>Updates the settings file of an application already installed on the MFP.</para>
        /// <para>If this fails an error is returned and an LexmarkException is thrown.</para>
        /// </summary>
        /// <param name="appId">The id of the app whose settings get updated.</param>
        /// <param name="ucf">The updated settings data.</param>
        public void UpdateAppSettings(string appId, string ucf)
        {
            var request = new RestRequest(AppsResource + "/" + appId + "/settings", Method.POST);

            // Setting Headers on the Request
            request.AddHeader("Content-Type", "text/plain");
            request.AddHeader("Accept", "text/plain, application/vnd.lxk.esf.v1.0.0+text");

            // The settings text is sent as the raw body, and the parameter name gives its content
            // type.
            request.AddParameter("text/plain", ucf, ParameterType.RequestBody);

            var response = client.Execute<ErrorResponse>(request);
            // The reply is read as an ErrorResponse so that an error reported in a 2xx body still
            // throws; an empty body gives no Data and counts as success.
            if (response.IsSuccessful && response.Data?.error == null)
            {
                return;
            }

            throw new LexmarkException(response.Data?.error != null ? response.Data.error.message : $"Status Code: {response.StatusCode}");
        }
    }
}
