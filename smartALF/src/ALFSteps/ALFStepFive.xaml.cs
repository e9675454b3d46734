/*
 * Builds the fifth program step as a page holding comparison elements in three loudness levels
 * (15, 25 and 35), each for two frequency sets, expanded and reduced. PopulateList waits until
 * frequencies are set and, when hardware is used, until calibration data are read.
 * PopulateSubLists then fills six element grids and two overlay grids by pointing the shared
 * Settings.Frequencies at each set in turn, and FrequencyBandSwitch shows the set chosen by the
 * expanded-mode toggle. Level check boxes, the repeat drop-down and the play pattern toggle adjust
 * the elements, and GetResult reads them back.
 */
using smartALF.CustomUserControl.ALFCustomControls;
using smartALF.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using smartALF.Properties;
using Settings = smartALF.Helpers.Settings;
using static smartALF.Hardware.Calculator;

namespace smartALF.ALFSteps
{
    public partial class AlfStepFive : Page, IALFStep
    {
        /// <summary>
        /// Identifies which level's grid an element belongs to when its active state changes;
        /// values start at 1, so a default 0 is not a member and falls to the switch's default
        /// case.
        /// </summary>
        private enum Enm_ControlGroup
        {
            KU_15 = 1,
            KU_25,
            KU_35
        }

        /// <summary>
        /// Raised when the user closes the repeat drop-down, carrying the chosen text such as "3x",
        /// after every element's play count has been updated.
        /// </summary>
        public event SelectedTimeStringChangedHandler SelectedTimeStringChanged;

        /// <summary>
        /// Element grids of the expanded set, one per level; PopulateSubList rebuilds their
        /// children and FrequencyBandSwitch places them in the page's content controls rather than
        /// creating new grids.
        /// </summary>
        public Grid AlfCustomControlGrid15_expanded = new Grid();
        public Grid AlfCustomControlGrid25_expanded = new Grid();
        public Grid AlfCustomControlGrid35_expanded = new Grid();
        /// <summary>
        /// Receives one overlay element per comparison element of the expanded set, across all
        /// three levels, in the order PopulateSubLists builds them (15, 25, 35).
        /// </summary>
        public Grid AlfCustomControlOverlay_expanded = new Grid();

        /// <summary>
        /// Reduced-set counterparts, filled only when the page reports reduced frequencies
        /// available.
        /// </summary>
        public Grid AlfCustomControlGrid15_reduced = new Grid();
        public Grid AlfCustomControlGrid25_reduced = new Grid();
        public Grid AlfCustomControlGrid35_reduced = new Grid();

        /// <summary>
        /// Overlay elements of the reduced set; PopulateSubLists builds the reduced levels as 25,
        /// 15, 35, so its first child belongs to the 25 level.
        /// </summary>
        public Grid AlfCustomControlOverlay_reduced = new Grid();

        /// <summary>
        /// Copy of Settings.Frequencies taken by PopulateList on the UI thread.
        /// </summary>
        private ReadOnlyCollection<string> _freqString;

        /// <summary>
        /// List passed in by the caller; PopulateSubList adds every new state to it, so the caller
        /// sees the states of both frequency sets.
        /// </summary>
        private List<AlfComparisonState> _allComparisonStates;

        /// <summary>
        /// One instance handed to every element this page creates, so all of them belong to the
        /// same group.
        /// </summary>
        private readonly AlfComparisonCustomElement.DisablingGroup _elementDisablingGroup = new AlfComparisonCustomElement.DisablingGroup("ALFStep5");


        /// <summary>
        /// Delegate of PopulateList, created on the first call and reused each time the call is
        /// re-posted to the dispatcher.
        /// </summary>
        private Action _populateList;


