/*
 * Holds the localized texts for step three, where the customer's better ear is chosen as the guide
 * ear used in step four. They are a step title, the question to ask, the full ear names and
 * one-letter ear labels. Each field is a static readonly LanguageTxt created once when the class
 * is first used.
 */
namespace smartALF.Helpers {
    public static class AlfStepThreeLanguage {
        public static readonly LanguageTxt optionGuide = new LanguageTxt(
            "paso 3: oído guía",
            "Step 3: Guide ear",
            "Schritt 3: Führungsohr",
            "Fase 3: Orecchio guida",
            "Étape 3 : Oreille guide");

        public static readonly LanguageTxt optionPreset = new LanguageTxt(
            "Pregúntele al cliente: \"¿De qué lado escuchas mejor?\"" +
            " y seleccione aquí la oreja mencionada.",

            "Ask the customer, \"Which side is your better ear?\"" +
            " and select the mentioned ear here.",

            "Fragen Sie den Kunden: \"Welche Seite ist Ihr besseres Ohr?\"" +
            " und wählen Sie das genannte Ohr hier aus.",

            "Chiedere al cliente: \"Qual è il suo orecchio migliore?\"" +
            " e selezionare l'orecchio indicato.",

            "Demandez au client : \"Quel côté est votre meilleure oreille ?\"" +
            " et choisissez l'oreille mentionnée ici."
        );

        public static readonly LanguageTxt leftEar = new LanguageTxt(
            "oído izquierdo",
            "Left Ear",
            "Linkes Ohr",
            "Orecchio sinistro",
            "Oreille gauche");

        public static readonly LanguageTxt rightEar = new LanguageTxt(
            "oído derecho",
            "Right Ear",
            "Rechtes Ohr",
            "Orecchio destro",
            "Oreille droite");

        /// <summary>
        /// Each letter is the initial of the side word in leftEar: I, L, L, S, G for Spanish,
        /// English, German, Italian and French.
        /// </summary>
        public static readonly LanguageTxt leftEarShort = new LanguageTxt(
            "I",
            "L",
            "L",
            "S",
            "G");

        /// <summary>
        /// Initials of the side words in rightEar. D means right in Spanish, Italian and French, so
        /// a single letter only reads correctly together with the current language.
        /// </summary>
        public static readonly LanguageTxt rightEarShort = new LanguageTxt(
            "D",
            "R",
            "R",
            "D",
            "D");
    }
}
