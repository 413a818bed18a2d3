/*
 * Billing image sizes; Unrecognized at 0 is both the fallback and the default value.
 */
namespace MeltaVex.Domain {
	public enum BillingImageSize {
		Unrecognized = 0,
		Normal = 1,
		Large = 2
	}
}
