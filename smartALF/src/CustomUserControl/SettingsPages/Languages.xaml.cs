/*
 * Lets the user pick one of five languages for the app interface and, separately, one of five for
 * the customer. Each choice is a group of checkboxes paired with clickable panels that act like
 * radio buttons. The constructor checks the boxes whose tags match the stored settings and
 * remembers those as the original choices. Tapping a user-language entry previews it: the tapped
 * language is stored briefly, the settings window is relocalized, and the stored value is put
 * back. Tapping a customer entry only updates the change flags. The save button persists the
 * choice, asks before restarting for a user-language change, and refreshes the audiobook menus
 * after a customer-language change.
 */
using smartALF.CustomUiControls;
using smartALF.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace smartALF.CustomUserControl.SettingsPages
{
    public partial class Languages : Page
    {
        /// <summary>
        /// User-language checkboxes paired with the panel around each. The list order (German,
        /// English, French, Italian, Spanish) sets the indices written to
        /// originalSettings.userLanguage.
        /// </summary>
        private List<(CheckBox CheckBox, StackPanel StackPanel)> _languageCheckboxes;
        /// <summary>
        /// Same pairing for the customer language, in the same order, with its indices going to
        /// originalSettings.customerLanguage.
        /// </summary>
        private List<(CheckBox CheckBox, StackPanel StackPanel)> _languageCheckboxesCustomer;

        /// <summary>
        /// Each flag is true while the tapped language in its group differs from that group's
        /// original. The click handlers set them, and saveLanguageSettings clears each one when it
        /// writes that group.
        /// </summary>
        public bool LanguageChanged = false;
        public bool CustomerLanguageChanged = false;

        /// <summary>
        /// Both hold the stored languages from construction. originalLanguage is what previews and
        /// a declined restart write back; originalLanguageCustomer moves to the new tag when the
        /// customer language is saved.
        /// </summary>
        public string originalLanguage = "";
        public string originalLanguageCustomer = "";

        /// <summary>
        /// Tag of the most recently tapped entry in each group.
        /// </summary>
        public string currentLanguage = "";
        public string currentLanguageCustomer = "";

        /// <summary>
        /// Holds the list index of the checked entry in each group, recorded at construction and
        /// again on save.
        /// </summary>
        private LanguagSettingsStruct originalSettings;

        public Languages()
        {
            // InitializeComponent must run first because LocalizeStrings and the lists below refer
            // to the named elements it creates.
            InitializeComponent();
            LocalizeStrings();
            _languageCheckboxes = new List<(CheckBox, StackPanel)>
            {
                (GermanCheckBox , GermanSP),
                (EnglishCheckBox, EnglishSP),
                (FrenchCheckBox, FrenchSP),
                (ItalianCheckBox, ItalianSP),
                (SpanishCheckBox, SpanishSP)
            };

            _languageCheckboxesCustomer = new List<(CheckBox, StackPanel)>
            {
                (GermanCheckBox_Customer , GermanCustomerSP),
                (EnglishCheckBox_Customer, EnglishCustomerSP),
                (FrenchCheckBox_Customer, FrenchCustomerSP),
                (ItalianCheckBox_Customer, ItalianCustomerSP),
                (SpanishCheckBox_Customer, SpanishCustomerSP)
            };

            // Checks only the box whose tag equals the stored setting. For example, stored "fr"
            // checks FrenchCheckBox and records index 2. If no tag matches, every box stays
            // unchecked and originalSettings keeps its default.
            for (var i = 0; i < _languageCheckboxes.Count; i++)
            {
                // Tags hold the two-letter language codes such as "de" that LanguageHelper stores,
                // and are compared exactly with the stored setting.
                if (_languageCheckboxes[i].CheckBox.Tag.ToString() == Properties.Settings.Default.language)
                {
                    _languageCheckboxes[i].CheckBox.IsChecked = true;
                    originalSettings.userLanguage = i;
                }
                else
                {
                    _languageCheckboxes[i].CheckBox.IsChecked = false;
                }
            }

            // Same matching for the customer group, against the stored customer language.
            for (var i = 0; i < _languageCheckboxesCustomer.Count; i++)
            {
                if (_languageCheckboxesCustomer[i].CheckBox.Tag.ToString() == Properties.Settings.Default.languageCustomer)
                {
                    _languageCheckboxesCustomer[i].CheckBox.IsChecked = true;
                    originalSettings.customerLanguage = i;
                }
                else
                {
                    _languageCheckboxesCustomer[i].CheckBox.IsChecked = false;
                }
            }

            //save original languages for comparing and reset purposes
            originalLanguage = Properties.Settings.Default.language;
            originalLanguageCustomer = Properties.Settings.Default.languageCustomer;

            // The current values start equal to the originals, matching the change flags, which
            // start false.
            currentLanguage = Properties.Settings.Default.language;
            currentLanguageCustomer = Properties.Settings.Default.languageCustomer;

        }

        /// <summary>
        /// Reports whether either group has a tapped language that differs from its original; the
        /// save button tests the same two flags.
        /// </summary>
        public bool hasSettingsChanged()
        {
            return LanguageChanged || CustomerLanguageChanged;
        }

        /// <summary>
        /// Fills in the captions of both groups, the two headings and the save button from the
        /// localized text tables. The five language names are shared by both groups.
        /// </summary>
        public void LocalizeStrings()
        {
            German.Text = CustomMenuLanguage.german.GetText();
            English.Text = CustomMenuLanguage.english.GetText();
            French.Text = CustomMenuLanguage.french.GetText();
            Italian.Text = CustomMenuLanguage.italian.GetText();
            Spanish.Text = CustomMenuLanguage.spanish.GetText();

            German_Customer.Text = CustomMenuLanguage.german.GetText();
            English_Customer.Text = CustomMenuLanguage.english.GetText();
            French_Customer.Text = CustomMenuLanguage.french.GetText();
            Italian_Customer.Text = CustomMenuLanguage.italian.GetText();
            Spanish_Customer.Text = CustomMenuLanguage.spanish.GetText();

            UserLanguageText.Text = CustomMenuLanguage.userLanguage.GetText();
            CustomerLanguageText.Text = CustomMenuLanguage.customerLanguage.GetText();

            SaveBtn.Content = CommonLangauge.save.GetText();
        }

        /// <summary>
        /// Rechecks only the user-language box matching originalLanguage and unchecks the rest. The
        /// customer group, the flags and currentLanguage are left unchanged.
        /// </summary>
        public void ResetCheckbox()
        {
            for (var i = 0; i < _languageCheckboxes.Count; i++)
            {
                if (_languageCheckboxes[i].CheckBox.Tag.ToString() == originalLanguage)
                {
                    _languageCheckboxes[i].CheckBox.IsChecked = true;
                }
                else
                {
                    _languageCheckboxes[i].CheckBox.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Makes the user group behave like radio buttons. WPF has already toggled the tapped box
        /// when Click is raised, so clicking the checked box unchecks it; the fallback below
        /// re-checks it so that one box stays selected.
        /// </summary>
        private void Checkbox_Click(object sender, RoutedEventArgs e)
        {
            var tappedCheckbox = sender as CheckBox;

            foreach (var (CheckBox, _) in _languageCheckboxes)
            {
                if (tappedCheckbox != CheckBox)
                {
                    CheckBox.IsChecked = false;
                }
            }

            bool atLeastOneChecked = false;
            foreach (var tuple in _languageCheckboxes)
            {
                if (tuple.CheckBox.IsChecked == true)
                {
                    atLeastOneChecked = true;
                    break;
                }
            }

            // For example, German is checked and German is tapped again: it toggles to false, the
            // others are already false, so German is set back to true.
            if (!atLeastOneChecked)
            {
                tappedCheckbox.IsChecked = true;
            }

            // The flag compares with the language stored at construction, so tapping away and then
            // back to it clears the pending change.
            if (tappedCheckbox.Tag.ToString() == originalLanguage)
            {
                LanguageChanged = false;
            }
            else
            {
                LanguageChanged = true;
            }

            currentLanguage = tappedCheckbox.Tag.ToString();

            // Preview: the tapped tag is stored only while the settings window relocalizes, then
            // the stored value returns to originalLanguage. The saved setting therefore changes
            // only through the save button.
            LanguageHelper.SaveLanguage(tappedCheckbox.Tag.ToString());
            SettingsWindow.Instance.LocalizeAllSettingsStrings();
            LanguageHelper.SaveLanguage(originalLanguage);

        }

        /// <summary>
        /// Panel counterpart of Checkbox_Click. The sender must be one of the listed panels; its
        /// paired box is checked and every other box is unchecked, then the same flag update and
        /// preview follow.
        /// </summary>
        private void StackPanel_Click(object sender, RoutedEventArgs e)
        {
            var tappedStackPanel = sender as StackPanel;

            var correspondingCheckbox = _languageCheckboxes.FirstOrDefault(x => x.StackPanel == tappedStackPanel).CheckBox;

            foreach (var (CheckBox, StackPanel) in _languageCheckboxes)
            {
                if (tappedStackPanel != StackPanel)
                {
                    CheckBox.IsChecked = false;
                }
                else
                {
                    CheckBox.IsChecked = true;
                }
            }

            bool atLeastOneChecked = false;
            foreach (var tuple in _languageCheckboxes)
            {
                if (tuple.CheckBox.IsChecked == true)
                {
                    atLeastOneChecked = true;
                    break;
                }
            }

            if (!atLeastOneChecked)
            {
                correspondingCheckbox.IsChecked = true;
            }

            if (correspondingCheckbox.Tag.ToString() == originalLanguage)
            {
                LanguageChanged = false;
            }
            else
            {
                LanguageChanged = true;
            }

            currentLanguage = correspondingCheckbox.Tag.ToString();

            LanguageHelper.SaveLanguage(correspondingCheckbox.Tag.ToString());
            SettingsWindow.Instance.LocalizeAllSettingsStrings();
            LanguageHelper.SaveLanguage(originalLanguage);

        }

        /// <summary>
        /// Customer counterpart of Checkbox_Click, with the same single-selection rule but no
        /// preview. It only sets CustomerLanguageChanged and currentLanguageCustomer, and nothing
        /// is stored until save.
        /// </summary>
        private void Checkbox_Click_Customer(object sender, RoutedEventArgs e)
        {
            var tappedCheckbox = sender as CheckBox;

            foreach (var (CheckBox, _) in _languageCheckboxesCustomer)
            {
                if (tappedCheckbox != CheckBox)
                {
                    CheckBox.IsChecked = false;
                }
            }

            bool atLeastOneChecked = false;
            foreach (var tuple in _languageCheckboxesCustomer)
            {
                if (tuple.CheckBox.IsChecked == true)
                {
                    atLeastOneChecked = true;
                    break;
                }
            }

            if (!atLeastOneChecked)
            {
                tappedCheckbox.IsChecked = true;
            }

            if (tappedCheckbox.Tag.ToString() == originalLanguageCustomer)
            {
                CustomerLanguageChanged = false;
            }
            else
            {
                CustomerLanguageChanged = true;
            }

            currentLanguageCustomer = tappedCheckbox.Tag.ToString();
        }

        /// <summary>
        /// Customer counterpart of StackPanel_Click: it checks the paired box, unchecks the others
        /// and updates the customer flag and current tag.
        /// </summary>
        private void StackPanelCustomer_Click(object sender, RoutedEventArgs e)
        {
            var tappedStackPanel = sender as StackPanel;

            var correspondingCheckbox = _languageCheckboxesCustomer.FirstOrDefault(x => x.StackPanel == tappedStackPanel).CheckBox;

            foreach (var (CheckBox, StackPanel) in _languageCheckboxesCustomer)
            {
                if (tappedStackPanel != StackPanel)
                {
                    CheckBox.IsChecked = false;
                }
                else
                {
                    CheckBox.IsChecked = true;
                }
            }

            bool atLeastOneChecked = false;
            foreach (var tuple in _languageCheckboxesCustomer)
            {
                if (tuple.CheckBox.IsChecked == true)
                {
                    atLeastOneChecked = true;
                    break;
                }
            }

            if (!atLeastOneChecked)
            {
                correspondingCheckbox.IsChecked = true;
            }

            if (correspondingCheckbox.Tag.ToString() == originalLanguageCustomer)
            {
                CustomerLanguageChanged = false;
            }
            else
            {
                CustomerLanguageChanged = true;
            }

            currentLanguageCustomer = correspondingCheckbox.Tag.ToString();
        }

        /// <summary>
        /// Writes the first checked user language and, unless OnlyUserLanguage is true, the first
        /// checked customer language, clearing the flag of each group it writes. If no box in a
        /// group is checked, that group is left untouched.
        /// </summary>
        public void saveLanguageSettings(bool OnlyUserLanguage = false)
        {
            for (var i = 0; i < _languageCheckboxes.Count; i++)
            {
                if (_languageCheckboxes[i].CheckBox.IsChecked == true)
                {
                    LanguageHelper.SaveLanguage(_languageCheckboxes[i].CheckBox.Tag.ToString());
                    originalSettings.userLanguage = i;
                    LanguageChanged = false;

                    break;
                }
            }

            if (!OnlyUserLanguage)
            {
                for (var i = 0; i < _languageCheckboxesCustomer.Count; i++)
                {
                    if (_languageCheckboxesCustomer[i].CheckBox.IsChecked == true)
                    {
                        originalSettings.customerLanguage = i;
                        LanguageHelper.SaveLanguageCustomer(_languageCheckboxesCustomer[i].CheckBox.Tag.ToString());
                        originalLanguageCustomer = _languageCheckboxesCustomer[i].CheckBox.Tag.ToString();

                        // The step two and step six audiobooks are stopped before SetAudiobooks
                        // refills their menus, after the customer language has been stored.
                        ALFPage.Instance._alfStepTwo.StopAudiobook("while stopping audiobook");
                        ALFPage.Instance._alfStepSix.StopAudiobook();

                        SetAudiobooks();

                        CustomerLanguageChanged = false;

                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Example: the original is "de" and the user taps English, so LanguageChanged becomes true
        /// while "de" stays stored. Save stores "en" through saveLanguageSettings(true). Yes saves
        /// both groups and restarts; No or a closed box stores "de" again, rechecks German and
        /// relocalizes. A customer change is saved either with the user change on Yes, or through
        /// the else branch when the user language is unchanged.
        /// </summary>
        private async void SaveBtn_Click(object sender, RoutedEventArgs e)
        {

            bool restart;
            if (LanguageChanged)
            {
                // Stores the user language alone and clears LanguageChanged. The No and default
                // branches undo the stored value.
                saveLanguageSettings(true);

                var result = TouchMessageBox.Show(SettingsWindowLanguage.languageChangeRestart.GetText(), TouchMessageBoxButton.YesNo);
                switch (result)
                {
                    case TouchMessageBoxResult.Yes:
                        restart = true;
                        break;
                    case TouchMessageBoxResult.No:
                        LanguageHelper.SaveLanguage(originalLanguage);
                        ResetCheckbox();
                        SettingsWindow.Instance.LocalizeAllSettingsStrings();
                        return;
                    default:
                        LanguageHelper.SaveLanguage(originalLanguage);
                        ResetCheckbox();
                        SettingsWindow.Instance.LocalizeAllSettingsStrings();
                        return;
                }
                if (restart)
                {
                    saveLanguageSettings();

                    // Starts the application's executable again from the resource assembly's
                    // location, then shuts down the current instance.
                    System.Diagnostics.Process.Start(Application.ResourceAssembly.Location);
                    System.Windows.Application.Current.Shutdown();
                }

                // Shows the confirmation text for one second; awaiting the delay keeps the UI
                // responsive meanwhile.
                saveSuccessfullyText.Visibility = Visibility.Visible;
                await System.Threading.Tasks.Task.Delay(1000);
                saveSuccessfullyText.Visibility = Visibility.Hidden;
            }
            else if (CustomerLanguageChanged) {
                // Saves both groups; the user group is rewritten with its unchanged value.
                saveLanguageSettings();

                ALFPage.Instance._alfStepTwo.StopAudiobook("while stopping audiobook");
                ALFPage.Instance._alfStepSix.StopAudiobook();

                SetAudiobooks();

                saveSuccessfullyText.Visibility = Visibility.Visible;

                await System.Threading.Tasks.Task.Delay(1000);

                saveSuccessfullyText.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Relocalizes the ALF page, the custom menu and each of the six ALF steps, then refreshes
        /// the audiobook menus.
        /// </summary>
        public void LocalizeAllStrings()
        {
            ALFPage.Instance.LocalizeStrings();
            MainScreen.Instance.CustomMenu.LocalizeStrings();
            ALFPage.Instance._alfStepOne.LocalizeStrings();
            ALFPage.Instance._alfStepTwo.LocalizeStrings();
            ALFPage.Instance._alfStepThree.LocalizeStrings();
            ALFPage.Instance._alfStepFour.LocalizeStrings();
            ALFPage.Instance._alfStepFive.LocalizeStrings();
            ALFPage.Instance._alfStepSix.LocalizeStrings();

            SetAudiobooks();
        }

        /// <summary>
        /// Calls HearingAidsHelper.SetNewAudiobooks before the audiobook keys are read. It then
        /// fills the step two and step six menus, on both the ALF page and the overlay, with those
        /// keys. Only the step six calls pass the extra 0 argument.
        /// </summary>
        private void SetAudiobooks()
        {
            HearingAidsHelper.SetNewAudiobooks();
            MainScreen._overlay._alfStepTwoOverlay.FillWhiteDropDownMenu(MainScreen._overlay._alfStepTwoOverlay.AudiobookComboBox, HearingAidsHelper.Data.Audiobooks.Keys.ToArray());
            ALFPage.Instance._alfStepTwo.FillWhiteDropDownMenu(ALFPage.Instance._alfStepTwo.AudiobookComboBox, HearingAidsHelper.Data.Audiobooks.Keys.ToArray());
           
            ALFPage.Instance._alfStepSix.FillWhiteDropDownMenu(ALFPage.Instance._alfStepSix.AudiobookComboBox, HearingAidsHelper.Data.Audiobooks.Keys.ToArray(), 0);
            MainScreen._overlay._alfStepSixOverlay.FillWhiteDropDownMenu(MainScreen._overlay._alfStepSixOverlay.AudiobookComboBox, HearingAidsHelper.Data.Audiobooks.Keys.ToArray(), 0);
        }
    }
}