        /// <summary>
        /// Starts in basic mode: only the 25 level is in use, the 15 and 35 check boxes are
        /// unchecked, disabled and collapsed, their borders hidden, and all level check boxes and
        /// labels collapsed until the expert toggle shows them.
        /// </summary>
        public AlfStepFive(List<AlfComparisonState> allStates)
        {
            try
            {
                InitializeComponent();

                LocalizeStrings();

                _allComparisonStates = allStates;

                Ku15CheckBox.IsEnabled = false;
                Ku35CheckBox.IsEnabled = false;

                Ku15CheckBox.IsChecked = false;
                Ku35CheckBox.IsChecked = false;

                Ku15CheckBox.Visibility = Visibility.Collapsed;
                Ku35CheckBox.Visibility = Visibility.Collapsed;
                Ku15Label.Visibility = Visibility.Collapsed;
                Ku35Label.Visibility = Visibility.Collapsed;

                Ku25CheckBox.Visibility = Visibility.Collapsed;
                Ku25Label.Visibility = Visibility.Collapsed;

                BorderKU15.Visibility = Visibility.Hidden;
                BorderKU35.Visibility = Visibility.Hidden;

                // FrequencyRepeats is one-based while the entry index is zero-based; a stored
                // value of 3 gives index 2, which FillBlueDropDownMenu maps to "3x".
                FillBlueDropDownMenu(FrequenciesTimeBox, new string[] { "1x", "2x", "3x", "4x", "5x" }, Properties.Settings.Default.FrequencyRepeats - 1);

                // The repeat selector and its label are shown only in expert mode; when hidden,
                // the selection still supplies the repeat count used by PopulateSubList.
                if (!Properties.Settings.Default.ExpertMode)
                {
                    FrequenciesTimeBox.Visibility = Visibility.Hidden;
                    LabelDuration.Visibility = Visibility.Hidden;
                }
                else
                {
                    FrequenciesTimeBox.Visibility = Visibility.Visible;
                    LabelDuration.Visibility = Visibility.Visible;
                }

                // Each loop copies i into elementIndex because a C# for-loop variable is shared by
                // all iterations; without the copy every handler would report the final counter
                // value. Handlers attach only to the children present in the grid at this moment.
                for (var i = 0; i < AlfCustomControlGrid25_expanded.Children.Count; i++)
                {
                    var elementIndex = i;
                    if(AlfCustomControlGrid25_expanded.Children[i] is AlfComparisonCustomElement acceItem)
                    {
                        acceItem.ElementIsActive += (sender, args) => ElementActiveStatusChanged(elementIndex, Enm_ControlGroup.KU_25);
                    }
                }           
                
                for (var i = 0; i < AlfCustomControlGrid15_expanded.Children.Count; i++)
                {
                    var elementIndex = i;
                    if(AlfCustomControlGrid15_expanded.Children[i] is AlfComparisonCustomElement acceItem)
                    {
                        acceItem.ElementIsActive += (sender, args) => ElementActiveStatusChanged(elementIndex, Enm_ControlGroup.KU_15);
                    }
                }           
                
                for (var i = 0; i < AlfCustomControlGrid35_expanded.Children.Count; i++)
                {
                    var elementIndex = i;
                    if(AlfCustomControlGrid35_expanded.Children[i] is AlfComparisonCustomElement acceItem)
                    {
                        acceItem.ElementIsActive += (sender, args) => ElementActiveStatusChanged(elementIndex, Enm_ControlGroup.KU_35);
                    }
                }

                // Handlers on reduced-grid elements pass the same level values as those on the
                // expanded grids.
                for (var i = 0; i < AlfCustomControlGrid25_reduced.Children.Count; i++)
                {
                    var elementIndex = i;
                    if(AlfCustomControlGrid25_reduced.Children[i] is AlfComparisonCustomElement acceItem)
                    {
                        acceItem.ElementIsActive += (sender, args) => ElementActiveStatusChanged(elementIndex, Enm_ControlGroup.KU_25);
                    }
                }

                for (var i = 0; i < AlfCustomControlGrid15_reduced.Children.Count; i++)
                {
                    var elementIndex = i;
                    if (AlfCustomControlGrid15_reduced.Children[i] is AlfComparisonCustomElement acceItem)
                    {
                        acceItem.ElementIsActive += (sender, args) => ElementActiveStatusChanged(elementIndex, Enm_ControlGroup.KU_15);
                    }
                }

                for (var i = 0; i < AlfCustomControlGrid35_reduced.Children.Count; i++)
                {
                    var elementIndex = i;
                    if (AlfCustomControlGrid35_reduced.Children[i] is AlfComparisonCustomElement acceItem)
                    {
                        acceItem.ElementIsActive += (sender, args) => ElementActiveStatusChanged(elementIndex, Enm_ControlGroup.KU_35);
                    }
                }

            }
            catch (Exception ex)
            {
                // The error is logged with its full message and rethrown wrapped, so construction
                // fails instead of returning a partly built page.
                string message = "ALFStep5.Constructor error: ";
                ALFLogger.Log(message + ex.FullMessage_ForLog());
                throw new Exception(message, ex);
            }
        }


        /// <summary>
        /// Adds a disabled separator item after every entry except the last, so real entries sit at
        /// even positions; five entries give nine items, with "3x" at index 4. selectedIndex counts
        /// real entries only and is doubled. The last-entry test compares by value, so an earlier
        /// entry equal to the last also gets no separator.
        /// </summary>
        private void FillBlueDropDownMenu(ComboBox comboBox, string[] items, int selectedIndex = 0)
        {
            // FindResource throws if the key is missing from the application resources, and the as
            // cast gives null when the resource is not a Style.
            Style blueSeparatorStyle = Application.Current.FindResource("whiteSeparatorStyle") as Style;

            string last = items.Last();

            foreach (string item in items)
            {
                comboBox.Items.Add(item);

                if (!item.Equals(last))
                {
                    ComboBoxItem space = new ComboBoxItem()
                    {
                        Style = blueSeparatorStyle,
                        IsEnabled = false
                    };

                    comboBox.Items.Add(space);
                }
            }

            comboBox.SelectedIndex = selectedIndex * 2;
        }

