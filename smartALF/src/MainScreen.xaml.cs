/*
 * Runs the main window and decides when startup counts as finished. The constructor stores the
 * hardware mode, creates the overlay and the ALF page, and then takes one of two paths. With
 * hardware it waits for two signals, the calibration data being read (headphone names) and the
 * FTDI setup finishing (serial number); either may arrive through a callback on another thread,
 * which is re-posted to the UI thread. Once both ready flags are set, CheckInitializationFinished
 * can start the server, check the calibration date, fade out the splash screen and start a looping
 * silent sound. In demo mode the splash screen is finished straight away. The closing handler may
 * cancel the close; otherwise it stops the audio and hardware, saves the window bounds and
 * settings, and closes every window.
 */
#pragma warning disable IDE0051 // Private Mitglied ist unverwendet
#pragma warning disable IDE0060 // Nicht verwendete Parameter entfernen
using smartALF.CustomUiControls;
using smartALF.CustomUserControl;
using smartALF.Helpers;
using smartALF.Model;
using smartALF.Properties;
using Settings = smartALF.Properties.Settings;
using smartALF.Revoloud;
using smartALF.SplashScreen_own;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Page = smartALF.Model.Page;
namespace smartALF
{
    /// <summary>
    /// Interaktionslogik für MainScreen.xaml
    /// </summary>
    public partial class MainScreen : Window
    {
        /// <summary>
        /// Set to the last constructed window in the constructor, so other code can reach the main
        /// screen statically.
        /// </summary>
        public static MainScreen Instance;
        public static OverlayMainScreen _overlay;
        /// <summary>
        /// Starts true and is set false in the demo branch of the constructor; App.Application_Exit
        /// and the closing handler both check it before closing the hardware.
        /// </summary>
        public static bool hardwareFound = true;
        /// <summary>
        /// Filled either with the FTDI serial number or, in demo mode, with a text built from the
        /// current time.
        /// </summary>
        public static string serialnumber = "";

        private readonly List<Page> _navigationBarItemList = new List<Page>
        {
            Page.ALF
        };

        /// <summary>
        /// Holds the left and right headphone names; GetHeadphone may replace it with null, and a
        /// side with no valid name is "".
        /// </summary>
        public string[] strHeadphone = new string[2];
        /// <summary>
        /// The two flags below are set by the UI-thread callbacks, and CheckInitializationFinished
        /// proceeds only when both are true.
        /// </summary>
        private bool _headphone_ready = false;
        private bool _hardware_ready = false;
        public bool _hasRevoloudLicense = false;

        /// <summary>
        /// Silent playback state: the stream and device are created in PlaySilentWav and disposed
        /// in SilentOutputDevice_PlaybackStopped, and the flag keeps the loop from starting twice.
        /// </summary>
        private NAudio.Wave.WaveStream _silentStream;
        private NAudio.Wave.WaveOutEvent _silentOutputDevice;
        private bool _isSilentPlaying = false;

