namespace CalvaNor.FaçadeHelper
{
	/// <summary>
	/// This enum defines the status of the initialization of Facade.
	/// </summary>
	public enum Enm_InitStatus
	{
		/// <summary>
		/// Facade has not yet been initialized.
		/// </summary>
		Not_initialized,

		/// <summary>
		/// Facade is being initialized.
		/// </summary>
		Initializing,

		/// <summary>
		/// Facade has been initialized.
		/// </summary>
		Initialized,

		/// <summary>
		/// Initialization of Facade failed.
		/// </summary>
		Initialization_failed,

		/// <summary>
		/// Initialization status could not be retrieved.
		/// </summary>
		Unknown_error_retrieving_status
	}
}
