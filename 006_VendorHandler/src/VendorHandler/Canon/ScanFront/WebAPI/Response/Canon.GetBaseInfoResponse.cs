/*
 * Reply is itself a BaseInfo, so Merge accepts it directly, and Result carries the status.
 */
namespace VendorHandler.Canon.ScanFront.WebAPI.Response
{
    public class GetBaseInfoResponse : BaseInfo, ICanonResponse
    {
        public ErrorCode Result { get; set; }    
    }
}
