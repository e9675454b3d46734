/*
 * Sound source choices; WhiteNoise is zero, so it is the default value.
 */
namespace smartALF.Hardware
{
    public enum Soundfile

    {
        WhiteNoise = 0,
        RevoLoud = 1,
    }
}
