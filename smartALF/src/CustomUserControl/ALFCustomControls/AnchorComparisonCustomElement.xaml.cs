using smartALF.Helpers;
using smartALF.Hardware;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static smartALF.CustomUserControl.ALFCustomControls.AlfComparisonCustomElement;
using System.Timers;

namespace smartALF.CustomUserControl.ALFCustomControls
{
    /// <summary>
    /// Interaction logic for AnchorComparisonCustomElement.xaml
    /// </summary>
    public partial class AnchorComparisonCustomElement : UserControl
    {
        #region Instance Data
        /// <summary>
        /// Keyed by AnchorFrequency; Dictionary.Add throws on a duplicate key, so a second
        /// GetFrequencies run for the same instance fails at the Add.
        /// </summary>
        private readonly Dictionary<string, string[]> _comparisonDict = new Dictionary<string, string[]>();

        public readonly string AnchorFrequency;
        public readonly int KU;

        // the item under the following is a clone of the Frequencies demanded from the model but DOES NOT ALWAYS reflect the values in
        // the current instance
        ReadOnlyCollection<string> frequencyList = new ReadOnlyCollection<string>(new List<string>());

        /// <summary>
        /// Default anchors in unsorted order; GetFrequencies replaces this list with the configured
        /// anchors sorted in ascending order.
        /// </summary>
        List<string> anchorList = new List<string>() { "1500", "3000", "750" };

        public readonly AlfComparisonCustomElement.DisablingGroup ElementDisablingGroup;

        public System.Timers.Timer _ui_stepfour_update_timer;
        private Grid _overlayGrid;

        private List<AlfComparisonState> _allAlfComparisonStates = new List<AlfComparisonState>();
        private List<AlfComparisonState> _allComparisonStatesGlobal;

        private Action _getFrequencies;

        #endregion

        #region public Methods
        /// <summary>
        /// Order matters: the reference state must be set before frequencies are loaded, and the
        /// tiles must exist before AdaptAlfComparisonCustomElements wires their events. If
        /// calibration data or settings are not ready yet, the tiles are built later through a
        /// callback, and GetFrequencies wires their events once they are built.
        /// </summary>
        public AnchorComparisonCustomElement(string anchorFrequency,int ku, DisablingGroup elementDisablingGroup, Grid OverlayGrid, List<AlfComparisonState> allStates)
        {
            AnchorFrequency = anchorFrequency;
            KU = ku;
            ElementDisablingGroup = elementDisablingGroup;
            _overlayGrid = OverlayGrid;
            _allComparisonStatesGlobal = allStates;
            InitializeComponent();
            LocalizeStrings();
            SetReferenceElementState();

            _ui_stepfour_update_timer = new System.Timers.Timer();
            // Ticks every 100 ms once PopulateList starts it; each tick forwards to every state of
            // this element.
            _ui_stepfour_update_timer.Interval = 100.0;

            if (Properties.Settings.Default.useHardware)
            {
                if (Calculator.CalibratorPublic.AreCalibrationDataAvailable)
                    GetFrequencies();
                else
                    Calculator.CalibratorPublic.RegisterCallback_CalibrationDataRead(GetFrequencies);
            }
            else
                GetFrequencies();

            ElementDisablingGroup = elementDisablingGroup;

            AdaptReferenceElementText();

            // Registers the reference tile globally so that SetFrequencyRepeats on any anchor
            // element also updates it.
            MainScreen._overlay._alfStepFourOverlay.AllReferenceElements.Add(this.ReferenceElement);
        }

        private void LocalizeStrings()
        {
            LabelFrequency.Content = AlfStepFiveLanguage.buttonFrequency.GetText();
            LabelPlay.Content = AlfStepFiveLanguage.buttonPlay.GetText();
            LabelAdjusted.Content = AlfStepFiveLanguage.buttonAdjusted.GetText();
        }

