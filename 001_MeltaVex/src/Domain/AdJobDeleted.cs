/*
 * Soft-delete flag for jobs, stored as a short: 0 means undeleted, 1 means deleted.
 */
namespace MeltaVex.Domain {
	public enum AdJobDeleted : short {
		Undeleted = 0,
		Deleted = 1
	}
}
