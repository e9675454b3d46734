/*
 * Defines winmm mixer constants, DirectSound buffer settings and status bits used by the sound
 * card code, plus a mapping of mixer control types to coarse groups. A control-type value is built
 * from a class in the top nibble, a subclass in the next nibble and units in bits 16-23, with a
 * small index added for each specific control. The interop code here checks winmm results against
 * MMSYSERR_NOERROR and opens mixers with MIXER_OBJECTF_HMIXER. MixerExtensions reads these same
 * numbers back to sort Enm_MixerControlType values, so the constants and that enum must stay
 * numerically equal.
 */
namespace CalvaNor.Hardware.SD
{
	using CalvaNor.Base;
	using System;
	using System.Linq;
	using static SOUNDCARD_CONSTANTS;
	using SDX = SharpDX.DirectSound;

	// *********************************************************

	public static class SOUNDCARD_CONSTANTS
	{
		// ********************************************************
		// from mmsystem.h 1617; only a few values were used

		public static readonly bool BinInVistaOderHöher = Environment.OSVersion.Version.Major >= 6;

		/// <summary>
		/// Equals the length of the fixed szPname buffer in MIXERCAPS. If either changes, the other
		/// must follow, or the struct no longer lines up with what mixerGetDevCaps writes.
		/// </summary>
		public const int MAXPNAMELEN = 32; // ;max product name length (including NULL) 

		// generic MMSYSERR -- valid for all Windows drivers 
		public const int MMSYSERR_NOERROR = 0;                    // no error


		// ************************

		// types for wMIdDest
		public const int MIXER_SHORT_NAME_CHARS = 16;
		/// <summary>
		/// Buffer lengths for short and long line names, counted in characters.
		/// </summary>
		public const int MIXER_LONG_NAME_CHARS = 64;

		/// <summary>
		/// The top bit, ORed into the object types below to mark the id argument as an open handle
		/// rather than a device index.
		/// </summary>
		public const UInt32 MIXER_OBJECTF_HANDLE = 0x80000000;      // use with mixerGetLineControls()

		// DWORD dwObjType; MIXER_OBJECTF_xxxx flag values for uMxIx parameter
		// matches low-byte of MMSYSTEM.H MMSYS_XXXX device values
		public const UInt32 MIXER_OBJECTF_MIXER = 0x00000000;
		/// <summary>
		/// Worked: 0x00000000 | 0x80000000 = 0x80000000. Both handle classes pass this value as the
		/// open flags to mixerOpen.
		/// </summary>
		public const UInt32 MIXER_OBJECTF_HMIXER = MIXER_OBJECTF_MIXER | MIXER_OBJECTF_HANDLE;

		/// <summary>
		/// The object types use the top nibble, values 1 to 5. Each H variant is the same value
		/// with the handle bit set, for example HWAVEOUT = 0x10000000 | 0x80000000 = 0x90000000.
		/// </summary>
		public const UInt32 MIXER_OBJECTF_WAVEOUT = 0x10000000;
		public const UInt32 MIXER_OBJECTF_HWAVEOUT = MIXER_OBJECTF_WAVEOUT | MIXER_OBJECTF_HANDLE;

		public const UInt32 MIXER_OBJECTF_WAVEIN = 0x20000000;
		public const UInt32 MIXER_OBJECTF_HWAVEIN = MIXER_OBJECTF_WAVEIN | MIXER_OBJECTF_HANDLE;

		public const UInt32 MIXER_OBJECTF_MIDIOUT = 0x30000000;
		public const UInt32 MIXER_OBJECTF_HMIDIOUT = MIXER_OBJECTF_MIDIOUT | MIXER_OBJECTF_HANDLE;

		public const UInt32 MIXER_OBJECTF_MIDIIN = 0x40000000;
		public const UInt32 MIXER_OBJECTF_HMIDIIN = MIXER_OBJECTF_MIDIIN | MIXER_OBJECTF_HANDLE;

		/// <summary>
		/// No handle variant is defined for AUX.
		/// </summary>
		public const UInt32 MIXER_OBJECTF_AUX = 0x50000000;


		// *************************************************

		// ********************************************************
		// value of attribute dwControlType   - Control Data Type / Attribute

