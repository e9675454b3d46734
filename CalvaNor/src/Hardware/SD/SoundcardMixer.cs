/*
 * Declares the structs passed to winmm mixer functions and the P/Invoke bindings that take them.
 * MIXERCAPS is filled by mixerGetDevCaps and read by DeviceMixerHandle for the product name.
 * MIXERCONTROLDETAILS is passed by pointer to the get and set control-detail calls. WinmmWrapper
 * exposes the ANSI exports under names without the A suffix.
 */
namespace CalvaNor.Hardware.SD
{
    using CalvaNor.Base;
	using CalvaNor.Internal;
	using System;
	using System.Runtime.InteropServices;
	using static SOUNDCARD_CONSTANTS;

    public struct MIXERCAPS
    {
        [FieldPos(0)]
        public UInt16 wMid;
        [FieldPos(1)]
        public UInt16 wPid;
        [FieldPos(2)]
        public UInt32 vDriverVersion;
        /// <summary>
        /// An inline fixed buffer of 32 sbytes, matching MAXPNAMELEN. It keeps the name inside the
        /// struct, so sizeof(MIXERCAPS) includes it.
        /// </summary>
        public unsafe fixed sbyte szPname[32];
        [FieldPos(4)]
        public UInt32 fdwSupport;
        [FieldPos(5)]
        public UInt32 cDestinations;


        public unsafe override string ToString()
        {
            string name;
            // fixed pins the buffer so its address can be taken. The string constructor stops at
            // the first zero byte.
            fixed (sbyte* namePtr = szPname)
                name = new String(namePtr);

            return $"Mixer [Manufacturer {wMid}, product {wPid}, driver version {vDriverVersion}, name \"{name}\", support bits {fdwSupport:X}, number of targets: {cDestinations}]";
        }
    }



	public struct MIXERCONTROLDETAILS
    {
        [FieldPos(0)]
        public UInt32 cbStruct;
        [FieldPos(1)]
        public UInt32 dwControlID;
        [FieldPos(2)]
        public UInt32 cChannels;
        /// <summary>
        /// hwndOwner and cMultipleItems both read and write the single item field, like a C union,
        /// so setting one replaces the other. Example: cMultipleItems = 3 stores pointer value 3,
        /// and hwndOwner then returns that pointer.
        /// </summary>
        public unsafe void* hwndOwner
        {
            get
            {
                return item;
            }
            set
            {
                item = value;
            }
        }

        public unsafe UInt32 cMultipleItems
        {
            get
            {
                // The cast keeps only the low 32 bits of the stored pointer value.
                return (uint)item;
            }
            set
            {
                item = (void*)value;
            }
        }

        [FieldPos(3)]
        public unsafe void* item;
        [FieldPos(4)]
        public UInt32 cbDetails;
        /// <summary>
        /// Together with cbDetails, this describes the detail buffer that the get and set calls
        /// read or write.
        /// </summary>
        public unsafe void* paDetails;
    }




	public static class WinmmWrapper
	{
		#region     DllImport definitions

		/// <summary>
		/// Each binding returns an MMRESULT as UInt32, and 0 (MMSYSERR_NOERROR) means success. The
		/// handles are passed as int.
		/// </summary>
		[DllImport("winmm.dll")]
		public static extern UInt32 mixerGetNumDevs();

		[DllImport("winmm.dll")]
		public static extern unsafe UInt32 mixerOpen(
			int* phmx, UInt32 uMxId, uint* dwCallback, uint* dwInstance, UInt32 fdwOpen);

		[DllImport("winmm.dll")]
		public static extern UInt32 mixerGetDevCapsA(
			int hMixer, ref MIXERCAPS pmxcaps, UInt32 cbmxcaps);

		[DllImport("winmm.dll")]
		public static extern unsafe UInt32 mixerGetLineControlsA(
			int hMixer, MIXERLINECONTROLS* pmxlc, UInt32 fdwControls);

		[DllImport("winmm.dll")]
		public static extern unsafe UInt32 mixerGetLineInfo(
			int hMixer, MIXERLINE* pmxl, UInt32 fdwInfo);

		[DllImport("winmm.dll")]
		public static extern unsafe UInt32 mixerSetControlDetails(int hMixer, MIXERCONTROLDETAILS* pmxcd, uint fdwDetails);

		[DllImport("winmm.dll")]
		public static extern unsafe UInt32 mixerGetControlDetailsA(int hMixer, MIXERCONTROLDETAILS* pmxcd, uint fdwDetails);

		[DllImport("winmm.dll")]
		public static extern UInt32 mixerClose(int hMixer);

		#endregion

		#region      public readonly static DllImport related wrapper methods

		/// <summary>
		/// These wrappers forward unchanged to the A-suffixed exports, so callers use the
		/// unsuffixed names.
		/// </summary>
		public static UInt32 mixerGetDevCaps(
			int hMixer, ref MIXERCAPS pmxcaps, UInt32 cbmxcaps)
		{
			return mixerGetDevCapsA(hMixer, ref pmxcaps, cbmxcaps);
		}

		public static unsafe UInt32 mixerGetLineControls(
			int hMixer, MIXERLINECONTROLS* pmxlc, UInt32 fdwControls)
		{
			return mixerGetLineControlsA(hMixer, pmxlc, fdwControls);
		}

		public static unsafe UInt32 mixerGetControlDetails(int hMixer, MIXERCONTROLDETAILS* pmxcd, uint fdwDetails)
		{
			return mixerGetControlDetailsA(hMixer, pmxcd, fdwDetails);
		}

		#endregion
	}
}
