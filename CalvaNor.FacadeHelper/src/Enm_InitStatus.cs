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
		Unknown_error_retrieving_status,

		// Names of other versions, each the value with the same meaning
		is_not_initialized = Not_initialized,
		Unknown = Not_initialized,
		is_initializing = Initializing,
		Running = Initializing,
		is_initialized = Initialized,
		Success = Initialized,
		Fertig = Initialized,
		init_error = Initialization_failed,
		Failed = Initialization_failed,
		Unterbrochen = Initialization_failed,
		ErrorRetrievingStatus = Unknown_error_retrieving_status
	}
}