		public const UInt32 MIXERCONTROL_CT_CLASS_CUSTOM = 0x00000000;
		/// <summary>
		/// Control classes differ only in the top nibble, from 0x0 for custom up to 0x7 for list.
		/// </summary>
		public const UInt32 MIXERCONTROL_CT_CLASS_METER = 0x10000000;
		public const UInt32 MIXERCONTROL_CT_CLASS_SWITCH = 0x20000000;
		public const UInt32 MIXERCONTROL_CT_CLASS_NUMBER = 0x30000000;
		public const UInt32 MIXERCONTROL_CT_CLASS_SLIDER = 0x40000000;
		public const UInt32 MIXERCONTROL_CT_CLASS_FADER = 0x50000000;
		public const UInt32 MIXERCONTROL_CT_CLASS_TIME = 0x60000000;
		public const UInt32 MIXERCONTROL_CT_CLASS_LIST = 0x70000000;

		/// <summary>
		/// Subclass values sit in the second nibble and reuse the same numbers in each class.
		/// 0x01000000 means BUTTON for a switch, MILLISECS for time and MULTIPLE for a list, so a
		/// subclass only has meaning together with its class.
		/// </summary>
		public const UInt32 MIXERCONTROL_CT_SC_SWITCH_BOOLEAN = 0x00000000;
		public const UInt32 MIXERCONTROL_CT_SC_SWITCH_BUTTON = 0x01000000;

		public const UInt32 MIXERCONTROL_CT_SC_METER_POLLED = 0x00000000;

		public const UInt32 MIXERCONTROL_CT_SC_TIME_MICROSECS = 0x00000000;
		public const UInt32 MIXERCONTROL_CT_SC_TIME_MILLISECS = 0x01000000;

		public const UInt32 MIXERCONTROL_CT_SC_LIST_SINGLE = 0x00000000;
		public const UInt32 MIXERCONTROL_CT_SC_LIST_MULTIPLE = 0x01000000;

		/// <summary>
		/// Isolates the units byte. For example, VOLUME 0x50030001 &amp; 0x00FF0000 = 0x00030000,
		/// which is unsigned units.
		/// </summary>
		public const UInt32 MIXERCONTROL_CT_UNITS_MASK = 0x00FF0000;
		public const UInt32 MIXERCONTROL_CT_UNITS_CUSTOM = 0x00000000;
		public const UInt32 MIXERCONTROL_CT_UNITS_BOOLEAN = 0x00010000;
		public const UInt32 MIXERCONTROL_CT_UNITS_SIGNED = 0x00020000;
		public const UInt32 MIXERCONTROL_CT_UNITS_UNSIGNED = 0x00030000;
		public const UInt32 MIXERCONTROL_CT_UNITS_DECIBELS = 0x00040000;
		public const UInt32 MIXERCONTROL_CT_UNITS_PERCENT = 0x00050000;


		// *************************************************
		// Bit mask for Control Type - attribute dwControlType


		public const UInt32 MIXERCONTROL_CONTROLTYPE_BOOLEANMETER = MIXERCONTROL_CT_CLASS_METER | MIXERCONTROL_CT_SC_METER_POLLED | MIXERCONTROL_CT_UNITS_BOOLEAN;
		/// <summary>
		/// SIGNEDMETER = 0x10000000 | 0 | 0x00020000 = 0x10020000, and PEAKMETER adds 1 to give
		/// 0x10020001.
		/// </summary>
		public const UInt32 MIXERCONTROL_CONTROLTYPE_SIGNEDMETER = MIXERCONTROL_CT_CLASS_METER | MIXERCONTROL_CT_SC_METER_POLLED | MIXERCONTROL_CT_UNITS_SIGNED;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_PEAKMETER = MIXERCONTROL_CONTROLTYPE_SIGNEDMETER + 1;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_UNSIGNEDMETER = MIXERCONTROL_CT_CLASS_METER | MIXERCONTROL_CT_SC_METER_POLLED | MIXERCONTROL_CT_UNITS_UNSIGNED;

