/*
 * Supplies the texts for step three, where the client names the better ear and the fitter selects
 * it. Each field is a static LanguageTxt with five strings in the order Spanish, English, German,
 * Italian, French.
 */
using smartALF.Helpers;

namespace smartALF.ALFSteps
{
    public static class AlfStepThreeLanguage
    {
        public static readonly LanguageTxt optionGuide = new LanguageTxt("paso 3: oreja guía", "Step 3: Guide ear", "Schritt 3: Führungsohr", "Fase 3: Orecchio dominante", "Étape 3 : Oreille dominante");
        /// <summary>
        /// Despite its name, this holds the question prompt for choosing the ear, not a preset
        /// text.
        /// </summary>
        public static readonly LanguageTxt optionPreset = new LanguageTxt("Pregúntele al cliente: \"¿De qué lado escuchas mejor?\" y seleccione aquí la oreja mencionada.",
            "Ask the customer, \"Which side is your better ear?\" and select the mentioned ear here.",
            "Fragen Sie den Kunden: \"Welche Seite ist Ihr besseres Ohr?\" und wählen Sie das genannte Ohr hier aus.",
            "Chiedere al cliente: \"Qual è il suo orecchio migliore?\" e selezionare l'orecchio indicato.",
            "Demandez au client : \"Quel côté est votre meilleure oreille\" et choisissez l'oreille mentionnée ici.");
        public static readonly LanguageTxt leftEar = new LanguageTxt("oído izquierdo", "Left Ear", "Linkes Ohr", "Orecchio sinistro","Oreille gauche");
        public static readonly LanguageTxt rightEar = new LanguageTxt("oído derecho", "Right Ear", "Rechtes Ohr", "Orecchio destro", "Oreille droite");
        /// <summary>
        /// One-letter forms of the two ear names, taken from each language's word, so the letter
        /// differs by language: left is L in English but G in French.
        /// </summary>
        public static readonly LanguageTxt leftEarShort = new LanguageTxt("I", "L", "L", "S", "G");
        public static readonly LanguageTxt rightEarShort = new LanguageTxt("D", "R", "R", "D", "D");
    }
}
