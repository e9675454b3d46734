using CalvaNor.Internal;
using System;

namespace CalvaNor.Hardware.SD
{
    #region Enums
    /*
     * http://msdn.microsoft.com/en-us/library/dd757347%28v=vs.85%29.aspx
     */
    public enum Enm_MMRESULT : uint
    {
        /// <summary>
        /// Values follow the Windows multimedia MMRESULT codes; they must match the native numbers
        /// exactly.
        /// </summary>
        MMSYSERR_NOERROR       = 0, /* no error */
        MMSYSERR_ERROR         = 1, /* unspecified error */
        MMSYSERR_BADDEVICEID   = 2, /* device ID out of range */
        MMSYSERR_NOTENABLED    = 3, /* driver failed enable */
        MMSYSERR_ALLOCATED     = 4, /* device already allocated */
        MMSYSERR_INVALHANDLE   = 5, /* device handle is invalid */
        MMSYSERR_NODRIVER      = 6, /* no device driver present */
        MMSYSERR_NOMEM         = 7, /* memory allocation error */
        MMSYSERR_NOTSUPPORTED  = 8, /* function isn't supported */
        MMSYSERR_BADERRNUM     = 9, /* error value out of range */
        MMSYSERR_INVALFLAG     = 10, /* invalid flag passed */
        MMSYSERR_INVALPARAM    = 11, /* invalid parameter passed */
        MMSYSERR_HANDLEBUSY    = 12, /* handle being used simultaneously on another thread (eg callback) */
        MMSYSERR_INVALIDALIAS  = 13, /* "Specified alias not found" */
        MMSYSERR_BADDB         = 14, /* "Bad registry database" */
        MMSYSERR_KEYNOTFOUND   = 15, /* "Registry key not found" */
        MMSYSERR_READERROR     = 16, /* "Registry read error" */
        MMSYSERR_WRITEERROR    = 17, /* "Registry write error" */
        MMSYSERR_DELETEERROR   = 18, /* "Registry delete error" */
        MMSYSERR_VALNOTFOUND   = 19, /* "Registry value not found" */
        MMSYSERR_NODRIVERCB    = 20, /* driver does not call DriverCallback */
        WAVERR_BADFORMAT       = 32,  /* unsupported wave format */
        WAVERR_STILLPLAYING    = 33,  /* still something playing */
        WAVERR_UNPREPARED      = 34,  /* header not prepared */
        MIDIERR_UNPREPARED     = (64 + 0),   /* header not prepared */
        MIDIERR_STILLPLAYING   = (64 + 1),   /* still something playing */
        MIDIERR_NOMAP          = (64 + 2),   /* no configured instruments */
        MIDIERR_NOTREADY       = (64 + 3),   /* hardware is still busy */
        MIDIERR_NODEVICE       = (64 + 4),   /* port no longer connected */
        MIDIERR_INVALIDSETUP   = (64 + 5),   /* invalid MIF */
        MIDIERR_BADOPENMODE    = (64 + 6),   /* operation unsupported w/ open mode */
        MIDIERR_DONT_CONTINUE  = (64 + 7),   /* thru device 'eating' a message */
        MIDIERR_LASTERROR      = (64 + 8),
        MMIOERR_BASE                 = 256,
        MMIOERR_FILENOTFOUND         = (256 + 1),  /* file not found */
        MMIOERR_OUTOFMEMORY          = (256 + 2),  /* out of memory */
        MMIOERR_CANNOTOPEN           = (256 + 3),  /* cannot open */
        MMIOERR_CANNOTCLOSE          = (256 + 4),  /* cannot close */
        MMIOERR_CANNOTREAD           = (256 + 5),  /* cannot read */
        MMIOERR_CANNOTWRITE          = (256 + 6),  /* cannot write */
        MMIOERR_CANNOTSEEK           = (256 + 7),  /* cannot seek */
        MMIOERR_CANNOTEXPAND         = (256 + 8),  /* cannot expand file */
        MMIOERR_CHUNKNOTFOUND        = (256 + 9),  /* chunk not found */
        MMIOERR_UNBUFFERED           = (256 + 10),
        MMIOERR_PATHNOTFOUND         = (256 + 11), /* path incorrect */
        MMIOERR_ACCESSDENIED         = (256 + 12), /* file was protected */
        MMIOERR_SHARINGVIOLATION     = (256 + 13), /* file in use */
        MMIOERR_NETWORKERROR         = (256 + 14), /* network not responding */
        MMIOERR_TOOMANYOPENFILES     = (256 + 15), /* no more file handles  */
        MMIOERR_INVALIDFILE          = (256 + 16), /* default error file error */
        MIXERR_INVALLINE   = (1024 + 0),
        MIXERR_INVALCONTROL   = (1024 + 1),
        /// <summary>
        /// 1026 is both the last mixer error and the invalid-value error, so one member carries
        /// both names.
        /// </summary>
        MIXERR_INVALVALUE__or__MIXERR_LASTERROR   = (1024 + 2),
    }

    /*
     * http://msdn.microsoft.com/en-us/library/dd757347%28v=vs.85%29.aspx
     */
    public enum Enm_MixerComponentType : uint
    {
        /// <summary>
        /// Targets span 0 to 8 and sources 0x1000 to 0x100A; the First and Last members alias ends
        /// of those ranges.
        /// </summary>
        Target_First                = 0, // Targets
        Target_Undefined            = 0,
        Target_Digital              = 1,
        Target_Line                 = 2,
        Target_Monitor              = 3,
        Target_Loudspeaker          = 4,
        Target_Headset              = 5,
        Target_Phone                = 6,
        Target_WaveIn               = 7,
        Target_VoiceIn              = 8,
        Target_Last                 = 8,
        Source_First                = 0x1000, // Sources
        Source_Undefined            = 0x1000,
        Source_Digital              = 0x1001,
        Source_Line                 = 0x1002,
        Source_Mikrophone           = 0x1003,
        Source_Synthesizer          = 0x1004,
        Source_CD                   = 0x1005,
        Source_Phone                = 0x1006,
        Source_Pc_Speaker           = 0x1007,
        Source_WaveOut              = 0x1008,
        Source_Auxilliary_Out       = 0x1009,
        Source_Analog               = 0x100A,
        Source_Last                 = 0x100A,
    }

