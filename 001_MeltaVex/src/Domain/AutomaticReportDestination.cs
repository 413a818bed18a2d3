/*
 * Email delivery formats for automatic reports: CSV is 0 and PDF is 1.
 */
namespace MeltaVex.Domain {
	public enum AutomaticReportDestination {
		Email_CSV,
		Email_PDF
	}
}
