/*
 * Builds the request for the "connect" resource. It adds a pwid parameter after the base arguments
 * when pwid is non-empty.
 */
using RestSharp;

namespace VendorHandler.Canon.ScanFront.WebAPI.Request
{
	public class ConnectRequest : CanonRequest
	{
		public override string Resource
		{
			get { return "connect"; }
		}

		public string pwid { get; set; }

		public ConnectRequest()
		{}

		public ConnectRequest(string connectionId, string pwid = null)
			: base(connectionId)
		{
			this.pwid = pwid;
		}

		public override RestRequest GetRequest(Method method = Method.GET)
		{
			// This is equivalent to CreateRequest.
			var request = new RestRequest(Resource, method, DataFormat.Json);
			AddArguments(request, GetArguments());
			if (!string.IsNullOrEmpty(pwid))
			{
				request.AddParameter("pwid", pwid);
			}
			return request;
		}
	}
}
