/*
 * Builds the request for the rebootdevice endpoint. The connection id is optional.
 */
namespace VendorHandler.Canon.ScanFront.WebAPI.Request
{
	public class RebootDeviceRequest : CanonRequest
	{
		public override string Resource
		{
			get { return "v2/jsonp/rebootdevice"; }
		}

		public RebootDeviceRequest()
			: base()
		{}

		public RebootDeviceRequest(string connectionId)
			: base(connectionId)
		{}
	}
}
