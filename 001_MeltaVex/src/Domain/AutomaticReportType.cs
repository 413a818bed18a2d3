/*
 * Schedules for automatic reports, numbered implicitly: Monthly 0, Weekly 1, Daily 2.
 */
namespace MeltaVex.Domain {
	public enum AutomaticReportType {
		Monthly,
		Weekly,
		Daily
	}
}
