/*
 * Byte-sized result codes for the scanner API: 0 is Success, 1–15 are specific failures, 99 is a
 * generic error and 100 means unsuccessful.
 */
using VendorHandler.Canon.ScanFront;

namespace VendorHandler.Canon.ScanFront
{
    public enum ErrorCode : byte
    {
        Success = 0,
        ErrorIllegalAccess = 1,
        ErrorInvalidConnectionId = 2,
        ErrorScanning = 3,
        ErrorNotScanning = 4,
        ErrorIncorrectParam = 5,
        ErrorInvalidParamName = 6,
        ErrorInvalidParamValue = 7,
        ErrorInvalidApi = 8,
        ErrorNoDevice = 9,
        ErrorCommuniationFault = 10,
        ErrorNotEnoughtMemory = 11,
        ErrorFileExists = 12,
        ErrorAccessDenied = 13,
        ErrorPathNotFound = 14,
        ErrorDirNotEmpty = 15,
        Error = 99,
        Unsuccessful = 100,
    }
}
