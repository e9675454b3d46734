using System;
using System.Linq;
using System.Runtime.Serialization;

namespace CalvaNor.FaçadeHelper
{
	/// <summary>
	/// This enum notes the result of operations and is used in returns from Facade methods.
	/// </summary>
	[DataContractAttribute]
	public enum Enm_SC_Result
	{
		///////////////////////////////////////////////////////////////////////////////////////////////////////
		////// Initialization

		/// <summary>
		/// OK state or all is finished as it should be.
		/// </summary>
		[EnumMember]
		OK = 00000,

		/// <summary>
		/// Facade has not been correctly configured.
		/// </summary>
		[EnumMember]
		Error_configuration_failed = 00005,

		/// <summary>
		/// Operation on facade is performed that requires that facade be initialized.
		/// </summary>
		[EnumMember]
		Error_not_initialized = 00010,

		/// <summary>
		/// Status of initialization could not be retrieved.
		/// </summary>
		[EnumMember]
		Error_initialization_status_not_retrievable = 00011,

		/// <summary>
		/// Initialization failed.
		/// </summary>
		[EnumMember]
		Error_initialization_failed = 00012,

		/// <summary>
		/// It has not been requested to initialize facade, but already finished
		/// has been requested.
		/// </summary>
		[EnumMember]
		Error_initialization_failed_already_finished = 00013,

		/// <summary>
		/// Initialization status checking loop has been cancelled due to fatal error
		/// when retrieving the status.
		/// (Fatal error means that the error requires that we stop the initialization
		/// state checking loop, because it cannot be performed properly.)
		/// </summary>
		[EnumMember]
		Error_in_initialization_status_retrieval = 00014,


		///////////////////////////////////////////////////////////////////////////////////////////////////////
		////// Finishing

		/// <summary>
		/// Facade has already been finished or is finishing in progress.
		/// </summary>
		[EnumMember]
		Error_finished = 00020,

		/// <summary>
		/// Status of finishing could not be retrieved.
		/// </summary>
		[EnumMember]
		Error_finishing_status_not_retrievable = 00021,

		/// <summary>
		/// Finishing failed.
		/// </summary>
		[EnumMember]
		Error_finishing_failed = 00022,

		/// <summary>
		/// Finishing failed due to failed stopping of part ear trumpet.
		/// </summary>
		[EnumMember]
		Error_finishing_failed__part_ear_trumpet = 00023,

		/// <summary>
		/// Finishing failed due to a COM error.
		/// </summary>
		[EnumMember]
		Error_finishing_failed__COM_error = 00024,

		/// <summary>
		/// Finishing status checking loop has been cancelled due to fatal error
		/// when retrieving the status.
		/// (Fatal error means that the error requires that we stop the initialization
		/// state checking loop, because it cannot be performed properly.)
		/// </summary>
		[EnumMember]
		Error_in_finishing_status_retrieval = 00025,


		///////////////////////////////////////////////////////////////////////////////////////////////////////
		////// Set Volume

		/// <summary>
		/// Set Volume: Status of setting volume could not be retrieved.
		/// </summary>
		[EnumMember]
		Error_set_volume_status_not_retrievable = 00030,

		/// <summary>
		/// Set Volume: Setting volume failed.
		/// </summary>
		[EnumMember]
		Error_set_volume_failed = 00031,

		/// <summary>
		/// Set Volume: Operation cancelled by finishing or by issueing new set volume.
		/// </summary>
		[EnumMember]
		Error_set_volume_cancelled = 00032,

		/// <summary>
		/// Set Volume: External operation requesting operation status
		/// but the operation does not exist.
		/// </summary>
		[EnumMember]
		Error_set_volume_operation_does_not_exist = 00033,

		/// <summary>
		/// Set Volume: Error in set volume operation, but not fatal.
		/// </summary>
		[EnumMember]
		Error_in_set_volume_operation__not_fatal = 00034,

		/// <summary>
		/// Set Volume: Setting volume could not be cancelled due to error,
		/// which is not a fatal error.
		/// This applies to finishing done due to closing application.
		/// </summary>
		[EnumMember]
		Error_finishing_setting_volume_failed = 00035,

		/// <summary>
		/// Set Volume: Status of setting volume operation failed.
		/// </summary>
		[EnumMember]
		Error_in_set_volume_status_retrieval = 00036,


		/// <summary>
		/// Soundcard number is invalid.
		/// </summary>
		[EnumMember]
		Error_soundcard_number_invalid = 00040,

		/// <summary>
		///	The volume that was requested to be set and that has been forwarded did not
		///	appear to be in range <0%, 100%>.
		/// </summary>
		[EnumMember]
		Error_volume_invalid = 00041,


		///////////////////////////////////////////////////////////////////////////////////////////////////////
		////// Set primary soundcard

		/// <summary>
		/// Setting primary soundcard failed.
		/// </summary>
		[EnumMember]
		Error_set_primary_soundcard_failed = 00050,

		/// <summary>
		/// Setting to second soundcard is impossible because it does not exist.
		/// </summary>
		[EnumMember]
		Error_set_primary_soundcard_failed__cannot_set_to_second_soundcard_because_none_is_defined = 00051,

