/*
 * Groups sound devices into one read-only collection and links each device back to this set
 * through MySet, so a device can reach its siblings.
 */
using CalvaNor.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CalvaNor.Hardware.SD
{
    public class SoundDeviceSet
    {
        public readonly ReadOnlyCollection<SoundDevice> SoundDevices;

        public SoundDeviceSet(IList<SoundDevice> devices)
        {
            try
            {
                // A null input becomes an empty set, an existing ReadOnlyCollection is reused, and
                // any other list is wrapped, not copied, so later changes to it show through here.
                if (devices == null)
                {
                    SoundDevices = new ReadOnlyCollection<SoundDevice>(new SoundDevice[] { });
                }
                else if (devices is ReadOnlyCollection<SoundDevice> r)
                {
                    SoundDevices = r;
                }
                else
                {
                    SoundDevices = new ReadOnlyCollection<SoundDevice>(devices);
                }

                // A null element makes this assignment throw, and the error is rethrown wrapped by
                // the catch below.
                foreach (SoundDevice device in SoundDevices)
                {
                    device.MySet = this;
                }
            }
            catch (System.Exception excep)
            {
                throw new System.Exception($"SoundDeviceSet.Constructor error: ", excep);
            }
        }
    }
}
