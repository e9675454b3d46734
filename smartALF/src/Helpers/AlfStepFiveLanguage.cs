/*
 * Holds the localized texts for step five, binaural matching. They cover an instruction paragraph,
 * a warning, a caption for signal presentation with two mode texts, three button captions and the
 * step title. Every field is a static readonly LanguageTxt built from five strings, so the set is
 * created once when the class is first used and is only read after that. The texts tie into step
 * four: where step four requires the hearing aids to be paired, this warning asks for them to be
 * decoupled. The level change described here is made only on the ear that was not used for the
 * frequency adjustment.
 */
namespace smartALF.Helpers {
    public static class AlfStepFiveLanguage {
        /// <summary>
        /// The five constructor arguments follow the order used by every field in these files:
        /// Spanish, English, German, Italian, French. A new or edited entry has to keep that order
        /// to line up with the other languages. The embedded \n sequences put the second and third
        /// sentences of each instruction on their own lines.
        /// </summary>
        public static readonly LanguageTxt customerFrequencies = new LanguageTxt(
            "Las frecuencias se reproducen simultáneamente a ambos lados del oído del cliente." +
            " Durante la prueba, pregunte al cliente si percibe la señal como si estuviera en el medio (mismo volumen)." +
            "\nAjuste el nivel de la frecuencia probada si no es igual solamente en el oído en el que no realizó el ajuste de frecuencia." +
            "\nSi la señal se percibe en el oído opuesto, disminuya el nivel en ese lado, de lo contrario aumente el nivel.",

            "The frequencies are played back to the customer simultaneously on both sides of the ear." +
            " During the test, ask the customer whether the signal is perceived" +
            " as being in the middle (same loudness)." +
            "\nAdjust the level of the tested frequency if it is not equal ONLY on the ear" +
            " on which you did not perform the frequency adjustment." +
            "\nIf the signal is perceived on the opposite ear, decrease the level on that side, otherwise increase the level.",

            "Dem Kunden werden die Frequenzen zeitgleich auf beiden Ohrseiten abgespielt." +
            " Fragen Sie während der Durchführung, ob das Signal mittig (gleich laut) wahrgenommen wird.\n" +
            "Passen Sie den Pegel der untersuchten Frequenz bei Ungleichheit NUR auf dem Ohr an," +
            " auf dem Sie nicht die Frequenzanpassung durchgeführt haben." +
            "\nWenn das Signal auf dem Gegenohr wahrgenommen wird, verringern" +
            " Sie den Pegel auf dieser Seite, andernfalls erhöhen Sie den Pegel. ",

            "Le frequenze vengono riprodotte contemporaneamente" +
            " su entrambe le orecchie. Durante la procedura, chiedere al cliente se" +
            " il segnale viene percepito al centro (con uguale intensità in entrambe le orecchie).\n" +
            "Se il segnale non è percepito al centro, regolare il livello della frequenza in esame" +
            " esclusivamente sull'orecchio sul quale non è stato eseguito il confronto delle frequenze." +
            "\nSe il segnale viene percepito sull’orecchio opposto," +
            " ridurre il livello su quel lato; in caso contrario, aumentarlo.",

            "Les fréquences sont jouées simultanément des deux côtés de l'oreille du client." +
            " Demandez pendant l'exécution si le signal est perçu au milieu (même son). \n" +
            "Ajustez le niveau de la fréquence examinée en cas d'inégalité UNIQUEMENT sur l'oreille sur" +
            " laquelle vous n'avez pas effectué l'ajustement de fréquence.\n" +
            "Si le signal est perçu par l'oreille opposée, diminuez le niveau de ce côté, sinon, augmentez le niveau."
        );

        /// <summary>
        /// Has the same field name as AlfStepFourLanguage.titleAttention but the opposite
        /// instruction, so the class name decides which warning is shown. Here the hearing aids
        /// must be decoupled, which fits the one-sided level change described in
        /// customerFrequencies.
        /// </summary>
        public static readonly LanguageTxt titleAttention = new LanguageTxt(
            "ATENCIÓN: Antes de realizar la operación," +
            " desacople el lado derecho y el izquierdo en el software del fabricante.",

            "ATTENTION: Before performing the procedure," +
            " decouple the right and left hearing aids in the manufacturer's software.",

            "ACHTUNG: Entkoppeln Sie vor der Durchführung das rechte und" +
            " linke Hörgerät in der Herstellersoftware.",

            "ATTENZIONE: prima di avviare la procedura," +
            " disaccoppiare gli apparecchi acustici destro e sinistro nel software del produttore.",

            "ATTENTION : avant de procéder," +
            " découplez les appareils auditifs droit et gauche dans le logiciel du fabricant.");

        /// <summary>
        /// Caption for the signal presentation setting; optionParallel and optionAlternating below
        /// hold the texts of its two modes, binaural and alternating.
        /// </summary>
        public static readonly LanguageTxt optionPlaybackPattern = new LanguageTxt(
            "presentación de la señal",
            "Signal presentation",
            "Signaldarbietung",
            "Presentazione del segnale",
            "Présentation du signal");

        public static readonly LanguageTxt optionParallel = new LanguageTxt(
            "binaural",
            "Binaural",
            "Binaural",
            "Binaurale",
            "Binaural");

        public static readonly LanguageTxt optionAlternating = new LanguageTxt(
            "alternando",
            "Alternating",
            "Alternierend",
            "Alternato",
            "Alternance");

        public static readonly LanguageTxt buttonFrequency = new LanguageTxt(
            "frecuencia",
            "Frequency",
            "Frequenz",
            "Frequenza",
            "Fréquence");

        /// <summary>
        /// Caption of the play button; the step four instruction in
        /// AlfStepFourLanguage.CustomerFrequency also refers to Play buttons by name.
        /// </summary>
        public static readonly LanguageTxt buttonPlay = new LanguageTxt(
            "reproducir",
            "Play",
            "Abspielen",
            "Riproduci",
            "Lire");

        public static readonly LanguageTxt buttonAdjusted = new LanguageTxt(
            "ajustado",
            "Adjusted",
            "Angepasst",
            "Regolato",
            "Ajusté");

        /// <summary>
        /// Step title, numbered five in every language, following step four's optionAnchor and
        /// preceding step six's optionControl.
        /// </summary>
        public static readonly LanguageTxt optionBinaural = new LanguageTxt(
            "paso 5: equilibrio binaural",
            "Step 5: Binaural matching",
            "Schritt 5: Binaural-Abgleich",
            "Fase 5: Bilanciamento binaurale",
            "Étape 5 : Réglage binaural");
    }
}
