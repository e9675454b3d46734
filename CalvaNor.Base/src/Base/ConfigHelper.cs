/*
 * Holds the soundcard and debug-logging settings of ACAM5 in static state that is loaded once,
 * either from a configuration object passed to Init or from registry keys under
 * HKEY_LOCAL_MACHINE. Every public property, and both selection methods once their arguments pass,
 * call Init in throwing mode before reading the state. So the first access loads the registry
 * unless Init already received configuration data, and data passed after that point is rejected.
 * Init runs under a lock and marks the state as loaded only at the end of a successful path, so a
 * failed load is tried again on the next access. Select_Soundcard_1 and Select_Soundcard_2 can
 * narrow the candidate lists to one matching entry each, and they log failures instead of
 * throwing.
 */
using CalvaNor.Base;
using CalvaNor.ConfigData;
using CalvaNor.FaçadeHelper;

using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;

namespace CalvaNor.Base
{

    /// <summary>
    /// Provides the soundcard configuration of ACAM5.
    /// </summary>
    public static class ConfigHelper
    {
        // ReSharper disable once InconsistentNaming
        /// <summary>(optional) List of possible soundcards, "line-out-or-head-phones" variant (Lautsprecherausgang).</summary>
        private static readonly List<SoundcardData> _soundkarten_1 = new List<SoundcardData>();

        // ReSharper disable once InconsistentNaming
        /// <summary>(optional) List of possible soundcards, "headset" variant (Headsetausgang).</summary>
        private static readonly List<SoundcardData> _soundkarten_2 = new List<SoundcardData>();

        /// <summary>Lock for the initialisation.</summary>
        private static readonly object _initLock = new object();

        /// <summary>did we work in 2-card operation?</summary>
        private static bool _mitTwokartenBetrieb;

        /// <summary>How many soundcards are configured?</summary>
        private static int _anzahlSoundkarten;

        /// <summary>With debug logging?</summary>
        private static bool _mitDebugLogging;

        /// <summary>Debug level.</summary>
        private static int _debugLevel;

        /// <summary>
        /// Set to true only at the end of a successful Init path. While it is false, every getter
        /// and selection call runs Init again, so a failed registry load is retried on each access.
        /// </summary>
        private static bool _initialisiert = false;

        /// <summary>
        /// Set to true at the start of each Init attempt and switched to false only by the two
        /// configuration-data paths, so a registry load leaves it true.
        /// </summary>
        private static bool _using_CalvaNors;

        #region Public members

        /// <summary>Was the 2 cards operation used? (Twokartenbetrieb)</summary>
        public static bool With_2_Cards
        {
            get
            {
                // Each getter triggers lazy initialisation in throwing mode. A failed load
                // surfaces here as a wrapped exception rather than as a default value.
                Init(Enm_Ex.MitException);

                return _mitTwokartenBetrieb;
            }
        }

        /// <summary>Number of soundcards.</summary>
        /// <remarks>setting no. 1</remarks>
        public static int Number_of_Soundcards
        {
            get
            {
                Init(Enm_Ex.MitException);

                // Comes from configuration data as 1 or 2, or from SK_Soundcard_Anz in the
                // registry, where a missing value counts as 1.
                return _anzahlSoundkarten;
            }
        }

        /// <summary>List of possible soundcards of variant "line-out-or-head-phones" (Lautsprecherausgang), can be an empty list.</summary>
        public static SoundcardData[] Soundcards_1
        {
            get
            {
                Init(Enm_Ex.MitException);

                // Returns a copy, so callers cannot change the internal list. After a successful
                // Select_Soundcard_1 the copy holds only the selected entry.
                return _soundkarten_1.ToArray();
            }
        }

        /// <summary>List of possible soundcards of variant "headset" (Headsetausgang), can be an empty list.</summary>
        public static SoundcardData[] Soundcards_2
        {
            get
            {
                Init(Enm_Ex.MitException);

                // Filled only by the two-card configuration path or by the registry path. After a
                // one-card configuration it can be empty.
                return _soundkarten_2.ToArray();
            }
        }

