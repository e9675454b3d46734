/*
 * Holds the texts for choosing which program starts automatically, as static readonly LanguageTxt
 * fields with translations in Spanish, English, German, Italian, French order.
 */
namespace smartALF.Helpers
{
    public static class ProgramStartSettingsLanguage
    {
        public static readonly LanguageTxt explanation = new LanguageTxt("En la configuración de inicio del programa, puede seleccionar qué programa desea que se inicie automáticamente.", "In the program startup settings, you can select which program should start automatically.", "In den Programmstart-Einstellungen können Sie auswählen, mit welchem Programm automatisch gestartet werden soll.", "Nelle impostazioni di avvio del programma è possibile selezionare quale programma avviare automaticamente.", "Dans les paramètres de démarrage du programme, vous pouvez choisir le programme qui doit être lancé automatiquement.");
        /// <summary>
        /// Only the German entry has a space after its colon. Anything appended to this header is
        /// therefore spaced differently in German than in the other languages.
        /// </summary>
        public static readonly LanguageTxt header = new LanguageTxt("el programa comienza con:", "Program starts with:", "Programm startet mit: ", "Il programma inizia con:", "Le programme commence par:");
        /// <summary>
        /// Same meaning as the first line of SplashScreenLanguage.programSelection. This field is a
        /// bare heading without the instruction sentence.
        /// </summary>
        public static readonly LanguageTxt programSelection = new LanguageTxt("selección de programa", "Program Selection", "Programmauswahl", "Selezione del programma", "Sélection du programme");
    }
}
