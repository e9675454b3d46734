/*
 * Button sets for a touch message box; OK alone is zero and so the default.
 */
namespace smartALF.Helpers
{

    public enum TouchMessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNo = 2,
        YesNoCancel = 3,
        YesCancel = 4
    }
}
