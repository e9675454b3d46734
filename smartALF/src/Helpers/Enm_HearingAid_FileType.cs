/*
 * Hearing aid file categories numbered 1 to 3; zero matches no member.
 */
namespace smartALF.Helpers
{
    public enum Enm_HearingAid_FileType
    {
        Currently_Downloaded = 1,
        Downloaded_InThePast = 2,
        Installed = 3
    }
}
