/*
 * Supplies the labels on the report settings page for employee and company details; these texts
 * are headings only, not stored values.
 */
using smartALF.Helpers;

namespace smartALF.CustomUserControl.SettingsPages;

public static class ReportSettingsLanguage
{
    /// <summary>
    /// All six fields are readonly. A new field added here needs all five translations in the
    /// shared order: Spanish, English, German, Italian, French.
    /// </summary>
    public static readonly LanguageTxt
        employeeName                      = new("nombre del empleado", "Employee Name", "Mitarbeitername",
            "Nome del dipendente", "Nom de l'employé"),
        companyName                       = new("nombre de la empresa", "Company Name", "Firmenname", "Nome della società",
            "Nom de l'entreprise"),
        companyAddress                    = new("dirección de la empresa", "Company Address", "Firmenadresse",
            "Indirizzo della società", "Adresse de l'entreprise"),
        companyPhone = new("teléfono de la empresa", "Company Phone", "Firmen-Telefonnummer",
            "Numero di telefono della società", "Numéro de téléphone de l'entreprise"),
        companyEmail                      = new("correo electrónico de la empresa", "Company Email", "Firmenemail",
            "E-mail della società", "E-mail de l'entreprise"),
        companyInternet = new("Página web de la empresa", "Company homepage", "Firmen-Homepage",
            "Homepage aziendale", "Page d’accueil de l’entreprise");
}
