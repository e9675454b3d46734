/*
 * Value struct of two boolean display options; both default to false.
 */
namespace smartALF.CustomUserControl.SettingsPages
{
    public struct RevoloudSettingStruct
    {
        public bool showSymbols;

        public bool useIntegratedScale;
    }
}
