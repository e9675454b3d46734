/*
 * Shows a yes/no toggle for expert mode, seeded from Properties.Settings.Default.ExpertMode, and
 * keeps that starting value in an ExpertModeSettingStruct as the baseline that HasSettingsChanged
 * compares against. Saving writes the toggle to the setting, updates the baseline and passes the
 * new value to ALFPage.Instance.ExpertModeChange.
 */
using smartALF;
using smartALF.Helpers;
using System;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace smartALF.CustomUserControl.SettingsPages
{
    /// <summary>
    /// Holds the baseline expert mode choice, so the page can tell whether the toggle differs from
    /// the last saved value.
    /// </summary>
    public struct ExpertModeSettingStruct
    {
        public bool useExpertMode;

        public ExpertModeSettingStruct(bool _useExpertMode)
        {
            this.useExpertMode = _useExpertMode;
        }
    }

    /// <summary>
    /// Interaction logic for ExpertModeSetting.xaml
    /// </summary>
    public partial class ExpertModeSetting : Page
    {
        ExpertModeSettingStruct originalSettings;

        public ExpertModeSetting()
        {
            InitializeComponent();
            LocalizeStrings();

            originalSettings = new ExpertModeSettingStruct(Properties.Settings.Default.ExpertMode);

            expertModeToggleButton.IsChecked = Properties.Settings.Default.ExpertMode;
        }
        /// <summary>
        /// An unset toggle (IsChecked null) counts as off, so it differs from the baseline only
        /// when the baseline is true.
        /// </summary>
        public bool HasSettingsChanged()
        {
            if (originalSettings.useExpertMode != (expertModeToggleButton.IsChecked ?? false))
            {
                return true;
            }
            return false;
        }

        public void LocalizeStrings()
        {
            ExplanationText.Text = (ExpertModeSettingLanguage.explanation.GetText());
            useExpertModeText.Text = (ExpertModeSettingLanguage.useExpertMode.GetText());
            noText.Text = (CommonLangauge.no.GetText());
            yesText.Text = (CommonLangauge.yes.GetText());
            SaveBtn.Content = (CommonLangauge.save.GetText());
            saveSuccessfullyText.Text = CustomMenuLanguage.saveSuccessfully.GetText();
        }

        /// <summary>
        /// Updates the setting and the baseline before notifying ALFPage, then persists with
        /// Properties.Settings.Default.Save() and shows the confirmation for about a second.
        /// </summary>
        private async void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.ExpertMode = expertModeToggleButton.IsChecked ?? false;
            originalSettings.useExpertMode = expertModeToggleButton.IsChecked ?? false;
            ALFPage.Instance.ExpertModeChange(Properties.Settings.Default.ExpertMode);
            Properties.Settings.Default.Save();

            saveSuccessfullyText.Visibility = Visibility.Visible;
            await Task.Delay(1000);
            saveSuccessfullyText.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Does the same as the button handler but without Save() or the confirmation, so the new
        /// value is set only in memory.
        /// </summary>
        public void saveExpertModeSettings()
        {
            Properties.Settings.Default.ExpertMode = expertModeToggleButton.IsChecked ?? false;
            originalSettings.useExpertMode = expertModeToggleButton.IsChecked ?? false;
            ALFPage.Instance.ExpertModeChange(Properties.Settings.Default.ExpertMode);
        }
    }
}
