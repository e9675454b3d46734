/*
 * Holds fixed, read-only UI texts in five languages for the steps of the ALF measurement. One
 * static class holds the main step list and buttons, and one class each holds the texts for step
 * one and step two. Each field is a LanguageTxt built once, when its class is first used, and
 * never reassigned, so all readers share the same instances. No method here chooses a language;
 * these classes only store the texts.
 */
namespace smartALF.Helpers
{
    // Sprachtexte für die Schritte der ALF-Messung.
    public static class AlfMainStepLanguage
    {
        /// <summary>
        /// Every LanguageTxt here takes its texts in this order: Spanish, English, German, Italian,
        /// French. Keep new entries in the same order.
        /// </summary>
        public static readonly LanguageTxt testingTitle = new LanguageTxt("pasos de la medición ALF", "Steps of ALF measurement", "Schritte der ALF Messung", "Fasi della misurazione ALF", "Étapes de la mesure de l'ALF");
        /// <summary>
        /// Step names in the main list (Preset, Pleasant volume, and so on) carry no step number.
        /// The matching fields in the step classes, such as AlfStepOneLanguage.optionPreset, repeat
        /// the name with a "Step n:" prefix, so a renamed step needs both places changed.
        /// </summary>
        public static readonly LanguageTxt optionPresets = new LanguageTxt("preajuste", "Preset", "Voreinstellung", "Preimpostazione", "Préréglage");
        /// <summary>
        /// Same wording as AlfStepTwoLanguage.optionVolume without its "Step 2:" prefix.
        /// </summary>
        public static readonly LanguageTxt optionVolume = new LanguageTxt("volumen agradable", "Pleasant volume", "Angenehme Lautstärke", "Volume piacevole", "Volume sonore agréable");
        public static readonly LanguageTxt optionGuide = new LanguageTxt("oído guía", "Guide ear", "Führungsohr", "Orecchio guida", "Oreille guide");
        /// <summary>
        /// Spanish, English and German say anchor comparison, while Italian and French say
        /// frequency comparison. The versions are not word-for-word translations.
        /// </summary>
        public static readonly LanguageTxt optionAnchor = new LanguageTxt("comparación con anclas", "Anchor comparison", "Ankervergleich", "Confronto delle frequenze", "Comparaison des fréquences");
        /// <summary>
        /// The German text uses "Abgleich" (matching) and the French text uses "Réglage"
        /// (adjustment) for the same step name.
        /// </summary>
        public static readonly LanguageTxt optionBinaural = new LanguageTxt("equilibrio binaural", "Binaural matching", "Binaural-Abgleich", "Bilanciamento binaurale", "Réglage binaural");
        public static readonly LanguageTxt optionControl = new LanguageTxt("control", "Control", "Kontrolle", "Controllo", "Contrôle");
        /// <summary>
        /// A single-word label, kept separate from optionAnchor, which names the whole comparison
        /// step.
        /// </summary>
        public static readonly LanguageTxt testingAnchor = new LanguageTxt("ancla", "Anchor", "Anker", "Ancora", "Ancre");
        /// <summary>
        /// The short labels here begin in lower case in Spanish only; the other four languages
        /// begin with a capital. Case is therefore set per language in the text itself.
        /// </summary>
        public static readonly LanguageTxt JumpTo = new LanguageTxt("saltar a", "Jump to", "Springe zu", "Vai a", "Aller à");
        // Texts that only the copy in ALFSteps/AlfMainStepLanguage.cs had (that copy is kept out of the build).
        public static readonly LanguageTxt pageTitle = new LanguageTxt("audífono", "Hearing Aid", "Hörgerät", "Apparecchi acustici", "Appareil auditif");
        public static readonly LanguageTxt restartButton = new LanguageTxt("reiniciar", "Restart", "Erneut starten", "Ricominciare", "Redémarrer");
        public static readonly LanguageTxt startButton = new LanguageTxt("comenzar", "Start", "Starten", "Inizio", "Démarrer");
        /// <summary>
        /// The English and German texts both mean showing the report.
        /// </summary>
        public static readonly LanguageTxt reportButton = new LanguageTxt("ver informe", "See report", "Report anzeigen", "Mostra il rapporto", "Afficher le rapport");
        public static readonly LanguageTxt testingTheFollowing = new LanguageTxt("se prueba lo siguiente", "Testing the following", "Folgendes wird getestet", "Viene testato quanto segue", "Les éléments suivants sont testés");
        /// <summary>
        /// Despite the field name, the text in every language asks for a manufacturer to be
        /// selected, not for a generic selection.
        /// </summary>
        public static readonly LanguageTxt selectButton = new LanguageTxt("seleccionar fabricante", "Select manufacturer", "Hersteller auswählen", "Selezionare il produttore", "Choisir un fabricant");
        /// <summary>
        /// The English text is only "playback", while Spanish, German and French name the playback
        /// time or duration.
        /// </summary>
        public static readonly LanguageTxt playbackDuration = new LanguageTxt("tiempo reproducción", "playback", "Abspieldauer", "Tempo di riproduzione", "Durée de lecture");
        /// <summary>
        /// Given in abbreviated form in all five languages, with no number or placeholder in the
        /// text.
        /// </summary>
        public static readonly LanguageTxt seconds = new LanguageTxt("seg", "sec", "Sek", "Sec", "Sec");
    }

