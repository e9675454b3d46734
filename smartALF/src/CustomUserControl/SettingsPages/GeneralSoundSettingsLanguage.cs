/*
 * Supplies the field labels of the general sound settings page: the audio-book volume used in step
 * 2, and the playback duration and repeat count of the frequencies in steps 4 and 5.
 */
using smartALF.Helpers;

namespace smartALF.CustomUserControl.SettingsPages;

public static class GeneralSoundSettingsLanguage
{
    /// <summary>
    /// Each label ends with a colon and a space, so a value placed right after it reads as label
    /// then value. volumeStep2 names dB as its unit.
    /// </summary>
    public static readonly LanguageTxt
        volumeStep2                       = new("volumen (audiolibro) en el paso 2 (dB) : ",
            "Volume (audio book) in step 2 (dB) : ", "Lautstärke (Audiobuch) in Schritt 2 (dB) : ",
            "Volume (audiolibro) in fase 2 (dB) : ", "Volume (livre audio) à l'étape 2 (dB) : "),
        frequencyDuration = new("duración de la reproducción de las frecuencias (pasos 4 y 5) : ",
            "Playback duration of frequencies (steps 4, 5): ",
            "Abspieldauer der Frequenzen (Schritte 4, 5) : ",
            "Durata di riproduzione delle frequenze (fasi 4, 5): ",
            "Durée de lecture des fréquences (étapes 4, 5) : "),
        frequencyRepeats = new("Repeticiones de señal de las frecuencias (pasos 4, 5): ",
            "Signal repetitions of the frequencies (steps 4, 5): ",
            "Signalwiederholungen der Frequenzen (Schritte 4, 5) : ",
            "Ripetizioni del segnale delle frequenze (fasi 4, 5): ",
            "Répétitions du signal des fréquences (étapes 4, 5) : ");
}