		/// <summary>
		/// BOOLEAN = 0x20000000 | 0 | 0x00010000 = 0x20010000. The switches below add small indexes
		/// to it: ONOFF is 0x20010001, MUTE 0x20010002 and so on up to STEREOENH at 0x20010005.
		/// </summary>
		public const UInt32 MIXERCONTROL_CONTROLTYPE_BOOLEAN = MIXERCONTROL_CT_CLASS_SWITCH | MIXERCONTROL_CT_SC_SWITCH_BOOLEAN | MIXERCONTROL_CT_UNITS_BOOLEAN;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_ONOFF = MIXERCONTROL_CONTROLTYPE_BOOLEAN + 1;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_MUTE = MIXERCONTROL_CONTROLTYPE_BOOLEAN + 2;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_MONO = MIXERCONTROL_CONTROLTYPE_BOOLEAN + 3;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_LOUDNESS = MIXERCONTROL_CONTROLTYPE_BOOLEAN + 4;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_STEREOENH = MIXERCONTROL_CONTROLTYPE_BOOLEAN + 5;
		/// <summary>
		/// Adding 0x2277 gives 0x20012277, outside the run of 1 to 5, while keeping the switch
		/// class and boolean units.
		/// </summary>
		public const UInt32 MIXERCONTROL_CONTROLTYPE_BASS_BOOST = MIXERCONTROL_CONTROLTYPE_BOOLEAN + 0x00002277;
		/// <summary>
		/// BUTTON sets the subclass nibble instead of adding an index: 0x20000000 | 0x01000000 |
		/// 0x00010000 = 0x21010000.
		/// </summary>
		public const UInt32 MIXERCONTROL_CONTROLTYPE_BUTTON = MIXERCONTROL_CT_CLASS_SWITCH | MIXERCONTROL_CT_SC_SWITCH_BUTTON | MIXERCONTROL_CT_UNITS_BOOLEAN;

		/// <summary>
		/// Number controls have no subclass. For example, DECIBELS = 0x30000000 | 0x00040000 =
		/// 0x30040000.
		/// </summary>
		public const UInt32 MIXERCONTROL_CONTROLTYPE_DECIBELS = MIXERCONTROL_CT_CLASS_NUMBER | MIXERCONTROL_CT_UNITS_DECIBELS;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_SIGNED = MIXERCONTROL_CT_CLASS_NUMBER | MIXERCONTROL_CT_UNITS_SIGNED;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_UNSIGNED = MIXERCONTROL_CT_CLASS_NUMBER | MIXERCONTROL_CT_UNITS_UNSIGNED;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_PERCENT = MIXERCONTROL_CT_CLASS_NUMBER | MIXERCONTROL_CT_UNITS_PERCENT;


		/// <summary>
		/// SLIDER = 0x40020000 with signed units. PAN and QSOUNDPAN follow at +1 and +2.
		/// </summary>
		public const UInt32 MIXERCONTROL_CONTROLTYPE_SLIDER = MIXERCONTROL_CT_CLASS_SLIDER | MIXERCONTROL_CT_UNITS_SIGNED;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_PAN = MIXERCONTROL_CONTROLTYPE_SLIDER + 1;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_QSOUNDPAN = MIXERCONTROL_CONTROLTYPE_SLIDER + 2;

		/// <summary>
		/// FADER = 0x50030000 with unsigned units. VOLUME, BASS, TREBLE and EQUALIZER follow at +1
		/// to +4, so VOLUME = 0x50030001.
		/// </summary>
		public const UInt32 MIXERCONTROL_CONTROLTYPE_FADER = MIXERCONTROL_CT_CLASS_FADER | MIXERCONTROL_CT_UNITS_UNSIGNED;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_VOLUME = MIXERCONTROL_CONTROLTYPE_FADER + 1;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_BASS = MIXERCONTROL_CONTROLTYPE_FADER + 2;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_TREBLE = MIXERCONTROL_CONTROLTYPE_FADER + 3;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_EQUALIZER = MIXERCONTROL_CONTROLTYPE_FADER + 4;

		/// <summary>
		/// SINGLESELECT = 0x70010000 and MUX is 0x70010001. MULTIPLESELECT sets the list subclass
		/// bit, giving 0x71010000, and MIXER is 0x71010001.
		/// </summary>
		public const UInt32 MIXERCONTROL_CONTROLTYPE_SINGLESELECT = MIXERCONTROL_CT_CLASS_LIST | MIXERCONTROL_CT_SC_LIST_SINGLE | MIXERCONTROL_CT_UNITS_BOOLEAN;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_MUX = MIXERCONTROL_CONTROLTYPE_SINGLESELECT + 1;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_MULTIPLESELECT = MIXERCONTROL_CT_CLASS_LIST | MIXERCONTROL_CT_SC_LIST_MULTIPLE | MIXERCONTROL_CT_UNITS_BOOLEAN;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_MIXER = MIXERCONTROL_CONTROLTYPE_MULTIPLESELECT + 1;


