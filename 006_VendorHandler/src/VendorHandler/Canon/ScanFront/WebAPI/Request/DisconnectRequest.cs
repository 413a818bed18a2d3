/*
 * Builds the request for the "disconnect" resource, carrying only the base connectionid and
 * callback parameters.
 */
namespace VendorHandler.Canon.ScanFront.WebAPI.Request
{
	public class DisconnectRequest : CanonRequest
	{
		public override string Resource
		{
			get { return "disconnect"; }
		}

		public DisconnectRequest()
		{}

		public DisconnectRequest(string connectionId)
			: base(connectionId)
		{}
	}

}