        /// <summary>
        /// Load the section ALF - stepFive
        /// </summary>        
        public void LocalizeStrings()
        {
            // Rereads every visible text from the language tables, so calling it again refreshes
            // the page after a language change.
            this.LabelStepFive.Content = AlfStepFiveLanguage.optionBinaural.GetText();
            CustomerText.Text = $"{AlfStepFiveLanguage.customerFrequencies.GetText()}";
            AttentionText.Text = $"{AlfStepFiveLanguage.titleAttention.GetText()}";

            this.PatternLabel.Content = AlfStepFiveLanguage.optionPlaybackPattern.GetText();
            PatternParallel.Content = AlfStepFiveLanguage.optionParallel.GetText();
            LabelAlternating.Content = AlfStepFiveLanguage.optionAlternating.GetText();

            // Chained assignment gives the three play, frequency and adjusted labels the same text
            // in one statement per group.
            this.LabelPlay35.Content = this.LabelPlay25.Content = this.LabelPlay15.Content = AlfStepFiveLanguage.buttonPlay.GetText();
            this.LabelFrequency35.Content = this.LabelFrequency25.Content = this.LabelFrequency15.Content = AlfStepFiveLanguage.buttonFrequency.GetText();
            this.LabelAdjusted35.Content = this.LabelAdjusted25.Content = this.LabelAdjusted15.Content = AlfStepFiveLanguage.buttonAdjusted.GetText();

            // Level labels use the step-four text set, so steps four and five name the levels
            // identically.
            this.Ku25Label.Content = AlfStepFourLanguage.OptionMedium.GetText();
            this.Ku15Label.Content = AlfStepFourLanguage.OptionQuiet.GetText();
            this.Ku35Label.Content = AlfStepFourLanguage.OptionLoud.GetText();

            this.Ku25ElementLabel.Content = AlfStepFourLanguage.OptionMedium.GetText();
            this.Ku15ElementLabel.Content = AlfStepFourLanguage.OptionQuiet.GetText();
            this.Ku35ElementLabel.Content = AlfStepFourLanguage.OptionLoud.GetText();

            LabelExpert.Content = AlfPageLanguage.expandedMode.GetText();
            LabelDuration.Content = AlfStepFourLanguage.OptionSignalRepeats.GetText();
        }

        /// <summary>
        /// Runs in order: nothing happens until frequencies are set; off the UI thread the call
        /// re-posts itself through the dispatcher and returns; on the UI thread it builds the
        /// elements at once if calibration data exist or hardware is off, else defers
        /// PopulateSubLists to the calibration-read callback. Last, the overlay's current element
        /// is cleared and, if that returns true, its volume list is refilled.
        /// </summary>
        public void PopulateList()
        {
            try
            {
                if (_populateList == null)
                {
                    // Creating the delegate once keeps the same instance for every dispatcher
                    // post.
                    _populateList = new Action(PopulateList);
                }

                if (!Settings.AreFrequenciesSet)
                {
                    return;
                }

                // CheckAccess is true only on the thread that owns this page.
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(_populateList);

                    return;
                }

                _freqString = Settings.Frequencies;

                if (CalibratorPublic.AreCalibrationDataAvailable || !Properties.Settings.Default.useHardware)
                {
                    PopulateSubLists();
                }
                else
                {
                    // With hardware in use and calibration not yet read, element creation waits,
                    // because PopulateSubList asks the hardware calculator which frequencies each
                    // level supports.
                    CalibratorPublic.RegisterCallback_CalibrationDataRead(new Action(PopulateSubLists));
                }

                if (MainScreen._overlay._alfStepFiveOverlay.SetCurrentStepFiveElement(null))
                {
                    MainScreen._overlay._alfStepFiveOverlay.VolumeBox_FillDropDownMenu();
                }

            }
            catch (Exception ex)
            {
                string message = "ALFStep5.PopulateList error: ";
                ALFLogger.Log(message + ex.FullMessage_ForLog());
                throw new Exception(message, ex);
            }
        }

        /// <summary>
        /// Builds both frequency sets. PopulateSubList reads the shared Settings.Frequencies, so
        /// that setting is pointed at the expanded set, then at the reduced set, and
        /// FrequencyBandSwitch finally points it at the set the toggle selects; calling
        /// PopulateSubList without setting it first builds from whatever set it currently holds.
        /// </summary>
        public void PopulateSubLists()
        {
            try
            {
                // With hardware in use, a call from another thread re-posts itself to the UI
                // thread and returns; without hardware the thread check is skipped.
                if (!CheckAccess() && Properties.Settings.Default.useHardware)
                {
                    Dispatcher.BeginInvoke(new Action(PopulateSubLists));
                    return;
                }

                // Both overlay grids are cleared here because PopulateSubList only appends
                // overlays while it clears its own element grid.
                AlfCustomControlOverlay_reduced.Children.Clear();
                AlfCustomControlOverlay_expanded.Children.Clear();

                Settings.Frequencies = ALFPage.Instance._frequencies_expanded;

                if (CheckAccess() || !Properties.Settings.Default.useHardware)
                {
                    PopulateSubList(AlfCustomControlGrid15_expanded, 15, AlfCustomControlOverlay_expanded);
                    PopulateSubList(AlfCustomControlGrid25_expanded, 25, AlfCustomControlOverlay_expanded);
                    PopulateSubList(AlfCustomControlGrid35_expanded, 35, AlfCustomControlOverlay_expanded);                    
                }
                else
                {
                    Dispatcher.BeginInvoke(new Action(PopulateSubLists));
                }

                // Without reduced frequencies the reduced grids are not rebuilt and keep their
                // earlier children.
                if (ALFPage.Instance._available_frequencies_reduced != null)
                {

                    Settings.Frequencies = ALFPage.Instance._frequencies_reduced;

                    if (CheckAccess() || !Properties.Settings.Default.useHardware)
                    {
                        // Building 25 first puts that level's overlays at the start of the reduced
                        // overlay grid, which FrequencyBandSwitch(false) reads through
                        // Children[0].
                        PopulateSubList(AlfCustomControlGrid25_reduced, 25, AlfCustomControlOverlay_reduced);
                        PopulateSubList(AlfCustomControlGrid15_reduced, 15, AlfCustomControlOverlay_reduced);
                        PopulateSubList(AlfCustomControlGrid35_reduced, 35, AlfCustomControlOverlay_reduced);
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(new Action(PopulateSubLists));
                    }
                }

                // Called with its default true, so the shown set is placed in the page and the
                // overlay's current element is cleared.
                FrequencyBandSwitch();

            }
            catch (Exception ex)
            {
                string message = "ALFStep5.PopulateSubLists error: ";
                ALFLogger.Log(message + ex.FullMessage_ForLog());
                throw new Exception(message, ex);
            }
        }