        /// <summary>Soundkarte für die Operationen auswählen, jedoch nur wenn die gegebenen Parameter für mindestens eine der in den Soundkartenlisten enthaltenen Soundkarten sowohl namentlich, als auch was die ID angeht, mit den gegebenen korrespondieren. Andernfalls wird dies nur geloggt, dabei aber kein Fehler geworfen (der verantwortliche Entwickler kann jedoch im Log entsprechende Hinweise erhalten)</summary>
        /// <remarks>2019-03</remarks>
        /// <param name="soundkarte">Soundcard to select.</param>
        // ReSharper disable once InconsistentNaming
        public static void Select_Soundcard_1(SoundcardData soundkarte)
        {
            // Every failure is caught and only logged below, including the argument checks and a
            // failed Init, so the caller never learns whether the selection took effect.
            try
            {
                // Both Id and Name must be set. These exceptions serve only to carry a message
                // into the log via the catch block.
                if (soundkarte.Id == Guid.Empty)
                {
                    throw new ArgumentNullException("Soundcard Id");
                }
                if (string.IsNullOrEmpty(soundkarte.Name))
                {
                    throw new ArgumentNullException("Soundcard Name");
                }

                // Initialisation runs only after the arguments pass, so invalid arguments never
                // trigger a registry load from here.
                Init(Enm_Ex.MitException);

                // A match needs the same Id and a Name that is equal when case is ignored in the
                // invariant culture. For example, a stored "USB Audio" matches "usb audio" with
                // the same Id, but not with a different Id.
                var selected = _soundkarten_1
                    .Where(sk => sk.Id == soundkarte.Id && string.Equals(sk.Name, soundkarte.Name, StringComparison.InvariantCultureIgnoreCase))
                    .FirstOrDefault();

                // When the lookup result is reported as partially empty, the exception text lists
                // every candidate still in the list, so the log shows what could have been chosen.
                if (selected.IsPartiallyEmpty())
                {
                    var available_Soundcards_Log = string.Join(Environment.NewLine + "   ", _soundkarten_1.Select(sk => sk.Describe()) );
                    throw new Exception("No found soundcard suits the given arguments:" + Environment.NewLine + "   " + available_Soundcards_Log);
                }

                // The snapshot is taken before Clear so that the log below can still show all
                // former candidates.
                var tmpArr = _soundkarten_1.ToArray();

                // Narrows the list to the single selected entry. A later call with a different
                // card then finds no match among the one remaining entry and only logs an error.
                _soundkarten_1.Clear();
                _soundkarten_1.Add(selected);


                var all_Soundcards_Now_Log = string.Join(Environment.NewLine + "   ", tmpArr.Select(sk => sk.Describe()));
                SCLogger.Log("ConfigHelper.Select_Soundcard_1: It has been selected: " + selected.Describe() + Environment.NewLine + "   among:" + Environment.NewLine + "   " + all_Soundcards_Now_Log);
            }
            catch (Exception ex)
            {
                // The list stays unchanged when the exception was raised before Clear.
                SCLogger.Log(string.Format("ConfigHelper.Select_Soundcard_1 error (Name \"{0}\", Id {1}): {2}", soundkarte.Name, soundkarte.Id, ex.FullMessage_ForLog()));
            }
        }


