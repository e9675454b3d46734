/*
 * Represents one mixer device, built from the fields of a MIXERCAPS struct, and holds its lines
 * and its controls grouped by control type. During setup AddControl files each control into a
 * mutable dictionary. The first read of Controls freezes that dictionary into read-only
 * collections and discards it, and after that AddControl fails. One lock guards both steps.
 * SetVolume passes the request to every SoundLine in turn and logs each line's failure, so the
 * remaining lines still run.
 */
using CalvaNor.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CalvaNor.Hardware.SD
{
    public class SoundDevice
    {
        public string Name
        {
            get => ProductName_32;
        }

        /// <summary>
        /// Stays false until SetId receives a non-empty Guid.
        /// </summary>
        public bool HasId
        {
            get => _id != System.Guid.Empty;
        }
        public System.Guid Id
        {
            get => _id;
        }
        /// <summary>
        /// An empty Guid is ignored, so an assigned id can be replaced by another non-empty one but
        /// never cleared.
        /// </summary>
        internal void SetId(System.Guid id)
        {
            if (id != System.Guid.Empty)
            {
                _id = id;
            }
        }
        private System.Guid _id = System.Guid.Empty;

        /// <summary>
        /// Filled by outside code and walked in order by SetVolume.
        /// </summary>
        public readonly List<SoundLine> SoundLines = new List<SoundLine>();



        public readonly MIXERCAPS My_MIXERCAPS;


        /// <summary>
        /// Assigned by the SoundDeviceSet constructor that receives this device.
        /// </summary>
        public SoundDeviceSet MySet;

        public readonly ushort ManufacturerId;
        public readonly ushort ProductId;
        public readonly uint DriverVersion;
        public readonly string ProductName_32;
        public readonly uint SupportBits;
        public readonly uint TargetNumber;

        /// <summary>
        /// Starts as the constructor's index and can be changed later through SetMixerNumber.
        /// DescribeShort shows the current value.
        /// </summary>
        public uint Index_MixerNumber { get => _index_mixerNumber; }
        private uint _index_mixerNumber;


        public void SetMixerNumber(uint mixerNumber)
        {
            _index_mixerNumber = mixerNumber;
        }

        private readonly object _soundControlsLock = new object();
        /// <summary>
        /// Null until the first read of Controls, after which it is the only store of controls.
        /// </summary>
        private Base.ReadOnlyDictionary<Enm_MixerControlType, ReadOnlyCollection<SoundControl>> _soundControlsFinal;
        /// <summary>
        /// Set to null once Controls has been built. From then on a null here means "frozen", which
        /// is why AddControl refuses to run.
        /// </summary>
        private Dictionary<Enm_MixerControlType, List<SoundControl>> _soundControls_forInit = new Dictionary<Enm_MixerControlType, List<SoundControl>>();


        /// <summary>
        /// Unsafe because the product name is read from the struct's character buffer.
        /// </summary>
        public unsafe SoundDevice(MIXERCAPS mixercaps, uint index)
        {
            My_MIXERCAPS = mixercaps;
            _index_mixerNumber = index;

            ManufacturerId = mixercaps.wMid;
            ProductId = mixercaps.wPid;
            DriverVersion = mixercaps.vDriverVersion;
            ProductName_32 = new string(mixercaps.szPname);
            SupportBits = mixercaps.fdwSupport;
            TargetNumber = mixercaps.cDestinations;
        }







        public Base.ReadOnlyDictionary<Enm_MixerControlType, ReadOnlyCollection<SoundControl>> Controls
        {
            get
            {
                try
                {
                    lock (_soundControlsLock)
                    {
                        // Only the first read builds the frozen dictionary. Later reads return the
                        // same instance under the lock.
                        if (_soundControlsFinal == null)
                        {
                            // Both stores being null is a state that should not occur, so it is
                            // reported as an invalid operation.
                            if (_soundControls_forInit == null)
                            {
                                throw new System.InvalidOperationException($"Although the final sound control list does not yet exist, the init list has already been deleted.");
                            }

                            Dictionary<Enm_MixerControlType, ReadOnlyCollection<SoundControl>> finalList = new Dictionary<Enm_MixerControlType, ReadOnlyCollection<SoundControl>>();

                            foreach (KeyValuePair<Enm_MixerControlType, List<SoundControl>> kvp in _soundControls_forInit)
                            {
                                // Each ReadOnlyCollection wraps the existing list rather than
                                // copying it. This is safe only because the init dictionary is
                                // dropped right after, leaving no other writer.
                                finalList.Add(kvp.Key, new ReadOnlyCollection<SoundControl>(kvp.Value));
                            }

                            _soundControlsFinal = new Base.ReadOnlyDictionary<Enm_MixerControlType, ReadOnlyCollection<SoundControl>>(finalList);

                            // From here on AddControl throws inside its own try, so controls added
                            // too late are dropped and only logged.
                            _soundControls_forInit = null;
                        }

                        return _soundControlsFinal;
                    }
                }
                catch (System.Exception excep)
                {
                    throw new System.Exception($"SoundDevice.get_Controls error: ", excep);
                }
            }
        }

        /// <summary>
        /// A null control is skipped without notice. Adding the same control twice stores it twice
        /// under its type. A call made after Controls has been read is logged and not thrown.
        /// </summary>
        public void AddControl(SoundControl control)
        {
            try
            {
                if (control != null)
                {
                    lock (_soundControlsLock)
                    {
                        if (_soundControls_forInit == null)
                        {
                            throw new System.InvalidOperationException($"This method is called too late (after the first call to get_Controls).");
                        }

                        if (_soundControls_forInit.ContainsKey(control.ControlType) == false)
                        {
                            _soundControls_forInit.Add(control.ControlType, new List<SoundControl>());
                        }
                        _soundControls_forInit[control.ControlType].Add(control);
                    }
                }
            }
            catch (System.Exception excep)
            {
                SCLogger.Log("SoundDevice.AddControl error: {0}", excep.FullMessage_ForLog());
            }
        }














        /// <summary>
        /// Each line appends its own changes to the shared list, in the order of SoundLines. One
        /// line failing does not stop the lines after it.
        /// </summary>
        public void SetVolume(Enm_VolumeType volumeType, float volumePercent,
            List<IChange> changes, ReadOnlyCollection<IChange> changesToReset = null)
        {
            try
            {
                foreach (SoundLine soundline in SoundLines)
                {
                    try
                    {
                        soundline.SetVolume(volumeType, volumePercent, changes, changesToReset);
                    }
                    catch (System.Exception excep)
                    {
                        // Builds the log context without touching a null entry.
                        string whatEventually = soundline == null
                                                ? $"NULL-Soundline in {DescribeShort()}"
                                                : soundline.DescribeFull();

                        SCLogger.Log($"SoundDevice.SetVolume error ({whatEventually}): " + excep.FullMessage_ForLog());
                    }
                }
            }
            catch (System.Exception excep)
            {
                SCLogger.Log($"SoundDevice.SetVolume error ({DescribeShort()}): " + excep.FullMessage_ForLog());
            }
        }






        public override string ToString()
        {
            return $"SoundDevice [{DescribeShort()}]";
        }

        public string DescribeShort()
        {
            // A null inside the interpolation renders as empty text. With no id this gives "Name"
            // (Index 2), and with an id it gives "Name" (Id <guid>, Index 2).
            return $"\"{ProductName_32}\" ({(_id == System.Guid.Empty ? null : $"Id {_id}, ")}Index {_index_mixerNumber})";
        }
    }
}
