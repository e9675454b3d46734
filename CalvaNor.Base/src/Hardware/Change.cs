/*
 * Defines enums that classify devices, sub devices, operation locks, volume types, kinds of change
 * and value sources, and the IChange family that records the outcome of one volume or mute change.
 * An IChange names its target down to sub and part device, and gives the allowed range and where
 * the value came from. It can also be copied and marked as reset. Three sub-interfaces split
 * changes into ones not needed, ones done and ones failed, and each holds the volume values its
 * case has. Several enums give many names to one value, so names from older code keep compiling.
 */
using CalvaNor.Hardware;
using System;
using System.Runtime.Serialization;

namespace CalvaNor.Hardware {
    /// <summary>
    /// No member has the value 0, so default(Enm_DeviceType) and any unset field hold 0, which
    /// matches no name here and makes Enum.IsDefined return false.
    /// </summary>
    public enum Enm_DeviceType {

        SoundDevice = 1,
        MMDevice = 2,
        ETDevice = 3,

        // Names of other versions, each the value with the same meaning
        Soundcard = ETDevice,
        Windows_MM = MMDevice
    }

    /// <summary>
    /// The aliases below share values, so MasterVolume == Main_Volume == Volume == 2. A switch
    /// cannot use two such names as case labels, and ToString on 2 returns one of the sharing names
    /// with no documented choice.
    /// </summary>
    public enum Enm_SubDeviceType {

        SoundLine = 1,
        Volume = 2,
        Mute = 3,
        Channel = 4,
        Session = 5,

        // Names of other versions, each the value with the same meaning
        Main_Volume = Volume,
        MasterVolume = Volume,
        Main_Mute = Mute,
        MasterMute = Mute,
        Channel_Volume = Channel,
        ChannelVolume = Channel,
        Single_Session = Session,
        SingleSession_Volume = Session
    }

    public enum Enm_PartDeviceTyp {

        None = 0,
        SoundControl = 1,
        Volume = 2,
        Mute = 3,
        Channel = 4,

        // Names of other versions, each the value with the same meaning
        Undefined = None,
        Session_Volume = Volume,
        Session_Mute = Mute,
        Session_Channel_Volume = Channel,
        /// <summary>
        /// Percent shares the value 2 with Volume and Session_Volume, so a stored Percent cannot be
        /// told apart from a volume part device.
        /// </summary>
        Percent = Volume
    }

    /// <summary>
    /// On a [DataContract] enum, only members marked [EnumMember] belong to the contract. The
    /// unmarked aliases are just compile-time names for the same values and add no wire values.
    /// </summary>
    [DataContract]
    public enum Enm_OpLock_Type {

        [EnumMember]
        None = 0,

        [EnumMember]
        SetVolume = 1,

        [EnumMember]
        Change_WindowsStandardDevice = 2,

        [EnumMember]
        SetEffects = 3,

        [EnumMember]
        ExternalFaçadeCall = 4,

        // Names of other versions, each the value with the same meaning
        Undefined = None,
        VOLUME = SetVolume,
        ChangeVolume = SetVolume,
        changeVolume = SetVolume,
        Soundcard_Change_Params = SetVolume,
        Use_Standard_NObservers = SetVolume,
        ChangeSoundcard = SetVolume,
        setEffects = SetEffects,
        SetEffect = SetEffects,
        SetEffect_Finishing = SetEffects,
        SoundcardBlocked = SetEffects,
        Change_Default_Playback = Change_WindowsStandardDevice,
        m = Change_WindowsStandardDevice,
        c = Change_WindowsStandardDevice,
        ExternalAudio = ExternalFaçadeCall
    }

    /// <summary>
    /// Only 0 to 3 are marked [EnumMember]. Values 10 to 16 lie outside the data contract, so
    /// passing one as SetVolume's volumeType fails serialization and does not reach the service.
    /// </summary>
    [DataContract]
    public enum Enm_VolumeType {

        [EnumMember]
        Given_Volume = 0,

        [EnumMember]
        Standard_Volume_for_Init_Minimum = 1,

        [EnumMember]
        Standard_Volume_for_Init_Maximum = 2,

        [EnumMember]
        Standard_Volume_for_Finish = 3,

        // Names of other versions, each the value with the same meaning
        Standard = Given_Volume,
        MASTER = Given_Volume,
        Percent = Given_Volume,
        max_Volume = Standard_Volume_for_Init_Maximum,
        Max = Standard_Volume_for_Init_Maximum,
        median_Volume = Standard_Volume_for_Init_Minimum,
        Min = Standard_Volume_for_Init_Minimum,
        CompleteMute = Standard_Volume_for_Finish,
        Off = Standard_Volume_for_Finish,