        /// <summary>Soundkarte für die Operationen auswählen, jedoch nur wenn die gegebenen Parameter für mindestens eine der in den Soundkartenlisten enthaltenen Soundkarten sowohl namentlich, als auch was die ID angeht, mit den gegebenen korrespondieren. Andernfalls wird dies nur geloggt, dabei aber kein Fehler geworfen (der verantwortliche Entwickler kann jedoch im Log entsprechende Hinweise erhalten).</summary>
        /// <remarks>2019-03</remarks>
        /// <param name="soundkarte">Soundcard to select.</param>
        // ReSharper disable once InconsistentNaming
        public static void Select_Soundcard_2(SoundcardData soundkarte)
        {
            // Works like Select_Soundcard_1, but on the headset list, which is filled only in
            // two-card configuration or from the registry.
            try
            {
                if (soundkarte.Id == Guid.Empty)
                {
                    throw new ArgumentNullException("Soundcard Id");
                }
                if (string.IsNullOrEmpty(soundkarte.Name))
                {
                    throw new ArgumentNullException("Soundcard Name");
                }

                Init(Enm_Ex.MitException);

                var selected = _soundkarten_2
                    .Where(sk => sk.Id == soundkarte.Id && string.Equals(sk.Name, soundkarte.Name, StringComparison.InvariantCultureIgnoreCase))
                    .FirstOrDefault();

                if (selected.IsPartiallyEmpty())
                {
                    var available_Soundcards_Log = string.Join(Environment.NewLine + "   ", _soundkarten_2.Select(sk => sk.Describe()));
                    throw new Exception("Among the existing soundcards none suits the given arguments:" + Environment.NewLine + "   " + available_Soundcards_Log);
                }

                var tmpArr = _soundkarten_2.ToArray();

                _soundkarten_2.Clear();
                _soundkarten_2.Add(selected);


                var all_Soundcards_Now_Log = string.Join(Environment.NewLine + "   ", tmpArr.Select(sk => sk.Describe()));
                SCLogger.Log("ConfigHelper.Select_Soundcard_2: It has been selected: " + selected.Describe() + Environment.NewLine + "   among:" + Environment.NewLine + "   " + all_Soundcards_Now_Log);
            }
            catch (Exception ex)
            {
                SCLogger.Log(string.Format("ConfigHelper.Select_Soundcard_2 error (Name \"{0}\", Id {1}): {2}", soundkarte.Name, soundkarte.Id, ex.FullMessage_ForLog()));
            }
        }

        /// <summary>Were debug logging messages required?</summary>
        public static bool WithDebugLogging
        {
            get
            {
                Init(Enm_Ex.MitException);

                return _mitDebugLogging;
            }
        }

        /// <summary>Debug level.</summary>
        public static int DebugLevel
        {
            get
            {
                Init(Enm_Ex.MitException);

                return _debugLevel;
            }
        }

        /// <summary>Are the soundcard settings taken from the ACAM registry (true) or from configuration data given to Init (false)?</summary>
        public static bool Using_CalvaNors
        {
            get
            {
                // When no Init call came first, reading this property itself loads the registry,
                // and the result is then true.
                Init(Enm_Ex.MitException);

                return _using_CalvaNors;
            }
        }

        #endregion Public members

