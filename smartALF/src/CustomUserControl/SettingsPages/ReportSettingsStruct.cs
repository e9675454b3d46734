/*
 * Value struct of report settings: an employee string, five company text fields and a flag for
 * showing all frequencies. Strings default to null.
 */
namespace smartALF.CustomUserControl.SettingsPages
{
    public struct ReportSettingsStruct
    {
        public string employee;
        public string companyName;
        public string companyAdress;
        public string companyTelephone;
        public string companyMail;
        public string companyHomepage;
        public bool showAllFrequencies;
    }
}
