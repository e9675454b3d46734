/*
 * Records a volume change that took effect, holding the volume before and after it. The
 * constructors pass the device fields, range and value source to Change<TVolume>. That base
 * numbers the record and, when the value source is Reset_to_previous_value, marks the given source
 * change as reset. DescribeOperation supplies the operation text embedded by the base class's
 * Describe and ToString.
 */
using CalvaNor.Hardware;
using System.Runtime.Serialization;


namespace CalvaNor
{
    /// <summary>
    /// This class is the base for describing a change that has been a success.
    /// </summary>
    /// <typeparam name="TVolume">The datatype used for describing the volume.</typeparam>
    [DataContract]
    public class SuccessfulChange<TVolume> : Change<TVolume>, ISuccessfulChange
    {
        /// <summary>
        /// The new volume.
        /// </summary>
        [DataMember]
        public readonly TVolume NewVolume;
        /// <summary>
        /// The old volume.
        /// </summary>
        [DataMember]
        public readonly TVolume OldVolume;


        /// <summary>
        /// These getters return the volumes boxed as object, for callers that do not know TVolume.
        /// </summary>
        public object Obj_NewVolume
        {
            get
            {
                return this.NewVolume;
            }
        }
        public object Obj_OldVolume
        {
            get
            {
                return this.OldVolume;
            }
        }


        /// <summary>
        /// Takes the new volume before the old one, and swapping them would reverse the arrow text
        /// from DescribeOperation.
        /// </summary>
        public SuccessfulChange(Enm_TypeOfChange typeOfChange, Enm_DeviceType deviceType, string deviceName, Enm_SubDeviceType subDeviceType, string subDeviceName, Enm_PartDeviceTyp partDeviceType, string partDeviceName, TVolume newVolume, TVolume oldVolume, TVolume minimum, TVolume maximum, Enm_ValueSource valueSource, IChange sourceChange_forValueSource)
            :
            base(typeOfChange, deviceType, deviceName, subDeviceType, subDeviceName, partDeviceType, partDeviceName, minimum, maximum, valueSource, sourceChange_forValueSource)
        {
            this.NewVolume = newVolume;
            this.OldVolume = oldVolume;
        }

        /// <summary>
        /// Calls the base constructor directly with a null part device name, which gives the same
        /// result as chaining to the full constructor.
        /// </summary>
        public SuccessfulChange(Enm_TypeOfChange typeOfChange, Enm_DeviceType deviceType, string deviceName, Enm_SubDeviceType subDeviceType, string subDeviceName, Enm_PartDeviceTyp partDeviceType, TVolume newVolume, TVolume oldVolume, TVolume minimum, TVolume maximum, Enm_ValueSource valueSource, IChange sourceChange_forValueSource)
            :
            base(typeOfChange, deviceType, deviceName, subDeviceType, subDeviceName, partDeviceType, null, minimum, maximum, valueSource, sourceChange_forValueSource)
        {
            this.NewVolume = newVolume;
            this.OldVolume = oldVolume;
        }

        /// <summary>
        /// Uses Enm_PartDeviceTyp.None and a null part device name.
        /// </summary>
        public SuccessfulChange(Enm_TypeOfChange typeOfChange, Enm_DeviceType deviceType, string deviceName, Enm_SubDeviceType subDeviceType, string subDeviceName, TVolume newVolume, TVolume oldVolume, TVolume minimum, TVolume maximum, Enm_ValueSource valueSource, IChange sourceChange_forValueSource)
            :
            this(typeOfChange, deviceType, deviceName, subDeviceType, subDeviceName, Enm_PartDeviceTyp.None, null, newVolume, oldVolume, minimum, maximum, valueSource, sourceChange_forValueSource)
        { }

        /// <summary>
        /// Also leaves the sub device name null, so DescribeDevice shows only the device, its name
        /// and the sub device type.
        /// </summary>
        public SuccessfulChange(Enm_TypeOfChange typeOfChange, Enm_DeviceType deviceType, string deviceName, Enm_SubDeviceType subDeviceType, TVolume newVolume, TVolume oldVolume, TVolume minimum, TVolume maximum, Enm_ValueSource valueSource, IChange sourceChange_forValueSource)
            :
            this(typeOfChange, deviceType, deviceName, subDeviceType, null, Enm_PartDeviceTyp.None, null, newVolume, oldVolume, minimum, maximum, valueSource, sourceChange_forValueSource)
        { }


        /// <inheritdoc/>
        public override Change<TVolume> GetCopy()
        {
            // Passes the shared DummyChange as the source, so a Reset_to_previous_value copy still
            // passes the base constructor's non-null check. The copy gets a new Number and starts
            // not reset.
            return new SuccessfulChange<TVolume>(this.TypeOfChange,
                this.DeviceType, this.DeviceName,
                this.SubDeviceType, this.SubDeviceName,
                this.PartDeviceType, this.PartDeviceName,
                this.NewVolume, this.OldVolume, this.Minimum, this.Maximum,
                this.ValueSource, DummyChange<TVolume>.GetInstance<TVolume>());
        }


        /// <summary>
        /// Describes the operation of this change - e.g. what happened to the
        /// device.
        /// </summary>
        /// <returns></returns>
        public override string DescribeOperation()
        {
            // Example: NewVolume 60 and OldVolume 40 give "successfully changed 60 <- 40", with
            // the new value first.
            return string.Format("successfully changed {0} <- {1}",
                this.NewVolume,
                this.OldVolume);
        }
    }
}
