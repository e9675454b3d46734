/*
 * Value struct of server settings: an automatic start flag and an integer index.
 */
namespace smartALF.CustomUserControl.SettingsPages
{
    public struct ServerSettingStruct
    {
        public bool automaticServerStart;
        public int validForDaysIndex;
    }
}
