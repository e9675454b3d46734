/*
 * Keeps one process-wide MMDeviceSet, built by Initialize, and turns CoreAudioApi device states,
 * data-flow directions and audio sessions into readable text for logs. Initialize must run before
 * MMDevices is read. Until it succeeds, MMDevices throws and MMDevices_or_NULL returns null.
 */
namespace CalvaNor.Hardware.MM
{
	using System;
	using System.Linq;
	using CalvaNor.Base;
	using CoreAudioApi;

    public static class MMHelper
    {
        /// <summary>
        /// Stays null until Initialize has built a set without throwing.
        /// </summary>
        private static MMDeviceSet _mmDevices;

        public static MMDeviceSet MMDevices
        {
            get
            {
                try
                {
                    // This InvalidOperationException is caught just below and wrapped, so callers
                    // see a plain Exception with it as the inner exception.
                    if (_mmDevices == null)
                        throw new InvalidOperationException("This method is called too early - the MM devices have not yet been initialize in MMHelper.Initialize.");
                    return _mmDevices;
                }
                catch (Exception ex)
                {
                    throw new Exception($"MMHelper.get_MMDevices error: ", ex);
                }
            }
        }

        /// <summary>
        /// For callers that may run before Initialize, or after it failed, and can handle null
        /// themselves.
        /// </summary>
        public static MMDeviceSet MMDevices_or_NULL => _mmDevices;

        // *********************************************************
			 
        public static void Initialize()
        {
            // A failure is only logged, never thrown, so startup goes on without CoreAudio
            // devices. _mmDevices keeps its previous value, which is null on a first call.
            try
            {
                _mmDevices = new MMDeviceSet();
            }
            catch (Exception ex)
            {
                SCLogger.Log("MMHelper.Initialize error: The MM devices provided by CoreAudioApi cannot be used. Error details: {0}   {1}", Environment.NewLine,
                    ex.FullMessage_ForLog());
            }
        }

		// *********************************************************


		private const EDeviceState DEVICE_STATE_0 = (EDeviceState)0;


		public static string Describe(this EDeviceState deviceState)
		{
			// Each of the three flags is tested on its own. ACTIVE|UNPLUGGED gives "active, cable
			// unplugged, hardware connected", and state 0 gives "not active, cable plugged,
			// hardware connected".
			var a_aktiv = (deviceState & EDeviceState.DEVICE_STATE_ACTIVE) != 0 ? "active" : "not active";
			var a_verkabelt = (deviceState & EDeviceState.DEVICE_STATE_UNPLUGGED) != 0 ? "cable unplugged" : "cable plugged";
			var a_verfuegbar = (deviceState & EDeviceState.DEVICE_STATE_NOTPRESENT) != 0 ? "hardware missing" : "hardware connected";

			var result = String.Join(", ", a_aktiv, a_verkabelt, a_verfuegbar);
			return result;
		}

		public static string Describe(this EDataFlow dataFlow)
		{
			if (dataFlow == EDataFlow.eRender)
				return "loudspeaker";
			if (dataFlow == EDataFlow.eCapture)
				return "microphone";
			// Any direction other than render or capture falls back to its enum name.
			return dataFlow.ToString();
		}

		// *********************************************************

		public static string DescribeFull(this AudioSessionControl sessionControl)
		{
			// Null gives a marker string instead of throwing, so this can be used inside log
			// messages.
			if (sessionControl == null)
				return "NULL-SessionControl";
			return $"AudioSessionControl [\"{sessionControl.DisplayName}\", Session \"{sessionControl.SessionIdentifier}\", SessionInstance \"{sessionControl.SessionInstanceIdentifier}\", Status {sessionControl.State}]";
		}

		public static string DescribeShort(this AudioSessionControl sessionControl)
		{
			if (sessionControl == null)
				return "NULL-SessionControl";
			// A session with a blank or whitespace-only DisplayName is reported as "Standard".
			if (String.IsNullOrWhiteSpace(sessionControl.DisplayName))
				return "Standard";
			return sessionControl.DisplayName;
		}
	}
}
