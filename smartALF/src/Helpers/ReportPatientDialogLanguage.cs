/*
 * Provides the labels of the report dialog in which customer data for a printed report is chosen.
 * They are static readonly LanguageTxt fields ordered Spanish, English, German, Italian, French.
 * The person can be named with customer wording (customerData, custromerName) or patient wording
 * (patientData, patientName). Each field is its own instance.
 */
namespace smartALF.Helpers
{
    public static class ReportPatientDialogLanguage
    {
        public static readonly LanguageTxt title = new LanguageTxt("configuración de informes", "Report settings", "Berichteinstellungen", "Impostazioni dei rapporti", "Paramètres des rapports");
        /// <summary>
        /// Carries the same five texts as ReportSettingsLanguage.additionalReportSettings. Each is
        /// a separate instance, so changing one leaves the other as it is.
        /// </summary>
        public static readonly LanguageTxt moreSettings = new LanguageTxt("Más configuración del informe", "Additional report settings", "Weitere Berichteinstellungen", "Ulteriori impostazioni del rapporto", "Paramètres supplémentaires du rapport");

        public static readonly LanguageTxt customerData = new LanguageTxt("datos del cliente", "Customer Data", "Kundendaten", "Dati del cliente", "Données du client");
        public static readonly LanguageTxt custromerName = new LanguageTxt("nombre del cliente", "Customer Name", "Kunden-Name", "Nome del cliente", "Nom du client");
        /// <summary>
        /// Same texts as PrinterLanguage.accessionNumberTitle, except that the English entry
        /// capitalises Number.
        /// </summary>
        public static readonly LanguageTxt accessionNumber = new LanguageTxt("número de cliente", "Customer Number", "Kundennummer", "Numero cliente", "Numéro de client");
        public static readonly LanguageTxt sex = new LanguageTxt("sexo", "Sex", "Geschlecht", "Genere", "Sexe");
        public static readonly LanguageTxt age = new LanguageTxt("edad", "Age", "Alter", "Età", "Âge");
        public static readonly LanguageTxt print = new LanguageTxt("imprimir", "Print", "Drucken", "Stampa", "Imprimer");
        /// <summary>
        /// Ends in a colon in every language, with a space before it in French, introducing the
        /// list of printed data.
        /// </summary>
        public static readonly LanguageTxt dataSelection = new LanguageTxt("Se imprimirán los siguientes datos:", "The following data will be printed:", "Folgende Daten werden gedruckt:", "Verranno stampati i seguenti dati:", "Les données suivantes seront imprimées :");

        public static readonly LanguageTxt showReportInCustomerView = new LanguageTxt("Mostrar también el informe en la vista del cliente", "Also display the report in the customer view", "Bericht zusätzlich in der Kundenansicht anzeigen", "Mostrare anche il rapporto nella vista cliente", "Afficher également le rapport dans la vue client");
        // Texts that only the copy in CustomUserControl/ReportPatientDialogLanguage.cs had (that copy is kept out of the build).
        public static readonly LanguageTxt patientData = new LanguageTxt("datos del paciente", "Patient Data", "Patientendaten", "Dati del paziente", "Données des patients");
        /// <summary>
        /// Pairs with patientData as the patient-worded counterpart of custromerName.
        /// </summary>
        public static readonly LanguageTxt patientName = new LanguageTxt("nombre del patiente", "Patient Name", "Patienten-Name", "Nome del paziente", "Nom du patient");
        public static readonly LanguageTxt save = new LanguageTxt("grabar", "Save", "Speichern", "Risparmiare", "Enregistrer");
    }
}
