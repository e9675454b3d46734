/*
 * Provides label texts for the general sound settings. Each is a static readonly LanguageTxt with
 * translations ordered Spanish, English, German, Italian, French.
 */
namespace smartALF.Helpers
{
    public static class GeneralSoundSettingsLanguage
    {
        /// <summary>
        /// All three labels end in a colon followed by a space, which leaves room for a value
        /// written after them. Some translations also put a space before the colon.
        /// </summary>
        public static readonly LanguageTxt volumeStep2 = new LanguageTxt("volumen (audiolibro) en el paso 2 (dB) : ", "Volume (audiobook) in step 2 (dB) : ", "Lautstärke (Hörbuch) in Schritt 2 (dB) : ", "Volume (audiolibro) in fase 2 (dB) : ", "Volume (livre audio) à l'étape 2 (dB) : ");
        public static readonly LanguageTxt frequencyDuration = new LanguageTxt("duración de la reproducción de las frecuencias (pasos 4 y 5) : ", "Playback duration of frequencies (steps 4, 5): ", "Abspieldauer der Frequenzen (Schritte 4, 5) : ", "Durata di riproduzione delle frequenze (fasi 4, 5): ", "Durée de lecture des fréquences (étapes 4, 5) : ");
        public static readonly LanguageTxt frequencyRepeats = new LanguageTxt("Repeticiones de señal de las frecuencias (pasos 4, 5): ", "Signal repetitions of the frequencies (steps 4, 5): ", "Signalwiederholungen der Frequenzen (Schritte 4, 5) : ", "Ripetizioni del segnale delle frequenze (fasi 4, 5): ", "Répétitions du signal des fréquences (étapes 4, 5) : ");
    }
}
