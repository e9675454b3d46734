/*
 * Value struct pairing two integer language settings, one for customer and one for user.
 */
namespace smartALF.CustomUserControl.SettingsPages
{
    public struct LanguagSettingsStruct
    {
        public int customerLanguage;
        public int userLanguage;
    }
}
