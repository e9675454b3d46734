/*
 * Lists the DirectSound devices through SharpDX, wraps each non-null entry as a
 * SoundcardDeviceInfo, logs their descriptions and returns them as a SoundcardDeviceSet. Any
 * failure is logged and yields an empty set, so callers always get a non-null set.
 */
namespace CalvaNor.Hardware.SD
{
	using CalvaNor.Base;
	using CalvaNor.Internal;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using static SOUNDCARD_CONSTANTS;

	public static class SoundcardDeviceHelper
    {
		public static SoundcardDeviceSet Initialize()
        {
            try
            {
				var directSoundDevices = SharpDX.DirectSound.DirectSound.GetDevices();
				var soundcards = new List<SoundcardDeviceInfo>();

				if (directSoundDevices != null)
				{
					foreach (var directSoundDevice in directSoundDevices)
					{
						if (directSoundDevice != null)
							soundcards.Add(new SoundcardDeviceInfo(directSoundDevice));
					}
				}

				// Puts each description on its own line, indented three spaces. With no cards,
				// only the header line is logged.
				var soundcardNames = String.Join(Environment.NewLine + "   ", soundcards.Select(sk => sk.Describe()));
				SCLogger.Log("SoundcardDeviceHelper.Initialize: These soundcards have been found:" + Environment.NewLine + "   " + soundcardNames);
				var result = new SoundcardDeviceSet(soundcards);
				return result;
			}
            catch (Exception ex)
            {
                SCLogger.Log("SoundcardDeviceHelper.Initialize error: " + ex.FullMessage_ForLog());
                return new SoundcardDeviceSet(new SoundcardDeviceInfo[0]);
            }
        }
    }
}
