/*
 * Menu bar control of the main window: it opens localized help and license PDFs from the install
 * folder, switches language, changes or resets the logo, starts feedback mails, opens the
 * settings, info and connection windows, and toggles between smartALF and Revoloud. Language and
 * logo changes first persist the choice through helper classes, then start a new process of the
 * application and shut the current one down. The constructor publishes itself in the static
 * Instance and must call InitializeComponent before LocalizeStrings and SetLogo, because both
 * write to named XAML elements. File and helper errors are caught in each handler and reported
 * rather than propagated.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System;
using System.IO;
using System.Linq;
using smartALF.Helpers;
using smartALF.Hardware;
using smartALF.CustomUiControls;
using System.Reflection;
using System.Collections.ObjectModel;
using Microsoft.Win32;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for CustomMenu.xaml
    /// </summary>
    public partial class CustomMenu : UserControl
    {
        /// <summary>
        /// Points to the most recently constructed menu; each new instance overwrites it.
        /// </summary>
        public static CustomMenu Instance;

        private const string FILE_NAME_GERMAN = "DE_smartALF Gebrauchsanweisung.pdf";
        private const string FILE_NAME_ENGLISH = "EN_smartALF User Manual.pdf";
        private const string FILE_NAME_SPANISH = "SP_smartALF Manual del usuario.pdf";
        private const string FILE_NAME_ITALIAN = "IT_smartALF Istruzioni per l'uso.pdf";
        private const string FILE_NAME_FRENCH = "FR_smartALF Mode d'emploi.pdf";

        /// <summary>
        /// The five manual file names as a read-only list, English first.
        /// </summary>
        private static readonly ReadOnlyCollection<string> ALL_FILE_NAMES = new ReadOnlyCollection<string>(new[]
        {
            FILE_NAME_ENGLISH,
            FILE_NAME_GERMAN,
            FILE_NAME_SPANISH,
            FILE_NAME_ITALIAN,
            FILE_NAME_FRENCH
        });

        public CustomMenu()
        {
            InitializeComponent();
            Instance = this;

            LocalizeStrings();

            SetLogo();
        }

        /// <summary>
        /// Rebuilds the logo bitmap from LogoHelper.ImageUri and assigns it to LogoImg; public so
        /// it can be called again after the logo file changes.
        /// </summary>
        public void SetLogo()
        {
            var logoImg = new BitmapImage();
            try
            {
                logoImg.BeginInit();
                logoImg.CacheOption = BitmapCacheOption.None;
                // Bypassing the request cache here and the image cache below makes a replaced file
                // at the same URI be read fresh instead of reusing an earlier decode.
                logoImg.UriCachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.BypassCache);
                // OnLoad decodes the whole image during EndInit and releases the source file, so
                // the file is not held open while the logo is displayed.
                logoImg.CacheOption = BitmapCacheOption.OnLoad;
                logoImg.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                logoImg.UriSource = LogoHelper.ImageUri;
                logoImg.EndInit();
            }
            catch (Exception e)
            {
                // Load failures are reported but not rethrown, so execution continues and the
                // bitmap is still assigned below.
                this.HandleGlobalError(new Exception("No logo image was found, or error loading it: ", e));
            }

            //Logo setzen
            LogoImg.Source = logoImg;
        }

        private void Help_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string fileName;
                // Maps the saved language code to a manual; "en" and any unknown or unset code
                // fall through to the English file, while "fr", for example, gives the French PDF.
                switch (LanguageHelper.Language)
                {
                    case "de":
                        fileName = FILE_NAME_GERMAN;
                        break;
                    case "es":
                        fileName = FILE_NAME_SPANISH;
                        break;
                    case "it":
                        fileName = FILE_NAME_ITALIAN;
                        break;
                    case "fr":
                        fileName = FILE_NAME_FRENCH;
                        break;
                    default:
                        fileName = FILE_NAME_ENGLISH;
                        break;
                }

                // The PDF is expected next to the executing assembly, not in the current working
                // directory.
                string absolutePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName);
                if (!File.Exists(absolutePath))
                {
                    // Thrown so that a missing file is reported through the same catch as any
                    // failure while opening it.
                    throw new Exception("Help pdf file \"" + fileName + "\" for current language was not found in installation directory.");
                }

                FileHelper.OpenPdfFile(absolutePath, "to display help", this);
            }
            catch (Exception ex)
            {
                this.HandleLocalError(ex, "while trying to open help pdf file", false);
            }
        }


        private void Deutsch_Click(object sender, RoutedEventArgs e)
        {
            // The choice is saved before the restart; nothing in this handler relocalizes the
            // running window, and the other language handlers below follow the same pattern.
            LanguageHelper.SaveLanguage("de");

            Process.Start(Application.ResourceAssembly.Location);
            Application.Current.Shutdown();
        }

        private void Englisch_Click(object sender, RoutedEventArgs e)
        {
            LanguageHelper.SaveLanguage("en");

            Process.Start(Application.ResourceAssembly.Location);
            Application.Current.Shutdown();
        }

        private void Spanisch_Click(object sender, RoutedEventArgs e)
        {
            LanguageHelper.SaveLanguage("es");

            Process.Start(Application.ResourceAssembly.Location);
            Application.Current.Shutdown();
        }

        private void Italian_Click(object sender, RoutedEventArgs e)
        {
            LanguageHelper.SaveLanguage("it");

            Process.Start(Application.ResourceAssembly.Location);
            Application.Current.Shutdown();
        }
        
        private void French_Click(object sender, RoutedEventArgs e)
        {
            LanguageHelper.SaveLanguage("fr");

            Process.Start(Application.ResourceAssembly.Location);
            Application.Current.Shutdown();
        }

        private void ChangeLogo_Click(object sender, RoutedEventArgs e)
        {
            // The restart is gated on this flag, so a cancelled dialog or a failing save leaves
            // the application running.
            bool changedLogo = false;
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Title = "Please select image file containing your company logo";
                dlg.Multiselect = false;
                dlg.Filter = "Supported image files|*.png;*.jpg;*.jpeg";
                dlg.FilterIndex = 0;
                dlg.CheckFileExists = true;
                dlg.CheckPathExists = true;
                dlg.RestoreDirectory = true;
                // With DereferenceLinks off, selecting a shortcut returns the shortcut's own path
                // instead of its target.
                dlg.DereferenceLinks = false;
                // ShowDialog returns a nullable bool; comparing with true treats both cancel
                // (false) and null as no selection.
                if (dlg.ShowDialog() == true)
                {
                    LogoHelper.SetLogo(dlg.FileName);
                    changedLogo = true;
                }
            }
            catch (Exception ex)
            {
                this.HandleLocalError(ex, "while selecting image file for company logo", false);
            }
            if (changedLogo)
            {
                Process.Start(Application.ResourceAssembly.Location);
                Application.Current.Shutdown();
            }
        }

        private void DeleteLogo_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as changing the logo: the restart happens only if the reset call did
            // not throw.
            bool resetLogo = false;
            try
            {
                LogoHelper.ResetLog();
                resetLogo = true;
            }
            catch (Exception ex)
            {
                this.HandleLocalError(ex, "while resetting company logo", false);
            }
            if (resetLogo)
            {
                Process.Start(Application.ResourceAssembly.Location);
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Assigns localized headers and tooltips to the menu items; public so it can be rerun. The
        /// top-level help item and the open-help entry share one text.
        /// </summary>
        public void LocalizeStrings()
        {
            SettingsMenuItem.Header = CustomMenuLanguage.settings.GetText();
            HelpMenuItem.Header = CustomMenuLanguage.help.GetText();
            LicenseMenuItem.Header = CustomMenuLanguage.license.GetText();

            OpenHelpItem.Header = CustomMenuLanguage.help.GetText();
            OpenFeedback.Header = CustomMenuLanguage.feedback.GetText();
            OpenHomepageItem.Header = CustomMenuLanguage.homepage.GetText();
            OpenDownloadSiteItem.Header = CustomMenuLanguage.download.GetText();
            OpenDownloadSiteItem.ToolTip = CustomMenuLanguage.downloadTooltip.GetText();
            OpennewHearingAid.Header = CustomMenuLanguage.newHearing.GetText();
            OpennewHearingAid.ToolTip = CustomMenuLanguage.newHearingAidToolTip.GetText();

            InfoMenuItem.Header = CommonLangauge.info.GetText();

            ConnectMenuItem.Header = CustomMenuLanguage.connect.GetText();
        }

        private void OpenDownloads_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                AppUpdater.OpenDownloadSite();
            }
            catch (Exception ex)
            {
                this.HandleLocalError(ex, "while trying to open Solbevo download site", false);
            }
        }

        private void OpenHomepage_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                AppUpdater.OpenHomepage();
            }
            catch (Exception ex)
            {
                this.HandleLocalError(ex, "while trying to open smartALF homepage", false);
            }
        }

        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            //Open a new SettingsWindow
            var win2 = new SettingsWindow
            {
                Owner = MainScreen.Instance,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            win2.ShowDialog();
        }

        private async void ConnectMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Only one connection window is kept: an existing QRCodeWindow is brought to the front
            // instead of creating another.
            var win = Application.Current.Windows.OfType<QRCodeWindow>().FirstOrDefault();
            if (win != null)
            {
                win.Activate();
                win.Focus();
            }
            else
            {
                QRCodeWindow win2 = new QRCodeWindow();
                win2.Owner = MainScreen.Instance;
                win2.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Shown non-modally so the handler can continue and start the connection while the
                // window is visible.
                win2.Show();

                // If the client already reports connected, the new window is left as it is and
                // ShowQRCode is not called here.
                if (!ALFPage.Instance._signalRClient._connected)
                {
                    // On a successful start the QR code is shown; on failure the window is closed
                    // and focus returns to the main screen.
                    bool result = await ALFPage.Instance.StartAndConnectSignalRServer(true);
                    if (result)
                    {
                        win2.ShowQRCode();
                    }
                    else
                    {
                        win2.Close();
                        MainScreen.Instance.Activate();
                    }
                }
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Feedback_OnClick(object sender, RoutedEventArgs e)
        {
            string toAddress = "info@vendor.example";
            // The subject is URL-encoded so spaces and special characters in the localized text
            // stay valid in the mailto query.
            string subject = System.Net.WebUtility.UrlEncode("smartALF: " + CustomMenuLanguage.feedback.GetText());
            string mailto = "mailto:" + toAddress + "?subject=" + subject;
            OpenMailProgram(mailto);
        }

        private void NewHearingAid_OnClick(object sender, RoutedEventArgs e)
        {
            string toAddress = "info@vendor.example";
            string subject = System.Net.WebUtility.UrlEncode("smartALF: " + CustomMenuLanguage.newHearing.GetText());
            string mailto = "mailto:" + toAddress + "?subject=" + subject;
            OpenMailProgram(mailto);
        }

        private void OpenMailProgram(string mailto)
        {
            try
            {
                // Starting a mailto URI hands it to the shell's registered mail handler; if that
                // fails, the exception path logs the message and shows a localized notice.
                Process.Start(mailto);
            }
            catch (Exception exception)
            {
                ALFLogger.Log("CustomMenu.OpenMailProgram: Mailprogramm konnte nicht geöffnet werden: {0}", exception.Message);

                TouchMessageBox.Show(CustomMenuLanguage.mailProgramNotOpened.GetText(), TouchMessageBoxButton.OK, "smartALF");
            }
        }

        private void btnLicense_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike help, the license PDF has one fixed, language-independent name.
                string fileName = "smartALF_license.pdf";
                string absolutePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName);
                if (!File.Exists(absolutePath))
                {
                    throw new Exception("License pdf file \"" + fileName + "\" was not found in installation directory.");
                }

                FileHelper.OpenPdfFile(absolutePath, "to display license", this);
            }
            catch (Exception ex)
            {
                this.HandleLocalError(ex, "while trying to open license pdf file", false);
            }
        }

        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
            // Opened modal without an owner, unlike the settings and connection windows.
            infoWindow win = new infoWindow();
            win.ShowDialog();
        }

        private async void ProgramSwitch_Click(object sender, RoutedEventArgs e)
        {
            // Switching is allowed when a Revoloud license exists and the calibrator reports
            // Revoloud calibration, or when hardware use is off; for example, a license that is
            // present but not calibrated, with hardware on, opens the requirements window instead.
            if ((Properties.Settings.Default.HasRevoloudLicense && Hardware.Calculator.CalibratorPublic._hasRevoloudCalibrated) || !Properties.Settings.Default.useHardware)
            {
                //to Revoloud
                await ALFPage.Instance._signalRClient.SendTemplate("Idle");

                // The "Idle" template is sent first in both directions. If ALFPage is the
                // displayed content, the switch goes to Revoloud; otherwise Revoloud is taken as
                // active and the switch goes back.
                if (MainScreen.Instance.MainContent.Content == ALFPage.Instance)
                {
                    // Playback of the current step is stopped before leaving: steps 4 and 5 stop
                    // everything, steps 2 and 6 stop only the audiobook, and other steps need
                    // nothing.
                    if (ALFPage.Instance.CurrentStep == 4)
                    {
                        ALFPage.Instance._alfStepFour.StopAll();
                    }
                    else if (ALFPage.Instance.CurrentStep == 5)
                    {
                        ALFPage.Instance._alfStepFive.StopAll();
                    }
                    else if (ALFPage.Instance.CurrentStep == 2)
                    {
                        ALFPage.Instance._alfStepTwo.StopAudiobook("while stopping audiobook");
                    }
                    else if (ALFPage.Instance.CurrentStep == 6)
                    {
                        ALFPage.Instance._alfStepSix.StopAudiobook();
                    }
                    ALFPage.Instance.currentApplication = Enm_Applictaion.revoloud;

                    Revoloud.RevoloudMainPage.Instance.StartRevoloudApplication();

                    // The logos are swapped so the visible one names the application to switch
                    // back to.
                    RevoloudLogo.Visibility = Visibility.Hidden;
                    smartALFLogo.Visibility = Visibility.Visible;
                }
                    
                else
                {
                    ALFPage.Instance.currentApplication = Enm_Applictaion.smartALF;

                    Revoloud.RevoloudMainPage.Instance.StopRevoloud();
                    // ALFPage is restored as the main content with its current step kept, so for
                    // steps 4 and 5 the "ALF" template replaces the "Idle" sent earlier.
                    MainScreen.Instance.MainContent.Content = ALFPage.Instance;

                    RevoloudLogo.Visibility = Visibility.Visible;
                    smartALFLogo.Visibility = Visibility.Hidden;
                    if (ALFPage.Instance.CurrentStep == 4 || ALFPage.Instance.CurrentStep == 5)
                    {
                        await ALFPage.Instance._signalRClient.SendTemplate("ALF");
                    }
                }
                
            }
            else
            {
                // Shown when the license or calibration condition fails, modal and centred over
                // the main screen.
                var win = new RevoloudRequirementsWindow
                {
                    Owner = MainScreen.Instance,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                win.ShowDialog();
            }
        }
    }
}
