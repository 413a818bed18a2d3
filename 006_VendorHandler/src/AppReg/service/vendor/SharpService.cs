/*
 * Configures a Sharp device by driving its web admin pages with RestSharp, reading each page with
 * HtmlAgilityPack. Registration logs in and optionally uploads a trusted CA certificate. It then
 * downloads the device clone XML, edits its application list through ApplicationManager, uploads
 * the changed clone and triggers a reboot. Removal logs in and reads the clone only to find the
 * matching app's id. It then deletes that app through the application-list form. Every client
 * shares one cookie container, so Login must run first for later calls to reuse its session. Each
 * form's hidden token1/token2 values are read from the page and sent back with the post.
 */
using AppReg.models;
using HtmlAgilityPack;
using log4net;
using log4net.Core;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using prironex.utils;
using prironex.lib.Sharp;
using System.Net.Http;
using System.Net.Security;
using System.Threading;
using System.Xml.Linq;
using System.Reflection;
using System.Xml;
using System.Text;
using System.Security.Cryptography.X509Certificates;

namespace AppReg.service.vendor
{
    class SharpService : IVendorService
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SharpService));
        /// <summary>
        /// Shared by every RestClient and by the HttpClient in GetClone; this is how the session
        /// from Login reaches later requests. It lives as long as the instance, so the cookies
        /// persist across calls.
        /// </summary>
        private CookieContainer Cookies = new CookieContainer();
        /// <summary>
        /// Holds the last failure text; nothing resets it at the start of a call.
        /// </summary>
        private string _message = string.Empty;

        public string GetErrorMessage()
        {
            return _message;
        }

        private string GetAppUrl(InstallData data)
        {
            return data.BaseUrl + "/" + data.VendorUrl + "/" + data.Id;
        }

        public bool RegisterApp(Device device, InstallData data)
        {
            var client = CreateClient(data);
            if (!Login(client, device, data))
            {
                _message = "Nie udało się zalogować do panelu urządzenia. Sprawdź poprawność danych logowania i spróbuj ponownie.";
                return false;
            }

            // A failed certificate upload only logs a warning; registration still continues.
            if (!string.IsNullOrEmpty(data.Certificate) && !PostCert(data))
                log.Warn("Nie udało się dodać certyfikatu zaufanego");

            // GetClone returns null when the export page does not answer with a success status.
            var clone = GetClone(data);
            if (clone == null)
            {
                _message = "Nie udało się pobrać konfiguracji urządzenia!";
                return false;
            }

            string appUrl = GetAppUrl(data);

            var am = new ApplicationManager(clone);
            var apps = am.LoadApplications();
            // Only the first entry with the same UI address is replaced, so re-registering does
            // not add a second copy.
            var item = apps.Where(x => x.UiAddress.Equals(appUrl, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (item != null)
            {
                // The entry is removed from both the clone and the local list, so its id becomes
                // free for the search below.
                am.RemoveApplication(item.Id);
                apps.Remove(item);
            }

            // Finds the lowest positive id not in use. Ids {1,2,4} give 3, and an empty list gives
            // 1.
            int nextId = 1;
            var ids = new HashSet<int>(apps.Select(x => x.Id));
            for (; ids.Contains(nextId); nextId++) ;

            var imgPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "logo.png");
            // The logo is attached only when logo.png exists next to the assembly.
            if (File.Exists(imgPath))
                am.SetApplicationImage(nextId, "logo.png", Convert.ToBase64String(File.ReadAllBytes(imgPath)));
            am.AddApplication(new ApplicationModel
            {
                Id = nextId,
                DisplayName = data.AppName,
                UiAddress = appUrl,
                Timeout = 30,
                CustomImage = true,
                Type = "print",
                Platform = "eosa",
                SizeX = 1024,
                SizeY = 544,
                CustomIcon = 1,
                BrowserMode = "nfbe",
                DataSize = "svga",
                BundleId = am.GetBundleId()
            });

            // Registration is reported as successful only if the edited clone is imported and the
            // reboot request succeeds.
            return PostClone(data, clone);
        }

        public bool RemoveApp(Device device, InstallData data)
        {
            var client = CreateClient(data);
            if (!Login(client, device, data))
            {
                _message = "Nie udało się zalogować do panelu urządzenia. Sprawdź poprawność danych logowania i spróbuj ponownie.";
                return false;
            }

            var clone = GetClone(data);
            if (clone == null)
            {
                _message = "Nie udało się pobrać konfiguracji urządzenia!";
                return false;
            }

            // Removal does not post the clone back; the clone is used only to find the app's
            // device id.
            string appUrl = GetAppUrl(data);

            var am = new ApplicationManager(clone);
            var apps = am.LoadApplications();
            var item = apps.Where(x => x.UiAddress.Equals(appUrl, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            // If no app in the clone matches the URL, execution falls through to return false
            // without setting a message.
            if (item != null)
            {
                IRestResponse response = client.Get(new RestRequest("osa_app_std.html"));
                if (!response.IsSuccessful)
                {
                    _message = "Nie udało się pobrać listy aplikacji!";
                    return false;
                }

                var doc = new HtmlDocument();
                doc.LoadHtml(response.Content);

                var token1 = doc.DocumentNode.SelectSingleNode("//input[@name='token1']")?.GetAttributeValue("value", null);
                var token2 = doc.DocumentNode.SelectSingleNode("//input[@name='token2']")?.GetAttributeValue("value", null);

                // The first row of the list form is skipped because it is taken as the header.
                // Each remaining row's last cell must parse to the app id.
                var rows = doc.DocumentNode.SelectSingleNode("//form[@name='APP_Osa_App_List']")?.Descendants("tr");
                if (rows != null && rows.Count() > 1)
                {
                    foreach (var row in rows.Skip(1))
                    {
                        var last = row.Descendants("td")?.LastOrDefault();
                        if (last != null && int.TryParse(last.InnerText.Trim(), out int id) && id == item.Id)
                        {
                            // The row's hidden ggt_table(1,0) value selects which entry the
                            // deletebtn action removes.
                            var rowValue = row.SelectSingleNode(".//input[@name='ggt_table(1,0)']")?.GetAttributeValue("value", null);
                            if (rowValue != null)
                            {
                                var request = new RestRequest("osa_app_std.html");
                                request.AddParameter("action", "deletebtn");
                                if (!string.IsNullOrEmpty(token1)) request.AddParameter("token1", token1);
                                if (!string.IsNullOrEmpty(token2)) request.AddParameter("token2", token2);
                                request.AddParameter("ggt_table(1,0)", rowValue);

                                response = client.Post(request);
                                if (!response.IsSuccessful)
                                {
                                    _message = "Nie udało się skasować aplikacji z urządzenia!";
                                    return false;
                                }
                                else return true;
                            }
                        }
                    }
                    // Reached when no row's id matched; execution falls through to the final
                    // return false.
                    _message = "Nie odnaleziono aplikacji na urządzeniu!";
                }
                else
                {
                    _message = "Nie udało się pobrać listy aplikacji!";
                    return false;
                }
            }

            return false;
        }

        private RestClient CreateClient(InstallData data)
        {
            // Redirects are not followed automatically, so Login can read the login response and
            // follow Location headers itself.
            return new RestClient($"https://{data.DeviceAddress}")
            {
                CookieContainer = Cookies,
                FollowRedirects = false,
                RemoteCertificateValidationCallback =
                    new RemoteCertificateValidationCallback((sender, certificate, chain, sslPolicyErrors) => true)
            };
        }

        private bool Login(RestClient client, Device device, InstallData data)
        {
            log.Debug($"Logging in to device {device.Address} with user {data.Login}");

            var path = "login.html";
            var response = client.Get(new RestRequest(path));
            if (!response.IsSuccessful)
                return false;

            var doc = new HtmlDocument();
            doc.LoadHtml(response.Content);
            // The login form differs between firmware, so the fields present on the page decide
            // which names are posted.
            bool old = doc.DocumentNode.SelectSingleNode("//input[@name='ggt_textbox(10002)']") != null;
            bool domain = doc.DocumentNode.SelectSingleNode("//select[@name='ggt_select(10004)']") != null;
            bool noOld = doc.DocumentNode.SelectSingleNode("//input[@name='ggt_textbox(10007)']") != null;
            bool noDomain = doc.DocumentNode.SelectSingleNode("//select[@name='ggt_select(10009)']") != null;
            string hidden = doc.DocumentNode.SelectSingleNode("//input[@name='ggt_hidden(10008)']")?.GetAttributeValue("value", null);
            var token2 = doc.DocumentNode.SelectSingleNode("//input[@name='token2']")?.GetAttributeValue("value", null);

            var request = new RestRequest(path);
            request.AddParameter("action", "loginbtn");
            if (!string.IsNullOrEmpty(token2)) request.AddParameter("token2", token2);
            // The user name is sent only in the ggt_textbox(10002) field. A domain select 10004
            // gets "0" and select 10009 gets "3".
            if (old) request.AddParameter("ggt_textbox(10002)", data.Login);
            if (domain) request.AddParameter("ggt_select(10004)", "0");
            if (noDomain) request.AddParameter("ggt_select(10009)", "3");
            // When field 10007 is present, the password goes to 10006 with hidden 10008 fixed at
            // "3". Otherwise it goes to 10003, and any hidden 10008 value from the page is echoed
            // back.
            if (noOld)
            {
                request.AddParameter("ggt_textbox(10006)", data.Password);
                request.AddParameter("ggt_hidden(10008)", "3");
            }
            else
            {
                request.AddParameter("ggt_textbox(10003)", data.Password);
                if (hidden != null)
                    request.AddParameter("ggt_hidden(10008)", hidden);
            }

            response = client.Post(request);

            // The MFPSESSIONID cookie is re-added with Domain set to the device address and Path
            // "/", so it is sent for every page on the device. Only the first match is copied.
            var cookies = Cookies.GetCookies(client.BuildUri(request));
            foreach (Cookie cookie in cookies)
            {
                if (cookie.Name == "MFPSESSIONID")
                {
                    Cookies.Add(new Cookie(cookie.Name, cookie.Value)
                    {
                        Domain = data.DeviceAddress,
                        Path = "/"
                    });
                    break;
                }
            }

            // Follows 3xx responses manually through the Location header. Single throws if a
            // redirect has no Location header, or more than one.
            while ((int)response.StatusCode >= 300 && (int)response.StatusCode < 400)
                response = client.Get(new RestRequest($"{response.Headers.Single(x => x.Name == "Location").Value}"));

            // Login counts as successful only when the chain ends on /main.html; ending back on
            // login.html, for example, gives false.
            return response.IsSuccessful && response.ResponseUri.LocalPath == "/main.html";
        }

        private bool PostCert(InstallData data)
        {
            // This is a new client, but it shares the Cookies container, so the session from Login
            // is reused.
            var client = CreateClient(data);
            byte[] certBuf = Encoding.ASCII.GetBytes(data.Certificate);
            X509Certificate2 cer = new X509Certificate2(certBuf);

            int n = 1;
            var path = "security_cert_ca_info.html?certID=";
            // Probes certID=1, 2, 3 and so on until a request fails or the page shows a non-blank
            // err_msg, which marks the end of the stored CA list.
            while (true)
            {
                var certResponse = client.Get(new RestRequest($"{path}{n}"));
                if (!certResponse.IsSuccessful)
                    break;

                var doc = new HtmlDocument();
                doc.LoadHtml(certResponse.Content);

                var errMsg = doc.DocumentNode.SelectSingleNode(@"//p[@id='err_msg']")?.GetDirectInnerText();
                if (!string.IsNullOrEmpty(errMsg) && !string.IsNullOrEmpty(errMsg.Trim()))
                    break;

                var cert = doc.DocumentNode.SelectSingleNode(@"//pre")?.GetDirectInnerText();
                if (!string.IsNullOrEmpty(cert))
                {
                    var lines = cert.Split('\n').ToList();
                    for (int i = 0; i < lines.Count; i++)
                    {
                        // The device prints the serial on the line after "Serial Number:" with
                        // colons. For example "01:a3:ff" becomes "01a3ff", which equals
                        // SerialNumber "01A3FF" when case is ignored.
                        if (lines[i].Trim().Equals("Serial Number:", StringComparison.OrdinalIgnoreCase) &&
                            i + 1 < lines.Count &&
                            lines[i + 1].Trim().Replace(":", "").Equals(cer.SerialNumber, StringComparison.OrdinalIgnoreCase))
                        {
                            log.Debug("Certificate already exists on device");
                            return true;
                        }
                    }
                }

                n++;
            }

            log.Debug("Uploading certificate to device");

            path = "security_cert_ca_import.html?caType=0";

            // The import page is fetched first only to read its token1/token2 values for the
            // upload post.
            var request = new RestRequest(path);
            var cert_page = client.Get(request);
            if (!cert_page.IsSuccessful)
            {
                _message = "Nie udało się pobrać strony zarządzania certyfikatami!";
                return false;
            }

            var _doc = new HtmlDocument();
            _doc.LoadHtml(cert_page.Content);
            var token1 = _doc.DocumentNode.SelectSingleNode("//input[@name='token1']")?.GetAttributeValue("value", null);
            var token2 = _doc.DocumentNode.SelectSingleNode("//input[@name='token2']")?.GetAttributeValue("value", null);

            // The certificate is sent as a multipart file field certUpload named certificate.crt,
            // using the same bytes parsed above.
            request = new RestRequest(path, Method.POST);
            request.AddFile("certUpload", certBuf, "certificate.crt");
            request.AddParameter("action", "submitbtn");
            if (!string.IsNullOrEmpty(token1)) request.AddParameter("token1", token1);
            if (!string.IsNullOrEmpty(token2)) request.AddParameter("token2", token2);
            var response = client.Execute(request);

            // Success here means only a successful HTTP status; the page content is not checked.
            return response.IsSuccessful;
        }

        private XDocument GetClone(InstallData data)
        {
            log.Debug("Getting clone from device");

            // Uses HttpClient with the shared Cookies so the login session applies. Because
            // AllowAutoRedirect is false, a redirect (for example, to the login page) is not a
            // success status and yields null.
            var handler = new HttpClientHandler
            {
                AllowAutoRedirect = false,
                UseCookies = true,
                CookieContainer = Cookies,
                ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return true; }
            };

            var httpClient = new HttpClient(new HttpClientLoggingHandler(handler, Cookies));
            httpClient.BaseAddress = new Uri($"https://{data.DeviceAddress}/");

            using (httpClient)
            using (HttpResponseMessage response = httpClient.GetAsync("device_cloning_export.html?004000000002128000").Result)
            {
                if (response.IsSuccessStatusCode)
                {
                    using (var responseStream = new MemoryStream())
                    {
                        // The body is buffered into memory and rewound before parsing;
                        // XDocument.Load throws if the body is not well-formed XML.
                        response.Content.CopyToAsync(responseStream).Wait();
                        responseStream.Position = 0;
                        return XDocument.Load(responseStream);
                    }
                }

                return null;
            }
        }

        private bool PostClone(InstallData data, XDocument clone)
        {
            log.Debug("Sending clone to device");

            var path = "sysmgt_devicecloning.html";

            var client = CreateClient(data);
            // Redirects are followed here so that ResponseUri after the import post shows the page
            // the device finally landed on.
            client.FollowRedirects = true;

            var response = client.Get(new RestRequest(path));
            if (!response.IsSuccessful)
            {
                _message = "Nie udało się pobrać strony importu konfiguracji!";
                return false;
            }

            var doc = new HtmlDocument();
            doc.LoadHtml(response.Content);

            var token1 = doc.DocumentNode.SelectSingleNode("//input[@name='token1']")?.GetAttributeValue("value", null);
            var token2 = doc.DocumentNode.SelectSingleNode("//input[@name='token2']")?.GetAttributeValue("value", null);

            var request = new RestRequest(path, Method.POST);
            // The clone is sent as UTF-8 without a byte order mark, in field importUpload named
            // clone.bin.
            request.AddFile("importUpload", ToUtf8NoBom(clone), "clone.bin");
            request.AddParameter("action", "import_setting");
            if (!string.IsNullOrEmpty(token1)) request.AddParameter("token1", token1);
            if (!string.IsNullOrEmpty(token2)) request.AddParameter("token2", token2);

            response = client.Execute(request);
            // The import counts as accepted only when the device lands on
            // storagebackup_reboot.html. The reboot form on that page is then posted with its own
            // tokens.
            if (response.IsSuccessful && response.ResponseUri.LocalPath == "/storagebackup_reboot.html")
            {
                doc.LoadHtml(response.Content);

                var rebootToken1 = doc.DocumentNode.SelectSingleNode("//input[@name='token1']")?.GetAttributeValue("value", null);
                var rebootToken2 = doc.DocumentNode.SelectSingleNode("//input[@name='token2']")?.GetAttributeValue("value", null);

                request = new RestRequest("storagebackup_reboot.html", Method.POST);
                request.AddParameter("action", "rebootBtn");
                if (!string.IsNullOrEmpty(rebootToken1)) request.AddParameter("token1", rebootToken1);
                if (!string.IsNullOrEmpty(rebootToken2)) request.AddParameter("token2", rebootToken2);
                response = client.Execute(request);

                return response.IsSuccessful;
            }

            // Any other landing page returns false without setting a message.
            return false;
        }

        public static byte[] ToUtf8NoBom(XDocument doc)
        {
            // UTF8Encoding(false) leaves out the byte order mark, while the XML declaration is
            // kept and the output is indented.
            var settings = new XmlWriterSettings
            {
                Encoding = new UTF8Encoding(false),
                Indent = true,
                OmitXmlDeclaration = false
            };

            using (var ms = new MemoryStream())
            {
                using (var w = XmlWriter.Create(ms, settings))
                {
                    doc.Save(w);
                    w.Flush();
                    // The writer is flushed before ToArray, so the array contains the whole
                    // document.
                    return ms.ToArray();
                }
            }
        }
    }
}
