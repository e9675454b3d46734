/*
 * Finds the machine's playback devices through one of three audio APIs (EarTrumpet first, then MM,
 * then the sound device API as the last fallback), keeps them in shared static lists, and picks a
 * first device and an optional second device by matching them against soundcards from
 * ConfigHelper. Initialize does this work, either directly or on a background thread through
 * BeginInit, and publishes its results under _deviceLock; the properties that expose devices throw
 * until the device list exists. Matching grades every configured soundcard against every device
 * with DeviceSearch and keeps the best grade. Afterwards AddETDevice and RemoveETDevice update the
 * list, and the other methods route volume, suspension and effects requests to the chosen devices
 * or report which slot a device holds.
 */
using CalvaNor.Base;
using CalvaNor.FaçadeHelper;
using CalvaNor.Hardware.ET;
using CalvaNor.Hardware.MM;
using CalvaNor.Hardware.SD;
using CalvaNor.Internal;
using CalvaNor.InnerFaçade;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace CalvaNor.Hardware
{
    public static class DeviceHelper
    {

        #region Constant.

        /// <summary>
        /// Grades of one soundcard/device comparison. GetBestSearchInstance compares them as plain
        /// numbers and takes the highest, so the numeric order matters. A matching Id always
        /// outranks any name-only match (9 and 10 against 4 and 5). Not_yet_searched is -1, which
        /// puts a search that was never run below Found_nothing.
        /// </summary>
        private enum Enm_SearchResult
        {
            Not_yet_searched = -1,
            Found_nothing = 0,
            Fitting_partially_part_of_name_equal = 4,
            Fitting_partially_name_equal = 5,
            Fitting_id_and_part_of_name_equal = 9,
            Fitting_fully = 10
        }

        /// <summary>
        /// Records which API supplied the device list. Initialize sets it, and
        /// Initialized_With_Error is set when any uncaught failure reaches its outer catch.
        /// </summary>
        public enum Enm_Status
        {
            Not_Yet_Initialized,
            Initialized_Using_EarTrumpet,
            Initialized_Using_MM,
            Initialized_Using_SD,
            Initialized_With_Error
        }

        #endregion
        #region Static Properties.

        /// <summary>
        /// Written without taking _deviceLock. Readers on other threads see it change during
        /// Initialize.
        /// </summary>
        private static Enm_Status _status = Enm_Status.Not_Yet_Initialized; 
        public static Enm_Status Status => _status;

        #endregion
        #region Static Variables.

        /// <summary>
        /// Guards _fullDevices, _devices and the four first/second references. The methods take it
        /// only around short reads and writes and release it before calling into device objects.
        /// </summary>
        private static readonly object _deviceLock = new object();
        /// <summary>
        /// Working list of all known devices with their API objects. Initialize creates it, and
        /// AddETDevice and RemoveETDevice change it later.
        /// </summary>
        private static List<FullDevice> _fullDevices = null;
        /// <summary>
        /// Plain Device copies built from _fullDevices in the same locked step. It stays null until
        /// Initialize has collected at least one device, which is what the getters test.
        /// </summary>
        private static List<Device> _devices = null;
        /// <summary>
        /// Throws until the device list exists. After that it works even if Initialize failed later
        /// while choosing the first device, because the lists are published before that search.
        /// </summary>
        public static ReadOnlyCollection<Device> Devices
        {
            get
            {
                lock (_deviceLock)
                {
                    if (_devices == null)
                    {
                        throw new InvalidOperationException("DeviceHelper.get_Devices error: This method was called to early - the device list has not yet been initialized.");
                    }
                    // ReadOnlyCollection wraps the list rather than copying it, so callers get a
                    // read-only view of _devices.
                    return new ReadOnlyCollection<Device>(_devices);
                }
            }
        }

        /// <summary>
        /// Chosen devices; each Full/plain pair is set and cleared together under the lock. A null
        /// second device means either no usable second soundcard was configured or RemoveETDevice
        /// cleared it.
        /// </summary>
        private static FullDevice _firstFullDevice = null;
        private static FullDevice _secondFullDevice = null;
        private static Device _firstDevice = null;
        private static Device _secondDevice = null;
        public static Device FirstDevice
        {
            get
            {
                lock (_deviceLock)
                {
                    if (_devices == null)
                    {
                        throw new InvalidOperationException("DeviceHelper.get_FirstDevice error: This method was called to early - the device list has not yet been initialized.");
                    }
                    // May be null after RemoveETDevice has cleared the first slot.
                    return _firstDevice;
                }
            }
        }

        public static Device SecondDevice
        {
            get
            {
                lock (_deviceLock)
                {
                    if (_devices == null)
                    {
                        throw new InvalidOperationException("DeviceHelper.get_SecondDevice error: This method was called to early - the device list has not yet been initialized.");
                    }
                    // Null when Soundcards_2 has no complete entry, even after a successful
                    // initialization.
                    return _secondDevice;
                }
            }
        }

        /// <summary>
        /// Set in Initialize's finally block, so it also becomes true when initialization failed;
        /// check Status to tell the two apart.
        /// </summary>
        private static bool _isInitializationFinished = false;
        public static bool IsInitializationFinished => _isInitializationFinished;

        /// <summary>
        /// One comparison between a configured soundcard (name and Id) and one found device.
        /// Construct it, call Search to fill in the grade, then pass a collection of these to
        /// GetBestSearchInstance.
        /// </summary>
        private class DeviceSearch
        {
            #region Instance variables.

            public readonly string SoundcardName;
            public readonly Guid SoundcardId;
            public readonly FullDevice Device;

            /// <summary>
            /// Remains Not_yet_searched until Search runs; GetBestSearchInstance reads it, so
            /// Search must be called first.
            /// </summary>
            private Enm_SearchResult _searchResult = Enm_SearchResult.Not_yet_searched;
            public Enm_SearchResult SearchResult
            {
                get
                {
                    return _searchResult;
                }
            }
            /// <summary>
            /// Numeric form of the grade, used by GetBestSearchInstance for Max and equality
            /// checks.
            /// </summary>
            public int SearchResult_AsNumber
            {
                get
                {
                    return (int)_searchResult;
                }
            }

            /// <summary>
            /// Length returned by StringExtensions.GetLength_OfCommonBeginning for the two names.
            /// It breaks ties between equal grades; -1 means Search has not run.
            /// </summary>
            private int _length_of_common_name_beginning = -1;
            public int Length_of_common_name_beginning
            {
                get
                {
                    return _length_of_common_name_beginning;
                }
            }

            #endregion
            /// <summary>
            /// Rejects a blank name, an empty Guid or a null device. The ArgumentNullException is
            /// wrapped in a plain Exception that carries the name and Id, so Initialize reports it
            /// as a failure of the device search.
            /// </summary>
            public DeviceSearch(string soundcardName, Guid soundcardId, FullDevice device)
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(soundcardName)) { throw new ArgumentNullException("Soundcard Name"); }
                    if (soundcardId == Guid.Empty) { throw new ArgumentNullException("Soundcard Id"); }
                    if (device == null) { throw new ArgumentNullException("Device"); }


                    this.SoundcardName = soundcardName;
                    this.SoundcardId = soundcardId;
                    this.Device = device;

                }
                catch (Exception exc)
                {
                    throw new Exception($"DeviceSearch.Constructor error (\"{soundcardName}\", {soundcardId}): ", exc);
                }
            }

            public void Search()
            {
                try
                {

                    // Computed before any branch, because both the grade and the later tie-break
                    // use it.
                    _length_of_common_name_beginning = StringExtensions.GetLength_OfCommonBeginning(this.SoundcardName, this.Device.Name, true);


                    // A matching Id decides the upper band. Within it, the names only decide
                    // between 10 and 9, so an equal Id grades at least 9 even when the names share
                    // no beginning at all.
                    if (this.SoundcardId == this.Device.Id)
                    {

                        // Full fit means one name is a complete prefix of the other. Example:
                        // soundcard "Speakers" and device "Speakers (USB)" with a common beginning
                        // of 8 equal Soundcard name length 8, giving Fitting_fully (10); a common
                        // beginning of 5 gives Fitting_id_and_part_of_name_equal (9).
                        if (this._length_of_common_name_beginning == this.SoundcardName.Length || this._length_of_common_name_beginning == this.Device.Name.Length)
                        {
                            this._searchResult = Enm_SearchResult.Fitting_fully;
                        }
                        else
                        {
                            this._searchResult = Enm_SearchResult.Fitting_id_and_part_of_name_equal;
                        }
                    }
                    else
                    {
                        // Without an Id match, a zero common beginning means there is no link at
                        // all, so this check must run before the prefix test below.
                        if (this._length_of_common_name_beginning < 1)
                        {
                            this._searchResult = Enm_SearchResult.Found_nothing;
                        }
                        else
                        {
                            // Same prefix rule as in the Id branch, but in the lower band: a
                            // complete prefix gives 5 and a partial one gives 4.
                            if (this._length_of_common_name_beginning == this.SoundcardName.Length || this._length_of_common_name_beginning == this.Device.Name.Length)
                            {
                                this._searchResult = Enm_SearchResult.Fitting_partially_name_equal;
                            }
                            else
                            {
                                this._searchResult = Enm_SearchResult.Fitting_partially_part_of_name_equal;
                            }
                        }
                    }

                }
                catch (Exception exc)
                {
                    throw new Exception($"DeviceSearch.Search error (\"{this.SoundcardName}\", {this.SoundcardId}): ", exc);
                }
            }

            #region Overrides.

            /// <summary>
            /// Used inside GetBestSearchInstance's log lines to list every candidate with its grade
            /// and common length.
            /// </summary>
            public override string ToString()
            {
                return $"\"{this.SoundcardName}\" {this.SoundcardId} -> {this._searchResult} (Length of common name beginning {this._length_of_common_name_beginning}) - with {this.Device}";
            }

            #endregion
            /// <summary>
            /// Picks the best graded search. Ties on the grade are broken by the longer common name
            /// beginning, and remaining ties by list order. List order is configured-soundcard
            /// order, then device order, so earlier config entries win ties. Returns null for a null
            /// or empty input, and when even the best search found nothing.
            /// </summary>
            public static DeviceSearch GetBestSearchInstance(IEnumerable<DeviceSearch> searchInstances, string description)
            {
                try
                {
                    // Null and empty inputs both return null after logging; Initialize turns that
                    // null into its "could not find device" exception.
                    if (searchInstances == null)
                    {
                        SCLogger.Log("DeviceSearch.GetBestSearchInstance (" + description + "):" +
                            Environment.NewLine + "   -> Found nothing, list of search instances is NULL.");
                        return null; 
                    }
                    if (searchInstances.HasElements() == false)
                    {
                        SCLogger.Log("DeviceSearch.GetBestSearchInstance (" + description + "):" +
                            Environment.NewLine + "   -> Found nothing, list of search instances is empty.");
                        return null;
                    }

                    // Built up front so that every exit path can log the full candidate list.
                    string all_searches = string.Join(Environment.NewLine + "   ", searchInstances);

                    // The highest grade among the non-null searches. If Search never ran, this
                    // would be -1 instead of 0 and would not trigger the Found_nothing exit below.
                    int number_of_best_search_result = searchInstances.Where((search) => { return (search != null); })
                                                                      .Select((search) => { return search.SearchResult_AsNumber; })
                                                                      .Max();
                    // Returns null only when the best grade is exactly Found_nothing; any positive
                    // grade, even 4, counts as a match.
                    if (number_of_best_search_result == (int)Enm_SearchResult.Found_nothing)
                    {
                        SCLogger.Log("DeviceSearch.GetBestSearchInstance (" + description + "):" +
                            Environment.NewLine + "   -> Found nothing, no search has found a device:" +
                            Environment.NewLine + "   " + all_searches);
                        return null;
                    }

                    // Keeps every search that reached the best grade, in the order of the input.
                    DeviceSearch[] most_important = searchInstances.Where((search) => { return (search.SearchResult_AsNumber == number_of_best_search_result); })
                                                                   .ToArray();

                    // A unique best grade wins outright, and the name length is not compared.
                    if (most_important.Length == 1)
                    {
                        SCLogger.Log($"DeviceSearch.GetBestSearchInstance ({description}):" +
                            Environment.NewLine + $"   -> Found without comparing name lengths:" +
                            Environment.NewLine + $"   {most_important[0]}." +
                            Environment.NewLine + $"   Selected from:" +
                            Environment.NewLine + $"   {all_searches}");
                        return most_important[0];
                    }

                    // Tie-break: among equal grades, the longer common name beginning wins.
                    // Example: two grade-5 searches with lengths 8 and 12 resolve to the one with
                    // 12.
                    int best_length_of_name_beginning = most_important.Select((suche) => { return suche.Length_of_common_name_beginning; })
                                                                      .Max();

                    // Can still contain several entries when both grade and length are equal.
                    DeviceSearch[] best = most_important.Where((suche) => { return (suche.Length_of_common_name_beginning == best_length_of_name_beginning); })
                                                        .ToArray();

                    if (best.Length == 1)
                    {
                        SCLogger.Log($"DeviceSearch.GetBestSearchInstance ({description}):" +
                            Environment.NewLine + $"   -> Found with comparing name lengths:" +
                            Environment.NewLine + $"   {best[0]}." +
                            Environment.NewLine + $"   Selected from:" +
                            Environment.NewLine + $"   {all_searches}");
                        return best[0];
                    }

                    // All remaining candidates are logged so that an ambiguous configuration is
                    // visible.
                    string results = string.Join<DeviceSearch>(Environment.NewLine + "   ", best);
                    SCLogger.Log("DeviceSearch.GetBestSearchInstance (" + description + "):" +
                        Environment.NewLine + "   : Select first of several equally good searches:" +
                        Environment.NewLine + "   " + results + "." +
                        Environment.NewLine + "   Selected from:" +
                        Environment.NewLine + "   " + all_searches);

                    // The first remaining entry wins, so input order decides the final tie.
                    return best[0];

                }
                catch (Exception exc)
                {
                    throw new Exception($"DeviceSearch.GetBestSearchInstance error: ", exc);
                }
            }
        }

        #endregion
        /// <summary>
        /// Starts Initialize on a thread-pool thread through the delegate's BeginInvoke and returns
        /// at once. Status and IsInitializationFinished report progress afterwards. The catch
        /// covers only failures to start the call, not errors thrown inside Initialize.
        /// </summary>
        public static void BeginInit()
        {
            try
            {

                SCLogger.Log("DeviceHelper.BeginInit");

                new Action(DeviceHelper.Initialize).BeginInvoke(null, null);

            }
            catch (Exception exc)
            {
                string message;
                message = "DeviceHelper.BeginInit error - will not be able to connect to audio apis EarTrumpet and MM: ";
                SCLogger.Log(message + exc.FullMessage_ForLog());
                throw new Exception(message, exc);
            }
        }


        #region Local device and device wrapper functions.

        #region Initialize.

        /// <summary>
        /// Gathers the devices, selects the first and second device, and in EarTrumpet mode also
        /// hands the selection to EarTrumpet and saves it to a file. Steps run in a fixed order:
        /// API fallback, publishing the lists, first device (mandatory), second device (optional),
        /// status check, forwarding to ET, log. Any exception that escapes sets
        /// Initialized_With_Error and is rethrown; the finally block always marks initialization as
        /// finished.
        /// </summary>
        public static void Initialize()
        {
            try
            {

                SCLogger.Log("DeviceHelper.Initialize - starting with EarTrumpetHelper ...");

                // Three states: null means not yet decided, and the guard after the EarTrumpet
                // block relies on every path setting it to true or false.
                bool? initialization_sucessful = null;

                // Shared by all three API blocks. Only one of them adds devices, because each
                // later block runs only if the earlier ones did not set a status.
                List<FullDevice> devices = new List<FullDevice>();

                #region Ear trumpet.

                try
                {

                    EarTrumpetHelper.Initialize();
                    // If EarTrumpet did not finish initializing, the code falls back to MM; an
                    // exception from it has the same effect through the catch below.
                    if(EarTrumpetHelper.IsInitializationFinished == false)
                    {
                        SCLogger.Log("DeviceHelper.Initialize: Initializing EarTrumpet devices failed - this api will not be available - try to initialize MM devices instead.");
                        initialization_sucessful = false;
                    }
                    else
                    {
                        EarTrumpetDeviceSet deviceSet = EarTrumpetHelper.DeviceSet;
                        ReadOnlyCollection<EarTrumpetDevice> et_devices = deviceSet.Devices;
                        // EarTrumpet counts as usable only if it reports at least one device; an
                        // empty set also falls back to MM.
                        if(et_devices.HasElements())
                        {
                            SCLogger.Log($"DeviceHelper.Initialize: Initializing EarTrumpet devices was successful - have {et_devices.Count} ear trumpet devices - use them and ignore MM devices:{Environment.NewLine}   {string.Join(Environment.NewLine + "   ", et_devices.Select((dev) => { return dev.DescribeShort(); }))}");
                            initialization_sucessful = true;
                            _status = Enm_Status.Initialized_Using_EarTrumpet;

                            foreach(EarTrumpetDevice et_device in et_devices)
                            {
                                if(et_device != null)
                                {
                                    // The last constructor argument is false for EarTrumpet and MM
                                    // devices and true only for sound-API devices.
                                    devices.Add(new FullDevice(et_device.Name, et_device.Id, et_device, false));
                                }
                            }
                        }
                        else
                        {
                            SCLogger.Log("DeviceHelper.Initialize: Initializing EarTrumpet devices failed - this api will not be available - try to initialize MM devices instead.");
                            initialization_sucessful = false;
                        }

                    }
                        
                }
                catch(Exception exc)
                {
                    SCLogger.Log("DeviceHelper.Initialize: Error while initializing EarTrumpet api - will use MM api instead: " + exc.FullMessage_ForLog());
                    initialization_sucessful = false;
                }


                #endregion
                #region MM.

                // Guards against a path through the EarTrumpet block that leaves the flag unset.
                if (initialization_sucessful == null) { throw new Exception("Internal error: It was not determined, if ear trumpet device initialization was successful."); }
                if (initialization_sucessful == false)
                {
                    try
                    {

                        MMHelper.Initialize();
                        MMDeviceSet deviceSet = MMHelper.MMDevices_or_NULL;

                        // A null set or an empty list leaves _status unchanged, so the sound
                        // device block below runs next.
                        if(deviceSet != null)
                        {
                            ReadOnlyCollection<MMDevice> mm_devices = deviceSet.MMDevices;
                            if (mm_devices.HasElements())
                            {
                                SCLogger.Log($"DeviceHelper.Initialize: Initializing MM devices was successful - have {mm_devices.Count} MM devices:{Environment.NewLine}   {string.Join(Environment.NewLine + "   ", mm_devices.Select((dev) => { return dev.DescribeShort(); }))}");
                                _status = Enm_Status.Initialized_Using_MM;

                                foreach (MMDevice mm_device in mm_devices)
                                {
                                    if (mm_device != null)
                                    {
                                        devices.Add(new FullDevice(mm_device.FriendlyName, mm_device.Id, mm_device, false));
                                    }
                                }

                            }
                        }

                    }
                    catch (Exception exc)
                    {
                        // An MM failure is only logged; the next block checks _status, not
                        // initialization_sucessful, to decide whether to try the last API.
                        SCLogger.Log("DeviceHelper.Initialize: Error while initializing MM api - will use sound device api instead: " + exc.FullMessage_ForLog());
                    }
                }

                #endregion
                #region Sound devices.

                // Last fallback. Unlike the other two blocks, a failure or an empty set here
                // throws, which ends the whole initialization with Initialized_With_Error.
                if(_status != Enm_Status.Initialized_Using_EarTrumpet && _status != Enm_Status.Initialized_Using_MM)
                {
                    try
                    {

                        SoundDeviceSet deviceSet = SoundDeviceHelper.Initialize();
                        if (deviceSet == null) { throw new Exception("No sound devices found."); }
                        ReadOnlyCollection<SoundDevice> sd_devices = deviceSet.SoundDevices;
                        if (sd_devices.HasElements())
                        {
                            SCLogger.Log($"DeviceHelper.Initialize: Initializing sound devices was successful - have {sd_devices.Count} devices:{Environment.NewLine}   {string.Join(Environment.NewLine + "...", sd_devices.Select((dev) => { return dev.DescribeShort(); }))}");
                            _status = Enm_Status.Initialized_Using_SD;

                            foreach (SoundDevice sd_device in sd_devices)
                            {
                                if (sd_device != null)
                                {
                                    devices.Add(new FullDevice(sd_device.Name, sd_device.Id, sd_device, true));
                                }
                            }
                        }
                        else { throw new Exception("No sound devices found."); }

                    }
                    catch (Exception exc)
                    {
                        throw new Exception("Initializing sound device api failed (after that of ear trumpet and MM api failed, too): ", exc);
                    }
                }

                #endregion

                #region Test result.

                // Safety net for the case where a status was set but every device entry was null
                // and skipped.
                if (devices.HasElements() == false)
                {
                    throw new Exception("Internal error: After all api initialization methods device list is still empty.");
                }


                // Both lists are published together so that readers of Devices never see one
                // without the other; from here on the Devices getter stops throwing.
                lock (_deviceLock)
                {
                    _fullDevices = devices;
                    _devices = _fullDevices.Select((dev) => { return new Device(dev.Name, dev.Id, true);}).ToList();
                }

                #endregion

                #region First device.

                try
                {
                    // Soundcard entries for which IsPartiallyEmpty is true are dropped before
                    // searching, which keeps DeviceSearch's constructor checks from throwing on
                    // them.
                    SoundcardData[] all_soundcards_1 = ConfigHelper.Soundcards_1.Where((sk) => { return (sk.IsPartiallyEmpty() == false); })
                                                                                .ToArray();

                    // Cross product: each soundcard is compared with each device. For example, 2
                    // configured soundcards and 3 devices give 6 searches, and their order
                    // (soundcard first, then device) is the final tie-break order.
                    List<DeviceSearch> searches = new List<DeviceSearch>();
                    foreach (SoundcardData soundcard in all_soundcards_1)
                    {
                        foreach (FullDevice device in devices)
                        {
                            searches.Add(new DeviceSearch(soundcard.Name, soundcard.Id, device));
                        }
                    }

                    // Every search must be graded before GetBestSearchInstance reads the grades.
                    foreach(DeviceSearch search in searches)
                    {
                        search.Search();
                    }

                    DeviceSearch best_search = DeviceSearch.GetBestSearchInstance(searches, "for first device");
                    // The first device is mandatory: no match fails the whole initialization,
                    // although the lists published above stay available.
                    if (best_search == null) { throw new Exception("Could not find device for 1st soundcard - no successful search was returned."); }
                    if (best_search.Device == null) { throw new Exception("Internal error: Could not find device for 1st soundcard, because successful search did not contain a device."); }

                    lock (_deviceLock)
                    {
                        _firstFullDevice = best_search.Device;
                        _firstDevice = new Device(_firstFullDevice.Name, _firstFullDevice.Id, true); 
                    }
                }
                catch (Exception exc)
                {
                    throw new Exception("Error while searching for first device: ", exc);
                }

                #endregion
                #region Second device.

                try
                {
                    SoundcardData[] all_soundcards_2 = ConfigHelper.Soundcards_2.Where((sk) => { return (sk.IsPartiallyEmpty() == false); })
                                                                                .ToArray();
                    // The second device is optional: with no complete Soundcards_2 entry the
                    // second references stay null and nothing is thrown.
                    if (all_soundcards_2.HasElements())
                    {
                        List<DeviceSearch> searches = new List<DeviceSearch>();
                        foreach (SoundcardData soundcard in all_soundcards_2)
                        {
                            foreach (FullDevice device in devices)
                            {
                                searches.Add(new DeviceSearch(soundcard.Name, soundcard.Id, device));
                            }
                        }

                        foreach (DeviceSearch search in searches)
                        {
                            search.Search();
                        }

                        // Searched independently of the first device, so both slots can end up
                        // with the same device.
                        DeviceSearch best_search = DeviceSearch.GetBestSearchInstance(searches, "for second device");
                        if (best_search == null) { throw new Exception("Could not find device for 2nd soundcard - no successful search was returned."); }
                        if (best_search.Device == null) { throw new Exception("Internal error: Could not find device for 2nd soundcard, because successful search did not contain a device."); }

                        lock (_deviceLock)
                        {
                            _secondFullDevice = best_search.Device;
                            _secondDevice = new Device(_secondFullDevice.Name, _secondFullDevice.Id, true);
                        } 
                    }
                }
                catch (Exception exc)
                {
                    throw new Exception("Error while searching for second device: ", exc);
                }

                #endregion
                #region Check state.

                // Only the four terminal states may pass; Not_yet_initialized here would mean no
                // API block set a status.
                if (_status != Enm_Status.Initialized_Using_SD && _status != Enm_Status.Initialized_Using_MM && _status != Enm_Status.Initialized_Using_EarTrumpet && _status != Enm_Status.Initialized_With_Error)
                {
                    throw new Exception($"Processing in this method was wrong - no valid initialization state was found (current state: {_status}).");
                }

                #endregion
                #region Forward devices to ET before activating them.

                try
                {

                    // Forwarding happens only when EarTrumpet supplied the devices; MM and
                    // sound-API modes skip the rest of this region.
                    if (_status == Enm_Status.Initialized_Using_EarTrumpet)
                    {

                        // The public getters are used here; they take _deviceLock again and throw
                        // if the list were still missing.
                        Device first_device = FirstDevice;
                        Device second_device = SecondDevice;

                        List<ETDevice> selected_devices = new List<ETDevice>();
                        if(first_device != null)
                        {
                            ETDevice new_device = new ETDevice(first_device.Name, first_device.Id);
                            if(new_device != null)
                            {
                                selected_devices.Add(new_device);
                            }
                        }
                        if (second_device != null)
                        {
                            ETDevice new_device = new ETDevice(second_device.Name, second_device.Id);
                            if (new_device != null)
                            {
                                selected_devices.Add(new_device);
                            }
                        }

                        if (selected_devices.HasElements())
                        {

                            OpLock oplock = null;
                            try
                            {

                                // The OpLock of type Change_Default_Playback is held only while
                                // SetSelectedDevices runs (timeout one minute); the finally
                                // releases it even when that call throws.
                                oplock = OpLockCoordinator.StartLock(Enm_OpLock_Type.Change_Default_Playback, "Set ET devices and initialize windows standard device");
                                EarTrumpetHelper.DeviceSet.SetSelectedDevices(selected_devices.ToArray(), true, TimeSpan.FromMinutes(1));

                            }
                            finally
                            {
                                if (oplock != null) OpLockCoordinator.EndLock(oplock);
                            }


                            #region Saving devices to be set when process restarts.

                            // Saving is best effort: an error is only logged and does not fail the
                            // initialization.
                            try
                            {

                                // One file per process name under SETTINGS_ROOT_PATH\Soundcards,
                                // overwritten on each run.
                                string soundcard_path = Path.Combine(FolderHelper.SETTINGS_ROOT_PATH, "Soundcards", Process.GetCurrentProcess().ProcessName + ".dat");

                                var soundcard_folder = Path.GetDirectoryName(soundcard_path);
                                if (Directory.Exists(soundcard_folder) == false)
                                {
                                    Directory.CreateDirectory(soundcard_folder);
                                }

                                // Two lines per device, name then Guid in its default format, so
                                // two devices give four lines: name1, id1, name2, id2.
                                string text = string.Join(Environment.NewLine, selected_devices.Select((dev) => { return dev.Name + Environment.NewLine + dev.Id.ToString(); }));
                                File.WriteAllText(soundcard_path, text);
                            }
                            catch(Exception exc)
                            {
                                SCLogger.Log("DeviceWrapperSet.Constructor: Error while saving soundcard data: " + exc.FullMessage_ForLog());
                            }

                            #endregion

                        }

                    }
                }
                catch (Exception exc)
                {
                    throw new Exception("Error forwarding the selected sound devices to ET: ", exc);
                }

                #endregion

                #region Final success message.

                // Only a log message; any failure while building it is logged and does not affect
                // the result.
                try
                {
                    // Every device that is in neither slot is listed as "other".
                    FullDevice[] remaining_full_devices = _fullDevices.Where((dev) => { return dev != _firstFullDevice && dev != _secondFullDevice; })
                                                                      .ToArray() ?? new FullDevice[0];
                    SCLogger.Log("DeviceHelper.Initialize finished successfully:" +
                            Environment.NewLine + "   First device: " + (_firstFullDevice == null ? "NULL device" : _firstFullDevice.Describe()) +
                            Environment.NewLine + "   Second device: " + (_secondFullDevice == null ? "NULL device" : _secondFullDevice.Describe()) +
                            Environment.NewLine + "   Other found devices:" +
                            Environment.NewLine + "   " + string.Join(Environment.NewLine + "   ", remaining_full_devices.Select((dev) => { return dev.Describe(); })));
                }
                catch (Exception exc)
                {
                    SCLogger.Log("DeviceHelper.Initialize: Error creating final success error message: " + exc.FullMessage_ForLog());
                }

                #endregion

            }
            catch(Exception exc)
            {
                // Whatever failed above, the status ends as an error, and the exception is still
                // rethrown to the caller (or to the BeginInvoke thread).
                _status = Enm_Status.Initialized_With_Error;

                string message;
                message = "DeviceHelper.Initialize error - will not be able to connect to any audio api: ";
                SCLogger.Log(message + exc.FullMessage_ForLog());
                throw new Exception(message, exc);
            }
            finally
            {
                _isInitializationFinished = true;
            }
        }

        #endregion
        #region Add or remove EarTrumpet devices that will be forwared to this class by EarTrumpet.

        /// <summary>
        /// Adds a device reported through EarTrumpet if its Id is not yet known and tells the
        /// façade about it. The new device never fills the first or second slot here, so it is
        /// announced as None_so_far. Errors are logged, not thrown.
        /// </summary>
        public static void AddETDevice(EarTrumpetDevice device)
        {
            try
            {

                #region Check params.

                if(device == null) { throw new ArgumentNullException(nameof(device)); }

                #endregion

                FullDevice firstCheckedDevice;
                lock (_deviceLock)
                {
                    // Matches on Id only; an existing entry with the same Id makes the call a
                    // no-op.
                    firstCheckedDevice = _fullDevices.Where((dev) => { return dev.Id == device.Id; }).FirstOrDefault();
                }
                if (firstCheckedDevice != null)
                {
                    SCLogger.Log("DeviceHelper.AddETDevice (" + device.Describe() + "): Found corresponding device and do nothing: " + firstCheckedDevice.Describe() + ".");
                    return;
                }


                // Built outside the lock; the lock is taken again only for the append.
                FullDevice et_device = new FullDevice(device.Name, device.Id, device, false);
                lock (_deviceLock)
                {
                    _fullDevices.Add(et_device);
                }

                SCLogger.Log("DeviceHelper.AddETDevice: Added new device " + et_device.Describe() + ".");

                FaçadeNotifier.Soundcard_WasAddedOrRemoved(true, et_device.Name, et_device.Id, Enm_Soundcard_Type.None_so_far);


            }
            catch (Exception exc)
            {
                SCLogger.Log("DeviceHelper.AddETDevice error (" + (device == null ? "NULL device" : device.Describe()) + "): " + exc.FullMessage_ForLog());
            }
        }

        /// <summary>
        /// Drops a device by Id, clears any slot that held it, logs an alert for a lost slot and
        /// notifies the façade. Unknown Ids are logged and ignored, and errors are logged, not
        /// thrown.
        /// </summary>
        public static void RemoveETDevice(EarTrumpetDevice device)
        {
            try
            {

                #region Check params.

                if (device == null) { throw new ArgumentNullException(nameof(device)); }

                #endregion

                FullDevice firstCheckedDevice;
                lock (_deviceLock)
                {
                    firstCheckedDevice = _fullDevices.Where((dev) => { return dev.Id == device.Id; }).FirstOrDefault();
                }
                if (firstCheckedDevice == null)
                {
                    SCLogger.Log("DeviceHelper.RemoveETDevice (" + device.Describe() + "): Have no device with this ID - do nothing.");
                    return;
                }

                lock (_deviceLock)
                {
                    if (_fullDevices.Contains(firstCheckedDevice))
                    {
                        _fullDevices.Remove(firstCheckedDevice);
                    }
                }


                #region Inform GUI about soundcard that is removed (and therefore can not any more be controlled here ..

                // The slots are checked independently, because one device can fill both the first
                // and the second slot.
                bool is_first_device = false;
                bool is_second_device = false;
                string error_info_first = null;
                string error_info_second = null;

                lock(_deviceLock)
                {
                    // Both the Full and the plain reference are cleared, so FirstDevice,
                    // TestSoundcardNumber and GetSoundcardType all report the slot as empty from
                    // now on.
                    if (_firstFullDevice != null && _firstFullDevice.Id == device.Id)
                    {
                        error_info_first = _firstFullDevice.Describe();
                        _firstFullDevice = null;
                        _firstDevice = null;
                        is_first_device = true;
                    }

                    if (_secondFullDevice != null && _secondFullDevice.Id == device.Id)
                    {
                        error_info_second = _secondFullDevice.Describe();
                        _secondFullDevice = null;
                        _secondDevice = null;
                        is_second_device = true;
                    }
                }


                if (is_first_device || is_second_device)
                {
                    string first_or_second;
                    if (is_first_device)
                    {
                        if (is_second_device)
                        {
                            first_or_second = "first and second"; 
                        }
                        else
                        {
                            first_or_second = "first";
                        }
                    }
                    else
                    {
                        first_or_second = "second";
                    }


                    // Joins only the non-blank descriptions, so a device that held one slot
                    // produces one line.
                    string information = string.Join(Environment.NewLine + "   ", new string[] { error_info_first, error_info_second }.Where((str) => { return string.IsNullOrWhiteSpace(str) == false; }));
                    SCLogger.Log($"DeviceHelper.RemoveETDevice ERROR ALERT: {first_or_second} soundcard that is handled by CalvaNor HAS BEEN REMOVED and will no longer be managed by CalvaNor:{Environment.NewLine}   {information}");
                }

                #endregion

                // Uses the entry found in the list for name and Id. If the device held both slots,
                // First is reported.
                FaçadeNotifier.Soundcard_WasAddedOrRemoved(false, firstCheckedDevice.Name, firstCheckedDevice.Id,
                    (is_first_device ? Enm_Soundcard_Type.First : (is_second_device ? Enm_Soundcard_Type.Second : Enm_Soundcard_Type.None_so_far)));

            }
            catch (Exception exc)
            {
                SCLogger.Log("DeviceHelper.RemoveETDevice error (" + (device == null ? "NULL device" : device.Describe()) + "): " + exc.FullMessage_ForLog());
            }
        }

        #endregion
        #region SetVolume.

        /// <summary>
        /// Forwards a volume change to the matching FullDevice, which does the actual work. Errors,
        /// including an unknown device and whatever RequireLock throws, are logged and not
        /// rethrown.
        /// </summary>
        public static void SetVolume(Device device, Enm_VolumeType volumeType, float volumePercent, 
            List<IChange> changes, bool callIsForFinishing, int soundcardNumber, ReadOnlyCollection<IChange> changesToReset = null)
        {
            try
            {

                #region Check params.

                if(device == null) { throw new ArgumentNullException(nameof(device)); }
                // OpLockCoordinator.RequireLock is called with the two lock types before any
                // device is touched.
                OpLockCoordinator.RequireLock(new[] { Enm_OpLock_Type.Soundcard_Change_Params, Enm_OpLock_Type.Use_Standard_NObservers }, "DeviceHelper.SetVolume");

                FullDevice firstCheckedDevice;
                lock (_deviceLock)
                {
                    // Unlike AddETDevice and RemoveETDevice, both Id and name must match; names
                    // compare case-insensitively with invariant culture.
                    firstCheckedDevice = _fullDevices.Where((dev) => { return (dev.Id == device.Id && String.Equals(dev.Name, device.Name, StringComparison.InvariantCultureIgnoreCase)); }).FirstOrDefault();
                    if (firstCheckedDevice == null)
                    {
                        throw new Exception("Given device ís unknown - existing devices:" + Environment.NewLine + "   " + string.Join(Environment.NewLine + "   ", _fullDevices.Select((dev) => { return dev.Describe(); })));
                    }
                }

                #endregion

                // Called outside _deviceLock, so a slow device call does not block other readers
                // of the lists.
                firstCheckedDevice.SetVolume(volumeType, volumePercent, changes, callIsForFinishing, soundcardNumber, changesToReset);

            }
            catch (Exception exc)
            {
                SCLogger.Log(string.Format("DeviceHelper.SetVolume error ({0}, soundcard no. {1} -> {2}): {3}", 
                    (device == null ? "NULL device" : device.Describe()), soundcardNumber, SoundcardBaseHelper.Describe(volumeType, volumePercent), 
                    exc.FullMessage_ForLog()));
            }
        }

        #endregion
        #region Suspending standard device change listening.

        public static void Suspend_Handling_StandardDeviceChangeEvents(bool shallSuspend)
        {
            try
            {
                // Forwarding depends on EarTrumpetHelper's own finished flag, not on _status, so
                // it depends only on whether that helper finished initializing.
                if (EarTrumpetHelper.IsInitializationFinished)
                {
                    SCLogger.Log("DeviceHelper.Suspend_Handling_StandardDeviceChangeEvents: Initialized with EarTrumpet api - forward command ...");

                    EarTrumpetHelper.DeviceSet.Suspend_Handling_StandardDeviceChangeEvents(shallSuspend);
                }
                else
                {
                    SCLogger.Log("DeviceHelper.Suspend_Handling_StandardDeviceChangeEvents: Not initialized with EarTrumpet api - command ignored.");
                }
            }
            catch (Exception exc)
            {
                SCLogger.Log("DeviceHelper.Suspend_Handling_StandardDeviceChangeEvents error (" + (shallSuspend ? "suspend" : "re-enable") + "): " + exc.FullMessage_ForLog());
            }
        }

        #endregion
        #region Suspending / re-enabling volume supervision.

        public static void SuspendVolumeSupervision(bool shallSuspend)
        {
            try
            {

                // The references are copied under the lock and used outside it, so a concurrent
                // RemoveETDevice cannot null them between the check and the call.
                FullDevice first_device;
                FullDevice second_device;
                lock (_deviceLock)
                {
                    first_device = _firstFullDevice;
                    second_device = _secondFullDevice;
                }

                if(first_device != null)
                {
                    first_device.SuspendVolumeSupervision(shallSuspend);
                }
                if (second_device != null)
                {
                    second_device.SuspendVolumeSupervision(shallSuspend);
                }

            }
            catch (Exception exc)
            {
                SCLogger.Log("DeviceHelper.SuspendVolumeSupervision error (" + (shallSuspend ? "suspend" : "re-enable") + "): " + exc.FullMessage_ForLog());
            }
        }

        #endregion
        #region Suspending / re-enabling effects.

        public static void SuspendEffects(bool shallSuspend)
        {
        }

        #endregion
        #region Effects handling.

        /// <summary>
        /// Returns zero, one or two entries, first slot before second, built from whatever the
        /// slots hold at call time. On error it returns an empty array.
        /// </summary>
        public static EffectsSoundcard[] GetSoundcardsForEffects()
        {
            try
            {

                List<EffectsSoundcard> soundcards = new List<EffectsSoundcard>();

                lock (_deviceLock)
                {

                    if (_firstFullDevice != null)
                    {
                        soundcards.Add(new EffectsSoundcard(_firstFullDevice.Name, _firstFullDevice.Id));
                    }

                    if (_secondFullDevice != null)
                    {
                        soundcards.Add(new EffectsSoundcard(_secondFullDevice.Name, _secondFullDevice.Id));
                    }

                }

                return soundcards.ToArray();

            }
            catch (Exception exc)
            {
                SCLogger.Log("DeviceHelper.GetSoundcardsForEffects error - effects will not be controlled:" + Environment.NewLine + "   " + exc.FullMessage_ForLog());
                return new EffectsSoundcard[0];
            }
        }

        #endregion
        #region Last attributes.

        /// <summary>
        /// Checks a slot number against the current slots. Example: 1 with a filled first slot
        /// gives Success and null text; 2 with an empty second slot gives the removed-by-Windows
        /// result; 3 gives SoundcardNumber_Is_Not_1_or_2. An empty slot also covers a second device
        /// that was never configured.
        /// </summary>
        public static Enm_SC_Result TestSoundcardNumber(int soundcardNumber, out string text)
        {
            try
            {
                lock (_deviceLock)
                {

                    if (soundcardNumber == 1)
                    {
                        if (_firstFullDevice == null)
                        {
                            text = "First soundcard does not any more exist in windows.";
                            return Enm_SC_Result.Soundcard_Device_May_Have_Been_Removed_By_Windows;
                        }
                        else
                        {
                            text = null;
                            return Enm_SC_Result.Success;
                        }
                    }
                    else if (soundcardNumber == 2)
                    {
                        if (_secondFullDevice == null)
                        {
                            text = "Second soundcard does not any more exist in windows.";
                            return Enm_SC_Result.Soundcard_2_Device_May_Have_Been_Removed_By_Windows;
                        }
                        else
                        {
                            text = null;
                            return Enm_SC_Result.Success;
                        }
                    }
                    else
                    {
                        text = $"Given soundcard number {soundcardNumber} is invalid.";
                        return Enm_SC_Result.SoundcardNumber_Is_Not_1_or_2;
                    }

                }
            }
            catch (Exception exc)
            {
                throw new Exception($"DeviceHelper.TestSoundcardNumber (no. {soundcardNumber}) - error while testing: ", exc);
            }
        }


        /// <summary>
        /// Maps a device Id to its slot. The first slot is checked first, so a device filling both
        /// slots reports First, and an Id in neither slot gives None_so_far.
        /// </summary>
        public static Enm_Soundcard_Type GetSoundcardType(Guid deviceId)
        {
            try
            {


                lock (_deviceLock)
                {
                    if (_firstFullDevice != null && _firstFullDevice.Id == deviceId)
                    {
                        return Enm_Soundcard_Type.First;
                    }

                    if (_secondFullDevice != null && _secondFullDevice.Id == deviceId)
                    {
                        return Enm_Soundcard_Type.Second;
                    }
                }

                return Enm_Soundcard_Type.None_so_far;

            }
            catch (Exception exc)
            {
                SCLogger.Log($"DeviceWrapperSet.GetSoundcardType error - will return {Enm_Soundcard_Type.None_so_far} (for device id {deviceId}): " + exc.FullMessage_ForLog());
                return Enm_Soundcard_Type.None_so_far;
            }
        }

        #endregion
        #endregion

    }
}
