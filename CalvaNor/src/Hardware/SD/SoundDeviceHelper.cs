using CalvaNor.Base;
using CalvaNor.Internal;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace CalvaNor.Hardware.SD
{
    public static class SoundDeviceHelper
    {

        public static unsafe SoundDeviceSet Initialize()
        {
            try
            {
                List<SoundDevice> asSoundDevices = new List<SoundDevice>();
                UInt32 mixerDevNum = WinmmWrapper.mixerGetNumDevs();

                for (UInt32 deviceIndex = 0; deviceIndex < mixerDevNum; deviceIndex++)
                {
                    try
                    {
                        //The sound device with the given number
                        using (MixerHandle_ByNumber mixerHandle = new MixerHandle_ByNumber(deviceIndex))
                        {
                            MIXERCAPS mixercaps = new MIXERCAPS();
                            UInt32 resultCode;

                            unsafe
                            {
                                resultCode = WinmmWrapper.mixerGetDevCaps(mixerHandle.Handle(), ref mixercaps,
                                    sizeof(MIXERCAPS).ToUInt());
                            }

                            if (resultCode != 0)
                            {
                                throw new Exception(("Error getting sound device properties (mixercaps): {0} = 0x{1}").FormatWith(
                                    resultCode, resultCode.ToString("X")));
                            }

                            SoundDevice asSoundDevice = new SoundDevice(mixercaps, deviceIndex);
                            asSoundDevices.Add(asSoundDevice);

                            //All targets of the sound device (microphone, ..., loudspeaker, ...):
                            for (UInt32 targetNo = 0; targetNo < (UInt32)mixercaps.cDestinations; targetNo++)
                            {
                                try
                                {
                                    MIXERLINE Ziel = new MIXERLINE(); //maximum endpoint device of a particular type, maximum of 16
                                    Ziel.cbStruct = sizeof(MIXERLINE).ToUInt();
                                    Ziel.dwDestination = targetNo;

                                    unsafe
                                    {
                                        resultCode = WinmmWrapper.mixerGetLineInfo(mixerHandle.Handle(), &Ziel, 0x00000000);
                                    }

                                    if (resultCode != 0)
                                    {
                                        throw new Exception(("Error getting target soundlines: {0} = 0x{1}").FormatWith(
                                            resultCode, resultCode.ToString("X")));
                                    }

                                    SoundLine Ziel_SoundLine = CreateSoundLine(mixerHandle, asSoundDevice, Ziel, true /*isTarget*/);

                                    //All sources of the target:
                                    for (UInt32 sourceNo = 0; sourceNo < Ziel.cConnections; sourceNo++)
                                    {
                                        try
                                        {

                                            MIXERLINE Quelle = new MIXERLINE(); //maximum endpoint device of a particular type, maximum of 16
                                            Quelle.cbStruct = sizeof(MIXERLINE).ToUInt();
                                            Quelle.dwDestination = targetNo;
                                            Quelle.dwSource = sourceNo;

                                            unsafe
                                            {
                                                resultCode = WinmmWrapper.mixerGetLineInfo(mixerHandle.Handle(), &Quelle, 0x00000001); //MixerGetLineInfo., Source
                                            }

                                            if (resultCode != 0)
                                            {
                                                throw new Exception(("Error getting source soundlines: {0} = 0x{1}").FormatWith(
                                                    resultCode, resultCode.ToString("X")));
                                            }

                                            CreateSoundLine(mixerHandle, asSoundDevice, Quelle, false /*isTarget*/);
                                        }
                                        catch (Exception ex)
                                        {
                                            SCLogger.Log("SoundDeviceHelper.Initialize: Error retrieving source of connection no. {0} of {1} [sound device [{2}], target sound line [{3}]]: {4}",
                                                sourceNo, Ziel.cConnections, asSoundDevice, Ziel_SoundLine, ex.FullMessage_ForLog());
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    SCLogger.Log("SoundDeviceHelper.Initialize: Error retrieving target no. {0} of {1} of sound device [{2}]: {3}",
                                        targetNo, mixercaps.cDestinations, asSoundDevice, ex.FullMessage_ForLog());
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        SCLogger.Log("SoundDeviceHelper.Initialize: Error while processing sound device no. {0} (Index {2}) von {1}: {3}",
                            deviceIndex + 1, mixerDevNum, deviceIndex, ex.FullMessage_ForLog());
                    }
                }

                //Get id (=dev node path) of sound devices:

                try
                {
                    String[] asSoundDevicesProductNames = asSoundDevices.Select(sg => sg.ProductName_32).ToArray();
                    SoundcardDeviceSet sdSet = SoundcardDeviceHelper.Initialize();
                    if (sdSet != null)
                    {
                        ReadOnlyCollection<SoundcardDeviceInfo> sdSoundcards = sdSet.Soundcards;

                        if (sdSoundcards.HasElements())
                        {
                            Int32 nextMinLength;
                            List<SoundDevice> remainingSoundDevices = new List<SoundDevice>(asSoundDevices);

                            foreach (SoundcardDeviceInfo sdSoundcard in sdSoundcards)
                            {
                                if (sdSoundcard != null)
                                {
                                    try
                                    {
                                        String bestDeviceName = asSoundDevicesProductNames.GetString_WithLongestCommonBeginning(sdSoundcard.Name, out nextMinLength,
                                            ignoreCase: true);
                                        if (!String.IsNullOrWhiteSpace(bestDeviceName) && nextMinLength >= SoundcardCompareHelper.MINIMUM_LENGTH_SOUNDCARD_NAME_COMPARISON)
                                        { //Selected sound device might be unique
                                            SoundDevice asSoundDevice = remainingSoundDevices.Where(dev => dev.ProductName_32 == bestDeviceName).First();

                                            asSoundDevice.SetId(sdSoundcard.Id);

                                            remainingSoundDevices.Remove(asSoundDevice);
                                            asSoundDevicesProductNames = remainingSoundDevices.Select(sg => sg.ProductName_32).ToArray();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        SCLogger.Log("SoundDeviceHelper.Initialize: Error while handling soundcard \"{0}\" ({1}) to get id of sound device: {2}",
                                            sdSoundcard.Name, sdSoundcard.Id, ex.FullMessage_ForLog());
                                    }
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    SCLogger.Log("SoundDeviceHelper.Initialize: Error while initializing and using SoundcardDeviceInfos to get IDs of sound devices: " + ex.FullMessage_ForLog());
                }


                String output = String.Join(Environment.NewLine + "   ", asSoundDevices.Select(ger => ger.DescribeShort()));

                SCLogger.Log("SoundDeviceHelper.Initialize: These sound devices have been found:" + Environment.NewLine + "   " + output);

                return new SoundDeviceSet(asSoundDevices);
            }
            catch (Exception ex)
            {
                Exception ex2 = new Exception("SoundDeviceHelper.Initialize error: ", ex);
                SCLogger.Log(ex2.FullMessage_ForLog());

                return new SoundDeviceSet(new SoundDevice[0]);
            }
        }

        private static unsafe SoundLine CreateSoundLine(MixerHandle_ByNumber handle, SoundDevice soundDevice, MIXERLINE mixerline, Boolean isTarget)
        {

            SoundLine soundLine = new SoundLine(mixerline, soundDevice, isTarget);

            soundLine.DescriptionOfType =
                (mixerline.dwDestination == 0 ? "Playing" : null) ??
                (mixerline.dwDestination == 1 ? "Recording" : null);

            soundDevice.SoundLines.Add(soundLine);

            try
            {
                //all mixer control types:
                foreach (Enm_MixerControlType mct in Enum.GetValues(typeof(Enm_MixerControlType)))
                {
                    try
                    {
                        MIXERLINECONTROLS Mlc = new MIXERLINECONTROLS();
                        MIXERCONTROL Control = new MIXERCONTROL();

                        Mlc.cbStruct = sizeof(MIXERLINECONTROLS).ToUInt();
                        Mlc.dwLineID = mixerline.dwLineID;
                        Mlc.dwControl = (UInt32)mct;
                        Mlc.cControls = 1;
                        Mlc.cbmxctrl = sizeof(MIXERCONTROL).ToUInt();

                        UInt32 resultCode;

                        unsafe
                        {
                            Mlc.pamxctrl = &Control;

                            resultCode = WinmmWrapper.mixerGetLineControls(handle.Handle(), &Mlc, (UInt32)0x00000000L | (UInt32)0x00000002L);
                        }

                        if (resultCode == ((UInt32)Enm_MMRESULT.MIXERR_INVALCONTROL))
                        {
                            //Invalid control
                            continue;
                        }
                        else if (resultCode != 0)
                        {
                            throw new Exception(("Error while retrieving sound controls: {0} = 0x{1}").FormatWith(
                                resultCode, resultCode.ToString("X")));
                        }

                        SoundControl Steuerung = new SoundControl(Control, soundLine);

                        if (soundLine.Controls_forInit == null)
                        {
                            SCLogger.Log("SoundDeviceHelper.CreateSoundLine error: Controls_forInit has already been deleted, although more elements should have been added.");
                        }
                        else
                        {
                            soundLine.Controls_forInit.Add(Steuerung);
                        }

                        //Get volume:

                        MIXERCONTROLDETAILS cd = new MIXERCONTROLDETAILS();
                        cd.item = null;
                        cd.dwControlID = Control.dwControlID;
                        cd.cbStruct = sizeof(MIXERCONTROLDETAILS).ToUInt();
                        cd.cbDetails = sizeof(MIXERCONTROLDETAILS_UNSIGNED).ToUInt();

                        MIXERCONTROLDETAILS_UNSIGNED mui = new MIXERCONTROLDETAILS_UNSIGNED();

                        unsafe
                        {
                            cd.paDetails = &mui;
                        }

                        cd.cChannels = 1;

                        unsafe
                        {
                            resultCode = WinmmWrapper.mixerGetControlDetails(handle.Handle(), &cd, (UInt32)0x00000000L);
                        }

#if DEBUG
                        if (resultCode != 0)
                        {
                            Debug.Print(("            Unable to retrieve value: {0} = 0x{1}").FormatWith(
                                resultCode, resultCode.ToString("X")));
                        }

#endif

                        if (resultCode != 0)
                        {
                            throw new Exception(("Error retrieving volume: {0} = 0x{1}").FormatWith(
                                resultCode, resultCode.ToString("X")));
                        }

                        Steuerung.Value = mui.dwValue;

                        soundDevice.AddControl(Steuerung);
                    }
                    catch (Exception ex)
                    {
                        SCLogger.Log("SoundDeviceHelper.CreateSoundLine error (mixer control type {0} [sound device [{1}], sound line [{2}]]): {3}",
                            mct, soundDevice, soundLine, ex.FullMessage_ForLog());
                    }
                }
            }
            finally
            {
                soundLine.FinalizeControlList();
            }
            return soundLine;
        }
    }

    public class SoundcardCompareHelper
    {
        public const Int32 MINIMUM_LENGTH_SOUNDCARD_NAME_COMPARISON = 5;
    }

}