        public MainScreen(bool useHardware)
        {
            try
            {
                // Adds logging-only handling of AppDomain-level unhandled exceptions, next to the
                // dispatcher handler in App.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                InitializeComponent();
                Properties.Settings.Default.useHardware = useHardware;
                Instance = this;
                // The overlay is created with a reference to this window.
                _overlay = new OverlayMainScreen(this);
                ALFPage alfPage = new ALFPage();
                RevoloudMainPage revoloudMainPage = new RevoloudMainPage();
                MainContent.Content = alfPage;

                if (Properties.Settings.Default.useHardware)
                {
                    // If calibration data was read before this window existed, the headphone names
                    // are taken now; otherwise CalibrationDataRead will fill them later and
                    // strHeadphone stays null until then.
                    if (Hardware.Calculator.CalibratorPublic.AreCalibrationDataAvailable)
                    {
                        strHeadphone = GetHeadphone();
                    }
                    else
                    {
                        Hardware.Calculator.CalibratorPublic.RegisterCallback_CalibrationDataRead(new Action(CalibrationDataRead));
                        strHeadphone = null;
                    }

                    // The same pattern for the FTDI device: read the serial number now if setup is
                    // done, or wait for the InitializationFinished event.
                    if (Hardware.FTDIHelper.IsInitializationFinished)
                    {
                        GetHardwareSerialNumber();
                    }
                    else
                    {
                        Hardware.FTDIHelper.InitializationFinished += new Action(InitializationFinished);
                    }

                    Title = Title + " - " + System.Reflection.Assembly.GetExecutingAssembly().GetFileVersion();
                }
                else
                {
                    hardwareFound = false;
                    ALFLogger.Log("###### DEMOMODE ######");

                    // Builds a demo identifier from the current time in the current culture's
                    // format; slashes become colons and spaces are removed, so the exact text
                    // depends on that date format.
                    serialnumber = "noHardware" + DateTime.Now;
                    serialnumber = serialnumber.Replace('/', ':');
                    serialnumber = serialnumber.Replace(" ", "");
                    serialnumber = serialnumber.Replace("/", ":");
                    Title = Title + " - " + System.Reflection.Assembly.GetExecutingAssembly().GetFileVersion();
                    // In demo mode the splash screen is ended here, because the hardware path
                    // through CheckInitializationFinished never runs.
                    SplashScreen_own.SplashScreen_own.Instance.Initialization_finished();
                }
            }
            catch (Exception e)
            {
                this.HandleGlobalError(e, "while creating main window");
            }
        }

        /// <summary>
        /// Stores the raw serial number in the static field even when it is blank, then returns a
        /// title suffix, or null for a blank or whitespace serial.
        /// </summary>
        private static string GetHardwareSerialNumber()
        {
            string hardwareId = Hardware.FTDIHelper.SerialNumber;
            serialnumber = hardwareId; // global saving serialnumber for differentiation reasons (differences between client and server)
            if (string.IsNullOrWhiteSpace(hardwareId))
            {
                return null;
            }
            return " - hardware serial number [" + hardwareId + "]";
        }

        /// <summary>
        /// Returns both names when both are valid, a pair with "" for the missing side when only
        /// one is valid (a valid left name L gives { L, "" }), and null when neither is valid.
        /// </summary>
        private static string[] GetHeadphone()
        {
            var headphoneL = Hardware.Calculator.CalibratorPublic.HeadphoneNameLeft;
            var headphoneR = Hardware.Calculator.CalibratorPublic.HeadphoneNameRight;
            var validL = !string.IsNullOrWhiteSpace(headphoneL);
            var validR = !string.IsNullOrWhiteSpace(headphoneR);
            if (validL && validR)
            {
                return new string[] { headphoneL, headphoneR };
            }
            else if (validL)
            {
                return new string[] { headphoneL, "" };
            }
            else if (validR)
            {
                return new string[] { "", headphoneR };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Raised by the FTDI helper, possibly off the UI thread; CheckAccess fails there, so the
        /// method re-posts itself to the dispatcher and returns, and the real work runs once on the
        /// UI thread.
        /// </summary>
        private void InitializationFinished()
        {
            try
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(InitializationFinished));
                    return;
                }

                GetHardwareSerialNumber();

                // Marks the hardware half of startup as done before testing whether the headphone
                // half is also done.
                _hardware_ready = true;
                CheckInitializationFinished();
            }
            catch (Exception e)
            {
                ALFLogger.Log("MainScreen.InitializationFinished error (while setting window title): " + e.FullMessage_ForLog());
            }
        }


