/*
 * Runs the startup window. It shows status text, loads the splash images, builds the main window
 * in the background, checks the Revoloud license and lets the user choose between smartALF and
 * Revoloud before handing over to the main window. The startup steps are exposed as delegates
 * (UpdateStatus, ShowButtons, Initialization_finished) that can be called from any thread, and
 * each one moves its UI work onto the dispatcher. ProgramSelection either starts an application
 * straight from the AutomaticProgramStart setting or waits on _progressTcs. That task is completed
 * by a toggle click, by the timer, or by startSmartALFCalibration. Demo mode follows the
 * useHardware setting, which the exit, retry and demo buttons rewrite before quitting or
 * restarting the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media.Imaging;
using smartALF.CustomUiControls;
using static smartALF.Hardware.Calculator;
using smartALF.Helpers;
using smartALF.Properties;
using Settings = smartALF.Properties.Settings;
using smartALF.Revoloud;


namespace smartALF.SplashScreen_own
{
    /// <summary>
    /// Interaction logic for SplashScreen_own.xaml
    /// </summary>
    public partial class SplashScreen_own : Window
    {
        /// <summary>
        /// Set from outside through SetOtherProcessRunning. While it is true,
        /// Initialization_finished does nothing, so the splash stays open and the main window is
        /// never shown.
        /// </summary>
        public static bool OtherProcessIsRunning { get; private set; } = false;
        /// <summary>
        /// Assigned in the constructor, so it refers to the most recently created splash window.
        /// </summary>
        public static SplashScreen_own Instance;
        public Func<string, Task> UpdateStatus;
        public Func<Task> ShowButtons;
        public Action Initialization_finished;
        private MainScreen main;
        /// <summary>
        /// Set only by DemoBtn_Click, just before the process restarts. Nothing in this class reads
        /// it.
        /// </summary>
        public static bool startDemo = false;
        public static bool isDemo = false;
        public Timer timer;
        /// <summary>
        /// Both values are milliseconds. timerLength is the tick interval and
        /// programSelectionLength is the total time before the selection completes on its own.
        /// </summary>
        private int programSelectionLength;
        private int timerLength;
        /// <summary>
        /// Percentage from 0 to 100, advanced by Timer_Elapsed and never reset.
        /// </summary>
        private double timerProgress;
        public static bool _hasRevoloudLicense = false;

        private List<System.Windows.Controls.Primitives.ToggleButton> toggles = new List<System.Windows.Controls.Primitives.ToggleButton>();
        /// <summary>
        /// Completed with true for smartALF and false for Revoloud. It stays null until
        /// ProgramSelection reaches the manual selection step, which is why every completion uses
        /// ?. and TrySetResult.
        /// </summary>
        private TaskCompletionSource<bool> _progressTcs;

        private bool isCalibrationMode = false;
        public SplashScreen_own()
        {
            InitializeComponent();
            // Demo mode is simply the absence of hardware use in the stored settings, fixed once
            // per process.
            isDemo = !Properties.Settings.Default.useHardware;
            LocalizeStrings();

            toggles.Add(smartALFTb);
            toggles.Add(RevoloudTb);
            Instance = this;
            this.timerLength = 100;
            this.programSelectionLength = 3000;
            this.timer = new Timer(timerLength);
            this.timer.Elapsed += Timer_Elapsed;

            // Appends "..." outside demo mode, then waits about 500 ms so each status message
            // stays visible. A chain of awaited calls therefore costs at least half a second per
            // message.
            UpdateStatus = async (string text) =>
            {
                if (this.Dispatcher.CheckAccess())
                {
                    if(!isDemo)
                    {
                        text = text + "...";
                    }
                    StatusText.Text = text;
                    // Yield lets the dispatcher render the new text before the delay starts.
                    await Task.Yield(); 
                    await Task.Delay(500);
                }
                else
                {
                    if (!isDemo)
                    {
                        text = text + "...";
                    }
                    this.Dispatcher.Invoke(() => StatusText.Text = text);
                    await Task.Yield(); 
                    await Task.Delay(500);
                }
            };

            // The order matters. The program choice and the Revoloud enable flag are settled
            // first, then the main window is shown and made the application's MainWindow, and only
            // then does the splash close.
            Initialization_finished = async () =>
            {
                if (!OtherProcessIsRunning)
                {
                    await Task.Delay(500);
                    await ProgramSelection();
                    // Revoloud is enabled only when it is both licensed and calibrated, or in demo
                    // mode.
                    await MainScreen.Instance.UpdateRevoloud(_hasRevoloudLicense && CalibratorPublic._hasRevoloudCalibrated || isDemo);
                    await Task.Delay(500);
                    this.main.Show();
                    System.Windows.Application.Current.MainWindow = this.main;
                    this.Close();
                }
            };

            // Used when no hardware is found. It shows Retry, Demo and Exit, hides the spinner,
            // and returns only after one of those three buttons is clicked.
            ShowButtons = async () =>
            {
                if (this.Dispatcher.CheckAccess())
                {
                    StatusText.Text = SplashScreenLanguage.noHardwareFound.GetText();
                    RepeatBtn.Visibility = Visibility.Visible;
                    DemoBtn.Visibility = Visibility.Visible;
                    Spinner.Visibility = Visibility.Collapsed;
                    await Task.Yield();
                }
                else
                {
                    // Off the UI thread, each control update is marshalled with its own
                    // synchronous Invoke.
                    this.Dispatcher.Invoke(() => StatusText.Text = SplashScreenLanguage.noHardwareFound.GetText());
                    this.Dispatcher.Invoke(() => RepeatBtn.Visibility = Visibility.Visible);
                    this.Dispatcher.Invoke(() => DemoBtn.Visibility = Visibility.Visible);
                    this.Dispatcher.Invoke(() => Spinner.Visibility = Visibility.Collapsed);
                    await Task.Yield();
                }
                await WaitForAnyButtonAsync(ExitBtn, RepeatBtn, DemoBtn);
            };

            LoadImages();

            if(isDemo)
            {
                this.Height = 500;
                // Not awaited, because the constructor cannot await. On the UI thread the text is
                // still set right away.
                UpdateStatus(AlfPageLanguage.noHardwareWarning.GetText());
                OKDemoBtn.Visibility = Visibility.Visible;
                Spinner.Visibility = Visibility.Collapsed;
            }
            // Background priority defers creating MainScreen until the splash has been rendered.
            // In demo mode it also waits for OK or Exit first. ProgramSelection and
            // Initialization_finished dereference main, so they rely on this block having run.
            this.Dispatcher.BeginInvoke((System.Action)(async () =>
            {
                if(isDemo)
                {
                    await WaitForAnyButtonAsync(OKDemoBtn, ExitBtn);
                }
                main = new MainScreen(!isDemo);
                main.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                main.WindowState = WindowState.Maximized;
            }), System.Windows.Threading.DispatcherPriority.Background, new object[] { });
        }

        private void LocalizeStrings()
        {
            RepeatBtn.Content = SplashScreenLanguage.retry.GetText();
            DemoBtn.Content = SplashScreenLanguage.demoMode.GetText();
            StatusText.Text = Properties.Settings.Default.useHardware ? SplashScreenLanguage.softwareStart.GetText() : SplashScreenLanguage.startingDemoMode.GetText();
        }

        public static void SetOtherProcessRunning(bool value)
        {
            OtherProcessIsRunning = value;
        }


        private void LoadImages()
        {
            var directory = AppDomain.CurrentDomain.BaseDirectory;

            string tiffPath = Path.Combine(directory, "SplashScreen", "splashImage.tif");
            string logoPath = Path.Combine(directory, "img", "default_logo.png");


            // Splash screen image
            if (File.Exists(tiffPath))
            {
                // Only the first frame of the TIFF is shown. OnLoad decodes it fully at this
                // point.
                var imageDecoder = new TiffBitmapDecoder(new Uri(tiffPath, UriKind.Absolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                SplashImage.Source = imageDecoder.Frames[0];
            }
            else
            {
                TouchMessageBox.Show("Tif Image nicht gefunden", TouchMessageBoxButton.OK, "smartALF");
            }

            // Logo
            if (File.Exists(logoPath))
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // The cache options applied later in this block leave CacheOption as OnLoad.
                // Together with BypassCache and IgnoreImageCache, the logo is read from disk on
                // every start rather than from an image cache.
                bitmap.CacheOption = BitmapCacheOption.None;
                bitmap.UriCachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.BypassCache);
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmap.UriSource = new Uri("file:///" + logoPath, UriKind.Absolute);
                bitmap.EndInit();

                Logo.Source = bitmap;
            }
            else
            {
                TouchMessageBox.Show("Tif Image nicht gefunden", TouchMessageBoxButton.OK, "smartALF");
            }
        }

        private void ExitBtn_Click(object sender, EventArgs e)
        {
            // Switches hardware use back on before exiting, so the next launch is not in demo
            // mode. Environment.Exit ends the process at once, without a normal WPF shutdown.
            Settings.Default.useHardware = true;
            Settings.Default.Save();
            Settings.Default.Reload();
            Environment.Exit(0);
        }

        private async void RepeatBtn_Click(object sender, EventArgs e)
        {
            Settings.Default.useHardware = true;
            Settings.Default.Save();
            Settings.Default.Reload();
            // Starts a fresh copy of the executable with hardware enabled, then shuts this
            // instance down.
            System.Diagnostics.Process.Start(Application.ResourceAssembly.Location);
            Application.Current.Shutdown();
        }

        private async void DemoBtn_Click(object sender, EventArgs e)
        {
            startDemo = true;
            // Saving useHardware = false makes the restarted process come up with isDemo set to
            // true.
            Settings.Default.useHardware = false;
            Settings.Default.Save();
            Settings.Default.Reload();
            System.Diagnostics.Process.Start(Application.ResourceAssembly.Location);
            Application.Current.Shutdown();
        }

        private async void OKDemoBtn_Click(object sender, RoutedEventArgs e)
        {
            OKDemoBtn.Visibility = Visibility.Collapsed;
            await UpdateStatus(SplashScreenLanguage.startingDemoMode.GetText());
        }

        private async void ProgramSelection_Click(object sender, RoutedEventArgs e)
        {
            var clickedButton = sender as System.Windows.Controls.Primitives.ToggleButton;
            // The disabled state is detected by comparing the button's Style reference with the
            // resource. ProgramSelection assigns this style to RevoloudTb when Revoloud is
            // unavailable.
            if (clickedButton.Style == (Style)FindResource("ImageToggleButtonDisabled"))
            {
                e.Handled = true;
                return;
            }

            // The toggles act like radio buttons, so exactly the clicked one stays checked.
            foreach (var toggle in toggles)
            {
                if (clickedButton == toggle)
                {
                    toggle.IsChecked = true;
                }
                else
                {
                    toggle.IsChecked = false;
                }
            }

            // TrySetResult ignores clicks after the first completion and does nothing while no
            // selection is pending.
            if (clickedButton == smartALFTb)
            {
                _progressTcs?.TrySetResult(true);
            }
            else
            {
                _progressTcs?.TrySetResult(false);
            }
        }

        public Task WaitForAnyButtonAsync(params System.Windows.Controls.Button[] buttons)
        {
            // A single handler is shared by all buttons. The first click detaches it from every
            // one of them, so SetResult runs exactly once and later clicks cannot throw.
            var tcs = new TaskCompletionSource<bool>();

            RoutedEventHandler handler = null;
            handler = (s, e) =>
            {
                foreach (var btn in buttons)
                    btn.Click -= handler;
                tcs.SetResult(true);
            };

            foreach (var btn in buttons)
                btn.Click += handler;

            return tcs.Task;
        }

        /// <summary>
        /// When isCalibrationMode is set, it goes straight to smartALF. Otherwise it checks the
        /// license, enables or disables the Revoloud toggle, and then either auto-starts from
        /// AutomaticProgramStart (2 = smartALF, 1 = Revoloud, both requiring the license) or shows
        /// the selection grid and waits.
        /// </summary>
        public async Task ProgramSelection()
        {
            //if Calibration results loaded dont ask for the progam
            if (isCalibrationMode)
            {
                main.MainContent.Content = ALFPage.Instance;
                await UpdateStatus(SplashScreenLanguage.startingsmartALF.GetText());
                return;
            }
            await UpdateStatus(SplashScreenLanguage.searchRevoloudLicense.GetText());
            await GetRevoloudLicense();
            //start Application
            if ((CalibratorPublic._hasRevoloudCalibrated && _hasRevoloudLicense) || isDemo)
            {
                RevoloudMainPage.ActivateRevoloudOnce();
            }
            // This condition is the exact negation of the one above, so a run either activates
            // Revoloud or takes this disabling branch, never both. In that branch auto-start is
            // reset to 0 and saved, and the timer starts the countdown to the default choice.
            if ((!CalibratorPublic._hasRevoloudCalibrated || !_hasRevoloudLicense) && !isDemo)
            {
                ALFPage.Instance.currentApplication = Enm_Applictaion.smartALF;
                smartALF.Properties.Settings.Default.AutomaticProgramStart = 0;
                smartALF.Properties.Settings.Default.Save();
                RevoloudTbImage.Opacity = 0.5;
                RevoloudTb.Style = (Style)FindResource("ImageToggleButtonDisabled");
                timer.Start();
            }
            else
            {
                RevoloudTbImage.Opacity = 1;
                RevoloudTb.Style = (Style)FindResource("ImageToggleButton");
            }

            // In demo mode GetRevoloudLicense reports a license, so both auto-start settings apply
            // there as well.
            if (smartALF.Properties.Settings.Default.AutomaticProgramStart == 2 && _hasRevoloudLicense)
            {
                ALFPage.Instance.currentApplication = Enm_Applictaion.smartALF;
                main.MainContent.Content = ALFPage.Instance;
                await UpdateStatus(SplashScreenLanguage.startingsmartALF.GetText());
                SplashImage.Source = new BitmapImage(new Uri("pack://application:,,,/Revoloud/smartALF_Logo.png"));
                SplashImage.Width = 200;
                return;
            }
            else if (smartALF.Properties.Settings.Default.AutomaticProgramStart == 1 && _hasRevoloudLicense)
            {
                SplashImage.Source = new BitmapImage(new Uri("pack://application:,,,/Revoloud/revoloud_Logo_RGB.png"));
                SplashImage.Width = 200;
                ALFPage.Instance.currentApplication = Enm_Applictaion.revoloud;
                RevoloudMainPage.Instance.StartRevoloudApplication();
                await UpdateStatus(SplashScreenLanguage.startingRevoloud.GetText());
                return;
            }


            SplashImage.Visibility = Visibility.Collapsed;
            SelectionGrid.Visibility = Visibility.Visible;
            StatusText.Text = SplashScreenLanguage.programSelection.GetText();
            // The completion source is created only now. A toggle click or a timer completion that
            // arrives earlier is dropped by the null-conditional.
            _progressTcs = new TaskCompletionSource<bool>();
            Spinner.Visibility = Visibility.Collapsed;

            // The awaited bool is not used. The choice is read from RevoloudTb.IsChecked instead,
            // so a completion by the timer or by calibration, with nothing checked, falls through
            // to smartALF.
            var result = await _progressTcs.Task; // Waits here until continue is pressed.
            Spinner.Visibility = Visibility.Visible;
            //start Application
            if (RevoloudTb.IsChecked.GetValueOrDefault() && _hasRevoloudLicense)
            {
                ALFPage.Instance.currentApplication = Enm_Applictaion.revoloud;
                RevoloudMainPage.Instance.StartRevoloudApplication();
                await UpdateStatus(SplashScreenLanguage.startingRevoloud.GetText());
            }
            else
            {
                ALFPage.Instance.currentApplication = Enm_Applictaion.smartALF;
                main.MainContent.Content = ALFPage.Instance;
                await UpdateStatus(SplashScreenLanguage.startingsmartALF.GetText());

            }
        }

        /// <summary>
        /// Releases a pending selection as smartALF and marks calibration mode. A later
        /// ProgramSelection call then skips the license check and the selection step entirely.
        /// </summary>
        public void startSmartALFCalibration()
        {
            _progressTcs?.TrySetResult(true);
            isCalibrationMode = true;
        }

        private async Task<bool> GetRevoloudLicense()
        {
            if (isDemo)
            {
                _hasRevoloudLicense = true;
                return _hasRevoloudLicense;
            }


            try
            {
                // The query key is "#0" followed by the last five characters of the serial number,
                // for example "ABC12345" gives "#012345". A serial shorter than five characters
                // makes Substring throw, which leads into the offline fallback below.
                _hasRevoloudLicense = await RevoloudLicenseQuery.hasRevoloudLicense("#0" + MainScreen.serialnumber.Substring(MainScreen.serialnumber.Length - 5));
                Settings.Default.HasRevoloudLicense = _hasRevoloudLicense; 
                Settings.Default.LastRevoloudLicenseCheck = DateTime.Now;
                // A successful online check clears both one-time warning flags, so they can be
                // shown again after a later offline period.
                Settings.Default.RevoloudLicenseReminderShown = false; 
                Settings.Default.RevoloudLicenseOfflineExpired = false;
                if (_hasRevoloudLicense)
                    Settings.Default.HadRevoloudLicenseOnce = true;
            }
            catch (Exception ex)
            {
                ALFLogger.Log("Exception while checking Revoloud License: " + ex?.ToString());

                // Offline fallback, used only if a license was ever confirmed. More than 14 days
                // since the last check shows the expired message once and stores false. More than
                // 7 days shows a reminder once. In every case the final result is the stored
                // HasRevoloudLicense value.
                if (Settings.Default.HadRevoloudLicenseOnce)
                {
                    if (Settings.Default.LastRevoloudLicenseCheck.AddDays(14) < DateTime.Now)
                    {
                        if (!Settings.Default.RevoloudLicenseOfflineExpired)
                        {
                            TouchMessageBox.Show(SplashScreenLanguage.revoloudLicenseCheckExpired.GetText(), TouchMessageBoxButton.OK, "revoloud");
                            Settings.Default.RevoloudLicenseOfflineExpired = true;
                        }
                        _hasRevoloudLicense = false;
                        Settings.Default.HasRevoloudLicense = _hasRevoloudLicense;
                    }
                    else if (Settings.Default.LastRevoloudLicenseCheck.AddDays(7) < DateTime.Now)
                    {
                        if (!Settings.Default.RevoloudLicenseReminderShown)
                        {
                            TouchMessageBox.Show(SplashScreenLanguage.revoloudLicenseCheckReminder.GetText(), TouchMessageBoxButton.OK, "revoloud");
                            Settings.Default.RevoloudLicenseReminderShown = true;
                        }
                        _hasRevoloudLicense = Settings.Default.HasRevoloudLicense;
                    }


                    _hasRevoloudLicense = Settings.Default.HasRevoloudLicense;
                }
                else
                {
                    _hasRevoloudLicense = Settings.Default.HasRevoloudLicense;
                }
            }


            // Saves the settings changed in either path, including the one-time warning flags.
            Settings.Default.Save();

            return _hasRevoloudLicense;
        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers fires on a thread-pool thread, so the state change runs on the
            // dispatcher.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
            {
                if (timerProgress < 100)
                {
                    // Integer division gives 3000 / 100 = 30 ticks, and each tick adds 100.0 / 30
                    // ≈ 3.33 percent. After roughly 30 ticks (about 3 seconds) the next tick stops
                    // the timer and completes the selection with true, meaning smartALF.
                    var step = this.programSelectionLength / this.timerLength;
                    var result = 100.0 / step;
                    timerProgress += result;
                }
                else
                {
                    this.timer.Stop();
                    _progressTcs?.TrySetResult(true);
                }
            }));
        }
    }
}
