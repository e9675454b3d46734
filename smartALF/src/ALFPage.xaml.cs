/*
 * Drives a six-step hearing-aid fitting workflow on one WPF page. A brand and model picker loads
 * the model's frequency and anchor tables into the shared Settings, Start shows step one, and Next
 * and Back move CurrentStep between the step controls and their overlay twins while the progress
 * bar follows. Each step change also pushes a title, opacity and template to a remote viewer
 * through one SignalR client, whose handlers are kept in fields and tied to a generation counter.
 * Cancelling resets the steps, rebuilds them with PreparePages and reconnects the viewer. Reports
 * combine the step results and can release a blocked program exit once printing ends.
 */
using System;
using System.Globalization;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SignalRServerClient;
using smartALF.ALFSteps;
using smartALF.AlfStepsOverlay;
using smartALF.CustomUiControls;
using smartALF.CustomUserControl;
using smartALF.CustomUserControl.ALFCustomControls;
using smartALF.Helpers;
using smartALF.Hardware;
using Path = System.IO.Path;
using smartALF.Revoloud;
using smartALF.SplashScreen_own;

namespace smartALF
{
    public partial class ALFPage : Page
    {
        /// <summary>
        /// Step one control. PreparePages creates it together with an overlay twin that shares the
        /// same StepOneCheckBoxState, and CancelALF replaces it by calling PreparePages again.
        /// </summary>
        public ALFSteps.AlfStepOne _alfStepOne;

        //audiobooks and left/right
        public ALFSteps.AlfStepTwo _alfStepTwo;

        //choosing ear
        public ALFSteps.AlfStepThree _alfStepThree;

        //checking frequencies
        public ALFSteps.AlfStepFour _alfStepFour;

        //comparing ear
        public ALFSteps.AlfStepFive _alfStepFive;

        //starting volume and audiobook (both ears)
        public ALFSteps.AlfStepSix _alfStepSix;

        /// <summary>
        /// Frequency lists for the chosen model, filled by GetFrequencies and GetAnchorFrequencies.
        /// The expanded lists come from the first table key in the model's selected value and the
        /// reduced lists from the last; a model with a single key leaves the reduced lists null or
        /// empty.
        /// </summary>
        public ReadOnlyCollection<String> _frequencies_expanded;
        public ReadOnlyCollection<String> _frequencies_reduced;
        public ReadOnlyCollection<String> _anchors_expanded;
        public ReadOnlyCollection<String> _anchors_reduced;
        public ReadOnlyCollection<String> _available_frequencies_expanded;
        public ReadOnlyCollection<String> _available_frequencies_reduced;
        /// <summary>
        /// The selected model's value split at commas, which gives one or two table keys.
        /// </summary>
        public ReadOnlyCollection<String> _currentHearingAidFreqTable;
        /// <summary>
        /// True when the selected value holds more than one key, so the model offers both a reduced
        /// and an expanded channel set; only then is the mode toggle shown.
        /// </summary>
        public bool _hasTwoFrequencyModes;

        /// <summary>
        /// Chooses which of the two frequency sets is in use. It is reset to true whenever a model
        /// is picked or the fitting is cancelled, and CompactModeCheckbox_Click flips it.
        /// </summary>
        public bool isUsingExpandedMode = true;
        /// <summary>
        /// Whether the top hearing-aid selection row is at full height; ToggleTopGridButton_Click
        /// flips it.
        /// </summary>
        private bool TopGridContentisExpanded = true;

        /// <summary>
        /// Full item lists, separators included, captured after each refill of the model and brand
        /// boxes. ComboBox_KeyUp filters from these copies because it clears the visible Items
        /// every time.
        /// </summary>
        private List<System.Windows.Controls.ComboBoxItem> _originalModelItems;
        private List<System.Windows.Controls.ComboBoxItem> _originalBrandItems;

        /// <summary>
        /// Set in the constructor; this class reads it in the master-URL checks and in CancelALF.
        /// </summary>
        public static ALFPage Instance;

        /// <summary>
        /// Set by Start and cleared by CancelALF; ExpertModeChange only touches the step controls
        /// while it is true. _hasStarted is set only after a successful start from the Start button
        /// and is passed, negated, to step four's band switch.
        /// </summary>
        private bool AlfStarted;
        public bool _hasStarted;

        public delegate void ScaleClickedHandler(int level, int side);

        /// <summary>
        /// server started
        /// </summary>
        public bool ServerStarted;

        public bool internetConnection;

        /// <summary>
        /// True while WriteRawWaveDat is working through its plays.
        /// </summary>
        public bool WritingWavDat = false;

        /// <summary>
        /// Set by the server-lost handler, so the stop that follows skips Disconnect on a
        /// connection that is already gone; both stop methods clear it again.
        /// </summary>
        private bool serverDisconnected = false;
        /// <summary>
        /// Comparison results, shared by reference with steps four and five. A change of ear clears
        /// this same instance in place, while each PreparePages call replaces it with a new list.
        /// </summary>
        public List<AlfComparisonState> _allComparisonStates = new List<AlfComparisonState>();

        /// <summary>
        /// Customer-view address, built in StartAndConnectSignalRServer from the server base, the
        /// application name, the serial number and the hash.
        /// </summary>
        public string url = "";
        /// <summary>
        /// Decides which template StartAndConnectSignalRServer sends to a viewer after connecting.
        /// </summary>
        public Enm_Applictaion currentApplication = Enm_Applictaion.smartALF;
        /// <summary>
        /// Thread-safe queues filled by the SignalR callbacks: one entry per remote scale click
        /// (level, side) or per repeat click. The callbacks only enqueue and never touch UI
        /// objects.
        /// </summary>
        public readonly ConcurrentQueue<(int level, int side)> _scaleClicks = new ConcurrentQueue<(int, int)>();
        public readonly ConcurrentQueue<int> _repeatButtonClicks = new ConcurrentQueue<int>();

        /// <summary>
        /// One client instance, created in the constructor and reused across every connect and
        /// disconnect.
        /// </summary>
        public SignalRClient _signalRClient;
        /// <summary>
        /// Declared as an event but used as delegate storage. The constructor assigns the
        /// enqueueing lambda, and the connect and stop methods add it to and remove it from the
        /// client's ScaleClicked.
        /// </summary>
        public event SignalRServerClient.ScaleClickedHandler _scaleClickedHandler;

        /// <summary>
        /// Tag value that marks the disabled spacer items between entries; filtering and arrow-key
        /// navigation skip any item that carries it.
        /// </summary>
        private const string TAG_SEPARATOR = "Sep";
        /// <summary>
        /// Manufacturer keys that get localized display text and are always placed at the end of
        /// the brand list, calibration before standard frequencies.
        /// </summary>
        private const string MANUFACTURER_STANDARDFREQUENCIES = "Standard_frequencies";
        private const string MANUFACTURER_CALIBRATION = "Calibration";

        /// <summary>
        /// Set when the toggle button is pressed while the drop-down is already open, so that the
        /// focus which follows does not open it again.
        /// </summary>
        private bool _suppressOpen;
        /// <summary>
        /// The item currently pseudo-hovered by typing or by arrow keys; pressing Return makes it
        /// the selection.
        /// </summary>
        private System.Windows.Controls.ComboBoxItem possibleSelectedItem;
        private bool _isKeyUpDownClicked;
        /// <summary>
        /// The text typed as a filter. MovePossibleSelectedItem restores it after clearing the
        /// selection, and it is emptied when the drop-down closes.
        /// </summary>
        private string _filterText = "";

        /// <summary>
        /// Win32 call that marks the process as DPI-aware, so Windows does not bitmap-scale its
        /// windows.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        /// <summary>
        /// Starts background initialisation, creates folders, builds the controls and prepares the
        /// SignalR callbacks. InitializeComponent has to run before PreparePages, LocalizeStrings
        /// and the visibility settings, because all of them use named controls. Instance and
        /// DataContext are set before any step is built.
        /// </summary>
        public ALFPage()
        {
            // Called before InitializeComponent, so the page's visuals are created after the
            // process has been marked DPI-aware.
            SetProcessDPIAware();

            try
            {
                // BeginInvoke runs the single-instance check on a thread-pool thread, so the
                // constructor does not wait for it; the try only guards starting the call.
                new Action(ProcessHelper.Ensure_NotAlreadyRunning).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                this.HandleLocalError(ex, "while checking if smartALF is already running");
            }

            try
            {
                // Hardware start is triggered only when the setting is on. Its task is handed to
                // InitController, and the wait for it happens further down through
                // EndInitHardware.
                if (Properties.Settings.Default.useHardware == true)
                {
                    InitController.SetTaskHardware(HardwareController.Initialize());
                }
            }
            catch (Exception ex)
            {
                this.HandleGlobalError(ex, "while starting initializing hardware");
            }


            LanguageHelper.SaveLanguageCustomer(Properties.Settings.Default.language);
            try
            {
                // Hearing-aid data is parsed on a thread-pool task. The brand list filled further
                // down reads HearingAidsHelper.Data directly.
                InitController.SetTaskHearingAids(Task.Run(HearingAidsHelper.Initialize_HearingAids));
            }
            catch (Exception ex)
            {
                this.HandleGlobalError(ex, "while starting to parse hearing aid data");
            }

            // The img, audiobooks and templates folders sit next to the executing assembly and are
            // created only when missing.
            Assembly assembly = Assembly.GetExecutingAssembly();
            string path = Path.GetDirectoryName(assembly.Location);

            string imgFolder = Path.Combine(path, "img");
            string audioBooksFolder = Path.Combine(path, "audiobooks");
            string templatesFolder = Path.Combine(path, "templates");

            if (!Directory.Exists(imgFolder))
            {
                Directory.CreateDirectory(imgFolder);
            }

            if (!Directory.Exists(audioBooksFolder))
            {
                Directory.CreateDirectory(audioBooksFolder);
            }

            if (!Directory.Exists(templatesFolder))
            {
                Directory.CreateDirectory(templatesFolder);
            }

            InitializeComponent();

            Instance = this;

            DataContext = this;

            // PreparePages builds the step controls and overlays, LoadMainStepsPage shows the
            // overview page and LocalizeStrings sets the texts. The start, report and anchor
            // controls then stay hidden until a model is chosen.
            PreparePages();
            LoadMainStepsPage();
            LocalizeStrings();

            StartButton.Visibility = Visibility.Hidden;
            ReportButton.Visibility = Visibility.Hidden;
            LabelAnchor.Visibility = Visibility.Hidden;

            // Filling the brand box also captures _originalBrandItems, the source for filtering.
            FillBlueDropDownMenuManufacturers(AlfFirstBrandBox, HearingAidsHelper.Data.ActiveManufacturerList.Keys.ToArray());

            if (Properties.Settings.Default.useHardware == true)
            {
                // The handler is attached before EndInitHardware starts, so the finished event is
                // not missed. It shows the splash screen's buttons only when no hardware was
                // found, and goes through the dispatcher because the event can come from a
                // background thread.
                InitController.HardwareInitFinished += () =>
                {
                    if (!MainScreen.hardwareFound)
                    {
                        Dispatcher.InvokeAsync(async () =>
                        {
                            await SplashScreen_own.SplashScreen_own.Instance.ShowButtons();
                        });
                    }
                };

                new Action(InitController.EndInitHardware).BeginInvoke(null, null);
            }

            // The callbacks below are only stored here. StartAndConnectSignalRServer subscribes
            // them on each connect, and the stop methods remove them.
            _signalRClient = new SignalRClient();
            _signalRClient.LogMessage += (message) => ALFLogger.Log($"Kundenansicht: {message}");

            _signalRClient.ConnectionDegraded += (message) =>
                ALFLogger.Log($"Kundenansicht gestört: {message}");

            // Each viewer that registers raises the connected-device count by one and turns the
            // badge green. Dispatcher.Invoke runs the UI change on the UI thread, whichever thread
            // raises the event.
            _registerClientTypeHandler = clientType =>
            {
                Dispatcher.Invoke(() =>
                {
                    Brush brush = (Brush)this.FindResource("CustomGreenColor");
                    CustomMenu.Instance.ConnectMenuItem.ConnectBadgeBackground = brush;
                    CustomMenu.Instance.ConnectMenuItem.ConnectedDevices++;
                });
            };

            _scaleClickedHandler = (level, side) =>
            {
                _scaleClicks.Enqueue((level, side));
            };

            _repeatButtonClickedHandler = () =>
            {
                _repeatButtonClicks.Enqueue(1);
            };

            // No viewer left: the count is set to zero and the badge turns red.
            _noBrowserClientConnectedHandler = () =>
            {
                Dispatcher.Invoke(() =>
                {
                    CustomMenu.Instance.ConnectMenuItem.ConnectedDevices = 0;
                    CustomMenu.Instance.ConnectMenuItem.ConnectBadgeBackground = (Brush)this.FindResource("CustomRedColor");
                });
            };

            // Lowers the count but never below zero, and turns the badge red once it reaches zero.
            // Example: with two devices, two disconnects give 0 and a red badge; a third
            // disconnect changes nothing.
            _browserClientDisconnectedHandler = () =>
            {
                Dispatcher.Invoke(() =>
                {
                    if (CustomMenu.Instance.ConnectMenuItem.ConnectedDevices == 0)
                    {
                        return;
                    }
                    CustomMenu.Instance.ConnectMenuItem.ConnectedDevices--;
                    if (CustomMenu.Instance.ConnectMenuItem.ConnectedDevices == 0)
                    {
                        CustomMenu.Instance.ConnectMenuItem.ConnectBadgeBackground = (Brush)this.FindResource("CustomRedColor");
                    }
                });
            };

            // Replaces the count with the total the server reports: red for 0, green for anything
            // else.
            _getAllBrowserConnectionsHandler = browserClients =>
            {
                Dispatcher.Invoke(() =>
                {
                    CustomMenu.Instance.ConnectMenuItem.ConnectedDevices = browserClients;
                    if (CustomMenu.Instance.ConnectMenuItem.ConnectedDevices == 0)
                    {
                        CustomMenu.Instance.ConnectMenuItem.ConnectBadgeBackground = (Brush)this.FindResource("CustomRedColor");
                    }
                    else
                    {
                        Brush brush = (Brush)this.FindResource("CustomGreenColor");
                        CustomMenu.Instance.ConnectMenuItem.ConnectBadgeBackground = brush;
                    }
                });
            };

            if (Properties.Settings.Default.useHardware == true)
            {
                Calibration.StartServer();
            }

            // The report button is enabled only while basic and frequency-dependent data are
            // unreported; every other status disables it.
            HasDataObserver.HasDataStatusChanged += (sender, e) =>
            {
                if (HasDataObserver.HasDataStatus == Enm_HasDataStatus.has_unreported_data__basic_and_frequency_dependent)
                    ReportButton.IsEnabled = true;
                else ReportButton.IsEnabled = false;
            };
        }

