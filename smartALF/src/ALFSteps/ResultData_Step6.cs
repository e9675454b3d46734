/*
 * Bundles two read-only string collections, one of audiobooks and one of control levels, passed to
 * the constructor and kept in public fields.
 */
using smartALF;

using System.Collections.ObjectModel;
using System.Windows.Controls;


namespace smartALF.ALFSteps
{
    public class ResultData_Step6
    {
        public ReadOnlyCollection<string> ControlAudiobook;
        public ReadOnlyCollection<string> ControlLevel;

        /// <summary>
        /// Stores both references as given, with no copying or null checks, so a null argument
        /// leaves its field null.
        /// </summary>
        public ResultData_Step6(ReadOnlyCollection<string> audiobooks, ReadOnlyCollection<string> controlLevels)
        {
            ControlAudiobook = audiobooks;
            ControlLevel = controlLevels;
        }
    }
}
