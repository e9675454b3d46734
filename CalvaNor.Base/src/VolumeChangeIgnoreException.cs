/*
 * Exception describing a volume change command after which the volume stayed where it was. It
 * carries the unchanged and requested volumes, the device and controller names, and the allowed
 * range. Its Message is built from those fields. GetObjectData and the protected constructor store
 * and restore them under fixed keys for serialization.
 */
using CalvaNor.Hardware;
using System;
using System.Runtime.Serialization;


namespace CalvaNor
{
    [Serializable]
    public class VolumeChangeIgnoreException<TVolume> : Exception, IVolumeChangeIgnoredException
    {
        public readonly TVolume OldAndNewVolume;
        public readonly TVolume RequiredNewVolume;
        public readonly string Device;
        public readonly string Controller;
        public readonly TVolume Minimum;
        public readonly TVolume Maximum;


        /// <summary>
        /// These getters expose the typed values boxed as object, for callers that do not know
        /// TVolume.
        /// </summary>
        public object Old_and_New_Volume
        {
            get
            {
                return this.OldAndNewVolume;
            }
        }
        public object Desired_New_Volume
        {
            get
            {
                return this.RequiredNewVolume;
            }
        }
        public string Device_
        {
            get
            {
                return this.Device;
            }
        }
        public string Controller_
        {
            get
            {
                return this.Controller;
            }
        }
        public object Minimum_
        {
            get
            {
                return this.Minimum;
            }
        }
        public object Maximum_
        {
            get
            {
                return this.Maximum;
            }
        }


        /// <summary>
        /// Passes no message to the base Exception; the overridden Message builds its text from
        /// these fields instead.
        /// </summary>
        public VolumeChangeIgnoreException(TVolume oldAndNewVolume, TVolume requiredNewVolume, string device, string controller, TVolume minimum, TVolume maximum)
        {
            this.OldAndNewVolume = oldAndNewVolume;
            this.RequiredNewVolume = requiredNewVolume;
            this.Device = device;
            this.Controller = controller;
            this.Minimum = minimum;
            this.Maximum = maximum;
        }
        /// <summary>
        /// Reads back the keys written by GetObjectData. The key names in both methods must stay
        /// identical, because SerializationInfo throws when a requested key is missing.
        /// </summary>
        protected VolumeChangeIgnoreException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.OldAndNewVolume = (TVolume)info.GetValue("VolumeIs", typeof(TVolume));
            this.RequiredNewVolume = (TVolume)info.GetValue("VolumeRequired", typeof(TVolume));
            this.Device = info.GetString("Device");
            this.Controller = info.GetString("Controller");
            this.Minimum = (TVolume)info.GetValue("Min", typeof(TVolume));
            this.Maximum = (TVolume)info.GetValue("Max", typeof(TVolume));
        }


        /// <inheritdoc/>
        [System.Security.SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data is added first, so the standard Exception fields are kept alongside
            // the six values below.
            base.GetObjectData(info, context);
            info.AddValue("VolumeIs", this.OldAndNewVolume);
            info.AddValue("VolumeRequired", this.RequiredNewVolume);
            info.AddValue("Device", this.Device);
            info.AddValue("Controller", this.Controller);
            info.AddValue("Min", this.Minimum);
            info.AddValue("Max", this.Maximum);
        }


        public override string Message
        {
            get
            {
                // Example: volumes 30 and 50, device A, controller B and range 0 to 100 give
                // "Volume change from 30 to 50 failed at [A] -> [B] (0 ... 100) - volume has
                // remained in spite of change command."
                return string.Format("Volume change from {0} to {1} failed at [{2}] -> [{3}] ({4} ... {5}) - volume has remained in spite of change command.",
                    this.OldAndNewVolume,
                    this.RequiredNewVolume,
                    this.Device,
                    this.Controller,
                    this.Minimum,
                    this.Maximum);
            }
        }
    }
}