    /// <summary>
    /// Texts for step one, the preset, in the same five-language order as the class above.
    /// </summary>
    public static class AlfStepOneLanguage
    {
        public static readonly LanguageTxt optionPreset = new LanguageTxt("paso 1: preajuste", "Step 1: Preset", "Schritt 1: Voreinstellung", "Fase 1: Preimpostazione", "Étape 1 : Préréglage");
        /// <summary>
        /// Holds both instructions in one text: preset the hearing aid in the fitting software,
        /// then fit the hearing aids and switch them on. The two fields below state each half as a
        /// completed condition.
        /// </summary>
        public static readonly LanguageTxt StepCorrectlySet = new LanguageTxt("Asegúrese de que el audífono está preajustado en el software de adaptación. Coloque los audífonos en los oídos del cliente y enciéndalos.", "Make sure the hearing aid is preset in the fitting software. Place the hearing aids at the customer's ears and turn them on.", "Stellen Sie sicher, dass das Hörgerät in der Anpasssoftware korrekt voreingestellt ist. Bringen Sie die Hörgeräte an den Ohren des Kunden an, und schalten Sie die Geräte ein.", "Assicurarsi che l’apparecchio acustico sia correttamente regolato nel software di fitting. Far indossare gli apparecchi acustici al cliente e accendere i dispositivi.", "Assurez-vous que l'appareil auditif est correctement préréglé dans le logiciel d'adaptation. Placez les appareils auditifs sur les oreilles du client et mettez les appareils en marche.");
        /// <summary>
        /// Restates the first half of StepCorrectlySet (connected and preset) as a statement of
        /// fact.
        /// </summary>
        public static readonly LanguageTxt CheckHearingPrepared = new LanguageTxt("El audífono se conecta al software de adaptación y se preajusta.", "The hearing aid is connected to the fitting software and is preset", "Das Hörgerät ist mit der Anpasssoftware verbunden und ersteingestellt", "L’apparecchio acustico è stato collegato al software di fitting e regolato", "L'appareil auditif est connecté au logiciel d'adaptation et réglé pour la première fois.");
        /// <summary>
        /// Restates the second half of StepCorrectlySet (placed on the ear and switched on) as a
        /// statement of fact.
        /// </summary>
        public static readonly LanguageTxt CheckStepHearingAid = new LanguageTxt("Se adaptó el audífono al cliente y se encendió.", "The hearing aid is placed on the customer's ear and switched on.", "Das Hörgerät wurde dem Kunden eingesetzt und eingeschaltet.", "L’apparecchio acustico è acceso ed è stato applicato al cliente.", "L'appareil auditif a été mis en place et allumé pour le client.");
        /// <summary>
        /// A generic label with no step number, unlike optionPreset above.
        /// </summary>
        public static readonly LanguageTxt Progress = new LanguageTxt("progreso", "Progress", "Fortschritt", "Avanzamento", "Progression");
    }

