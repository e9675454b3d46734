/*
 * Checkbox state enum numbered from 1, so a default zero matches neither member.
 */
namespace smartALF.Hardware
{
    public enum Enm_CheckBox

    {
        Checked = 1,
        NotChecked = 2,
    }
}