        // Volume types of other versions without a counterpart here; no caller of this version passes them
        ValueChange = 10,
        RelativeCurrentChange_Percent = 11,
        RelativeCurrentChange_0To1 = 12,
        NonMuteAt = 13,
        MeterPerSecond = 14,
        Newton = 15,
        PammV = 16
    }

    /// <summary>
    /// Undefined is 0, which an unset field holds. The SoundcardVolume/Mute_To_PC aliases map onto
    /// the master, channel and session kinds; for example, SoundcardVolume_To_PC_Session equals
    /// SessionVolume, 2.
    /// </summary>
    [DataContract]
    public enum Enm_TypeOfChange {

        [EnumMember]
        Undefined = 0,

        [EnumMember]
        SessionChannelVolume = 1,

        [EnumMember]
        SessionVolume = 2,

        [EnumMember]
        SessionMute = 3,

        [EnumMember]
        ChannelVolume = 4,

        [EnumMember]
        MasterVolume = 5,

        [EnumMember]
        MasterMute = 6,

        // Names of other versions, each the value with the same meaning
        MainMute = MasterMute,
        MainVolume = MasterVolume,
        Mute = MasterMute,
        Volume = MasterVolume,
        SoundcardMute_To_PC = MasterMute,
        SoundcardVolume_To_PC = MasterVolume,
        SoundcardVolume_To_PC_Channel = ChannelVolume,
        SoundcardVolume_To_PC_Session = SessionVolume,
        SoundcardMute_To_PC_Session = SessionMute
    }

    /// <summary>
    /// Not_Specified and Unknown both equal Undefined, 0. Seven aliases collapse onto
    /// Explicit_Value, 2, so the exact older source name cannot be recovered from a stored value.
    /// </summary>
    [DataContract]
    public enum Enm_ValueSource {

        [EnumMember]
        Undefined = 0,

        [EnumMember]
        Reset_to_previous_value = 1,

        [EnumMember]
        Explicit_Value = 2,

        [EnumMember]
        Standard_Value_for_Start = 3,

        [EnumMember]
        Standard_Value_for_Finishing = 4,

        // Names of other versions, each the value with the same meaning
        SetByReset = Reset_to_previous_value,
        Changed_by_ResetValue = Reset_to_previous_value,
        Reset = Reset_to_previous_value,
        Not_Specified = Undefined,
        Unknown = Undefined,
        VolumePercent = Explicit_Value,
        Logical = Explicit_Value,
        Physical = Explicit_Value,
        Sensorik = Explicit_Value,
        SetByValueChange = Explicit_Value,
        SetByRelativeCurrentChange = Explicit_Value,
        SetBySimpleChange = Explicit_Value,
        MinMaxFromVolumeType = Standard_Value_for_Start,
        OffFromVolumeType = Standard_Value_for_Finishing
    }

    /// <summary>
    /// Identifies one change by device, sub device and part device, each with a type and a name,
    /// plus Number_, the range bounds and the value source. The bounds are typed Object so that one
    /// interface serves changes over UInt32, Boolean or Single, as registered for SetVolume, and a
    /// reader must cast them to the matching type.
    /// </summary>
    public interface IChange {

        Enm_TypeOfChange TypeOfChange_ { get; }
        Enm_DeviceType DeviceType_ { get; }
        string DeviceName_ { get; }
        Enm_SubDeviceType SubDeviceType_ { get; }
        string SubDeviceName_ { get; }
        Enm_PartDeviceTyp PartDeviceType_ { get; }
        string PartDeviceName_ { get; }
        Int32 Number_ { get; }
        Object Obj_Minimum { get; }
        Object Obj_Maximum { get; }
        Enm_ValueSource ValueSource_ { get; }

        IChange GetCopy();

        /// <summary>
        /// These two methods form a one-way flag in this interface, since no member clears it.
        /// </summary>
        bool Get_HasBeenReset();
        void Set_ToHaveBeenReset();

        String DescribeDevice();
        String DescribeOperation();
        String DescribeRange();
        String Describe();

    }

    public interface INoChangeRequired : IChange {

        /// <summary>
        /// Old and new volume are one value here, because nothing had to change.
        /// </summary>
        Object Obj_NewAndOldVolume { get; }

    }

    public interface ISuccessfulChange : IChange {

        Object Obj_NewVolume { get; }

        Object Obj_OldVolume { get; }

    }

    public interface IFailedChange : IChange {

        /// <summary>
        /// The volume stayed as it was, so old and new share one value, while Obj_DesiredNewVolume
        /// keeps the value that was asked for.
        /// </summary>
        Object Obj_OldAndNewVolume { get; }

        Object Obj_DesiredNewVolume { get; }

        String ErrorDescription_ { get; }

        DateTime CreationTime_ { get; }

        void Wait_for_Time_since_Creation(TimeSpan waittime);

    }

}