        private void SetReferenceElementState()
        {
            this.ReferenceElement.State.SetLevelInKU(KU);
            this.ReferenceElement.State.SetAnchorID(this.AnchorFrequency);
            this.ReferenceElement.State.SetCountTo(Properties.Settings.Default.FrequencyRepeats);
            this.ReferenceElement.State.SetFrequencyDuration(Properties.Settings.Default.FrequencyDuration);
        }

        /// <summary>
        /// Runs on a thread-pool thread because this is a System.Timers.Timer, so OnTimerElapsed is
        /// not called on the UI thread.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            foreach(var state in this._allAlfComparisonStates)
            {
                state.OnTimerElapsed();
            }
        }

        // Modifies the item anchorList so that it reflects the anchor frequencies in ascending order
        // Modifies the item comparisonDict so that it lists the frequencies for comparison for the anchor frequency of this element.
        // Depending on the anchor frequency in question, different cases for which frequency lists to ignore need to be considered. This is what
        // the longest if else statement in this code chunk handles.
        public void GetFrequencies()
        {
            try
            {
                if (_getFrequencies == null)
                {
                    // Caches a single delegate instance so that the -= calls below remove exactly
                    // the handler that was added earlier.
                    _getFrequencies = GetFrequencies;
                }

                if (!smartALF.Helpers.Settings.AreAnchorFrequenciesSet)
                {
                    // Waits for the anchor list first, then the frequency list; each event
                    // re-enters this method, which checks both conditions again.
                    smartALF.Helpers.Settings.AnchorFrequenciesSet += _getFrequencies;
                    return;
                }

                if (!smartALF.Helpers.Settings.AreFrequenciesSet)
                {
                    smartALF.Helpers.Settings.FrequenciesSet += _getFrequencies;
                    return;
                }

                if (!this.CheckAccess())
                {
                    // The settings events may fire off the UI thread; the grid is only cleared and
                    // rebuilt on the dispatcher thread.
                    this.Dispatcher.BeginInvoke(new Action(GetFrequencies));
                    return;
                }

                smartALF.Helpers.Settings.AnchorFrequenciesSet -= _getFrequencies;
                smartALF.Helpers.Settings.FrequenciesSet -= _getFrequencies;



                this.AlfComparisonCustomElementsGrid.Children.Clear();
                this.AlfComparisonCustomElementsGrid.ColumnDefinitions.Clear();


                frequencyList = smartALF.Helpers.Settings.Frequencies;
                anchorList = Settings.AnchorFrequencies.ToList();
                anchorList.ForEach(i =>
                {
                    if (!frequencyList.Contains(i))
                    {
                        // Every anchor becomes one of the frequencies, so IndexOf below finds the
                        // anchor for each element.
                        frequencyList = new ReadOnlyCollection<string>(frequencyList.Append(i).ToArray());
                    }
                });

                // The frequencies are numeric strings; int.Parse throws on anything else, and the
                // exception is wrapped below.
                frequencyList = new ReadOnlyCollection<string>(frequencyList.OrderBy(freq => int.Parse(freq)).ToArray());
                anchorList = anchorList.ToArray().OrderBy(freq => int.Parse(freq)).ToList();

                String[] frequencyArray = new String[] { };
                int anchorFrequencyIndex = frequencyList.IndexOf(this.AnchorFrequency);

                String[] comparisonList = new String[] { };

                //Special case first AnchorFrequency
                if (this.AnchorFrequency == anchorList.First())
                {
                    // The frequengyArray is the array of frequencies that the element in question needs.
                    // In the case of the first anchor frequency this consists of all frequencies up to and including the anchor frequency
                    frequencyArray = frequencyList.Take(anchorFrequencyIndex + 1).ToArray();
                    // The comparisonList consists of the two frequencies directly below the anchor frequency
                    comparisonList = frequencyArray.ToList().Skip(frequencyArray.Length - 3).Take(2).ToArray();
                }
                //Special case last AnchorFrequency
                else if (this.AnchorFrequency == anchorList.Last())
                {
                    // The frequengyArray is the array of frequencies that the element in question needs.
                    // In the case of the last anchor frequency this consists of the anchor frequency and all frequencies above
                    frequencyArray = frequencyList.Skip(anchorFrequencyIndex).Take(frequencyList.Count - anchorFrequencyIndex).ToArray();
                    // The comparisonList consists of the two frequencies directly above the anchor frequency
                    comparisonList = frequencyArray.ToList().Skip(1).Take(2).ToArray();
                }
                else
                {
                    // The frequengyArray is the array of frequencies that the element in question needs.
                    // In this case it consists of all frequencies from the previous anchor frequency up to the next anchor frequency
                    int firstFreqIndex = Array.IndexOf(frequencyList.ToArray(), anchorList[Array.IndexOf(anchorList.ToArray(), this.AnchorFrequency) - 1]);
                    // Assumes this anchor has a neighbour on both sides in anchorList; a
                    // single-anchor list takes the first branch.
                    int secondFreqIndex = Array.IndexOf(frequencyList.ToArray(), anchorList[Array.IndexOf(anchorList.ToArray(), this.AnchorFrequency) + 1]);
                    frequencyArray = frequencyList.Skip(firstFreqIndex).Take(secondFreqIndex - firstFreqIndex + 1).ToArray();
                    // The comparisonList consists of the anchor frequency and the two frequencies directly above and below
                    comparisonList = frequencyArray.ToList().Skip(Array.IndexOf(frequencyArray, this.AnchorFrequency) - 2).Take(5).ToArray();
                }

                this._comparisonDict.Add(AnchorFrequency, comparisonList);

                PopulateList(frequencyArray);

                AdaptAlfComparisonCustomElements();

            }
            catch (Exception e)
            {
                throw new Exception($"AnchorComparisonCustomElement.GetFrequencies error (element for {KU} CU): ", e);
            }
        }

