/*
 * Records a volume change that was triggered but did not take effect. It keeps the volume found
 * afterwards, the volume asked for, an error text and the local time the record was made. The
 * constructors hand the device fields, range and value source to Change<TVolume>, which numbers
 * the record and, for Reset_to_previous_value, marks the source change as reset. DescribeOperation
 * feeds the base class's Describe and ToString. Wait_for_Time_since_Creation lets a caller wait
 * out a span counted from the creation time.
 */
using CalvaNor.Hardware;
using System;
using System.Runtime.Serialization;
using System.Threading;


namespace CalvaNor
{
    [DataContract]
    public class FailedChange<TVolume> : Change<TVolume>, IFailedChange
    {
        public const string CHANGE_HAS_NOT_HAPPENED = "Volume change was triggered, but has not taken place.";

        /// <summary>
        /// The old volume and new one in case of an error.
        /// </summary>
        [DataMember]
        public readonly TVolume OldAndNewVolume;
        /// <summary>
        /// The required volume that was not accomplished.
        /// </summary>
        [DataMember]
        public readonly TVolume RequiredNewVolume;
        /// <summary>
        /// Contains a textual representation of the error.
        /// </summary>
        [DataMember]
        public readonly string ErrorDescription;
        /// <summary>
        /// Gets at what moment the instance of this class was created.
        /// </summary>
        [DataMember]
        public readonly DateTime CreationTime;


        /// <summary>
        /// These getters return the typed fields boxed as object, for callers that do not know
        /// TVolume.
        /// </summary>
        public object Obj_OldAndNewVolume
        {
            get
            {
                return this.OldAndNewVolume;
            }
        }
        public object Obj_DesiredNewVolume
        {
            get
            {
                return this.RequiredNewVolume;
            }
        }
        public string ErrorDescription_
        {
            get
            {
                return this.ErrorDescription;
            }
        }
        public DateTime CreationTime_
        {
            get
            {
                return this.CreationTime;
            }
        }


        /// <summary>
        /// This is the full constructor, and the shorter overloads chain to it. The base
        /// constructor runs first, so a missing source change for Reset_to_previous_value throws
        /// before these fields are set.
        /// </summary>
        public FailedChange(Enm_TypeOfChange typeOfChange, Enm_DeviceType deviceType, string deviceName, Enm_SubDeviceType subDeviceType, string subDeviceName, Enm_PartDeviceTyp partDeviceType, string teilElementName, TVolume oldAndNewVolume, TVolume requiredNewVolume, string errorDescription, TVolume minimum, TVolume maximum, Enm_ValueSource valueSource, IChange sourceChange_forValueSource)
            :
            base(typeOfChange, deviceType, deviceName, subDeviceType, subDeviceName, partDeviceType, teilElementName, minimum, maximum, valueSource, sourceChange_forValueSource)
        {
            this.OldAndNewVolume = oldAndNewVolume;
            this.RequiredNewVolume = requiredNewVolume;
            this.ErrorDescription = errorDescription;
            // This is set at construction, so a copy made by GetCopy gets its own, later time.
            this.CreationTime = DateTime.Now;
        }

        /// <summary>
        /// Leaves the part device name null.
        /// </summary>
        public FailedChange(Enm_TypeOfChange typeOfChange, Enm_DeviceType deviceType, string deviceName, Enm_SubDeviceType subDeviceType, string subDeviceName, Enm_PartDeviceTyp partDeviceType, TVolume oldAndNewVolume, TVolume requiredNewVolume, string errorDescription, TVolume minimum, TVolume maximum, Enm_ValueSource valueSource, IChange sourceChange_forValueSource)
            :
            this(typeOfChange, deviceType, deviceName, subDeviceType, subDeviceName, partDeviceType, null, oldAndNewVolume, requiredNewVolume, errorDescription, minimum, maximum, valueSource, sourceChange_forValueSource)
        { }

        /// <summary>
        /// Leaves out the part device: Enm_PartDeviceTyp.None and a null name.
        /// </summary>
        public FailedChange(Enm_TypeOfChange typeOfChange, Enm_DeviceType deviceType, string deviceName, Enm_SubDeviceType subDeviceType, string subDeviceName, TVolume oldAndNewVolume, TVolume requiredNewVolume, string errorDescription, TVolume minimum, TVolume maximum, Enm_ValueSource valueSource, IChange sourceChange_forValueSource)
            :
            this(typeOfChange, deviceType, deviceName, subDeviceType, subDeviceName, Enm_PartDeviceTyp.None, null, oldAndNewVolume, requiredNewVolume, errorDescription, minimum, maximum, valueSource, sourceChange_forValueSource)
        { }

        /// <summary>
        /// Also leaves the sub device name null, so DescribeDevice shows only the device, its name
        /// and the sub device type.
        /// </summary>
        public FailedChange(Enm_TypeOfChange typeOfChange, Enm_DeviceType deviceType, string deviceName, Enm_SubDeviceType subDeviceType, TVolume oldAndNewVolume, TVolume requiredNewVolume, string errorDescription, TVolume minimum, TVolume maximum, Enm_ValueSource valueSource, IChange sourceChange_forValueSource)
            :
            this(typeOfChange, deviceType, deviceName, subDeviceType, null, Enm_PartDeviceTyp.None, null, oldAndNewVolume, requiredNewVolume, errorDescription, minimum, maximum, valueSource, sourceChange_forValueSource)
        { }


        /// <inheritdoc/>
        public override Change<TVolume> GetCopy()
        {
            // Passes the shared DummyChange as the source, so a Reset_to_previous_value copy still
            // passes the base constructor's non-null check. The copy draws a new Number and starts
            // not reset.
            return new FailedChange<TVolume>(this.TypeOfChange,
                this.DeviceType, this.DeviceName,
                this.SubDeviceType, this.SubDeviceName,
                this.PartDeviceType, this.PartDeviceName,
                this.OldAndNewVolume, this.RequiredNewVolume, this.ErrorDescription,
                this.Minimum, this.Maximum,
                this.ValueSource, DummyChange<TVolume>.GetInstance<TVolume>());
        }


        /// <summary>
        /// Describes the operation of this change - e.g. what happened to the
        /// device.
        /// </summary>
        /// <returns></returns>
        public override string DescribeOperation()
        {
            // Example: RequiredNewVolume 50 and OldAndNewVolume 30 give "Change of volume to 50
            // failed - is 30 instead". That is followed on new lines by the error text between two
            // rows of '#', each line indented three spaces.
            return string.Format("Change of volume to {0} failed - is {1} instead{2}   ##################{3}   error details: {4}{5}   ##################",
                this.RequiredNewVolume,
                this.OldAndNewVolume,
                Environment.NewLine,
                Environment.NewLine,
                this.ErrorDescription,
                Environment.NewLine);
        }


        /// <summary>
        /// This waits until the given time period has passed since creation of this instance.
        /// </summary>
        /// <param name="waittime"></param>
        public void Wait_for_Time_since_Creation(TimeSpan waittime)
        {
            // Polls every 10 ms and blocks the calling thread. It returns at once if the span has
            // already passed, or if waittime is zero or negative. It uses DateTime.Now, the same
            // clock that set CreationTime.
            while (DateTime.Now - this.CreationTime < waittime)
            {
                Thread.Sleep(10);
            }
        }
    }
}
