using CalvaNor.Base;
using CalvaNor.Internal;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace CalvaNor.Hardware.SD
{
    /// <summary>
    /// This class represents a control of a mixer device.
    /// </summary>
    public class SoundControl
    {

        public readonly MIXERCONTROL My_MIXERCONTROL;
        public readonly SoundLine ParentSoundLine;
  
        public readonly UInt32 Id;
        public readonly UInt32 SoundcardId;
        public readonly Enm_MixerControlType ControlType;

        public readonly UInt32 ControlFlags;
        public readonly String Name_16;
        public readonly String Name_64;
        private UInt32 _min;
        private UInt32 _max;
        public readonly UInt32 NumberOfStepsMinToMax_or_AdditionalLengthData;
        public Enm_MixerControlType_Type MixerControlType;
        private UInt32 _value;

        private VolumeLimits? _limits;
        public readonly Enm_TypeOfChange TypeOfChange;

        public UInt32 MinimumValue { get => _min; }
        public UInt32 MaximumValue { get => _max; }
        public UInt32 Value { get => _value; set { if (_value != value) { _value = value; } } }

        public VolumeLimits Limits
        {
            get
            {
                if (_limits == null)
                {
                    _limits = VolumeLimitHelper.GetVolumeLimits(ControlType);
                }

                return _limits.Value;
            }
        }

        public override String ToString()
        {
            return "SoundControl [" + DescribeFull() + "]";
        }

        public String DescribeFull()
        {
            return DescribeShort() + " in " + ParentSoundLine.DescribeShort() + " in " + ParentSoundLine.ParentDevice.DescribeShort();
        }

        public String DescribeShort()
        {
            return String.Format("\"{0}\" ({1})", Name_64, ControlType);
        }

        public unsafe SoundControl(MIXERCONTROL control, SoundLine parentSoundLine)
        {
            My_MIXERCONTROL = control;

            ParentSoundLine = parentSoundLine;

            Id = control.dwControlID;
            SoundcardId = control.dwControlID;
            ControlType = (Enm_MixerControlType)control.dwControlType;
            MixerControlType = ControlType.GetTypeGroup();
            ControlFlags = control.fdwControl;
            Name_16 = new String(control.szShortName);
            Name_64 = new String(control.szName);
            _min = control.lMinimum;
            _max = control.lMaximum;
            NumberOfStepsMinToMax_or_AdditionalLengthData = control.cSteps_OR_cbCustomData;

            TypeOfChange = ControlType == Enm_MixerControlType.Mute ? Enm_TypeOfChange.Mute : Enm_TypeOfChange.Volume;
        }

        /// <summary>
        /// Sets the volume of this sound control to the given value.
        /// </summary>
        /// <param name="volumePercent">Volume in Percent</param>
        /// <param name="changes">Adds changes made to this list.</param>
        public unsafe void SetVolume(Enm_VolumeType volumeType, float volumePercent, List<IChange> changes, ReadOnlyCollection<IChange> changesToReset = null)
        {

            String soundcardStandardName = null;
            UInt32 lineID = uint.MaxValue;
            UInt32 deviceId_MixerNumber = uint.MaxValue;

            UInt32 volumeInMixerScale_Old = uint.MaxValue;
            UInt32 volumeInMixerScale_New = uint.MaxValue;
            Enm_ValueSource volumeSource = Enm_ValueSource.Not_Specified;
            ResetChange_And_Value<UInt32> resetChange_And_Wert = null;

            try
            {
                soundcardStandardName = ParentSoundLine.ParentDevice.ProductName_32;
                lineID = ParentSoundLine.Line_ID;
                deviceId_MixerNumber = ParentSoundLine.ParentDevice.Index_MixerNumber;

                if (String.IsNullOrWhiteSpace(soundcardStandardName))
                {
                    throw new ArgumentNullException("Soundcard Name");
                }

                resetChange_And_Wert = ChangeHelper.Get_ResetChange_and_Volume<UInt32>(changesToReset, Enm_DeviceType.Soundcard, soundcardStandardName,
                    Enm_SubDeviceType.SoundLine, ParentSoundLine.DescribeShort(), Enm_PartDeviceTyp.SoundControl, DescribeShort(),
                    Limits.Minimum, Limits.Maximum);

                if (resetChange_And_Wert != null)
                {
                    volumeInMixerScale_New = resetChange_And_Wert.Value;
                    volumeSource = Enm_ValueSource.Reset;
                }
                else
                {

                    Boolean? valueFromVolumeType = null;

                    if (volumeType == Enm_VolumeType.Max)
                    {
                        valueFromVolumeType = true;
                        volumeSource = Enm_ValueSource.MinMaxFromVolumeType;
                    }
                    else if (volumeType == Enm_VolumeType.Min || volumeType == Enm_VolumeType.Off)
                    {
                        valueFromVolumeType = false;
                        if (volumeType == Enm_VolumeType.Min)
                        {
                            volumeSource = Enm_ValueSource.MinMaxFromVolumeType;
                        }
                        else
                        {
                            volumeSource = Enm_ValueSource.OffFromVolumeType;
                        }
                    }

                    if (valueFromVolumeType == null)
                    {
                        volumeSource = Enm_ValueSource.VolumePercent;

                        if (volumePercent < 0 || volumePercent > 100 || Single.IsNaN(volumePercent))
                        {
                            throw new ArgumentException("The given volume {0} % is outside the possible range 0 ... 100 %.".FormatWith(volumePercent));
                        }

                        switch (ControlType)
                        {
                            case Enm_MixerControlType.Volume:
                                Double minVolume = Limits.Minimum.ToDouble();
                                Double changeRange = (Limits.Maximum - Limits.Minimum).ToDouble();
                                Double volumeMultplyFactor = volumePercent.ToDouble() / 100;
                                Double volumeFactor = minVolume + changeRange * volumeMultplyFactor;
                                volumeFactor = Math.Floor(volumeFactor);
                                volumeInMixerScale_New = Convert.ToUInt32(volumeFactor);
                                break;
                            case Enm_MixerControlType.Mute:
                                volumeInMixerScale_New = volumePercent == 0 ? (UInt32)1 : (UInt32)0;
                                break;
                            case Enm_MixerControlType.OnOff:
                            case Enm_MixerControlType.Mono:
                            case Enm_MixerControlType.Loudness:
                            case Enm_MixerControlType.Stereo:
                            case Enm_MixerControlType.BassBoost:
                            case Enm_MixerControlType.Pan:
                            case Enm_MixerControlType.QSoundPan:
                            case Enm_MixerControlType.Fader:
                            case Enm_MixerControlType.Bass:
                            case Enm_MixerControlType.Treble:
                            case Enm_MixerControlType.Equalizer:
                                throw new NotSupportedException("The conversion from volume percent into the scale of {0} is not (yet) supported.".FormatWith(ControlType));
                            default:
                                throw new ArgumentException("This Soundcontrol has invalid control type {0}.".FormatWith(ControlType));
                        }
                    }
                    else
                    {
                        switch (ControlType)
                        {
                            case Enm_MixerControlType.Volume:
                                if (valueFromVolumeType.Value == true)
                                {
                                    volumeInMixerScale_New = Limits.Maximum;
                                }
                                else
                                {
                                    volumeInMixerScale_New = Limits.Minimum;
                                }
                                break;
                            case Enm_MixerControlType.Mute:
                                if (valueFromVolumeType.Value == true)
                                {
                                    volumeInMixerScale_New = Limits.Minimum;
                                }
                                else
                                {
                                    volumeInMixerScale_New = Limits.Maximum;
                                }
                                break;
                            case Enm_MixerControlType.OnOff:
                            case Enm_MixerControlType.Mono:
                            case Enm_MixerControlType.Loudness:
                            case Enm_MixerControlType.Stereo:
                            case Enm_MixerControlType.BassBoost:
                            case Enm_MixerControlType.Pan:
                            case Enm_MixerControlType.QSoundPan:
                            case Enm_MixerControlType.Fader:
                            case Enm_MixerControlType.Bass:
                            case Enm_MixerControlType.Treble:
                            case Enm_MixerControlType.Equalizer:
                                throw new InvalidOperationException("The standard volume for {1} for control type {0} is not defined.".FormatWith(ControlType, valueFromVolumeType.Value == true ? "Maximum" : "Minimum"));
                            default:
                                throw new ArgumentException("This Soundcontrol has invalid control type {0}.".FormatWith(ControlType));
                        }
                    }
                }

                MIXERLINECONTROLS MixerLineControls = new MIXERLINECONTROLS();
                MIXERCONTROL MixerControl = new MIXERCONTROL();

                MixerLineControls.cbStruct = sizeof(MIXERLINECONTROLS).ToUInt();
                MixerLineControls.dwLineID = lineID;
                MixerLineControls.dwControl = (UInt32)ControlType;
                MixerLineControls.cControls = 1;
                MixerLineControls.cbmxctrl = sizeof(MIXERCONTROL).ToUInt();
                unsafe
                {
                    MixerLineControls.pamxctrl = &MixerControl;
                }

                using (DeviceMixerHandle deviceHandle = new DeviceMixerHandle(ParentSoundLine.ParentDevice))
                {

                    UInt32 resultCode;

                    unsafe
                    {
                        resultCode = WinmmWrapper.mixerGetLineControls(deviceHandle.Handle(), &MixerLineControls, (UInt32)0x00000000L | (UInt32)0x00000002L);
                        if (resultCode != 0)
                        {
                            throw new Exception("MixerGetLineControls (getting properties of windows volume control, step 1) has failed: {0} (={1}).".FormatWith(
                                (Enm_MMRESULT)resultCode, resultCode));
                        }
                    }

                    MIXERCONTROLDETAILS MixerControlDetails = new MIXERCONTROLDETAILS();
                    MIXERCONTROLDETAILS_UNSIGNED Ziel_Wert = new MIXERCONTROLDETAILS_UNSIGNED();
                    MIXERCONTROLDETAILS_UNSIGNED Set_Wert = new MIXERCONTROLDETAILS_UNSIGNED();
                    MIXERCONTROLDETAILS_UNSIGNED Neu_Wert = new MIXERCONTROLDETAILS_UNSIGNED();

                    MixerControlDetails.item = null;
                    MixerControlDetails.dwControlID = MixerControl.dwControlID;
                    MixerControlDetails.cbStruct = sizeof(MIXERCONTROLDETAILS).ToUInt();
                    MixerControlDetails.cbDetails = sizeof(MIXERCONTROLDETAILS_UNSIGNED).ToUInt();

                    unsafe
                    {
                        MixerControlDetails.paDetails = &Ziel_Wert;
                    }

                    MixerControlDetails.cChannels = 1;

                    unsafe
                    {
                        resultCode = WinmmWrapper.mixerGetControlDetails(deviceHandle.Handle(), &MixerControlDetails, (UInt32)0x00000000L);
                        if (resultCode != 0)
                        {
                            throw new Exception("MixerGetControlDetails (getting volume, step 2) has failed: {0} (={1}).".FormatWith(
                                (Enm_MMRESULT)resultCode, resultCode));
                        }
                    }

                    volumeInMixerScale_Old = Ziel_Wert.dwValue;

                    Double factorDifference = Math.Abs(volumeInMixerScale_Old.ToDouble() - volumeInMixerScale_New.ToDouble());
                    Double factorRange = Math.Abs(Limits.Maximum.ToDouble() - Limits.Minimum.ToDouble());
#if DEBUG
                    Debug.Print($"factorDifference = {factorDifference}, factorRange = {factorRange}.");
#endif
                    if (factorDifference / factorRange < 0.005)
                    {
                        //Änderung (eigentlich) nicht nötig
                        changes.Add(new NoChangeRequired<UInt32>(TypeOfChange, Enm_DeviceType.Soundcard, soundcardStandardName,
                            Enm_SubDeviceType.SoundLine, ParentSoundLine.DescribeShort(), Enm_PartDeviceTyp.SoundControl, DescribeShort(),
                            volumeInMixerScale_Old, Limits.Minimum, Limits.Maximum, volumeSource, ChangeHelper.GetChange(resetChange_And_Wert)));
                    }
                    else
                    {

                        //Something like MixerSetControlDetails is necessary, since otherwise the sound is gradually increased to the given value. The setting changes immediately:

                        Set_Wert.dwValue = volumeInMixerScale_New;
                        unsafe
                        {
                            MixerControlDetails.paDetails = &Set_Wert;
                            
                            resultCode = WinmmWrapper.mixerSetControlDetails(deviceHandle.Handle(), &MixerControlDetails, (UInt32)0x00000000L);
                            if (resultCode != 0)
                            {
                                throw new Exception("MixerSetControlDetails (setting volume, step 3) has failed: {0} (={1}).".FormatWith(
                                    (Enm_MMRESULT)resultCode, resultCode));
                            }
                        }

                        unsafe
                        {
                            MixerControlDetails.paDetails = &Neu_Wert;
                            resultCode = WinmmWrapper.mixerGetControlDetails(deviceHandle.Handle(), &MixerControlDetails, (UInt32)0x00000000L);
                            if (resultCode != 0)
                            {
                                throw new Exception("MixerGetControlDetails after Set (getting new volume after setting it, step 4) has failed: {0} (={1}).".FormatWith(
                                    (Enm_MMRESULT)resultCode, resultCode));
                            }
                        }

                        UInt32 realResultVolume = Neu_Wert.dwValue;

                        if (!realResultVolume.IsAlmostEqual_ByQuotient(volumeInMixerScale_New, 0.005))
                        {
                            throw new VolumeChangeIgnoreException<UInt32>(realResultVolume, volumeInMixerScale_New, ParentSoundLine.ToString(), "Control " + DescribeShort(),
                                Limits.Minimum, Limits.Maximum);
                        }

                        if (volumeInMixerScale_Old != volumeInMixerScale_New)
                        {
                            changes.Add(new SuccessfulChange<UInt32>(TypeOfChange, Enm_DeviceType.Soundcard, soundcardStandardName,
                                Enm_SubDeviceType.SoundLine, ParentSoundLine.DescribeShort(), Enm_PartDeviceTyp.SoundControl, DescribeShort(),
                                volumeInMixerScale_New, volumeInMixerScale_Old, Limits.Minimum, Limits.Maximum, volumeSource, ChangeHelper.GetChange(resetChange_And_Wert)));
                        }
                        else
                        {
                            changes.Add(new NoChangeRequired<UInt32>(TypeOfChange, Enm_DeviceType.Soundcard, soundcardStandardName,
                                Enm_SubDeviceType.SoundLine, ParentSoundLine.DescribeShort(), Enm_PartDeviceTyp.SoundControl, DescribeShort(),
                                volumeInMixerScale_New, Limits.Minimum, Limits.Maximum, volumeSource, ChangeHelper.GetChange(resetChange_And_Wert)));
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                SCLogger.Log("SoundControl.SetVolume error (to " + volumeType.Describe(volumePercent) + " in " + DescribeFull() + "):" + Environment.NewLine + "   " + ex.FullMessage_ForLog());

                changes.Add(new FailedChange<UInt32>(TypeOfChange, Enm_DeviceType.Soundcard, soundcardStandardName,
                    Enm_SubDeviceType.SoundLine, ParentSoundLine.DescribeShort(), Enm_PartDeviceTyp.SoundControl, DescribeShort(),
                    volumeInMixerScale_Old, volumeInMixerScale_New, ChangeHelper.GetChangeError_ForUI(ex), _limits?.Minimum ?? _min, _limits?.Maximum ?? _max, volumeSource,
                    ChangeHelper.GetChange(resetChange_And_Wert)));
            }
        }
    }

    public static class VolumeLimitHelper
    {

        public static readonly Base.ReadOnlyDictionary<Enm_MixerControlType, VolumeLimits> VOLUME_LIMITS =
            new Base.ReadOnlyDictionary<Enm_MixerControlType, VolumeLimits>(new Dictionary<Enm_MixerControlType, VolumeLimits>()
            {
                //inspired by https://www.codeproject.com/Articles/16201/Mixer-API-in-C-Part-II

                { Enm_MixerControlType.Volume, new VolumeLimits(Enm_MixerControlType.Volume, 0, 65535) },
                { Enm_MixerControlType.Mute, new VolumeLimits(Enm_MixerControlType.Mute, 0, 1) },
            });

        public static VolumeLimits GetVolumeLimits(Enm_MixerControlType controlType)
        {
            if (VOLUME_LIMITS.ContainsKey(controlType))
            {
                return VOLUME_LIMITS[controlType];
            }
            throw new Exception("The volume limits for control type {0} are unknown.".FormatWith(controlType));
        }

    }

    public struct VolumeLimits
    {
        public readonly Enm_MixerControlType ControlType;
        public readonly UInt32 Minimum;
        public readonly UInt32 Maximum;

        public VolumeLimits(Enm_MixerControlType controlType, UInt32 minimum, UInt32 maximum)
        {
            ControlType = controlType;
            Minimum = minimum;
            Maximum = maximum;
        }

    }
}