        /// <summary>
        /// Callback from the calibrator, using the same re-post-to-dispatcher pattern as
        /// InitializationFinished before it updates the headphone names.
        /// </summary>
        private void CalibrationDataRead()
        {
            try
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(CalibrationDataRead));
                    return;
                }

                strHeadphone = GetHeadphone();

                _headphone_ready = true;
                CheckInitializationFinished();
            }
            catch (Exception e)
            {
                ALFLogger.Log("MainScreen.CalibrationDataRead error (while setting window title): " + e.FullMessage_ForLog());
            }
        }

        /// <summary>
        /// Runs from both readiness callbacks, and only the call that finds both flags set does
        /// anything. The steps run in this order: splash status text, the optional SignalR server
        /// start, the calibration date check, the splash fade-out, and then the silent sound.
        /// </summary>
        private async void CheckInitializationFinished()
        {
            if (_hardware_ready && _headphone_ready)
            {
                try
                {
                    if (Properties.Settings.Default.AutomaticServerStart)
                    {
                        await SplashScreen_own.SplashScreen_own.Instance.UpdateStatus(
                            SplashScreenLanguage.initializationFinishedwithServer.GetText());
                        await ALFPage.Instance.StartAndConnectSignalRServer(true);
                    }
                    else
                    {
                        await SplashScreen_own.SplashScreen_own.Instance.UpdateStatus(SplashScreenLanguage.initializationFinished.GetText());
                    }
                    //Check the calibration
                    CheckCalibrationDate();


                    //Fade out splash screen
                    SplashScreen_own.SplashScreen_own.Instance.Initialization_finished();
                    PlaySilentWav();
                }
                finally
                {
                    // The finally makes sure the calibration module is told that startup is
                    // finished even if the server start or a splash update throws.
                    Hardware.Calibration.SetInitializationFinished();
                }
            }
        }

        /// <summary>
        /// Starts looping silentWav.wav from the audiobooks folder next to the executable, through
        /// the binaural player with one channel. The hardware gain is set from the prepared stream
        /// before playback begins, and the flag stops a second call from opening another device.
        /// </summary>
        private void PlaySilentWav()
        {
            if (!_isSilentPlaying)
            {
                ALFLogger.Log("Spiele Silent Wav ab");
                var stream = Hardware.Player.PreparePlayingFromFile_Binaural_WithOneChannel_Loop(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "audiobooks", "silentWav.wav"), 0);
                _silentStream = stream.Stream;
                Hardware.FTDIHelper.BitMaskHelper.SetGain(stream.Gain);
                _silentOutputDevice = Hardware.Player.GetWaveDevice();
                _silentOutputDevice.PlaybackStopped += SilentOutputDevice_PlaybackStopped;
                _silentOutputDevice.Init(_silentStream);
                _silentOutputDevice.Play();
                _isSilentPlaying = true;
            }
        }
        /// <summary>
        /// Calling Stop on the NAudio device raises PlaybackStopped, and that handler disposes the
        /// device and stream.
        /// </summary>
        private void StopSilentWav()
        {
            ALFLogger.Log("Stoppe silent Wav");
            _silentOutputDevice?.Stop();
            _isSilentPlaying = false;
        }

        /// <summary>
        /// Releases the device and stream and clears the fields, so nothing stays held after
        /// playback ends.
        /// </summary>
        private void SilentOutputDevice_PlaybackStopped(object sender, NAudio.Wave.StoppedEventArgs e)
        {
            _silentOutputDevice?.Dispose();
            _silentOutputDevice = null;
            _silentStream?.Dispose();
            _silentStream = null;
        }

        /// <summary>
        /// Skips the check while a calibration client is connected. Otherwise, if the calibration
        /// has expired and the stored warning date has passed, it shows the dialog, and the date
        /// the dialog returns becomes the next time the warning may appear. Any error is only
        /// logged.
        /// </summary>
        private void CheckCalibrationDate()
        {
            ALFLogger.Log("Checking calibration date of smartALF");
            if (Hardware.Calibration.IsCalibrationClientActive)
            {
                ALFLogger.Log("Calibration client is connected - calibration date dialog suppressed.");
                return;
            }
            try
            {
                if (Hardware.Calculator.CalibratorPublic.ReadCalibrationDateIsExpired())
                {
                    ALFLogger.Log("Calibration is expired.");

                    if (Properties.Settings.Default.ShowCalibrationWarningDate < DateTime.Now) //Message will be shown only once a day
                    {

                        Properties.Settings.Default.ShowCalibrationWarningDate = TouchMessageBoxDoNotShowAgain.Show(
                            AlfPageLanguage.CalibrationDateExpired.GetText(),
                            title: AlfPageLanguage.CalibrationWarning.GetText());
                    }
                }
                else
                {
                    ALFLogger.Log("Calibration is not expired.");
                } 
            }
            catch (Exception e)
            {
                ALFLogger.Log("Error while checking calibration date: " + e);
            }

        }

        /// <summary>
        /// Switches the program-switch menu item between its enabled and disabled styles and stores
        /// whether Revoloud may be used.
        /// </summary>
        public async Task UpdateRevoloud(bool hasLicenseAndCalibration)
        {
            CustomMenu.ProgramSwitch.Style = hasLicenseAndCalibration ? (Style)FindResource("ImageMenuItem") : (Style)FindResource("ImageMenuItemDisabled");
            _hasRevoloudLicense = hasLicenseAndCalibration;              
        }

        /// <summary>
        /// Only logs: it records whether the runtime is terminating and the exception details,
        /// using the full log message for Exception objects and ToString for anything else.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                ALFLogger.Log("smartALF MainScreen: UnhandledException - the programm will close.");
                if (e != null)
                {
                    string message1 = e.IsTerminating ? "IsTerminating - should terminate program" : "IsNotTerminating - should not terminate program";
                    string message2 = e.ExceptionObject == null ? "no details" : e.ExceptionObject is Exception ex ? ex.FullMessage_ForLog() : e.ExceptionObject.ToString();
                    ALFLogger.Log("smartALF MainScreen: Details of program termination: " + message1 + Environment.NewLine + "\tError: " + message2);
                }
            }
            catch (Exception ex)
            {
                // Failures of the logger are swallowed here so that the handler itself never
                // throws.
                try
                {
                    ALFLogger.Log("smartALF MainScreen.CurrentDomain_UnhandledException - Internal error: " + ex.FullMessage_ForLog());
                }
                catch
                {
                }
            }
        }

        #region Window Event Handler and Methods

        protected override void OnSourceInitialized(EventArgs e)
        {
        }

        /// <summary>
        /// The handler is async void, so every e.Cancel assignment is made before the first await,
        /// because the window reads Cancel as soon as the handler first returns. Closing is refused
        /// outright while either close blocker is active.
        /// </summary>
        public async void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (AppCloseBlocker.ShallBlock_AppClosing || AppCloseBlocker.ShallBlock_AppClosing_Revoloud)
            {
                e.Cancel = true;
                return;
            }
            if (RevoloudMainPage.Instance?._RevoloudHasStarted ?? false)
            {
                RevoloudMainPage.Instance.StopRevoloud();
            }


            //Check for data
            if (MainContent != null && ALFPage.Instance != null)
            {

                // Asks about reporting when Revoloud or basic and frequency-dependent ALF data has
                // not been reported. Yes cancels this close and hands off to
                // ReportAndCloseProgram, No continues closing, and Cancel or any other result
                // keeps the window open.
                if (HasDataRevoloudObserver.HasDataStatus != Enm_HasDataStatus.has_no_unreported_data ||
                    HasDataObserver.HasDataStatus == Enm_HasDataStatus.has_unreported_data__basic_and_frequency_dependent)
                {
                    HasDataObserver.WaitForReporting();

                    var result = this.ShowMessageBoxWithResult(AlfPageLanguage.shallReportBeforeClosingQuestion.GetText(),
                        TouchMessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);
                    switch (result)
                    {
                        case TouchMessageBoxResult.No:
                            break; //exit message box and close program
                        case TouchMessageBoxResult.Yes:
                            e.Cancel = true;
                            await ALFPage.Instance.ReportAndCloseProgram();
                            return;
                        case TouchMessageBoxResult.Cancel:
                            e.Cancel = true;
                            return;
                        default:
                            e.Cancel = true;
                            return;
                    }
                }
            }



            // The silent sound and the hardware are shut down only when hardware was found and
            // hardware mode is on.
            if (hardwareFound)
            {
                if (Properties.Settings.Default.useHardware)
                {
                    StopSilentWav();

                    Hardware.HardwareController.Close();
                }
            }

            #region Close open Windows (QR Code)

            // Closes the QR code window, if one is open, and the overlay before the settings are
            // saved.
            var qrCodeWindow = Application.Current.Windows.OfType<QRCodeWindow>().FirstOrDefault();
            qrCodeWindow?.Close();
            _overlay.Close();
            #endregion

            #region  WindowSave Options

            // When maximized, RestoreBounds gives the normal-window position and size to save,
            // together with the Maximized flag.
            if (WindowState == WindowState.Maximized)
            {
                // Use the RestoreBounds as the current values will be 0, 0 and the size of the screen
                Settings.Default.Top = RestoreBounds.Top;
                Settings.Default.Left = RestoreBounds.Left;
                Settings.Default.Height = RestoreBounds.Height;
                Settings.Default.Width = RestoreBounds.Width;
                Settings.Default.Maximized = true;
            }
            else
            {
                Settings.Default.Top = Top;
                Settings.Default.Left = Left;
                Settings.Default.Height = Height;
                Settings.Default.Width = Width;
                Settings.Default.Maximized = false;
            }

            // The stored hardware mode for the next start follows the splash screen's demo choice.
            if (SplashScreen_own.SplashScreen_own.startDemo) { Settings.Default.useHardware = false; }
            else { Settings.Default.useHardware = true; }

            // Settings are saved to disk and then reloaded.
            Settings.Default.Save();
            Settings.Default.Reload();
            #endregion

            Hardware.Calibration.StopServer();

            // Shows a wait cursor while ALFPage disconnects; the finally resets it even if the
            // disconnect throws.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                ALFPage.Instance.DisconnectForShutdown();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            #region Search for update option

            // Starts an already downloaded update, if there is one, as part of shutdown.
            AppUpdater.TriggerUpdate_IfDownloadIsAvailable();
            #endregion

            // Closing the other windows is queued on the dispatcher so it runs after this handler
            // returns; ToList copies the collection first because closing windows changes
            // Application.Current.Windows.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Schließt alle geöffneten Fenster
                foreach (Window window in Application.Current.Windows.OfType<Window>().ToList())
                    window.Close();
            }));
        }

        /// <summary>
        /// Links each navigation button to a handler by its Page value; any page without its own
        /// case gets DefaultButton_Click, which shows an empty page.
        /// </summary>
        private void InitializeButtonCommands(List<NavigationBarRadioButton> navigationButtonsList)
        {
            foreach (NavigationBarRadioButton button in navigationButtonsList)
            {
                switch (button.Page)
                {
                    case Page.Tonaudiometrie:
                        button.Click += TonaudiometrieButton_Click;
                        break;
                    case Page.Sprachaudiometrie:
                        button.Click += SprachaudiometrieButton_Click;
                        break;
                    case Page.Anpassung:
                        button.Click += AnpassungButton_Click;
                        break;
                    case Page.LautheitsSkalierung:
                        button.Click += LautheitsSkalierung_Click;
                        break;
                    case Page.HIT_REM:
                        button.Click += HIT_REM_Click;
                        break;
                    case Page.ALF:
                        button.Click += ALF_Click;
                        break;
                    default:
                        button.Click += DefaultButton_Click;
                        break;
                }
            }
        }


        #endregion

        #region Navigation Methods

        /// <summary>
        /// Navigation - Tritt bei Click auf HIT/REM auf.
        /// Wechselt zur Seite HitAndRemPage.Xaml
        /// </summary>
        private void HIT_REM_Click(object sender, RoutedEventArgs e)
        {
            // Each navigation handler builds a new page instance, so state from a previous visit
            // to that page is not kept.
            MainContent.Content = new HitAndRemPage();
        }

        /// <summary>
        /// Navigation - Tritt bei Click auf ALF auf.
        /// Wechselt zur Seite ALFPage.Xaml.
        /// </summary>
        private void ALF_Click(object sender, RoutedEventArgs e)
        {

            MainContent.Content = new ALFPage();
        }

        /// <summary>
        /// Navigation - Tritt bei Click auf Lautheitsskalierung auf.
        /// Wechselt zur Seite LautheitsskalierungPage
        /// </summary>
        private void LautheitsSkalierung_Click(object sender, RoutedEventArgs e)
        {
            MainContent.Content = new LautheitsSkalierungPage();
        }

        private void DefaultButton_Click(object sender, RoutedEventArgs e)
        {
            // Fallback target: an empty WPF page.
            MainContent.Content = new System.Windows.Controls.Page();
        }

        /// <summary>
        /// Navigation - Tritt bei Click auf Sprachaudiometrie auf.
        /// Wechselt zur Seite SprachaudiometriePage.Xaml
        /// </summary>
        private void SprachaudiometrieButton_Click(object sender, RoutedEventArgs e)
        {
            MainContent.Content = new SprachaudiometriePage();
        }

        /// <summary>
        /// Navigation - Tritt bei Click auf Anpassung auf.
        /// Wechselt zur Seite AnpassungPage.Xaml
        /// </summary>
        private void AnpassungButton_Click(object sender, RoutedEventArgs e)
        {
            MainContent.Content = new AnpassungPage();
        }

        /// <summary>
        /// Navigation - Tritt bei Click auf Tonaudiometrie auf.
        /// Wechselt zur Seite TonaudiometriePage.Xaml
        /// </summary>
        private void TonaudiometrieButton_Click(object sender, RoutedEventArgs e)
        {
            MainContent.Content = new TonaudiometriePage();
        }

        #endregion
        /// <summary>
        /// EndInitHardware blocks the UI thread until hardware setup ends; if hardwareFound is
        /// false afterwards, the splash screen shows its buttons.
        /// </summary>
        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            ALFLogger.Log("MainScreen.Loaded - START - waiting for all initialization to end");
            if (Properties.Settings.Default.useHardware)
            {
                // Wait for EndInitHardware, since we are in the UI-tread, this call will wait
                Hardware.InitController.EndInitHardware();

                if (!hardwareFound)
                {
                    await SplashScreen_own.SplashScreen_own.Instance.ShowButtons();
                }
            }

            ALFLogger.Log("MainScreen.Loaded - END - after initialization SplashScreen will soon be unloaded");
        }

        /// <summary>
        /// Runs its work through Dispatcher.Invoke, so it can be called from any thread. While
        /// calibrating it closes an open overlay menu, blocks app closing, and cancels a running
        /// ALF session. It then dims and disables the content and menu and shows the calibration
        /// text.
        /// </summary>
        public async void BlockForCalibration(bool isCalibrating)
        {
            Dispatcher.Invoke(() =>
            {
                if (isCalibrating)
                {
                    if (_overlay != null && _overlay.IsVisible)
                    {
                        _overlay.MenuBar.CloseOverlay();
                    }
                    AppCloseBlocker.BlockAppClosing();
                    if (ALFPage.Instance._hasStarted)
                    {
                        ALFPage.Instance.CancelALF();
                    }
                    MainContent.Opacity = 0.4;
                    MainContent.IsEnabled = false;
                    CustomMenu.Opacity = 0.4;
                    CustomMenu.IsEnabled = false;
                    CalibrationRunningText.Visibility = Visibility.Visible;
                }
                else
                {
                    // Undoes the calibration block without closing the app: restores opacity and
                    // input and hides the calibration text.
                    AppCloseBlocker.UnblockAppClosingWithoutClosing();
                    MainContent.Opacity = 1;
                    MainContent.IsEnabled = true;
                    CustomMenu.Opacity = 1;
                    CustomMenu.IsEnabled = true;
                    CalibrationRunningText.Visibility = Visibility.Collapsed;
                }
            });
        }
    }

}
