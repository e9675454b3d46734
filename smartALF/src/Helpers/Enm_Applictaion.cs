/*
 * Application identifiers start at 1, so a default zero matches no member.
 */
namespace smartALF.Helpers
{
    public enum Enm_Applictaion
    {
        smartALF = 1,
        revoloud = 2
    }
}
