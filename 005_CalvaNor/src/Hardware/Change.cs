using CalvaNor.Hardware;
using System;
using System.Runtime.Serialization;

namespace CalvaNor.Hardware {
    public enum Enm_DeviceType {

        SoundDevice = 1,
        MMDevice = 2,
        ETDevice = 3

    }

    public enum Enm_SubDeviceType {

        SoundLine = 1,
        Volume = 2,
        Mute = 3,
        Channel = 4,
        Session = 5

    }

    public enum Enm_PartDeviceTyp {

        None = 0,
        SoundControl = 1,
        Volume = 2,
        Mute = 3,
        Channel = 4

    }

    /// <summary>
    /// Enums sent through WCF need EnumMember on every value; an unmarked value fails to serialize.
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
        ExternalFaçadeCall = 4

    }

    /// <summary>
    /// Standard volumes for init and finish differ from Given_Volume, where the caller's percentage
    /// is used.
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
        Standard = Given_Volume
    }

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

    }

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
        Standard_Value_for_Finishing = 4

    }

    /// <summary>
    /// Common view of one volume or mute change; range and values are held as Object so one
    /// contract serves UInt32, Boolean and Single changes.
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

        /// <summary>
        /// Get_HasBeenReset and Set_ToHaveBeenReset track whether this change was already undone,
        /// so it is not restored twice.
        /// </summary>
        IChange GetCopy();

        bool Get_HasBeenReset();
        void Set_ToHaveBeenReset();

        String DescribeDevice();
        String DescribeOperation();
        String DescribeRange();
        String Describe();

    }

    public interface INoChangeRequired : IChange {

        Object Obj_NewAndOldVolume { get; }

    }

    public interface ISuccessfulChange : IChange {

        Object Obj_NewVolume { get; }

        Object Obj_OldVolume { get; }

    }

    /// <summary>
    /// A failed change keeps its creation time so callers can wait a set interval after the failure
    /// before retrying.
    /// </summary>
    public interface IFailedChange : IChange {

        Object Obj_OldAndNewVolume { get; }

        Object Obj_DesiredNewVolume { get; }

        String ErrorDescription_ { get; }

        DateTime CreationTime_ { get; }

        void Wait_for_Time_since_Creation(TimeSpan waittime);

    }

}
