// Stand-in for HP's OXPd SDK (not served by any registry): only the members this project calls.
// Every call reaches the device over HTTP(S) through WebRequest.Create, so a creator registered with
// WebRequest.RegisterPrefix is used. The protocol is this project's own (see stubs/devices/hp.py):
// GET /oxpd/discovery lists the device's services and their URIs; a service call is a POST of a JSON
// body to "<service uri>/<operation>" as the device's admin (HTTP Basic), answered with JSON, or with
// an error status and {"error": "..."}.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace OXPd.Common
{
    public class LocalizedString
    {
        public string code;
        public string value;
    }
}

namespace OXPd.Domain.ServiceDiscovery
{
    public class OXPdDiscoveryTree
    {
        public string address;
        public OXPdService[] services;

        public string GetServiceUri(string name)
        {
            var service = services?.FirstOrDefault(s => s.name == name);
            if (service == null)
                throw new NotSupportedException($"The device at {address} offers no {name} service");
            return service.uri;
        }
    }

    public class OXPdService
    {
        public string name;
        public string uri;
    }
}

namespace OXPd.Helpers
{
    using OXPd.Domain.ServiceDiscovery;
    using OXPd.Service.CertificateManagement;
    using OXPd.Service.UIConfiguration;

    public static class DiscoveryTreeTranslator
    {
        public static OXPdDiscoveryTree GetOXPdDiscoveryTree(string address, int port, bool secure)
        {
            var uri = $"{(secure ? "https" : "http")}://{address}:{port}/oxpd/discovery";
            var tree = JsonConvert.DeserializeObject<OXPdDiscoveryTree>(DeviceCall.Send(uri, null, null, null));
            tree.address = address;
            return tree;
        }
    }

    public class UIConfigurationProxyFactory
    {
        public UIConfigurationProxy CreateProxy(OXPdDiscoveryTree tree, string address, string password)
        {
            return new UIConfigurationProxy(tree.GetServiceUri("UIConfiguration"), password);
        }
    }

    public class CertificateManagementProxyFactory
    {
        public CertificateManagementProxy CreateProxy(OXPdDiscoveryTree tree, string address, string password)
        {
            return new CertificateManagementProxy(tree.GetServiceUri("CertificateManagement"), password);
        }
    }

    /// <summary>One request to the device; returns the answer's body or throws with the device's error.</summary>
    internal static class DeviceCall
    {
        public static string Send(string uri, string password, string operation, object body)
        {
            var request = WebRequest.Create(operation == null ? uri : uri.TrimEnd('/') + "/" + operation);
            if (password != null)
                request.Headers[HttpRequestHeader.Authorization] =
                    "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:" + password));
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                request.Method = "POST";
                request.ContentType = "application/json";
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            try
            {
                using (var response = request.GetResponse())
                    return Read(response);
            }
            catch (WebException e) when (e.Response != null)
            {
                string error;
                using (e.Response)
                    error = JsonConvert.DeserializeAnonymousType(Read(e.Response), new { error = "" })?.error;
                throw new InvalidOperationException($"OXPd {operation ?? "discovery"} failed: {error ?? e.Message}", e);
            }
        }

        private static string Read(WebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}

namespace OXPd.Service.CertificateManagement
{
    using OXPd.Helpers;

    public class CertificateManagementProxy
    {
        private readonly string uri;
        private readonly string password;

        internal CertificateManagementProxy(string uri, string password)
        {
            this.uri = uri;
            this.password = password;
        }

        public void ImportCertificate(byte[] certificate)
        {
            DeviceCall.Send(uri, password, "ImportCertificate", new { certificate });
        }

        public void RemoveCertificate(byte[] certificate)
        {
            DeviceCall.Send(uri, password, "RemoveCertificate", new { certificate });
        }
    }
}

namespace OXPd.Service.UIConfiguration
{
    using OXPd.Common;
    using OXPd.Helpers;

    public class UIConfigurationProxy
    {
        private readonly string uri;
        private readonly string password;

        internal UIConfigurationProxy(string uri, string password)
        {
            this.uri = uri;
            this.password = password;
        }

        public UIProfile GetUIProfile()
        {
            return JsonConvert.DeserializeObject<UIProfile>(DeviceCall.Send(uri, password, "GetUIProfile", new { }));
        }

        public void RegisterTopLevelButton(TopLevelButtonRecord button)
        {
            DeviceCall.Send(uri, password, "RegisterTopLevelButton", button);
        }

        public void UnregisterTopLevelButton(string id)
        {
            DeviceCall.Send(uri, password, "UnregisterTopLevelButton", new { id });
        }
    }

    public class UIProfile
    {
        public uint buttonIconWidth;
        public uint buttonIconHeight;
    }

    public class TopLevelButtonRecord
    {
        public string id;
        public LocalizedString[] title;
        public LocalizedString[] description;
        public BrowserTarget browserTarget;
        public int requestedPosition;
        public byte[] icon;
    }

    public class BrowserTarget
    {
        public string initialPostQueryFormatString;
        public WebResource webApplication;
    }

    public class WebResource
    {
        public Binding binding;
        public string uri;
    }

    public enum Binding
    {
        None
    }
}
