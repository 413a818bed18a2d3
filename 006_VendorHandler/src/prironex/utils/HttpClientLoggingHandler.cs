/*
 * Wraps an inner HTTP handler and writes each exchange to the debug log before passing the
 * response back unchanged. For requests it logs the method, the URI, the body, the content and
 * request headers, and the names of cookies the shared container holds for that URI. It then
 * awaits the inner handler and logs the status, response headers and body. Bodies longer than 1000
 * characters are cut to their first 1000.
 */
using System;
using System.Linq;
using System.IdentityModel.Tokens;
using System.Net;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using AppReg.models;
using Obrefen.EIP.Registration;
using Obrefen.EIP.Registration.www.obrefen.com.webservices.office.cuiregistration._1;

namespace prironex.utils
{
    class HttpClientLoggingHandler : DelegatingHandler
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(HttpClientLoggingHandler));
        /// <summary>
        /// Only consulted to list cookie names for the request URI, so only cookies in this
        /// container appear in the log.
        /// </summary>
        private CookieContainer Cookies;
        public HttpClientLoggingHandler(HttpMessageHandler innerHandler,CookieContainer cookies)
            : base(innerHandler)
        {
            Cookies = cookies;
        }

        protected override async System.Threading.Tasks.Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
        {
            log.Debug("=== REQUEST ===");
            log.Debug(string.Format("{0} {1}", request.Method, request.RequestUri));

            if (request.Content != null)
            {
                var content = await request.Content.ReadAsStringAsync();
                // A 2500-character body logs only characters 0 to 999 under the "(trimmed)" label.
                // A body of exactly 1000 characters is logged whole.
                if (content.Length > 1000)
                {
                    log.Debug("Request Body (trimmed):");
                    log.Debug(content.Substring(0, 1000));
                }
                else
                {
                    log.Debug("Request Body:");
                    log.Debug(content);
                }

                foreach (var header in request.Content.Headers)
                {
                    log.Debug($"{header.Key}: {string.Join(", ", header.Value)}");
                }
            }

            foreach (var header in request.Headers)
            {
                log.Debug($"{header.Key}: {string.Join(", ", header.Value)}");
            }

            // Cookie values are replaced with *** so session values never reach the log, only
            // their names.
            foreach(System.Net.Cookie cookie in Cookies.GetCookies(request.RequestUri))
            {
                log.Debug($"Cookie: {cookie.Name}=***");
            }

            // Everything about the request is logged before sending. If the inner handler throws,
            // no response section is logged and the exception reaches the caller.
            var response = await base.SendAsync(request, cancellationToken);

            log.Debug("=== RESPONSE ===");
            log.Debug($"Status: {(int)response.StatusCode} {response.ReasonPhrase}");

            foreach (var header in response.Headers)
            {
                log.Debug($"{header.Key}: {string.Join(", ", header.Value)}");
            }

            if (response.Content != null)
            {
                var content = await response.Content.ReadAsStringAsync();
                // The same 1000-character cut as for the request body applies here.
                if(content.Length > 1000)
                {
                    log.Debug("Response Body (trimmed):");
                    log.Debug(content.Substring(0, 1000));
                }
                else
                {
                    log.Debug("Response Body:");
                    log.Debug(content);
                }
                
            }

            return response;
        }
    }
}
