/*
 * Holds the localized texts for step six, the final control. They are the step title, an
 * instruction to replay an audiobook at a medium level of 65 dB and lower the G80 control in the
 * manufacturer's software if it is too loud, a sound playback caption, and a check statement about
 * loudness. Each field is a static readonly LanguageTxt created once when the class is first used.
 */
namespace smartALF.Helpers {
    public static class AlfStepSixLanguage {
        /// <summary>
        /// Step title, numbered six in every language, following step five's optionBinaural.
        /// </summary>
        public static readonly LanguageTxt optionControl = new LanguageTxt(
            "paso 6: control",
            "Step 6: Control",
            "Schritt 6: Kontrolle",
            "Fase 6: Controllo",
            "Étape 6 : Contrôle");

        /// <summary>
        /// The 65 dB figure and the G80 name are written into each translation, so a change to
        /// either has to be made in all five strings.
        /// </summary>
        public static readonly LanguageTxt title = new LanguageTxt(
            "Para comprobar el volumen general, reproduce de nuevo" +
            " un audiolibro a un nivel medio (65 dB) y pregunta" +
            " si el volumen es de intensidad media. Si está demasiado alto," +
            " reduce el control G80 en el software del fabricante.",

            "To check the overall volume, play an audiobook again at a medium level (65 dB)" +
            " and ask if the volume is medium loud. If it is too loud, reduce the G80 control" +
            " in the manufacturer's software.",

            "Spielen Sie zur Kontrolle der Gesamtlautstärke erneut ein Hörbuch bei einem mittleren" +
            " Pegel (65 dB) ab und fragen Sie, ob die Lautstärke mittellaut ist. Sollte es zu laut sein," +
            " reduzieren Sie den G80-Steller in der Herstellersoftware",

            "Per verificare il volume complessivo, riprodurre un audiolibro a un livello medio (65 dB)" +
            " e chiedere al cliente se il volume risulta di intensità media. Se è troppo alto," +
            " ridurre il livello dei G80 nel software del produttore.",

            "Pour contrôler le volume global, faites jouer à nouveau un livre audio à un niveau moyen (65 dB)" +
            " et demandez si le volume est moyen. S'il est trop fort," +
            " réduisez le réglage du G80 dans le logiciel du fabricant."
        );

        /// <summary>
        /// Short caption for sound playback, kept apart from the longer instruction in title.
        /// </summary>
        public static readonly LanguageTxt playback = new LanguageTxt(
            "reproducción de sonido",
            "Sound playback",
            "Soundwiedergabe",
            "Riproduzione del suono",
            "Lecture du son");
        // Texts that only the copy in ALFSteps/AlfStepSixLanguage.cs had (that copy is kept out of the build).
        public static readonly LanguageTxt checkPleasantlyLoud = new LanguageTxt("El cliente califica el volumen como \"agradablemente medio\".", "Customer rates the volume as \"pleasantly loud\".", "Kunde bewertet die Lautstärke als \"angenehm laut\".", "Il cliente giudica il volume \"piacevolmente forte\".", "Le client estime que le volume est \"agréablement fort\".");
    }
}
