/*
 * Extension methods that build one-line diagnostic text for NAudio output devices and wave
 * formats, returning a placeholder string for null input.
 */
using NAudio.Wave;
using System;

namespace smartALF.Hardware
{
    public static class HardwareExtensions
    {
        public static string Describe(this WaveOutEvent dev)
        {
            if (dev == null)
                return "NULL WaveDevice";
            WaveFormat fmt = null;
            // Reading OutputWaveFormat can throw; any exception is swallowed so the description is
            // still built, just without the format part.
            try
            {
                fmt = dev.OutputWaveFormat;
            }
            catch
            {
                fmt = null;
            }
            // A null format gives null here, which the interpolation below adds as nothing.
            string fmtInfo = (fmt == null) ? null : (Environment.NewLine + "   -> " + (fmt as WaveFormat).Describe());
            return $"WaveDevice (device no. {dev.DeviceNumber}, {dev.NumberOfBuffers} buffers, latency {dev.DesiredLatency} ms, volume {dev.Volume}, playback state {dev.PlaybackState}){fmtInfo}";
        }

        public static string Describe(this WaveFormat format)
        {
            if (format == null)
                return "NULL format";
            return $"WaveFormat ({format.Channels} channels, {format.BitsPerSample} bits per sample, sample rate {format.SampleRate}, {format.AverageBytesPerSecond} bytes per second (average), block align {format.BlockAlign}, extra size {format.ExtraSize}, encoding {format.Encoding})";
        }
    }
}
