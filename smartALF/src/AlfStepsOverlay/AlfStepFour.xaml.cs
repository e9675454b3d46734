/*
 * Drives an overlay page that shows one comparison element at a time, chosen by a volume level
 * (15, 25 or 35) and an anchor frequency picked in two combo boxes. A change in either box runs
 * ComboBoxSelectionChanged, which gathers the matching non-reference elements from the overlay
 * grid, sorts them by frequency and shows the first. The back and forward buttons then step
 * through that sorted list. SetCurrentElement lets callers jump to a given state; it sets the
 * combo boxes with the update flags raised, so the selection handler leaves the choice of element
 * to it. A yellow progress bar is bound to the matching reference element held in the step-four
 * lists of ALFPage.Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using smartALF.CustomUserControl.ALFCustomControls;
using smartALF.Helpers;

namespace smartALF.AlfStepsOverlay
{
    /// <summary>
    /// Interaktionslogik für AlfStepFourOverlay.xaml
    /// </summary>
    public partial class AlfStepFourOverlay : Page
    {
        #region private Members

        /// <summary>
        /// Reference element matching the current volume and anchor selection;
        /// BindReferenceProgressBar reads it to find the element whose progress it mirrors.
        /// </summary>
        private ReferenceAlfComparisonCustomElement _currentReferenceElement;
        /// <summary>
        /// The one comparison element currently made visible; the jump buttons move away from it
        /// and SetCurrentElement replaces it.
        /// </summary>
        private AlfComparisonCustomElementOverlay _currentComparisonElement;
        /// <summary>
        /// Comparison elements sharing the current anchor and level, sorted by ascending frequency;
        /// the jump handlers index into this list, so it must contain _currentComparisonElement.
        /// </summary>
        private List<AlfComparisonCustomElementOverlay> _currentComparisonElements = new List<AlfComparisonCustomElementOverlay>();
        #endregion

        #region public Members

        /// <summary>
        /// Filled from outside the page; ComboBoxSelectionChanged searches it by anchor id and
        /// level.
        /// </summary>
        public List<ReferenceAlfComparisonCustomElement> AllReferenceElements = new List<ReferenceAlfComparisonCustomElement>();
        /// <summary>
        /// Raised by SetCurrentElement only while it assigns a combo box selection, so
        /// ComboBoxSelectionChanged does not show the first element of the group over the one
        /// SetCurrentElement is about to show.
        /// </summary>
        public bool AnchorFrequencyUpdate;
        public bool VolumeUpdate;

        #endregion

        public AlfStepFourOverlay()
        {
            InitializeComponent();
            LocalizeStrings();
        }

        /// <summary>
        /// Frequency, play and adjusted labels reuse texts from step five and get a trailing colon.
        /// </summary>
        private void LocalizeStrings()
        {
            LabelVolume.Text = AlfStepFourLanguage.Volume.GetText();
            LabelStepFour.Content = AlfStepFourLanguage.optionAnchor.GetText();
            LabelFrequency.Text = AlfStepFiveLanguage.buttonFrequency.GetText() + ":";
            LabelPlay.Text = AlfStepFiveLanguage.buttonPlay.GetText() + ":";
            LabelAdjusted.Text = AlfStepFiveLanguage.buttonAdjusted.GetText() + ":";
        }
        
        /// <summary>
        /// Rebuilds the volume choices; expert mode offers all three levels, otherwise only the
        /// medium one. Each Tag holds a boxed int, which VolumeBox_SelectionChanged and
        /// ComboBoxSelectionChanged unbox with (int).
        /// </summary>
        public void VolumeBox_FillDropDownMenu()
        {
            VolumeComboBox.Items.Clear();
            if (ALFPage.Instance._alfStepFour.ExpertModeToggleButton.IsChecked == true)
            {
                var volume = new List<ComboBoxItem>();
                var optionQuiet = new ComboBoxItem()
                {
                    Content = AlfStepFourLanguage.OptionQuiet.GetText(),
                    Tag = 15,
                };
                volume.Add(optionQuiet);
                var optionMedium = new ComboBoxItem()
                {
                    Content = AlfStepFourLanguage.OptionMedium.GetText(),
                    Tag = 25,
                };
                volume.Add(optionMedium);
                var optionLoud = new ComboBoxItem()
                {
                    Content = AlfStepFourLanguage.OptionLoud.GetText(),
                    Tag = 35,
                };
                volume.Add(optionLoud);
                
                // Inserts disabled separators between the items, so the list becomes Quiet,
                // separator, Medium, separator, Loud.
                FillBlueDropDownMenuVolume(VolumeComboBox, volume);
                
                // Index 2 is Medium (Tag 25), because separators take indexes 1 and 3.
                VolumeComboBox.SelectedIndex = 2;
            }
            else
            {
                var volume = new List<ComboBoxItem>();
                var optionMedium = new ComboBoxItem()
                {
                    Content = AlfStepFourLanguage.OptionMedium.GetText(),
                    Tag = 25,
                };
                volume.Add(optionMedium);
                
                // With a single item no separator is added, so Medium sits at index 0.
                FillBlueDropDownMenuVolume(VolumeComboBox, volume);
                
                VolumeComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Rebuilds the anchor choices from Settings.AnchorFrequencies, sorted numerically, and
        /// preselects the second-lowest value. The settings must therefore hold at least two
        /// entries that int.Parse accepts. For example "4000", "500", "1000" sort to 500, 1000,
        /// 4000, and 1000 is preselected.
        /// </summary>
        public void AnchorFrequency_FillDropDownMenu()
        {
            AnchorFrequencyComboBox.Items.Clear();
            var list = Settings.AnchorFrequencies.ToList();
            list = list.OrderBy(freq => int.Parse(freq)).ToList();

            var freqs= new List<ComboBoxItem>();
            // Default selection is the entry at index 1 of the sorted list.
            var ownValue = double.Parse(list[1]);
            for (int i = 0; i < list.Count; i++)
            {
                freqs.Add(AdaptReferenceElementText(list[i]));
            }

            FillBlueDropDownMenu(AnchorFrequencyComboBox, freqs);

            // The default has to be found by Tag, because separators shift the item indexes; the
            // value at list index 1 ends up at combo index 2.
            for (int i = 0; i < AnchorFrequencyComboBox.Items.Count; i++)
            {
                if (AnchorFrequencyComboBox.Items[i] is ComboBoxItem cbItem)
                {
                    // The direct (double) unboxing only works because separators in this box carry
                    // -1.0 as a double and not an int.
                    if ((double) cbItem.Tag == ownValue)
                    {
                        AnchorFrequencyComboBox.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the shown comparison element first, then mirrors the chosen level onto the
        /// step-four page. Exactly one of the three check boxes is checked and only its element
        /// list is visible. A Tag other than 15, 25 or 35 changes nothing there.
        /// </summary>
        private void VolumeBox_SelectionChanged(object sender, EventArgs e)
        {
            ComboBoxSelectionChanged();
            var selectedIndex = (ComboBoxItem) VolumeComboBox.SelectedItem;
            if (selectedIndex != null)
            {
                var selectedValue = (int) selectedIndex.Tag;

                if (selectedValue == 25)
                {
                    ALFPage.Instance._alfStepFour.Ku15CheckBox.IsChecked = false;
                    ALFPage.Instance._alfStepFour.Ku35CheckBox.IsChecked = false;
                    ALFPage.Instance._alfStepFour.Ku25CheckBox.IsChecked = true;
                    ALFPage.Instance._alfStepFour.Ku35Element.Visibility = Visibility.Hidden;
                    ALFPage.Instance._alfStepFour.Ku15Element.Visibility = Visibility.Hidden;
                    ALFPage.Instance._alfStepFour.Ku25Element.Visibility = Visibility.Visible;
                }

                if (selectedValue == 15)
                {
                    ALFPage.Instance._alfStepFour.Ku15CheckBox.IsChecked = true;
                    ALFPage.Instance._alfStepFour.Ku35CheckBox.IsChecked = false;
                    ALFPage.Instance._alfStepFour.Ku25CheckBox.IsChecked = false;
                    ALFPage.Instance._alfStepFour.Ku35Element.Visibility = Visibility.Hidden;
                    ALFPage.Instance._alfStepFour.Ku15Element.Visibility = Visibility.Visible;
                    ALFPage.Instance._alfStepFour.Ku25Element.Visibility = Visibility.Hidden;
                }

                if (selectedValue == 35)
                {
                    ALFPage.Instance._alfStepFour.Ku15CheckBox.IsChecked = false;
                    ALFPage.Instance._alfStepFour.Ku35CheckBox.IsChecked = true;
                    ALFPage.Instance._alfStepFour.Ku25CheckBox.IsChecked = false;
                    ALFPage.Instance._alfStepFour.Ku35Element.Visibility = Visibility.Visible;
                    ALFPage.Instance._alfStepFour.Ku15Element.Visibility = Visibility.Hidden;
                    ALFPage.Instance._alfStepFour.Ku25Element.Visibility = Visibility.Hidden;
                }
            }
        }

        private void AnchorFrequencyBox_SelectionChanged(object sender, EventArgs e)
        {
            ComboBoxSelectionChanged();
        }


        /// <summary>
        /// Hides the shown element and rebuilds the group for the selected level and anchor. The
        /// group is sorted by frequency and marked with first and last flags, and the jump buttons
        /// are enabled from the current element's flags. Nothing happens until both boxes have a
        /// selection.
        /// </summary>
        private void ComboBoxSelectionChanged()
        {
            _currentComparisonElements.Clear();
            if (_currentComparisonElement != null)
            {
                _currentComparisonElement.IsShown = Visibility.Collapsed;
            }

            var volume = (ComboBoxItem) VolumeComboBox.SelectedItem;
            var anchor = (ComboBoxItem) AnchorFrequencyComboBox.SelectedItem;

            if (volume != null && anchor != null)
            {
                var volumeValue = (int) volume.Tag;
                var anchorValue = (double) anchor.Tag;

                // The anchor value is compared as text through double.ToString, so AnchorId has to
                // match that formatting. If several elements match, the last one wins and is
                // bound.
                foreach (var element in AllReferenceElements)
                {
                    if (element.State.AnchorId == anchorValue.ToString() && element.State.LevelInKU == volumeValue)
                    {
                        _currentReferenceElement = element;
                        BindReferenceProgressBar();
                    }
                }

                if (ComparisonOverlayContentControl.Content is Grid grid)
                {
                    // The foreach casts each child, so every child of the grid must be an
                    // AlfComparisonCustomElementOverlay.
                    foreach (AlfComparisonCustomElementOverlay child in grid.Children)
                    {
                        if (child != null)
                        {
                            var currentVolume = child.State.LevelInKU;
                            var currentAnchor = double.Parse(child.State.AnchorFrequency);
                            var isReference = child.State.IsReferenceElement;

                            // Doubles are compared exactly; both values come from parsing, so
                            // equal strings give equal numbers.
                            if (currentVolume == volumeValue && currentAnchor == anchorValue && !isReference)
                            {
                                _currentComparisonElements.Add(child);
                            }
                        }
                    }

                    if (_currentComparisonElements.Count > 0)
                    {

                        // Frequency strings are sorted as integers, so "500" comes before "1000";
                        // a non-integer frequency throws here.
                        _currentComparisonElements = _currentComparisonElements
                            .OrderBy(c => int.Parse(c.State.Frequency)).ToList();
                        // When SetCurrentElement drives the change, the element it targets is
                        // shown by SetCurrentElement instead of the lowest frequency.
                        if (!VolumeUpdate && !AnchorFrequencyUpdate)
                        {
                            _currentComparisonElement = _currentComparisonElements.First();
                            _currentComparisonElements.First().IsShown = Visibility.Visible;
                        }

                        _currentComparisonElements.First().State.SetIsFirst(true);
                        _currentComparisonElements.Last().State.SetIsLast(true);
                        // During an update by SetCurrentElement this is the element that was just
                        // collapsed, so the buttons reflect its flags until SetCurrentElement sets
                        // them again.
                        if (_currentComparisonElement != null)
                        {
                            FrequencyJumpBack.IsEnabled = !_currentComparisonElement.State.IsFirst;
                            FrequencyJumpForward.IsEnabled = !_currentComparisonElement.State.IsLast;
                        }
                    }
                    else
                    {
                        // With no element for this selection there is nothing to step through.
                        FrequencyJumpBack.IsEnabled = false;
                        FrequencyJumpForward.IsEnabled = false;
                    }


                }
            }
        }

        /// <summary>
        /// Finds, in the step-four list for the reference element's level, the anchor element with
        /// the same anchor id. It binds the reference progress bar's value one way to that
        /// element's ProgressBarValue and its visibility to that element's own yellow progress bar.
        /// A later match in the list rebinds over an earlier one, and levels other than 15, 25 or
        /// 35 bind nothing.
        /// </summary>
        public void BindReferenceProgressBar()
        {

            if (_currentReferenceElement == null)
            {
                return;
            }

            if (_currentReferenceElement.State.LevelInKU == 15)
            {
                foreach (var child in ALFPage.Instance._alfStepFour.Ku15ElementList.Children)
                {
                    if (child is AnchorComparisonCustomElement tmpelement)
                    {
                      
                        if (_currentReferenceElement.State.AnchorId == tmpelement.ReferenceElement.State.AnchorId)
                        {
                            CustomYellowProgressBarReference.SetBinding(RangeBase.ValueProperty, new System.Windows.Data.Binding("ProgressBarValue") { Source = tmpelement.ReferenceElement.State, Mode = System.Windows.Data.BindingMode.OneWay});
                            CustomYellowProgressBarReference.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("Visibility") { Source = tmpelement.ReferenceElement.FindName("CustomYellowProgressBar") });
                        }
                       
                    }
                }
            }
            if(_currentReferenceElement.State.LevelInKU == 25)
            {
                foreach (var child in ALFPage.Instance._alfStepFour.Ku25ElementList.Children)
                {
                    if (child is AnchorComparisonCustomElement tmpelement)
                    {
                        
                        if (_currentReferenceElement.State.AnchorId == tmpelement.ReferenceElement.State.AnchorId)
                        {
                            CustomYellowProgressBarReference.SetBinding(RangeBase.ValueProperty, new System.Windows.Data.Binding("ProgressBarValue") { Source = tmpelement.ReferenceElement.State, Mode = System.Windows.Data.BindingMode.OneWay });
                            CustomYellowProgressBarReference.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("Visibility") { Source = tmpelement.ReferenceElement.FindName("CustomYellowProgressBar") });
                        }
                       
                    }
                }
            }
            if (_currentReferenceElement.State.LevelInKU == 35)
            {
                foreach (var child in ALFPage.Instance._alfStepFour.Ku35ElementList.Children)
                {
                    if (child is AnchorComparisonCustomElement tmpelement)
                    {
                        
                        if (_currentReferenceElement.State.AnchorId == tmpelement.ReferenceElement.State.AnchorId)
                        {
                            CustomYellowProgressBarReference.SetBinding(RangeBase.ValueProperty, new System.Windows.Data.Binding("ProgressBarValue") { Source = tmpelement.ReferenceElement.State, Mode = System.Windows.Data.BindingMode.OneWay });
                            CustomYellowProgressBarReference.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("Visibility") { Source = tmpelement.ReferenceElement.FindName("CustomYellowProgressBar") });
                        }
                       
                    }
                }
            }
        }

        /// <summary>
        /// Makes one comparison element current and visible, and returns whether one was found.
        /// Without a state it keeps an element that is already visible, or else picks the first
        /// non-reference element, preferring level 25. With a state it first aligns the combo boxes
        /// with that state and then shows the grid child whose State is that object. It returns
        /// false when the content is not a grid.
        /// </summary>
        public bool SetCurrentElement(AlfComparisonState state = null)
        {
            if (ComparisonOverlayContentControl.Content is Grid grid)
            {
                grid = ComparisonOverlayContentControl.Content as Grid;

                if (state == null)
                {
                    for (int i = 0; i < grid.Children.Count; i++)
                    {
                        if (grid.Children[i] is AlfComparisonCustomElementOverlay currentElement)
                        {
                            if (currentElement.IsShown == Visibility.Visible)
                            {
                                _currentComparisonElement = currentElement;
                                FillCurrentElementList(_currentComparisonElement);
                                FrequencyJumpBack.IsEnabled = !_currentComparisonElement.State.IsFirst;
                                FrequencyJumpForward.IsEnabled = !_currentComparisonElement.State.IsLast;
                                return true;
                            }
                        }
                    }

                    // OrderBy is stable, so level 25 elements come first and grid order is kept
                    // within each group. Elements flagged as reference or actual reference are
                    // never picked.
                    var firstElement = grid.Children
                        .OfType<AlfComparisonCustomElementOverlay>().Where(c => !c.State.IsReferenceElement && !c.State.IsActualReferenceElement)
                        .OrderBy(c => c.State.LevelInKU == 25 ? 0 : 1).FirstOrDefault();
                    if (firstElement != null)
                    {
                        firstElement.IsShown = Visibility.Visible;
                        _currentComparisonElement = firstElement;
                        FillCurrentElementList(_currentComparisonElement);
                        FrequencyJumpBack.IsEnabled = !_currentComparisonElement.State.IsFirst;
                        FrequencyJumpForward.IsEnabled = !_currentComparisonElement.State.IsLast;
                        return true;
                    }
                    _currentComparisonElement = null;
                    return false;
                }
                

                if (_currentComparisonElement != null)
                {
                    _currentComparisonElement.IsShown = Visibility.Collapsed;
                }

                // The anchor box is realigned only for looping playback; the volume box below is
                // realigned for every state.
                if (state.PlayLoop)
                {
                    if (_currentComparisonElement == null ||
                        state.AnchorFrequency != _currentComparisonElement.State.AnchorFrequency)
                    {
                        foreach (ComboBoxItem item in AnchorFrequencyComboBox.Items)
                        {
                            // Object.Equals on boxed values needs matching types; the Tag is a
                            // double from AdaptReferenceElementText, hence the invariant-culture
                            // double parse.
                            if (Equals(item.Tag, double.Parse(state.AnchorFrequency,
                                System.Globalization.CultureInfo.InvariantCulture)))
                            {
                                // The flag brackets only the assignment, so a selection handler
                                // reached from it sees AnchorFrequencyUpdate as true and skips
                                // showing the first element.
                                AnchorFrequencyUpdate = true;
                                AnchorFrequencyComboBox.SelectedItem = item;
                                AnchorFrequencyUpdate = false;
                                break;
                            }
                        }
                    }
                }

                if (_currentComparisonElement == null || state.LevelInKU != _currentComparisonElement.State.LevelInKU)
                {
                    foreach (ComboBoxItem item in VolumeComboBox.Items)
                    {
                        // Matches only if the boxed level has the same runtime type as the int
                        // stored in the Tag.
                        if (Equals(item.Tag, state.LevelInKU))
                        {
                            VolumeUpdate = true;
                            VolumeComboBox.SelectedItem = item;
                            VolumeUpdate = false;
                            break;
                        }
                    }
                }

                for (int i = 0; i < grid.Children.Count; i++)
                {
                    if (grid.Children[i] is AlfComparisonCustomElementOverlay tempElement)
                    {
                        // Compared with ==, so the grid child must carry the very state object
                        // passed in.
                        if (tempElement.State == state)
                        {
                            _currentComparisonElement = tempElement;
                            _currentComparisonElement.IsShown = Visibility.Visible;
                            FillCurrentElementList(_currentComparisonElement);
                            FrequencyJumpBack.IsEnabled = !_currentComparisonElement.State.IsFirst;
                            FrequencyJumpForward.IsEnabled = !_currentComparisonElement.State.IsLast;
                            return true;
                        }
                    }
                }

                // No child carries the state: the previous element stays collapsed and nothing is
                // current.
                _currentComparisonElement = null;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the navigation list around currentElement from the grid children with the same
        /// anchor text and level, excluding reference elements. The list is then sorted by integer
        /// frequency. First and Last require at least one match, which holds when currentElement
        /// itself is not a reference element.
        /// </summary>
        private void FillCurrentElementList(AlfComparisonCustomElementOverlay currentElement)
        {
            _currentComparisonElements.Clear();
            if (ComparisonOverlayContentControl.Content is Grid grid)
            {
                foreach (AlfComparisonCustomElementOverlay child in grid.Children)
                {
                    if (child.State.AnchorFrequency == currentElement.State.AnchorFrequency && child.State.LevelInKU == currentElement.State.LevelInKU && !child.State.IsReferenceElement)
                    {
                        _currentComparisonElements.Add(child);
                    }
                }
                _currentComparisonElements = _currentComparisonElements.OrderBy(c => int.Parse(c.State.Frequency)).ToList();
                _currentComparisonElements.First().State.SetIsFirst(true);
                _currentComparisonElements.Last().State.SetIsLast(true);
            }
        }

        /// <summary>
        /// Forward is re-enabled because stepping back always leaves a later element. The button's
        /// enabled state is what keeps currentIndex - 1 in range. For example, in a list of three
        /// at index 1, going back reaches index 0, which is First, so back is disabled.
        /// </summary>
        private void FrequencyJumpBack_OnClick(object sender, EventArgs e)
        {
            FrequencyJumpForward.IsEnabled = true;
            if (_currentComparisonElement != null)
            {
                var currentIndex = _currentComparisonElements.IndexOf(_currentComparisonElement);
                _currentComparisonElement.IsShown = Visibility.Collapsed;
                var newElement = _currentComparisonElements[currentIndex - 1];
                if (newElement == _currentComparisonElements.First())
                {
                    FrequencyJumpBack.IsEnabled = false;
                }

                newElement.IsShown = Visibility.Visible;
                _currentComparisonElement = newElement;
            }
        }

        /// <summary>
        /// Mirror of the back handler: from index 1 of three, going forward reaches index 2, which
        /// is Last, so forward is disabled.
        /// </summary>
        private void FrequencyJumpForward_OnClick(object sender, EventArgs e)
        {
            FrequencyJumpBack.IsEnabled = true;
            if (_currentComparisonElement != null)
            {
                var currentIndex = _currentComparisonElements.IndexOf(_currentComparisonElement);
                _currentComparisonElement.IsShown = Visibility.Collapsed;
                var newElement = _currentComparisonElements[currentIndex + 1];
                if (newElement == _currentComparisonElements.Last())
                {
                    FrequencyJumpForward.IsEnabled = false;
                }

                newElement.IsShown = Visibility.Visible;
                _currentComparisonElement = newElement;
            }
        }
        /// <summary>
        /// Grid-holding content control from the page's markup; the other methods look for a Grid
        /// as its Content.
        /// </summary>
        public ContentControl ComparisonOverlayContentControl =>
            this.AlfComparisonCustomElementsOverlayGrid;

        /// <summary>
        /// Adds a disabled separator after every item except the last. Items are compared by
        /// reference, and an empty list throws at Last. Separator tags are the double -1.0 so the
        /// (double) Tag casts in this class succeed on them.
        /// </summary>
        private void FillBlueDropDownMenu(ComboBox comboBox, List<ComboBoxItem> items)
        {
            var separatorStyle = Application.Current.FindResource("whiteSeparatorStyle") as Style;
            var lastItem = items.Last();
            foreach (var item in items)
            {
                comboBox.Items.Add(item);

                if (!item.Equals(lastItem))
                {
                    var separatorItem = new ComboBoxItem
                    {
                        Style = separatorStyle,
                        IsEnabled = false,
                        Tag = -1.0,
                    };
                    comboBox.Items.Add(separatorItem);
                }
            }
        }

        /// <summary>
        /// Same as FillBlueDropDownMenu, but the separator Tag is the int -1 to match the int
        /// volume tags unboxed with (int).
        /// </summary>
        private void FillBlueDropDownMenuVolume(ComboBox comboBox, List<ComboBoxItem> items)
        {
            var separatorStyle = Application.Current.FindResource("whiteSeparatorStyle") as Style;
            var lastItem = items.Last();
            foreach (var item in items)
            {
                comboBox.Items.Add(item);

                if (!item.Equals(lastItem))
                {
                    var separatorItem = new ComboBoxItem
                    {
                        Style = separatorStyle,
                        IsEnabled = false,
                        Tag = -1
                    };
                    comboBox.Items.Add(separatorItem);
                }
            }
        }

        /// <summary>
        /// Builds an anchor item whose Tag is the parsed double and whose label switches to kHz
        /// from 1000 up. For example, "1500" shows "1.5 kHz", while "500" shows the original text
        /// with " Hz".
        /// </summary>
        private ComboBoxItem AdaptReferenceElementText(string AnchorFrequency)
        {
            var item = new ComboBoxItem();
            var anchor = double.Parse(AnchorFrequency, System.Globalization.CultureInfo.InvariantCulture);
            item.Tag = anchor;
            if (anchor >= 1000.0)
            {
                item.Content = (anchor / 1000.0).ToString(System.Globalization.CultureInfo.InvariantCulture) +
                               " kHz";
            }
            else
            {
                item.Content = AnchorFrequency + " Hz";
            }

            return item;
        }
    }
}
