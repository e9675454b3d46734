/*
 * Exposes soundcard configuration, initialization, volume setting, finishing, primary-soundcard
 * selection, audio locking and device/session notifications as static methods. Every method
 * forwards its arguments unchanged to Soundcard_InnerFaçade_NET and hands back that call's result
 * or out values, except the two registration methods, which go to FaçadeNotifier. Initialization,
 * volume setting and finishing each have a start call that returns an Enm_SC_Result, a status call
 * that reports progress and errors through out parameters, and a wait call. This class keeps no
 * state of its own.
 */
using System;

using CalvaNor.InnerFaçade;
using CalvaNor.FaçadeHelper;


namespace CalvaNor.Façade {
	public static class SoundcardFaçade_DotNet {
		/*****
		 * Configuration process:
		 */
		public static bool SetConfigurationManually_1_Soundcard(SoundcardData[] soundcards, bool withDebugLogging, int logLevel) {
			return Soundcard_InnerFaçade_NET.SetConfigurationManually_1_Soundcard(soundcards, withDebugLogging, logLevel);
		}

		/// <summary>
		/// The two-soundcard variant takes two separate SoundcardData arrays plus the same logging
		/// flag and level, and passes them on in the same order.
		/// </summary>
		public static bool SetConfigurationManually_2_Soundcards(
			SoundcardData[] soundcards_1,
			SoundcardData[] soundcards_2,
			bool withDebugLogging,
			int logLevel)
		{
			return Soundcard_InnerFaçade_NET.SetConfigurationManually_2_Soundcards(soundcards_1, soundcards_2, withDebugLogging, logLevel);
		}

		/*****
		 * Init process:
		 */
		public static Enm_SC_Result StartInit(Enm_InitVolume initVolume) {
			return Soundcard_InnerFaçade_NET.StartInit(initVolume);
		}


		/// <summary>
		/// The status, the error code and the file number that holds error details all come
		/// straight from the inner façade's out parameters.
		/// </summary>
		public static void InitStatus(out Enm_InitStatus initStatus,
				out Enm_SC_Result initError, out int fileNumber_withErrorDetails) {
			Soundcard_InnerFaçade_NET.InitStatus(out initStatus, out initError, out fileNumber_withErrorDetails);
		}


		public static void WaitForInit() {
			// The inner wait call takes a string argument, and this method passes this façade's
			// name as that string.
			Soundcard_InnerFaçade_NET.WaitForInit("SoundcardFaçade_DotNet");
		}


		public static void GetSelectedSoundcards(out string name_soundcard_1, out Guid id_soundcard_1,
				out string name_soundcard_2, out Guid id_soundcard_2) {
			Soundcard_InnerFaçade_NET.GetSelectedSoundcards(out name_soundcard_1, out id_soundcard_1, out name_soundcard_2, out id_soundcard_2);
		}

		public static SoundcardData[] GetSoundcards_ForProcess(string processName) {
			return Soundcard_InnerFaçade_NET.GetSoundcards_ForProcess(processName);
		}
		/*****
		 *	Volume setting process:
		 */
		public static Enm_SC_Result StartSettingVolume(int soundcardNumber, float volumePercent) {
			return Soundcard_InnerFaçade_NET.StartSettingVolume(soundcardNumber, volumePercent);
		}


		/// <summary>
		/// Status is queried per soundcardNumber, using the same number that was given to
		/// StartSettingVolume.
		/// </summary>
		public static void GetStatus_SettingVolume(int soundcardNumber,
				out Enm_VolumeSettingStatus setVolumeStatus, out Enm_SC_Result setVolumeError,
				out float volumePercent, out int fileNumber_withErrorDetails) {
			Soundcard_InnerFaçade_NET.GetStatus_SettingVolume(soundcardNumber, out setVolumeStatus, out setVolumeError, out volumePercent, out fileNumber_withErrorDetails);
		}


		public static void WaitForVolumeSetting(int soundcardNumber, out float setVolume_percent) {
			// The inner method has a different name, Wait_for_Volume. The volume it returns
			// through its out parameter is passed back to the caller as setVolume_percent.
			Soundcard_InnerFaçade_NET.Wait_for_Volume(soundcardNumber, out setVolume_percent);
		}

		/*****
		 *	Finish process:
		 */
		public static Enm_SC_Result StartFinishing() {
			return Soundcard_InnerFaçade_NET.StartFinishing();
		}


		public static void FinishingStatus(out Enm_FinishingStatus finishingStatus,
				out Enm_SC_Result finishingError, out int fileNumber_withErrorDetails) {
			Soundcard_InnerFaçade_NET.FinishingStatus(out finishingStatus,
				out finishingError, out fileNumber_withErrorDetails);
		}


		public static void WaitForFinish() {
			Soundcard_InnerFaçade_NET.WaitForFinish("SoundcardFassade_DotNet");
		}
		/*****
		 * Miscellaneous:
		 */
		public static void SetPrimarySoundcard(int newPrimarySoundcardNo) {
			Soundcard_InnerFaçade_NET.SetPrimarySoundcard(newPrimarySoundcardNo);
		}


		/*****
		 * Audio lock management:
		 */
		public static ExternalOpLock_Result StartAudioLock() {
			return Soundcard_InnerFaçade_NET.StartAudioLock();
		}

		/// <summary>
		/// The int argument is forwarded to the inner EndAudioLock. The return type here is
		/// Enm_ExternalOpLock_Result, which differs from StartAudioLock's ExternalOpLock_Result.
		/// </summary>
		public static Enm_ExternalOpLock_Result EndAudioLock(int number) {
			return Soundcard_InnerFaçade_NET.EndAudioLock(number);
		}

		/*****
		 * Getting event notifications:
		 */
		public static void Register_ForDeviceNotification(bool shallRegister, string registrationName, Soundcard_AddedOrRemoved_Handler callback) {
			// Registration bypasses the inner façade and goes to FaçadeNotifier, with the flag,
			// name and callback passed unchanged.
			FaçadeNotifier.Register_ForDeviceNotification(shallRegister, registrationName, callback);
		}

		public static void Register_ForSessionNotification(bool shallRegister, string registrationName, SoundcardSession_AddedOrRemoved_Handler callback) {
			FaçadeNotifier.Register_ForSessionNotification(shallRegister, registrationName, callback);
		}

	}
}
