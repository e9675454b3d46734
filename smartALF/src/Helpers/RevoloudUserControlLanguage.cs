/*
 * Provides the short texts of the revoloud measurement control. These are names for three
 * frequency bands plus wideband, a progress label, and a five-step loudness scale from much louder
 * to much softer. All are static readonly LanguageTxt fields in Spanish, English, German, Italian,
 * French order.
 */
using System;

namespace smartALF.Helpers
{
    public static class RevoloudUserControlLanguage
    {
        /// <summary>
        /// The band fields are declared mid, low, high, so declaration order here does not follow
        /// frequency.
        /// </summary>
        public static readonly LanguageTxt middleFreq = new LanguageTxt("Medios", "Mid", "Mitten", "Medi", "Médiums");
        public static readonly LanguageTxt lowFreq = new LanguageTxt("Graves", "Bass", "Tiefen", "Bassi", "Graves");
        public static readonly LanguageTxt highFreq = new LanguageTxt("Agudos", "Treble", "Höhen", "Alti", "Aigus");
        public static readonly LanguageTxt wideBand = new LanguageTxt("Banda ancha", "Wideband", "Breitbandig", "Banda larga", "Large bande");

        public static readonly LanguageTxt progress = new LanguageTxt("Progreso:", "Progress:", "Fortschritt:", "Avanzamento:", "Progression :");

        /// <summary>
        /// The five scale steps run from muchLouder down through normal to muchSofter. They match
        /// the wording of loudnessPerceptionComparison in RevoloudLanguage, which rates loudness
        /// against a normal-hearing person.
        /// </summary>
        public static readonly LanguageTxt muchLouder = new LanguageTxt("Mucho más fuerte", "Much louder", "Viel lauter", "Molto più forte", "Beaucoup plus fort");
        public static readonly LanguageTxt slightlyLouder = new LanguageTxt("Algo más fuerte", "Slightly louder", "Etwas lauter", "Leggermente più forte", "Un peu plus fort");
        /// <summary>
        /// Spelled identically in the Spanish, English, German and French entries.
        /// </summary>
        public static readonly LanguageTxt normal = new LanguageTxt("Normal", "Normal", "Normal", "Normale", "Normal");
        public static readonly LanguageTxt slightlySofter = new LanguageTxt("Algo más suave", "Slightly softer", "Etwas leiser", "Leggermente più piano", "Un peu plus faible");
        public static readonly LanguageTxt muchSofter = new LanguageTxt("Mucho más suave", "Much softer", "Viel leiser", "Molto più piano", "Beaucoup plus faible");
    }
}
