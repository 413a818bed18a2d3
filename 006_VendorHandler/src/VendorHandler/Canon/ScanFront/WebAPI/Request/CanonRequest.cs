/*
 * Serves as the base for ScanFront Web API requests. Each subclass supplies its Resource path, and
 * GetRequest builds a RestSharp request for that path and adds connectionid and callback as
 * parameters when they are set. Subclasses override GetRequest to add their own parameters after
 * these.
 */
using System.Collections.Generic;
using RestSharp;

namespace VendorHandler.Canon.ScanFront.WebAPI.Request
{
	public abstract class CanonRequest
	{
		public abstract string Resource { get; }

		public string connectionid { get; set; }

		public string callback { get; set; }

		public CanonRequest(string connectionId = null)
		{
			connectionid = connectionId;
		}

		public virtual RestRequest GetRequest(Method method = Method.GET)
		{
			var request = CreateRequest(method);
			AddArguments(request, GetArguments());
			return request;
		}

		protected RestRequest CreateRequest(Method method)
		{
			return new RestRequest(Resource, method, DataFormat.Json);
		}

		protected void AddArguments(RestRequest request, Dictionary<string, string> arguments)
		{
			foreach (var param in arguments)
			{
				request.AddParameter(param.Key, param.Value);
			}
		}

		protected void AddArguments(RestRequest request, IEnumerable<string> arguments)
		{
			foreach (var param in arguments)
			{
				// Adds each name as a parameter with a null value, for requests that list field
				// names only.
				request.AddParameter(param, null);
			}
		}

		public Dictionary<string, string> GetArguments()
		{
			var args = new Dictionary<string, string>();
			// Null or empty values are skipped. With neither value set, the dictionary is empty
			// and no parameters are added.
			if (!string.IsNullOrEmpty(connectionid))
			{
				args.Add("connectionid", connectionid);
			}
			if (!string.IsNullOrEmpty(callback))
			{
				args.Add("callback", callback);
			}
			return args;
		}
	}
}
