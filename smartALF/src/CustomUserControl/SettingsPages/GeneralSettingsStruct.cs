/*
 * Plain value struct of three integer settings fields; any int is accepted, including negatives.
 */
using smartALF.Helpers;

namespace smartALF.CustomUserControl.SettingsPages
{
    public struct GeneralSettingsStruct
    {
        public int loudnessStep2Index;
        public int durationIndex;
        public int repeatsIndex;
    }
}
