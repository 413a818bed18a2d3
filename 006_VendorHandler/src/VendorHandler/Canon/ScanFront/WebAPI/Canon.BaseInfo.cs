/*
 * Holds the scanner's base settings as strings, where null means "not set", and converts them by
 * reflection. GetArray turns every set property into a name-to-value dictionary, which the Canon
 * connection's SetBaseInfo sends five entries at a time. Merge fills the properties that are still
 * empty from another instance, which GetBaseInfo uses to combine several partial replies into one.
 * Both methods walk the public read/write properties of BaseInfo itself, so a property added here
 * is picked up automatically and its name becomes its key.
 */
#pragma warning disable CS1591

using System.Collections.Generic;
using System.Reflection;

namespace VendorHandler.Canon.ScanFront.WebAPI
{
    public class BaseInfo
    {
        private string _dhcpserver;
        private string _ipaddress;
        private string _netmask;
        private string _defaultgateway;
        private string _dnsserver;
        private string _primarydns;
        private string _secondarydns;
        private string _language;
        private string _timezone;
        private string _summertime;
        private string _devicename;
        private string _lowpowertime;
        private string _shutdowndisplaytime;
        private string _remoteaccess;
        private string _password;
        private string _browsertimeout;
        private string _externalserver;
        private string _serverurl;
        private string _httpproxyserver;
        private string _httpproxy;
        private string _httpsproxyserver;
        private string _httpsproxy;
        private string _ntpserver;
        private string _primaryntp;
        private string _secondaryntp;
        private string _year;
        private string _month;
        private string _day;
        private string _hour;
        private string _minute;

        #region Properties
        /// <summary>
        /// Property names are used verbatim as dictionary keys by GetArray and as deserialization
        /// targets for GetBaseInfoResponse, so renaming one changes the key the device sees.
        /// </summary>
        public string dhcpserver
        {
            get { return _dhcpserver; }
            set { _dhcpserver = value; }
        }

        public string ipaddress
        {
            get { return _ipaddress; }
            set { _ipaddress = value; }
        }

        public string netmask
        {
            get { return _netmask; }
            set { _netmask = value; }
        }

        public string defaultgateway
        {
            get { return _defaultgateway; }
            set { _defaultgateway = value; }
        }

        public string dnsserver
        {
            get { return _dnsserver; }
            set { _dnsserver = value; }
        }

        public string primarydns
        {
            get { return _primarydns; }
            set { _primarydns = value; }
        }

        public string secondarydns
        {
            get { return _secondarydns; }
            set { _secondarydns = value; }
        }

        public string language
        {
            get { return _language; }
            set { _language = value; }
        }

        public string timezone
        {
            get { return _timezone; }
            set { _timezone = value; }
        }

        public string summertime
        {
            get { return _summertime; }
            set { _summertime = value; }
        }

        public string devicename
        {
            get { return _devicename; }
            set { _devicename = value; }
        }

        public string lowpowertime
        {
            get { return _lowpowertime; }
            set { _lowpowertime = value; }
        }

        public string shutdowndisplaytime
        {
            get { return _shutdowndisplaytime; }
            set { _shutdowndisplaytime = value; }
        }

        public string remoteaccess
        {
            get { return _remoteaccess; }
            set { _remoteaccess = value; }
        }

        public string password
        {
            get { return _password; }
            set { _password = value; }
        }

        public string browsertimeout
        {
            get { return _browsertimeout; }
            set { _browsertimeout = value; }
        }

        public string externalserver
        {
            get { return _externalserver; }
            set { _externalserver = value; }
        }

        public string serverurl
        {
            get { return _serverurl; }
            set { _serverurl = value; }
        }

        public string httpproxyserver
        {
            get { return _httpproxyserver; }
            set { _httpproxyserver = value; }
        }

        public string httpproxy
        {
            get { return _httpproxy; }
            set { _httpproxy = value; }
        }

        public string httpsproxyserver
        {
            get { return _httpsproxyserver; }
            set { _httpsproxyserver = value; }
        }

        public string httpsproxy
        {
            get { return _httpsproxy; }
            set { _httpsproxy = value; }
        }

        public string ntpserver
        {
            get { return _ntpserver; }
            set { _ntpserver = value; }
        }

        public string primaryntp
        {
            get { return _primaryntp; }
            set { _primaryntp = value; }
        }

        public string secondaryntp
        {
            get { return _secondaryntp; }
            set { _secondaryntp = value; }
        }

        public string year
        {
            get { return _year; }
            set { _year = value; }
        }

        public string month
        {
            get { return _month; }
            set { _month = value; }
        }

        public string day
        {
            get { return _day; }
            set { _day = value; }
        }

        public string hour
        {
            get { return _hour; }
            set { _hour = value; }
        }

        public string minute
        {
            get { return _minute; }
            set { _minute = value; }
        }


        #endregion

        /// <summary>
        /// Reflects over typeof(BaseInfo), not the runtime type, so on a GetBaseInfoResponse the
        /// Result property is not included. For example, an instance with only ipaddress and
        /// netmask set yields exactly two entries, keyed "ipaddress" and "netmask". An empty
        /// instance yields an empty dictionary.
        /// </summary>
        public Dictionary<string, string> GetArray()
        {
            Dictionary<string, string> arr = new Dictionary<string, string>();
            // Entry order follows the order reflection returns, and the caller's five-entry chunks
            // take that order as is.
            PropertyInfo[] props = typeof(BaseInfo).GetProperties();

            foreach (var prop in props)
            {
                // Only Read/Write
                if (prop.CanRead && prop.CanWrite)
                {
                    // Every property is a string, so the cast gives null only when the property
                    // itself is unset.
                    var val = prop.GetValue(this) as string;

                    // A null value means unset and is left out, while an empty string is kept and
                    // will be sent.
                    if (val != null)
                    {
                        // Add cannot hit a duplicate key, because property names within one type
                        // are unique.
                        arr.Add(prop.Name, val);
                    }
                }
            }

            return arr;
        }

        /// <summary>
        /// Copies values only into properties that are still null here, so the first non-null value
        /// wins. For example, with this.ipaddress = "A" and the other instance holding ipaddress
        /// "B" and netmask "M", the result keeps "A" and gains netmask "M". The other instance is
        /// read only for null properties, and if it is null, GetValue then throws.
        /// </summary>
        public void Merge(BaseInfo baseInfo)
        {
            PropertyInfo[] props = typeof(BaseInfo).GetProperties();

            foreach (var prop in props)
            {
                // Only Read/Write
                if (prop.CanRead && prop.CanWrite)
                {
                    // Checking this side first means a value already set here is never
                    // overwritten, even an empty string.
                    if (prop.GetValue(this) == null)
                        prop.SetValue(this, prop.GetValue(baseInfo));
                }
            }
        }
    }
}
