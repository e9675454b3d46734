/*
 * Holds the localized texts for step four, the anchor comparison. In this step two frequencies are
 * played alternately to the guide ear chosen in step three, and the gain of the louder one is
 * changed until both sound equal. Besides the instruction and a pairing warning, it supplies
 * captions for three level choices, signal repetitions, a seconds unit, volume, an expanded mode,
 * a customer view and signal duration. Every field is a static LanguageTxt created once when the
 * class is first used.
 */
namespace smartALF.Helpers {
    public static class AlfStepFourLanguage {
        /// <summary>
        /// Step title, numbered four in every language; it follows step three's optionGuide and
        /// precedes step five's optionBinaural.
        /// </summary>
        public static readonly LanguageTxt optionAnchor = new LanguageTxt(
            "paso 4: comparación con anclas",
            "Step 4: Anchor comparison",
            "Schritt 4: Ankervergleich",
            "Fase 4: Confronto delle frequenze",
            "Étape 4 : Comparaison des fréquences");

        /// <summary>
        /// The gain of the louder frequency is changed equally across all input levels, unlike step
        /// five, where only one ear's level is touched. The escaped \" marks quote the play
        /// button's name, and \n starts the second sentence on a new line.
        /// </summary>
        public static readonly LanguageTxt CustomerFrequency = new LanguageTxt(
            "Si hace clic en uno de los botones \"Reproducir\" de la parte inferior de la pantalla," +
            " se reproducirán alternativamente dos frecuencias en el oído guía del cliente." +
            "\nA continuación, pregunte qué señal se percibe como más fuerte y ajuste la ganancia de esa frecuencia" +
            " en el software del fabricante de forma uniforme para todos los niveles, hasta que ambas señales se" +
            " perciban con la misma intensidad.",

            "If you click on one of the \"Play\" buttons in the lower part of the screen," +
            " two frequencies are played alternately to the customer's guide ear." +
            "\nThen ask which signal is louder and adjust the gain of that frequency equally" +
            " across all input levels in the manufacturer's software until both signals are perceived" +
            " as equally loud.",

            "Wenn Sie auf einen der \"Play\"-Buttons im unteren Teil des Bildschirms klicken," +
            " werden dem Kunden auf dessen Führungsohr abwechselnd zwei Frequenzen abgespielt." +
            "\nFragen Sie anschließend, welches Signal lauter ist, und verändern Sie die Verstärkung" +
            " dieser Frequenz in der Herstellersoftware über alle Pegel gleichermaßen, bis beide Signale" +
            " gleich laut empfunden werden.",

            "Facendo clic su uno dei pulsanti \"Riproduci\" nella parte inferiore dello schermo," +
            " al cliente vengono presentate alternativamente due frequenze nell'orecchio guida.\n" +
            "Chiedere quindi quale segnale viene percepito come più forte e regolare il guadagno di" +
            " quella frequenza nel software del produttore in modo uniforme per tutti i livelli," +
            " finché entrambi i segnali non vengano percepiti con la stessa intensità.",

            "Si vous cliquez sur l'un des boutons « Lire » dans la partie inférieure de l'écran," +
            " deux fréquences sont présentées alternativement à l'oreille guide du client." +
            "\nDemandez ensuite quel signal est perçu comme le plus fort et ajustez le gain de" +
            " cette fréquence dans le logiciel du fabricant de manière uniforme sur tous les niveaux," +
            " jusqu'à ce que les deux signaux soient perçus comme étant d'intensité égale."
        );

        /// <summary>
        /// One of three level captions, with OptionQuiet and OptionLoud below. Across them the
        /// figures rise 15, 25, 35 in steps of ten and stay the same in every language. The letters
        /// before each figure are CU in English, KU in German and UC elsewhere.
        /// </summary>
        public static readonly LanguageTxt OptionMedium = new LanguageTxt(
            "medio UC 25",
            "Medium (CU 25)",
            "Mittel (KU 25)",
            "Medio (UC 25)",
            "Moyen (UC 25)");

        /// <summary>
        /// Requires pairing, the reverse of AlfStepFiveLanguage.titleAttention, which has the same
        /// name; callers pick the warning by class.
        /// </summary>
        public static readonly LanguageTxt titleAttention = new LanguageTxt(
            "ATENCIÓN: Antes de realizar la operación," +
            " los audífonos derecho e izquierdo deben estar emparejados en el software del fabricante.",

            "ATTENTION: Before performing the procedure," +
            " the right and left hearing aids must be paired in the manufacturer's software.",

            "ACHTUNG: Vor der Durchführung müssen das rechte und linke Hörgerät" +
            " in der Herstellersoftware gekoppelt sein.",

            "ATTENZIONE: prima di eseguire l'operazione," +
            " gli apparecchi acustici destro e sinistro devono essere accoppiati nel software del produttore.",

            "ATTENTION : avant de procéder," +
            " les appareils auditifs droit et gauche doivent être appairés dans le logiciel du fabricant.");

        public static readonly LanguageTxt OptionQuiet = new LanguageTxt(
            "suave UC 15",
            "Quiet (CU 15)",
            "Leise (KU 15)",
            "Piano (UC 15)",
            "Faible (UC 15)");

        public static readonly LanguageTxt OptionLoud = new LanguageTxt(
            "fuerte UC 35",
            "Loud (CU 35)",
            "Laut (KU 35)",
            "Forte (UC 35)",
            "Fort (UC 35)");

        //Signal Repeats
        public static LanguageTxt OptionSignalRepeats = new LanguageTxt(
            "repeticiones de señal",
            "Signal repetitions",
            "Signalwiederholungen",
            "Ripetizioni del segnale",
            "Répétitions du signal");

        /// <summary>
        /// Only the unit word; the number of seconds it goes with is not part of the text.
        /// </summary>
        public static readonly LanguageTxt ButtonSecond = new LanguageTxt(
            "segundos",
            "seconds",
            "Sekunden",
            "Secondi",
            "Secondes");

        public static readonly LanguageTxt Volume = new LanguageTxt(
            "volumen",
            "Volume",
            "Lautstärke",
            "Volume",
            "Volume");
        // Texts that only the copy in ALFSteps/AlfStepFourLanguage.cs had (that copy is kept out of the build).
        public static readonly LanguageTxt OptionExpertMode = new LanguageTxt("modo ampliado", "Expanded mode", "Erweiterter Modus", "Modalità estesa", "Mode étendu");
        /// <summary>
        /// Written on one line like its neighbours, with the same Spanish, English, German,
        /// Italian, French order.
        /// </summary>
        public static readonly LanguageTxt liveView = new LanguageTxt("vista del cliente", "Customer View", "Kundenansicht", "Vista cliente", "Vue client");
        /// <summary>
        /// Caption for signal duration; ButtonSecond holds the word for its seconds unit.
        /// </summary>
        public static readonly LanguageTxt OptionFrequenciesTime = new LanguageTxt("duración de la señal", "Signal duration", "Signaldauer", "Durata del segnale", "Durée du signal");
    }
}
