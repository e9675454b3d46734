/*
 * Declares what an ignored volume change exposes: the volume that stayed, the volume requested,
 * device and controller names, and range bounds, with values typed as Object.
 */
using CalvaNor.Hardware;
using System;

namespace CalvaNor.Hardware {
    public interface IVolumeChangeIgnoredException {

        Object Old_and_New_Volume { get; }
        Object Desired_New_Volume { get; }
        String Device_ { get; }
        String Controller_ { get; }
        Object Minimum_ { get; }
        Object Maximum_ { get; }

    }
}