		/// <summary>
		/// MICROTIME = 0x60030000 and MILLITIME = 0x61030000. They differ only in the subclass
		/// nibble.
		/// </summary>
		public const UInt32 MIXERCONTROL_CONTROLTYPE_MICROTIME = MIXERCONTROL_CT_CLASS_TIME | MIXERCONTROL_CT_SC_TIME_MICROSECS | MIXERCONTROL_CT_UNITS_UNSIGNED;
		public const UInt32 MIXERCONTROL_CONTROLTYPE_MILLITIME = MIXERCONTROL_CT_CLASS_TIME | MIXERCONTROL_CT_SC_TIME_MILLISECS | MIXERCONTROL_CT_UNITS_UNSIGNED;

		// ************************************************************
		// value of dwFlags in function mixerGetLineControls

		public const UInt32 MIXER_GETLINECONTROLSF_ALL = 0x00000000; // Get all controls associated with the given line. Use mixerGetLineControls for this purpose.       

		/// <summary>
		/// Only one of these selectors applies per call, since they are plain values in the low
		/// nibble rather than separate bits.
		/// </summary>
		public const UInt32 MIXER_GETLINECONTROLSF_ONEBYID = 0x00000001; // Get the control specified by the given identifier.
		public const UInt32 MIXER_GETLINECONTROLSF_ONEBYTYPE = 0x00000002; // Get the first control in the list of controls with the given category.

		/// <summary>
		/// Keeps the low nibble, where the selector lives. For example, flags 0x80000001 &amp; 0x0F
		/// = 1, which is ONEBYID.
		/// </summary>
		public const UInt32 MIXER_GETLINECONTROLSF_QUERYMASK = 0x0000000F;


		// ************************************************************
		// value of dwFlags in function mixerGetControlDetails

		public const UInt32 MIXER_GETCONTROLDETAILSF_VALUE = 0x00000000;
		/// <summary>
		/// The get-details selectors use the same low-nibble scheme as the line-control selectors.
		/// </summary>
		public const UInt32 MIXER_GETCONTROLDETAILSF_LISTTEXT = 0x00000001;

		/// <summary>
		/// Isolates the get-details selector from any handle bits ORed into the same flags word.
		/// </summary>
		public const UInt32 MIXER_GETCONTROLDETAILSF_QUERYMASK = 0x0000000F;


		// ************************************************************
		// value of dwFlags in function mixerSetControlDetails

		public const UInt32 MIXER_SETCONTROLDETAILSF_VALUE = 0x00000000;
		/// <summary>
		/// The set-details selectors follow the same low-nibble scheme.
		/// </summary>
		public const UInt32 MIXER_SETCONTROLDETAILSF_CUSTOM = 0x00000001;

		/// <summary>
		/// Isolates the set-details selector the same way.
		/// </summary>
		public const UInt32 MIXER_SETCONTROLDETAILSF_QUERYMASK = 0x0000000F;


		// ************************************************************
		// Value of attribute dwComponentType - Component Device Association / component type association

		// ********* DST types and values

		public const uint MIXERLINE_COMPONENTTYPE_DST_FIRST = 0x00000000;
		/// <summary>
		/// Destination types count up from 0. DST_LAST equals VOICEIN at 8, so a check FIRST &lt;=
		/// t &lt;= LAST covers 9 values.
		/// </summary>
		public const uint MIXERLINE_COMPONENTTYPE_DST_UNDEFINED = (MIXERLINE_COMPONENTTYPE_DST_FIRST + 0);
		public const uint MIXERLINE_COMPONENTTYPE_DST_DIGITAL = (MIXERLINE_COMPONENTTYPE_DST_FIRST + 1);
		public const uint MIXERLINE_COMPONENTTYPE_DST_LINE = (MIXERLINE_COMPONENTTYPE_DST_FIRST + 2);
		public const uint MIXERLINE_COMPONENTTYPE_DST_MONITOR = (MIXERLINE_COMPONENTTYPE_DST_FIRST + 3);
		public const uint MIXERLINE_COMPONENTTYPE_DST_SPEAKERS = (MIXERLINE_COMPONENTTYPE_DST_FIRST + 4);
		public const uint MIXERLINE_COMPONENTTYPE_DST_HEADPHONES = (MIXERLINE_COMPONENTTYPE_DST_FIRST + 5);
		public const uint MIXERLINE_COMPONENTTYPE_DST_TELEPHONE = (MIXERLINE_COMPONENTTYPE_DST_FIRST + 6);
		public const uint MIXERLINE_COMPONENTTYPE_DST_WAVEIN = (MIXERLINE_COMPONENTTYPE_DST_FIRST + 7);
		public const uint MIXERLINE_COMPONENTTYPE_DST_VOICEIN = (MIXERLINE_COMPONENTTYPE_DST_FIRST + 8);
		/// <summary>
		/// Kept equal to the highest destination type, so a new destination type needs this updated
		/// too.
		/// </summary>
		public const uint MIXERLINE_COMPONENTTYPE_DST_LAST = (MIXERLINE_COMPONENTTYPE_DST_FIRST + 8);


