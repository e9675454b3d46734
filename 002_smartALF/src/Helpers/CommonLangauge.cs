using smartALF.Hardware;

namespace smartALF.Helpers
{
    /// <summary>
    /// Shared UI strings, each held in five languages. Every entry names all five slots, so a new
    /// entry must supply all five.
    /// </summary>
    public static class CommonLangauge
    {
        /// <summary>
        /// Positional arguments: each string goes to the constructor slot at the same position. The
        /// named-argument entries below bind by parameter name instead. Unlike the others, this
        /// field is not readonly, so it can be reassigned at runtime.
        /// </summary>
        public static  LanguageTxt language = new LanguageTxt(
            "idioma",
            "Language",
            "Sprache",
            "Lingua",
            "Langue");


        public static readonly LanguageTxt yes = new LanguageTxt(
            German: "Sí",
            English: "Yes",
            Spanish: "Ja",
            Italian: "Sì",
            French: "Oui");

        public static readonly LanguageTxt no = new LanguageTxt(
            German: "no",
            English: "No",
            Spanish: "Nein",
            Italian: "No",
            French: "Non");

        public static readonly LanguageTxt cancel = new LanguageTxt(
            German: "cancelar",
            English: "Cancel",
            Spanish: "Abbrechen",
            Italian: "Annulla",
            French: "Annuler");

        public static readonly LanguageTxt start = new LanguageTxt(
            German: "comenzar",
            English: "Start",
            Spanish: "Starten",
            Italian: "Avvia",
            French: "Démarrer");

        public static readonly LanguageTxt save = new LanguageTxt(
            German: "Guardar",
            English: "Save",
            Spanish: "Speichern",
            Italian: "Salva",
            French: "Enregistrer");

        public static readonly LanguageTxt info = new LanguageTxt(
            German: "Información",
            English: "Info",
            Spanish: "Info",
            Italian: "Informazioni",
            French: "Infos");

        public static readonly LanguageTxt calibration = new LanguageTxt(
            German: "calibración",
            English: "Calibration",
            Spanish: "Kalibrierung",
            Italian: "Calibrazione",
            French: "Étalonnage");

        public static readonly LanguageTxt customerView = new LanguageTxt(
            German: "Vista del cliente",
            English: "Customer view",
            Spanish: "Kundenansicht",
            Italian: "Vista cliente",
            French: "Vue client");

        /// <summary>
        /// The embedded quotes are escaped so the rating phrase shows in quotation marks inside the
        /// sentence.
        /// </summary>
        public static readonly LanguageTxt checkPleasantlyLoud = new LanguageTxt(
            German: "El cliente califica el volumen como \"agradablemente alto\".",
            English: "Customer rates the volume as \"pleasantly loud\".",
            Spanish: "Kunde bewertet die Lautstärke als \"angenehm laut\".",
            Italian: "Il cliente giudica il volume \"piacevolmente forte\".",
            French: "Le client estime que le volume est \"agréablement fort\".");

        /// <summary>
        /// Together with loud, medium and quiet this forms the loudness scale, from loudest down to
        /// softest. Keep the four in step when adding a level.
        /// </summary>
        public static readonly LanguageTxt extremelyLoud = new LanguageTxt(
            German: "insoportable",
            English: "extremely loud",
            Spanish: "zu laut",
            Italian: "fortissimo",
            French: "trop fort");

        public static readonly LanguageTxt loud = new LanguageTxt(
            German: "fuerte",
            English: "loud",
            Spanish: "laut",
            Italian: "forte",
            French: "fort");

        public static readonly LanguageTxt medium = new LanguageTxt(
            German: "medio",
            English: "medium",
            Spanish: "mittel",
            Italian: "medio",
            French: "moyen");

        public static readonly LanguageTxt quiet = new LanguageTxt(
            German: "suave",
            English: "soft",
            Spanish: "leise",
            Italian: "piano",
            French: "faible");

        /// <summary>
        /// These periods read as fragments meant to go inside a longer sentence. The
        /// "einem"/"einer" forms only fit after a word that takes the dative.
        /// </summary>
        public static readonly LanguageTxt oneDay = new LanguageTxt(
            German: "un día",
            English: "one day",
            Spanish: "einem Tag",
            Italian: "un giorno",
            French: "un jour");

        public static readonly LanguageTxt oneWeek = new LanguageTxt(
            German: "una semana",
            English: "one week",
            Spanish: "einer Woche",
            Italian: "una settimana",
            French: "une semaine");

        public static readonly LanguageTxt oneMonth = new LanguageTxt(
            German: "un mes",
            English: "one month",
            Spanish: "einem Monat",
            Italian: "un mese",
            French: "un mois");

        public static readonly LanguageTxt unlimited = new LanguageTxt(
            German: "ilimitado",
            English: "unlimited",
            Spanish: "unbegrenzt",
            Italian: "illimitato",
            French: "illimité");



    }

}