    /// <summary>
    /// Texts for step two, the pleasant volume, in the same five-language order. Two of its entries
    /// contain a {0} placeholder.
    /// </summary>
    public static class AlfStepTwoLanguage
    {
        /// <summary>
        /// The same step name as AlfMainStepLanguage.optionVolume, with a "Step 2:" prefix in each
        /// language.
        /// </summary>
        public static readonly LanguageTxt optionVolume = new LanguageTxt("paso 2: volumen agradable", "Step 2: Pleasant volume", "Schritt 2: Angenehme Lautstärke", "Fase 2: Volume piacevole", "Étape 2 : Volume sonore agréable");
        /// <summary>
        /// The Spanish text asks for a "medium, pleasant" loudness while the other languages ask
        /// for clear understanding; the texts are not literal translations of each other.
        /// </summary>
        public static readonly LanguageTxt testingAudiobook = new LanguageTxt("Reproduzca el audiolibro y ajuste los niveles en el software del fabricante para todas las frecuencias simultáneamente hasta que el cliente perciba el volumen con la intensidad \"media y agradable\".", "Play the audiobook and adjust the levels in the manufacturer's software for all frequencies simultaneously until the audiobook can be clearly understood.", "Spielen Sie das Hörbuch ab und passen Sie die Pegel in der Herstellersoftware für alle Frequenzen gleichzeitig an, bis das Hörbuch gut verstanden werden kann.", "Riprodurre l’audiolibro e regolare nel software del produttore il livello complessivo su tutte le frequenze finché il segnale risulti chiaramente comprensibile e confortevole.", "Lisez le livre audio et ajustez les niveaux dans le logiciel du fabricant pour toutes les fréquences en même temps, jusqu'à ce que le livre audio soit bien compris.");
        /// <summary>
        /// {0} is the playback level in dB; every language version must keep the placeholder for
        /// formatting.
        /// </summary>
        public static readonly LanguageTxt playback    = new LanguageTxt("reproducción de sonido (volumen {0} dB)", "Sound playback (volume {0} dB)", "Soundwiedergabe (Lautstärke {0} dB)", "Riproduzione del suono (volume {0} dB)", "Lecture du son (volume {0} dB)");
        /// <summary>
        /// This is the same text as playback with a note about settings; it also needs {0} in every
        /// language.
        /// </summary>
        public static readonly LanguageTxt playbackTooltip    = new LanguageTxt("reproducción de sonido (volumen {0} dB) -> el volumen puede modificarse en la configuración general de sonido.", "Sound playback (volume {0} dB) -> the volume can be changed in the general settings.", "Soundwiedergabe (Lautstärke {0} dB) -> die Lautstärke kann in den allgemeinen Einstellungen geändert werden.", "Riproduzione del suono (volume {0} dB) -> il volume può essere modificato nelle impostazioni generali.", "Lecture du son (volume {0} dB) -> le volume peut être modifié dans les paramètres généraux.");
        // Texts that only the copy in ALFSteps/AlfStepTwoLanguage.cs had (that copy is kept out of the build).
        public static readonly LanguageTxt checkPleasantlyLoud = new LanguageTxt("El cliente califica el volumen como \"intensidad media y agradable\".", "Customer rates the volume as \"pleasantly loud\".", "Kunde bewertet die Lautstärke als \"angenehm laut\".", "Il cliente giudica il volume \"piacevolmente forte\".", "Le client estime que le volume est \"agréablement fort\".");
    }
}
