/*
 * Same as the one-soundcard settings, plus a second list of soundcards accepted as the second
 * soundcard.
 */
namespace CalvaNor.ConfigData {
    using FaçadeHelper;

    public struct ConfigHelperData_TwoSoundcards {

        public SoundcardData[] Possible_First_Soundcards;
        public SoundcardData[] Possible_Second_Soundcards;
        public bool WithDebugLogging;
        public int DebugLogLevel;
    }
}
