/*
 * The numeric values are explicit and not contiguous (4 and 6 are unused); NULL is InstallData's
 * default.
 */
namespace AppReg.models {
    public enum DeviceVendor {
        NULL = -1, OBREFEN = 0, EPSON = 1, HP = 2, CANON_SF = 3, BROTHER = 5, LEXMARK = 7, SHARP_LEXMARK = 8, SHARP = 9
    };
}
