/*
 * Writes device settings through the setbaseinfo endpoint. Each key/value pair in Arguments
 * becomes a request parameter, added after connectionid and callback.
 */
using System.Collections.Generic;
using RestSharp;

namespace VendorHandler.Canon.ScanFront.WebAPI.Request
{
	public class SetBaseInfoRequest : CanonRequest
	{
		/// <summary>
		/// This is a public field, so callers may replace it after construction. It must be
		/// non-null when GetRequest runs.
		/// </summary>
		public Dictionary<string , string> Arguments;

		public override string Resource
		{
			get { return "v2/jsonp/setbaseinfo"; }
		}

		public SetBaseInfoRequest(Dictionary<string, string> arguments, string connectionId)
			: base(connectionId)
		{
			Arguments = arguments;
		}

		public override RestRequest GetRequest(Method method = Method.GET)
		{
			var request = CreateRequest(method);
			AddArguments(request, GetArguments());
			AddArguments(request, Arguments);
			return request;
		}
	}
}
