/*
 * Holds the app's shared UI texts as static LanguageTxt objects, each built once from five
 * translations in the same order: Spanish, English, German, Italian, French. Callers read these
 * fields directly instead of creating their own, so every screen that uses, say, cancel gets the
 * same instance. All of them except language are readonly and cannot be replaced.
 */
using smartALF.Hardware;

namespace smartALF.Helpers
{
    /// <summary>
    /// The class has only field initializers, and they all run together when the type is first
    /// touched. A new entry needs all five strings in the same order, or its texts land in the
    /// wrong language slot.
    /// </summary>
    public static class CommonLangauge
    {
        /// <summary>
        /// Positional arguments: each string goes to the constructor slot at the same position, as in
        /// the entries below. Unlike the others, this field is not readonly, so it can be reassigned
        /// at runtime.
        /// </summary>
        public static  LanguageTxt language = new LanguageTxt(
            "idioma",
            "Language",
            "Sprache",
            "Lingua",
            "Langue");


        public static readonly LanguageTxt yes = new LanguageTxt(
            "Sí",
            "Yes",
            "Ja",
            "Sì",
            "Oui");

        public static readonly LanguageTxt no = new LanguageTxt(
            "no",
            "No",
            "Nein",
            "No",
            "Non");

        public static readonly LanguageTxt cancel = new LanguageTxt(
            "cancelar",
            "Cancel",
            "Abbrechen",
            "Annulla",
            "Annuler");

        public static readonly LanguageTxt start = new LanguageTxt(
            "comenzar",
            "Start",
            "Starten",
            "Avvia",
            "Démarrer");

        public static readonly LanguageTxt save = new LanguageTxt(
            "Guardar",
            "Save",
            "Speichern",
            "Salva",
            "Enregistrer");

        public static readonly LanguageTxt info = new LanguageTxt(
            "Información",
            "Info",
            "Info",
            "Informazioni",
            "Infos");

        public static readonly LanguageTxt calibration = new LanguageTxt(
            "calibración",
            "Calibration",
            "Kalibrierung",
            "Calibrazione",
            "Étalonnage");

        public static readonly LanguageTxt customerView = new LanguageTxt(
            "Vista del cliente",
            "Customer view",
            "Kundenansicht",
            "Vista cliente",
            "Vue client");

        /// <summary>
        /// A full sentence rather than a short label, with the inner quotes escaped as \" so the
        /// quoted rating keeps its quotation marks in every language.
        /// </summary>
        public static readonly LanguageTxt checkPleasantlyLoud = new LanguageTxt(
            "El cliente califica el volumen como \"agradablemente alto\".",
            "Customer rates the volume as \"pleasantly loud\".",
            "Kunde bewertet die Lautstärke als \"angenehm laut\".",
            "Il cliente giudica il volume \"piacevolmente forte\".",
            "Le client estime que le volume est \"agréablement fort\".");

        /// <summary>
        /// This and the next three fields form a four-step loudness scale, ordered from loudest to
        /// softest.
        /// </summary>
        public static readonly LanguageTxt extremelyLoud = new LanguageTxt(
            "insoportable",
            "extremely loud",
            "zu laut",
            "fortissimo",
            "trop fort");

        public static readonly LanguageTxt loud = new LanguageTxt(
            "fuerte",
            "loud",
            "laut",
            "forte",
            "fort");

        public static readonly LanguageTxt medium = new LanguageTxt(
            "medio",
            "medium",
            "mittel",
            "medio",
            "moyen");

        /// <summary>
        /// The field is named quiet, but its English text is "soft", so that word is what an
        /// English display shows for it.
        /// </summary>
        public static readonly LanguageTxt quiet = new LanguageTxt(
            "suave",
            "soft",
            "leise",
            "piano",
            "faible");

        /// <summary>
        /// This and the next two are lowercase fragments, not standalone labels. The German forms
        /// are dative (einem Tag, einer Woche, einem Monat), so they only read correctly after a
        /// word that takes the dative.
        /// </summary>
        public static readonly LanguageTxt oneDay = new LanguageTxt(
            "un día",
            "one day",
            "einem Tag",
            "un giorno",
            "un jour");

        public static readonly LanguageTxt oneWeek = new LanguageTxt(
            "una semana",
            "one week",
            "einer Woche",
            "una settimana",
            "une semaine");

        public static readonly LanguageTxt oneMonth = new LanguageTxt(
            "un mes",
            "one month",
            "einem Monat",
            "un mese",
            "un mois");

        public static readonly LanguageTxt unlimited = new LanguageTxt(
            "ilimitado",
            "unlimited",
            "unbegrenzt",
            "illimitato",
            "illimité");



    }

}
