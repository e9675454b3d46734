/*
 * Immutable record of one step four test part: its anchor frequency, the frequencies used and all
 * frequencies, all as strings, stored unchecked.
 */
using System.Collections.ObjectModel;

namespace smartALF.ALFSteps
{
    public class ResultData_Step4_Part
    {
        public readonly string AnchorFrequency;
        public readonly ReadOnlyCollection<string> UsedFrequencies;
        public readonly ReadOnlyCollection<string> AllFrequencies;
        public ResultData_Step4_Part(string anchorFrequency, ReadOnlyCollection<string> usedFrequencies, ReadOnlyCollection<string> allFrequencies)
        {
            this.AnchorFrequency = anchorFrequency;
            this.UsedFrequencies = usedFrequencies;
            this.AllFrequencies = allFrequencies;
        }
    }
}