		//********** SRC types and values

		public const uint MIXERLINE_COMPONENTTYPE_SRC_FIRST = 0x00001000;
		/// <summary>
		/// Source types start at 0x1000, so they never overlap destination types. The range runs to
		/// SRC_LAST = ANALOG = 0x100A.
		/// </summary>
		public const uint MIXERLINE_COMPONENTTYPE_SRC_UNDEFINED = (MIXERLINE_COMPONENTTYPE_SRC_FIRST + 0);
		public const uint MIXERLINE_COMPONENTTYPE_SRC_DIGITAL = (MIXERLINE_COMPONENTTYPE_SRC_FIRST + 1);
		public const uint MIXERLINE_COMPONENTTYPE_SRC_LINE = (MIXERLINE_COMPONENTTYPE_SRC_FIRST + 2);
		public const uint MIXERLINE_COMPONENTTYPE_SRC_MICROPHONE = (MIXERLINE_COMPONENTTYPE_SRC_FIRST + 3);
		public const uint MIXERLINE_COMPONENTTYPE_SRC_SYNTHESIZER = (MIXERLINE_COMPONENTTYPE_SRC_FIRST + 4);
		public const uint MIXERLINE_COMPONENTTYPE_SRC_COMPACTDISC = (MIXERLINE_COMPONENTTYPE_SRC_FIRST + 5);
		public const uint MIXERLINE_COMPONENTTYPE_SRC_TELEPHONE = (MIXERLINE_COMPONENTTYPE_SRC_FIRST + 6);
		public const uint MIXERLINE_COMPONENTTYPE_SRC_PCSPEAKER = (MIXERLINE_COMPONENTTYPE_SRC_FIRST + 7);
		public const uint MIXERLINE_COMPONENTTYPE_SRC_WAVEOUT = (MIXERLINE_COMPONENTTYPE_SRC_FIRST + 8);
		public const uint MIXERLINE_COMPONENTTYPE_SRC_AUXILIARY = (MIXERLINE_COMPONENTTYPE_SRC_FIRST + 9);
		public const uint MIXERLINE_COMPONENTTYPE_SRC_ANALOG = (MIXERLINE_COMPONENTTYPE_SRC_FIRST + 10);
		/// <summary>
		/// Kept equal to the highest source type, for the same range check.
		/// </summary>
		public const uint MIXERLINE_COMPONENTTYPE_SRC_LAST = (MIXERLINE_COMPONENTTYPE_SRC_FIRST + 10);


		//********** dwFlags

		public const UInt32 MIXER_GETLINEINFOF_DESTINATION = 0x00000000;
		/// <summary>
		/// Selectors for mixerGetLineInfo, numbered 0 to 4 in the low nibble. QUERYMASK below
		/// isolates them.
		/// </summary>
		public const UInt32 MIXER_GETLINEINFOF_SOURCE = 0x00000001;
		public const UInt32 MIXER_GETLINEINFOF_LINEID = 0x00000002;
		public const UInt32 MIXER_GETLINEINFOF_COMPONENTTYPE = 0x00000003;
		public const UInt32 MIXER_GETLINEINFOF_TARGETTYPE = 0x00000004;
		public const UInt32 MIXER_GETLINEINFOF_QUERYMASK = 0x0000000F;

		// ************************************************************

