/*
 * Supplies the texts for step two, where an audiobook is played and the overall level across all
 * frequencies is adjusted. Each field is a static LanguageTxt with five strings in the order
 * Spanish, English, German, Italian, French. Two of them hold a placeholder that must be formatted
 * before display.
 */
using smartALF.Helpers;

namespace smartALF.ALFSteps
{
    public static class AlfStepTwoLanguage
    {
        public static readonly LanguageTxt optionVolume = new LanguageTxt("paso 2: volumen agradable", "Step 2: Pleasant volume", "Schritt 2: Angenehme Lautstärke", "Fase 2: Volume piacevole", "Étape 2 : Un volume sonore agréable");
        /// <summary>
        /// Instruction for the overall level adjustment; the change is made for all frequencies at
        /// once, unlike the per-frequency gain change in step four.
        /// </summary>
        public static readonly LanguageTxt testingAudiobook = new LanguageTxt("Reproduzca el audiolibro y ajuste los niveles en el software del fabricante para todas las frecuencias simultáneamente hasta que el cliente perciba el volumen con la intensidad \"media y agradable\".",
            "Play the audio book and adjust the levels in the manufacturer's software for all frequencies simultaneously until the audio book can be clearly understood.",
            "Spielen Sie das Hörbuch ab und passen Sie die Pegel in der Herstellersofware für alle Frequenzen gleichzeitig an, bis das Hörbuch gut verstanden werden kann.",
            "Riprodurre l’audiolibro e regolare nel software di fitting il livello complessivo su tutte le frequenze finché il segnale risulti chiaramente comprensibile e confortevole.",
            "Lisez le livre audio et ajustez les niveaux dans le logiciel du fabricant pour toutes les fréquences en même temps, jusqu'à ce que le livre audio soit bien compris.");
        /// <summary>
        /// The {0} in every language is a composite-format placeholder for the volume in dB, so
        /// formatting it with 65 yields "Sound playback (volume 65 dB)"; shown unformatted, the
        /// braces appear literally.
        /// </summary>
        public static readonly LanguageTxt playback = new LanguageTxt("reproducción de sonido (volumen {0} dB)", "Sound playback (volume {0} dB)", "Soundwiedergabe (Lautstärke {0} dB)", "Riproduzione del suono (volume {0} dB)", "Lecture du son (volume {0} dB)");
        /// <summary>
        /// Same placeholder as playback, plus a note that the volume is set in the general settings
        /// rather than in this step.
        /// </summary>
        public static readonly LanguageTxt playbackTooltip = new LanguageTxt("reproducción de sonido (volumen {0} dB) -> el volumen puede modificarse en los ajustes generales.", "Sound playback (volume {0} dB) -> the volume can be changed in the general settings.", "Soundwiedergabe (Lautstärke {0} dB) -> die Lautstärke kann in den allgemeinen Einstellungen geändert werden.", "Riproduzione audio (volume {0} dB) -> il volume può essere modificato nelle impostazioni generali.", 
            "Lecture du son (volume {0} dB) -> le volume peut être modifié dans les paramètres généraux.");
        /// <summary>
        /// Confirmation text for the client's rating of the volume.
        /// </summary>
        public static readonly LanguageTxt checkPleasantlyLoud = new LanguageTxt("El cliente califica el volumen como \"intensidad media y agradable\".", "Customer rates the volume as \"pleasantly loud\".", "Kunde bewertet die Lautstärke als \"angenehm laut\".", "Il cliente giudica il volume \"piacevolmente forte\".", 
            "Le client estime que le volume est \"agréablement fort\".");

    
    }
}
