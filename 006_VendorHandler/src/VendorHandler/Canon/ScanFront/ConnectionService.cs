#pragma warning disable CS1591,CS8618,CS8600,CS8632

using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using VendorHandler.Canon.ScanFront.WebAPI;
using VendorHandler.Canon.ScanFront.WebAPI.Request;
using VendorHandler.Canon.ScanFront.WebAPI.Response;
using VendorHandler.Epson.EpsonOpenPlatform.Network;
using VendorHandler.Epson.EpsonOpenPlatform.OpenPlatform;

namespace VendorHandler.Canon.ScanFront
{
    /// <summary>
    /// Talks to one scanner at one IP; holds a connection id that later calls reuse.
    /// </summary>
    public class ConnectionService
    {


        // Properties
        public static log4net.ILog Log = log4net.LogManager.GetLogger(typeof(ConnectionService));

        private string _ip;
        private string _connectionId;
        /// <summary>
        /// Always false here, so URL is always plain http.
        /// </summary>
        private bool IsSSL = false;

        private RestClient Client;
        
        /// <summary>
        /// Endpoint URL
        /// </summary>
        public string URL { get; private set; }

        /// <summary>
        /// Last ErrorCode which was received from device
        /// </summary>
        public ErrorCode LastError { get; private set; }

        /// <summary>
        /// Passing an existing connectionId makes Connect skip the handshake and reuse it.
        /// </summary>
        public ConnectionService(string ip, string connectionId = null)
        {
            _ip = ip;
            _connectionId = connectionId;
            URL = $"http{(IsSSL ? "s" : "")}://{_ip}/";
            Client = new RestClient(URL);
        }

        /// <summary>
        /// Set a new connection with the scanner
        /// </summary>
        /// <returns>True if successful, otherwise false</returns>
        public bool Connect(string password = null)
        {
            
            // An already held id counts as connected; no request is sent.
            if (!string.IsNullOrEmpty(_connectionId))
                return true;

            Log.Debug($"Connecting to {_ip}");

            // Will return token id, so saved for later use
            var request = new ConnectRequest().GetRequest(Method.GET);

            var resp = MakeRequest<ConnectResponse>(request);

            // A first reply with no tempid means no password step is needed and its connectionId
            // is used directly.
            if (LastError == ErrorCode.Success)
            {
                if (!string.IsNullOrEmpty(resp.tempid))
                {
                    // Return connection id
                    request = new ConnectRequest(connectionId: null, pwid: EncodePwid(password, resp.tempid)).GetRequest();

                    resp = MakeRequest<ConnectResponse>(request);

                    if (LastError != ErrorCode.Success)
                    {
                        // Unsuccessful authorization 
                        return false;
                    }
                }
                
                // Only stored after success, so a failed login leaves the service disconnected.
                _connectionId = resp.connectionId;

                Log.Debug($"Connected to {_ip} {this._connectionId}");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Disconnects from the scanner
        /// </summary>
        /// <returns>True if successful, otherwise false</returns>
        public bool Disconnect()
        {
            if (!string.IsNullOrEmpty(_connectionId))
            {
                var request = new DisconnectRequest(_connectionId).GetRequest();
                
                // Success is judged from LastError set in MakeRequest, not from returned data.
                MakeRequest<CanonResponse>(request); // no reply from device

                // The id is cleared only on success, so a failed disconnect can be retried.
                if (LastError == ErrorCode.Success)
                {
                    _connectionId = null;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reboots the device
        /// </summary>
        /// <returns>True if successful, otherwise false</returns>
        public bool RebootDevice()
        {
            if (!string.IsNullOrEmpty(_connectionId))
            {
                var request = new RebootDeviceRequest(_connectionId).GetRequest();
                
                MakeRequest<CanonResponse>(request); // no reply from device
                
                return LastError == ErrorCode.Success;

            }
            return false;
        }

        /// <summary>
        /// Sets the base info (IP, network settings etc)
        /// </summary>
        /// <param name="info"></param>
        /// <returns>True if successful, otherwise false</returns>
        public bool SetBaseInfo(BaseInfo info)
        {
            bool result = true;
            int step = 5;
            // Only non-null properties are sent, so unset fields are left unchanged on the device.
            var arr = info.GetArray();

            // Settings go in batches of five; with 12 entries the loop sends 5, 5, 2. Since the
            // bound uses <=, a count of 10 also sends a final empty batch, and a count of 0 sends
            // one empty batch.
            for (int i = 0; i <= arr.Count; i += step)
            {
                var request = new SetBaseInfoRequest(arr.Skip(i).Take(step).ToDictionary(x => x.Key, x => x.Value), _connectionId).GetRequest();

                MakeRequest<CanonResponse>(request); // no reply from device

                // One failed batch makes the whole result false, but later batches are still sent.
                result &= LastError == ErrorCode.Success;
            }


            return result;
        }

        /// <summary>
        /// Gets the base info and Set in to model
        /// </summary>
        /// <param name="info"></param>
        /// <returns>Base info merged from all successful responses</returns>
        public BaseInfo GetBaseInfo(IEnumerable<string> info)
        {
            BaseInfo inf = new BaseInfo();
            int step = 5;

            // Names are requested five at a time; the <= bound gives one extra empty request when
            // the count is a multiple of five, including zero.
            for (int i = 0; i <= info.Count(); i += step)
            {
                var request = new GetBaseInfoRequest(info.Skip(i).Take(step), _connectionId).GetRequest();

                var response = MakeRequest<GetBaseInfoResponse>(request);

                if (LastError == ErrorCode.Success)
                {
                    // Merge fills only fields still null, so the first batch that returns a value
                    // wins.
                    inf.Merge(response);
                }
            }
            return inf;

        }

        /// <summary>
        /// Gets the serial number which was set on device
        /// </summary>
        /// <returns>Serial number if successful, otherwise null</returns>
        public string GetSerialNumber()
        {
            var request = new GetSerialNumberRequest(_connectionId).GetRequest();

            var response = MakeRequest<GetSerialNumberResponse>(request);

            // Returns null on any failure, including an unreachable device.
            if (LastError == ErrorCode.Success)
                return response.serialnumber;

            return null;
        }

        private string EncodePwid(string password, string tempId)
        {
            //pwid = MD5(MD5(password) + tempid)
            return MeltaVex.Utils.MD5Ex.ComputeMd5String(MeltaVex.Utils.MD5Ex.ComputeMd5String(password) + tempId);
        }

        /// <summary>
        /// Make an API call and deserialize the response. 
        /// 
        /// Only this function can set value LastError
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <returns></returns>
        private T MakeRequest<T>(RestRequest request) where T : ICanonResponse, new()
        {
            var response = Client.Execute<T>(request);

            if (response.IsSuccessful)
            {
                // On an HTTP success the device's own result code decides LastError, so a 200
                // reply can still be a failure.
                LastError = response.Data.Result;
            }
            else
            {
                // Transport failures collapse to one code; the HTTP status is not kept.
                LastError = ErrorCode.Unsuccessful;
            }

            Log.Debug($"Request {_ip} {request.Resource} {LastError.ToString()}");
            
            // May be null or default when the call failed, so callers check LastError before
            // reading it.
            return response.Data; // Handle result
        }

    }

}
