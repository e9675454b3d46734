/*
 * Wraps one Core Audio endpoint device, takes a Guid from its ID string, and sets its levels from
 * a single target given as a volume type and value. SetVolume works in two passes. First it reads
 * the current master level, master mute, per-channel levels and each audio session's volume and
 * mute, and pairs each with a target; a matching entry in changesToReset can replace that target.
 * Then it writes only the values that differ, reads each one back, and appends a SuccessfulChange,
 * NoChangeRequired or FailedChange per value to the caller's list. Each step has its own catch, so
 * a failure is logged and the remaining parts still run.
 */
using CoreAudioApi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using CalvaNor.Base;
using CalvaNor.Hardware;

namespace CalvaNor.Hardware.MM
{
  /// <summary>
  /// Built by MMDeviceSet, which must be passed in together with the device; MySet keeps that back
  /// reference.
  /// </summary>
  public class MMDevice
  {
    /// <summary>
    /// The properties below query this device on each call instead of storing its values.
    /// </summary>
    private readonly CoreAudioApi.MMDevice _device;
    public readonly MMDeviceSet MySet = null;
    /// <summary>
    /// Stays Guid.Empty when the constructor cannot parse a GUID from the ID string.
    /// </summary>
    public readonly Guid Id = Guid.Empty;

    /// <summary>
    /// Throws only for a null device or set. A problem parsing the ID is logged and leaves Id at
    /// Guid.Empty, but the object is still built.
    /// </summary>
    public MMDevice(CoreAudioApi.MMDevice device, MMDeviceSet set)
    {
      if (device == null)
      {
        throw new ArgumentException("MM device");
      }
      if (set == null)
      {
        throw new ArgumentNullException("MM device set");
      }
      _device = device;
      MySet = set;
      try
      {
        string sID = device.ID;
        int idxOpenBrace;
        int idxCloseBrace;
        int idxDot;
        bool found = false;
        string sHalfID = null;
        // The GUID is taken as everything after the first '.' that follows the first '}' after the
        // first '{'. For an ID shaped like "{x}.{g}", sHalfID becomes "{g}", which Guid.TryParse
        // accepts with its braces. Because the dot search starts after the closing brace, dots
        // inside the first braced part are skipped.
        if (sID != null)
        {
          idxOpenBrace = sID.IndexOf('{');
          if (idxOpenBrace >= 0)
          {
            idxCloseBrace = sID.IndexOf('}', idxOpenBrace + 1);
            if (idxCloseBrace >= 0)
            {
              idxDot = sID.IndexOf('.', idxCloseBrace + 1);
              // At least two characters must follow the dot; a shorter tail leaves found false.
              if (idxDot >= 0 && idxDot < sID.Length - 2)
              {
                found = true;
                sHalfID = sID.Substring(idxDot + 1);
                Guid guid;
                if (Guid.TryParse(sHalfID, out guid))
                {
                  Id = guid;
                }
              }
            }
          }
        }
        // A missing GUID part and one that will not parse are reported separately, so the log
        // tells the two cases apart.
        if (!found)
        {
          throw new Exception("Could not find GUID-part in id string.");
        }
        if (Id == Guid.Empty)
        {
          throw new Exception("Could not convert GUID-part of Id String \"" + sID +"\" to GUID.");
        }
      }
      catch (Exception ex)
      {
        // IdString reads the raw ID again because sID is only in scope inside the try block.
        SCLogger.Log("MMDevice.Constructor: Error retrieving id out of id-string \"" + IdString + "\": " + ex.FullMessage_ForLog());
      }
    }

    public string FriendlyName
    {
      get
      {
        return _device.FriendlyName;
      }
    }

    public string IdString
    {
      get
      {
        return _device.ID;
      }
    }

    public EDeviceState State
    {
      get
      {
        return _device.State;
      }
    }
    public EDataFlow DataFlow
    {
      get
      {
        return _device.DataFlow;
      }
    }

    public override string ToString()
    {
      return "MM device (" + DescribeShort() + ")";
    }

