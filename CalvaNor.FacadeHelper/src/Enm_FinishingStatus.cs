namespace CalvaNor.FaçadeHelper
{
	/// <summary>
	/// This enum defines the status of the merely final stage of initialization of Facade.
	/// </summary>
	public enum Enm_FinishingStatus
	{
		/// <summary>
		/// Facade has not yet been finished.
		/// </summary>
		Not_finished,

		/// <summary>
		/// Facade is being finished.
		/// </summary>
		Finishing,

		/// <summary>
		/// Facade has been finished.
		/// </summary>
		Finished,

		/// <summary>
		/// Finishing of Facade failed.
		/// </summary>
		Finishing_failed,

		/// <summary>
		/// Finishing status could not be retrieved.
		/// </summary>
		Unknown_error_retrieving_status,

		// Names of other versions, each the value with the same meaning
		NotYetStarted = Not_finished,
		is_not_finishing = Not_finished,
		NichtGestartet = Not_finished,
		Unknown = Not_finished,
		Running = Finishing,
		Done = Finished,
		Success = Finished,
		Failed = Finishing_failed,
		Unterbrochen = Finishing_failed,
		ErrorRetrievingStatus = Unknown_error_retrieving_status
	}
}
