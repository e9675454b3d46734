/*
 * Delegate type for handlers that receive the newly selected time string.
 */
namespace smartALF.ALFSteps
{
    public delegate void SelectedTimeStringChangedHandler(string newTimeString);
}