    public string DescribeShort()
    {
      return $"\"{FriendlyName}\" (ID {Id})";
    }

    /// <summary>
    /// Returns nothing; the outcome is the entries appended to changes, one for each prepared
    /// master level, master mute, channel, session volume and session mute. SoundcardBaseHelper
    /// turns volumePercent into a target according to volumeType. Master and channel targets use
    /// the endpoint's MindB..MaxdB range, and session targets use 0..1.
    /// </summary>
    public void SetVolume(Enm_VolumeType volumeType, float volumePercent, List<IChange> changes, ReadOnlyCollection<IChange> changesToReset = null)
    {
      try
      {
        // bMute is the mute target for the master and for every session, unless a reset entry
        // overrides it.
        bool bMute = SoundcardBaseHelper.IstMute(volumeType, volumePercent);
        Enm_ValueSource vs;
        // The value source recorded with each change follows volumeType, and any type not listed
        // is recorded as Unknown.
        switch (volumeType)
        {
          case Enm_VolumeType.MeterPerSecond: { vs = Enm_ValueSource.Physical; break; }
          case Enm_VolumeType.Newton: { vs = Enm_ValueSource.Physical; break; }
          case Enm_VolumeType.PammV: { vs = Enm_ValueSource.Sensorik; break; }
          case Enm_VolumeType.Percent: { vs = Enm_ValueSource.Logical; break; }
          default: { vs = Enm_ValueSource.Unknown; break; }
        }

        // These hold the prepared pairs of target and current value. Channel and session entries
        // are keyed by index, and a part with no entry is skipped in the apply pass.
        Values<float> vMaster = null;
        Values<bool> vMasterMute = null;
        Dictionary<int, Values<float>> vChannels = new Dictionary<int, Values<float>>();
        Dictionary<int, Values<float>> vSessionVol = new Dictionary<int, Values<float>>();
        Dictionary<int, Values<bool>> vSessionMute = new Dictionary<int, Values<bool>>();

        AudioEndpointVolume epvol = this._device.AudioEndpointVolume;
        // NaN marks a master target that could not be computed; in that case the channel pass
        // skips all channels.
        float vol = float.NaN;
        float oldMasterLevel = 0f;
        if (epvol != null)
        {
          try
          {
            vol = SoundcardBaseHelper.CalculateVolume(volumeType, epvol.VolumeRange.MindB, epvol.VolumeRange.MaxdB, volumePercent);

            float vol2;
            Enm_ValueSource vs2 = vs;
            // A reset entry matched by device type, FriendlyName and sub-device replaces the
            // computed target with its stored value and marks the source Changed_by_ResetValue.
            // GetChange(rc) stores that entry's change with the pair.
            ResetChange_And_Value<float> rc = ChangeHelper.Get_ResetChange_and_Volume<float>(changesToReset, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.MasterVolume, null, Enm_PartDeviceTyp.None, null, epvol.VolumeRange.MindB, epvol.VolumeRange.MaxdB);
            if (rc != null)
            {
              vol2 = (float)rc.Value;
              vs2 = Enm_ValueSource.Changed_by_ResetValue;
            }
            else
            {
              vol2 = vol;
            }
            // The current master level in dB becomes the old value that the new one is compared
            // with.
            oldMasterLevel = epvol.MasterVolumeLevel;
            // vol2 is the value written in the apply pass, and oldMasterLevel is the level it is
            // compared against there.
            vMaster = new Values<float>(vol2, oldMasterLevel, vs2, ChangeHelper.GetChange<float>(rc));
          }
          catch (Exception ex)
          {
            LogError_in_SetVolume(volumeType, volumePercent, ex, "while preparing master volume");
          }

          try
          {
            // oldMute holds the target, either bMute or the reset value. It is passed first, where
            // vMaster takes its target, and the endpoint's current mute is passed second.
            bool oldMute = bMute;
            Enm_ValueSource vsMute = vs;
            ResetChange_And_Value<bool> rcMute = ChangeHelper.Get_ResetChange_and_Volume<bool>(changesToReset, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.MasterMute, null, Enm_PartDeviceTyp.None, null, null, null);
            if (rcMute != null)
            {
              oldMute = (bool)rcMute.Value;
              vsMute = Enm_ValueSource.Changed_by_ResetValue;
            }
            bool isMute = epvol.Mute;
            vMasterMute = new Values<bool>(oldMute, isMute, vsMute, ChangeHelper.GetChange<bool>(rcMute));
          }
          catch (Exception ex)
          {
            LogError_in_SetVolume(volumeType, volumePercent, ex, "while preparing master mute");
          }


          try
          {
            // Channels are prepared only when the master target was computed, because each
            // channel's default target is that same vol.
            if (epvol.Channels != null && !float.IsNaN(vol))
            {
              int count2 = epvol.Channels.Count;
              for (int index = 0; index < count2; index++)
              {
                try
                {
                  float newChannelVolumePercent = float.NaN;
                  float newVol = vol;
                  Enm_ValueSource vsChnl = vs;

                  ResetChange_And_Value<float> rcChn = null;
                  // Each channel is looked up in changesToReset under its own part name ("No. 0",
                  // "No. 1" and so on), so a reset can restore channels one by one.
                  rcChn = ChangeHelper.Get_ResetChange_and_Volume<float>(changesToReset, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.ChannelVolume, "No. {0}".FormatWith(index), Enm_PartDeviceTyp.Percent, null, epvol.VolumeRange.MindB, epvol.VolumeRange.MaxdB);
                  if (rcChn != null)
                  {
                    newVol = (float)rcChn.Value;
                    vsChnl = Enm_ValueSource.Changed_by_ResetValue;
                  }
                  AudioEndpointVolumeChannel channel = epvol.Channels[index];
                  // A null channel gets no entry, so it does not appear in changes at all.
                  if (channel != null)
                  {
                    newChannelVolumePercent = channel.VolumeLevel;
                    vChannels.AddOrSet(index, new Values<float>(newVol, newChannelVolumePercent, vsChnl, ChangeHelper.GetChange<float>(rcChn)));
                  }
                }
                catch (Exception ex)
                {
                  LogError_in_SetVolume(volumeType, volumePercent, ex, "while preparing channel volume no. {0}".FormatWith(index));
                }
              }
            }
          }
          catch (Exception ex)
          {
            LogError_in_SetVolume(volumeType, volumePercent, ex, "while preparing channel volumes");
          }
        }

        //get sessions:
        try
        {
          // Sessions are handled even when epvol is null, since they come from AudioSessionManager
          // and not from the endpoint volume.
          if (this._device.AudioSessionManager != null && this._device.AudioSessionManager.Sessions != null)
          {
            // The session target is computed on a 0..1 scale, the range that session volumes are
            // checked against below.
            float vol_Session = SoundcardBaseHelper.CalculateVolume(volumeType, 0f, 1f, volumePercent);
            SessionCollection sessions = this._device.AudioSessionManager.Sessions;
            int count = sessions.Count;
            for (int index = 0; index < count; index++)
            {
              try
              {
                AudioSessionControl session = sessions[index];
                if (session != null)
                {
                  SimpleAudioVolume simpleVol = session.SimpleAudioVolume;
                  if (simpleVol != null)
                  {
                    try
                    {
                      float newSessionVolumePercent = vol_Session;
                      Enm_ValueSource vsSes = vs;
                      ResetChange_And_Value<float> rcSes = null;
                      float dbMasterVolume = simpleVol.MasterVolume;
                      // The session reset is matched by MMHelper.DescribeShort(session), which is
                      // the same description the apply pass records.
                      rcSes = ChangeHelper.Get_ResetChange_and_Volume<float>(changesToReset, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.SingleSession_Volume, MMHelper.DescribeShort(session), Enm_PartDeviceTyp.Percent, null, 0.0, 1.0);
                      if (rcSes != null)
                      {
                        newSessionVolumePercent = (float)rcSes.Value;
                        vsSes = Enm_ValueSource.Changed_by_ResetValue;
                      }
                      // An out-of-range target, whether computed or taken from a reset entry,
                      // aborts only this session's volume; its mute is still prepared below.
                      if (!newSessionVolumePercent.IsValidAndInRange(0.0f, 1f))
                      {
                        throw new Exception("Volume calculation for session volume failed - the result {0} is outside allowed range 0 ... 1.".FormatWith(newSessionVolumePercent));
                      }

                      // The entry is keyed by the session's position in the collection, and the
                      // apply loop uses the same index to find it.
                      vSessionVol.AddOrSet(index, new Values<float>(newSessionVolumePercent, dbMasterVolume, vsSes, ChangeHelper.GetChange<float>(rcSes)));
                    }
                    catch (Exception ex)
                    {
                      LogError_in_SetVolume(volumeType, volumePercent, ex, "while preparing session no. {0} -> volume".FormatWith(index));
                    }

                    try
                    {
                      bool oldSessionMute = bMute;
                      Enm_ValueSource vsSesMute = vs;
                      // The mute reset is looked up under sub-device SingleSession_Volume with
                      // part Mute, the same keys the apply pass records for session mute.
                      ResetChange_And_Value<bool> rcSesMute = ChangeHelper.Get_ResetChange_and_Volume<bool>(changesToReset, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.SingleSession_Volume, MMHelper.DescribeShort(session), Enm_PartDeviceTyp.Mute, null, null, null);
                      if (rcSesMute != null)
                      {
                        oldSessionMute = (bool)rcSesMute.Value;
                        vsSesMute = Enm_ValueSource.Changed_by_ResetValue;
                      }

                      bool newSessionMute = simpleVol.Mute;
                      // As for the master, the target goes first and the session's current mute
                      // second.
                      vSessionMute.AddOrSet(index, new Values<bool>(oldSessionMute, newSessionMute, vsSesMute, ChangeHelper.GetChange<bool>(rcSesMute)));
                    }
                    catch (Exception ex)
                    {
                      LogError_in_SetVolume(volumeType, volumePercent, ex, "while preparing session no. {0} -> mute".FormatWith(index));
                    }
                  }
                }
              }
              catch (Exception ex)
              {
                LogError_in_SetVolume(volumeType, volumePercent, ex, "while preparing session no. {0}".FormatWith(index));
              }
            }

          }
        }
        catch (Exception ex)
        {
          LogError_in_SetVolume(volumeType, volumePercent, ex, "while preparing sessions");
        }

        //apply:
        if (epvol != null)
        {
          #region apply master volume and mute first:
          // Master volume and mute are applied before the channels, and all endpoint writes happen
          // before any session writes.
          try
          {
            if (vMaster != null)
            {
              // The floats are compared exactly, so any difference, however small, causes a write.
              if (vMaster.NewValue != vMaster.OldValue)
              {
                epvol.MasterVolumeLevel = vMaster.NewValue;

                // Reading the level back after the write detects a device that ignored or adjusted
                // it. The VolumeChangeIgnoreException then lands in the catch below and is
                // recorded as a FailedChange.
                float vRead = epvol.MasterVolumeLevel;
                if (vRead != vMaster.NewValue)
                {
                  throw new VolumeChangeIgnoreException<float>(epvol.MasterVolumeLevel, vMaster.NewValue, "MM device \"" + this.FriendlyName + "\"", "MasterVolume", epvol.VolumeRange.MindB, epvol.VolumeRange.MaxdB);
                }
                // SuccessfulChange takes the new value before the old one, while FailedChange
                // below takes the old value first.
                changes.Add(new SuccessfulChange<float>(Enm_TypeOfChange.SoundcardVolume_To_PC, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.MasterVolume, vMaster.NewValue, vMaster.OldValue, epvol.VolumeRange.MindB, epvol.VolumeRange.MaxdB, vMaster.ValueSource, vMaster.ResetChange));
              }
              else
              {
                // NoChangeRequired carries only the single value.
                changes.Add(new NoChangeRequired<float>(Enm_TypeOfChange.SoundcardVolume_To_PC, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.MasterVolume, vMaster.NewValue, epvol.VolumeRange.MindB, epvol.VolumeRange.MaxdB, vMaster.ValueSource, vMaster.ResetChange));
              }
            }
          }
          catch (Exception ex)
          {
            LogError_in_SetVolume(volumeType, volumePercent, ex, "while applying master volume");
            changes.Add(new FailedChange<float>(Enm_TypeOfChange.SoundcardVolume_To_PC, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.MasterVolume, vMaster.OldValue, vMaster.NewValue, ChangeHelper.GetChangeError_ForUI(ex), epvol.VolumeRange.MindB, epvol.VolumeRange.MaxdB, vMaster.ValueSource, vMaster.ResetChange));
          }

          try
          {
            if (vMasterMute != null)
            {
              // The mute is written and read back in the same way as the master level, with range
              // false..true.
              if (vMasterMute.NewValue != vMasterMute.OldValue)
              {
                epvol.Mute = vMasterMute.NewValue;

                bool vReadMuteVol = epvol.Mute;
                if (vReadMuteVol != vMasterMute.NewValue)
                {
                  throw new VolumeChangeIgnoreException<bool>(epvol.Mute, vMasterMute.NewValue, "MM device \"" + this.FriendlyName + "\"", "Mute", false, true);
                }
                changes.Add(new SuccessfulChange<bool>(Enm_TypeOfChange.SoundcardMute_To_PC, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.MasterMute, vMasterMute.NewValue, vMasterMute.OldValue, false, true, vMasterMute.ValueSource, vMasterMute.ResetChange));
              }
              else
              {
                changes.Add(new NoChangeRequired<bool>(Enm_TypeOfChange.SoundcardMute_To_PC, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.MasterMute, vMasterMute.NewValue, false, true, vMasterMute.ValueSource, vMasterMute.ResetChange));
              }
            }
          }
          catch (Exception ex)
          {
            LogError_in_SetVolume(volumeType, volumePercent, ex, "while applying master mute");
            changes.Add(new FailedChange<bool>(Enm_TypeOfChange.SoundcardMute_To_PC, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.MasterMute, vMasterMute.OldValue, vMasterMute.NewValue, ChangeHelper.GetChangeError_ForUI(ex), false, true, vMasterMute.ValueSource, vMasterMute.ResetChange));
          }
          #endregion apply master volume and mute

          #region apply channel volume:
          try
          {
            // The channel count is read again here; only indexes below it are looked up, and an
            // index without a prepared entry is skipped.
            if (epvol.Channels != null)
            {
              int count2 = epvol.Channels.Count;
              for (int index = 0; index < count2; index++)
              {
                Values<float> vChannel = vChannels.GetFor<int, Values<float>>(index);
                if (vChannel != null)
                {
                  try
                  {
                    AudioEndpointVolumeChannel channel = epvol.Channels[index];
                    if (channel != null)
                    {
                      // A channel whose level already equals its target is recorded as
                      // NoChangeRequired and is not written.
                      if (vChannel.OldValue != vChannel.NewValue)
                      {
                        channel.VolumeLevel = vChannel.NewValue;

                        // The read-back check is the same as for the master level, done per
                        // channel with its index in the message.
                        if (channel.VolumeLevel != vChannel.NewValue)
                        {
                          throw new VolumeChangeIgnoreException<float>(channel.VolumeLevel, vChannel.NewValue, "MM device \"" + this.FriendlyName + "\"", "Channel no. {0}".FormatWith(index), epvol.VolumeRange.MindB, epvol.VolumeRange.MaxdB);
                        }
                        changes.Add(new SuccessfulChange<float>(Enm_TypeOfChange.SoundcardVolume_To_PC_Channel, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.ChannelVolume, "No. {0}".FormatWith(index), Enm_PartDeviceTyp.Percent, vChannel.NewValue, vChannel.OldValue, epvol.VolumeRange.MindB, epvol.VolumeRange.MaxdB, vChannel.ValueSource, vChannel.ResetChange));
                      }
                      else
                      {
                        changes.Add(new NoChangeRequired<float>(Enm_TypeOfChange.SoundcardVolume_To_PC_Channel, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.ChannelVolume, "No. {0}".FormatWith(index), Enm_PartDeviceTyp.Percent, vChannel.NewValue, epvol.VolumeRange.MindB, epvol.VolumeRange.MaxdB, vChannel.ValueSource, vChannel.ResetChange));
                      }
                    }
                  }
                  catch (Exception ex)
                  {
                    LogError_in_SetVolume(volumeType, volumePercent, ex, "while applying volume of channel no. {0}".FormatWith(index));
                    changes.Add(new FailedChange<float>(Enm_TypeOfChange.SoundcardVolume_To_PC_Channel, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.ChannelVolume, "No. {0}".FormatWith(index), Enm_PartDeviceTyp.Percent, vChannel.OldValue, vChannel.NewValue, ChangeHelper.GetChangeError_ForUI(ex), epvol.VolumeRange.MindB, epvol.VolumeRange.MaxdB, vChannel.ValueSource, vChannel.ResetChange));
                  }
                }
              }
            }
          }
          catch (Exception ex)
          {
            LogError_in_SetVolume(volumeType, volumePercent, ex, "while applying channel volumes");
          }
          #endregion apply channel volume
        }

        #region apply session volume and mute:
        // Sessions are enumerated again and matched to prepared values by position, so index i
        // gets the values read from whatever session held position i during preparation.
        try
        {
          if (this._device.AudioSessionManager != null && this._device.AudioSessionManager.Sessions != null)
          {
            // Computed again because the failed-change record below passes it as the target.
            float vol_Session = SoundcardBaseHelper.CalculateVolume(volumeType, 0f, 1f, volumePercent);

            SessionCollection sessions = this._device.AudioSessionManager.Sessions;
            int count = sessions.Count;
            for (int index = 0; index < count; index++)
            {
              try
              {
                AudioSessionControl session = sessions[index];
                if (session != null)
                {
                  SimpleAudioVolume simpleVol = session.SimpleAudioVolume;
                  if (simpleVol != null)
                  {
                    Values<float> vSes = vSessionVol.GetFor<int, Values<float>>(index);
                    if (vSes != null)
                    {
                      try
                      {
                        if (!vSes.NewValue.IsValidAndInRange(0f, 1f))
                        {
                          throw new Exception("Volume calculation for session volume failed - the result {0} is outside allowed range 0 ... 1.".FormatWith(vSes.NewValue));
                        }
                        if (vSes.OldValue != vSes.NewValue)
                        {
                          // A session volume is written only when it differs from the value read
                          // during preparation, and is then checked by reading it back.
                          simpleVol.MasterVolume = vSes.NewValue;

                          if (simpleVol.MasterVolume != vSes.NewValue)
                          {
                            throw new VolumeChangeIgnoreException<float>(simpleVol.MasterVolume, vSes.NewValue, "MM device \"" + this.FriendlyName + "\"", "Volume of session \"" + session.DisplayName + "\"", 0f, 1f);
                          }
                          changes.Add(new SuccessfulChange<float>(Enm_TypeOfChange.SoundcardVolume_To_PC_Session, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.SingleSession_Volume, MMHelper.DescribeShort(session), Enm_PartDeviceTyp.Percent, vSes.NewValue, vSes.OldValue, 0f, 1f, vSes.ValueSource, vSes.ResetChange));
                        }
                        else
                        {
                          changes.Add(new NoChangeRequired<float>(Enm_TypeOfChange.SoundcardVolume_To_PC_Session, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.SingleSession_Volume, MMHelper.DescribeShort(session), Enm_PartDeviceTyp.Percent, simpleVol.MasterVolume, 0f, 1f, vSes.ValueSource, vSes.ResetChange));
                        }
                      }
                      catch (Exception ex)
                      {
                        LogError_in_SetVolume(volumeType, volumePercent, ex, "while applying volume of session no. {0}".FormatWith(index));
                        changes.Add(new FailedChange<float>(Enm_TypeOfChange.SoundcardVolume_To_PC_Session, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.SingleSession_Volume, MMHelper.DescribeShort(session), Enm_PartDeviceTyp.Percent, vSes.OldValue, vol_Session, ChangeHelper.GetChangeError_ForUI(ex), 0f, 1f, vSes.ValueSource, vSes.ResetChange));
                      }
                    }
                    // Mute is applied even when the volume of the same session failed.
                    Values<bool> vSesMute = vSessionMute.GetFor<int, Values<bool>>(index);
                    if (vSesMute != null)
                    {
                      try
                      {
                        // The session mute follows the same compare, write and read-back order as
                        // the master mute.
                        if (vSesMute.NewValue != vSesMute.OldValue)
                        {
                          simpleVol.Mute = vSesMute.NewValue;

                          if (simpleVol.Mute != vSesMute.NewValue)
                          {
                            throw new VolumeChangeIgnoreException<bool>(simpleVol.Mute, vSesMute.NewValue, "MMDevice \"" + this.FriendlyName + "\"", "Mute of Session \"" + session.DisplayName + "\"", false, true);
                          }
                          changes.Add(new SuccessfulChange<bool>(Enm_TypeOfChange.SoundcardMute_To_PC_Session, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.SingleSession_Volume, MMHelper.DescribeShort(session), Enm_PartDeviceTyp.Mute, vSesMute.NewValue, vSesMute.OldValue, false, true, vSesMute.ValueSource, vSesMute.ResetChange));
                        }
                        else
                        {
                          changes.Add(new NoChangeRequired<bool>(Enm_TypeOfChange.SoundcardMute_To_PC_Session, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.SingleSession_Volume, MMHelper.DescribeShort(session), Enm_PartDeviceTyp.Mute, vSesMute.NewValue, false, true, vSesMute.ValueSource, vSesMute.ResetChange));
                        }
                      }
                      catch (Exception ex)
                      {
                        LogError_in_SetVolume(volumeType, volumePercent, ex, "while applying mute of session no. {0}".FormatWith(index));
                        changes.Add(new FailedChange<bool>(Enm_TypeOfChange.SoundcardMute_To_PC_Session, Enm_DeviceType.Windows_MM, this.FriendlyName, Enm_SubDeviceType.SingleSession_Volume, MMHelper.DescribeShort(session), Enm_PartDeviceTyp.Mute, vSesMute.OldValue, vSesMute.NewValue, ChangeHelper.GetChangeError_ForUI(ex), false, true, vSesMute.ValueSource, vSesMute.ResetChange));
                      }
                    }
                  }
                }
              }
              catch (Exception ex)
              {
                LogError_in_SetVolume(volumeType, volumePercent, ex, "while applying values of session no. {0}".FormatWith(index));
              }
            }
          }
        }
        catch (Exception ex)
        {
          LogError_in_SetVolume(volumeType, volumePercent, ex, "while applying session volumes and mute");
        }
        #endregion apply session volume and mute
      }
      catch (Exception ex)
      {
        // This catch is reached only by failures outside the per-part catches, and it logs without
        // errorDetails.
        LogError_in_SetVolume(volumeType, volumePercent, ex);
      }
    }

    /// <summary>
    /// Writes one log entry: the requested target, the device name, its data flow and state, and
    /// errorDetails after a space when given, then the exception's full message indented on the
    /// next line.
    /// </summary>
    private void LogError_in_SetVolume(Enm_VolumeType volumeType, float volumePercent, Exception ex, string errorDetails = null)
    {
      SCLogger.Log($"MMDevice.SetVolume error (to {SoundcardBaseHelper.Describe(volumeType, volumePercent)} in \"{FriendlyName}\" ({MMHelper.Describe(DataFlow)}, {MMHelper.Describe(State)})){(errorDetails != null ? " " + errorDetails : "")}:" +
        Environment.NewLine + "   " + ex.FullMessage_ForLog());
    }
  }
}
