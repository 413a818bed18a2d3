/*
 * Queries the getbaseinfo endpoint. After the base arguments, it sends each requested field name
 * as a parameter with no value.
 */
using System.Collections.Generic;
using RestSharp;

namespace VendorHandler.Canon.ScanFront.WebAPI.Request
{
	public class GetBaseInfoRequest : CanonRequest
	{
		private IEnumerable<string> Arguments;

		public override string Resource
		{
			get { return "v2/jsonp/getbaseinfo"; }
		}

		public GetBaseInfoRequest(IEnumerable<string> arguments, string connectionId)
			: base(connectionId)
		{
			Arguments = arguments;
		}

		public override RestRequest GetRequest(Method method = Method.GET)
		{
			var request = CreateRequest(method);
			AddArguments(request, GetArguments());
			// Arguments must not be null, because AddArguments iterates over it.
			AddArguments(request, Arguments);
			return request;
		}
	}
}