    /*
     * http://msdn.microsoft.com/en-us/library/dd757347%28v=vs.85%29.aspx
     */
    public enum Enm_MixerControlType : uint
    {
        /// <summary>
        /// High bits of each value carry the control class and unit; the numbers must equal the
        /// native control types.
        /// </summary>
        Volume          = 0x50030001,
        Bass            = 0x50030002,
        Treble          = 0x50030003,
        Equalizer       = 0x50030004,
        Mono            = 0x20010003,
        Loudness        = 0x20010004,
        Stereo          = 0x20010005,
        BassBoost       = 0x20012277,
        Pan             = 0x40020001,
        QSoundPan       = 0x40020002,
        Fader           = 0x50030000,
        OnOff           = 0x20010001,
        Mute            = 0x20010002
    }

    /*
     * http://msdn.microsoft.com/en-us/library/dd757347%28v=vs.85%29.aspx
     */
    public enum Enm_MixerControlType_Type
    {
        /// <summary>
        /// Own classification, not a native value; Regulator is 0 so it is the default.
        /// </summary>
        Switch = 1,
        Regulator = 0,
        Switch_or_Regulator_Unknown = 2
    }
    #endregion Enums

    #region Structs
    /* http://msdn.microsoft.com/en-us/library/dd757347%28v=vs.85%29.aspx */
    public unsafe struct MIXERLINE
    {
        /// <summary>
        /// Field order and widths must match the native MIXERLINE layout, since it is passed to
        /// native code.
        /// </summary>
        [FieldPos(0)]
        public UInt32 cbStruct;
        [FieldPos(1)]
        public UInt32 dwDestination;
        [FieldPos(2)]
        public UInt32 dwSource;
        [FieldPos(3)]
        public UInt32 dwLineID;
        [FieldPos(4)]
        public UInt32 fdwLine;
        /// <summary>
        /// A pointer field, so the struct size differs between 32- and 64-bit processes.
        /// </summary>
        [FieldPos(5)]
        public UInt32* dwUser;
        [FieldPos(6)]
        public UInt32 dwComponentType;
        [FieldPos(7)]
        public UInt32 cChannels;
        [FieldPos(8)]
        public UInt32 cConnections;
        [FieldPos(9)]
        public UInt32 cControls;
        /// <summary>
        /// Fixed buffers take no FieldPos; their native positions are 10 and 11.
        /// </summary>
        public fixed sbyte szShortName[16];
        public fixed sbyte szName[64];
        [FieldPos(12)]
        public UInt32 dwType;
        [FieldPos(13)]
        public UInt32 dwDeviceID;
        [FieldPos(14)]
        public UInt16 wMid;
	    [FieldPos(15)]
        public UInt16 wPid;
        [FieldPos(16)]
        public UInt32 vDriverVersion;
	    public fixed sbyte szPname[32];
    } ;

    /* http://msdn.microsoft.com/en-us/library/dd757347%28v=vs.85%29.aspx */
    public unsafe struct MIXERLINECONTROLS
    {
        [FieldPos(0)]
        public UInt32 cbStruct;
        [FieldPos(1)]
        public UInt32 dwLineID;
        /*union { DWORD dwControl; DWORD dwControlID; } ;*/
        [FieldPos(2)]
        public UInt32 dwControl;
        /// <summary>
        /// Number of controls pamxctrl must have room for, each cbmxctrl bytes large.
        /// </summary>
        [FieldPos(3)]
        public UInt32 cControls;
        [FieldPos(4)]
        public UInt32 cbmxctrl;
        /*LPMIXERCONTROL*/

        public MIXERCONTROL* pamxctrl;
    };

    /* http://msdn.microsoft.com/en-us/library/dd757347%28v=vs.85%29.aspx */
    public unsafe struct MIXERCONTROL
    {
        [FieldPos(0)]
        public UInt32 cbStruct;
        [FieldPos(1)]
        public UInt32 dwControlID;
        [FieldPos(2)]
        public UInt32 dwControlType;
        [FieldPos(3)]
        public UInt32 fdwControl;
        [FieldPos(4)]
        public UInt32 cMultipleItems;
        /// <summary>
        /// Name buffers occupy native positions 5 and 6, between the counted fields.
        /// </summary>
        public fixed sbyte szShortName[16];
        public fixed sbyte szName[64];
        [FieldPos(7)]
        public UInt32 lMinimum;
        [FieldPos(8)]
        public UInt32 lMaximum;
        public fixed uint boundsReserved[4];
        /// <summary>
        /// Holds either a step count or a custom data size, depending on the control type.
        /// </summary>
        public UInt32 cSteps_OR_cbCustomData;
        public fixed uint metricsReserved[5];
    };

    /* http://msdn.microsoft.com/en-us/library/dd757347%28v=vs.85%29.aspx */
    public struct MIXERCONTROLDETAILS_UNSIGNED
    {
        /// <summary>
        /// Single unsigned control value, as read or written for controls such as Volume.
        /// </summary>
        [FieldPos(0)]
        public UInt32 dwValue;
    }
    #endregion Structs
} // Ns
