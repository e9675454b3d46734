/*
 * Supplies the report settings labels: employee and company name and contact fields, a report data
 * heading, an additional settings heading and a question about showing all frequencies. Each is a
 * static readonly LanguageTxt in Spanish, English, German, Italian, French order.
 */
namespace smartALF.Helpers
{
    public static class ReportSettingsLanguage
    {
        /// <summary>
        /// The six name and contact labels carry no trailing colon, unlike many PrinterLanguage
        /// labels, so any separator has to be added by the code that shows them.
        /// </summary>
        public static readonly LanguageTxt employeeName = new LanguageTxt("nombre del empleado", "Employee Name", "Mitarbeitername", "Nome del dipendente", "Nom de l'employé");
        public static readonly LanguageTxt companyName = new LanguageTxt("nombre de la empresa", "Company Name", "Firmenname", "Nome della società", "Nom de l'entreprise");
        public static readonly LanguageTxt companyAddress = new LanguageTxt("dirección de la empresa", "Company Address", "Firmenadresse", "Indirizzo della società", "Adresse de l'entreprise");
        public static readonly LanguageTxt companyPhone = new LanguageTxt("teléfono de la empresa", "Company Phone", "Firmen-Telefonnummer", "Numero di telefono della società", "Numéro de téléphone de l'entreprise");
        public static readonly LanguageTxt companyEmail = new LanguageTxt("correo electrónico de la empresa", "Company Email", "Firmen-E-Mail", "E-mail della società", "E-mail de l'entreprise");
        public static readonly LanguageTxt companyInternet = new LanguageTxt("Página web de la empresa", "Company homepage", "Firmen-Homepage", "Homepage aziendale", "Page d’accueil de l’entreprise");

        public static readonly LanguageTxt reportData = new LanguageTxt("Datos del informe", "Report data", "Berichtdaten", "Dati del rapporto", "Données du rapport");
        /// <summary>
        /// Same five texts as ReportPatientDialogLanguage.moreSettings, held as a separate
        /// instance.
        /// </summary>
        public static readonly LanguageTxt additionalReportSettings = new LanguageTxt("Más configuración del informe", "Additional report settings", "Weitere Berichteinstellungen", "Ulteriori impostazioni del rapporto", "Paramètres supplémentaires du rapport");
        /// <summary>
        /// Phrased as a yes/no question in every language, with French placing a space before the
        /// question mark.
        /// </summary>
        public static readonly LanguageTxt showAllFrequenciesInReport = new LanguageTxt("¿Mostrar todas las frecuencias en el informe?", "Show all frequencies in the report?", "Alle Frequenzen im Bericht anzeigen?", "Mostrare tutte le frequenze nel rapporto?", "Afficher toutes les fréquences dans le rapport ?");
    }
}
