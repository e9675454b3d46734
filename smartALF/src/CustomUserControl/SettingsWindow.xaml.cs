/*
 * Runs the settings window: a column of labels selects one of nine settings pages, each built once
 * per window and shown in ContentFrame with its label highlighted white. Saving asks each page to
 * write its values and then persists Settings.Default, with an optional restart after a language
 * change. Resetting restores defaults but keeps the language, server URL, license, logo and
 * hardware values, then rebuilds every page. Closing with unsaved changes offers to run the same
 * save path. The window shares state with the rest of the program through the static Instance and
 * the ALFPage, MainScreen and RevoloudMainPage instances.
 */
using smartALF.CustomUserControl.SettingsPages;
using smartALF.Helpers;
using static smartALF.Hardware.Calculator;
using smartALF.Revoloud;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using smartALF.CustomUiControls;
using smartALF.SplashScreen_own;
using Settings = smartALF.Properties.Settings;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Points to the most recently constructed window; the constructor sets it and nothing here
        /// clears it.
        /// </summary>
        public static SettingsWindow Instance;

        /// <summary>
        /// Each page is created once and reused on every label click, so edits on a page survive
        /// switching to another page until they are saved or reset.
        /// </summary>
        private SettingsPages.Languages _languages;
        private LogoSetting _logoSetting;
        private ReportSettingsPage _reportSettings;
        private ExpertModeSetting _expertModeSetting;
        private ServerSettings _serverSettings;
        private AnchorFrequencySettings _anchorFrequencySettings;
        private GeneralSoundSettings _generalSoundSettings;
        private RevoloudSettings _revoloudSettings;
        private ProgramStartSettings _programStart;

        public SettingsWindow()
        {
            InitializeComponent();
            SettingsWindow.Instance = this;

            ProgramStartBlock.Visibility = SplashScreen_own.SplashScreen_own._hasRevoloudLicense
                ? Visibility.Visible
                : Visibility.Collapsed;

            _languages = new SettingsPages.Languages();
            _logoSetting = new LogoSetting();
            _reportSettings = new ReportSettingsPage();
            _expertModeSetting = new ExpertModeSetting();
            _serverSettings = new ServerSettings();
            _anchorFrequencySettings = new AnchorFrequencySettings();
            _generalSoundSettings = new GeneralSoundSettings();
            _revoloudSettings = new RevoloudSettings();
            _programStart = new ProgramStartSettings();

            // The program start entry ends up shown only when the stored license flag is set and
            // the calibrator reports a Revoloud calibration.
            if (!Settings.Default.HasRevoloudLicense || !CalibratorPublic._hasRevoloudCalibrated)
            {
                ProgramStartBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                ProgramStartBlock.Visibility = Visibility.Visible;
            }

            // The Revoloud entry and the anchor frequency and sound entries exclude each other,
            // depending on whether the main screen currently shows the Revoloud main page.
            if (MainScreen.Instance.MainContent.Content == RevoloudMainPage.Instance)
            {
                RevoloudBlock.Visibility = Visibility.Visible;
                AnchorFrequencyBlock.Visibility = Visibility.Collapsed;
                SoundBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                RevoloudBlock.Visibility = Visibility.Collapsed;
                AnchorFrequencyBlock.Visibility = Visibility.Visible;
                SoundBlock.Visibility = Visibility.Visible;
            }

            LocalizeStrings();
        }

        /// <summary>
        /// Sets only the window's own title, labels and buttons; page texts are handled by
        /// LocalizeAllSettingsStrings.
        /// </summary>
        private void LocalizeStrings()
        {
            Title = CustomMenuLanguage.settings.GetText();
            LanguageLabel.Content = CommonLangauge.language.GetText();
            LogoLabel.Content = SettingsWindowLanguage.companyLogo.GetText();
            ProgramStartLabel.Content = SettingsWindowLanguage.programStart.GetText();
            ReportLabel.Content = SettingsWindowLanguage.reportSettings.GetText();
            ExpertModeLabel.Content = SettingsWindowLanguage.expertMode.GetText();
            ConnectLabel.Content = SettingsWindowLanguage.serverSettings.GetText();
            SoundLabel.Content = SettingsWindowLanguage.generalSoundSettings.GetText();
            AnchorFrequencyLabel.Content = AnchorFrequencySettingsLanguage.title.GetText();
            RevoloudLabel.Content = SettingsWindowLanguage.revoloudSettings.GetText();
            SaveBtn.Content = SettingsWindowLanguage.saveAllSettings.GetText();
            ResetBtn.Content = SettingsWindowLanguage.resetToDefaultSettings.GetText();
        }

        /// <summary>
        /// Re-texts every page and then the window itself; it is called after the saved language is
        /// switched back, so the whole window matches the language in effect.
        /// </summary>
        public void LocalizeAllSettingsStrings()
        {
            _languages.LocalizeStrings();
            _logoSetting.LocalizeStrings();
            _reportSettings.LocalizeStrings();
            _serverSettings.LocalizeStrings();
            _expertModeSetting.LocalizeStrings();
            _generalSoundSettings.LocalizeStrings();
            _anchorFrequencySettings.LocalizeStrings();
            _programStart.LocalizeStrings();
            _revoloudSettings.LocalizeStrings();

            LocalizeStrings();
        }

        /// <summary>
        /// Settings.Default.Reset() restores every value to its default, so the values that must
        /// outlive a reset are read first and written back before saving: both languages, the
        /// master URL and its generation time, the license state and its checks, the logo file and
        /// size, and the hardware flag.
        /// </summary>
        private async void ResetBtn_Click(object sender, EventArgs e)
        {
            string _currentLanguage = Settings.Default.language;
            string currentCustomerLanguage = Settings.Default.languageCustomer;
            string currentMasterUrl = Settings.Default.masterUrl;
            DateTime currentMasterUrlGenerationTime = Settings.Default.LastMasterUrlGeneration;
            bool hasRevoloudLicense = Settings.Default.HasRevoloudLicense;
            bool hadRevoloudLicenseOnce = Settings.Default.HadRevoloudLicenseOnce;
            DateTime revoloudLicenseLastCheck = Settings.Default.LastRevoloudLicenseCheck;
            bool revoloudLicenseReminderShown = Settings.Default.RevoloudLicenseReminderShown;
            bool revoloudLicenseOfflineExpired = Settings.Default.RevoloudLicenseOfflineExpired;
            string idenfitierKey = Settings.Default.LogoFileName;
            int idenfitierKeyWidth = Settings.Default.LogoWidth;
            int idenfitierKeyHeight = Settings.Default.LogoHeight;
            bool useHardware = Settings.Default.useHardware;

            Settings.Default.Reset();

            // Save language and masterUrl
            Settings.Default.language = _currentLanguage;
            Settings.Default.languageCustomer = currentCustomerLanguage;
            Settings.Default.masterUrl = currentMasterUrl;
            Settings.Default.LastMasterUrlGeneration = currentMasterUrlGenerationTime;
            Settings.Default.HasRevoloudLicense = hasRevoloudLicense;
            Settings.Default.HadRevoloudLicenseOnce = hadRevoloudLicenseOnce;
            Settings.Default.LastRevoloudLicenseCheck = revoloudLicenseLastCheck;
            Settings.Default.RevoloudLicenseReminderShown = revoloudLicenseReminderShown;
            Settings.Default.RevoloudLicenseOfflineExpired = revoloudLicenseOfflineExpired;
            Settings.Default.LogoFileName = idenfitierKey;
            Settings.Default.LogoWidth = idenfitierKeyWidth;
            Settings.Default.LogoHeight = idenfitierKeyHeight;
            Settings.Default.useHardware = useHardware;
            Settings.Default.Save();

            //Reset language to saved one
            LocalizeStrings();

            // ResetAnchorFrequencies runs before the pages are rebuilt, so it still reads
            // anchorFrequencyChangePossible from the page that was in use.
            ResetBackground();

            ResetAnchorFrequencies();

            // Clearing the frame takes the old page out of view, and new instances replace all
            // nine pages, so the next label click shows a fresh page.
            ContentFrame.Content = null;
            _languages = new SettingsPages.Languages();
            _logoSetting = new LogoSetting();
            _reportSettings = new ReportSettingsPage();
            _expertModeSetting = new ExpertModeSetting();
            _serverSettings = new ServerSettings();
            _anchorFrequencySettings = new AnchorFrequencySettings();
            _generalSoundSettings = new GeneralSoundSettings();
            _revoloudSettings = new RevoloudSettings();
            _programStart = new ProgramStartSettings();

            // Only the expert mode and sound pages are saved from the new instances;
            // RevoloudMainPage is refreshed only if it exists.
            _expertModeSetting.saveExpertModeSettings();
            _generalSoundSettings.saveGeneralSoundSettings();
            RevoloudMainPage.Instance?.UpdateSettings();

            // The confirmation shows for one second, and the await hands control back to the UI
            // thread meanwhile, so the window stays responsive.
            saveSuccessfullyText.Text = SettingsWindowLanguage.resetAllSettingsSuccessfully.GetText();
            saveSuccessfullyText.Visibility = Visibility.Visible;
            await Task.Delay(1000);
            saveSuccessfullyText.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Reapplies default anchor frequencies for the hearing aid table keys held by ALFPage, but
        /// only when the anchor page allows changes. One key fills the expanded anchors, clears the
        /// reduced ones and applies them. Several keys take the first as expanded and the last as
        /// reduced, applying whichever matches isUsingExpandedMode. With no keys nothing is
        /// applied, but the anchor text is still refreshed.
        /// </summary>
        private void ResetAnchorFrequencies()
        {
            var hearingAidsAnchorDataDictionary = HearingAidsHelper.Data.AnchorData;
            var hearingAidsTableDataDictionary = HearingAidsHelper.Data.TableData;

            if (_anchorFrequencySettings.anchorFrequencyChangePossible)
            {
                if (ALFPage.Instance._currentHearingAidFreqTable.Count == 1)
                {
                    var key = ALFPage.Instance._currentHearingAidFreqTable.First();

                    if (hearingAidsAnchorDataDictionary[key] != null)
                    {
                        var anchors = GetSingleEntries(hearingAidsAnchorDataDictionary[key]);
                        var diopters = GetSingleEntries(hearingAidsTableDataDictionary[key]);

                        ALFPage.Instance._anchors_expanded = anchors;
                        ALFPage.Instance._anchors_reduced = null;
                        Helpers.Settings.SetAnchorFrequencies(anchors, diopters);
                    }
                }
                else if (ALFPage.Instance._currentHearingAidFreqTable.Count > 1)
                {
                    var key = ALFPage.Instance._currentHearingAidFreqTable.First();

                    if (hearingAidsAnchorDataDictionary[key] != null)
                    {
                        var anchors = GetSingleEntries(hearingAidsAnchorDataDictionary[key]);
                        var diopters = GetSingleEntries(hearingAidsTableDataDictionary[key]);

                        ALFPage.Instance._anchors_expanded = anchors;

                        if (ALFPage.Instance.isUsingExpandedMode)
                        {
                            Helpers.Settings.SetAnchorFrequencies(anchors, diopters);
                        }
                    }

                    key = ALFPage.Instance._currentHearingAidFreqTable.Last();

                    if (hearingAidsAnchorDataDictionary[key] != null)
                    {
                        var anchors = GetSingleEntries(hearingAidsAnchorDataDictionary[key]);
                        var diopters = GetSingleEntries(hearingAidsTableDataDictionary[key]);

                        ALFPage.Instance._anchors_reduced = anchors;

                        if (!ALFPage.Instance.isUsingExpandedMode)
                        {
                            Helpers.Settings.SetAnchorFrequencies(anchors, diopters);
                        }
                    }
                }

                ALFPage.Instance.RefreshAnchorText();
            }
        }

        /// <summary>
        /// Drops each ",@" sequence and then splits on commas, so "250,500,@" becomes "250" and
        /// "500". An "@" that does not follow a comma is kept.
        /// </summary>
        private static System.Collections.ObjectModel.ReadOnlyCollection<string> GetSingleEntries(string hearingAidDataEntry)
        {
            // Remove all @ from anchors
            return new System.Collections.ObjectModel.ReadOnlyCollection<string>(hearingAidDataEntry.Replace(",@", "").Split(','));
        }

        /// <summary>
        /// Saves all changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void SaveBtn_Click(object sender, EventArgs e)
        {
            // reset decides whether page values are written at all after a language change;
            // restartByUser records that the user accepted the restart.
            bool restartByUser = false;
            bool reset = true;
            string originalLanguage = _languages.originalLanguage;

            if (_languages.LanguageChanged)
            {
                // The new language is stored before the dialog so the restart question appears in
                // it; every answer except Yes stores the original language again.
                LanguageHelper.SaveLanguage(_languages.currentLanguage);

                // Set current language and call Localize strings again to avoid missing translations after restart
                switch (TouchMessageBoxLanguageChange.Show(SettingsWindowLanguage.languageChangeRestart.GetText(), "smartALF"))
                {
                    // Yes keeps the new language and restarts after saving. No reverts the
                    // language but still saves the other pages. Cancel and any other result revert
                    // it and save nothing.
                    case TouchMessageBoxResult.Yes:
                        _languages.saveLanguageSettings(false);
                        restartByUser = true;
                        break;

                    case TouchMessageBoxResult.No:
                        _languages.ResetCheckbox();
                        LanguageHelper.SaveLanguage(originalLanguage);
                        LocalizeAllSettingsStrings();
                        break;
                    case TouchMessageBoxResult.Cancel:
                        reset = false;
                        _languages.ResetCheckbox();
                        LanguageHelper.SaveLanguage(originalLanguage);
                        LocalizeAllSettingsStrings();
                        break;
                    default:
                        reset = false;
                        _languages.ResetCheckbox();
                        LanguageHelper.SaveLanguage(originalLanguage);
                        LocalizeAllSettingsStrings();
                        break;
                }

                if (reset)
                {
                    if (_anchorFrequencySettings.anchorFrequencyChangePossible)
                    {
                        _anchorFrequencySettings.saveAnchorFrequencySettings();
                    }

                    _reportSettings.saveReportSettings();
                    _expertModeSetting.saveExpertModeSettings();
                    _serverSettings.saveServerSettings();
                    _logoSetting.saveLogoSettings();
                    _generalSoundSettings.saveGeneralSoundSettings();
                    _revoloudSettings.saveRevoloudSettings();
                    _programStart.saveProgramStartSettings();
                    Settings.Default.Save();

                    // Reload rereads the persisted values into Settings.Default right after the
                    // save.
                    Settings.Default.Reload();

                    // Starts a new process from the application assembly's location and shuts down
                    // the current one, so the restarted application runs with the settings just
                    // saved.
                    if (restartByUser)
                    {
                        Process.Start(Application.ResourceAssembly.Location);
                        Application.Current.Shutdown();
                    }
                }
            }
            else
            {
                // Without a language change the same pages are saved with no prompt, and the
                // anchor page is saved only when it allows changes.
                if (_anchorFrequencySettings.anchorFrequencyChangePossible)
                {
                    _anchorFrequencySettings.saveAnchorFrequencySettings();
                }

                _reportSettings.saveReportSettings();
                _expertModeSetting.saveExpertModeSettings();
                _serverSettings.saveServerSettings();
                _logoSetting.saveLogoSettings();
                _revoloudSettings.saveRevoloudSettings();
                _generalSoundSettings.saveGeneralSoundSettings();
                _programStart.saveProgramStartSettings();
                Settings.Default.Save();

                Settings.Default.Reload();
            }

            // Runs on every path, including after Cancel, by which point the checkbox has already
            // been reset.
            _languages.saveLanguageSettings(false);

            // A changed customer language reloads the hearing aid data and refills the audiobook
            // lists in both the overlay and the ALF step two page with the new keys.
            if (_languages.CustomerLanguageChanged)
            {
                HearingAidsHelper.Initialize_HearingAids();

                MainScreen._overlay._alfStepTwoOverlay.FillWhiteDropDownMenu(MainScreen._overlay._alfStepTwoOverlay.AudiobookComboBox, HearingAidsHelper.Data.Audiobooks.Keys.ToArray());
                ALFPage.Instance._alfStepTwo.FillWhiteDropDownMenu(ALFPage.Instance._alfStepTwo.AudiobookComboBox, HearingAidsHelper.Data.Audiobooks.Keys.ToArray());
            }

            saveSuccessfullyText.Text = SettingsWindowLanguage.saveAllSettingsSuccessfully.GetText();
            saveSuccessfullyText.Visibility = Visibility.Visible;
            await Task.Delay(1000);
            saveSuccessfullyText.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Resets the background of all labels
        /// </summary>
        private void ResetBackground()
        {
            LanguageLabel.Background = Brushes.Transparent;
            LogoLabel.Background = Brushes.Transparent;
            ReportLabel.Background = Brushes.Transparent;
            ExpertModeLabel.Background = Brushes.Transparent;
            ConnectLabel.Background = Brushes.Transparent;
            AnchorFrequencyLabel.Background = Brushes.Transparent;
            SoundLabel.Background = Brushes.Transparent;
            ProgramStartLabel.Background = Brushes.Transparent;
            RevoloudLabel.Background = Brushes.Transparent;
        }

        /// <summary>
        /// Each label handler clears all highlights, marks its own label white and shows its kept
        /// page instance in the frame.
        /// </summary>
        private void Language_Click(object sender, EventArgs e)
        {
            ResetBackground();
            LanguageLabel.Background = Brushes.White;
            ContentFrame.Content = _languages;
        }

        private void ProgramStart_Click(object sender, EventArgs e)
        {
            ResetBackground();
            ProgramStartLabel.Background = Brushes.White;
            ContentFrame.Content = _programStart;
        }

        private void Logo_Click(object sender, EventArgs e)
        {
            ResetBackground();
            LogoLabel.Background = Brushes.White;
            ContentFrame.Content = _logoSetting;
        }

        private void Report_Click(object sender, EventArgs e)
        {
            ResetBackground();
            ReportLabel.Background = Brushes.White;
            ContentFrame.Content = _reportSettings;
        }

        private void ExpertMode_Click(object sender, EventArgs e)
        {
            ResetBackground();
            ExpertModeLabel.Background = Brushes.White;
            ContentFrame.Content = _expertModeSetting;
        }

        private void Connect_Click(object sender, EventArgs e)
        {
            ResetBackground();
            ConnectLabel.Background = Brushes.White;
            ContentFrame.Content = _serverSettings;
        }

        private void AnchorFrequency_Click(object sender, EventArgs e)
        {
            ResetBackground();
            AnchorFrequencyLabel.Background = Brushes.White;
            ContentFrame.Content = _anchorFrequencySettings;
        }

        private void Sound_Click(object sender, EventArgs e)
        {
            ResetBackground();
            SoundLabel.Background = Brushes.White;
            ContentFrame.Content = _generalSoundSettings;
        }

        private void Revoloud_Click(object sender, EventArgs e)
        {
            ResetBackground();
            RevoloudLabel.Background = Brushes.White;
            ContentFrame.Content = _revoloudSettings;
        }

        /// <summary>
        /// RequestBringIntoView bubbles up from the frame's content; marking it handled stops
        /// ancestors such as a scroll viewer from scrolling to it.
        /// </summary>
        private void Frame_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        private void SettingsWindow_Closing(object sender, CancelEventArgs e)
        {
            _languages = null;
        }

        /// <summary>
        /// Stops at the first page that reports a change, so later pages are not asked.
        /// </summary>
        private bool AnySettingsChanged()
        {
            return _anchorFrequencySettings.HasSettingsChanged() 
                   || _expertModeSetting.HasSettingsChanged()
                   || _generalSoundSettings.hasSettingsChanged() 
                   || _languages.hasSettingsChanged()
                   || _logoSetting.hasSettingsChanged()
                   || _programStart.hasSettingsChanged() 
                   || _reportSettings.hasSettingsChanged() 
                   || _revoloudSettings.HasSettingsChanged() 
                   || _serverSettings.HasSettingsChanged();
        }

        /// <summary>
        /// Offers to save unsaved changes when the window closes. This method never cancels e, so
        /// the window closes whichever answer is given.
        /// </summary>
        public async void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (AnySettingsChanged())
            {
                TouchMessageBoxResult result;
                
                // The saved language is switched to the pending one only for the prompt, so the
                // prompt appears in that language, and is then put back to the original.
                if (_languages.LanguageChanged)
                {
                    LanguageHelper.SaveLanguage(_languages.currentLanguage);
                    result = TouchMessageBox.Show(SettingsWindowLanguage.changesNotSaved.GetText(), TouchMessageBoxButton.YesNo, "smartALF");
                    LanguageHelper.SaveLanguage(_languages.originalLanguage);
                }
                else
                {
                    result = TouchMessageBox.Show(SettingsWindowLanguage.changesNotSaved.GetText(), TouchMessageBoxButton.YesNo, "smartALF");
                }
                
                switch (result)
                {
                    case TouchMessageBoxResult.Yes:
                        // Yes runs the full save path, including the restart question after a
                        // language change; SaveBtn_Click is async void, so closing does not wait
                        // for its confirmation delay.
                        SaveBtn_Click(sender, e);
                        break;
                    case TouchMessageBoxResult.No:
                        break;
                }
            }
        }


    }
}
