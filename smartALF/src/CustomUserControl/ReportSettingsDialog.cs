/*
 * Edits the company and signature details kept in Properties.Settings.Default. The constructor
 * adds six rows, 0 to 5, each preset from one setting and given a fixed control name. The save
 * handler looks each control up by that name and copies its text back into the matching setting
 * before closing the dialog. The control names in the two methods must match exactly, or the save
 * step fails.
 */
using smartALF.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace smartALF.CustomUserControl
{
    public class ReportSettingsDialog : SettingsDialog
    {
        public ReportSettingsDialog()
        {
            Title = ReportSettingsDialogLanguage.title.GetText();

            // Passing null as the last argument goes with the save handler reading these controls
            // as TextBoxes. ModifyAnchorDialog passes a list of values and reads ComboBoxes
            // instead.
            BuildRow(ReportSettingsDialogLanguage.employeeName.GetText()  , Properties.Settings.Default.SignatureName  , 0, GridMain, "nameTb"          , Enm_ValueRestriction.None, null);
            BuildRow(ReportSettingsDialogLanguage.companyName.GetText()   , Properties.Settings.Default.CompanyName    , 1, GridMain, "companyNameTb"   , Enm_ValueRestriction.None, null);
            BuildRow(ReportSettingsDialogLanguage.companyAddress.GetText(), Properties.Settings.Default.CompanyAddress , 2, GridMain, "companyAddressTb", Enm_ValueRestriction.None, null);
            BuildRow(ReportSettingsDialogLanguage.companyPhone.GetText()  , Properties.Settings.Default.CompanyPhone   , 3, GridMain, "companyPhoneTb"  , Enm_ValueRestriction.None, null);
            BuildRow(ReportSettingsDialogLanguage.companyEmail.GetText()  , Properties.Settings.Default.CompanyEmail   , 4, GridMain, "companyEmailTb"  , Enm_ValueRestriction.None, null);
            // The "Internet address" label is bound to the CompanyWeb setting, under the name
            // "companyWebTb".
            BuildRow(ReportSettingsDialogLanguage.companyInternet.GetText(), Properties.Settings.Default.CompanyWeb      , 5, GridMain, "companyWebTb"    , Enm_ValueRestriction.None, null);

            // Row 6 sits directly under the six data rows.
            BuildButton(ReportPatientDialogLanguage.save.GetText(), BtnSave_Click, 6, GridMain);
        }

        /// <summary>
        /// The values are written to Properties.Settings.Default one at a time, in row order. If a
        /// lookup fails, the `as` cast gives null and the next Text read throws. Any settings
        /// assigned before that point keep their new values, and the dialog stays open.
        /// </summary>
        public void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            TextBox sNameBox            = GridMain.FindName("nameTb")           as TextBox;
            Properties.Settings.Default.SignatureName = sNameBox.Text;

            TextBox sCompanyNameBox     = GridMain.FindName("companyNameTb")    as TextBox;
            Properties.Settings.Default.CompanyName = sCompanyNameBox.Text;

            TextBox sCompanyAddressBox  = GridMain.FindName("companyAddressTb") as TextBox;
            Properties.Settings.Default.CompanyAddress = sCompanyAddressBox.Text;

            TextBox sCompanyPhoneBox    = GridMain.FindName("companyPhoneTb")   as TextBox;
            Properties.Settings.Default.CompanyPhone = sCompanyPhoneBox.Text;

            TextBox sCompanyEmailBox    = GridMain.FindName("companyEmailTb")   as TextBox;
            Properties.Settings.Default.CompanyEmail = sCompanyEmailBox.Text;

            TextBox sCompanyWebBox      = GridMain.FindName("companyWebTb")     as TextBox;
            Properties.Settings.Default.CompanyWeb = sCompanyWebBox.Text;

            // The dialog closes only after all six values have been assigned.
            Close();
        }
    }

    /// <summary>
    /// Holds the dialog title and row labels, in the same five-language order as the other language
    /// classes.
    /// </summary>
    public static class ReportSettingsDialogLanguage
    {
        public static readonly LanguageTxt title             = new LanguageTxt("ajustes de impresión"       , "Report Settings"          , "Berichtseinstellungen"               , "Impostazioni del rapporto"                 , "Paramètres de rapport");
        public static readonly LanguageTxt employeeName      = new LanguageTxt("nombre del empleado"        , "Employee Name"            , "Mitarbeitername"                     , "Nome del dipendente"                       , "Nom de l'employé");
        public static readonly LanguageTxt companyName       = new LanguageTxt("nombre de la empresa"       , "Company Name"             , "Firmenname"                          , "Nome della società"                        , "Nom de l'entreprise");
        public static readonly LanguageTxt companyAddress    = new LanguageTxt("dirección de la empresa"    , "Company Address"          , "Firmenadresse"                       , "Indirizzo della società"                   , "Adresse de l'entreprise");
        public static readonly LanguageTxt companyPhone      = new LanguageTxt("teléfono de la empresa"     , "Company Phone"            , "Firmen-Telefonnummer"                , "Numero di telefono della società"          , "Numéro de téléphone de l'entreprise");
        public static readonly LanguageTxt companyEmail      = new LanguageTxt("correo electrónico de la empresa", "Company Email"       , "Firmenemail"                         , "E-mail della società"                        , "E-mail de l'entreprise");
        public static readonly LanguageTxt companyInternet   = new LanguageTxt("dirección de internet de la empresa", "Company Internet Address", "Firmen-Internetadresse", "Indirizzo Internet della società"             , "Adresse Internet de l'entreprise");
    }
}