        private void PopulateList(String[] list)
        {
            // The second anchor in sorted order, or the only one. Only the element for that anchor
            // at KU 25 flags a tile to pop.
            string popAnchorFrequency = this.anchorList[this.anchorList.Count > 1 ? 1 : 0];
            bool firstElementPopped = false;

            for (int i = 0; i < list.Length; i++)
            {
                string currentElementFrequency = list[i];
                // Int32.Parse throws on a non-numeric entry; the frequencies were already parsed
                // as integers when sorted.
                int currentElementFrequencyInt = Int32.Parse(currentElementFrequency);
                // This if statement ensures that only elements that are supported by the hardware are created and added to the grid when the
                // hardware is used
                if (!Properties.Settings.Default.useHardware || Calculator.IsSupported(KU, currentElementFrequencyInt))
                {
                    AlfComparisonState state = new AlfComparisonState(list[i], KU, this.AnchorFrequency, Properties.Settings.Default.FrequencyDuration, Properties.Settings.Default.FrequencyRepeats);
                    AlfComparisonCustomElement alfComparisonCustomElement;
                    AlfComparisonCustomElementOverlay alfComparisonCustomElementOverlay;

                    // At most one tile per element is flagged: the first tile after the check that
                    // is not the anchor itself.
                    var firstElementPopFlag = !firstElementPopped && KU == 25 && this.AnchorFrequency ==  popAnchorFrequency && currentElementFrequency != this.AnchorFrequency;
                    if (firstElementPopFlag)
                    {
                        firstElementPopped = true;
                    }

                    // Hardware filtering can skip list[0], and then no tile reaches this branch.
                    // Each created tile takes the next column, so skipped frequencies leave no
                    // column.
                    if (i == 0)
                    {
                        alfComparisonCustomElement = new AlfComparisonCustomElement(state, ElementDisablingGroup)
                        {
                            AnchorId = list[i],
                            Margin = new Thickness(50, 0, 50, 0)
                        };

                        alfComparisonCustomElementOverlay = new AlfComparisonCustomElementOverlay(state, firstElementPopFlag)
                        {
                            AnchorId = list[i]
                        };
                    }
                    else
                    {
                        // This if else statement alters the Margin of elements with relation to one another so that the anchor frequency element
                        // is always spaced correctly
                        if (this._allAlfComparisonStates.Count > 0)
                        {
                            // A tile directly after the anchor tile at position 0 gets a left
                            // margin of 50 as well, so spacing around the hidden anchor stays
                            // even.
                            if (i == 1 && this._allAlfComparisonStates[this._allAlfComparisonStates.Count - 1].Frequency == this.AnchorFrequency)
                            {
                                alfComparisonCustomElement = new AlfComparisonCustomElement(state,ElementDisablingGroup)
                                {
                                    AnchorId = list[i],
                                    Margin = new Thickness(50, 0, 50, 0)
                                };
                            }
                            else
                            {
                                alfComparisonCustomElement = new AlfComparisonCustomElement(state,  ElementDisablingGroup)
                                {
                                    AnchorId = list[i],
                                    Margin = new Thickness(0, 0, 50, 0)
                                };
                            }
                        }
                        else
                        {
                            alfComparisonCustomElement = new AlfComparisonCustomElement(state,  ElementDisablingGroup)
                            {
                                AnchorId = list[i],
                                Margin = new Thickness(50, 0, 50, 0)
                            };
                        }

                        alfComparisonCustomElementOverlay = new AlfComparisonCustomElementOverlay(state,firstElementPopFlag)
                        {
                            AnchorId = list[i]
                        };
                    }


                    this._allAlfComparisonStates.Add(state);
                    // States are added to both the local and the shared list; nothing here removes
                    // them from the shared list when the grid is rebuilt.
                    this._allComparisonStatesGlobal.Add(state);

                    this.AlfComparisonCustomElementsGrid.Children.Add(alfComparisonCustomElement);
                    this.AlfComparisonCustomElementsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
                    Grid.SetColumn(alfComparisonCustomElement, this.AlfComparisonCustomElementsGrid.ColumnDefinitions.Count - 1);

                    this._overlayGrid.Children.Add(alfComparisonCustomElementOverlay);
                }
            }

            // Each call adds another Elapsed subscription, so a rebuild makes every tick run the
            // loop once more.
            this._ui_stepfour_update_timer.Elapsed += Timer_Elapsed;
            this._ui_stepfour_update_timer.Start();
        }