        /// <summary>
        /// Rebuilds one level's grid from Settings.Frequencies, with one star-sized column per
        /// shown frequency. With hardware, frequencies the calculator does not support for this
        /// level are skipped and take no column: "500","1000","2000" with 1000 unsupported give
        /// columns 0 and 1. Every entry must parse as an int, otherwise int.Parse throws.
        /// </summary>
        private void PopulateSubList(Grid alfCustomControlsGrid, int ku, Grid alfCustomControlOverlayGrid)
        {
            alfCustomControlsGrid.Children.Clear();
            alfCustomControlsGrid.ColumnDefinitions.Clear();

            // Starts at -1 so the first shown frequency gets column 0 after its increment.
            int columnIndex = -1;

            for (var i = 0; i < Settings.Frequencies.Count; i++)
            {
                string f = Settings.Frequencies[i];
                int frequency = int.Parse(f);

                if (Properties.Settings.Default.useHardware)
                {
                    if (!Hardware.Calculator.IsSupported(ku, frequency))
                    {
                        continue;
                    }

                    columnIndex++;
                }
                else
                {
                    columnIndex++;
                }

                // Reads the count from the drop-down text: "4x" trims to "4" and gives 4; a null
                // selection or a non-string item, such as a separator, gives 1.
                int numberOfRepeats = FrequenciesTimeBox.SelectedItem is string freqTimeItem && int.TryParse(freqTimeItem.TrimEnd('x','X'), out var fTime) ? fTime : 1;

                AlfComparisonState newAcState = new AlfComparisonState(f, ku, "", Properties.Settings.Default.FrequencyDuration, numberOfRepeats);
                // Elements created here play their count once rather than looping.
                newAcState.SetPlayLoop(false);

                // each element uses the same disablingGroup
                var acce = new AlfComparisonCustomElement(newAcState, _elementDisablingGroup)
                {
                    AnchorId = f,
                    Margin = new Thickness(0, 0, 10, 0),
                    PlayLoop = false
                };

                alfCustomControlsGrid.Children.Add(acce);

                // A column is added with each element, so column count matches child count.
                alfCustomControlsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });
                Grid.SetColumn(acce, columnIndex);

                AlfComparisonCustomElementOverlay acceOverlay;

                // Only the first shown frequency of the 25 level gets an overlay built with true;
                // every other overlay gets false.
                if (columnIndex == 0 && ku == 25)
                {
                    acceOverlay = new AlfComparisonCustomElementOverlay(newAcState, true);
                }
                else
                {
                    acceOverlay = new AlfComparisonCustomElementOverlay(newAcState, false);
                }

                alfCustomControlOverlayGrid.Children.Add(acceOverlay);

