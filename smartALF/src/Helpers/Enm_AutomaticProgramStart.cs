/*
 * Program choices for automatic start; None is zero and therefore the default.
 */
namespace smartALF.Helpers
{
    public enum Enm_AutomaticProgramStart
    {
        None = 0,
        Revoloud = 1,
        smartALF = 2
    }
}
