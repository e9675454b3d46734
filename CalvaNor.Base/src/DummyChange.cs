using CalvaNor.Hardware;
using System;
using System.Collections.Generic;


namespace CalvaNor
{
    /// <summary>
    /// A dummy change used for instances in which a change is expected (e.g. the constructor
    /// of <see cref="NoChangeRequired{TVolume}"/>), but none is available.
    /// </summary>
    public class DummyChange<TVolume> : IChange
    {
        /// <summary>
        /// Keeps one shared dummy per type argument. Every caller of GetInstance with the same T0
        /// gets the same object.
        /// </summary>
        private static readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        private static readonly object _instanceLock = new object();
        private bool _hasBeenReset = false;


        /// <summary>
        /// T0 does not depend on the class's TVolume, so it is keyed by typeof(T0). The lock stops
        /// two threads from both adding the same key.
        /// </summary>
        public static DummyChange<T0> GetInstance<T0>()
        {
            var t = typeof(T0);
            lock (_instanceLock)
            {
                if (!_instances.ContainsKey(t))
                {
                    _instances.Add(t, new DummyChange<T0>());
                }
                return (DummyChange<T0>)_instances[t];
            }
        }


        private DummyChange()
        { }


        public Enm_TypeOfChange TypeOfChange_
        {
            get { throw new NotSupportedException($"{nameof(DummyChange<TVolume>)} has no type of change."); }
        }
        public Enm_DeviceType DeviceType_
        {
            get { throw new NotSupportedException($"{nameof(DummyChange<TVolume>)} has not device type."); }
        }
        public string DeviceName_
        {
            get { throw new NotSupportedException($"{nameof(DummyChange<TVolume>)} has no device name."); }
        }
        public Enm_SubDeviceType SubDeviceType_
        {
            get { throw new NotSupportedException($"{nameof(DummyChange<TVolume>)} has no sub device type."); }
        }
        public string SubDeviceName_
        {
            get { throw new NotSupportedException($"{nameof(DummyChange<TVolume>)} has not sub device name."); }
        }
        public Enm_PartDeviceTyp PartDeviceType_
        {
            get { throw new NotSupportedException($"{nameof(DummyChange<TVolume>)} has not part device type."); }
        }
        public string PartDeviceName_
        {
            get { throw new NotSupportedException($"{nameof(DummyChange<TVolume>)} has not part device name."); }
        }
        public int Number_
        {
            // Returns int.MaxValue instead of throwing, so code that sorts or compares by number
            // does not fail on the dummy.
            get { return int.MaxValue; }
        }
        public object Obj_Minimum
        {
            get { throw new NotSupportedException($"{nameof(DummyChange<TVolume>)} has no value minimum."); }
        }
        public object Obj_Maximum
        {
            get { throw new NotSupportedException($"{nameof(DummyChange<TVolume>)} has no value maximum."); }
        }
        public Enm_ValueSource ValueSource_
        {
            get { throw new NotSupportedException($"{nameof(DummyChange<TVolume>)} has no value source."); }
        }


        /// <summary>
        /// Copies this instance.
        /// </summary>
        /// <returns></returns>
        public IChange GetCopy()
        {
            // Returns the same shared instance rather than a new object.
            return this;
        }


        /// <summary>
        /// Gets if the change has already been reset after a subsequent matching change was done.
        /// </summary>
        /// <returns></returns>
        public bool Get_HasBeenReset()
        {
            return this._hasBeenReset;
        }


        /// <summary>
        /// Sets the change instance to having been reset.
        /// </summary>
        public void Set_ToHaveBeenReset()
        {
            // Never throws, unlike Change. Because the instance is shared, once set the flag stays
            // true for every later user of that type argument.
            this._hasBeenReset = true;
        }


        /// <summary>
        /// Describes the affected device of this change - e.g. "what".
        /// </summary>
        /// <returns></returns>
        public string DescribeDevice()
        {
            return "no devices";
        }
        /// <summary>
        /// Describes the operation of this change - e.g. what happened to the
        /// device.
        /// </summary>
        /// <returns></returns>
        public string DescribeOperation()
        {
            return "no operations";
        }
        /// <summary>
        /// Describes the range of values that were possible at that time.
        /// </summary>
        /// <returns></returns>
        public string DescribeRange()
        {
            return "no value range";
        }
        /// <summary>
        /// Gets a description for this instance.
        /// </summary>
        /// <returns></returns>
        public string Describe()
        {
            return nameof(DummyChange<TVolume>);
        }
    }
}
