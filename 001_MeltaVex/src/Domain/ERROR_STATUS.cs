namespace MeltaVex.Domain {

	/// <summary>
	/// Affects which errors are shown on the error page.
	/// Only ACTIVE and ONE_TIME will be displayed.
	/// </summary>
	public enum ERROR_STATUS : short {

		/// <summary>
		/// This type of error will be not shown anymore at all.
		/// </summary>
		INACTIVE = 0,

		/// <summary>
		/// This type of error will be shown as long as the issue is present.
		/// </summary>
		ACTIVE = 1,

		/// <summary>
		/// This type of error will be shown only one time but regardless of the error is still present.
		/// </summary>
		ONE_TIME = 2
	}
}