        private void AdaptReferenceElementText()
        {
            // Parsed with the invariant culture, so a decimal point is read the same way in every
            // locale. Example: "1500" is shown as "1.5 kHz" and "750" as "750 Hz".
            double freq = Double.Parse(this.AnchorFrequency, System.Globalization.CultureInfo.InvariantCulture);
            if (freq >= 1000)
                this.ReferenceElement.State.SetElementText($"{(freq / 1000).ToString(System.Globalization.CultureInfo.InvariantCulture)} kHz");
            else
                this.ReferenceElement.State.SetElementText($"{this.AnchorFrequency} Hz");
        }

        private void AdaptAlfComparisonCustomElements()
        {
            var children = this.AlfComparisonCustomElementsGrid.Children;
            for (int i = 0; i < children.Count; i++)
            {

                if (children[i] is AlfComparisonCustomElement customElement)
                {                    
                    customElement.SoundPlayed += SoundPlayedHandler;

                    customElement.ResetReference += ResetReferenceHandler;

                    customElement.State.SetIsDisabled(false);

                    // The anchor's own tile is hidden but keeps its column, so the tiles on either
                    // side stay in place; the reference element plays that tone.
                    if (customElement.AnchorId == AnchorFrequency)
                    {
                        customElement.Visibility = Visibility.Hidden;
                        customElement.State.SetIsReferenceElement(true);
                        customElement.State.SetIsDisabled(true);
                    }

                }
            }

            // Walks the shared overlay grid, so the overlays of every anchor element are reset
            // here, not just this one's.
            var overlayChidren = (MainScreen._overlay._alfStepFourOverlay.ComparisonOverlayContentControl.Content as Grid)?.Children;

            if(overlayChidren != null && overlayChidren.Count > 0)
            {
                for (int i = 0; i < overlayChidren.Count; i++)
                {

                    if (overlayChidren[i] is AlfComparisonCustomElementOverlay customElement)
                    {
                        
                        customElement.State.SetIsDisabled(false);

                        if (customElement.State.Frequency == customElement.State.AnchorFrequency)
                        {
                            customElement.Visibility = Visibility.Hidden;
                            customElement.State.SetIsReferenceElement(true);
                            customElement.State.SetIsDisabled(true);
                        }


                    }
                }
            }
        }

