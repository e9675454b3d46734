using CalvaNor.Hardware;
using CalvaNor.Base;
using System;
using System.Runtime.Serialization;
using System.Text;


namespace CalvaNor
{
    /// <summary>
    /// Holds the change number counter shared by all volume types of <see cref="Change{TVolume}"/>.
    /// </summary>
    internal static class ChangeNumberSource
    {
        internal static readonly object Lock = new object();
        internal static int NextNumber = 1;
    }

    /// <summary>
    /// This class is the generic base for a change.
    /// </summary>
    /// <typeparam name="TVolume">The datatype used for describing the volume.</typeparam>
    [DataContract]
    public abstract class Change<TVolume> : IChange
    {   
        /// <summary>
        /// Guards the shared change number counter. Constructors on different threads would otherwise read and increment
        /// it at the same time and could hand out duplicate numbers.
        /// </summary>
        private static readonly object _nextNumberLock = ChangeNumberSource.Lock;
        /// <summary>
        /// The type of the change.
        /// </summary>
        [DataMember]
        public readonly Enm_TypeOfChange TypeOfChange;
        /// <summary>
        /// The type of device this change refers to.
        /// </summary>
        [DataMember]
        public readonly Enm_DeviceType DeviceType;
        /// <summary>
        /// An associated device's name, or null if not assigned.
        /// </summary>
        [DataMember]
        public readonly string DeviceName;
        /// <summary>
        /// The type of sub device of <see cref="DeviceType"/> the change refers to.
        /// </summary>
        [DataMember]
        public readonly Enm_SubDeviceType SubDeviceType;
        /// <summary>
        /// An associated device's name, or null if not assigned.
        /// </summary>
        [DataMember]
        public readonly string SubDeviceName;
        /// <summary>
        /// The type of part of sub device of <see cref="SubDeviceType"/> the change refers to.
        /// </summary>
        [DataMember]
        public readonly Enm_PartDeviceTyp PartDeviceType;
        /// <summary>
        /// An associated device's name, or null if not assigned.
        /// </summary>
        [DataMember]
        public readonly string PartDeviceName;
        /// <summary>
        /// The No. of this change.  (Indicates the order in which changes have been performed.)
        /// </summary>
        [DataMember]
        public readonly int Number;
        /// <summary>
        /// The minimum value.
        /// </summary>
        [DataMember]
        public readonly TVolume Minimum;
        /// <summary>
        /// The maximum value.
        /// </summary>
        [DataMember]
        public readonly TVolume Maximum;
        /// <summary>
        /// Where the value comes from.
        /// </summary>
        [DataMember]
        public readonly Enm_ValueSource ValueSource;
        /// <summary>
        /// After the value has been reset to its previous value, this is set to true.
        /// </summary>
        [DataMember]
        private bool _has_been_reset = false;


        public Enm_TypeOfChange TypeOfChange_
        {
            get
            {
                return TypeOfChange;
            }
        }
        public Enm_DeviceType DeviceType_
        {
            get
            {
                return DeviceType;
            }
        }
        public string DeviceName_
        {
            get
            {
                return DeviceName;
            }
        }
        public Enm_SubDeviceType SubDeviceType_
        {
            get
            {
                return SubDeviceType;
            }
        }
        public string SubDeviceName_
        {
            get
            {
                return SubDeviceName;
            }
        }
        public Enm_PartDeviceTyp PartDeviceType_
        {
            get
            {
                return PartDeviceType;
            }
        }
        public string PartDeviceName_
        {
            get
            {
                return PartDeviceName;
            }
        }
        public int Number_
        {
            get
            {
                return Number;
            }
        }
        public object Obj_Minimum
        {
            get
            {
                return Minimum;
            }
        }
        public object Obj_Maximum
        {
            get
            {
                return Maximum;
            }
        }
        public Enm_ValueSource ValueSource_
        {
            get
            {
                return ValueSource;
            }
        }


