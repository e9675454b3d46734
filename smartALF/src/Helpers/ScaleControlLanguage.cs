/*
 * Holds the labels of a loudness scale (its very loud and very soft ends and a not-heard option)
 * plus a repeat button text, as static readonly LanguageTxt fields.
 */
namespace smartALF.Helpers
{
    public static class ScaleControlLanguage
    {
        public static readonly LanguageTxt veryLoud = new LanguageTxt("muy fuerte", "very loud", "sehr laut", "molto forte", "très fort");
        public static readonly LanguageTxt veryQuiet = new LanguageTxt("muy suave", "very soft", "sehr leise", "molto piano", "très faible");
        public static readonly LanguageTxt nothingHeard = new LanguageTxt("sin oír", "not heard", "nichts gehört", "nessun suono", "non perçu");
        public static readonly LanguageTxt repeat = new LanguageTxt("repita", "Repeat", "Wiederholen", "Ripetere", "Répéter");
    }
}
