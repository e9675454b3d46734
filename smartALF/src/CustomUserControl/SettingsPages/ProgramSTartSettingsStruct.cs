/*
 * Value struct carrying a single integer settings field for program start.
 */
namespace smartALF.CustomUserControl.SettingsPages
{
    public struct ProgramSTartSettingsStruct
    {
        public int progamIndex;
    }
}
