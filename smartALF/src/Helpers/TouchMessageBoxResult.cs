/*
 * Touch message box results; None is zero, so a default value reads as None.
 */
namespace smartALF.Helpers
{
    public enum TouchMessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 3,
        No = 4,
    }
}
