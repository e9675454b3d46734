/*
 * Holds the sound cards found through DirectSound as a read-only list and links each card back to
 * the set that contains it. SoundcardDeviceInfo copies the driver GUID, description and module
 * name from a SharpDX DeviceInformation.
 */
namespace CalvaNor.Hardware.SD
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
	using CalvaNor.Internal;

	public class SoundcardDeviceSet
    {
        public readonly ReadOnlyCollection<SoundcardDeviceInfo> Soundcards;

        public SoundcardDeviceSet(IList<SoundcardDeviceInfo> soundcards)
        {
            try
            {
                // Null becomes an empty list, and an existing ReadOnlyCollection is reused as is.
                // Any other list is wrapped rather than copied, so later changes to the caller's
                // list show through.
                if (soundcards == null)
                    Soundcards = new ReadOnlyCollection<SoundcardDeviceInfo>(new SoundcardDeviceInfo[0]);
                else if (soundcards is ReadOnlyCollection<SoundcardDeviceInfo>)
                    Soundcards = (ReadOnlyCollection<SoundcardDeviceInfo>)soundcards;
                else
                    Soundcards = new ReadOnlyCollection<SoundcardDeviceInfo>(soundcards);

                // The back-link is set here. A card put into a second set points to whichever set
                // was built last.
                foreach (var soundcard in Soundcards)
                    soundcard.MySet = this;
            }
            catch (Exception ex)
            {
                throw new Exception($"SoundcardDeviceSet.Constructor error: ", ex);
            }
        }
    }

    public class SoundcardDeviceInfo
    {
        /// <summary>
        /// DriverGuid from DirectSound, shown in Describe to tell apart cards with the same
        /// description.
        /// </summary>
        public readonly Guid Id;
        public readonly string Name;
        public readonly string InternalName;
        public SoundcardDeviceSet MySet;

        public SoundcardDeviceInfo(SharpDX.DirectSound.DeviceInformation deviceInfo)
        {
            Id = deviceInfo.DriverGuid;
            Name = deviceInfo.Description;
            InternalName = deviceInfo.ModuleName;
        }

        public override string ToString()
        {
            return $"Soundcard [{Describe()}]";
        }

        public string Describe()
        {
            // Example: Name Speakers gives "\"Speakers\" (Id <guid>)", and ToString wraps that as
            // Soundcard [...].
            return $"\"{Name}\" (Id {Id})";
        }
    }
}
