/*
 * Records that a device already had the requested volume, so nothing was changed. The single
 * NewAndOldVolume value stands for both the old and the new volume. The constructors pass the
 * device fields, range and value source to Change<TVolume>, which numbers the record and, for a
 * reset, marks the source change as reset. DescribeOperation supplies the operation text that the
 * base class's Describe and ToString embed.
 */
using CalvaNor.Hardware;
using System.Runtime.Serialization;


namespace CalvaNor
{
    /// <summary>
    /// Describes if no change is required for a soundcard device.
    /// </summary>
    /// <typeparam name="TVolume">The type to be used for describing the volume.</typeparam>
    [DataContract]
    public class NoChangeRequired<TVolume> : Change<TVolume>, INoChangeRequired
    {
        /// <summary>
        /// The new (and therefore also current) volume.
        /// </summary>
        [DataMember]
        public readonly TVolume NewAndOldVolume;


        /// <summary>
        /// Returns NewAndOldVolume boxed as object, for callers that do not know TVolume.
        /// </summary>
        public object Obj_NewAndOldVolume
        {
            get
            {
                return this.NewAndOldVolume;
            }
        }


        /// <summary>
        /// This is the full constructor. The shorter overloads chain to it and fill in null names
        /// and Enm_PartDeviceTyp.None where arguments are left out.
        /// </summary>
        public NoChangeRequired(Enm_TypeOfChange typeOfChange, Enm_DeviceType deviceType, string deviceName, Enm_SubDeviceType subDeviceType, string subDeviceName, Enm_PartDeviceTyp partDeviceType, string partDeviceName, TVolume newAndOldVolume, TVolume minimum, TVolume maximum, Enm_ValueSource valueSource, IChange sourceChange_forValueSource)
            :
            base(typeOfChange, deviceType, deviceName, subDeviceType, subDeviceName, partDeviceType, partDeviceName, minimum, maximum, valueSource, sourceChange_forValueSource)
        {
            this.NewAndOldVolume = newAndOldVolume;
        }

        public NoChangeRequired(Enm_TypeOfChange typeOfChange, Enm_DeviceType deviceType, string deviceName, Enm_SubDeviceType subDeviceType, string subDeviceName, Enm_PartDeviceTyp partDeviceType, TVolume newAndOldVolume, TVolume minimum, TVolume maximum, Enm_ValueSource valueSource, IChange sourceChange_forValueSource)
            :
            this(typeOfChange, deviceType, deviceName, subDeviceType, subDeviceName, partDeviceType, null, newAndOldVolume, minimum, maximum, valueSource, sourceChange_forValueSource)
        { }

        public NoChangeRequired(Enm_TypeOfChange typeOfChange, Enm_DeviceType deviceType, string deviceName, Enm_SubDeviceType subDeviceType, string subDeviceName, TVolume newAndOldVolume, TVolume minimum, TVolume maximum, Enm_ValueSource valueSource, IChange sourceChange_forValueSource)
            :
            this(typeOfChange, deviceType, deviceName, subDeviceType, subDeviceName, Enm_PartDeviceTyp.None, null, newAndOldVolume, minimum, maximum, valueSource, sourceChange_forValueSource)
        { }

        /// <summary>
        /// Leaves the sub device name null as well, so DescribeDevice shows only the device, its
        /// name and the sub device type.
        /// </summary>
        public NoChangeRequired(Enm_TypeOfChange typeOfChange, Enm_DeviceType deviceType, string deviceName, Enm_SubDeviceType subDeviceType, TVolume newAndOldVolume, TVolume minimum, TVolume maximum, Enm_ValueSource valueSource, IChange sourceChange_forValueSource)
            :
            this(typeOfChange, deviceType, deviceName, subDeviceType, null, Enm_PartDeviceTyp.None, null, newAndOldVolume, minimum, maximum, valueSource, sourceChange_forValueSource)
        { }


        /// <inheritdoc/>
        public override Change<TVolume> GetCopy()
        {
            // Gives the copy the shared DummyChange as its source. When ValueSource is
            // Reset_to_previous_value, that satisfies the base constructor's non-null check, and
            // the dummy is the one marked as reset. The copy draws a new Number from the shared
            // counter and starts not reset.
            return new NoChangeRequired<TVolume>(this.TypeOfChange,
                this.DeviceType, this.DeviceName,
                this.SubDeviceType, this.SubDeviceName,
                this.PartDeviceType, this.PartDeviceName,
                this.NewAndOldVolume, this.Minimum, this.Maximum,
                this.ValueSource, DummyChange<TVolume>.GetInstance<TVolume>());
        }


        /// <summary>
        /// Describes the operation of this change - e.g. what happened to the
        /// device.
        /// </summary>
        /// <returns></returns>
        public override string DescribeOperation()
        {
            // Example: a volume of 40 gives "can remain at 40", which Describe shows after its
            // arrow.
            return string.Format("can remain at {0}",
                this.NewAndOldVolume);
        }
    }
}
