/*
 * Describes one line of a SoundDevice, either a destination or a source, copying the fields of its
 * MIXERLINE struct at construction. Outside code adds controls to Controls_forInit and then calls
 * FinalizeControlList to freeze them. Reading Controls before that throws. SetVolume passes the
 * request to each frozen control and logs failures one control at a time.
 */
using CalvaNor.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CalvaNor.Hardware.SD
{
    public class SoundLine
    {
        public readonly SoundDevice ParentDevice;


        public readonly MIXERLINE My_MIXERLINE;

        /// <summary>
        /// Marks the line as a destination rather than a source. Both index fields are copied from
        /// the struct either way.
        /// </summary>
        public readonly bool IsTarget;

        public readonly uint IndexAsTarget;
        public readonly uint IndexAsSource;


        public readonly uint Line_ID;
        public readonly uint Line_Status;

        public readonly uint ChannelNumber;
        public readonly uint MaxNumberOfConnections;

        public readonly uint NumberOfControls;

        public readonly Enm_MixerComponentType ComponentType;

        public readonly string Name_16;
        public readonly string Name_64;
        public readonly string PName_16;
        public readonly uint Type;
        public readonly uint DeviceId;
        public readonly ushort ManufacturerId;
        public readonly ushort ProductId;
        public readonly uint DriverVersion;

        /// <summary>
        /// Public and writable, and not set in this class.
        /// </summary>
        public string DescriptionOfType;




        private ReadOnlyCollection<SoundControl> _controlsFinal;

        public List<SoundControl> Controls_forInit = new List<SoundControl>();


        public override string ToString()
        {
            return $"SoundLine [{DescribeFull()}]";
        }

        public string DescribeFull()
        {
            // Needs ParentDevice to be non-null. Example output: "Line A" (<component type>) in
            // "Card" (Index 0).
            return DescribeShort() + " in " + ParentDevice.DescribeShort();
        }
        public string DescribeShort()
        {
            return $"\"{Name_64}\" ({ComponentType})";
        }





        /// <summary>
        /// Idempotent: only the first call has any effect. It moves the init list into a read-only
        /// wrapper and nulls the public field, so controls must be added before calling it.
        /// </summary>
        public void FinalizeControlList()
        {
            if (_controlsFinal == null)
            {
                // If outside code set the init list to null, the line ends up with no controls
                // rather than staying unfinalized.
                if (Controls_forInit == null)
                {
                    _controlsFinal = new ReadOnlyCollection<SoundControl>(new SoundControl[] { });
                }
                else
                {
                    _controlsFinal = new ReadOnlyCollection<SoundControl>(Controls_forInit);
                    Controls_forInit = null;
                }
            }
        }




        public ReadOnlyCollection<SoundControl> Controls
        {
            get
            {
                try
                {
                    if (_controlsFinal == null)
                    {
                        // Thrown inside the try and rethrown wrapped by the catch below.
                        throw new System.InvalidOperationException($"This method is called too early - initialization of this object is not yet finished.");
                    }

                    return _controlsFinal;
                }
                catch (System.Exception excep)
                {
                    throw new System.Exception($"SoundLine.get_Controls error: ", excep);
                }
            }
        }





        public unsafe SoundLine(MIXERLINE line, SoundDevice parentDevice, bool isTarget)
        {
            My_MIXERLINE = line;
            ParentDevice = parentDevice;
            IsTarget = isTarget;
            // Casts the raw dword to the enum; values with no named member are kept as plain
            // numbers.
            ComponentType = (Enm_MixerComponentType)line.dwComponentType;

            IndexAsTarget = line.dwDestination;
            IndexAsSource = line.dwSource;

            Line_ID = line.dwLineID;
            Line_Status = line.fdwLine;

            ChannelNumber = line.cChannels;
            MaxNumberOfConnections = line.cConnections;

            NumberOfControls = line.cControls;

            Name_16 = new string(line.szShortName);
            Name_64 = new string(line.szName);
            PName_16 = new string(line.szPname);
            Type = line.dwType;
            DeviceId = line.dwDeviceID;
            ManufacturerId = line.wMid;
            ProductId = line.wPid;
            DriverVersion = line.vDriverVersion;
        }










        /// <summary>
        /// Reading Controls throws if FinalizeControlList has not run. The outer catch then logs
        /// it, and no control of this line is changed.
        /// </summary>
        public void SetVolume(Enm_VolumeType volumeType, float volumePercent,
            List<IChange> changes, ReadOnlyCollection<IChange> changesToReset = null)
        {
            try
            {
                foreach (SoundControl control in Controls)
                {
                    try
                    {
                        control.SetVolume(volumeType, volumePercent, changes, changesToReset);
                    }
                    catch (System.Exception excep)
                    {
                        // Keeps the log message from touching a null control entry.
                        string whatEventually = control == null ? $"NULL in {DescribeFull()}" : control.DescribeFull();
                        SCLogger.Log($"Soundline.SetVolume error ({whatEventually}): " + excep.FullMessage_ForLog());
                    }
                }
            }
            catch (System.Exception excep)
            {
                SCLogger.Log($"Soundline.SetVolume error ({DescribeFull()}): " + excep.FullMessage_ForLog());
            }
        }
    }
}