		/// <summary>
		/// The number of primary soundcard to set is invalid.
		/// </summary>
		[EnumMember]
		Error_set_primary_soundcard_failed__primary_soundcard_number_is_invalid = 00052,

		/// <summary>
		/// The first soundcard was to be set, but it does not exist.
		/// </summary>
		[EnumMember]
		Error_set_primary_soundcard_failed__no_first_soundcard_available = 00053,

		/// <summary>
		/// The second soundcard was to be set, but it does not exist.
		/// </summary>
		[EnumMember]
		Error_set_primary_soundcard_failed__no_second_soundcard_available = 00054,

		/// <summary>
		/// The error has occurred so the operation has not been executed due to
		/// bad timing and that is because the soundcard list has not been yet initialized
		/// or does not exist, or has been already reset.
		/// </summary>
		[EnumMember]
		Error_set_primary_soundcard_failed__called_too_early__soundcard_list_not_yet_initialized = 00055,

		/// <summary>
		/// The error has occurred so the operation has not been executed due to
		/// bad timing and that is because ear trumpet is not running and connected,
		/// either not yet or no longer.
		/// </summary>
		[EnumMember]
		Error_set_primary_soundcard_failed__called_too_early_or_too_late__ear_trumpet_is_not_running_and_connected = 00056,

		/// <summary>
		/// See explanation to <see cref="Error_setting_volume_failed_partially__up_to_master_volume"/>.
		/// Setting up to master mute.
		/// </summary>
		[EnumMember]
		Error_setting_volume_failed_partially__up_to_master_mute = 00060,

		/// <summary>
		/// Assume it takes up to such point.
		///
		/// 1. Master mute set	<--- we assume it terminates failed somewhere here
		/// 2. Master volume	(90%) <--- .. or here, we cannot know
		///
		/// So our safe assumption here is that the master mute has been set successfully
		/// and therefor failure occurred somewhere along master volume.
		/// </summary>
		[EnumMember]
		Error_setting_volume_failed_partially__up_to_master_volume = 00061,

		/// <summary>
		/// Assume it takes up to such point.
		///
		/// 2. Master volume
		/// 3. Channel volume	(80%) <--- failure occurred somewhere at this set up of channel volume
		///
		/// </summary>
		[EnumMember]
		Error_setting_volume_failed_partially__up_to_channel_volume = 00062,

		/// <summary>
		/// Assume it takes up to such point.
		///
		/// 1. Master mute
		/// 2. Master volume
		/// 3. Channel volume{ 4. Session mute set	<--- we assume termination failure occurred somewhere after this step
		/// 5.Session master volume(80 %)	<--- failure occurred somewhere around here, we cannot tell...
		///  6. Session Channel volume	(80%)	<--- ... or up to this steps because we do not really know
		///  }x16 ... how fast this block is executed in loop and that is two matters. 1. the volume has changed 2. matters for controls of the standard device has already been changed.
		/// 
		/// Interesting temporary conclusion:
		///
		/// Lest Assume vs. Let the Trumpet Confirm:
		/// Lets assume we read volume right after setting it ... this will not work. Since the Trumpet can update asynchroniously
		/// after some short time (hundress of milliseconds), reading just after the moment could read an old value.
		/// 
		/// </summary>
		[EnumMember]
		Error_setting_volume_failed_partially__up_to_session_mute = 00063,

		/// <summary>
		/// Assume it takes up to such point.
		///
		/// {..
		/// 5 Session master volume	(80 %) <--- failure occurred somewhere along this step
		/// 6. Session Channel volume	(80%)
		/// ... } x 16
		///
		/// </summary>
		[EnumMember]
		Error_setting_volume_failed_partially__up_to_session_volume = 00064,

		/// <summary>
		/// Assume it takes up to such point.
		///
		/// {..
		/// 6. Session Channel volume	(80%) <--- failure occurred somewhere along this step
		/// ... } x 16
		///
		/// </summary>
		[EnumMember]
		Error_setting_volume_failed_partially__up_to_session_channel_volume = 00065,



		/// <summary>
		/// First soundcard has been lost.
		/// </summary>
		[EnumMember]
		Error_first_soundcard_lost = 00070,

		/// <summary>
		/// Second soundcard has been lost.
		/// </summary>
		[EnumMember]
		Error_second_soundcard_lost = 00071,



		///////////////////////////////////////////////////////////////////////////////////////////////////////



		/// <summary>
		/// Thread has finished prematurely.
		/// </summary>
		[EnumMember]
		Error_thread_finished_prematurely = 00100,

		/// <summary>
		/// Single operation that is supposed to be executed once has been
		/// executed twice.
		/// </summary>
		[EnumMember]
		Error_single_operation_executed_twice = 01000,

		/// <summary>
		/// Not implemented.
		/// </summary>
		[EnumMember]
		Error_not_implemented = 02000,

		/// <summary>
		/// Generic error: invalid operation.
		/// </summary>
		[EnumMember]
		Error_invalid_operation = 02001,

		/// <summary>
		/// Generic error: invalid arguments.
		/// </summary>
		[EnumMember]
		Error_invalid_arguments = 02002,