        /// <summary>Initialisierung der Statusvariablen: Laden der Konfiguration aus den übergebenen Daten oder aus den Registry-Schlüsseln von ACAM5.</summary>
        /// <param name="withException">With_Exception / OHNE_Exception</param>
        /// <param name="configurationData">data of ACAM5 required for operation on one or two soundcards (see class ConfigHelperData_OneSoundcard and class ConfigHelperData_TwoSoundcards); if null or of another type, the registry is used</param>
        /// <exception cref="Exception"></exception>
        public static bool Init(Enm_Ex withException, object configurationData = null)
        {
            try
            {
                // The check and the whole load run under the lock, so concurrent first calls load
                // the configuration only once, and later callers see the flag and return at once.
                lock (_initLock)
                {
                    if (_initialisiert)
                    {
                        // Configuration data arriving after initialisation is rejected rather than
                        // ignored. The outer catch turns this into false in the non-throwing mode,
                        // or into a wrapped exception in the throwing mode.
                        if (configurationData != null)
                        {
                            throw new InvalidOperationException("The call to ConfigHelper.Init with config data parameter (of type {0}) comes too late - initialization has already been done.".FormatWith(configurationData.GetType()));
                        }

                        // Calls without data succeed immediately once initialised.
                        return true;
                    }

                    _using_CalvaNors = true;



                    #region Initialisation via configurationData


                    // When the object is neither of the two supported types, only a log entry is
                    // written and both variables stay null, so control falls through to the
                    // registry section.
                    if (configurationData != null)         // independence from ACAM registry
                    {
                        ConfigHelperData_OneSoundcard? cid_OneSoundcard = null;

                        ConfigHelperData_TwoSoundcards? cid_TwoSoundcards = null;

                        if (configurationData is ConfigHelperData_OneSoundcard)
                        {
                            cid_OneSoundcard = (ConfigHelperData_OneSoundcard)configurationData;
                        }
                        else if (configurationData is ConfigHelperData_TwoSoundcards)
                        {
                            cid_TwoSoundcards = (ConfigHelperData_TwoSoundcards)configurationData;
                        }
                        else
                        {
                            SCLogger.Log("ConfigHelper.Init error: Config data have been given as a parameter, but their type {0} is not supported.".FormatWith(configurationData.GetType()));
                        }

                        if (cid_OneSoundcard != null)     // is thus not NULL
                        {
                            _mitTwokartenBetrieb = false;

                            _anzahlSoundkarten = 1;

                            // The candidates are appended without clearing the list first. When
                            // there are several, Select_Soundcard_1 can later narrow them to one.
                            _soundkarten_1.AddRange(cid_OneSoundcard.Value.Possible_First_Soundcards);

                            _mitDebugLogging = cid_OneSoundcard.Value.WithDebugLogging;

                            _debugLevel = cid_OneSoundcard.Value.DebugLogLevel;

                            _using_CalvaNors = false;

                            // The flag is set only after the list has been checked below, so a
                            // failed check leaves the class uninitialised.



                            var debug_Log = _mitDebugLogging
                                                ? "with debug messages up to level {0}".FormatWith(_debugLevel)
                                                : "without debug messages";

                            string data_Log;

                            // At least one first-card candidate is required on this path. The log
                            // text differs for a single entry and for several.
                            if (_soundkarten_1.Count < 1)
                            {
                                data_Log = "without soundcard,";

                                throw new ArgumentException("The configuration data for 1 soundcard don't contain its details.");
                            }
                            else if (_soundkarten_1.Count == 1)
                            {
                                data_Log = "with 1 soundcard " + _soundkarten_1[0].Describe() + ",";
                            }
                            else
                            {
                                try
                                {
                                    var soundkarten_1_Log = string.Join(Environment.NewLine + "   ", _soundkarten_1.Select(sk => sk.Describe()));

                                    data_Log = "with {0} possible soundcards:{1}   {2},".FormatWith(_soundkarten_1.Count, Environment.NewLine, soundkarten_1_Log);
                                }
                                catch (Exception)
                                {
                                    throw;
                                }
                            }

                            try
                            {
                                SCLogger.Log(
                                "ConfigHelper.Init finished - initialized with configuration data for 1 soundcard:" + Environment.NewLine
                                    + "   " + data_Log + Environment.NewLine
                                    + "   " + debug_Log + ".");
                            }
                            catch (Exception)
                            {
                                throw;
                            }

                            _initialisiert = true;

                            return true;
                        }
                        else if (cid_TwoSoundcards != null)     // is not NULL
                        {
                            // Unlike the one-card path, both lists are cleared before the
                            // candidates are added, and each list must end up with at least one
                            // entry.
                            _mitTwokartenBetrieb = true;

                            _anzahlSoundkarten = 2;

                            _soundkarten_1.Clear();
                            _soundkarten_2.Clear();
                            _soundkarten_1.AddRange(cid_TwoSoundcards.Value.Possible_First_Soundcards);

                            _soundkarten_2.AddRange(cid_TwoSoundcards.Value.Possible_Second_Soundcards);

                            _mitDebugLogging = cid_TwoSoundcards.Value.WithDebugLogging;

                            _debugLevel = cid_TwoSoundcards.Value.DebugLogLevel;

                            _using_CalvaNors = false;

                            // The flag is set only after both lists have been checked below, so a
                            // failed check leaves the class uninitialised.



                            var debug_Log = _mitDebugLogging
                                                ? "with debug messages up to level {0}".FormatWith(_debugLevel)
                                                : "without debug messages";

                            string data_1_Log;

                            if (_soundkarten_1.Count < 1)
                            {
                                data_1_Log = "without soundcard 1,";
                                throw new ArgumentException("The configuration data for 2 soundcards do not contain details for soundcard no. 1.");
                            }

                            if (_soundkarten_1.Count == 1)
                            {
                                data_1_Log = "with soundcard 1 " + _soundkarten_1[0].Describe() + ",";
                            }
                            else
                            {
                                var soundkarten_1_Log = string.Join(Environment.NewLine + "   ", _soundkarten_1.Select(sk => sk.Describe()));

                                data_1_Log = "with {0} possible soundcards 1:{1}   {2},".FormatWith(_soundkarten_1.Count, Environment.NewLine, soundkarten_1_Log);
                            }

                            string data_2_Log;

                            // The second list is checked only after the first one passed, so an
                            // empty first list is reported even when both are empty.
                            if (_soundkarten_2.Count < 1)
                            {
                                data_2_Log = "without soundcard 2,";
                                throw new ArgumentException("The configuration data for 2 soundcards do not contain details for soundcard 2.");
                            }

                            if (_soundkarten_2.Count == 1)
                            {
                                data_2_Log = "with one soundcard 2 " + _soundkarten_2[0].Describe() + ",";
                            }
                            else
                            {
                                var soundkarten_2_Log = string.Join(Environment.NewLine + "   ", _soundkarten_2.Select(sk => sk.Describe()));

                                data_2_Log = "with {0} possible soundcards 2:{1}   {2},".FormatWith(_soundkarten_2.Count, Environment.NewLine, soundkarten_2_Log);
                            }

                            SCLogger.Log(
                            "ConfigHelper.Init finished - initialized with configuration data for 2 soundcards:" + Environment.NewLine
                                + "   " + data_1_Log + Environment.NewLine
                                + "   " + data_2_Log + Environment.NewLine
                                + "   " + debug_Log);

                            _initialisiert = true;

                            return true;
                        }

                    }

                    #endregion Initialisation via configurationData




                    #region Initialisation via registry


                    // Create base-node to access ACAM5 registry settings
                    var ret = GetSubKey(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Solbevo\ACAM");

                    // The WOW6432Node path is tried first, then the native path. GetSubKey returns
                    // null both for a missing key and for an access error, so either case leads to
                    // the fallback.
                    if (ret == null)
                    {
                        ret = GetSubKey(Registry.LocalMachine, @"SOFTWARE\Solbevo\ACAM");
                    }

                    if (ret == null)
                    {
                        throw new Exception("Could not find ACAM node in registry with the required settings.");
                    }

                    // Create system-node to access predefined ACAM5 registry settings
                    var keySystem = GetSubKey(ret, "System");

                    // The System key holds the debug settings and Kalibrierungen\Soundkarte holds
                    // the soundcard settings. Both are required, and a missing one ends the load
                    // with an exception.
                    if (keySystem == null)
                    {
                        throw new Exception("Could not find System node in registry with required settings.");
                    }

                    // Create soundcard-node to access ACAM5 registry settings
                    var keySoundcard = GetSubKey(ret, @"Kalibrierungen\Soundkarte");

                    if (keySoundcard == null)
                    {
                        throw new Exception("Could not find Soundcard node in registy with required settings.");
                    }

                    // The values are cast to int, so a value stored with another registry type
                    // raises an exception that the outer catch reports. A missing Twokartenbetrieb
                    // counts as 1, which turns two-card mode on until the checks below possibly
                    // disable it.
                    _mitTwokartenBetrieb = (int)keySoundcard.GetValue("Twokartenbetrieb", 1) != 0;

                    _anzahlSoundkarten = (int)keySoundcard.GetValue("SK_Soundcard_Anz", 1);

                    {
                        // A missing GUID value falls back to the brace-wrapped text of Guid.Empty,
                        // which the Guid constructor accepts and the emptiness checks below
                        // reject. A malformed stored string makes the constructor throw.
                        var emptyString = "{" + Guid.Empty.ToString() + "}";
                        var s1 = (string)keySoundcard.GetValue("SK_1_GUID", emptyString);
                        var s2 = (string)keySoundcard.GetValue("SK_2_GUID", emptyString);

                        // Once the GUIDs parse, the registry path fills each list with exactly one
                        // entry, even for one-card operation, so _soundkarten_2[0] can be read
                        // below. A missing name value becomes null.
                        _soundkarten_1.Clear();
                        _soundkarten_2.Clear();
                        _soundkarten_1.Add(new SoundcardData(
                                                name: (string)keySoundcard.GetValue("SK_Soundcard1_Use", null),
                                                id: new Guid(s1)
                                            ));
                        _soundkarten_2.Add(new SoundcardData(
                                                name: (string)keySoundcard.GetValue("SK_Soundcard2_Use", null),
                                                id: new Guid(s2)
                                            ));
                    }

                    // The debug settings come from the System key. Missing values mean level 0
                    // with logging off.
                    _debugLevel = (int)keySystem.GetValue("Debug_Level", 0);

                    _mitDebugLogging = (int)keySystem.GetValue("Debug_On", 0) != 0;

                    // The flag is set only after the registry values have been checked, so a
                    // failed check below is reported again on every later call.



                    if (_anzahlSoundkarten < 1)
                    {
                        // Only the count and the first card are hard requirements. A count of 0 or
                        // below ends the load here, before the first card is checked.
                        throw new Exception("There is no soundcard configured (number of soundcards: {0}).".FormatWith(_anzahlSoundkarten));
                    }

                    if (_soundkarten_1[0].IsIdEmpty())
                    {
                        throw new Exception("Id of 1st soundcard is empty.");
                    }

                    if (_soundkarten_1[0].IsNameEmpty())
                    {
                        throw new Exception("Name of 1st soundcard is empty.");
                    }


                    // Problems with the second card never fail the load: each check only logs and
                    // falls back to one-card operation. For example, Twokartenbetrieb 1 with
                    // SK_Soundcard_Anz 1 leaves With_2_Cards false, while Number_of_Soundcards
                    // stays 1.
                    if (_mitTwokartenBetrieb)
                    {
                        if (_anzahlSoundkarten < 2)
                        {
                            SCLogger.Log("ConfigHelper.Init: eror: Although setting \"with 2 cards\" is enabled, only 1 soundcard is available (number of soundcards: {0}) - 2-cards-operation is disabled.".FormatWith(_anzahlSoundkarten));
                            _mitTwokartenBetrieb = false;
                        }

                        if (_soundkarten_2[0].IsIdEmpty())
                        {
                            SCLogger.Log("ConfigHelper.Init: error: Although setting \"with 2 cards\" is enabled, id of 2nd soundcard is invalid  - 2-cards-operation is disabled.");
                            _mitTwokartenBetrieb = false;
                        }

                        if (_soundkarten_2[0].IsNameEmpty())
                        {
                            SCLogger.Log("ConfigHelper.Init: error: Although setting \"with 2 cards\" is enabled, name of 2nd soundcard is invalid  - 2-cards-operation is disabled.");
                            _mitTwokartenBetrieb = false;
                        }
                    }


                    var twoCardsLog = _mitTwokartenBetrieb ? "with 2 soundcards" : "with only 1 soundcard";

                    var debugLog = _mitDebugLogging
                                                ? "with debug messages up to level {0}".FormatWith(_debugLevel)
                                                : "without debug messages";



                    // The summary includes the second card's registry values even when two-card
                    // operation is off.
                    SCLogger.Log(
                    "ConfigHelper.Init finished - used configuration data of ACAM5:{0}   {1} - number of soundcards: {2}{0}   1st soundcard: \"{3}\" {4}{0}   2nd soundcard: \"{5}\" {6}{0}   {7}"
                        .FormatWith(Environment.NewLine, twoCardsLog, _anzahlSoundkarten, _soundkarten_1[0].Name, _soundkarten_1[0].Id, _soundkarten_2[0].Name, _soundkarten_2[0].Id, debugLog));

                    _initialisiert = true;

                    return true;


                    #endregion Initialisation via registry


                }
            }
            catch (Exception ex)
            {
                SCLogger.Log("ConfigHelper.Init error: " + ex.FullMessage_ForLog());

                // In the non-throwing mode the caller receives only false and the details are in
                // the log. Because the flag was not set, the next call tries the whole load again.
                if (withException == Enm_Ex.MitException)
                {
                    throw new Exception("ConfigHelper.Init error: ", ex);
                }

                return false;
            }
        }

        /// <summary>
        /// Opens a subkey read-only, with rights to query values and enumerate subkeys. A null
        /// parent gives null, so lookups can be chained, and a missing subkey also comes back as
        /// null from OpenSubKey. Any exception, such as denied access, is logged and turned into
        /// null, so callers treat every failure as an absent key.
        /// </summary>
        private static RegistryKey GetSubKey(RegistryKey key, string path)
        {
            try
            {
                if (key == null)
                {
                    return null;
                }
                return key.OpenSubKey(path, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys);
            }
            catch (Exception e)
            {
                SCLogger.Log("ConfigHelper.GetSubKey error (for path \"" + path + "\"): " + e.FullMessage_ForLog());
                return null;
            }
        }

    }

}