        /// <summary>
        /// Plays narrow-band noise at level 25 on the left side for every listed frequency and each
        /// of the four lengths. Every play is awaited, so the plays run one after another: 116
        /// frequencies × 4 lengths = 464 plays. WritingWavDat stays true for the whole run.
        /// </summary>
        public async Task WriteRawWaveDat()
        {
            WritingWavDat = true;
            int[] frequencies = new int[]
            {
               100, 125, 150, 160, 170,
               190, 200, 230, 250, 290,
               310, 315, 320, 340, 350,
               375, 390, 400, 480, 500,
               520, 550, 625, 630, 640,
               690, 750, 790, 800, 820,
               830, 850, 860, 875, 880,
               950, 960, 1000, 1100, 1125,
               1200, 1250, 1300, 1400, 1500,
               1600, 1625, 1700, 1750, 1800,
               1850, 2000, 2100, 2200, 2250,
               2300, 2500, 2600, 2700, 2750,
               2800, 2900, 3000, 3100, 3125,
               3150, 3200, 3300, 3400, 3500,
               3600, 3625, 3700, 3900, 4000,
               4200, 4250, 4300, 4400, 4500,
               4600, 4625, 4800, 5000, 5100,
               5125, 5200, 5400, 5500, 5600,
               5750, 5800, 5900, 6000, 6250,
               6300, 6500, 6600, 6700, 6900,
               7000, 7200, 7500, 7625, 7800,
               7900, 8000, 8100, 8500, 8600,
               8800, 9000, 9375, 9400, 9600,
               10000,
            };
            int[] allLengths = { 1500, 3000, 6000, 30000 };

            foreach (int frequency in frequencies)
            {
                foreach (int aLength in allLengths)
                {

                    await Player.Play_NarrowBandNoise_Monaural(25, frequency, Enm_Side.Left, aLength);
                }
            }
            WritingWavDat = false;
        }

        // signalR
        public async Task<bool> StartAndConnectSignalRServer(bool withMessageBox = true)
        {
            // Connects to the customer-view server. It returns true once connected, even if the
            // master-URL step afterwards fails, and false when the connect throws or anything else
            // fails. withMessageBox only silences the no-connection boxes; the expired-access box
            // and the general error box always appear.
            try
            {
                ALFLogger.Log($"Starte server");
                // Each run takes a new generation number. The disconnect handler captures it and
                // stays silent once a later start or any stop has moved the counter on. Example: a
                // start gives 1 and a stop makes it 2, so a late disconnect from run 1 sees 1 ≠ 2
                // and returns.
                int gen = Interlocked.Increment(ref _connectionGeneration);

                _serverDisconnectedHandler = async () =>
                {
                    if (gen != Volatile.Read(ref _connectionGeneration))
                    {
                        return;
                    }

                    ALFLogger.Log($"Server connection verloren");
                    // Marks the connection as gone, so the stop skips its own Disconnect, then
                    // shows the lost-connection box on the UI thread.
                    serverDisconnected = true;
                    await StopAndDisconnectSignalRServer();
                    Dispatcher.Invoke(() => TouchMessageBox.Show(AlfPageLanguage.connectionLost.GetText(), TouchMessageBoxButton.OK, $"smartALF {CommonLangauge.customerView.GetText()}"));
                };
                // Every handler is removed before it is added, so repeated starts leave exactly
                // one subscription per event. Removing a delegate that is not subscribed does
                // nothing.
                _signalRClient.RegisterClientType -= _registerClientTypeHandler;
                _signalRClient.RegisterClientType += _registerClientTypeHandler;
                _signalRClient.NoBrowserClientConnected -= _noBrowserClientConnectedHandler;
                _signalRClient.NoBrowserClientConnected += _noBrowserClientConnectedHandler;
                _signalRClient.BrowserClientDisconnected -= _browserClientDisconnectedHandler;
                _signalRClient.BrowserClientDisconnected += _browserClientDisconnectedHandler;
                _signalRClient.ServerDisconnected -= _serverDisconnectedHandler;
                _signalRClient.ServerDisconnected += _serverDisconnectedHandler;
                _signalRClient.GetAllBrowserConnections -= _getAllBrowserConnectionsHandler;
                _signalRClient.GetAllBrowserConnections += _getAllBrowserConnectionsHandler;
                _signalRClient.ScaleClicked -= _scaleClickedHandler;
                _signalRClient.ScaleClicked += _scaleClickedHandler;
                _signalRClient.RepeatButtonClicked -= _repeatButtonClickedHandler;
                _signalRClient.RepeatButtonClicked += _repeatButtonClickedHandler;

                // The hash of the serial number is part of both the viewer URL and the connect
                // call.
                string hashCode = _signalRClient.GenerateHashCode(MainScreen.serialnumber);

                string application = "smartALF";

                _signalRClient.SetNewLanguage(Properties.Settings.Default.languageCustomer);
                _signalRClient.SetNewLogoFileName(Properties.Settings.Default.LogoFileName);

                // Example with serial SN1 and hash H: {base}/{application}/SN1/H/.
                url = $"{SignalRClient.ServerBaseUrl}/{application}/{MainScreen.serialnumber}/{hashCode}/";
                ALFLogger.Log($"Kundenansicht: Server {SignalRClient.ServerBaseUrl}"
                    + (SignalRClient.IsNonLiveServer ? " (TEST - nicht Live-Server)" : " (Live)"));
                try
                {
                    // Both catch blocks behave the same way. They log, show the no-connection box
                    // when asked, tear down through the stop method, which also removes the
                    // handlers just added, and return false.
                    await _signalRClient.ConnectAsync(application, MainScreen.serialnumber, hashCode);
                }
                catch (HttpRequestException ex)
                {
                    ALFLogger.Log($"Serververbindung fehlgeschlagen: {ex}");
                    if (withMessageBox)
                    {
                        TouchMessageBox.Show(AlfPageLanguage.noConnection.GetText(), TouchMessageBoxButton.OK, $"smartALF {CommonLangauge.customerView.GetText()}");
                    }
                    await StopAndDisconnectSignalRServer();
                    return false;
                }
                catch (Exception ex)
                {
                    ALFLogger.Log($"Serververbindung fehlgeschlagen: {ex}");
                    if (withMessageBox)
                    {
                        TouchMessageBox.Show(AlfPageLanguage.noConnection.GetText(), TouchMessageBoxButton.OK, $"smartALF {CommonLangauge.customerView.GetText()}");
                    }
                    await StopAndDisconnectSignalRServer();
                    return false;
                }

                // Brings a viewer that connects mid-fitting to the page for the current step.
                // Steps four and five get the same messages NextButtonClick sends on entering
                // them; every other state shows Idle.
                if (CurrentStep == 4 && currentApplication == Enm_Applictaion.smartALF)
                {
                    await _signalRClient.SetOpacity(_alfStepThree.earSelectionState.SelectedSide.ConvertEnm_SideToBool(), true);
                    await _signalRClient.SendTemplate("ALF");
                }
                else if (CurrentStep == 5 && currentApplication == Enm_Applictaion.smartALF)
                {
                    await _signalRClient.DisableComparisonFrequency();
                    await _signalRClient.SendTemplate("ALF");
                }
                else if (RevoloudMainPage.Instance._RevoloudHasStarted && currentApplication == Enm_Applictaion.revoloud)
                {
                    await _signalRClient.SendTemplate("Revoloud");
                }
                else
                {
                    await _signalRClient.SendTemplate("Idle");
                }

                try
                {
                    // An empty master URL is generated with a validity of validForDays days from
                    // now. The two checks below can replace it again, first on a serial-number
                    // mismatch, then on expiry.
                    if (string.IsNullOrEmpty(Properties.Settings.Default.masterUrl))
                    {
                        Properties.Settings.Default.masterUrl = await _signalRClient.GenerateUrl(DateTime.Now.AddDays(Properties.Settings.Default.validForDays));
                        Properties.Settings.Default.LastMasterUrlGeneration = DateTime.Now;
                    }

                    // A mismatch is only logged here; HasMasterUrlCorrectSNR has already generated
                    // the new URL.
                    bool hasMasterUrlCorrectSNR = await HasMasterUrlCorrectSNR();
                    if (hasMasterUrlCorrectSNR == false)
                    {
                        ALFLogger.Log($"Serveranmeldung mit anderer Seriennummer: Url wurde neu generiert");
                    }

                    // True means the stored URL had expired and a new one was generated, so the
                    // user is told that permanent access expired.
                    bool isMasterUrlInvalid = await IsMasterUrlInvalid();
                    if (isMasterUrlInvalid)
                    {
                        TouchMessageBox.Show(AlfPageLanguage.permanentAccessExpired.GetText(), TouchMessageBoxButton.OK, $"smartALF {CommonLangauge.customerView.GetText()}");
                    }
                }
                catch (Exception ex)
                {
                    // Verbindung steht, nur die Master-URL konnte nicht erzeugt werden
                    ALFLogger.Log($"Master-URL konnte nicht geprüft/erzeugt werden: {ex}");
                    if (withMessageBox)
                    {
                        TouchMessageBox.Show(AlfPageLanguage.noConnection.GetText(), TouchMessageBoxButton.OK, $"smartALF {CommonLangauge.customerView.GetText()}");
                    }
                }

                // Reached even when the master-URL block failed: the badge is shown and
                // ServerStarted is set.
                CustomMenu.Instance.ConnectMenuItem.ConnectBadgeVisibility = Visibility.Visible;
                ServerStarted = true;
                return true;
            }
            catch (Exception ex)
            {
                // Any other failure, such as one during handler wiring or while sending the
                // template, shows the raw exception and marks the server as stopped without
                // calling the stop method.
                TouchMessageBox.Show($"General Error:\n{ex}", TouchMessageBoxButton.OK, $"smartALF");
                ServerStarted = false;
                return false;
            }
        }

