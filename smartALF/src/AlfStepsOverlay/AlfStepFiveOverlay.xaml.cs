/*
 * Overlay page for step five that shows one comparison element at a time from a grid of elements,
 * each tied to a loudness level and a frequency. Choosing a volume in the combo box gathers the
 * elements at that level, sorts them by frequency, marks the first and last, and shows the lowest
 * one. The back and forward buttons then walk that list. SetCurrentStepFiveElement syncs the page
 * to an outside element: it may switch the combo box while VolumeUpdate is set, so the rebuild
 * keeps the element it is about to show. The play-pattern toggle is mirrored onto the step five
 * page and into the binaural Settings flags.
 */
using smartALF.CustomUserControl.ALFCustomControls;
using smartALF.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace smartALF.AlfStepsOverlay
{
    /// <summary>
    /// Interaction logic for AlfStepFiveOverlay.xaml
    /// </summary>
    public partial class AlfStepFiveOverlay : Page
    {
        /// <summary>
        /// The element currently visible; null until a selection or SetCurrentStepFiveElement picks
        /// one.
        /// </summary>
        private AlfComparisonCustomElementOverlay currentStepFiveElement;
        /// <summary>
        /// Elements at the selected level in ascending frequency order, rebuilt on each selection
        /// change.
        /// </summary>
        private List<AlfComparisonCustomElementOverlay> currentStepFiveElements = new List<AlfComparisonCustomElementOverlay>();
        /// <summary>
        /// While true, the selection rebuild updates the list and first/last flags but does not
        /// choose or show an element.
        /// </summary>
        public bool VolumeUpdate = false;

        public AlfStepFiveOverlay()
        {
            InitializeComponent();
            LocalizeStrings();
        }

        private void LocalizeStrings()
        {
            LabelStepFive.Content = AlfStepFiveLanguage.optionBinaural.GetText();
            PatternParallel.Content = AlfStepFiveLanguage.optionParallel.GetText();
            LabelAlternating.Content = AlfStepFiveLanguage.optionAlternating.GetText();
            LabelAdjusted.Text = AlfStepFiveLanguage.buttonAdjusted.GetText() + ":";
            LabelPlay.Text = AlfStepFiveLanguage.buttonPlay.GetText() + ":";
            LabelFrequency.Text = AlfStepFiveLanguage.buttonFrequency.GetText() + ":";
            LabelPlayBackPattern.Text = AlfStepFiveLanguage.optionPlaybackPattern.GetText();
            LabelVolume.Text = AlfStepFourLanguage.Volume.GetText();
        }

        /// <summary>
        /// Expert mode offers levels 15, 25 and 35; otherwise only 25 is offered.
        /// </summary>
        public void VolumeBox_FillDropDownMenu()
        {
            VolumeComboBox.Items.Clear();

            if (ALFPage.Instance._alfStepFive.ExpertModeToggleButton.IsChecked == true)
            {
                var items = new List<ComboBoxItem>();
                ComboBoxItem quiet = new ComboBoxItem { Content = AlfStepFourLanguage.OptionQuiet.GetText(), Tag = 15 };
                items.Add(quiet);
                ComboBoxItem medium = new ComboBoxItem { Content = AlfStepFourLanguage.OptionMedium.GetText(), Tag = 25 };
                items.Add(medium);
                ComboBoxItem loud = new ComboBoxItem { Content = AlfStepFourLanguage.OptionLoud.GetText(), Tag = 35 };
                items.Add(loud);

                FillBlueDropDownMenu(VolumeComboBox, items);

                // Index 2 is the medium entry, not loud, because separators sit at the odd indices
                // (quiet 0, separator 1, medium 2, separator 3, loud 4).
                VolumeComboBox.SelectedIndex = 2;
            }
            else
            {
                var items = new List<ComboBoxItem>();
                ComboBoxItem medium = new ComboBoxItem { Content = AlfStepFourLanguage.OptionMedium.GetText(), Tag = 25 };
                items.Add(medium);

                FillBlueDropDownMenu(VolumeComboBox, items);

                VolumeComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Puts a disabled separator between entries but not after the last, so three items become
        /// five combo entries. The list must not be empty, since Last() is taken before the loop.
        /// </summary>
        private void FillBlueDropDownMenu(ComboBox comboBox, List<ComboBoxItem> items)
        {
            var separator = Application.Current.FindResource("whiteSeparatorStyle") as Style;
            var lastItem = items.Last();

            foreach (var item in items)
            {
                comboBox.Items.Add(item);

                // Add separator
                if (!item.Equals(lastItem))
                {
                    var separatorItem = new ComboBoxItem()
                    {
                        Style = separator,
                        IsEnabled = false,
                        Tag = -1.0
                    };

                    comboBox.Items.Add(separatorItem);
                }
            }
        }


        private void VolumeBox_SelectionChanged(object sender, EventArgs e)
        {
            ComboBoxSelectionChanged();
        }


        private void ComboBoxSelectionChanged()
        {
            currentStepFiveElements.Clear();

            // Hides the old element before the list is rebuilt so two elements are never left
            // visible.
            if (currentStepFiveElement != null)
            {
                currentStepFiveElement.IsShown = Visibility.Collapsed;
            }

            if (VolumeComboBox.SelectedItem is not ComboBoxItem selectedItem) { return; }

            // Level entries carry an int tag in KU, matched directly against each element's
            // LevelInKU.
            var tag = (int)selectedItem.Tag;

            if (AlStepFiveCustomElementsOverlayContentControl.Content is Grid contentGrid)
            {
                foreach (var child in contentGrid.Children)
                {
                    if (child is AlfComparisonCustomElementOverlay customElement)
                    {
                        var ku = customElement.State.LevelInKU;

                        if (ku == tag)
                        {
                            currentStepFiveElements.Add(customElement);
                            continue;
                        }
                    }
                }

                // Frequencies are parsed as integers so "500" sorts before "1000", which plain
                // string order would reverse; each Frequency must be integer text.
                currentStepFiveElements = currentStepFiveElements.OrderBy(c => int.Parse(c.State.Frequency)).ToList();

                // On a VolumeUpdate, SetCurrentStepFiveElement shows its own element right after,
                // so none is picked here.
                if (!VolumeUpdate)
                {
                    // First() assumes at least one element matched the chosen level.
                    currentStepFiveElement = currentStepFiveElements.First();
                    currentStepFiveElements.First().IsShown = Visibility.Visible;
                }

                // These flags let SetCurrentStepFiveElement set the navigation buttons for any
                // element it jumps to.
                currentStepFiveElements.First().State.SetIsFirst(true);
                currentStepFiveElements.Last().State.SetIsLast(true);

                // A fresh list starts at the lowest frequency, so only forward is possible, and
                // only when there is more than one element.
                FrequencyJumpBackStepFive.IsEnabled = false;
                FrequencyJumpForwardStepFive.IsEnabled = currentStepFiveElements.Count > 1;
            }
        }

        private void PlayPatternToggleButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // only one is supposed to be used at the time
                ALFPage.Instance._alfStepFive.PlayPatternToggleButton.IsChecked = PlayPatternToggleButtonOverlay.IsChecked;
                // Checked means alternating playback and unchecked means parallel; exactly one of
                // the two flags is set true.
                if (PlayPatternToggleButtonOverlay.IsChecked == true)
                {
                    Settings.binauralAlternate = true;
                    Settings.binauralParallel = false;
                }
                else
                {
                    Settings.binauralParallel = true;
                    Settings.binauralAlternate = false;
                }
            }
            catch (Exception ex)
            {
                this.HandleLocalError(ex, "while handling change of play pattern in step 5");
            }
        }

        private void FrequencyJumpBack_OnClick(object sender, EventArgs e)
        {
            // Stepping back always leaves a later element, so forward becomes usable again.
            if (FrequencyJumpForwardStepFive != null)
            {
                if (!FrequencyJumpForwardStepFive.IsEnabled)
                {
                    FrequencyJumpForwardStepFive.IsEnabled = true;
                }
            }

            if (currentStepFiveElement != null)
            {
                // The handler must run only when the current element is not first; the disabled
                // back button keeps index - 1 from reaching -1.
                var index = this.currentStepFiveElements.IndexOf(currentStepFiveElement);
                currentStepFiveElement.IsShown = Visibility.Collapsed;

                AlfComparisonCustomElementOverlay newSelectedElement = currentStepFiveElements[index - 1];

                // With three elements and the current one at index 1, the new index is 0, the
                // first element, so back is disabled.
                if (newSelectedElement == currentStepFiveElements.First())
                {
                    if (FrequencyJumpBackStepFive != null)
                    {
                        FrequencyJumpBackStepFive.IsEnabled = false;
                    }
                }

                newSelectedElement.IsShown = Visibility.Visible;

                currentStepFiveElement = newSelectedElement;
            }
        }

        private void FrequencyJumpForward_OnClick(object sender, EventArgs e)
        {
            // Stepping forward always leaves an earlier element, so back becomes usable again.
            if (FrequencyJumpBackStepFive != null)
            {
                if (!FrequencyJumpBackStepFive.IsEnabled)
                {
                    FrequencyJumpBackStepFive.IsEnabled = true;
                }
            }

            if (currentStepFiveElement != null)
            {
                // The forward button is disabled on the last element, so index + 1 stays within
                // the list.
                var index = this.currentStepFiveElements.IndexOf(currentStepFiveElement);

                currentStepFiveElement.IsShown = Visibility.Collapsed;

                AlfComparisonCustomElementOverlay newSelectedElement = currentStepFiveElements[index + 1];

                if (newSelectedElement == currentStepFiveElements.Last())
                {
                    if (FrequencyJumpForwardStepFive != null)
                    {
                        FrequencyJumpForwardStepFive.IsEnabled = false;
                    }
                }

                newSelectedElement.IsShown = Visibility.Visible;

                currentStepFiveElement = newSelectedElement;
            }
        }

        /// <summary>
        /// Returns true when an element is current and visible afterwards, false when none could be
        /// chosen.
        /// </summary>
        public bool SetCurrentStepFiveElement(AlfComparisonState state = null)
        {
            if (AlStepFiveCustomElementsOverlayContentControl.Content is Grid contentGrid)
            {
                if (state is null)
                {
                    // With no state given, whichever element is already visible is kept as
                    // current.
                    for (int i = 0; i < contentGrid.Children.Count; i++)
                    {
                        if (contentGrid.Children[i] is AlfComparisonCustomElementOverlay customElement)
                        {
                            if (customElement.IsShown == Visibility.Visible)
                            {
                                currentStepFiveElement = customElement;
                                return true;
                            }
                        }
                    }

                    // If none is visible, the first element at level 25 in grid order is chosen,
                    // as OrderBy keeps ties in their order; otherwise the first element of any
                    // level.
                    var firstElement = contentGrid.Children
                        .OfType<AlfComparisonCustomElementOverlay>()
                        .OrderBy(c => c.State.LevelInKU == 25 ? 0 : 1)
                        .FirstOrDefault();

                    if (firstElement != null)
                    {
                        firstElement.IsShown = Visibility.Visible;
                        currentStepFiveElement = firstElement;
                        return true;
                    }
                    else
                    {
                        currentStepFiveElement = null;
                        return false;
                    }
                }
                else
                {
                    if (currentStepFiveElement != null)
                    {
                        // Hidden, unlike the Collapsed used by the navigation handlers, keeps the
                        // element's layout space.
                        currentStepFiveElement.IsShown = Visibility.Hidden;
                    }

                    //Avoid infinite loop if state is equal selecteditem
                    if (currentStepFiveElement == null || state.LevelInKU != currentStepFiveElement.State.LevelInKU)
                    {
                        // Each entry, separators included, is a ComboBoxItem, so the cast holds.
                        foreach (ComboBoxItem comboBoxItem in VolumeComboBox.Items)
                        {
                            if (Equals(comboBoxItem.Tag, state.LevelInKU))
                            {
                                // VolumeUpdate is set only around the assignment so that the
                                // selection rebuild triggered by it skips choosing an element,
                                // leaving the choice to the loop below.
                                VolumeUpdate = true;
                                VolumeComboBox.SelectedItem = comboBoxItem;
                                VolumeUpdate = false;
                                break;
                            }
                        }
                    }

                    for (int i = 0; i < contentGrid.Children.Count; i++)
                    {
                        if (contentGrid.Children[i] is AlfComparisonCustomElementOverlay customElement)
                        {
                            // The element is matched to the given state with ==, not by level or
                            // frequency.
                            if (customElement.State == state)
                            {
                                currentStepFiveElement = customElement;
                                currentStepFiveElement.IsShown = Visibility.Visible;

                                // Both buttons follow the first/last flags set by the last level
                                // rebuild.
                                if (currentStepFiveElement.State.IsFirst)
                                {
                                    FrequencyJumpBackStepFive.IsEnabled = false;
                                }
                                else
                                {
                                    FrequencyJumpBackStepFive.IsEnabled = true;
                                }

                                if (currentStepFiveElement.State.IsLast)
                                {
                                    FrequencyJumpForwardStepFive.IsEnabled = false;
                                }
                                else
                                {
                                    FrequencyJumpForwardStepFive.IsEnabled = true;
                                }

                                return true;
                            }
                        }
                    }

                    // No element carries the given state, so nothing is current and the caller
                    // gets false.
                    currentStepFiveElement = null;
                    return false;
                }
            }
            else
            {
                // Without a Grid as content there are no elements to choose from.
                currentStepFiveElement = null;
                return false;
            }
        }
    }
}
