/*
 * Bundles two text values and twelve read-only string collections into one object whose fields are
 * all readonly and are set once by the constructor. Callers build the collections, pass them in,
 * and later read the public fields directly. The object has no methods and shares no other state.
 */
using System.Collections.ObjectModel;

namespace smartALF.ALFSteps
{
    public class ResultData_Step5
    {
        #region FIELDS
        /// <summary>
        /// Kept as raw text; nothing here parses or validates it, so any format rules belong to the
        /// code that builds or reads this object.
        /// </summary>
        public readonly string PlayPattern_Binaural;
        public readonly string SignalDuration;

        /// <summary>
        /// The twelve collections are the full cross of Used/All, 15/25/35KU and expanded/reduced,
        /// declared here in 25, 35, 15 order.
        /// </summary>
        public readonly ReadOnlyCollection<string> UsedFrequencies_25KU_expanded;
        public readonly ReadOnlyCollection<string> UsedFrequencies_35KU_expanded;
        public readonly ReadOnlyCollection<string> UsedFrequencies_15KU_expanded;
        public readonly ReadOnlyCollection<string> UsedFrequencies_25KU_reduced;
        public readonly ReadOnlyCollection<string> UsedFrequencies_35KU_reduced;
        public readonly ReadOnlyCollection<string> UsedFrequencies_15KU_reduced;
        public readonly ReadOnlyCollection<string> AllFrequencies_25KU_expanded;
        public readonly ReadOnlyCollection<string> AllFrequencies_35KU_expanded;
        public readonly ReadOnlyCollection<string> AllFrequencies_15KU_expanded;
        public readonly ReadOnlyCollection<string> AllFrequencies_25KU_reduced;
        public readonly ReadOnlyCollection<string> AllFrequencies_35KU_reduced;
        public readonly ReadOnlyCollection<string> AllFrequencies_15KU_reduced;
        #endregion FIELDS

        #region CONSTRUCTOR
        /// <summary>
        /// Parameters run 15, 25, 35 per group and put signalDuration before playPattern_binaural,
        /// unlike the field order. All collection parameters share one type, so a swapped
        /// positional argument still compiles and silently lands in the wrong field.
        /// </summary>
        public ResultData_Step5(
            string signalDuration,
            string playPattern_binaural,
            ReadOnlyCollection<string> usedFrequencies_15KU_expanded,
            ReadOnlyCollection<string> usedFrequencies_25KU_expanded,
            ReadOnlyCollection<string> usedFrequencies_35KU_expanded,
            ReadOnlyCollection<string> usedFrequencies_15KU_reduced,
            ReadOnlyCollection<string> usedFrequencies_25KU_reduced,
            ReadOnlyCollection<string> usedFrequencies_35KU_reduced,
            ReadOnlyCollection<string> allFrequencies_15KU_expanded,
            ReadOnlyCollection<string> allFrequencies_25KU_expanded,
            ReadOnlyCollection<string> allFrequencies_35KU_expanded,
            ReadOnlyCollection<string> allFrequencies_15KU_reduced,
            ReadOnlyCollection<string> allFrequencies_25KU_reduced,
            ReadOnlyCollection<string> allFrequencies_35KU_reduced
            )
        {
            this.SignalDuration = signalDuration;
            this.PlayPattern_Binaural = playPattern_binaural;
            // References are stored as given, with no null check and no copy. A ReadOnlyCollection
            // wraps its list, so later changes to the caller's underlying list show through these
            // fields.
            this.UsedFrequencies_15KU_expanded = usedFrequencies_15KU_expanded;
            this.UsedFrequencies_25KU_expanded = usedFrequencies_25KU_expanded;
            this.UsedFrequencies_35KU_expanded = usedFrequencies_35KU_expanded;
            this.UsedFrequencies_15KU_reduced = usedFrequencies_15KU_reduced;
            this.UsedFrequencies_25KU_reduced = usedFrequencies_25KU_reduced;
            this.UsedFrequencies_35KU_reduced = usedFrequencies_35KU_reduced;
            this.AllFrequencies_15KU_expanded = allFrequencies_15KU_expanded;
            this.AllFrequencies_25KU_expanded = allFrequencies_25KU_expanded;
            this.AllFrequencies_35KU_expanded = allFrequencies_35KU_expanded;
            this.AllFrequencies_15KU_reduced = allFrequencies_15KU_reduced;
            this.AllFrequencies_25KU_reduced = allFrequencies_25KU_reduced;
            this.AllFrequencies_35KU_reduced = allFrequencies_35KU_reduced;
        }
        #endregion CONSTRUCTOR
    }
}