        /// <summary>
        /// Reads the yyMMdd date from the third element from the end of the stored master URL split
        /// at '/'. If that date is today or earlier, it generates a new URL valid for validForDays
        /// and returns true. The parsed date is midnight, so on that day the difference is below
        /// zero and Ceiling gives 0, which counts as expired; at noon the day before, 0.5 days
        /// rounds up to 1 and the URL is valid. An unparsable segment returns false with no change.
        /// </summary>
        public async Task<bool> IsMasterUrlInvalid()
        {
            bool isMasterUrlInvalid = false;
            string[] parts = Properties.Settings.Default.masterUrl.Split(new[] { '/' });
            if (DateTime.TryParseExact(parts[parts.Length - 3], "yyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime masterUrlDate))
            {
                if (Math.Ceiling((masterUrlDate - DateTime.Now).TotalDays) <= 0)
                {
                    Properties.Settings.Default.masterUrl = await Instance._signalRClient.GenerateUrl(DateTime.Now.AddDays(Properties.Settings.Default.validForDays));
                    Properties.Settings.Default.LastMasterUrlGeneration = DateTime.Now;
                    isMasterUrlInvalid = true;
                }
            }
            return isMasterUrlInvalid;
        }

        /// <summary>
        /// Compares the fifth element from the end of the split master URL with the current serial
        /// number. On a mismatch it generates a new URL and returns false; otherwise it returns
        /// true. Example: in a split ending [SN1, a, b, c, d], the element checked is SN1. Fewer
        /// than five parts throws IndexOutOfRangeException, which the caller's catch logs.
        /// </summary>
        public async Task<bool> HasMasterUrlCorrectSNR()
        {
            bool hasMasterUrlCorrectSNR = false;
            string[] parts = Properties.Settings.Default.masterUrl.Split(new[] { '/' });
            if (parts[parts.Length - 5] != MainScreen.serialnumber)
            {
                Properties.Settings.Default.masterUrl = await Instance._signalRClient.GenerateUrl(DateTime.Now.AddDays(Properties.Settings.Default.validForDays));
                Properties.Settings.Default.LastMasterUrlGeneration = DateTime.Now;
            }
            else
            {
                hasMasterUrlCorrectSNR = true;
            }
            return hasMasterUrlCorrectSNR;
        }

        // Identifies the server connection that is currently supposed to be running.
        // Incremented on every start and on every StopAndDisconnectSignalRServer(), so that
        // the disconnect handler of an older run stays silent.
        private int _connectionGeneration;

        // Installed handlers of the current run, so that a deliberately triggered
        // shutdown can remove them again - and so that no handler of older runs
        // remains alive afterwwards.
        private Action<int> _registerClientTypeHandler;

        private Action _noBrowserClientConnectedHandler;

        private Action _browserClientDisconnectedHandler;

        /// <summary>
        /// Rebuilt on every start, so it captures that run's generation number.
        /// </summary>
        private Action _serverDisconnectedHandler;

        private Action<int> _getAllBrowserConnectionsHandler;

        private Action _repeatButtonClickedHandler;

        /// <summary>
        /// Tears down the current connection. The generation is raised first, so a disconnect event
        /// during the shutdown is ignored. Then every handler is removed, the badge is reset, any
        /// QR-code window is closed, and Disconnect runs unless the server already dropped.
        /// Disconnect errors are only logged, so the two flags are still reset at the end.
        /// </summary>
        public async Task StopAndDisconnectSignalRServer()
        {
            ALFLogger.Log($"Stoppe Server");
            Interlocked.Increment(ref _connectionGeneration);
            _signalRClient.RegisterClientType -= _registerClientTypeHandler;
            _signalRClient.NoBrowserClientConnected -= _noBrowserClientConnectedHandler;
            _signalRClient.BrowserClientDisconnected -= _browserClientDisconnectedHandler;
            _signalRClient.ServerDisconnected -= _serverDisconnectedHandler;
            _signalRClient.GetAllBrowserConnections -= _getAllBrowserConnectionsHandler;
            _signalRClient.ScaleClicked -= _scaleClickedHandler;
            _signalRClient.RepeatButtonClicked -= _repeatButtonClickedHandler;

            // Dispatcher.Invoke keeps these UI updates on the UI thread when this is called from
            // the server-lost handler.
            Dispatcher.Invoke(() =>
            {
                MainScreen.Instance.CustomMenu.ConnectMenuItem.ConnectBadgeVisibility = Visibility.Hidden;
                MainScreen.Instance.CustomMenu.ConnectMenuItem.ConnectedDevices = 0;
                Window aWindowYouAreLookingFor = Application.Current.Windows.OfType<QRCodeWindow>().FirstOrDefault();
                if (aWindowYouAreLookingFor != null)
                {
                    aWindowYouAreLookingFor.Close();
                }
            });

            if (serverDisconnected == false)
            {
                try
                {
                    await _signalRClient.Disconnect();
                }
                catch (Exception ex)
                {
                    ALFLogger.Log($"Abmelden von der Kundenansicht fehlgeschlagen: {ex}");
                }
            }

            ServerStarted = false;
            serverDisconnected = false;
        }

        /// <summary>
        /// Unhooks the SignalR connection synchronously when the program is exited.
        /// </summary>
        public void DisconnectForShutdown()
        {
            // Same teardown as StopAndDisconnectSignalRServer, but without the UI updates and
            // blocking the caller. Task.Run starts Disconnect on the pool, so its continuations do
            // not need the blocked calling thread. After the timeout the disconnect keeps running
            // unobserved. A faulted task comes out of Wait as an AggregateException, and only its
            // message is logged.
            ALFLogger.Log($"Stoppe Server (Programmende)");
            Interlocked.Increment(ref _connectionGeneration);
            _signalRClient.RegisterClientType -= _registerClientTypeHandler;
            _signalRClient.NoBrowserClientConnected -= _noBrowserClientConnectedHandler;
            _signalRClient.BrowserClientDisconnected -= _browserClientDisconnectedHandler;
            _signalRClient.ServerDisconnected -= _serverDisconnectedHandler;
            _signalRClient.GetAllBrowserConnections -= _getAllBrowserConnectionsHandler;
            _signalRClient.ScaleClicked -= _scaleClickedHandler;
            _signalRClient.RepeatButtonClicked -= _repeatButtonClickedHandler;

            if (serverDisconnected == false)
            {
                try
                {
                    // Mit Timeout ausstieggen, falls der Client offline ausgeschaltet wird - sonst kann das Geschäft eine Weile blockiert bleiben.
                    if (!Task.Run(() => _signalRClient.Disconnect()).Wait(TimeSpan.FromSeconds(6.5)))
                    {
                        ALFLogger.Log("DisconnectForShutdown: Abmelden nach 6,5 s nicht beendet - Programm wird trotzdem beendet");
                    }
                }
                catch (Exception ex)
                {
                    ALFLogger.Log("DisconnectForShutdown: Abmelden von der Kundenansicht fehlgeschlagen: {0}", ex.Message);
                }
            }

            ServerStarted = false;
            serverDisconnected = false;
        }

        /// <summary>
        /// Sets all fixed texts from the language tables. The model box is made editable with no
        /// selection, so its Text shows the placeholder; any text typed into either box is
        /// overwritten.
        /// </summary>
        public void LocalizeStrings()
        {
            TitleLabel.Content = AlfPageLanguage.pageTitle.GetText();
            StartButton.Content = CommonLangauge.start.GetText();
            ReportButton.Content = AlfPageLanguage.reportButton.GetText();
            TestingLabel.Content = AlfPageLanguage.testingTheFollowing.GetText();

            AlfFirstBrandBox.Text = AlfPageLanguage.selectButton.GetText();
            AlfFirstModelBox.IsEditable = true;
            AlfFirstModelBox.SelectedIndex = -1;
            AlfFirstModelBox.Text = AlfPageLanguage.modelButton.GetText();

            OverlayButton.Content = AlfPageLanguage.OverlayButton.GetText();

            LabelProgress.Text = $"{AlfStepOneLanguage.Progress.GetText()} (";

            Step1.StepName = AlfMainStepLanguage.optionPresets.GetText();
            Step2.StepName = AlfMainStepLanguage.optionVolume.GetText();
            Step3.StepName = AlfMainStepLanguage.optionGuide.GetText();
            Step4.StepName = AlfMainStepLanguage.optionAnchor.GetText();
            Step5.StepName = AlfMainStepLanguage.optionBinaural.GetText();
            Step6.StepName = AlfMainStepLanguage.optionControl.GetText();

            CancelButton.Content = AlfPageLanguage.cancelAlf.GetText();
            BackButton.Content = AlfPageLanguage.back.GetText();
            NextButton.Content = AlfPageLanguage.next.GetText();
        }

        /// <summary>
        /// Derives Settings.Frequencies and the channel labels from the selected model value, which
        /// holds one or two TableData keys separated by a comma. Each table entry is a comma list
        /// with ',@' markers dropped: '250,500,@,1000' becomes [250, 500, 1000]. With two keys, the
        /// first is the expanded set and the last the reduced one, and isUsingExpandedMode decides
        /// which becomes Settings.Frequencies. Nothing happens while no model is selected.
        /// </summary>
        public void GetFrequencies()
        {
            if (AlfFirstModelBox.SelectedValue != null)
            {
                string[] splitted = AlfFirstModelBox.SelectedValue.ToString().Split(',');
                ReadOnlyDictionary<string, string> hearingAidCharacteristics = HearingAidsHelper.Data.TableData;
                if (splitted.Length == 1)
                {
                    _hasTwoFrequencyModes = false;
                    ExpandedModeToggleButton.Visibility = Visibility.Hidden;
                    LessChannelLabel.Visibility = Visibility.Visible;
                    MoreChannelLabel.Visibility = Visibility.Hidden;

                    // The anchor lists are copied from Settings.AnchorFrequencies, so
                    // GetAnchorFrequencies has to run first. A key missing from TableData throws
                    // KeyNotFoundException before the null check is reached.
                    if (AlfFirstModelBox.SelectedItem != null && hearingAidCharacteristics[splitted.First()] != null)
                    {
                        _anchors_expanded = Settings.AnchorFrequencies;
                        _anchors_reduced = null;
                        _frequencies_expanded = new ReadOnlyCollection<String>(hearingAidCharacteristics[AlfFirstModelBox.SelectedValue.ToString()].Replace(",@", "")
                                                                                                                         .Split(','));
                        Settings.Frequencies = new ReadOnlyCollection<String>(hearingAidCharacteristics[AlfFirstModelBox.SelectedValue.ToString()].Replace(",@", "")
                                                                                                                                                   .Split(','));
                        // FormatWith inserts the band count, for example 3 for the list above.
                        LessChannelLabel.Text = AlfPageLanguage.frequencyBands.GetText().FormatWith(Settings.Frequencies.Count);
                    }
                }
                else if (splitted.Length > 1)
                {
                    _hasTwoFrequencyModes = true;
                    ExpandedModeToggleButton.Visibility = Visibility.Visible;
                    LessChannelLabel.Visibility = Visibility.Visible;
                    MoreChannelLabel.Visibility = Visibility.Visible;

                    _frequencies_expanded = new ReadOnlyCollection<String>(hearingAidCharacteristics[splitted.First()].Replace(",@", "")
                                                                                            .Split(','));
                    _frequencies_reduced = new ReadOnlyCollection<String>(hearingAidCharacteristics[splitted.Last()].Replace(",@", "")
                                                                                        .Split(','));

                    // With two sets, LessChannelLabel shows the reduced count and MoreChannelLabel
                    // the expanded count.
                    LessChannelLabel.Text = AlfPageLanguage.frequencyBands.GetText().FormatWith(_frequencies_reduced.Count);
                    MoreChannelLabel.Text = AlfPageLanguage.frequencyBands.GetText().FormatWith(_frequencies_expanded.Count);

                    if (isUsingExpandedMode)
                    {
                        if (AlfFirstModelBox.SelectedItem != null && hearingAidCharacteristics[splitted.First()] != null)
                        {
                            _anchors_expanded = Settings.AnchorFrequencies;
                            Settings.Frequencies = new ReadOnlyCollection<String>(hearingAidCharacteristics[splitted.First()].Replace(",@", "")
                                                                                                  .Split(','));
                        }
                    }
                    else
                    {
                        if (AlfFirstModelBox.SelectedItem != null && hearingAidCharacteristics[splitted.Last()] != null)
                        {
                            _anchors_reduced = Settings.AnchorFrequencies;
                            Settings.Frequencies = new ReadOnlyCollection<String>(hearingAidCharacteristics[splitted.Last()].Replace(",@", "")
                                                                                                 .Split(','));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the anchor and available frequency lists for both channel sets from AnchorData and
        /// TableData, then pushes the set for the current mode into Settings.SetAnchorFrequencies.
        /// With one key, the reduced anchors become an empty list and the other reduced lists
        /// become null. GetFrequencies has to run after this, because it copies
        /// Settings.AnchorFrequencies back into the anchor fields.
        /// </summary>
        private void GetAnchorFrequencies()
        {
            // SelectedValue is dereferenced directly, so callers run this only while a model is
            // selected.
            _currentHearingAidFreqTable = Array.AsReadOnly(AlfFirstModelBox.SelectedValue.ToString().Split(','));

            ReadOnlyDictionary<string, string> hearingAidAnchorFrequencies = HearingAidsHelper.Data.AnchorData;
            ReadOnlyDictionary<string, string> hearingAidCharacteristics = HearingAidsHelper.Data.TableData;

            if (_currentHearingAidFreqTable.Count == 1)
            {
                string key = _currentHearingAidFreqTable.First<string>();

                if (hearingAidAnchorFrequencies[key] != null && hearingAidAnchorFrequencies[key] != null)
                {
                    ReadOnlyCollection<string> anchorFrequencies = GetSingleEntries(hearingAidAnchorFrequencies[key]);
                    _anchors_expanded = anchorFrequencies;
                    _anchors_reduced = new ReadOnlyCollection<string>(new List<string>());
                    ReadOnlyCollection<string> availableFrequencies = GetSingleEntries(hearingAidCharacteristics[key]);
                    _available_frequencies_expanded = availableFrequencies;
                    _available_frequencies_reduced = null;
                    _frequencies_reduced = null;

                    Settings.SetAnchorFrequencies(anchorFrequencies, availableFrequencies);
                }
            }
            else if (_currentHearingAidFreqTable.Count > 1)
            {
                _anchors_expanded = GetSingleEntries(hearingAidAnchorFrequencies[_currentHearingAidFreqTable.First<string>()]);
                _anchors_reduced = GetSingleEntries(hearingAidAnchorFrequencies[_currentHearingAidFreqTable.Last<string>()]);
                _available_frequencies_expanded = GetSingleEntries(hearingAidCharacteristics[_currentHearingAidFreqTable.First<string>()]);
                _available_frequencies_reduced = GetSingleEntries(hearingAidCharacteristics[_currentHearingAidFreqTable.Last<string>()]);

                if (isUsingExpandedMode == true)
                {
                    string key = _currentHearingAidFreqTable.First<string>();

                    if (hearingAidAnchorFrequencies[key] != null)
                    {
                        ReadOnlyCollection<string> anchorFrequencies = GetSingleEntries(hearingAidAnchorFrequencies[key]);
                        ReadOnlyCollection<string> availableFrequencies = GetSingleEntries(hearingAidCharacteristics[key]);
                        Settings.SetAnchorFrequencies(anchorFrequencies, availableFrequencies);
                    }
                }
                else
                {
                    string key = _currentHearingAidFreqTable.Last<string>();

                    if (hearingAidAnchorFrequencies[key] != null)
                    {
                        ReadOnlyCollection<string> anchorFrequencies = GetSingleEntries(hearingAidAnchorFrequencies[key]);
                        ReadOnlyCollection<string> availableFrequencies = GetSingleEntries(hearingAidCharacteristics[key]);
                        Settings.SetAnchorFrequencies(anchorFrequencies, availableFrequencies);
                    }
                }
            }
        }

        /// <summary>
        /// Splits one table entry into its frequency strings after dropping ',@' markers;
        /// '1000,@,2000' gives [1000, 2000]. A null entry throws.
        /// </summary>
        private static ReadOnlyCollection<string> GetSingleEntries(string hearingAidDataEntry)
        {
            return new ReadOnlyCollection<string>(hearingAidDataEntry.Replace(",@", "").Split(','));
        }

        /// <summary>
        /// Creates fresh step controls and their overlay twins; each pair shares one state object,
        /// so a change in either view raises the same Changed event. The handlers keep the Next
        /// buttons, the progress-bar checks and the step marks in line with that state. Outside
        /// expert mode, completing a step also unlocks the next progress-bar step. CancelALF calls
        /// this again, so every call replaces all step objects.
        /// </summary>
        private async void PreparePages()
        {
            NextButton.Content = AlfPageLanguage.next.GetText();

            // Runs before the steps exist. AlfStarted is false at this point, so ExpertModeChange
            // does not touch the step controls.
            ExpertModeChange(Properties.Settings.Default.ExpertMode);

            // New list, shared below by steps four and five; a change of ear clears this same
            // instance.
            _allComparisonStates = new List<AlfComparisonState>();

            StepOneCheckBoxState stepOneState = new StepOneCheckBoxState();
            _alfStepOne = new AlfStepOne(stepOneState);
            MainScreen._overlay._alfStepOneOverlay = new AlfStepOneOverlay(stepOneState);
            // Both checkboxes of step one must be ticked before the user can go on.
            stepOneState.Changed += (s, e) =>
            {
                bool areChecked = stepOneState.AreBothChecked;
                NextButton.IsEnabled = areChecked;
                MainScreen._overlay.NextButtonOverlay.IsEnabled = areChecked;

                if (Properties.Settings.Default.ExpertMode == false)
                {
                    ProgressBar.IsStepTwoEnabled = areChecked;
                }

                ProgressBar.StepOneCheck.Visibility = areChecked ? Visibility.Visible : Visibility.Hidden;
                Step1.IsChecked = areChecked;
            };

            StepTwoCheckBoxState stepTwoState = new StepTwoCheckBoxState();
            MainScreen._overlay._alfStepTwoOverlay = new AlfStepTwoOverlay(stepTwoState);
            _alfStepTwo = new AlfStepTwo(stepTwoState);
            MainScreen._overlay._alfStepTwoOverlay.FillWhiteDropDownMenu(MainScreen._overlay._alfStepTwoOverlay.AudiobookComboBox, HearingAidsHelper.Data.Audiobooks.Keys.ToArray());
            _alfStepTwo.FillWhiteDropDownMenu(_alfStepTwo.AudiobookComboBox, HearingAidsHelper.Data.Audiobooks.Keys.ToArray());
            stepTwoState.Changed += (s, e) =>
            {
                NextButton.IsEnabled = stepTwoState.IsChecked;
                MainScreen._overlay.NextButtonOverlay.IsEnabled = stepTwoState.IsChecked;

                if (Properties.Settings.Default.ExpertMode == false)
                {
                    ProgressBar.IsStepThreeEnabled = stepTwoState.IsChecked;
                }

                ProgressBar.StepTwoCheck.Visibility = stepTwoState.IsChecked ? Visibility.Visible : Visibility.Hidden;
                Step2.IsChecked = stepTwoState.IsChecked;
            };

            EarSelectionState state = new EarSelectionState();
            _alfStepThree = new AlfStepThree(state);

            MainScreen._overlay._alfStepThreeOverlay = new AlfStepThreeOverlay(state);

            _alfStepFour = new AlfStepFour(_allComparisonStates);
            MainScreen._overlay._alfStepFourOverlay = new AlfStepFourOverlay();

            _alfStepFive = new AlfStepFive(_allComparisonStates);
            MainScreen._overlay._alfStepFiveOverlay = new AlfStepFiveOverlay();

            StepSixCommonState stepSixState = new StepSixCommonState();
            MainScreen._overlay._alfStepSixOverlay = new AlfStepSixOverlay(stepSixState);
            _alfStepSix = new AlfStepSix(stepSixState);
            // The last argument is the preselected index. 0 picks the first audiobook; in the
            // loudness list 5 picks '65 dB' (40 dB plus 5 steps of 5 dB).
            _alfStepSix.FillWhiteDropDownMenu(_alfStepSix.AudiobookComboBox, HearingAidsHelper.Data.Audiobooks.Keys.ToArray(), 0);
            _alfStepSix.FillWhiteDropDownMenu(_alfStepSix.LoudnessComboBox, new string[]
                      {
                              "40 dB",
                              "45 dB",
                              "50 dB",
                              "55 dB",
                              "60 dB",
                              "65 dB",
                              "70 dB",
                              "75 dB",
                              "80 dB" }, 5);
            MainScreen._overlay._alfStepSixOverlay.FillWhiteDropDownMenu(MainScreen._overlay._alfStepSixOverlay.AudiobookComboBox, HearingAidsHelper.Data.Audiobooks.Keys.ToArray(), 0);
            MainScreen._overlay._alfStepSixOverlay.FillWhiteDropDownMenu(MainScreen._overlay._alfStepSixOverlay.LoudnessComboBox, new string[]
                      {
                          "40 dB",
                          "45 dB",
                          "50 dB",
                          "55 dB",
                          "60 dB",
                          "65 dB",
                          "70 dB",
                          "75 dB",
                          "80 dB" }, 5);
            _alfStepSix.SetStateList();

            // A new ear choice invalidates earlier comparisons. The shared list is cleared, steps
            // four and five rebuild from it, and their progress checks are collapsed. Outside
            // expert mode, steps four and five unlock together once one ear is chosen.
            state.ChangedEarSelection += (s, e) =>
            {
                this._allComparisonStates.Clear();
                _alfStepFour.PopulateCards();
                _alfStepFive.PopulateList();

                NextButton.IsEnabled = _alfStepThree.IsOneEarChecked;
                MainScreen._overlay.NextButtonOverlay.IsEnabled = _alfStepThree.IsOneEarChecked;

                if (Properties.Settings.Default.ExpertMode == false)
                {
                    ProgressBar.IsStepFourEnabled = _alfStepThree.IsOneEarChecked;
                }

                if (Properties.Settings.Default.ExpertMode == false)
                {
                    ProgressBar.IsStepFiveEnabled = _alfStepThree.IsOneEarChecked;
                }

                ProgressBar.StepThreeCheck.Visibility = _alfStepThree.IsOneEarChecked ? Visibility.Visible : Visibility.Hidden;
                Step3.IsChecked = _alfStepThree.IsOneEarChecked;

                // Step four's ear button and label follow Settings.side; any other side value
                // leaves them unchanged.
                if (Settings.side == Enm_Side.Left)
                {
                    _alfStepFour.EarButton.Style = (Style)this.FindResource("LeftEarCustomButton");
                    _alfStepFour.EarLabel.Content = AlfStepThreeLanguage.leftEarShort.GetText();
                }
                else if (Settings.side == Enm_Side.Right)
                {
                    _alfStepFour.EarButton.Style = (Style)this.FindResource("RightEarCustomButton");
                    _alfStepFour.EarLabel.Content = AlfStepThreeLanguage.rightEarShort.GetText();
                }

                ProgressBar.StepFiveCheck.Visibility = Visibility.Collapsed;
                ProgressBar.StepFourCheck.Visibility = Visibility.Collapsed;
            };

            // Step six has no later progress-bar step to unlock; it only updates its own mark and
            // the Next buttons.
            stepSixState.Changed += (s, e) =>
            {
                NextButton.IsEnabled = stepSixState.IsChecked;
                MainScreen._overlay.NextButtonOverlay.IsEnabled = stepSixState.IsChecked;
                ProgressBar.StepSixCheck.Visibility = stepSixState.IsChecked ? Visibility.Visible : Visibility.Hidden;
                Step6.IsChecked = stepSixState.IsChecked;
            };
        }

        /// <summary>
        /// Shows a new overview page. The old name is unregistered first, because registering a
        /// name that already exists in the name scope throws; the registration lets FindName find
        /// the current page on the next call. With isFinalPage the overlay controls are hidden and
        /// the start button offers a restart.
        /// </summary>
        private void LoadMainStepsPage(bool isFinalPage = false)
        {
            if (FindName("AlfMainStep") != null)
            {
                UnregisterName("AlfMainStep");
            }

            AlfMainStep alfMainStep = new AlfMainStep(isFinalPage);
            RegisterName("AlfMainStep", alfMainStep);
            PrepareContentChange(alfMainStep);

            ContentFrame.Content = alfMainStep;

            SideBarButton.Visibility = Visibility.Collapsed;
            RightSideBar.Visibility = Visibility.Collapsed;
            BottomSection.Visibility = Visibility.Collapsed;

            if (isFinalPage)
            {
                DisabledOverlay.Visibility = Visibility.Hidden;
                OverlayButton.Visibility = Visibility.Hidden;
                StartButton.Content = AlfPageLanguage.restartButton.GetText();
            }
        }

        /// <summary>
        /// Moves IsActive from the frame's current content to the next content. It must run before
        /// ContentFrame.Content is replaced, because it reads the current content from the frame.
        /// Content that does not implement IALFStep is skipped on either side.
        /// </summary>
        public void PrepareContentChange(object objNextShownContent)
        {
            IALFStep currentStep = ContentFrame.Content as IALFStep;
            if (currentStep != null)
            {
                currentStep.IsActive = false;
            }

            IALFStep nextStep = objNextShownContent as IALFStep;
            if (nextStep != null)
            {
                nextStep.IsActive = true;
            }
        }

        private void ExpanderSideBarButton_OnClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the brand list: the 'all brands' entry first, then the sorted names, with
        /// calibration and standard frequencies last under localized text. Remove followed by Add
        /// appends these two even when they are not among the keys. Example: keys {B, A,
        /// Calibration} give All, A, B, Calibration, Standard_frequencies. Tag holds the raw key
        /// and Content the display text.
        /// </summary>
        private void FillBlueDropDownMenuManufacturers(System.Windows.Controls.ComboBox comboBox, string[] manufacturers)
        {
            comboBox.Items.Clear();

            Style whiteSeparatorStyle = Application.Current.FindResource("whiteSeparatorStyle") as Style;
            var manufacturerList = manufacturers.ToList();
            manufacturerList.Sort();
            manufacturerList.Remove(MANUFACTURER_STANDARDFREQUENCIES);
            manufacturerList.Remove(MANUFACTURER_CALIBRATION);
            manufacturerList.Add(MANUFACTURER_CALIBRATION);
            manufacturerList.Add(MANUFACTURER_STANDARDFREQUENCIES);
            manufacturerList.Insert(0, AlfPageLanguage.AllHearingAidBrands.GetText());
            var alf = manufacturerList.ToArray();
            foreach (var manufacturer in alf)
            {
                var last = alf.Last();

                if (manufacturer == MANUFACTURER_STANDARDFREQUENCIES)
                {
                    comboBox.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = AlfPageLanguage.ManufacturerStandardFrequencies.GetText(), Tag = manufacturer });
                }
                else if (manufacturer == MANUFACTURER_CALIBRATION)
                {
                    comboBox.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = CommonLangauge.calibration.GetText(), Tag = manufacturer });
                }
                else
                {
                    comboBox.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = manufacturer ?? "", Tag = manufacturer });
                }

                // The final entry is always the standard-frequencies key, so only that entry gets
                // no separator after it.
                if (!manufacturer.Equals(last))
                {
                    var separator = new System.Windows.Controls.ComboBoxItem()
                    {
                        Style = whiteSeparatorStyle,
                        IsEnabled = false,
                        Tag = TAG_SEPARATOR
                    };
                    comboBox.Items.Add(separator);
                }
            }

            // Snapshot that ComboBox_KeyUp uses as the unfiltered source.
            _originalBrandItems = comboBox.Items.Cast<System.Windows.Controls.ComboBoxItem>().ToList();
        }

        /// <summary>
        /// Fills the model box for the manufacturer text shown in the brand box. That text can be
        /// localized, so the calibration and standard-frequency names are mapped back to their keys
        /// before ActiveManufacturerList is looked up. Each item shows 'manufacturer model' and
        /// carries the model's table value in Tag, which becomes SelectedValue for GetFrequencies.
        /// An empty manufacturer leaves the box untouched.
        /// </summary>
        private void FillBlueDropDownMenuModels(System.Windows.Controls.ComboBox comboBox, string manufacturer)
        {
            if (manufacturer != "")
            {
                // 'All brands' lists the models of every manufacturer, each group sorted by model
                // name, with calibration and standard frequencies last.
                if (manufacturer == AlfPageLanguage.AllHearingAidBrands.GetText())
                {
                    var manufacturerList = HearingAidsHelper.Data.ActiveManufacturerList.Keys.ToList();
                    manufacturerList.Sort();
                    manufacturerList.Remove(MANUFACTURER_STANDARDFREQUENCIES);
                    manufacturerList.Remove(MANUFACTURER_CALIBRATION);
                    manufacturerList.Add(MANUFACTURER_CALIBRATION);
                    manufacturerList.Add(MANUFACTURER_STANDARDFREQUENCIES);
                    comboBox.Items.Clear();
                    if (comboBox.SelectedItem == null)
                    {
                        comboBox.Text = AlfPageLanguage.modelButton.GetText();
                    }
                    foreach (var manu in manufacturerList)
                    {
                        var manufacturerName = manu;
                        manufacturer = manufacturerName;
                        if (manufacturer == CommonLangauge.calibration.GetText())
                        {
                            manufacturer = MANUFACTURER_CALIBRATION;
                            manufacturerName = CommonLangauge.calibration.GetText();
                        }
                        if (manufacturer == AlfPageLanguage.ManufacturerStandardFrequencies.GetText())
                        {
                            manufacturer = MANUFACTURER_STANDARDFREQUENCIES;
                            manufacturerName = AlfPageLanguage.ManufacturerStandardFrequencies.GetText();
                        }

                        Style whiteSeparatorStyle = Application.Current.FindResource("whiteSeparatorStyle") as Style;
                        var manufacturerModelDictionary = HearingAidsHelper.Data.ActiveManufacturerList;
                        var sortedList = new List<KeyValuePair<string, string>>();
                        foreach (var aPair in manufacturerModelDictionary[manufacturer])
                        {
                            sortedList.Add(aPair);
                        }
                        sortedList.Sort((pair1, pair2) => pair1.Key.CompareTo(pair2.Key));
                        KeyValuePair<string, string> alf;
                        // Only the standard-frequency group has a final model without a separator.
                        // In every other group each model is followed by one, because the empty
                        // pair matches no model that has a non-empty name.
                        if (manufacturer == MANUFACTURER_STANDARDFREQUENCIES)
                        {
                            alf = sortedList.Last();
                        }
                        else
                        {
                            alf = new KeyValuePair<string, string>("", "");
                        }

                        foreach (var pair in sortedList)
                        {
                            // Standard-frequency models get an item, under a localized name, only
                            // for the three keys checked below.
                            if (manufacturer == MANUFACTURER_STANDARDFREQUENCIES)
                            {
                                if (pair.Key == "Third octave bands 100Hz-10kHz")
                                {
                                    comboBox.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = $"{manufacturerName} {AlfPageLanguage.StandardFrequenciesModelThirdOctave.GetText()}", Tag = pair.Value });
                                }
                                else if (pair.Key == "Octave bands 125-8kHz")
                                {
                                    comboBox.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = $"{manufacturerName} {AlfPageLanguage.StandardFrequenciesModelOctave.GetText()}", Tag = pair.Value });
                                }
                                else if (pair.Key == "Audiometer frequencies")
                                {
                                    comboBox.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = $"{manufacturerName} {AlfPageLanguage.StandardFrequenciesModelAudiometer.GetText()}", Tag = pair.Value });
                                }
                            }
                            else
                            {
                                comboBox.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = $"{manufacturerName} {pair.Key}", Tag = pair.Value });
                            }
                            if (!pair.Equals(alf))
                            {
                                var separator = new System.Windows.Controls.ComboBoxItem()
                                {
                                    Style = whiteSeparatorStyle,
                                    IsEnabled = false,
                                    Tag = TAG_SEPARATOR
                                };
                                comboBox.Items.Add(separator);
                            }
                        }
                    }

                    comboBox.SelectedValuePath = "Tag";
                    _originalModelItems = comboBox.Items.Cast<System.Windows.Controls.ComboBoxItem>().ToList();
                }
                else
                {
                    // Single manufacturer: the models keep the dictionary's order, unlike the
                    // sorted 'all brands' branch, and only the last model has no separator.
                    var manufacturerName = manufacturer;
                    if (manufacturer == CommonLangauge.calibration.GetText())
                    {
                        manufacturer = MANUFACTURER_CALIBRATION;
                        manufacturerName = CommonLangauge.calibration.GetText();
                    }
                    if (manufacturer == AlfPageLanguage.ManufacturerStandardFrequencies.GetText())
                    {
                        manufacturer = MANUFACTURER_STANDARDFREQUENCIES;
                        manufacturerName = AlfPageLanguage.ManufacturerStandardFrequencies.GetText();
                    }

                    Style whiteSeparatorStyle = Application.Current.FindResource("whiteSeparatorStyle") as Style;
                    var manufacturerModelDictionary = HearingAidsHelper.Data.ActiveManufacturerList;
                    comboBox.Items.Clear();
                    if (comboBox.SelectedItem == null)
                    {
                        comboBox.Text = AlfPageLanguage.modelButton.GetText();
                    }
                    var sortedList = new List<KeyValuePair<string, string>>();
                    foreach (var pair in manufacturerModelDictionary[manufacturer])
                    {
                        sortedList.Add(pair);
                    }
                    var alf = sortedList.Last();

                    foreach (var pair in sortedList)
                    {
                        if (manufacturer == MANUFACTURER_STANDARDFREQUENCIES)
                        {
                            if (pair.Key == "Third octave bands 100Hz-10kHz")
                            {
                                comboBox.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = $"{manufacturerName} {AlfPageLanguage.StandardFrequenciesModelThirdOctave.GetText()}", Tag = pair.Value });
                            }
                            else if (pair.Key == "Octave bands 125-8kHz")
                            {
                                comboBox.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = $"{manufacturerName} {AlfPageLanguage.StandardFrequenciesModelOctave.GetText()}", Tag = pair.Value });
                            }
                            else if (pair.Key == "Audiometer frequencies")
                            {
                                comboBox.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = $"{manufacturerName} {AlfPageLanguage.StandardFrequenciesModelAudiometer.GetText()}", Tag = pair.Value });
                            }
                        }
                        else
                        {
                            comboBox.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = $"{manufacturerName} {pair.Key}", Tag = pair.Value });
                        }
                        if (!pair.Equals(alf))
                        {
                            var separator = new System.Windows.Controls.ComboBoxItem()
                            {
                                Style = whiteSeparatorStyle,
                                IsEnabled = false,
                                Tag = TAG_SEPARATOR
                            };
                            comboBox.Items.Add(separator);
                        }
                    }

                    comboBox.SelectedValuePath = "Tag";
                    _originalModelItems = comboBox.Items.Cast<System.Windows.Controls.ComboBoxItem>().ToList();
                }
            }
        }

        /// <summary>
        /// Opens the drop-down with an empty text box ready for typing. If the toggle was just
        /// pressed while the list was open, focus is cleared and the flag consumed instead, so a
        /// closing click does not reopen the list.
        /// </summary>
        private void ComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as System.Windows.Controls.ComboBox;
            if (_suppressOpen == true)
            {
                Keyboard.ClearFocus();
                _suppressOpen = false;
                return;
            }
            comboBox.Text = "";
            comboBox.IsDropDownOpen = true;
        }

        private void ComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Hooks into the template parts once they exist. The key handlers are added with
        /// handledEventsToo = true, so they fire even after the combo box has handled the key. Each
        /// handler is removed first so repeated Loaded events do not stack duplicates; this works
        /// because delegates to the same method and target compare equal.
        /// </summary>
        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            var combo = sender as System.Windows.Controls.ComboBox;

            if (combo != null)
            {
                var toggleButton = combo.Template.FindName("ToggleButton", combo) as System.Windows.Controls.Primitives.ToggleButton;
                if (toggleButton != null)
                {

                    toggleButton.PreviewMouseLeftButtonDown -= ToggleButton_PreviewMouseLeftButtonDown;
                    toggleButton.PreviewMouseLeftButtonDown += ToggleButton_PreviewMouseLeftButtonDown;
                }
                var editableTextBox = combo.Template.FindName("PART_EditableTextBox", combo) as System.Windows.Controls.TextBox;
                if (editableTextBox != null)
                {
                    editableTextBox.RemoveHandler(System.Windows.Controls.TextBox.PreviewKeyDownEvent, new KeyEventHandler(ComboBox_PreviewKeyDown));
                    editableTextBox.AddHandler(System.Windows.Controls.TextBox.PreviewKeyDownEvent, new KeyEventHandler(ComboBox_PreviewKeyDown), true);

                    combo.RemoveHandler(System.Windows.Controls.ComboBox.KeyDownEvent, new KeyEventHandler(BlockNavigation));
                    combo.AddHandler(System.Windows.Controls.ComboBox.KeyDownEvent, new KeyEventHandler(BlockNavigation), true);
                }
            }
        }

        /// <summary>
        /// Stops the combo box's own Up/Down selection change; the arrow keys move the pseudo-hover
        /// through ComboBox_PreviewKeyDown instead.
        /// </summary>
        private void BlockNavigation(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Records whether this press will close an open drop-down; ComboBox_GotFocus reads the
        /// flag and clears it.
        /// </summary>
        private void ToggleButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var toggleButton = sender as System.Windows.Controls.Primitives.ToggleButton;
            var comboBox = (System.Windows.Controls.ComboBox)toggleButton.TemplatedParent;

            if (comboBox.IsDropDownOpen)
            {
                _suppressOpen = true;
            }
            else
            {
                _suppressOpen = false;
            }
        }

        /// <summary>
        /// Leaves the box consistent: filter cleared, caret at the end, placeholder text when
        /// nothing is selected, and any selection dropped while the text still equals a
        /// placeholder. Focus then moves to the page, so the next click raises GotFocus again.
        /// </summary>
        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            var comboBox = sender as System.Windows.Controls.ComboBox;

            var editableTextBox = comboBox.Template.FindName("PART_EditableTextBox", comboBox) as System.Windows.Controls.TextBox;
            _filterText = "";

            if (editableTextBox != null)
            {
                editableTextBox.Select(editableTextBox.Text.Length, 0);
            }

            if (comboBox.SelectedItem == null)
            {
                if (comboBox.Name == "AlfFirstModelBox")
                {
                    comboBox.Text = AlfPageLanguage.modelButton.GetText();
                }
                else
                {
                    comboBox.Text = AlfPageLanguage.selectButton.GetText();
                }
            }

            if (comboBox.SelectedItem != null && comboBox.Text == AlfPageLanguage.modelButton.GetText())
            {
                comboBox.SelectedItem = null;
            }

            if (comboBox.SelectedItem != null && comboBox.Text == AlfPageLanguage.selectButton.GetText())
            {
                comboBox.SelectedItem = null;
            }

            Keyboard.ClearFocus();
            this.Focus();

            System.Threading.Thread.Sleep(10); //appears to be required

            this.Focus();
        }

        /// <summary>
        /// Each opening resets the anchor frequencies and refills the list from scratch, then
        /// clears the selection so typing starts from an empty box. The model box reads the brand
        /// box's selected item; AlfFirstBrandBox_SelectionChanged hides the model box while no
        /// brand is selected.
        /// </summary>
        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            var comboBox = sender as System.Windows.Controls.ComboBox;

            Settings.ResetAnchorFrequencies();

            if (comboBox.Name == "AlfFirstBrandBox")
            {
                FillBlueDropDownMenuManufacturers(AlfFirstBrandBox, HearingAidsHelper.Data.ActiveManufacturerList.Keys.ToArray());
                comboBox.SelectedItem = null;
                if (_isKeyUpDownClicked == false)
                {
                    comboBox.Text = "";
                }
            }

            if (comboBox.Name == "AlfFirstModelBox")
            {
                System.Windows.Controls.ComboBoxItem selectedItem = (System.Windows.Controls.ComboBoxItem)AlfFirstBrandBox.SelectedItem;
                FillBlueDropDownMenuModels(comboBox, selectedItem.Content.ToString());
                comboBox.SelectedItem = null;
                if (_isKeyUpDownClicked == false)
                {
                    comboBox.Text = "";
                }
            }
        }

        /// <summary>
        /// Acts only on the editable text box inside a combo box. Return commits the pseudo-hovered
        /// item and leaves the box. Up and Down move the pseudo-hover by one and are marked
        /// handled, so the text box neither moves its caret nor changes the selection.
        /// </summary>
        private void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is System.Windows.Controls.TextBox textBox) || !(textBox.TemplatedParent is System.Windows.Controls.ComboBox combo)) return;

            if (e.Key == Key.Return)
            {
                _isKeyUpDownClicked = false;
                combo.SelectedItem = possibleSelectedItem;

                textBox.Select(textBox.Text.Length, 0);
                Keyboard.ClearFocus();
                this.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Down)
            {
                MovePossibleSelectedItem(combo, textBox, 1);
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                MovePossibleSelectedItem(combo, textBox, -1);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Moves the pseudo-hover among non-separator items. The selection is cleared and the typed
        /// filter restored first, so the text does not jump to the hovered item. With nothing
        /// hovered yet, the first item is hovered and direction is ignored; an item no longer in
        /// the list restarts at index 0; a move past either end is ignored. Example: A, B, C with B
        /// hovered: Down gives C, a second Down does nothing.
        /// </summary>
        private void MovePossibleSelectedItem(System.Windows.Controls.ComboBox comboBox, System.Windows.Controls.TextBox textBox, int direction)
        {
            comboBox.SelectedItem = null;
            comboBox.Text = _filterText;
            textBox.Select(textBox.Text.Length, 0);

            if (possibleSelectedItem != null)
            {
                var filteredItems = comboBox.Items.Cast<System.Windows.Controls.ComboBoxItem>().Where(i => i.Tag?.ToString() != TAG_SEPARATOR).ToList();
                int currentIndex = filteredItems.IndexOf(possibleSelectedItem);
                int newIndex = currentIndex < 0 ? 0 : (currentIndex + direction);

                if (newIndex >= 0 && newIndex < filteredItems.Count)
                {
                    ComboBoxHelper.SetIsPseudoHovered(possibleSelectedItem, false);
                    possibleSelectedItem = filteredItems[newIndex];
                    ComboBoxHelper.SetIsPseudoHovered(possibleSelectedItem, true);

                    // BringIntoView scrolls the open list so that the newly hovered item is
                    // visible.
                    var container = comboBox.ItemContainerGenerator.ContainerFromItem(possibleSelectedItem) as FrameworkElement;
                    container?.BringIntoView();

                    comboBox.IsDropDownOpen = true;
                }
            }
            else
            {
                var filteredItems = comboBox.Items.Cast<System.Windows.Controls.ComboBoxItem>().Where(i => i.Tag?.ToString() != TAG_SEPARATOR).ToList();
                if (filteredItems.Count == 0)
                {
                    return;
                }
                possibleSelectedItem = filteredItems.First();
                ComboBoxHelper.SetIsPseudoHovered(possibleSelectedItem, true);
            }
        }

        /// <summary>
        /// Filters the open list as the user types. Items are rebuilt from the saved original list,
        /// separators are dropped and re-added after each match, and the trailing one is removed.
        /// An item matches when any suffix of its words starts with the text, ignoring case: 'Brand
        /// Model X' yields 'Brand Model X', 'Model X' and 'X', so 'mod' matches but 'odel' does
        /// not. The first match becomes the pseudo-hovered item.
        /// </summary>
        private void ComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Arrow keys are handled in PreviewKeyDown; a rebuild here would replace the hovered
            // item with the first match.
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                return;
            }

            var comboBox = sender as System.Windows.Controls.ComboBox;
            List<System.Windows.Controls.ComboBoxItem> originalItems;
            // Any box other than the model box is filtered from the brand list.
            if (comboBox.Name == "AlfFirstModelBox")
            {
                originalItems = _originalModelItems;
            }
            else
            {
                originalItems = _originalBrandItems;
            }

            string filter = comboBox.Text;
            _filterText = filter;
            Style whiteSeparatorStyle = Application.Current.FindResource("whiteSeparatorStyle") as Style;

            comboBox.Items.Clear();

            Boolean itemSelected = false;
            foreach (var wholeItem in originalItems)
            {
                var tag = wholeItem.Tag as string;
                if (tag != null && tag == TAG_SEPARATOR)
                {
                    continue;
                }
                string content = wholeItem.Content.ToString();
                var addItem = false;
                if (string.IsNullOrEmpty(filter))
                {
                    addItem = true;
                }
                else
                {
                    string[] words = content.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    var possibleSubstrings = new List<string>();

                    for (int i = 0; i < words.Length; i++)
                    {
                        string sub = string.Join(" ", words.Skip(i));
                        possibleSubstrings.Add(sub);
                    }
                    addItem = possibleSubstrings.Any(c => c.StartsWith(filter, StringComparison.OrdinalIgnoreCase));
                }

                if (addItem)
                {
                    comboBox.Items.Add(wholeItem);
                    var separator = new System.Windows.Controls.ComboBoxItem()
                    {
                        Style = whiteSeparatorStyle,
                        IsEnabled = false,
                        Tag = TAG_SEPARATOR
                    };
                    comboBox.Items.Add(separator);
                }

                if (addItem == true && itemSelected == false)
                {
                    itemSelected = true;
                    if (possibleSelectedItem != null)
                    {
                        ComboBoxHelper.SetIsPseudoHovered(possibleSelectedItem, false);
                    }
                    possibleSelectedItem = wholeItem;
                    ComboBoxHelper.SetIsPseudoHovered(possibleSelectedItem, true);
                }
            }


            // Removes the separator added after the last match; with no match the list stays
            // empty.
            if (comboBox.Items.Count > 0)
            {
                comboBox.Items.RemoveAt(comboBox.Items.Count - 1);
            }

            comboBox.IsDropDownOpen = true;
        }


        /// <summary>
        /// Reacts to a selection change by checking AlfFirstModelBox. A chosen model resets the
        /// mode to expanded, loads anchors and then frequencies (which read the anchors back from
        /// Settings), writes the anchor line and shows the start, report and anchor controls. With
        /// no model those controls are hidden.
        /// </summary>
        private void AlfFirstBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ExpandedModeToggleButton.IsChecked = true;
            isUsingExpandedMode = true;

            if (AlfFirstModelBox.SelectedValue != null)
            {
                var comboBox = sender as System.Windows.Controls.ComboBox;

                var editableTextBox = comboBox.Template.FindName("PART_EditableTextBox", comboBox) as System.Windows.Controls.TextBox;
                if (editableTextBox != null)
                {
                    editableTextBox.Select(editableTextBox.Text.Length, 0);
                }

                GetAnchorFrequencies();
                GetFrequencies();
                RefreshAnchorText();

                AnchorListText.Content = "";

                for (int i = 0; i < Settings.AnchorFrequencies.Count; i++)
                {
                    AnchorListText.Content += $"{AlfMainStepLanguage.testingAnchor.GetText()} {i + 1}: {Settings.AnchorFrequencies[i]} Hz";
                    if (i + 1 != Settings.AnchorFrequencies.Count)
                    {
                        AnchorListText.Content += $" | ";
                    }
                }

                StartButton.Visibility = Visibility.Visible;
                LabelAnchor.Visibility = Visibility.Visible;
                ReportButton.Visibility = Visibility.Visible;
            }
            else
            {
                this.StartButton.Visibility = Visibility.Hidden;
                this.ReportButton.Visibility = Visibility.Hidden;
                this.ExpandedModeToggleButton.Visibility = Visibility.Hidden;
                this.MoreChannelLabel.Visibility = Visibility.Hidden;
                this.LessChannelLabel.Visibility = Visibility.Hidden;
                this.LabelAnchor.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Writes the anchors on one line, numbered from 1 and joined by ' | '. For anchors 500 and
        /// 2000 it gives '&lt;label&gt; 1: 500 Hz | &lt;label&gt; 2: 2000 Hz'; an empty list leaves
        /// the text empty.
        /// </summary>
        public void RefreshAnchorText()
        {
            AnchorListText.Content = "";
            for (int i = 0; i < Settings.AnchorFrequencies.Count; i++)
            {
                AnchorListText.Content += $"{AlfMainStepLanguage.testingAnchor.GetText()} {i + 1}: {Settings.AnchorFrequencies[i]} Hz";
                if (i + 1 != Settings.AnchorFrequencies.Count)
                {
                    AnchorListText.Content += $" | ";
                }
            }
        }

        /// <summary>
        /// A chosen brand refills the model list from the item's display text and shows the model
        /// box; the mode toggle, channel labels and anchor label stay hidden until a model is
        /// picked. Clearing the brand also hides the model box and clears the model selection.
        /// </summary>
        private void AlfFirstBrandBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AlfFirstBrandBox.SelectedValue != null)
            {
                System.Windows.Controls.ComboBoxItem combo = (System.Windows.Controls.ComboBoxItem)AlfFirstBrandBox.SelectedItem;
                FillBlueDropDownMenuModels(AlfFirstModelBox, combo.Content.ToString());

                AlfFirstModelBox.Visibility = Visibility.Visible;
                ExpandedModeToggleButton.Visibility = Visibility.Hidden;

                this.MoreChannelLabel.Visibility = Visibility.Hidden;
                this.LessChannelLabel.Visibility = Visibility.Hidden;
                LabelAnchor.Visibility = Visibility.Collapsed;
            }
            else
            {
                AlfFirstModelBox.Visibility = Visibility.Hidden;
                ExpandedModeToggleButton.Visibility = Visibility.Hidden;
                this.MoreChannelLabel.Visibility = Visibility.Hidden;
                this.LessChannelLabel.Visibility = Visibility.Hidden;
                LabelAnchor.Visibility = Visibility.Collapsed;
                AlfFirstModelBox.SelectedItem = null;
            }
        }

        /// <summary>
        /// Switches between the expanded and reduced channel sets. A click on the Label beside the
        /// toggle flips the toggle here, and a null state stays null. The checked state picks which
        /// stored anchor and available lists go to Settings, GetFrequencies updates
        /// Settings.Frequencies, and all playback stops. Step four receives !_hasStarted and step
        /// five true for their band switch.
        /// </summary>
        private async void CompactModeCheckbox_Click(object sender, RoutedEventArgs e)
        {
            if (sender.GetType().ToString() == "System.Windows.Controls.Label")
            {
                ExpandedModeToggleButton.IsChecked = ExpandedModeToggleButton.IsChecked == null ? null : !ExpandedModeToggleButton.IsChecked;
            }

            if (ExpandedModeToggleButton.IsChecked == true)
            {
                isUsingExpandedMode = true;
                Settings.SetAnchorFrequencies(_anchors_expanded, _available_frequencies_expanded);
            }
            else
            {
                isUsingExpandedMode = false;
                Settings.SetAnchorFrequencies(_anchors_reduced, _available_frequencies_reduced);
            }

            GetFrequencies();

            AnchorListText.Content = "";

            for (int i = 0; i < Settings.AnchorFrequencies.Count; i++)
            {
                AnchorListText.Content += $"{AlfMainStepLanguage.testingAnchor.GetText()} {i + 1}: {Settings.AnchorFrequencies[i]} Hz";
                if (i + 1 != Settings.AnchorFrequencies.Count)
                {
                    AnchorListText.Content += $" | ";
                }
            }

            Player.StopAllPlayingDevices();


            if (_alfStepFour != null)
            {
                _alfStepFour.StopAll();
                _alfStepFour.FrequencyBandSwitch(!_hasStarted);
            }


            if (_alfStepFive != null)
            {
                _alfStepFive.StopAll();
                _alfStepFive.FrequencyBandSwitch(true);
            }

        }

        /// <summary>
        /// Computes narrow-band noise for levels 15, 25 and 35, every calibrator frequency and both
        /// sides, writing each signal to '&lt;level&gt;_KU_&lt;frequency&gt;_Hz_&lt;side&gt;.dat'
        /// in a temp subfolder: a header line, then one buffer sample per line. The duration is
        /// FrequencyDuration × 1000, so 1.5 gives 1500. A failing signal writes its error to a
        /// relative file name, which lands in the working directory, and the loop continues.
        /// </summary>
        private void OnCalculateAllSignals(object sender, RoutedEventArgs e)
        {
            try
            {
                string tempFolder = Path.Combine(Path.GetTempPath(), "smartALF Narrowband signals");
                if (!Directory.Exists(tempFolder))
                {
                    Directory.CreateDirectory(tempFolder);
                }

                short[] allFrequencies = Calculator.CalibratorPublic.GetAllFrequencies();
                int[] allLevels = { 15, 25, 35 };
                foreach (int level in allLevels)
                {
                    foreach (short frequency in allFrequencies)
                    {
                        foreach (Enm_Side side in new[] { Enm_Side.Right, Enm_Side.Left })
                        {
                            try
                            {
                                string fileName = $"{level}_KU_{frequency}_Hz_{side}.dat";

                                string absFile = Path.Combine(tempFolder, fileName);

                                LevelGainAndBuffer result = Calculator.Calculate_NarrowBandNoise(level, frequency, side, (int)(Properties.Settings.Default.FrequencyDuration * 1000));

                                using (var sw = new StreamWriter(absFile, append: false, encoding: System.Text.Encoding.UTF8))
                                {
                                    sw.WriteLine($"{level} KU, {frequency} Hz, {side}, {result.Level} dB Level, {result.PresentationLevel} dB Presentation Level, {result.Gain} Gain");
                                    foreach (int item in result.Buffer)
                                    {
                                        sw.WriteLine(item);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                File.WriteAllText($"{level}_KU_{frequency}_Hz_{side}_error.txt", ex.FullMessage_ForUI());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleLocalError(ex, "while calculating all signals and writing them to file");
            }
        }

        public AlfStepOne GetAlfStepOne()
        {
            return _alfStepOne;
        }

        public AlfStepTwo GetAlfStepTwo()
        {
            return _alfStepTwo;
        }

        public AlfStepThree GetAlfStepThree()
        {
            return _alfStepThree;
        }

        public AlfStepFour GetAlfStepFour()
        {
            return _alfStepFour;
        }

        public AlfStepFive GetAlfStepFive()
        {
            return _alfStepFive;
        }

        public AlfStepSix GetAlfStepSix()
        {
            return _alfStepSix;
        }

        /// <summary>
        /// The button has three roles, chosen by CurrentStep and by its current text. On step one
        /// it asks whether to restart. With the 'back to start' text, set when the user leaves step
        /// one, it returns to step one without resetting any data. Otherwise Start runs, as a
        /// restart when the text is the restart text.
        /// </summary>
        private async void StartButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (CurrentStep == 1)
            {
                // Yes can first offer to print or discard unreported data; Cancel in that second
                // box aborts the restart.
                TouchMessageBoxResult userResult = TouchMessageBox.Show(AlfPageLanguage.shallRestartCancelQuestion.GetText(), TouchMessageBoxButton.YesNo, "smartALF");
                switch (userResult)
                {
                    case TouchMessageBoxResult.Yes:
                        try
                        {
                            if (HasDataObserver.HasDataStatus == Enm_HasDataStatus.has_unreported_data__basic_and_frequency_dependent)
                            {
                                switch (TouchMessageBox.Show(AlfPageLanguage.shallRestartQuestion.GetText(), TouchMessageBoxButton.YesNoCancel, $"smartALF", AlfPageLanguage.printReport.GetText(), AlfPageLanguage.deleteData.GetText()))
                                {
                                    case TouchMessageBoxResult.Yes:
                                        ReportButton_OnClick(sender, e);
                                        break;
                                    case TouchMessageBoxResult.No:
                                        HasDataObserver.Reset_HasData();
                                        break;
                                    case TouchMessageBoxResult.Cancel:
                                        return;
                                }
                            }
                            CancelALF();
                            StartButton.Content = CommonLangauge.start.GetText();
                        }
                        catch (Exception ex)
                        {
                            await this.HandleLocalError(ex, "while handling \"cancel ALF\" request");
                        }
                        break;
                    case TouchMessageBoxResult.No:
                        break;
                }
                return;
            }

            if (StartButton.Content.ToString() == AlfPageLanguage.BackToStartButton.GetText())
            {
                // Playback of the comparison steps is stopped before the page jumps back to step
                // one.
                if (CurrentStep == 4)
                {
                    _alfStepFour.StopAll();
                }
                if (CurrentStep == 5)
                {
                    _alfStepFive.StopAll();
                }

                await _signalRClient.SendTemplate("Idle");

                NextButton.Content = AlfPageLanguage.next.GetText();

                UpdateNextButtonStatus(Instance._alfStepOne.AreBothCheckBoxesChecked);

                Step1.IsCurrentStep = true;
                BackButton.Visibility = Visibility.Hidden;
                MainScreen._overlay.BackButtonOverlay.Visibility = Visibility.Hidden;
                MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepOneOverlay;

                StartButton.Content = AlfPageLanguage.restartButton.GetText();
                StartButton.ToolTip = AlfPageLanguage.restartButtonToolTip.GetText();

                OverlayButton.Visibility = Visibility.Visible;
                BottomSection.Visibility = Visibility.Visible;

                CurrentStep = 1;

                PrepareContentChange(_alfStepOne);
                UpdateCurrentContentFrame(_alfStepOne);
            }
            else if (Start(StartButton.Content.ToString() == AlfPageLanguage.restartButton.GetText(), sender, e))
            {
                // Start returns false only after it has cancelled for a restart; the button then
                // keeps the start text set there.
                StartButton.Content = AlfPageLanguage.restartButton.GetText();
                StartButton.ToolTip = AlfPageLanguage.restartButtonToolTip.GetText();
                _hasStarted = true;
            }
        }

        /// <summary>
        /// Either restarts or begins a fitting. With shallRestart it waits for reporting and
        /// settles unreported data (print, discard or cancel), then cancels the fitting and returns
        /// false; a cancel returns true, so the caller keeps the started state. presetResult
        /// replaces the dialog. Without shallRestart it shows step one, resets progress, enables
        /// the progress-bar steps, locks the selection boxes and returns true.
        /// </summary>
        public bool Start(bool shallRestart, object sender = null, RoutedEventArgs e = null, TouchMessageBoxResult? presetResult = null)
        {
            if (shallRestart)
            {
                HasDataObserver.WaitForReporting();
                if (HasDataObserver.HasDataStatus == Enm_HasDataStatus.has_unreported_data__basic_and_frequency_dependent)
                {
                    TouchMessageBoxResult userResult = TouchMessageBoxResult.Cancel;
                    if (presetResult.HasValue)
                    {
                        userResult = presetResult.Value;
                    }
                    else
                    {
                        userResult = TouchMessageBox.Show(AlfPageLanguage.shallRestartQuestion.GetText(), TouchMessageBoxButton.YesNoCancel, $"smartALF", AlfPageLanguage.printReport.GetText(), AlfPageLanguage.deleteData.GetText());
                    }

                    switch (userResult)
                    {
                        case TouchMessageBoxResult.Yes:
                            ReportButton_OnClick(sender, e);
                            break;
                        case TouchMessageBoxResult.No:
                            HasDataObserver.Reset_HasData();
                            break;
                        case TouchMessageBoxResult.Cancel:
                            return true;
                        // Any other result behaves like Cancel.
                        default:
                            return true;
                    }
                }

                StartButton.Content = CommonLangauge.start.GetText();
                CancelALF();
                return false;
            }

            // Outside expert mode only step one is reachable at the start; expert mode opens all
            // six.
            MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepOneOverlay;
            SideBarButton.Visibility = Visibility.Collapsed;
            BottomSection.Visibility = Visibility.Visible;
            NextButton.IsEnabled = _alfStepOne.AreBothCheckBoxesChecked;
            MainScreen._overlay.NextButtonOverlay.IsEnabled = _alfStepOne.AreBothCheckBoxesChecked;
            BackButton.Visibility = Visibility.Collapsed;
            MainScreen._overlay.BackButtonOverlay.Visibility = Visibility.Collapsed;
            ProgressStep = 0;

            CurrentStep = 1;

            if (Properties.Settings.Default.ExpertMode == true)
            {
                ProgressBar.IsStepOneEnabled = true;
                ProgressBar.IsStepTwoEnabled = true;
                ProgressBar.IsStepThreeEnabled = true;
                ProgressBar.IsStepFourEnabled = true;
                ProgressBar.IsStepFiveEnabled = true;
                ProgressBar.IsStepSixEnabled = true;
            }
            else
            {
                ProgressBar.IsStepOneEnabled = true;
                ProgressBar.IsStepTwoEnabled = false;
                ProgressBar.IsStepThreeEnabled = false;
                ProgressBar.IsStepFourEnabled = false;
                ProgressBar.IsStepFiveEnabled = false;
                ProgressBar.IsStepSixEnabled = false;
            }

            AlfStarted = true;

            Step1.IsCurrentStep = true;
            PrepareContentChange(_alfStepOne);
            ContentFrame.Content = _alfStepOne;

            // The hearing-aid choice is fixed while a fitting runs; CancelALF enables both boxes
            // again.
            AlfFirstBrandBox.IsEnabled = false;
            AlfFirstModelBox.IsEnabled = false;
            ToggleTopGridButton.Visibility = Visibility.Visible;
            OverlayButton.Visibility = Visibility.Visible;

            if (_alfStepFive != null)
            {
                _alfStepFive.PopulateList();
            }
            return true;
        }

        /// <summary>
        /// Collapses the selection row to zero height or restores it to 140, and moves the toggle
        /// button and the progress-bar margins to match.
        /// </summary>
        private void ToggleTopGridButton_Click(object sender, RoutedEventArgs e)
        {
            if (TopGridContentisExpanded == true)
            {
                HearingAidSelection.RowDefinitions[0].Height = new GridLength(0);
                ToggleTopGridButton.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                ToggleTopGridButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                ToggleTopGridButton.Margin = new Thickness(0, 0, 0, -20);
                ProgressBar.Margin = new Thickness(40, 25, 40, 5);
            }
            else
            {
                HearingAidSelection.RowDefinitions[0].Height = new GridLength(140);
                ToggleTopGridButton.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                ToggleTopGridButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                ToggleTopGridButton.Margin = new Thickness(0, 0, 0, 0);
                ProgressBar.Margin = new Thickness(40, 15, 40, 5);
            }

            TopGridContentisExpanded = !TopGridContentisExpanded;
        }

        /// <summary>
        /// Expects a model to be selected; the result is built from the item's display text.
        /// </summary>
        public ResultData_General GetResult_General()
        {
            return new ResultData_General((AlfFirstModelBox.SelectedItem as System.Windows.Controls.ComboBoxItem).Content.ToString());
        }

        /// <summary>
        /// The ALF step results are included only when at least one comparison state was adjusted.
        /// Otherwise those parts are null and only RevoloudMainPage's result is filled. Any failure
        /// is rethrown, wrapped with this method's context.
        /// </summary>
        public ResultData GetResultWithRevoloud()
        {
            try
            {
                bool hasComparisonData = Instance._allComparisonStates.Any(state => state.IsAdjusted);

                var x = new ResultData(hasComparisonData ? GetResult_General() : null,
                               hasComparisonData ? _alfStepThree.GetResult() : null,
                               hasComparisonData ? _alfStepFour.GetResult() : null,
                               hasComparisonData ? _alfStepFive.GetResult() : null,
                               hasComparisonData ? _alfStepSix.GetResult() : null,
                               RevoloudMainPage.Instance.GetResult());
                return x;
            }
            catch (Exception ex)
            {
                throw new Exception($"ALFPage.GetResult error: ", ex);
            }
        }

        private async void ReportButton_OnClick(object sender, RoutedEventArgs e)
        {
            await Report();
        }

        /// <summary>
        /// Raised at the end of every report, whether printing succeeded or not.
        /// </summary>
        public static event Action PrintingFinished;

        /// <summary>
        /// Blocks closing, subscribes the unblocking callback and then reports. Because Report
        /// raises PrintingFinished in a finally block, closing is unblocked even when printing
        /// fails.
        /// </summary>
        public async Task ReportAndCloseProgram()
        {
            try
            {
                AppCloseBlocker.BlockAppClosing();

                PrintingFinished += CloseProgram_AfterPrinting;

                await Report();
            }
            catch (Exception ex)
            {
                await this.HandleLocalError(ex, "while creating final report and then closing smartALF");
            }
        }

        /// <summary>
        /// Same sequence as ReportAndCloseProgram, but through CombinedReport.
        /// </summary>
        public async Task CombinedReportAndCloseProgram()
        {
            try
            {
                AppCloseBlocker.BlockAppClosing();

                PrintingFinished += CloseProgram_AfterPrinting;

                await CombinedReport();
            }
            catch (Exception ex)
            {
                await this.HandleLocalError(ex, "while creating final report and then closing smartALF");
            }
        }

        private void CloseProgram_AfterPrinting()
        {
            try
            {
                AppCloseBlocker.UnblockAppClosing();
            }
            catch (Exception ex)
            {
                this.HandleLocalError(ex, "while closing program after last print - please close program manually");
            }
        }

        /// <summary>
        /// Disables the report button while printing. In finally it restores the button and raises
        /// PrintingFinished, each in its own try, so a failure in one still lets the other run.
        /// Printing errors reach the outer catch only after that cleanup.
        /// </summary>
        public async Task Report()
        {
            try
            {
                this.ReportButton.IsEnabled = false;
                this.ReportButton.Content = AlfPageLanguage.reportButton_reportRunning.GetText();

                try
                {
                    await ALFPrinter.PrintReport(GetResultWithRevoloud());
                }
                finally
                {
                    try
                    {
                        this.ReportButton.IsEnabled = true;
                        this.ReportButton.Content = AlfPageLanguage.reportButton.GetText();
                    }
                    catch (Exception ex)
                    {
                        await this.HandleLocalError(ex, "while restoring program after printing has finished");
                    }

                    try
                    {
                        if (PrintingFinished != null)
                        {
                            PrintingFinished.Invoke();
                        }
                    }
                    catch (Exception ex)
                    {
                        await this.HandleLocalError(ex, "while handling \"printing finished\" event");
                    }
                }
            }
            catch (Exception ex)
            {
                await this.HandleLocalError(ex, "while creating report");
            }
        }

        /// <summary>
        /// Runs the same steps as Report, including restoring the button and raising
        /// PrintingFinished.
        /// </summary>
        public async Task CombinedReport()
        {
            try
            {
                this.ReportButton.IsEnabled = false;
                this.ReportButton.Content = AlfPageLanguage.reportButton_reportRunning.GetText();

                try
                {
                    await ALFPrinter.PrintReport(GetResultWithRevoloud());
                }
                finally
                {
                    try
                    {
                        this.ReportButton.IsEnabled = true;
                        this.ReportButton.Content = AlfPageLanguage.reportButton.GetText();
                    }
                    catch (Exception ex)
                    {
                        await this.HandleLocalError(ex, "while restoring program after printing has finished");
                    }

                    try
                    {
                        if (PrintingFinished != null)
                        {
                            PrintingFinished.Invoke();
                        }
                    }
                    catch (Exception ex)
                    {
                        await this.HandleLocalError(ex, "while handling \"printing finished\" event");
                    }
                }
            }
            catch (Exception ex)
            {
                await this.HandleLocalError(ex, "while creating report");
            }
        }

        /// <summary>
        /// Waits for any running reporting; if unreported data exist, it asks whether to report
        /// first. Yes prints and then cancels, No prepares and resets the data and then cancels,
        /// and Cancel or any other answer keeps the fitting running. Errors from the data check or
        /// from printing are wrapped and handled as one cancel failure.
        /// </summary>
        private async void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    HasDataObserver.WaitForReporting();
                    if (HasDataObserver.HasDataStatus == Enm_HasDataStatus.has_unreported_data__basic_and_frequency_dependent)
                    {
                        switch (this.ShowMessageBoxWithResult(AlfPageLanguage.shallReportBeforeCancellingQuestion.GetText(), TouchMessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes))
                        {
                            default: return;
                            case TouchMessageBoxResult.Yes:
                                await Report();
                                break;
                            case TouchMessageBoxResult.No:
                                HasDataObserver.Prepare_Resetting_Data();
                                HasDataObserver.Reset_HasData();
                                break;
                            case TouchMessageBoxResult.Cancel:
                                return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception($"Error while controlling data status or printing: ", ex);
                }

                CancelALF();
            }
            catch (Exception ex)
            {
                await this.HandleLocalError(ex, "while handling \"cancel ALF\" request");
            }
        }

        /// <summary>
        /// Resets to the state before Start. Step marks, progress-bar access and CurrentStep go
        /// back to zero, the selection boxes are enabled, the expanded mode and its anchors are
        /// restored, data flags are reset, binaural mode is back to parallel, the step objects are
        /// rebuilt and the overview page is shown. Being async void, it returns to the caller
        /// before the viewer messages complete.
        /// </summary>
        public async void CancelALF()
        {
            Step1.IsChecked = false;
            Step2.IsChecked = false;
            Step3.IsChecked = false;
            Step4.IsChecked = false;
            Step5.IsChecked = false;
            Step6.IsChecked = false;

            ProgressBar.IsStepOneEnabled = false;
            ProgressBar.IsStepTwoEnabled = false;
            ProgressBar.IsStepThreeEnabled = false;
            ProgressBar.IsStepFourEnabled = false;
            ProgressBar.IsStepFiveEnabled = false;
            ProgressBar.IsStepSixEnabled = false;

            Step1.IsCurrentStep = false;
            Step2.IsCurrentStep = false;
            Step3.IsCurrentStep = false;
            Step4.IsCurrentStep = false;
            Step5.IsCurrentStep = false;
            Step6.IsCurrentStep = false;

            AlfFirstBrandBox.IsEnabled = true;
            AlfFirstModelBox.IsEnabled = true;
            AlfStarted = false;
            ProgressStep = 0;

            CurrentStep = 0;
            ProgressBar.CurrentStep = 0;
            ProgressBar.ResetProgressBar();

            DisabledOverlay.Visibility = Visibility.Hidden;
            ToggleTopGridButton.Visibility = Visibility.Hidden;
            OverlayButton.Visibility = Visibility.Hidden;

            StartButton.Content = CommonLangauge.start.GetText();

            _hasStarted = false;

            ExpandedModeToggleButton.IsChecked = true;
            isUsingExpandedMode = true;
            // The expanded set is restored before GetFrequencies, which copies the anchors back
            // and recomputes Settings.Frequencies.
            Settings.SetAnchorFrequencies(_anchors_expanded, _available_frequencies_expanded);
            GetFrequencies();
            AnchorListText.Content = "";
            for (int i = 0; i < Settings.AnchorFrequencies.Count; i++)
            {
                AnchorListText.Content += $"{AlfMainStepLanguage.testingAnchor.GetText()} {i + 1}: {Settings.AnchorFrequencies[i]} Hz";
                if (i + 1 != Settings.AnchorFrequencies.Count)
                {
                    AnchorListText.Content += $" | ";
                }
            }

            HasDataObserver.Reset_HasData();
            Settings.binauralAlternate = false;
            Settings.binauralParallel = true;

            // Fresh step objects replace the old ones, which discards their entries.
            PreparePages();
            LoadMainStepsPage();

            await _signalRClient.SendTemplate("Idle");
            // A connected viewer is reconnected after a 500 ms pause; the connect method then
            // sends the template for step zero.
            if (_signalRClient._connected)
            {
                await Instance.StopAndDisconnectSignalRServer();
                await Task.Delay(500);
                await Instance.StartAndConnectSignalRServer(withMessageBox: true);
            }
        }

        private void NextButton_OnClick(object sender, RoutedEventArgs e)
        {
            NextButtonClick();
        }

        private void BackButton_OnClick(object sender, RoutedEventArgs e)
        {
            BackButtonClick();
        }

        /// <summary>
        /// Advances CurrentStep by one and swaps the frame content, the overlay and the step marks.
        /// Each case also tells the remote viewer what to show: steps four and five send their
        /// number as title and the ALF template, every other step sends title 0, no opacity and
        /// Idle. Progress follows as CurrentStep/6 in percent, so step 4 gives 66.7. Leaving step
        /// six shows the final overview with CurrentStep 7.
        /// </summary>
        public async void NextButtonClick()
        {
            BackButton.Visibility = Visibility.Visible;
            MainScreen._overlay.BackButtonOverlay.Visibility = Visibility.Visible;

            switch (CurrentStep)
            {
                case 1:
                    UpdateNextSteps(Step1, Step2);

                    ProgressBar.IsStepOneEnabled = true;

                    UpdateCurrentContentFrame(_alfStepTwo);
                    UpdateNextButtonStatus(_alfStepTwo.IsCheckBoxChecked);

                    // From step two on, the start button reads 'back to start', which
                    // StartButton_OnClick treats as a return to step one.
                    StartButton.Content = AlfPageLanguage.BackToStartButton.GetText();
                    StartButton.ToolTip = null;

                    CurrentStep += 1;
                    UpdateProgressBarStep(CurrentStep);

                    MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepTwoOverlay;

                    await _signalRClient.SendTitle(0);
                    await _signalRClient.SetOpacity(false);
                    await _signalRClient.SendTemplate("Idle");
                    break;
                case 2:
                    UpdateNextSteps(Step2, Step3);

                    ProgressBar.IsStepTwoEnabled = true;

                    UpdateCurrentContentFrame(_alfStepThree);
                    UpdateNextButtonStatus(_alfStepThree.IsOneEarChecked);

                    MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepThreeOverlay;

                    CurrentStep += 1;
                    UpdateProgressBarStep(CurrentStep);

                    await _signalRClient.SendTitle(0);
                    await _signalRClient.SetOpacity(false);
                    await _signalRClient.SendTemplate("Idle");
                    break;
                case 3:
                    UpdateNextSteps(Step3, Step4);

                    ProgressBar.IsStepThreeEnabled = true;
                    ProgressBar.IsStepFourEnabled = true;
                    ProgressBar.IsStepFiveEnabled = true;


                    // The Next button is not re-evaluated here, so it keeps the state it had on
                    // step three.
                    UpdateCurrentContentFrame(_alfStepFour);
                    MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepFourOverlay;


                    CurrentStep += 1;
                    UpdateProgressBarStep(CurrentStep);

                    await _signalRClient.SendTitle(4);
                    await _signalRClient.SetOpacity(_alfStepThree.earSelectionState.SelectedSide.ConvertEnm_SideToBool(), true);
                    await _signalRClient.SendTemplate("ALF");
                    break;
                case 4:
                    // Playback is stopped before leaving step four; step five does the same below.
                    _alfStepFour.StopAll();
                    UpdateNextSteps(Step4, Step5);

                    ProgressBar.IsStepFourEnabled = true;
                    ProgressBar.IsStepFiveEnabled = true;
                    ProgressBar.IsStepSixEnabled = true;


                    UpdateCurrentContentFrame(_alfStepFive);
                    MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepFiveOverlay;


                    CurrentStep += 1;
                    UpdateProgressBarStep(CurrentStep);

                    await _signalRClient.SendTitle(5);
                    await _signalRClient.DisableComparisonFrequency();
                    await _signalRClient.SendTemplate("ALF");
                    break;
                case 5:
                    _alfStepFive.StopAll();
                    UpdateNextSteps(Step5, Step6);

                    ProgressBar.IsStepFiveEnabled = true;
                    ProgressBar.IsStepSixEnabled = true;

                    UpdateCurrentContentFrame(_alfStepSix);
                    UpdateNextButtonStatus(_alfStepSix.IsCheckBoxChecked);

                    MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepSixOverlay;


                    CurrentStep += 1;
                    // On step six, Next leads to the overview.
                    NextButton.Content = AlfPageLanguage.overview.GetText();
                    UpdateProgressBarStep(CurrentStep);

                    await _signalRClient.SendTemplate("Idle");
                    await _signalRClient.SendTitle(0);
                    await _signalRClient.SetOpacity(false);
                    break;
                case 6:
                    await _signalRClient.SendTemplate("Idle");
                    await _signalRClient.SendTitle(0);
                    await _signalRClient.SetOpacity(false);
                    ProgressBar.IsStepSixEnabled = true;

                    Step6.IsCurrentStep = false;
                    Step6.IsChecked = true;

                    CurrentStep += 1;
                    BottomSection.Visibility = Visibility.Hidden;

                    LoadMainStepsPage(true);
                    break;
            }
        }

        /// <summary>
        /// Moves one step back, mirroring NextButtonClick's frame, overlay and viewer messages.
        /// From step five without a chosen ear, it shows a message and jumps to step three instead
        /// of four. For any other CurrentStep only the progress is recomputed.
        /// </summary>
        public async void BackButtonClick()
        {
            switch (CurrentStep)
            {
                case 2:
                    PrepareContentChange(_alfStepOne);
                    ContentFrame.Content = _alfStepOne;
                    UpdateNextButtonStatus(_alfStepOne.AreBothCheckBoxesChecked);

                    CurrentStep -= 1;

                    BackButton.Visibility = Visibility.Collapsed;

                    Step1.IsCurrentStep = true;
                    Step2.IsCurrentStep = false;

                    // Back on step one, the start button offers a restart again.
                    StartButton.Content = AlfPageLanguage.restartButton.GetText();
                    StartButton.ToolTip = AlfPageLanguage.restartButtonToolTip.GetText();
                    MainScreen._overlay.BackButtonOverlay.Visibility = Visibility.Collapsed;
                    MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepOneOverlay;

                    await _signalRClient.SendTemplate("Idle");
                    await _signalRClient.SendTitle(0);
                    await _signalRClient.SetOpacity(false);
                    break;
                case 3:
                    PrepareContentChange(_alfStepTwo);
                    ContentFrame.Content = _alfStepTwo;
                    UpdateNextButtonStatus(_alfStepTwo.IsCheckBoxChecked);

                    CurrentStep -= 1;

                    Step2.IsCurrentStep = true;
                    Step3.IsCurrentStep = false;

                    MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepTwoOverlay;

                    await _signalRClient.SendTemplate("Idle");
                    await _signalRClient.SendTitle(0);
                    await _signalRClient.SetOpacity(false);
                    break;
                case 4:
                    _alfStepFour.StopAll();
                    PrepareContentChange(_alfStepThree);
                    ContentFrame.Content = _alfStepThree;
                    UpdateNextButtonStatus(_alfStepThree.IsOneEarChecked);

                    CurrentStep -= 1;

                    Step3.IsCurrentStep = true;
                    Step4.IsCurrentStep = false;

                    MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepThreeOverlay;

                    await _signalRClient.SendTemplate("Idle");
                    await _signalRClient.SendTitle(0);
                    await _signalRClient.SetOpacity(false);
                    break;
                case 5:
                    _alfStepFive.StopAll();

                    if (!_alfStepThree.IsOneEarChecked)
                    {
                        // CurrentStep is set directly to 3 here, because this path skips step
                        // four.
                        this.ShowMessageBoxWithResult(AlfPageLanguage.JumpToStepWithoutEarSelection.GetText(), TouchMessageBoxButton.OK, MessageBoxImage.Question, MessageBoxResult.OK);

                        PrepareContentChange(_alfStepThree);
                        ContentFrame.Content = _alfStepThree;
                        UpdateNextButtonStatus(_alfStepThree.IsOneEarChecked);

                        CurrentStep = 3;

                        Step3.IsCurrentStep = true;
                        Step5.IsCurrentStep = false;

                        MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepThreeOverlay;

                        await _signalRClient.SendTemplate("Idle");
                        await _signalRClient.SendTitle(0);
                        await _signalRClient.SetOpacity(false);
                    }
                    else
                    {
                        PrepareContentChange(_alfStepFour);
                        ContentFrame.Content = _alfStepFour;
                        MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepFourOverlay;

                        NextButton.IsEnabled = true;
                        MainScreen._overlay.NextButtonOverlay.IsEnabled = true;

                        CurrentStep -= 1;

                        Step4.IsCurrentStep = true;
                        Step5.IsCurrentStep = false;

                        await _signalRClient.SendTemplate("ALF");
                        await _signalRClient.SendTitle(4);
                        await _signalRClient.SetOpacity(_alfStepThree.earSelectionState.SelectedSide.ConvertEnm_SideToBool(), true);
                    }
                    break;
                case 6:
                    PrepareContentChange(_alfStepFive);
                    ContentFrame.Content = _alfStepFive;
                    MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepFiveOverlay;

                    CurrentStep -= 1;

                    NextButton.IsEnabled = true;
                    MainScreen._overlay.NextButtonOverlay.IsEnabled = true;

                    Step5.IsCurrentStep = true;
                    Step6.IsCurrentStep = false;

                    NextButton.Content = AlfPageLanguage.next.GetText();
                    await _signalRClient.SendTemplate("ALF");
                    await _signalRClient.SendTitle(5);
                    await _signalRClient.DisableComparisonFrequency();
                    break;
            }

            UpdateProgressBarStep(CurrentStep);
        }

        public event EventHandler OverlayButoonClicked;

        private void OverlayButton_OnClick(object sender, RoutedEventArgs e)
        {
            MainScreen._overlay.ShowOverlay();
            OverlayButoonClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Marks the left step done and the next one current; the caller updates CurrentStep.
        /// </summary>
        private void UpdateNextSteps(ALFStepsCustomElement currentElement, ALFStepsCustomElement nextElement)
        {
            currentElement.IsCurrentStep = false;
            currentElement.IsChecked = true;

            nextElement.IsCurrentStep = true;
        }

        /// <summary>
        /// Example: step 3 gives 50 and step 6 gives 100.
        /// </summary>
        private void UpdateProgressBarStep(double progressStep)
        {
            ProgressStep = 100d * progressStep / 6d; /* share of six steps in percent */
        }

        /// <summary>
        /// Keeps IsActive in line with what the frame shows, so use it instead of assigning
        /// ContentFrame.Content directly.
        /// </summary>
        public void UpdateCurrentContentFrame(object currentFrame)
        {
            PrepareContentChange(currentFrame);
            ContentFrame.Content = currentFrame;
        }

        /// <summary>
        /// Keeps the page's and the overlay's Next buttons in agreement.
        /// </summary>
        public void UpdateNextButtonStatus(bool condition)
        {
            NextButton.IsEnabled = condition;
            MainScreen._overlay.NextButtonOverlay.IsEnabled = condition;
        }

        /// <summary>
        /// In expert mode every progress-bar step is reachable, and the duration controls of steps
        /// four and five appear, but only once a fitting has started. Leaving expert mode limits
        /// access to steps that are done or current; steps four and five also stay reachable once
        /// step three is done. The AlfStarted guard keeps this from touching the step controls
        /// before Start.
        /// </summary>
        public void ExpertModeChange(bool newCondition)
        {
            if (newCondition == true)
            {
                if (AlfStarted)
                {
                    ProgressBar.IsStepOneEnabled = true;
                    ProgressBar.IsStepTwoEnabled = true;
                    ProgressBar.IsStepThreeEnabled = true;
                    ProgressBar.IsStepFourEnabled = true;
                    ProgressBar.IsStepFiveEnabled = true;
                    ProgressBar.IsStepSixEnabled = true;


                    _alfStepFour.FrequenciesTimeBox.Visibility = Visibility.Visible;
                    _alfStepFour.LabelDuration.Visibility = Visibility.Visible;
                    _alfStepFive.FrequenciesTimeBox.Visibility = Visibility.Visible;
                    _alfStepFive.LabelDuration.Visibility = Visibility.Visible;
                }
            }
            else
            {
                ProgressBar.IsStepOneEnabled = Step1.IsChecked || Step1.IsCurrentStep;
                ProgressBar.IsStepTwoEnabled = Step2.IsChecked || Step2.IsCurrentStep;
                ProgressBar.IsStepThreeEnabled = Step3.IsChecked || Step3.IsCurrentStep;
                ProgressBar.IsStepFourEnabled = Step4.IsChecked || Step4.IsCurrentStep || Step3.IsChecked;
                ProgressBar.IsStepFiveEnabled = Step5.IsChecked || Step5.IsCurrentStep || Step3.IsChecked;
                ProgressBar.IsStepSixEnabled = Step6.IsChecked || Step6.IsCurrentStep;

                if (AlfStarted)
                {
                    _alfStepFour.FrequenciesTimeBox.Visibility = Visibility.Collapsed;
                    _alfStepFour.LabelDuration.Visibility = Visibility.Collapsed;
                    _alfStepFive.FrequenciesTimeBox.Visibility = Visibility.Collapsed;
                    _alfStepFive.LabelDuration.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void ScrollViewer_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            /* This event handler is used to avoid the mysterious horizontal scroll behavior of the scroll viewer control:
             * having the scroll viewer as main content holder of the window, the scroll viewer's appearance suddenly changed and it "jumped" towards
             * a horizontal scroll offset of about 90 pixels, being now half visible out of the window's left side.
             * By that time, the SetChecked function of the ComboBox controls, FirstBrandComboBox and FirstModelComboBox, was also running,
             * meaning that the RequestBringIntoView event for the ScrollViewer was triggered from there.
             * To fix that, this event is being handled and the BringIntoView event is cancelled (e.handled = true).
             * */
            e.Handled = true;
        }

        private void Frame_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            /* This event handler is used to avoid the mysterious horizontal scroll behavior of the scroll viewer control:
             * having the scroll viewer as main content holder of the window, the scroll viewer's appearance suddenly changed and it "jumped" towards
             * a horizontal scroll offset of about 90 pixels, being now half visible out of the window's left side.
             * By that time, the SetChecked function of the ComboBox controls, FirstBrandComboBox and FirstModelComboBox, was also running,
             * meaning that the RequestBringIntoView event for the ScrollViewer was triggered from there.
             * To fix that, this event is being handled and the BringIntoView event is cancelled (e.handled = true).
             * */
            e.Handled = true;
        }

        /// <summary>
        /// 0 before a start, 1 to 6 for the steps, 7 on the final overview.
        /// </summary>
        public int CurrentStep
        {
            get { return (int)GetValue(CurrentStepProperty); }
            set { SetValue(CurrentStepProperty, value); }
        }

        public static readonly DependencyProperty CurrentStepProperty =
            DependencyProperty.Register(nameof(CurrentStep), typeof(int), typeof(ALFPage), new UIPropertyMetadata(0));

        public int ConnectedDevices
        {
            get { return (int)GetValue(ConnectedDevicesProperty); }
            set { SetValue(ConnectedDevicesProperty, value); }
        }

        public static readonly DependencyProperty ConnectedDevicesProperty =
            DependencyProperty.Register(nameof(ConnectedDevices), typeof(int), typeof(ALFPage), new PropertyMetadata(0));

        /// <summary>
        /// Percentage of the six steps, set by UpdateProgressBarStep and reset to 0 by Start and
        /// CancelALF.
        /// </summary>
        public double ProgressStep
        {
            get { return (double)GetValue(ProgressStepProperty); }
            set { SetValue(ProgressStepProperty, value); }
        }

        public static readonly DependencyProperty ProgressStepProperty =
            DependencyProperty.Register(nameof(ProgressStep), typeof(double), typeof(ALFPage), new UIPropertyMetadata(0.0));

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing while step two has not been created yet.
        /// </summary>
        public void UpdateStep2Texts()
        {
            if (_alfStepTwo != null)
            {
                _alfStepTwo.UpdateTexts();
            }
        }
    }
}
