/*
 * Holds patient data and test options as process-wide public static fields, plus three frequency
 * lists that must be assigned before they are read. Frequencies is set through its own setter.
 * Anchor and available frequencies are set together by SetAnchorFrequencies, which requires every
 * anchor to appear among the available ones. Reading a list before it is set throws. After
 * storing, each setter raises an event; exceptions from handlers are logged, not rethrown. The
 * AreFrequenciesSet and AreAnchorFrequenciesSet properties let callers test the state before
 * reading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using static smartALF.Helpers.SmartAlfExtensions;
using smartALF.Hardware;
namespace smartALF.Helpers
{
    public static class Settings
    {
        public static string   patientName  = "";
        public static string   accessionNumber  = "";
        public static string   sex = "";
        public static string   age = "";
        /// <summary>
        /// With no initializer, side starts at the enum's default value of zero.
        /// </summary>
        public static Enm_Side side;
        public static bool    binauralAlternate = false;
        /// <summary>
        /// Parallel binaural mode starts on and alternate mode starts off.
        /// </summary>
        public static bool    binauralParallel = true;

        /// <summary>
        /// List of frequencies
        /// </summary>
        public static ReadOnlyCollection<string> Frequencies
        {
            get
            {
                try
                {
                    if (_frequencies == null)
                    {
                        // This exception ends up as the inner exception of the wrapper thrown in
                        // the catch below.
                        throw new InvalidOperationException("This property is called too early - the frequencies have not yet been defined.");
                    }

                    return _frequencies;
                }
                catch (Exception e)
                {
                    throw new Exception("Settings.get_Frequencies error: ", e);
                }
            }

            set
            {
                try
                {
                    // A value that fails HasContent is rejected with ArgumentNullException, which
                    // the outer catch wraps. The earlier value is kept.
                    if (!value.HasContent())
                    {
                        throw new ArgumentNullException("Frequencies");
                    }

                    _frequencies = value;

                    try
                    {
                        // The event fires only after _frequencies is stored, so handlers can
                        // already read Frequencies. The null check covers the case of no
                        // subscribers.
                        if (FrequenciesSet != null)
                        {
                            FrequenciesSet();
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing handler is only logged. The new value stays set and the setter
                        // does not throw.
                        ALFLogger.Log("Settings.set_Frequencies: Error in event: " + e.FullMessage_ForLog());
                    }

                }
                catch (Exception e)
                {
                    throw new Exception("Settings.set_Frequencies error: ", e);
                }
            }
        }

        public static bool AreFrequenciesSet { get { return _frequencies.HasContent(); } }
        public static event Action FrequenciesSet;

        private static ReadOnlyCollection<string> _frequencies = null;

        public static ReadOnlyCollection<string> AnchorFrequencies
        {
            get
            {
                try
                {
                    if (_anchorFrequencies == null)
                    {
                        throw new InvalidOperationException(
                            "This property is called too early - the anchor and available frequencies have not yet been defined (after selecting hearing aid).");
                    }

                    return _anchorFrequencies;
                }
                catch (Exception e)
                {
                    throw new Exception("Settings.get_AnchorFrequencies error: ", e);
                }
            }
        }

        public static ReadOnlyCollection<string> AvailableFrequencies
        {
            get
            {
                try
                {
                    if (_availableFrequencies == null)
                    {
                        throw new InvalidOperationException("This property is called too early - the anchor and available frequencies have not yet been defined (after selecting hearing aid).");
                    }

                    return _availableFrequencies;
                }
                catch (Exception e)
                {
                    throw new Exception("Settings.get_AvailableFrequencies error: ", e);
                }
            }
        }

        private static ReadOnlyCollection<string> _anchorFrequencies = null;
        private static ReadOnlyCollection<string> _availableFrequencies = null;

        /// <summary>
        /// Checks only the anchor list. After ResetAnchorFrequencies this is false, but
        /// AvailableFrequencies still returns the earlier list.
        /// </summary>
        public static bool AreAnchorFrequenciesSet { get { return _anchorFrequencies.HasContent(); } }
        public static event Action AnchorFrequenciesSet;


        /// <summary>
        /// Clears only the anchors and raises no event. The available frequencies stay as they
        /// were.
        /// </summary>
        public static void ResetAnchorFrequencies()
        {
            _anchorFrequencies = null;
        }

        /// <summary>
        /// Example: anchors {"500","1000"} with available {"250","500","1000","2000"} passes. An
        /// anchor "750" would be named in the ArgumentException, and nothing would be stored.
        /// </summary>
        public static void SetAnchorFrequencies(ReadOnlyCollection<string> anchorFrequencies, ReadOnlyCollection<string> tableData_availableFrequencies)
        {
            try
            {
                if (!anchorFrequencies.HasContent())
                {
                    throw new ArgumentNullException("anchor frequencies");
                }

                if (!tableData_availableFrequencies.HasContent())
                {
                    throw new ArgumentNullException("table data = available frequencies");
                }

                // Check whether all anchor frequencies are contained in list of available frequencies
                List<string> wrongAnchors = new List<string>();
                foreach (string f in anchorFrequencies)
                {
                    // Matching is by exact string, so "1000" and "1000.0" count as different
                    // frequencies.
                    if (!tableData_availableFrequencies.Contains(f))
                    {
                        wrongAnchors.Add(f);
                    }
                }
                if (wrongAnchors.HasContent())
                {
                    throw new ArgumentException("The following anchor frequencies (Hz) are not contained in list of available frequencies: " + string.Join("; ", wrongAnchors) +
                                                                "{0}   (All anchors: {1} - all available frequencies: {2}).".FormatWith(Environment.NewLine,
                                                                    string.Join("; ", anchorFrequencies),
                                                                    string.Join("; ", tableData_availableFrequencies))
                                                                );
                }

                // Both lists are assigned only after all checks pass, so a rejected call leaves
                // the previous lists in place.
                _anchorFrequencies = anchorFrequencies;
                _availableFrequencies = tableData_availableFrequencies;

                try
                {
                    if (AnchorFrequenciesSet != null)
                    {
                        // Raised after both lists are stored, so handlers can read
                        // AnchorFrequencies and AvailableFrequencies. A handler exception is only
                        // logged.
                        AnchorFrequenciesSet();
                    }
                }
                catch (Exception e)
                {
                    ALFLogger.Log("Settings.SetAnchorFrequencies: Error in event: " + e.FullMessage_ForLog());
                }
            }
            catch (Exception e)
            {
                // Validation errors reach the caller wrapped in this exception.
                throw new Exception("Settings.SetAnchorFrequencies error: ", e);
            }
        }
    }
}
