/*
 * Groups the soundcards accepted as the first soundcard with the debug logging switch and its
 * level.
 */
namespace CalvaNor.ConfigData {
    using FaçadeHelper;

    public struct ConfigHelperData_OneSoundcard {

        public SoundcardData[] Possible_First_Soundcards;
        public bool WithDebugLogging;
        public int DebugLogLevel;
    }
}
