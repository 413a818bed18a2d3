/*
 * Gives response types a shared, settable Result holding an ErrorCode.
 */
namespace VendorHandler.Canon.ScanFront.WebAPI.Response
{
    interface ICanonResponse
    {
        ErrorCode Result { get; set; }
    }
}