        /// <summary>
        /// The number is taken before the value source is checked. A constructor that then throws
        /// still uses up a number, so the numbers can have gaps.
        /// </summary>
        public Change(Enm_TypeOfChange typeOfChange, Enm_DeviceType deviceType, string deviceName, Enm_SubDeviceType subDeviceType, string subDeviceName, Enm_PartDeviceTyp partDeviceType, string partDeviceName, TVolume minimum, TVolume maximum, Enm_ValueSource valueSource, IChange sourceChange_forValueSource)
        {
            this.TypeOfChange = typeOfChange;
            this.DeviceType = deviceType;
            this.DeviceName = deviceName;
            this.SubDeviceType = subDeviceType;
            this.SubDeviceName = subDeviceName;
            this.PartDeviceType = partDeviceType;
            this.PartDeviceName = partDeviceName;
            // Numbers are unique and rising only within one process. A deserialized change keeps
            // the number it had on the sender, since constructors do not run during data contract
            // deserialization.
            lock (_nextNumberLock)
            {
                this.Number = ChangeNumberSource.NextNumber;
                ChangeNumberSource.NextNumber++;
            }
            this.Minimum = minimum;
            this.Maximum = maximum;
            this.ValueSource = valueSource;
            try
            {
                // A change that restores an earlier value marks the earlier change as reset. That
                // change's Set_ToHaveBeenReset throws if it was already reset, so one change can
                // be reset only once.
                if (this.ValueSource == Enm_ValueSource.Reset_to_previous_value)
                {
                    // For any value source other than the reset one, sourceChange_forValueSource
                    // is ignored and may be null.
                    if (sourceChange_forValueSource == null)
                    {
                        throw new ArgumentException(
                            $"If value source is {Enm_ValueSource.Reset_to_previous_value}, the source change object must be provided.");
                    }
                    sourceChange_forValueSource.Set_ToHaveBeenReset();
                }
            }
            catch(Exception ex)
            {
                // Wraps both the missing-source error and a second-reset error, so callers see the
                // original exception as InnerException.
                throw new Exception($"{nameof(Change<TVolume>)}.Constructor error (for {this.GetType().Name}): ", ex);
            }
        }


        /// <summary>
        /// Get a copy of this change.
        /// </summary>
        /// <returns></returns>
        public abstract Change<TVolume> GetCopy();


        /// <summary>
        /// Describes the operation of this change - e.g. what happened to the
        /// device.
        /// </summary>
        /// <returns></returns>
        public abstract string DescribeOperation();


        /// <summary>
        /// The explicit interface version makes IChange.GetCopy return the same copy as the typed
        /// GetCopy.
        /// </summary>
        IChange IChange.GetCopy()
        {
            return this.GetCopy();
        }


        /// <summary>
        /// Gets if the change has already been reset after a subsequent matching change was done.
        /// </summary>
        /// <returns></returns>
        public bool Get_HasBeenReset()
        {
            return _has_been_reset;
        }


        /// <summary>
        /// Not thread-safe. Two threads calling this at once could both see false, and then neither
        /// would throw.
        /// </summary>
        public void Set_ToHaveBeenReset()
        {
            try
            {
                if (_has_been_reset)
                {
                    // Throws on a second reset so that two reset changes cannot both point to the
                    // same earlier change.
                    throw new InvalidOperationException("This change has already been reset.");
                }
                _has_been_reset = true;
            }
            catch (Exception ex)
            {
                // Logs before rethrowing, so the failure is recorded even if a caller swallows the
                // wrapped exception.
                Base.SCLogger.Log($"{nameof(Change<TVolume>)}.{nameof(this.Set_ToHaveBeenReset)} error ({this.Describe()}): {ex.FullMessage_ForLog()}");
                throw new Exception($"{nameof(Change<TVolume>)}.{nameof(this.Set_ToHaveBeenReset)} error ({this.Describe()}): ", ex);
            }
        }


