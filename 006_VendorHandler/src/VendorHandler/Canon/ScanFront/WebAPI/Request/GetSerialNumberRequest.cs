/*
 * Builds the request for the getserialnumber endpoint, using only the base parameters.
 */
namespace VendorHandler.Canon.ScanFront.WebAPI.Request
{
	public class GetSerialNumberRequest : CanonRequest
	{
		public override string Resource
		{
			get { return "v2/jsonp/getserialnumber"; }
		}

		public GetSerialNumberRequest(string connectionId)
			: base(connectionId)
		{}
	}
}
