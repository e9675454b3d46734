/*
 * Shows two on/off Revoloud options, a symbol display and an integrated scale window, and stores
 * them in the application settings. The constructor copies the stored values into the toggles and
 * into a baseline snapshot. HasSettingsChanged compares the toggles against that snapshot. Both
 * save paths write the toggles to settings, move the snapshot, persist, and ask the
 * RevoloudMainPage instance to reapply its settings. The click path also flashes a confirmation
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using smartALF.Helpers;

namespace smartALF.CustomUserControl.SettingsPages
{
    /// <summary>
    /// Interaction logic for RevoloudSettings.xaml
    /// </summary>
    public partial class RevoloudSettings : System.Windows.Controls.Page
    {
        /// <summary>
        /// Baseline of the two values as last loaded or saved; both save paths refresh it so the
        /// page reads as unchanged right after saving.
        /// </summary>
        private RevoloudSettingStruct originalSettings;
        public RevoloudSettings()
        {
            InitializeComponent();
            LocalizeStrings();
            useSymbolsToggleButton.IsChecked = Properties.Settings.Default.RevoloudShowSymbols;
            useIntegratedScaleToggleButton.IsChecked = Properties.Settings.Default.ShowIntegratedScaleWindow;
            // The baseline mirrors the values just pushed into the toggles, so a freshly opened
            // page reports no changes.
            originalSettings.useIntegratedScale = Properties.Settings.Default.ShowIntegratedScaleWindow;
            originalSettings.showSymbols = Properties.Settings.Default.RevoloudShowSymbols;
        }

        public bool HasSettingsChanged()
        {
            // A null (indeterminate) toggle counts as false through GetValueOrDefault, so it
            // matches a stored false.
            return originalSettings.useIntegratedScale != useIntegratedScaleToggleButton.IsChecked.GetValueOrDefault()
                || originalSettings.showSymbols != useSymbolsToggleButton.IsChecked.GetValueOrDefault();
        }

        public void LocalizeStrings()
        {
            ExplanationText.Text = RevoloudSettingLanguage.explanation.GetText();
            useSymbolsText.Text = RevoloudSettingLanguage.useSymbols.GetText();
            useIntegratedScaleText.Text = RevoloudSettingLanguage.useIntegratedScale.GetText();
            noText.Text = CommonLangauge.no.GetText();
            yesText.Text = CommonLangauge.yes.GetText();
            noText2.Text = CommonLangauge.no.GetText();
            yesText2.Text = CommonLangauge.yes.GetText();
            saveSuccessfullyText.Text = CustomMenuLanguage.saveSuccessfully.GetText();
            SaveBtn.Content = CommonLangauge.save.GetText();

        }

        /// <summary>
        /// Saves Settings and refreshes window
        /// </summary>
        private async void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            //Save user settings
            Properties.Settings.Default.ShowIntegratedScaleWindow = useIntegratedScaleToggleButton.IsChecked.GetValueOrDefault();
            Properties.Settings.Default.RevoloudShowSymbols = useSymbolsToggleButton.IsChecked.GetValueOrDefault();
            // Moving the baseline before persisting keeps HasSettingsChanged false after a
            // click-save.
            originalSettings.useIntegratedScale = useIntegratedScaleToggleButton.IsChecked.GetValueOrDefault();
            originalSettings.showSymbols = useSymbolsToggleButton.IsChecked.GetValueOrDefault();
            Properties.Settings.Default.Save();
            
            //Update Settings
            Revoloud.RevoloudMainPage.Instance.UpdateSettings();

            saveSuccessfullyText.Visibility = Visibility.Visible;
            // The confirmation stays visible for one second; the await yields the UI thread so the
            // page keeps responding meanwhile.
            await Task.Delay(1000);
            saveSuccessfullyText.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Saves Settings from other classes from smartAlf
        /// </summary>
        public void saveRevoloudSettings()
        {
            //Save user settings
            Properties.Settings.Default.ShowIntegratedScaleWindow = useIntegratedScaleToggleButton.IsChecked.GetValueOrDefault();
            Properties.Settings.Default.RevoloudShowSymbols = useSymbolsToggleButton.IsChecked.GetValueOrDefault();
            // Same steps as SaveBtn_Click without the confirmation flash.
            originalSettings.useIntegratedScale = useIntegratedScaleToggleButton.IsChecked.GetValueOrDefault();
            originalSettings.showSymbols = useSymbolsToggleButton.IsChecked.GetValueOrDefault();
            Properties.Settings.Default.Save();

            //Update Settings
            Revoloud.RevoloudMainPage.Instance.UpdateSettings();
        }
    }
}
