/*
 * Holds the labels for the patient report dialog, each with five translations. save is also the
 * caption of the Save button in ModifyAnchorDialog and ReportSettingsDialog, so changing its text
 * changes those buttons too.
 */
using smartALF.Helpers;

namespace smartALF.CustomUserControl
{
    public static class ReportPatientDialogLanguage
    {
        public static readonly LanguageTxt patientData       = new LanguageTxt("datos del paciente", "Patient Data", "Patientendaten", "Dati del paziente", "Données des patients");
        public static readonly LanguageTxt patientName       = new LanguageTxt("nombre del patiente", "Patient Name", "Patienten-Name", "Nome del paziente", "Nom du patient");
        public static readonly LanguageTxt accessionNumber   = new LanguageTxt("número del accesso", "Accession Number", "Zugangsnummer", "ID cliente", "Numéro d'accès");
        public static readonly LanguageTxt sex               = new LanguageTxt("sexo", "Sex", "Geschlecht", "Genere", "Sexe");
        public static readonly LanguageTxt age               = new LanguageTxt("edad", "Age", "Alter", "Età", "Vieux");
        public static readonly LanguageTxt print             = new LanguageTxt("imprimir", "Print", "Drucken", "Stampa", "Imprimer");
        /// <summary>
        /// Shared by other dialogs as their Save button caption.
        /// </summary>
        public static readonly LanguageTxt save              = new LanguageTxt("grabar", "Save", "Speichern", "Risparmiare", "Enregistrer");
    }
}
