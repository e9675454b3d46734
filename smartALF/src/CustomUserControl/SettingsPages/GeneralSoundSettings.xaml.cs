/*
 * Loads the saved step-two volume, frequency duration and repeat count into three drop-downs,
 * remembers the choices that were loaded or last saved, and writes edits back to the application
 * settings. The constructor reads Properties.Settings.Default, turns each value into a list
 * position, records it in originalSettings and fills each combo through FillWhiteDropDownMenu.
 * That method puts a styled separator between entries, so real entries sit at even combo
 * positions. hasSettingsChanged and both save paths divide SelectedIndex by two to get the list
 * position back. Saving also pushes the repeat count into the step four and five time boxes of
 * ALFPage.Instance and stops playback on the current step, but only the button handler writes the
 * settings to disk.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace smartALF.CustomUserControl.SettingsPages
{
    public partial class GeneralSoundSettings : Page
    {
        /// <summary>
        /// List positions, with separators not counted, of the loaded or last saved choices;
        /// hasSettingsChanged compares the combos against them.
        /// </summary>
        private GeneralSettingsStruct originalSettings;

        public GeneralSoundSettings()
        {
            InitializeComponent();
            // LocalizeStrings also fills the duration combo, and the constructor refills it below
            // with the same items, so the later fill sets the selection.
            LocalizeStrings();

            //contenxt: get current default values
            int index = ((int)Properties.Settings.Default.VolumeStep2 - 40) / 5;
            // Volume maps to a position as (dB - 40) / 5, e.g. 55 dB gives 3, the "55 dB" entry;
            // FillWhiteDropDownMenu resets a position outside 0..8 to the first entry.
            originalSettings = new GeneralSettingsStruct();
            originalSettings.loudnessStep2Index = index;
            FillWhiteDropDownMenu(LoudnessComboBox, new string[]
            {
                "40 dB",
                "45 dB",
                "50 dB",
                "55 dB",
                "60 dB",
                "65 dB",
                "70 dB",
                "75 dB",
                "80 dB"
            }, index);

            double currentlyUsedDuration = Properties.Settings.Default.FrequencyDuration;
            // Exact double comparisons map the three offered durations to positions 0, 1 and 2.
            if (currentlyUsedDuration == 1.5) index = 0;
            if (currentlyUsedDuration == 3) index = 1;
            if (currentlyUsedDuration == 6) index = 2;
            originalSettings.durationIndex = index;
            FillWhiteDropDownMenu(FrequencyDurationComboBox, new string[]
            {
                "1.5 " + Helpers.AlfStepFourLanguage.ButtonSecond.GetText(),
                "3 " + Helpers.AlfStepFourLanguage.ButtonSecond.GetText(),
                "6 " + Helpers.AlfStepFourLanguage.ButtonSecond.GetText()
            }, index);

            // Repeats 1..5 map to positions 0..4, e.g. 3 repeats selects "3x".
            index = Properties.Settings.Default.FrequencyRepeats - 1;
            originalSettings.repeatsIndex = index;
            FillWhiteDropDownMenu(FrequencyRepeatComboBox, new string[]
            {
                "1x",
                "2x",
                "3x",
                "4x",
                "5x"
            }, index);
        }

        /// <summary>
        /// SelectedIndex / 2 turns a combo position into a list position, e.g. combo position 4 is
        /// entry 2; any difference from originalSettings counts as a change.
        /// </summary>
        public bool hasSettingsChanged()
        {
            if (originalSettings.loudnessStep2Index != LoudnessComboBox.SelectedIndex/2) return true;
            if (originalSettings.durationIndex != FrequencyDurationComboBox.SelectedIndex/2) return true;
            if (originalSettings.repeatsIndex != FrequencyRepeatComboBox.SelectedIndex/2) return true;
            return false;


        }
        /// <summary>
        /// Sets the label and button texts from the language helpers and rebuilds the duration
        /// list, so its seconds suffix follows the current language and the stored duration stays
        /// selected.
        /// </summary>
        public void LocalizeStrings()
        {
            LoudnessStepTwoLabel.Text = Helpers.GeneralSoundSettingsLanguage.volumeStep2.GetText();
            FrequencyRepeatLabel.Text = Helpers.GeneralSoundSettingsLanguage.frequencyRepeats.GetText();
            FrequencyDurationLabel.Text = Helpers.GeneralSoundSettingsLanguage.frequencyDuration.GetText();
            SaveBtn.Content = Helpers.CommonLangauge.save.GetText();
            

            // get current default values
            int index = 0;
            double currentlyUsedDuration = Properties.Settings.Default.FrequencyDuration;

            if (currentlyUsedDuration == 1.5) index = 0;
            if (currentlyUsedDuration == 3) index = 1;
            if (currentlyUsedDuration == 6) index = 2;

            FillWhiteDropDownMenu(FrequencyDurationComboBox, new string[]
            {
                "1.5 " + Helpers.AlfStepFourLanguage.ButtonSecond.GetText(),
                "3 " + Helpers.AlfStepFourLanguage.ButtonSecond.GetText(),
                "6 " + Helpers.AlfStepFourLanguage.ButtonSecond.GetText()
            }, index);
        }

        /// <summary>
        /// Item k lands at combo position 2k, with a separator ComboBoxItem between neighbours, so
        /// n items take 2n - 1 positions. A null or empty array leaves the combo cleared with
        /// nothing added.
        /// </summary>
        public void FillWhiteDropDownMenu(ComboBox comboBox, string[] items, int selectedIndex = 0) {
            // clear items
            comboBox.Items.Clear();
            // check if items are empty
            if (items == null) return;

            // calculate number of items
            int itemCount = items.Length;
            if (itemCount < 1) return;

            // FindResource throws if the key is absent from the application resources.
            Style _whiteSeparatorStyle = Application.Current.FindResource("whiteSeparatorStyle") as Style;
            // seperator is not needed after last item
            String lastItem = items.Last();

            // loop through items and add them in combobox
            foreach (string item in items) {
                comboBox.Items.Add(item);

                // skip seperator for last item
                if (!item.Equals(lastItem)) {
                    // empty string for spacing/seperator
                    ComboBoxItem cbItem = new ComboBoxItem() {
                        Style = _whiteSeparatorStyle
                    };
                    // The separator goes after every entry but the last, e.g. three items give
                    // item, separator, item, separator, item.
                    comboBox.Items.Add(cbItem);
                }
            }

            // force in the index if it is in the legal span
            if (selectedIndex < 0 || selectedIndex >= itemCount) {
                // An out-of-range position selects the first entry instead, e.g. 5 with three
                // items gives combo position 0.
                selectedIndex = 0;
            }
            // compensate the index to account for the seperators
            comboBox.SelectedIndex = 2 * selectedIndex;
        }
        /// <summary>
        /// Writes the three selections to the settings, updates the dependent step pages, persists
        /// with Save and shows the confirmation text; the awaited delay does not block the UI
        /// thread.
        /// </summary>
        private async void SaveBtn_Click(object sender, RoutedEventArgs e)
        {

            string loudnessValue = LoudnessComboBox.SelectedItem.ToString();
            originalSettings.loudnessStep2Index = LoudnessComboBox.SelectedIndex/2;
            // Entry text such as "55 dB" loses its " dB" suffix and parses to 55.
            Properties.Settings.Default.VolumeStep2 = int.Parse(loudnessValue.Replace(" dB", ""));

           

            string durationValue = FrequencyDurationComboBox.SelectedItem.ToString();
            originalSettings.durationIndex = FrequencyDurationComboBox.SelectedIndex / 2;
            double duration = 1.5;
            // The checks run in order and a later match overrides an earlier one; 1.5 is the
            // default when none match.
            if (durationValue.Contains("1.5")) duration = 1.5;
            if (durationValue.Contains("3")) duration = 3;
            if (durationValue.Contains("6")) duration = 6;
            string repeatsValue = FrequencyRepeatComboBox.SelectedItem.ToString();
            // Keeps only the leading digits of the entry, e.g. "3x" gives "3".
            string newNumber = new string(repeatsValue.TakeWhile(char.IsDigit).ToArray());
            originalSettings.repeatsIndex = FrequencyRepeatComboBox.SelectedIndex / 2;
            if (int.TryParse(newNumber, out int number))
            {
                // Overwrites the stored position with number - 1, which for the entries 1x..5x
                // equals the value just taken from SelectedIndex.
                originalSettings.repeatsIndex = number -1;
                Properties.Settings.Default.FrequencyRepeats = number;
                if (ALFPage.Instance._alfStepFour != null)
                {
                    // The step time boxes use the same separator layout, so repeat count n selects
                    // combo position (n - 1) * 2; the selected text is then handed to the step
                    // page.
                    ALFPage.Instance._alfStepFour.FrequenciesTimeBox.SelectedIndex = (number - 1) * 2;
                    ALFPage.Instance._alfStepFour.SetSelectedTimeString(ALFPage.Instance._alfStepFour.FrequenciesTimeBox.SelectedItem.ToString());
                }
                if (ALFPage.Instance._alfStepFive != null)
                {
                    ALFPage.Instance._alfStepFive.FrequenciesTimeBox.SelectedIndex = (number - 1) * 2;
                    ALFPage.Instance._alfStepFive.SetSelectedTimeString(ALFPage.Instance._alfStepFive.FrequenciesTimeBox.SelectedItem.ToString());
                }
                
            }
            else
            {
                // Without a leading number, the repeat count falls back to 2.
                Properties.Settings.Default.FrequencyRepeats = 2;
            }
            Properties.Settings.Default.FrequencyDuration = duration;

            // Reapplies the stored expert mode and refreshes the step-two texts after the new
            // values are in the settings.
            ALFPage.Instance.ExpertModeChange(Properties.Settings.Default.ExpertMode);
            ALFPage.Instance.UpdateStep2Texts();
            // Playback is stopped only on step 2, 4 or 5, and only when that step is current.
            if(ALFPage.Instance.CurrentStep == 2)
            {
                ALFPage.Instance._alfStepTwo.StopAudiobook("while stopping audiobook");
            }
            if(ALFPage.Instance.CurrentStep == 4)
            {
                ALFPage.Instance._alfStepFour.StopAll();
            }
            if(ALFPage.Instance.CurrentStep == 5)
            {
                ALFPage.Instance._alfStepFive.StopAll();
            }
            // Persists the settings, then shows the confirmation text for 1000 ms.
            Properties.Settings.Default.Save();
            saveSuccessfullyText.Visibility = Visibility.Visible;
            await System.Threading.Tasks.Task.Delay(1000);
            saveSuccessfullyText.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// Does the same update as the save button, taking originalSettings from the combo
        /// positions. It does not call ExpertModeChange, Properties.Settings.Default.Save or show
        /// the confirmation, so the new values stay in the in-memory settings object.
        /// </summary>
        public void saveGeneralSoundSettings()
        {
            originalSettings.repeatsIndex = FrequencyRepeatComboBox.SelectedIndex / 2;
            originalSettings.durationIndex = FrequencyDurationComboBox.SelectedIndex / 2;
            originalSettings.loudnessStep2Index = LoudnessComboBox.SelectedIndex / 2;


            string loudnessValue = LoudnessComboBox.SelectedItem.ToString();
            Properties.Settings.Default.VolumeStep2 = int.Parse(loudnessValue.Replace(" dB", ""));

            string durationValue = FrequencyDurationComboBox.SelectedItem.ToString();
            double duration = 1.5;
            if (durationValue.Contains("1.5")) duration = 1.5;
            if (durationValue.Contains("3")) duration = 3;
            if (durationValue.Contains("6")) duration = 6;

            string repeatsValue = FrequencyRepeatComboBox.SelectedItem.ToString();
            string newNumber = new string(repeatsValue.TakeWhile(char.IsDigit).ToArray());
            // Parses the same way as SaveBtn_Click, so a missing leading number again gives 2
            // repeats.
            if (int.TryParse(newNumber, out int number))
            {
                Properties.Settings.Default.FrequencyRepeats = number;
                if (ALFPage.Instance._alfStepFour != null)
                {
                    ALFPage.Instance._alfStepFour.FrequenciesTimeBox.SelectedIndex = (number - 1) * 2;
                    ALFPage.Instance._alfStepFour.SetSelectedTimeString(ALFPage.Instance._alfStepFour.FrequenciesTimeBox.SelectedItem.ToString());
                }
                if (ALFPage.Instance._alfStepFive != null)
                {
                    ALFPage.Instance._alfStepFive.FrequenciesTimeBox.SelectedIndex = (number - 1) * 2;
                    ALFPage.Instance._alfStepFive.SetSelectedTimeString(ALFPage.Instance._alfStepFive.FrequenciesTimeBox.SelectedItem.ToString());
                }
            }
            else
            {
                Properties.Settings.Default.FrequencyRepeats = 2;
            }
            Properties.Settings.Default.FrequencyDuration = duration;

            ALFPage.Instance.UpdateStep2Texts();
            if (ALFPage.Instance.CurrentStep == 2)
            {
                ALFPage.Instance._alfStepTwo.StopAudiobook("while stopping audiobook");
            }
            if (ALFPage.Instance.CurrentStep == 4)
            {
                ALFPage.Instance._alfStepFour.StopAll();
            }
            if (ALFPage.Instance.CurrentStep == 5)
            {
                ALFPage.Instance._alfStepFive.StopAll();
            }
        }
    }
}