		/// <summary>
		/// Generic error: invalid cast.
		/// </summary>
		[EnumMember]
		Error_invalid_cast = 02003,

		/// <summary>
		/// Generic error: index out of range.
		/// </summary>
		[EnumMember]
		Error_index_out_of_range = 02004,

		/// <summary>
		/// COM operation failed.
		/// </summary>
		[EnumMember]
		Error_COM_operation_failed = 03000,

		/// <summary>
		/// Error occurred while retrieving contents of the error file.
		/// </summary>
		[EnumMember]
		Error_while_retrieving_error_log = 05000,

		/// <summary>
		/// Undefined error.
		/// </summary>
		[EnumMember]
		Error_other = 99999,

		// Names of other versions, each the value with the same meaning
		Exception = Error_other,
		ExNotImplemented = Error_not_implemented,
		ExOperationNotSupported = Error_invalid_operation,
		ExInvalidValue = Error_invalid_arguments,
		ExInvalidCast = Error_invalid_cast,
		IndexOutOfRange = Error_index_out_of_range,
		OperationExecutedTwice_NO_AUDIO_CAN_BE_PLAYED = Error_single_operation_executed_twice,
		Master_Mute_SetVolume_ERROR = Error_setting_volume_failed_partially__up_to_master_mute,
		Master_Volume_SetVolume_ERROR = Error_setting_volume_failed_partially__up_to_master_volume,
		Channel_Volume_SetVolume_ERROR = Error_setting_volume_failed_partially__up_to_channel_volume,
		Session_Mute_SetVolume_ERROR = Error_setting_volume_failed_partially__up_to_session_mute,
		Session_Volume_SetVolume_ERROR = Error_setting_volume_failed_partially__up_to_session_volume,
		Session_Channel_Volume_SetVolume_ERROR = Error_setting_volume_failed_partially__up_to_session_channel_volume,
		Success = OK,
		Ok = OK,
		ÜnbekannterFehler = Error_other,
		InitializationFaultCode = Error_initialization_failed,
		InternalError = Error_thread_finished_prematurely,
		NoServer = Error_initialization_failed_already_finished,
		SetVolumeFaultCode = Error_set_volume_failed,
		UNKNOWN_SET_SOUNDCARD_VOLUME_ERROR = Error_set_volume_failed,
		get__Status_Failed = Error_in_set_volume_status_retrieval,
		WrongSoundcardNumber = Error_soundcard_number_invalid,
		SoundcardNumber_Is_Not_1_or_2 = Error_soundcard_number_invalid,
		ChangeError_InitializationVolume = Error_volume_invalid,
		VolumeSettingTerminated = Error_set_volume_operation_does_not_exist,
		TerminationFaultCode = Error_finishing_setting_volume_failed,
		UNKNOWN_FINISH_SET_SOUNDCARD_VOLUME_ERROR = Error_finishing_setting_volume_failed,
		SET_VOLUME_CANCELLED_BY_CALL_TO_FINISHED = Error_set_volume_cancelled,
		SoftwareError = Error_thread_finished_prematurely,
		UnchangeableError = Error_finishing_failed,
		Soundcard_Device_May_Have_Been_Removed_By_Windows = Error_first_soundcard_lost,
		Soundcard_2_Device_May_Have_Been_Removed_By_Windows = Error_second_soundcard_lost,
		FirstDeviceNotAvailable = Error_set_primary_soundcard_failed__no_first_soundcard_available,
		SecondDeviceNotAvailable = Error_set_primary_soundcard_failed__no_second_soundcard_available,
		SecondDeviceNotAvailableAtChange = Error_set_primary_soundcard_failed__no_second_soundcard_available,
		InvalidValue_PrimaryDeviceNumber = Error_set_primary_soundcard_failed__primary_soundcard_number_is_invalid,
		SetPrimaryDeviceNumber_calledTooEarly = Error_set_primary_soundcard_failed__called_too_early__soundcard_list_not_yet_initialized,
		InternalPrimaryDeviceInvalidAtChange = Error_set_primary_soundcard_failed,
		SoundcardSelectionException = Error_set_primary_soundcard_failed,
		PrimärstellungEinerSoundkarteÄndernHatAllgemeinenFehler = Error_set_primary_soundcard_failed,
		AufräumenHatAllgmeinenFehler = Error_finishing_failed,
		AufräumenStartenHatAllgmeinenFehler = Error_finishing_failed,
		AufräumenWurdeBereitsGestartet = Error_finished,
		LautstärkeInitialisierungHatAllgmeinenFehler = Error_initialization_failed,
		LautstärkeInitialisierungHatFehlerhaftesArgument = Error_invalid_arguments,
		LautstärkeInitialisierungHatNochNichtFertigEingeleitet = Error_not_initialized,
		LautstärkeInitialisierungStartenHatAllgmeinenFehler = Error_initialization_failed,
		LautstärkeisetzenHatAllgmeinenFehler = Error_set_volume_failed,
		LautstärkestatusAbfragenHatAllgmeinenFehler = Error_set_volume_status_not_retrievable
	}
}