        // For collapsing the first comparison element in the anchor frequency list, the 5th element is actually needed in the element.
        // Limitation in the array does not allow for this to work without hardcoding, and a change will be needed to accomodate this if the
        // Range of Frequencies changes or Frequency Intervals change
        public void CollapseOneElement()
        {
            var children = this.AlfComparisonCustomElementsGrid.Children;
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i] is AlfComparisonCustomElement customElement)
                {
                    // Index 5 is a child index in the grid, not a frequency; it depends on which
                    // tiles the hardware filter left out.
                    if (i == 5)
                    {
                        customElement.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        private void ResetReferenceHandler(AlfComparisonCustomElement currentElement, EventArgs e)
        {
            this.ReferenceElement.State.SetCounter(0);
            this.ReferenceElement.State.SetProgressBarValue(0);
            // Stops only the reference element's timer; the counter and progress bar are reset so
            // the next comparison starts from zero.
            this.ReferenceElement._ui_update_timer.Stop();
        }

        // This is the event handler function for when the play button is pressed on the Alfcommselement
        // It first checks if the state of the element is still the ready to play state in case of a fast closed loop click input.
        // It then runs the playclick method on referencecomparison element from the perspective of the command elementa
        // Then it checks whether the state is ready to play and runs the playclick method in the perspective of the command element
        private async void SoundPlayedHandler(AlfComparisonCustomElement currentElement, EventArgs e)
        {
            var ct = currentElement.RunToken;

            // Checked again after each await because a second click can cancel the run while a
            // tone is still playing.
            if (ct.IsCancellationRequested)
                return;

            // The pause button being visible is taken as the sign that playback is still active.
            // The reference tone plays first, then the comparison tone.
            if (currentElement.PauseButton.Visibility == Visibility.Visible)
                await ReferenceElement.playClick(AnchorFrequency, false, ReferenceElement.State, ct);
            
            if (ct.IsCancellationRequested)
                return;

            if (currentElement.PauseButton.Visibility == Visibility.Visible)
                await currentElement.playClick(null, false, currentElement.State, ct);

            if (ct.IsCancellationRequested)
                return;

            // Reached only once playback is no longer active; both counters restart and the
            // external display is set back to blue.
            if (currentElement.PauseButton.Visibility != Visibility.Visible)
            {
                ReferenceElement.State.SetCounter(0);
                currentElement.State.SetCounter(0);
                await ALFPage.Instance._signalRClient.SetAllBlue();
            }
        }

        public void SetFrequencyRepeats(int frequencyRepeats)
        {
            this.ReferenceElement.State.SetCountTo(frequencyRepeats);
            foreach (var element in this.AlfComparisonCustomElementsGrid.Children)
            {
                // The hidden anchor tile keeps its own count; the reference element gets the new
                // value instead.
                if (element is AlfComparisonCustomElement child && child.AnchorId != this.AnchorFrequency)
                    child.State.SetCountTo(frequencyRepeats);
            }

            foreach (ReferenceAlfComparisonCustomElement child in MainScreen._overlay._alfStepFourOverlay.AllReferenceElements)
            {
                child.State.SetCountTo(frequencyRepeats);
            }
        }
        #endregion
    }
}