        /// <summary>
        /// Caches the text on first use. The fields it reads are readonly, so the cache cannot go
        /// stale.
        /// </summary>
        private string _descDevice = null;
        /// <summary>
        /// Describes the affected device of this change - e.g. "what".
        /// </summary>
        /// <returns></returns>
        public string DescribeDevice()
        {
            if (this._descDevice == null)
            {
                // With no part type and no part name, the part level is left out. A part name
                // alone without a part type still takes the branches below.
                if (PartDeviceType == Enm_PartDeviceTyp.None && string.IsNullOrWhiteSpace(PartDeviceName))
                {
                    if (string.IsNullOrWhiteSpace(SubDeviceName))
                    {
                        this._descDevice = string.Format("{0} \"{1}\" -> {2}",
                            DeviceType,
                            DeviceName,
                            SubDeviceType);
                    }
                    else
                    {
                        this._descDevice = string.Format("{0} \"{1}\" -> {2} \"{3}\"",
                            DeviceType,
                            DeviceName,
                            SubDeviceType,
                            SubDeviceName);
                    }
                }
                else if (string.IsNullOrWhiteSpace(SubDeviceName))
                {
                    if (string.IsNullOrWhiteSpace(PartDeviceName))
                    {
                        this._descDevice = string.Format("{0} \"{1}\" -> {2} -> {3}",
                            DeviceType,
                            DeviceName,
                            SubDeviceType,
                            PartDeviceType);
                    }
                    else
                    {
                        this._descDevice = string.Format("{0} \"{1}\" -> {2} -> {3} \"{4}\"",
                            DeviceType,
                            DeviceName,
                            SubDeviceType,
                            PartDeviceType,
                            PartDeviceName);
                    }
                }
                else if (string.IsNullOrWhiteSpace(PartDeviceName))
                {
                    this._descDevice = string.Format("{0} \"{1}\" -> {2} \"{3}\" -> {4}",
                        DeviceType,
                        DeviceName,
                        SubDeviceType,
                        SubDeviceName,
                        PartDeviceType);
                }
                else
                {
                    this._descDevice = string.Format("{0} \"{1}\" -> {2} \"{3}\" -> {4} \"{5}\"",
                        DeviceType,
                        DeviceName,
                        SubDeviceType,
                        SubDeviceName,
                        PartDeviceType,
                        PartDeviceName);
                }
            }
            return this._descDevice;
        }


        /// <summary>
        /// Cached on first use. Minimum and Maximum are readonly, so the text stays valid.
        /// </summary>
        private string _descRange = null;
        /// <summary>
        /// Describes the range of values that were possible at that time.
        /// </summary>
        /// <returns></returns>
        public string DescribeRange()
        {
            if (this._descRange == null)
            {
                // Example: a minimum of 0 and a maximum of 100 give "0 ... 100".
                this._descRange = string.Format("{0} ... {1}",
                    this.Minimum,
                    this.Maximum);
            }
            return this._descRange;
        }


        private string _desc = null;
        /// <summary>
        /// Gets a descripton for this instance.
        /// </summary>
        /// <returns></returns>
        public string Describe()
        {
            // The cache holds only the base text. The reset suffix is added on every call, because
            // the reset flag can change after caching.
            if (this._desc == null)
            {
                this._desc = string.Format("{0}: {1}{2}   -> {3} ({4}) (Value source {5}) (No. {6})",
                    this.TypeOfChange,
                    DescribeDevice(),
                    Environment.NewLine,
                    DescribeOperation(),
                    DescribeRange(),
                    ValueSource.ToString().Replace('_', ' '),
                    this.Number);
            }
            if (_has_been_reset)
            {
                return this._desc + " (has been reset)";
            }
            return this._desc;
        }


        /// <summary>
        /// Caches the text without the reset state, for the same reason as Describe.
        /// </summary>
        private string _toStr = null;
        /// <inheritdoc/>
        public override string ToString()
        {
            if (this._toStr == null)
            {
                var str = string.Format("{0}<{1}> [{2}: {3} -> {4} ({5}) ({6})]",
                    this.GetType().Name,
                    typeof(TVolume).Name,
                    this.TypeOfChange,
                    DescribeDevice(),
                    DescribeOperation(),
                    DescribeRange(),
                    ValueSource.ToString().Replace('_', ' '));
                this._toStr = str;
            }
            // Drops the final "]" and appends the reset note inside the brackets, so the result
            // ends in "(has been reset)]". This relies on the cached text ending in "]".
            if (_has_been_reset)
            {
                var strBldr = new StringBuilder(_toStr);
                strBldr.Remove(strBldr.Length - 1, 1);
                strBldr.Append(" (has been reset)]");
                return strBldr.ToString();
            }
            return this._toStr;
        }
    }
}
