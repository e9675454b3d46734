/*
 * Immutable pair of strings, ControlAudiobook and ControlLevel, set once through the constructor.
 */
namespace smartALF.AlfStepsOverlay
{
    public class ResultData_Step6
    {
        public readonly string ControlAudiobook, ControlLevel;

        public ResultData_Step6(string controlAudiobook, string controlLevel)
        {
            ControlAudiobook = controlAudiobook;
            ControlLevel = controlLevel;
        }
    }
}
