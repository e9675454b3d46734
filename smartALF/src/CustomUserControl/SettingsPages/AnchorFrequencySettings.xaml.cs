/*
 * Builds a settings page where the user picks up to three anchor frequencies for each of two band
 * sets, expanded and reduced, held by the shared ALFPage.Instance. The constructor picks one of
 * three layouts. It shows a blocked message once smartALF has started, a hint when no anchors are
 * set, or one dropdown per existing anchor, filled by FillDropDOwnMenu and recorded in
 * originalSettings. HasSettingsChanged compares the current dropdown selections against that
 * baseline. Both save paths write the selections back into ALFPage.Instance, apply the active set
 * through Helpers.Settings.SetAnchorFrequencies and refresh ALFPage. Slot controls are found by
 * name, so the XAML names must match the built strings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using smartALF.Helpers;
using smartALF.Properties;

namespace smartALF.CustomUserControl.SettingsPages
{
    /// <summary>
    /// Interaction logic for AnchorFrequencySettings.xaml
    /// </summary>
    public partial class AnchorFrequencySettings : Page
    {
        /// <summary>
        /// Snapshot of ALFPage.Instance._hasStarted taken once in the constructor; it is not
        /// refreshed while the page is open.
        /// </summary>
        private bool ALFhasStarted;
        /// <summary>
        /// Snapshot of Helpers.Settings.AreAnchorFrequenciesSet, read only in the constructor to
        /// choose the layout.
        /// </summary>
        private bool hearingAidIsSelected;
        /// <summary>
        /// Set to true only in the editable layout; while it is false, HasSettingsChanged returns
        /// false without reading any dropdown.
        /// </summary>
        public bool anchorFrequencyChangePossible;

        /// <summary>
        /// Baseline of the anchor values shown when the page opened, in slot order; the save
        /// methods overwrite its entries so that HasSettingsChanged reports false right after a
        /// save.
        /// </summary>
        private AnchorFrequencySettingStruct originalSettings;

        public AnchorFrequencySettings()
        {
            InitializeComponent();
            LocalizeStrings();

            // Must exist before the slot loops below, which append to its lists.
            originalSettings = new AnchorFrequencySettingStruct(true);

            ALFhasStarted = ALFPage.Instance._hasStarted;
            hearingAidIsSelected = Helpers.Settings.AreAnchorFrequenciesSet;

            // The order of checks matters: a started run blocks editing even when anchors are set.
            if (ALFhasStarted)
            {
                AnchorFrequencyGrid_expanded.Visibility = Visibility.Collapsed;
                AnchorFrequencyGrid_reduced.Visibility = Visibility.Collapsed;

                smartALFStartedText.Visibility = Visibility.Visible;
                // Hidden rather than Collapsed, so the hint keeps its layout space while
                // invisible.
                noHearingAidSelectedText.Visibility = Visibility.Hidden;
                SaveBtn.Visibility = Visibility.Hidden;
            }
            else
            if (hearingAidIsSelected)
            {
                anchorFrequencyChangePossible = true;

                AnchorFrequencyGrid_expanded.Visibility = Visibility.Visible;
                AnchorFrequencyGrid_reduced.Visibility = Visibility.Visible;

                smartALFStartedText.Visibility = Visibility.Collapsed;
                noHearingAidSelectedText.Visibility = Visibility.Collapsed;
                SaveBtn.Visibility = Visibility.Visible;

                // Live references to ALFPage's lists; the loops read both their counts and their
                // values.
                var originalExpanded_list = ALFPage.Instance._anchors_expanded;
                var originalRecuced_list = ALFPage.Instance._anchors_reduced;

                // One pass per slot; a slot beyond the list's count gets its combobox and label
                // hidden instead of filled.
                for (int i = 0; i < 3; i++)
                {

                    // When reduced mode is active, expanded mode is switched on and the expanded
                    // anchors and frequency table are applied before the fill, since
                    // FillDropDOwnMenu lists Helpers.Settings.AvailableFrequencies. At the end of
                    // each pass the flag is restored and the reduced set re-applied, so the shared
                    // state ends as it began; this switch happens on every one of the three
                    // passes.
                    if (ALFPage.Instance.isUsingExpandedMode == false)
                    {
                        var isExpanded = ALFPage.Instance.isUsingExpandedMode;
                        ALFPage.Instance.isUsingExpandedMode = true;
                        Helpers.Settings.SetAnchorFrequencies(originalExpanded_list, ALFPage.Instance._available_frequencies_expanded);

                        if (originalExpanded_list.Count > i)
                        {
                            var cb = this.FindName(string.Format("Anchor{0}ComboBox_expanded", i + 1)) as ComboBox;
                            FillDropDOwnMenu(cb, originalExpanded_list[i]);

                            originalSettings.anchors_expanded.Add(originalExpanded_list[i]);
                        }
                        else
                        {
                            (this.FindName(string.Format("Anchor{0}ComboBox_expanded", i + 1)) as ComboBox).Visibility = Visibility.Hidden;
                            (this.FindName(string.Format("anchor{0}Text_expanded", i + 1)) as TextBlock).Visibility = Visibility.Hidden;
                        }
                        // The saved flag is restored before the reduced set is re-applied, so
                        // ALFPage keeps the mode the user had.
                        ALFPage.Instance.isUsingExpandedMode = isExpanded;

                        Helpers.Settings.SetAnchorFrequencies(originalRecuced_list, ALFPage.Instance._available_frequencies_reduced);
                    }
                    else
                    {
                        // Expanded mode is already active, so the dropdown is filled without
                        // switching.
                        if (originalExpanded_list.Count > i)
                        {
                            var cb = this.FindName(string.Format("Anchor{0}ComboBox_expanded", i + 1)) as ComboBox;
                            FillDropDOwnMenu(cb, originalExpanded_list[i]);

                            originalSettings.anchors_expanded.Add(originalExpanded_list[i]);
                        }
                        else
                        {
                            (this.FindName(string.Format("Anchor{0}ComboBox_expanded", i + 1)) as ComboBox).Visibility = Visibility.Hidden;
                            (this.FindName(string.Format("anchor{0}Text_expanded", i + 1)) as TextBlock).Visibility = Visibility.Hidden;
                        }
                    }

                }
                // A null reduced list means there is no reduced set; the else branch collapses its
                // grid instead.
                if (originalRecuced_list != null)
                {
                    // Mirrors the expanded case, but here the mode is switched once around all
                    // three slots, then the flag is restored and the expanded set re-applied.
                    if (ALFPage.Instance.isUsingExpandedMode == true)
                    {
                        var isExpanded = ALFPage.Instance.isUsingExpandedMode;
                        ALFPage.Instance.isUsingExpandedMode = false;
                        Helpers.Settings.SetAnchorFrequencies(originalRecuced_list, ALFPage.Instance._available_frequencies_reduced);


                        for (int i = 0; i < 3; i++)
                        {
                            if (originalRecuced_list.Count > i)
                            {
                                var cb = this.FindName(string.Format("Anchor{0}ComboBox_reduced", i + 1)) as ComboBox;
                                FillDropDOwnMenu(cb, originalRecuced_list[i]);

                                originalSettings.anchors_reduced.Add(originalRecuced_list[i]);
                            }
                            else
                            {
                                (this.FindName(string.Format("Anchor{0}ComboBox_reduced", i + 1)) as ComboBox).Visibility = Visibility.Hidden;
                                (this.FindName(string.Format("anchor{0}Text_reduced", i + 1)) as TextBlock).Visibility = Visibility.Hidden;
                            }

                        }
                        ALFPage.Instance.isUsingExpandedMode = isExpanded;

                        Helpers.Settings.SetAnchorFrequencies(originalExpanded_list, ALFPage.Instance._available_frequencies_expanded);

                    }
                    else
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            if (originalRecuced_list.Count > i)
                            {
                                var cb = this.FindName(string.Format("Anchor{0}ComboBox_reduced", i + 1)) as ComboBox;
                                FillDropDOwnMenu(cb, originalRecuced_list[i]);

                                originalSettings.anchors_reduced.Add(originalRecuced_list[i]);
                            }
                            else
                            {
                                (this.FindName(string.Format("Anchor{0}ComboBox_reduced", i + 1)) as ComboBox).Visibility = Visibility.Hidden;
                                (this.FindName(string.Format("anchor{0}Text_reduced", i + 1)) as TextBlock).Visibility = Visibility.Hidden;
                            }

                        }
                    }

                }
                else
                {
                    AnchorFrequencyGrid_reduced.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                // Neither started nor anchors set: only the hint to select a hearing aid is shown,
                // and anchorFrequencyChangePossible stays false.
                AnchorFrequencyGrid_reduced.Visibility = Visibility.Collapsed;
                AnchorFrequencyGrid_expanded.Visibility = Visibility.Collapsed;

                smartALFStartedText.Visibility = Visibility.Hidden;
                noHearingAidSelectedText.Visibility = Visibility.Visible;
                SaveBtn.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Rebuilds the expanded and reduced lists from each slot's selected item Tag, for as many
        /// slots as ALFPage.Instance currently holds. It compares them with originalSettings first
        /// by count, then element by element, and returns true at the first difference. Example: a
        /// baseline expanded list of "500","1000" with slot 2 set to "750" gives equal counts of 2,
        /// a mismatch at index 1, and true.
        /// </summary>
        public bool HasSettingsChanged()
        {
            if (anchorFrequencyChangePossible == true)
            {
                AnchorFrequencySettingStruct newSettings = new AnchorFrequencySettingStruct(true);

                var originalExpanded_list = ALFPage.Instance._anchors_expanded;
                for (int i = 0; i < 3; i++)
                {
                    if (originalExpanded_list.Count > i)
                    {
                        var cb = (this.FindName(string.Format("Anchor{0}ComboBox_expanded", i + 1)) as ComboBox);
                        // Each filled slot needs a selected item here; FillDropDOwnMenu selects
                        // one only when the stored anchor appears in the frequency list.
                        var cbi = cb.SelectedItem as System.Windows.Controls.ComboBoxItem;

                        newSettings.anchors_expanded.Add(cbi.Tag.ToString());
                    }
                }

                if(newSettings.anchors_expanded.Count != originalSettings.anchors_expanded.Count)
                {
                    return true;
                }
                else
                {
                    for (int i = 0; i < newSettings.anchors_expanded.Count; i++)
                    {
                        if(newSettings.anchors_expanded[i] != originalSettings.anchors_expanded[i])
                        {
                            return true;
                        }
                    }
                }


                var originalRecuced_list = ALFPage.Instance._anchors_reduced;
                // Reduced slots are compared only when the set exists, matching the constructor's
                // null check.
                if (originalRecuced_list != null)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (originalRecuced_list.Count > i)
                        {
                            var cb = (this.FindName(string.Format("Anchor{0}ComboBox_reduced", i + 1)) as ComboBox);
                            var cbi = cb.SelectedItem as System.Windows.Controls.ComboBoxItem;

                            newSettings.anchors_reduced.Add(cbi.Tag.ToString());
                        }
                    }

                    if (newSettings.anchors_reduced.Count != originalSettings.anchors_reduced.Count)
                    {
                        return true;
                    }
                    else
                    {
                        for (int i = 0; i < newSettings.anchors_reduced.Count; i++)
                        {
                            if (newSettings.anchors_reduced[i] != originalSettings.anchors_reduced[i])
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Fills every label from the language resources; the two titles show the number of bands
        /// in each set, or 0 when that list is null.
        /// </summary>
        public void LocalizeStrings()
        {
            anchor1Text_expanded.Text = AnchorFrequencySettingsLanguage.anchorNumber.GetText().FormatWith(1);
            anchor2Text_expanded.Text = AnchorFrequencySettingsLanguage.anchorNumber.GetText().FormatWith(2);
            anchor3Text_expanded.Text = AnchorFrequencySettingsLanguage.anchorNumber.GetText().FormatWith(3);
            noHearingAidSelectedText.Text = AnchorFrequencySettingsLanguage.hearingAidSelectionRequired.GetText();
            smartALFStartedText.Text = AnchorFrequencySettingsLanguage.anchorFrequencyChangeBlocked.GetText();
            SaveBtn.Content = CommonLangauge.save.GetText();
            saveSuccessfullyText.Text = CustomMenuLanguage.saveSuccessfully.GetText();
            explanationText.Text = AnchorFrequencySettingsLanguage.explanation.GetText();

            expandedTitle.Text = AlfPageLanguage.frequencyBands.GetText().FormatWith(ALFPage.Instance._frequencies_expanded != null ? ALFPage.Instance._frequencies_expanded.Count : 0);
            reducedTitle.Text = AlfPageLanguage.frequencyBands.GetText().FormatWith(ALFPage.Instance._frequencies_reduced != null ? ALFPage.Instance._frequencies_reduced.Count : 0);
        }

        /// <summary>
        /// Adds one item per entry of Helpers.Settings.AvailableFrequencies, labelled with " Hz"
        /// and tagged with the raw value that the save and compare steps read back, and selects the
        /// item equal to selectedAnchor. A disabled separator goes between entries, so
        /// "250","500","1000" yield five items: 250, separator, 500, separator, 1000.
        /// </summary>
        private void FillDropDOwnMenu(ComboBox cb, string selectedAnchor)
        {
            var style = Application.Current.FindResource("whiteSeparatorStyle") as Style;

            var allFreqs = Helpers.Settings.AvailableFrequencies;
            // Last() throws on an empty list, so at least one available frequency is required; the
            // separator test compares values, so any entry equal to the last one gets no separator
            // after it.
            var lastFreq = allFreqs.Last();
            foreach (var item in allFreqs)
            {
                //fill the comboboxes
                var cbItem = new System.Windows.Controls.ComboBoxItem
                {
                    Content = item + " Hz",
                    Tag = item
                };
                cb.Items.Add(cbItem);

                // set selected item if available
                if (item == selectedAnchor)
                {
                    // When nothing matches, no item is selected and SelectedItem stays null.
                    cb.SelectedItem = cbItem;
                }

                // set a separator after the item, if it is not the last one
                if(item != lastFreq)
                {
                    // Disabled so it cannot be chosen; its Tag of -1 sets it apart from real
                    // frequency values.
                    var sepItem = new System.Windows.Controls.ComboBoxItem
                    {
                        Style = style,
                        IsEnabled = false,
                        Tag = -1
                    };
                    cb.Items.Add(sepItem);
                }
            }
        }

        /// <summary>
        /// Copies each slot's selected Tag into new arrays sized by the current ALFPage.Instance
        /// lists and stores them there as read-only collections and in originalSettings. It then
        /// applies the set for the active mode and refreshes ALFPage. The index writes into
        /// originalSettings assume its lists still have the counts recorded by the constructor.
        /// </summary>
        private async void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            int expandedCount = ALFPage.Instance._anchors_expanded.Count;
            string[] expandedAnchors = new string[expandedCount];

            for (int i = 0; i < expandedCount; i++)
            {
                var selectedItem = (this.FindName(string.Format("Anchor{0}ComboBox_expanded", i + 1)) as ComboBox).SelectedItem as System.Windows.Controls.ComboBoxItem;
                expandedAnchors[i] = selectedItem.Tag.ToString();
                // Updating the baseline here makes HasSettingsChanged return false until the next
                // edit.
                originalSettings.anchors_expanded[i] = selectedItem.Tag.ToString();
            }
            ALFPage.Instance._anchors_expanded = new System.Collections.ObjectModel.ReadOnlyCollection<string>(expandedAnchors);


            // A null reduced list counts as zero slots, so nothing is read or replaced for that
            // set.
            var reducedCount = ALFPage.Instance._anchors_reduced != null ? ALFPage.Instance._anchors_reduced.Count : 0;
            if(reducedCount > 0)
            {
                string[] reducedAnchors = new string[reducedCount];
                for (int i = 0; i < reducedCount; i++)
                {
                    var selectedItem = (this.FindName(string.Format("Anchor{0}ComboBox_reduced", i + 1)) as ComboBox).SelectedItem as System.Windows.Controls.ComboBoxItem;
                    reducedAnchors[i] = selectedItem.Tag.ToString();
                    originalSettings.anchors_reduced[i] = selectedItem.Tag.ToString();
                }
                ALFPage.Instance._anchors_reduced = new System.Collections.ObjectModel.ReadOnlyCollection<string>(reducedAnchors);
            }

            // Only the set for the mode in use is applied; the other is stored in ALFPage.Instance
            // but not passed to Helpers.Settings.
            if(ALFPage.Instance.isUsingExpandedMode)
            {
                Helpers.Settings.SetAnchorFrequencies(ALFPage.Instance._anchors_expanded, ALFPage.Instance._available_frequencies_expanded);
            }
            else
            {
                Helpers.Settings.SetAnchorFrequencies(ALFPage.Instance._anchors_reduced, ALFPage.Instance._available_frequencies_reduced);
            }

            // Called after the anchors are stored and applied, so ALFPage rebuilds its frequencies
            // and anchor text from the new values.
            ALFPage.Instance.GetFrequencies();
            ALFPage.Instance.RefreshAnchorText();

            saveSuccessfullyText.Visibility = Visibility.Visible;
            // The await yields the UI thread, so the confirmation shows for about a second while
            // the page stays responsive.
            await Task.Delay(1000);
            saveSuccessfullyText.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Runs the same steps as SaveBtn_Click without the confirmation text; it does not check
        /// anchorFrequencyChangePossible, so the slots must have been filled by the constructor.
        /// </summary>
        public void saveAnchorFrequencySettings()
        {
            int expandedCount = ALFPage.Instance._anchors_expanded.Count;
            string[] expandedAnchors = new string[expandedCount];

            for (int i = 0; i < expandedCount; i++)
            {
                var selectedItem = (this.FindName(string.Format("Anchor{0}ComboBox_expanded", i + 1)) as ComboBox).SelectedItem as System.Windows.Controls.ComboBoxItem;
                expandedAnchors[i] = selectedItem.Tag.ToString();
                originalSettings.anchors_expanded[i] = selectedItem.Tag.ToString();
            }
            ALFPage.Instance._anchors_expanded = new System.Collections.ObjectModel.ReadOnlyCollection<string>(expandedAnchors);


            var reducedCount = ALFPage.Instance._anchors_reduced != null ? ALFPage.Instance._anchors_reduced.Count : 0;
            if (reducedCount > 0)
            {
                string[] reducedAnchors = new string[reducedCount];
                for (int i = 0; i < reducedCount; i++)
                {
                    var selectedItem = (this.FindName(string.Format("Anchor{0}ComboBox_reduced", i + 1)) as ComboBox).SelectedItem as System.Windows.Controls.ComboBoxItem;
                    reducedAnchors[i] = selectedItem.Tag.ToString();
                    originalSettings.anchors_reduced[i] = selectedItem.Tag.ToString();
                }
                ALFPage.Instance._anchors_reduced = new System.Collections.ObjectModel.ReadOnlyCollection<string>(reducedAnchors);
            }

            if (ALFPage.Instance.isUsingExpandedMode)
            {
                Helpers.Settings.SetAnchorFrequencies(ALFPage.Instance._anchors_expanded, ALFPage.Instance._available_frequencies_expanded);
            }
            else
            {
                Helpers.Settings.SetAnchorFrequencies(ALFPage.Instance._anchors_reduced, ALFPage.Instance._available_frequencies_reduced);
            }

            ALFPage.Instance.GetFrequencies();
            ALFPage.Instance.RefreshAnchorText();
        }
    }
}
