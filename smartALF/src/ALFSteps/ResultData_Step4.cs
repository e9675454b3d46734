/*
 * Immutable result of step four: the signal duration as text plus six read-only lists of test
 * parts. There is one list for each pairing of 15, 25 or 35 KU with expanded or reduced.
 */
using System.Collections.ObjectModel;

namespace smartALF.ALFSteps
{
    public class ResultData_Step4
    {
        public readonly string SignalDuration;
        public readonly ReadOnlyCollection<ResultData_Step4_Part> MadeTests_15_KU_expanded;
        public readonly ReadOnlyCollection<ResultData_Step4_Part> MadeTests_25_KU_expanded;
        public readonly ReadOnlyCollection<ResultData_Step4_Part> MadeTests_35_KU_expanded;
        public readonly ReadOnlyCollection<ResultData_Step4_Part> MadeTests_15_KU_reduced;
        public readonly ReadOnlyCollection<ResultData_Step4_Part> MadeTests_25_KU_reduced;
        public readonly ReadOnlyCollection<ResultData_Step4_Part> MadeTests_35_KU_reduced;
        
        /// <summary>
        /// Stores every argument as given, without checks, so null lists stay null.
        /// </summary>
        public ResultData_Step4(string signalDuration,
            ReadOnlyCollection<ResultData_Step4_Part> madeTests_15_KU_expanded,
            ReadOnlyCollection<ResultData_Step4_Part> madeTests_25_KU_expanded,
            ReadOnlyCollection<ResultData_Step4_Part> madeTests_35_KU_expanded,
            ReadOnlyCollection<ResultData_Step4_Part> madeTests_15_KU_reduced,
            ReadOnlyCollection<ResultData_Step4_Part> madeTests_25_KU_reduced,
            ReadOnlyCollection<ResultData_Step4_Part> madeTests_35_KU_reduced)
        {
            this.SignalDuration = signalDuration;
            this.MadeTests_15_KU_expanded = madeTests_15_KU_expanded;
            this.MadeTests_25_KU_expanded = madeTests_25_KU_expanded;
            this.MadeTests_35_KU_expanded = madeTests_35_KU_expanded;
            this.MadeTests_15_KU_reduced = madeTests_15_KU_reduced;
            this.MadeTests_25_KU_reduced = madeTests_25_KU_reduced;
            this.MadeTests_35_KU_reduced = madeTests_35_KU_reduced;
        }
    }
}