                // Every call adds a fresh state for each shown frequency; nothing here removes
                // earlier ones.
                _allComparisonStates.Add(newAcState);
            }
        }

        /// <summary>
        /// Pauses each playing element in all six grids, whether shown or not. The foreach casts
        /// every child, so a child of another type throws InvalidCastException.
        /// </summary>
        public void StopAll()
        {
            foreach (AlfComparisonCustomElement cs in AlfCustomControlGrid15_expanded.Children)
            {
                if (cs.State.IsPlaying)
                {
                    cs.PauseButtonClick();
                }
            }
            foreach (AlfComparisonCustomElement cs in AlfCustomControlGrid25_expanded.Children)
            {
                if (cs.State.IsPlaying)
                {
                    cs.PauseButtonClick();
                }
            }
            foreach (AlfComparisonCustomElement cs in AlfCustomControlGrid35_expanded.Children)
            {
                if (cs.State.IsPlaying)
                {
                    cs.PauseButtonClick();
                }
            }


            foreach (AlfComparisonCustomElement cs in AlfCustomControlGrid15_reduced.Children)
            {
                if (cs.State.IsPlaying)
                {
                    cs.PauseButtonClick();
                }
            }
            foreach (AlfComparisonCustomElement cs in AlfCustomControlGrid25_reduced.Children)
            {
                if (cs.State.IsPlaying)
                {
                    cs.PauseButtonClick();
                }
            }
            foreach (AlfComparisonCustomElement cs in AlfCustomControlGrid35_reduced.Children)
            {
                if (cs.State.IsPlaying)
                {
                    cs.PauseButtonClick();
                }
            }

        }

        /// <summary>
        /// Shows the set chosen by the expanded-mode toggle: Settings.Frequencies points at that
        /// set and its three element grids and its overlay grid go into the content controls. With
        /// initialization true the overlay's current element is cleared; with false the first
        /// overlay of the shown set becomes current, which needs that overlay grid to be non-empty,
        /// since Children[0] throws on an empty grid.
        /// </summary>
        public void FrequencyBandSwitch(bool initialization = true)
        {
            if (initialization)
            {
                // IsChecked is nullable; an indeterminate toggle counts as unchecked and shows the
                // reduced set.
                if (ALFPage.Instance.ExpandedModeToggleButton.IsChecked.GetValueOrDefault())
                {
                    Settings.Frequencies = ALFPage.Instance._frequencies_expanded;
                    AlfCustomContentControl15.Content = AlfCustomControlGrid15_expanded;
                    AlfCustomContentControl25.Content = AlfCustomControlGrid25_expanded;
                    AlfCustomContentControl35.Content = AlfCustomControlGrid35_expanded;
                    MainScreen._overlay._alfStepFiveOverlay.AlStepFiveCustomElementsOverlayContentControl.Content = AlfCustomControlOverlay_expanded;

                    if (MainScreen._overlay._alfStepFiveOverlay.SetCurrentStepFiveElement(null))
                    {
                        MainScreen._overlay._alfStepFiveOverlay.VolumeBox_FillDropDownMenu();
                    }
                }
                else
                {
                    Settings.Frequencies = ALFPage.Instance._frequencies_reduced;
                    AlfCustomContentControl15.Content = AlfCustomControlGrid15_reduced;
                    AlfCustomContentControl25.Content = AlfCustomControlGrid25_reduced;
                    AlfCustomContentControl35.Content = AlfCustomControlGrid35_reduced;
                    MainScreen._overlay._alfStepFiveOverlay.AlStepFiveCustomElementsOverlayContentControl.Content = AlfCustomControlOverlay_reduced;

                    if (MainScreen._overlay._alfStepFiveOverlay.SetCurrentStepFiveElement(null))
                    {
                        MainScreen._overlay._alfStepFiveOverlay.VolumeBox_FillDropDownMenu();
                    }
                }
            }
            else
            {                
                if (ALFPage.Instance.ExpandedModeToggleButton.IsChecked.GetValueOrDefault())
                {
                    Settings.Frequencies = ALFPage.Instance._frequencies_expanded;
                    AlfCustomContentControl15.Content = AlfCustomControlGrid15_expanded;
                    AlfCustomContentControl25.Content = AlfCustomControlGrid25_expanded;
                    AlfCustomContentControl35.Content = AlfCustomControlGrid35_expanded;
                    MainScreen._overlay._alfStepFiveOverlay.AlStepFiveCustomElementsOverlayContentControl.Content = AlfCustomControlOverlay_expanded;

                    // The as cast gives null when the first child is not an overlay element, and
                    // reading State from it then throws.
                    AlfComparisonCustomElementOverlay firstElement = AlfCustomControlOverlay_expanded.Children[0] as AlfComparisonCustomElementOverlay;
                    MainScreen._overlay._alfStepFiveOverlay.SetCurrentStepFiveElement(firstElement.State);
                    
                } else
                {
                    Settings.Frequencies = ALFPage.Instance._frequencies_reduced;
                    AlfCustomContentControl15.Content = AlfCustomControlGrid15_reduced;
                    AlfCustomContentControl25.Content = AlfCustomControlGrid25_reduced;
                    AlfCustomContentControl35.Content = AlfCustomControlGrid35_reduced;
                    MainScreen._overlay._alfStepFiveOverlay.AlStepFiveCustomElementsOverlayContentControl.Content = AlfCustomControlOverlay_reduced;

                    AlfComparisonCustomElementOverlay firstElement = AlfCustomControlOverlay_reduced.Children[0] as AlfComparisonCustomElementOverlay;
                    MainScreen._overlay._alfStepFiveOverlay.SetCurrentStepFiveElement(firstElement.State);
                }
            }
        }

        /// <summary>
        /// Marking the request handled stops the ScrollViewer from scrolling by itself to a child
        /// that asks to be brought into view.
        /// </summary>
        private void ScrollViewer_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Shared by the 25 check box and its label. A label click is recognised by the sender's
        /// type name and toggles the box by hand; a check box click arrives after WPF has already
        /// toggled it. Either way at least one level stays checked and the level's border follows
        /// the box.
        /// </summary>
        private void Ku25CheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender.GetType().ToString() == "System.Windows.Controls.Label")
                { // User clicked the label
                    // On a label click the box has not changed yet, so when 25 is the only checked
                    // level the click is ignored.
                    if (!Ku15CheckBox.IsChecked.GetValueOrDefault() && !Ku35CheckBox.IsChecked.GetValueOrDefault() && Ku25CheckBox.IsChecked.GetValueOrDefault())
                    { // Do not allow the last active area to be turned off
                        return;
                    }
                    else
                    {
                        // Inverts the value while keeping an indeterminate (null) state as null.
                        Ku25CheckBox.IsChecked = Ku25CheckBox.IsChecked.HasValue ? (bool?)!Ku25CheckBox.IsChecked.Value : null;
                    }

                    BorderKU25.Visibility = Ku25CheckBox.IsChecked.GetValueOrDefault() ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                { // User clicked the checkbox
                    // On a check box click the box is already unchecked, so if no level is left
                    // checked it is checked again.
                    if (!Ku15CheckBox.IsChecked.GetValueOrDefault() && !Ku35CheckBox.IsChecked.GetValueOrDefault() && !Ku25CheckBox.IsChecked.GetValueOrDefault())
                    { // Do not allow the last active area to be turned off
                        Ku25CheckBox.IsChecked = true;
                    }

                    BorderKU25.Visibility = Ku25CheckBox.IsChecked.GetValueOrDefault() ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                this.HandleLocalError(ex, "while enabling / disabling 25 KU area of program step 5");
            }
        }

        /// <summary>
        /// Same pattern as the 25 handler, for the 15 level.
        /// </summary>
        private void Ku15CheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender.GetType().ToString() == "System.Windows.Controls.Label")
                { // User clicked the label
                    // The label click is ignored while 15 is the only checked level.
                    if (Ku15CheckBox.IsChecked.GetValueOrDefault() && !Ku35CheckBox.IsChecked.GetValueOrDefault() && !Ku25CheckBox.IsChecked.GetValueOrDefault())
                    { // Do not allow the last active area to be turned off
                        return;
                    }
                    else
                    {
                        Ku15CheckBox.IsChecked = Ku15CheckBox.IsChecked.HasValue ? (bool?)!Ku15CheckBox.IsChecked.Value : null;
                    }
                    BorderKU15.Visibility = Ku15CheckBox.IsChecked.GetValueOrDefault() ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                { // User clicked the Checkbox
                    if (!Ku15CheckBox.IsChecked.GetValueOrDefault() && !Ku35CheckBox.IsChecked.GetValueOrDefault() && !Ku25CheckBox.IsChecked.GetValueOrDefault())
                    { // Do not allow the last active area to be turned off
                        Ku15CheckBox.IsChecked = true;
                    }

                    BorderKU15.Visibility = Ku15CheckBox.IsChecked.GetValueOrDefault() ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                this.HandleLocalError(ex, "while enabling / disabling 15 KU area of program step 5");
            }
        }

        /// <summary>
        /// Same pattern as the 25 handler, for the 35 level.
        /// </summary>
        private void Ku35CheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender.GetType().ToString() == "System.Windows.Controls.Label")
                {
                    // User clicked the label
                    if (!Ku15CheckBox.IsChecked.GetValueOrDefault() && Ku35CheckBox.IsChecked.GetValueOrDefault() &&!Ku25CheckBox.IsChecked.GetValueOrDefault())
                    { // Do not allow the last active area to be turned off
                        return;
                    }
                    else
                    {
                        Ku35CheckBox.IsChecked = Ku35CheckBox.IsChecked.HasValue ? (bool?)!Ku35CheckBox.IsChecked.Value : null;
                    }

                    BorderKU35.Visibility = Ku35CheckBox.IsChecked.GetValueOrDefault() ? Visibility.Visible : Visibility.Collapsed;
                } else 
                { // User clicked the checkbox
                    if (!Ku15CheckBox.IsChecked.GetValueOrDefault() && !Ku35CheckBox.IsChecked.GetValueOrDefault() && !Ku25CheckBox.IsChecked.GetValueOrDefault())
                    { // Do not allow the last active area to be turned off
                        Ku35CheckBox.IsChecked = true;
                    }

                    BorderKU35.Visibility = Ku35CheckBox.IsChecked.GetValueOrDefault() ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                this.HandleLocalError(ex, "while enabling / disabling 35 KU area of program step 5");
            }
        }

        /// <summary>
        /// Turning expert mode on enables and shows the three level check boxes and labels without
        /// changing their checked states. Turning it off returns to the basic layout: only 25
        /// checked, its border visible and the others hidden. Either way the overlay's volume
        /// drop-down is refilled.
        /// </summary>
        private void ExpertModeToggleButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ExpertModeToggleButton.IsChecked.GetValueOrDefault())
                {
                    Ku15CheckBox.IsEnabled = true;
                    Ku35CheckBox.IsEnabled = true;

                    Ku25CheckBox.IsEnabled = true;

                    Ku25CheckBox.Visibility = Visibility.Visible;
                    Ku15CheckBox.Visibility = Visibility.Visible;
                    Ku35CheckBox.Visibility = Visibility.Visible;
                    Ku25Label.Visibility = Visibility.Visible;
                    Ku15Label.Visibility = Visibility.Visible;
                    Ku35Label.Visibility = Visibility.Visible;
                }
                else
                {
                    Ku15CheckBox.IsEnabled = false;
                    Ku35CheckBox.IsEnabled = false;
                    Ku15CheckBox.IsChecked = false;
                    Ku35CheckBox.IsChecked = false;

                    Ku25CheckBox.IsEnabled = false;
                    Ku25CheckBox.IsChecked = true;

                    Ku25CheckBox.Visibility = Visibility.Collapsed;
                    Ku15CheckBox.Visibility = Visibility.Collapsed;
                    Ku35CheckBox.Visibility = Visibility.Collapsed;
                    Ku25Label.Visibility = Visibility.Collapsed;
                    Ku15Label.Visibility = Visibility.Collapsed;
                    Ku35Label.Visibility = Visibility.Collapsed;

                    BorderKU35.Visibility = Visibility.Hidden;
                    BorderKU15.Visibility = Visibility.Hidden;
                    BorderKU25.Visibility = Visibility.Visible;
                }

                MainScreen._overlay._alfStepFiveOverlay.VolumeBox_FillDropDownMenu();
            }
            catch (Exception ex)
            {
                this.HandleLocalError(ex, "while enabling / disabling expert mode in step 5");
            }
        }


        /// <summary>
        /// Applies the chosen count to all elements first, then notifies subscribers. A null
        /// selection makes SetTimeInternal throw, which ends in HandleLocalError and no event.
        /// </summary>
        private void FrequenciesTimeBox_OnDropDownClosed(object sender, EventArgs e)
        {
            try
            {
                string selectedTime = FrequenciesTimeBox.SelectedItem as string;
                SetTimeInternal(selectedTime);
                if (SelectedTimeStringChanged != null)
                {
                    SelectedTimeStringChanged(selectedTime);
                }
            }
            catch (Exception ex)
            {
                this.HandleLocalError(ex, "while handling of frequency change in step 5");
            }
        }

        /// <summary>
        /// Takes the count from the digits 1 to 5 in the text; later checks overwrite earlier ones,
        /// so the highest digit present wins: "3x" gives 3, "15x" gives 5. Text with none of those
        /// digits gives 1, and null throws. The count goes to every element of all six grids, shown
        /// or not.
        /// </summary>
        private void SetTimeInternal(string selectedTime)
        {
            int index = 1;
            if (selectedTime.Contains("1")) index = 1;
            if (selectedTime.Contains("2")) index = 2;
            if (selectedTime.Contains("3")) index = 3;
            if (selectedTime.Contains("4")) index = 4;
            if (selectedTime.Contains("5")) index = 5;

            foreach (AlfComparisonCustomElement customEl in AlfCustomControlGrid15_expanded.Children)
            {
                customEl.State.SetCountTo(index);
            }
            foreach (AlfComparisonCustomElement customEl in AlfCustomControlGrid25_expanded.Children)
            {
                customEl.State.SetCountTo(index);
            }
            foreach (AlfComparisonCustomElement customEl in AlfCustomControlGrid35_expanded.Children)
            {
                customEl.State.SetCountTo(index);
            }

            foreach (AlfComparisonCustomElement customEl in AlfCustomControlGrid15_reduced.Children)
            {
                customEl.State.SetCountTo(index);
            }
            foreach (AlfComparisonCustomElement customEl in AlfCustomControlGrid25_reduced.Children)
            {
                customEl.State.SetCountTo(index);
            }
            foreach (AlfComparisonCustomElement customEl in AlfCustomControlGrid35_reduced.Children)
            {
                customEl.State.SetCountTo(index);
            }
        }

        /// <summary>
        /// This method is for external calls (when a profile is loaded) and handles multiple Exception internally.
        /// </summary>
        /// <param name="selectedTime">e.g. "1x", "2x", "3x", "4x" or "5x".</param>
        public void SetSelectedTimeString(string selectedTime)
        {
            try
            {
                // Selection matches by value, so the text must equal an entry such as "2x". Unlike
                // the drop-down handler no SelectedTimeStringChanged is raised, and errors are
                // only logged, not passed on.
                FrequenciesTimeBox.SelectedItem = selectedTime;
                SetTimeInternal(selectedTime);
            }
            catch (Exception ex)
            {
                ALFLogger.Log(string.Concat("AlfStep4.SetSelectedTimeString error (\"", selectedTime, "\"): "
                    , ex.FullMessage_ForLog()));
            }
        }

        /// <summary>
        /// When the element at elementIndex turns active, every other element of the level's grid
        /// is disabled; when it turns inactive they are all re-enabled. With four elements and
        /// index 1 active, elements 0, 2 and 3 get IsDisabled true. The switch picks the level's
        /// expanded grid.
        /// </summary>
        private void ElementActiveStatusChanged(int elementIndex, Enm_ControlGroup controlGroup)
        {
            try
            {
                Grid controlGrid;

                switch (controlGroup)
                {
                    case Enm_ControlGroup.KU_15:
                        controlGrid = AlfCustomControlGrid15_expanded;
                        break;
                    case Enm_ControlGroup.KU_25:
                        controlGrid = AlfCustomControlGrid25_expanded;
                        break;
                    case Enm_ControlGroup.KU_35:
                        controlGrid = AlfCustomControlGrid35_expanded;
                        break;
                    default:
                        throw new ArgumentException($"Given control group {controlGroup} is invalid.");
                }

                // An index past the children throws and is handled below; a child of another type
                // gives null, and the loop then changes nothing.
                AlfComparisonCustomElement activeElement = controlGrid.Children[elementIndex] as AlfComparisonCustomElement;

                for (var i = 0; i < controlGrid.Children.Count; i++)
                {
                    if (controlGrid.Children[i] is AlfComparisonCustomElement acceItem
                        && i != elementIndex && activeElement != null)
                    {
                        acceItem.IsDisabled = activeElement.IsElementActive;
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleLocalError(ex, "while handling switch of 1 element to status active or back - in step 5");
            }
        }

        /// <summary>
        /// The overlay button is updated first; then the two binaural flags are set as an exclusive
        /// pair, checked meaning alternating and unchecked parallel.
        /// </summary>
        private void PlayPatternToggleButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // copy the state from PlayPattern button to overlay button
                MainScreen._overlay._alfStepFiveOverlay.PlayPatternToggleButtonOverlay.IsChecked = PlayPatternToggleButton.IsChecked;

                if (PlayPatternToggleButton.IsChecked.GetValueOrDefault())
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

        /// <summary>
        /// Collects element texts per level and set, one list of checked elements and one of all
        /// elements. Expanded grids are always read; reduced grids only when the page has two
        /// frequency modes, so otherwise the six reduced lists stay empty. The pattern is returned
        /// as its localized text.
        /// </summary>
        public ResultData_Step5 GetResult()
        {
            string patternMode;

            if (PlayPatternToggleButton.IsChecked.GetValueOrDefault())
            {
                patternMode = AlfStepFiveLanguage.optionAlternating.GetText();
            }
            else
            {
                patternMode = AlfStepFiveLanguage.optionParallel.GetText();
            }

            List<string> lst15_expanded = new List<string>();
            List<string> lst25_expanded = new List<string>();
            List<string> lst35_expanded = new List<string>();

            List<string> lst15_reduced = new List<string>();
            List<string> lst25_reduced = new List<string>();
            List<string> lst35_reduced = new List<string>();

            List<string> lst15_expanded_all = new List<string>();
            List<string> lst25_expanded_all = new List<string>();
            List<string> lst35_expanded_all = new List<string>();

            List<string> lst15_reduced_all = new List<string>();
            List<string> lst25_reduced_all = new List<string>();
            List<string> lst35_reduced_all = new List<string>();

            if (!ALFPage.Instance._hasTwoFrequencyModes)
            {
                foreach (AlfComparisonCustomElement el in AlfCustomControlGrid15_expanded.Children)
                {
                    // IsChecked is nullable; only true counts as selected, null and false do not.
                    if (el.CheckBox.IsChecked == true)
                    {
                        lst15_expanded.Add(el.ElementText);
                    }
                    lst15_expanded_all.Add(el.ElementText);
                }
                foreach (AlfComparisonCustomElement el in AlfCustomControlGrid25_expanded.Children)
                {
                    if (el.CheckBox.IsChecked == true)
                    {
                        lst25_expanded.Add(el.ElementText);
                    }
                    lst25_expanded_all.Add(el.ElementText);
                }
                foreach (AlfComparisonCustomElement el in AlfCustomControlGrid35_expanded.Children)
                {
                    if (el.CheckBox.IsChecked == true)
                    {
                        lst35_expanded.Add(el.ElementText);
                    }
                    lst35_expanded_all.Add(el.ElementText);
                }
            }
            else
            {
                foreach (AlfComparisonCustomElement el in AlfCustomControlGrid15_expanded.Children)
                {
                    if (el.CheckBox.IsChecked == true)
                    {
                        lst15_expanded.Add(el.ElementText);
                    }
                    lst15_expanded_all.Add(el.ElementText);
                }                
                foreach (AlfComparisonCustomElement el in AlfCustomControlGrid25_expanded.Children)
                {
                    if (el.CheckBox.IsChecked == true)
                    {
                        lst25_expanded.Add(el.ElementText);
                    }
                    lst25_expanded_all.Add(el.ElementText);
                }                
                foreach (AlfComparisonCustomElement el in AlfCustomControlGrid35_expanded.Children)
                {
                    if (el.CheckBox.IsChecked == true)
                    {
                        lst35_expanded.Add(el.ElementText);
                    }
                    lst35_expanded_all.Add(el.ElementText);
                }



                foreach (AlfComparisonCustomElement el in AlfCustomControlGrid15_reduced.Children)
                {
                    if (el.CheckBox.IsChecked == true)
                    {
                        lst15_reduced.Add(el.ElementText);
                    }
                    lst15_reduced_all.Add(el.ElementText);
                }                
                foreach (AlfComparisonCustomElement el in AlfCustomControlGrid25_reduced.Children)
                {
                    if (el.CheckBox.IsChecked == true)
                    {
                        lst25_reduced.Add(el.ElementText);
                    }
                    lst25_reduced_all.Add(el.ElementText);
                }              
                foreach (AlfComparisonCustomElement el in AlfCustomControlGrid35_reduced.Children)
                {
                    if (el.CheckBox.IsChecked == true)
                    {
                        lst35_reduced.Add(el.ElementText);
                    }
                    lst35_reduced_all.Add(el.ElementText);
                }
            }

            // Arguments run as: repeat text (null if nothing is selected), pattern text, checked
            // lists expanded 15/25/35, checked reduced 15/25/35, all expanded, then all reduced.
            return new ResultData_Step5((string)FrequenciesTimeBox.SelectedItem, patternMode, new ReadOnlyCollection<string>(lst15_expanded), new ReadOnlyCollection<string>(lst25_expanded), new ReadOnlyCollection<string>(lst35_expanded),
                new ReadOnlyCollection<string>(lst15_reduced), new ReadOnlyCollection<string>(lst25_reduced), new ReadOnlyCollection<string>(lst35_reduced),                
                new ReadOnlyCollection<string>(lst15_expanded_all), new ReadOnlyCollection<string>(lst25_expanded_all), new ReadOnlyCollection<string>(lst35_expanded_all),
                new ReadOnlyCollection<string>(lst15_reduced_all), new ReadOnlyCollection<string>(lst25_reduced_all), new ReadOnlyCollection<string>(lst35_reduced_all));
        }

        /// <summary>
        /// Plain backing field for IsActive; setting it triggers nothing in this page.
        /// </summary>
        private bool _isActive;
        public bool IsActive { get => _isActive; set => _isActive = value; }
    }
}
