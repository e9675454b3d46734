/*
 * Holds the two texts of the expert-mode setting, an explanation and a yes/no question, as static
 * LanguageTxt fields with translations in Spanish, English, German, Italian, French order.
 */
namespace smartALF.Helpers
{
    public static class ExpertModeSettingLanguage
    {
        /// <summary>
        /// Neither field in this class is readonly, so any code in the program can replace either
        /// one at run time.
        /// </summary>
        public static LanguageTxt explanation = new LanguageTxt(
            "El modo experto permite navegar directamente a pasos específicos mediante la barra de progreso. Active este modo solo si está familiarizado con el uso.",
            "Expert mode allows you to navigate directly to specific steps using the progress bar. Only enable this mode if you are familiar with its operation.",
            "Der Expertenmodus ermöglicht es, über die Fortschrittsleiste gezielt zu einzelnen Schritten zu navigieren. Aktivieren Sie diesen Modus nur, wenn Sie mit der Bedienung vertraut sind.",
            "La modalità esperto consente di navigare direttamente tra i passaggi utilizzando la barra di avanzamento. Attivare questa modalità solo se si ha familiarità con l'utilizzo.",
            "Le mode expert permet de naviguer directement vers des étapes spécifiques via la barre de progression. Activez ce mode uniquement si vous êtes familiarisé avec son utilisation.");

        /// <summary>
        /// Every translation ends with a question mark; the French entry puts a space before it,
        /// following French typography.
        /// </summary>
        public static LanguageTxt useExpertMode = new LanguageTxt("¿Usar el modo experto?",
            "Use expert mode?",
            "Expertenmodus verwenden?",
            "Usare la modalità esperto?",
            "Utiliser le mode expert ?");
    }
}
