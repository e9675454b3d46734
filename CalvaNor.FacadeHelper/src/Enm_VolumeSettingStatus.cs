namespace CalvaNor.FaçadeHelper
{
	/// <summary>
	/// This enum defines the status of setting the digital and analog volume
	/// of soundcardes having names given and of sessions having process names given.
	/// </summary>
	public enum Enm_VolumeSettingStatus
	{
		/// <summary>
		/// Volume has not yet been set.
		/// </summary>
		Volume_not_set,

		/// <summary>
		/// Volume is being set.
		/// </summary>
		Setting_volume,

		/// <summary>
		/// Volume has been set.
		/// </summary>
		Volume_set,

		/// <summary>
		/// Volume setting failed.
		/// </summary>
		Setting_volume_failed,

		/// <summary>
		/// Previous operation of this kind does not exist.
		/// This means, the request to set volume is new.
		/// </summary>
		None_operation_does_not_exist = 5,

		/// <summary>
		/// Volume setting status could not be retrieved.
		/// </summary>
		Unknown_error_retrieving_status = 4,

		// Names of other versions, each the value with the same meaning
		NOT_YET_STARTED = Volume_not_set,
		RUNNING = Setting_volume,
		FINISHED = Volume_set,
		FAILED = Setting_volume_failed,
		_5_Terminated = None_operation_does_not_exist,
		_4_SoundcardError = Setting_volume_failed,
		_3_ComponentError = Setting_volume_failed,
		ParameterError = Unknown_error_retrieving_status,
		MainThreadOk = Volume_not_set,
		MainThreadWorking = Setting_volume,
		MainThreadError = Setting_volume_failed,
		TimingThreadWork = Volume_set,
		MainThreadErrorFinally = Setting_volume_failed
	}
}