		public const UInt32 DS_OK = 0;
		/// <summary>
		/// HIGHEST is -1 and every other priority here is 0, so primary and secondary buffers both
		/// use the lowest value.
		/// </summary>
		public const int SOUND_BUFFER_PRIORITY_HIGHEST = -1;
		public const int SOUND_BUFFER_PRIORITY_LOWEST = 0;
		public const int SOUND_BUFFER_PRIORITY_PRIMARY_BUFFER = 0;
		public const int SOUND_BUFFER_PRIORITY_SECONDARY_BUFFER = 0;
		/// <summary>
		/// The primary buffer flag set: the PrimaryBuffer flag plus pan and volume control, sticky
		/// focus and deferred allocation.
		/// </summary>
		public static readonly SDX.BufferFlags BUFFER_FLAGS_PRIMARY_BUFFER = SDX.BufferFlags.PrimaryBuffer | SDX.BufferFlags.ControlPan | SDX.BufferFlags.ControlVolume |
																			 SDX.BufferFlags.StickyFocus | SDX.BufferFlags.Defer;
		/// <summary>
		/// The secondary buffer flag set: a static buffer with frequency, pan, volume and
		/// position-notify control, both sticky and global focus, and GetCurrentPosition2.
		/// </summary>
		public static readonly SDX.BufferFlags BUFFER_FLAGS_SECONDARY_BUFFER = SDX.BufferFlags.StaticBuffer | SDX.BufferFlags.ControlFrequency | SDX.BufferFlags.ControlPan |
																			   SDX.BufferFlags.ControlVolume | SDX.BufferFlags.ControlPositionNotify | SDX.BufferFlags.StickyFocus |
																			   SDX.BufferFlags.GlobalFocus | SDX.BufferFlags.GetCurrentPosition2;
		/// <summary>
		/// The same zero success value as DS_OK and MMSYSERR_NOERROR.
		/// </summary>
		public const UInt32 OK = 0;

		/// <summary>
		/// Each status value is a single bit, so one status word can carry several. Test them with
		/// &amp;; for example, 0x05 means playing and looping.
		/// </summary>
		public const uint DSBSTATUS_PLAYING = 0x00000001;
		public const uint DSBSTATUS_BUFFERLOST = 0x00000002;
		public const uint DSBSTATUS_LOOPING = 0x00000004;
		public const uint DSBSTATUS_LOCHARDWARE = 0x00000008;
		public const uint DSBSTATUS_LOCSOFTWARE = 0x00000010;
		public const uint DSBSTATUS_TERMINATED = 0x00000020;




	}

	/// <summary>
	/// Maps raw control-type numbers to the coarse groups callers use to decide how a control is
	/// driven.
	/// </summary>
	public static class MixerExtensions
	{
		/// <summary>
		/// Summarizes the types into main groups for easier runtime testing.
		/// </summary>
		public static Enm_MixerControlType_Type GetTypeGroup(this Enm_MixerControlType type)
		{
			// The cast lets the case labels be the uint constants above. The enum's underlying
			// values must equal these constants, or every value falls through to default.
			switch ((uint)type)
			{
				// The Switch group holds ONOFF to STEREOENH and BASS_BOOST. Plain BOOLEAN
				// (0x20010000) and BUTTON are not listed and go to default.
				case MIXERCONTROL_CONTROLTYPE_ONOFF:
				case MIXERCONTROL_CONTROLTYPE_MUTE:
				case MIXERCONTROL_CONTROLTYPE_MONO:
				case MIXERCONTROL_CONTROLTYPE_LOUDNESS:
				case MIXERCONTROL_CONTROLTYPE_STEREOENH:
				case MIXERCONTROL_CONTROLTYPE_BASS_BOOST:
					return Enm_MixerControlType_Type.Switch;
				// The Regulator group holds the pan types and the fader family, including FADER
				// itself. SLIDER itself is not listed.
				case MIXERCONTROL_CONTROLTYPE_PAN:
				case MIXERCONTROL_CONTROLTYPE_QSOUNDPAN:
				case MIXERCONTROL_CONTROLTYPE_FADER:
				case MIXERCONTROL_CONTROLTYPE_VOLUME:
				case MIXERCONTROL_CONTROLTYPE_BASS:
				case MIXERCONTROL_CONTROLTYPE_TREBLE:
				case MIXERCONTROL_CONTROLTYPE_EQUALIZER:
					return Enm_MixerControlType_Type.Regulator;
				// Meters, numbers, lists, time, custom and unlisted switch or slider values all
				// end up here.
				default:
					return Enm_MixerControlType_Type.Switch_or_Regulator_Unknown;
			}
		}
	}
}
