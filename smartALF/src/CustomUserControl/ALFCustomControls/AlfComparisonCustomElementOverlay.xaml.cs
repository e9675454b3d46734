/*
 * A WPF overlay control that mirrors one AlfComparisonState. It copies the state's values into its
 * own dependency properties and child controls, first in SyncStateToUI during construction and
 * then in State_PropertyChanged whenever the state reports a change. Its Start and Pause buttons
 * do not play sound themselves: they send frequencies through the page's SignalR client, find the
 * AlfComparisonCustomElement that shares this state in the step-four or step-five grids of
 * ALFPage.Instance, and forward the play or pause call to it. While an element is playing,
 * EnableDisable_AllOtherElements swaps the Start and Pause buttons and locks the volume, anchor,
 * pattern and frequency-jump controls on the MainScreen overlays. When playing stops, it unlocks
 * them according to the element's first or last position. A timer handler advances the yellow
 * progress bar in 100 ms steps and, once the bar is full, resets it and raises ElementIsActive.
 */
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System;
using System.Linq;
using System.Windows.Controls;
using smartALF.Helpers;

namespace smartALF.CustomUserControl.ALFCustomControls
{
    /// <summary>
    /// Interaction logic for AlfComparisonCustomElementOverlay.xaml
    /// </summary>
    public partial class AlfComparisonCustomElementOverlay
    {
        // Dependency property for is element active
        public static readonly DependencyProperty IsElementActiveProperty = DependencyProperty.Register(
                                                 "IsElementActive", typeof(bool), typeof(AlfComparisonCustomElementOverlay), new PropertyMetadata(default(bool)));

        /// <summary>
        /// Set from the state's IsElementActive change notification, and cleared to false by the
        /// timer handler when a run's progress bar fills.
        /// </summary>
        public bool IsElementActive
        {
            get => (bool) GetValue(IsElementActiveProperty);
            set => SetValue(IsElementActiveProperty, value);
        }

        // Dependency property for being shown
        public static readonly DependencyProperty IsShownProperty = DependencyProperty.Register(
            "IsShown", typeof(Visibility), typeof(AlfComparisonCustomElementOverlay),
            new PropertyMetadata(Visibility.Collapsed, OnIsShownChanged));

        /// <summary>
        /// Mirror of the control's own Visibility: writing IsShown triggers OnIsShownChanged, which
        /// copies the value to Visibility. The default is Collapsed, and the constructor sets it
        /// from its shown argument.
        /// </summary>
        public Visibility IsShown
        {
            get => (Visibility)GetValue(IsShownProperty);
            set => SetValue(IsShownProperty, value);
        }

        /// <summary>
        /// Change callback registered in IsShownProperty's metadata. WPF calls it only when the
        /// effective value really changes. For example, constructing with shown false assigns
        /// Collapsed, which is already the default, so this callback does not run and Visibility
        /// keeps whatever value it already had.
        /// </summary>
        private static void OnIsShownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The pattern match both tests and casts; for any other DependencyObject the change is
            // ignored.
            if (d is AlfComparisonCustomElementOverlay alfComparisonCustomElement)
            {
                alfComparisonCustomElement.Visibility = (Visibility)e.NewValue;
            }
        }

        // Dependency propertys of AlfComparisonCustomElementOverlay
        public static readonly DependencyProperty IsDisabledProperty = DependencyProperty.Register(
            "IsDisabled", typeof(bool), typeof(AlfComparisonCustomElementOverlay),
            new PropertyMetadata(false));
        /// <summary>
        /// Set from the state at construction and on every IsDisabled change. The reference-element
        /// layout reads _state.IsDisabled directly rather than this property.
        /// </summary>
        public bool IsDisabled
        {
            get => (bool)GetValue(IsDisabledProperty);
            set => SetValue(IsDisabledProperty, value);
        }

        public static readonly DependencyProperty ElementTextProperty = DependencyProperty.Register(
            "ElementText", typeof(string), typeof(AlfComparisonCustomElementOverlay),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// Copied from the state at construction and on ElementText changes; starts as an empty
        /// string.
        /// </summary>
        public string ElementText
        {
            get => (string)GetValue(ElementTextProperty);
            set => SetValue(ElementTextProperty, value);
        }
        public static readonly DependencyProperty AnchorIdProperty = DependencyProperty.Register(
            "AnchorId", typeof(string), typeof(AlfComparisonCustomElementOverlay),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// Written only from AnchorId change notifications; SyncStateToUI does not copy it, so it
        /// stays at its empty default until the state reports a change.
        /// </summary>
        public string AnchorId
        {
            get => (string)GetValue(AnchorIdProperty);
            set => SetValue(AnchorIdProperty, value);
        }

        public static readonly DependencyProperty IsReferenceElementProperty = DependencyProperty.Register(
            "IsReferenceElement", typeof(bool), typeof(AlfComparisonCustomElementOverlay),
            new PropertyMetadata(false));
        /// <summary>
        /// Written only from IsReferenceElement change notifications. Layout decisions in this
        /// class read _state.IsReferenceElement instead of this property.
        /// </summary>
        public bool IsReferenceElement
        {
            get => (bool)GetValue(IsReferenceElementProperty);
            set => SetValue(IsReferenceElementProperty, value);
        }

        public static readonly DependencyProperty PlayLoopProperty = DependencyProperty.Register(
            "PlayLoop", typeof(bool), typeof(AlfComparisonCustomElementOverlay),
            new PropertyMetadata(false));
        /// <summary>
        /// Copied from the state. It decides whether the step-four or step-five overlay controls
        /// are locked, while EnableDisable_AllOtherElements reads State.PlayLoop itself.
        /// </summary>
        public bool PlayLoop
        {
            get => (bool)GetValue(PlayLoopProperty);
            set => SetValue(PlayLoopProperty, value);
        }

        /// <summary>
        /// The default comes from the const DefaultFrequencyTime declared further down. Because it
        /// is a compile-time constant, its position relative to this static initializer does not
        /// matter.
        /// </summary>
        public static readonly DependencyProperty FrequencyDurationProperty = DependencyProperty.Register(
            "FrequencyDuration", typeof(double), typeof(AlfComparisonCustomElementOverlay),
            new PropertyMetadata(DefaultFrequencyTime));
        /// <summary>
        /// Read by the timer handler as the run length in seconds. Each 100 ms tick adds 100 /
        /// (FrequencyDuration * 10) to the bar, so 1.0 gives steps of 10 and 2.0 gives steps of 5,
        /// and the bar fills after FrequencyDuration seconds.
        /// </summary>
        public double FrequencyDuration
        {
            get => (double)GetValue(FrequencyDurationProperty);
            set => SetValue(FrequencyDurationProperty, value);
        }

        public static readonly DependencyProperty LevelInKUProperty = DependencyProperty.Register(
            "LevelInKU", typeof(int), typeof(AlfComparisonCustomElementOverlay),
            new PropertyMetadata(25));

        /// <summary>
        /// Defaults to 25 and is updated only on LevelInKU change notifications. The constructor
        /// separately requires the state's level to lie between 0 and 54.
        /// </summary>
        public int LevelInKU
        {
            get => (int)GetValue(LevelInKUProperty);
            set => SetValue(LevelInKUProperty, value);
        }

        public static readonly DependencyProperty ProgressBarValueProperty = DependencyProperty.Register(
            "ProgressBarValue", typeof(double), typeof(AlfComparisonCustomElementOverlay),
            new PropertyMetadata(0.0));
        /// <summary>
        /// Mirror of the state's ProgressBarValue. The timer handler moves
        /// CustomYellowProgressBar.Value directly and does not go through this property.
        /// </summary>
        public double ProgressBarValue
        {
            get => (double)GetValue(ProgressBarValueProperty);
            set => SetValue(ProgressBarValueProperty, value);
        }
        /// <summary>
        /// A System.Timers.Timer, so Elapsed fires on a thread-pool thread; the handler therefore
        /// marshals all of its work through the Dispatcher. The handler stops the timer itself once
        /// the bar is full.
        /// </summary>
        private Timer _ui_update_timer;
        /// <summary>
        /// Serves both as the FrequencyDuration default and as the timer's initial interval in
        /// milliseconds, which the constructor immediately replaces with 100.
        /// </summary>
        private const double DefaultFrequencyTime = 1.0;

        public int counter;
        /// <summary>
        /// Event signature with a strongly typed sender, used by SoundPlayed so subscribers receive
        /// the overlay without casting.
        /// </summary>
        public delegate void AlfComparisonCustomElementOverlay_EventHandler(AlfComparisonCustomElementOverlay sender, EventArgs e);

        /// <summary>
        /// The state this overlay mirrors. It is fixed at construction and also serves as the key
        /// when the grids are searched for the element that actually plays or pauses.
        /// </summary>
        private readonly AlfComparisonState _state;
        public AlfComparisonState State => _state;

        #region public methods

        /// <summary>
        /// Validates the state before building the visual tree: the state must be non-null, its
        /// LevelInKU must lie between 0 and 54, and its Frequency must be non-empty. Any failure,
        /// including one from InitializeComponent or the initial sync, is logged and rethrown
        /// wrapped in a plain Exception, so callers see the original error only as InnerException.
        /// </summary>
        public AlfComparisonCustomElementOverlay(AlfComparisonState state, bool shown)
        {
            try
            {
                _state = state ?? throw new ArgumentNullException(nameof(state));

                // Both bounds are inclusive: 0 and 54 pass, while -1 and 55 throw.
                if (_state.LevelInKU < 0 || _state.LevelInKU > 54)
                    throw new ArgumentException(
                        $"Given level-in-CU ({_state.LevelInKU}) is outside of possible range 0 ... 54 CU.");
                if (string.IsNullOrEmpty(_state.Frequency)) throw new ArgumentNullException("element text");

                // Named children such as StartButton, PauseButton, CheckBox and
                // CustomYellowProgressBar exist only after this call, so the subscription, IsShown
                // and SyncStateToUI must come after it.
                InitializeComponent();

                // From here on, every change the state reports is routed to State_PropertyChanged.
                _state.PropertyChanged += State_PropertyChanged;

                // With shown false this assigns the default Collapsed, which raises no change
                // callback; see OnIsShownChanged.
                IsShown = shown ? Visibility.Visible : Visibility.Collapsed;

                SyncStateToUI();

                // The constructor argument is an interval in milliseconds. The next line replaces
                // it with 100 ms, the tick length the progress arithmetic in
                // UI_Update_Timer_Elapsed assumes. The timer is not started here.
                _ui_update_timer = new Timer(DefaultFrequencyTime);
                _ui_update_timer.Interval = 100;
                _ui_update_timer.Elapsed += UI_Update_Timer_Elapsed;
            }
            catch (Exception innerException)
            {
                string message = "AlfComparisonCustomElement.Constructor error: ";
                ALFLogger.Log(message + innerException.FullMessage_ForLog());
                // The new exception's message holds only the prefix; the details travel in
                // InnerException and in the log entry written above.
                throw new Exception(message, innerException);
            }
        }

        /// <summary>
        /// Copies the values that determine the initial look from the state, then applies the
        /// reference or non-reference layout. Dispatcher.Invoke runs the delegate synchronously,
        /// inline when already on the UI thread as in the constructor. LevelInKU, AnchorId,
        /// IsElementActive, the IsReferenceElement property and ProgressBarValue are not copied
        /// here; they keep their defaults until the state reports a change to them.
        /// </summary>
        private void SyncStateToUI()
        {
            this.Dispatcher.Invoke(() =>
            {
                this.ElementText = this._state.ElementText;
                this.IsDisabled = this._state.IsDisabled;
                this.PlayLoop = this._state.PlayLoop;
                this.FrequencyDuration = this._state.FrequencyDuration;
                this.AlfCustomButtonElement.IsAdjusted = this._state.IsAdjusted;
                this.AlfCustomButtonElement.IsReference = this._state.IsReferenceElement;

                // Reads the state directly, so its result does not depend on the assignments
                // above. It fixes the visibility of the buttons, the checkbox and the progress bar
                // for the current reference status.
                UpdateLayoutAccordingToReferenceStatus();
            });
        }

        /// <summary>
        /// Maps each state property name to the matching dependency property or child control;
        /// property names not listed are ignored. Any exception is logged and swallowed here, so it
        /// never propagates back to the code that raised the state's PropertyChanged.
        /// </summary>
        private void State_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(AlfComparisonState.IsDisabled))
                {
                    // A reference element's yellow bar is hidden on every IsDisabled change,
                    // whether the state becomes disabled or enabled. The layout method is not
                    // called here, so the bar stays hidden until a ProgressBarVisibility or
                    // IsReferenceElement change shows it again.
                    if (this._state.IsReferenceElement)
                    {
                        // hide yellow progress bar if is reference, progress bar can only lbe set when disabling state
                        this.CustomYellowProgressBar.Visibility = Visibility.Hidden;
                    }
                    this.IsDisabled = this._state.IsDisabled;
                }
                else if (e.PropertyName == nameof(AlfComparisonState.IsReferenceElement))
                {
                    this.IsReferenceElement = this._state.IsReferenceElement;
                    this.AlfCustomButtonElement.IsReference = this._state.IsReferenceElement;
                    // Re-running the layout makes Start, Pause, CheckBox and the progress bar
                    // follow the new role.
                    UpdateLayoutAccordingToReferenceStatus();
                }
                else if (e.PropertyName == nameof(AlfComparisonState.FrequencyDuration))
                {
                    this.FrequencyDuration = this._state.FrequencyDuration;
                }
                else if (e.PropertyName == nameof(AlfComparisonState.IsAdjusted))
                {
                    this.AlfCustomButtonElement.IsAdjusted = this._state.IsAdjusted;
                    // Keeps the CheckBox in step when IsAdjusted changes from code rather than
                    // from a click on it.
                    this.CheckBox.IsChecked = this._state.IsAdjusted;
                }
                else if (e.PropertyName == nameof(AlfComparisonState.LevelInKU)) this.LevelInKU = this._state.LevelInKU;
                else if (e.PropertyName == nameof(AlfComparisonState.PlayLoop)) this.PlayLoop = this._state.PlayLoop;
                else if (e.PropertyName == nameof(AlfComparisonState.AnchorId)) this.AnchorId = this._state.AnchorId;
                else if (e.PropertyName == nameof(AlfComparisonState.ElementText))
                    this.ElementText = this._state.ElementText;
                else if (e.PropertyName == nameof(AlfComparisonState.IsElementActive))
                    this.IsElementActive = this._state.IsElementActive;
                else if (e.PropertyName == nameof(AlfComparisonState.IsPlaying))
                {
                    // One of Start and Pause is shown and the other hidden.
                    // EnableDisable_AllOtherElements then receives false while the element is
                    // playing, which switches to the Pause button and locks the overlay controls,
                    // and true when it stops.
                    this.StartButton.Visibility = this._state.IsPlaying ? Visibility.Hidden : Visibility.Visible;
                    this.PauseButton.Visibility = this._state.IsPlaying ? Visibility.Visible : Visibility.Hidden;
                    EnableDisable_AllOtherElements(!_state.IsPlaying);
                }
                else if (e.PropertyName == nameof(AlfComparisonState.ProgressBarValue))
                    this.ProgressBarValue = this._state.ProgressBarValue;
                else if (e.PropertyName == nameof(AlfComparisonState.ProgressBarVisibility))
                {
                    // Hidden rather than Collapsed keeps the bar's layout space, so neighbouring
                    // controls do not shift when it appears or disappears.
                    if (this._state.ProgressBarVisibility)
                    {
                        this.CustomYellowProgressBar.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.CustomYellowProgressBar.Visibility = Visibility.Hidden;
                    }
                }
                else if (e.PropertyName == nameof(AlfComparisonState.IsActive))
                {
                    this.AlfCustomButtonElement.IsActive = this._state.IsActive;
                }
            }
            catch (Exception e_1)
            {
                ALFLogger.Log("AlfComparisonCustomElement.OnPropertyChanged error: " + e_1.FullMessage_ForLog());
            }
        }

        /// <summary>
        /// Raised from UI_Update_Timer_Elapsed with EventArgs.Empty after a run completes and
        /// IsElementActive has been reset to false.
        /// </summary>
        public event EventHandler ElementIsActive;
        public event AlfComparisonCustomElementOverlay_EventHandler SoundPlayed;

        /// <summary>
        /// Forwards a sound-played notification to SoundPlayed subscribers, bracketed by the lock
        /// logic. PauseButton.IsVisible is read separately before and after the invocation, so a
        /// subscriber that changes the Pause button's visibility changes which branch runs
        /// afterwards. For example, if it is visible before and hidden after, the controls are
        /// first locked and then unlocked again.
        /// </summary>
        public void OnSoundPlayed(AlfComparisonCustomElementOverlay sender, EventArgs e)
        {
            try
            {
                // IsVisible is the rendered visibility: it is also false when an ancestor is
                // hidden or the control is not in a shown visual tree, and this code counts that
                // as not playing.
                if (PauseButton.IsVisible == true) EnableDisable_AllOtherElements(false);
                if (SoundPlayed != null) SoundPlayed.Invoke(sender, e);
                if (PauseButton.IsVisible == false) EnableDisable_AllOtherElements(true);
            }
            catch (Exception e_1)
            {
                ALFLogger.Log("AlfComparisonCustomElement.OnSoundPlayed error: " + e_1.FullMessage_ForLog());
            }
        }

        /// <summary>
        /// Returns true when the Pause button is rendered visible, which this control treats as
        /// playing, and applies the matching lock: playing locks the other controls, not playing
        /// unlocks them. On an exception it logs and returns false, the same value as not playing.
        /// </summary>
        public bool OnStartStopPlaying()
        {
            try
            {
                var result = PauseButton.IsVisible;
                var enableDisable = !result;
                EnableDisable_AllOtherElements(enableDisable);
                return result;
            }
            catch (Exception e)
            {
                ALFLogger.Log("AlfComparisonCustomElement.OnStartStopPlaying error: " + e.FullMessage_ForLog());
                return false;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Sets the visibility of Start, Pause, the CheckBox and the bar, plus the button element's
        /// flags, from _state alone. A reference element never shows Start, Pause or the CheckBox.
        /// Its bar follows IsDisabled: disabled hides the bar and disables the button element,
        /// enabled shows the bar and re-enables the button element. A non-reference element returns
        /// to the idle look, with Start visible and both Pause and the bar hidden.
        /// </summary>
        private void UpdateLayoutAccordingToReferenceStatus()
        {
            // reference element does not have start/pause button or part of the RecordFinalStep test
            if (_state.IsReferenceElement)
            {
                this.StartButton.Visibility = Visibility.Hidden;
                this.PauseButton.Visibility = Visibility.Hidden;
                this.AlfCustomButtonElement.IsReference = true;
                this.CheckBox.Visibility = Visibility.Hidden;

                // only disable reference element
                if (_state.IsDisabled)
                {
                    this.AlfCustomButtonElement.IsDisabled = true;
                    this.CustomYellowProgressBar.Visibility = Visibility.Hidden;
                }

                else
                {
                    // enable reference element
                    this.AlfCustomButtonElement.IsReference = true;
                    this.AlfCustomButtonElement.IsDisabled = false;
                    this.CustomYellowProgressBar.Visibility = Visibility.Visible;
                }
            }
            // restore basic state for non-reference elements
            else
            {
                this.StartButton.Visibility = Visibility.Visible;
                this.PauseButton.Visibility = Visibility.Hidden;
                this.CustomYellowProgressBar.Visibility = Visibility.Hidden;
                this.AlfCustomButtonElement.IsReference = false;
                // The adjusted mark is taken from the state, so it always matches the stored
                // adjusted value.
                this.AlfCustomButtonElement.IsAdjusted = this._state.IsAdjusted;
            }
        }

        /// <summary>
        /// Writes the checkbox value into the state, then recomputes three page-wide flags from
        /// every state in ALFPage.Instance._allComparisonStates, not just this one. The first flag
        /// is whether any element is adjusted, which chooses the HasData level. The second is
        /// whether any adjusted element is in loop mode, which shows the step-four check mark. The
        /// third is whether any adjusted element is not in loop mode, which shows the step-five
        /// check mark.
        /// </summary>
        private void CheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked is a nullable bool, and comparing it with true maps both false and the
                // indeterminate null to not adjusted. This must come before the checks below,
                // which read IsAdjusted back from the states.
                this._state.SetAdjusted(CheckBox.IsChecked == true);

                if (ALFPage.Instance._allComparisonStates.Any(state => state.IsAdjusted)) HasDataObserver.Set_HasData_Basic_and_FrequencyDependent();
                else HasDataObserver.Set_HasData_Basic();

                // The two marks are independent: with one adjusted loop element and one adjusted
                // non-loop element, both are visible. Unchecking the only adjusted loop element
                // hides StepFourCheck without touching StepFiveCheck.
                if (ALFPage.Instance._allComparisonStates.Any(state => state.IsAdjusted && state.PlayLoop) == true) ALFPage.Instance.ProgressBar.StepFourCheck.Visibility = Visibility.Visible;
                else ALFPage.Instance.ProgressBar.StepFourCheck.Visibility = Visibility.Hidden;

                if (ALFPage.Instance._allComparisonStates.Any(state => state.IsAdjusted && state.PlayLoop == false) == true) ALFPage.Instance.ProgressBar.StepFiveCheck.Visibility = Visibility.Visible;
                else ALFPage.Instance.ProgressBar.StepFiveCheck.Visibility = Visibility.Hidden;
            }
            catch (Exception exc)
            {
                SmartAlfExtensions.HandleLocalError(this, exc, "while handling click on checkbox of single-frequency element", false);
            }
        }

        /// <summary>
        /// Preview mouse-button handler. Tunnelling Preview events arrive before the button's own
        /// Click, so the state is already marked as not paused when StartButton_OnClick runs, and
        /// that handler sets the same value again.
        /// </summary>
        private void Preview_StartButton_OnClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _state.SetIsPause(false);

            ALFLogger.Log("AlfCustomComparisonElement.Preview_StartButton_OnClick");
        }

        /// <summary>
        /// An async void event handler: every exception is caught here, since one escaping an async
        /// void method would be rethrown on the dispatcher. It sends the frequencies to the SignalR
        /// client first and only then locates and starts the playing element, so both sends have
        /// completed before StartPlaying is called.
        /// </summary>
        private async void StartButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                _state.SetIsPause(false);

                ALFLogger.Log("AlfCustomComparisonElement.StartButton_OnClick");

                // Loop mode sends two frequencies, the anchor and this element's Frequency, on the
                // selected ear's channels.
                if (_state.PlayLoop)
                {
                    // play anchor frequency and comparison frequency
                    if(ALFPage.Instance._alfStepThree.earSelectionState.SelectedSide.GetValueOrDefault() == smartALF.Hardware.Enm_Side.Left)
                    {
                        // The sends are awaited one after the other, anchor first. A failure in
                        // either skips StartPlaying and goes to the catch below.
                        await ALFPage.Instance._signalRClient.SendFrequency("anchor_left", _state.AnchorFrequency);
                        await ALFPage.Instance._signalRClient.SendFrequency("freq2_left", _state.Frequency);
                    }
                    else
                    {
                        await ALFPage.Instance._signalRClient.SendFrequency("anchor_right", _state.AnchorFrequency);
                        await ALFPage.Instance._signalRClient.SendFrequency("freq2_right", _state.Frequency);
                    }
                } else
                {
                    // Outside loop mode no separate anchor is used: this element's own Frequency
                    // is sent as the anchor for both ears, right first.
                    await ALFPage.Instance._signalRClient.SendFrequency("anchor_right", _state.Frequency);
                    await ALFPage.Instance._signalRClient.SendFrequency("anchor_left", _state.Frequency);
                }

                await StartPlaying();

            }
            catch (Exception e_1)
            {
                ALFLogger.Log("AlfComparisonCustomElement.StartButton_OnClick error: " + e_1.FullMessage_ForLog());
                // The error is both logged above and passed to the shared local error handler,
                // whose task is awaited.
                await SmartAlfExtensions.HandleLocalError(this, e_1, "while starting to play sound at single frequency", false);
            }
        }

        /// <summary>
        /// Finds the AlfComparisonCustomElement whose State equals this overlay's state and starts
        /// it with BeginNewRun followed by an awaited playClick(null, true, _state). An empty
        /// AnchorFrequency means the element lives in one of the step-five grids, chosen by
        /// ExpandedModeToggleButton and LevelInKU. Otherwise it lives in the step-four list for
        /// LevelInKU, inside the anchor element with the same AnchorFrequency. Only levels 15, 25
        /// and 35 are searched: any other level the constructor accepts plays nothing, and finding
        /// no match likewise plays nothing without an error.
        /// </summary>
        private async System.Threading.Tasks.Task StartPlaying()
        { 
            // A null AnchorFrequency does not equal the empty string and therefore takes the
            // anchor branch below.
            if (_state.AnchorFrequency == "")
            {
                if (ALFPage.Instance.ExpandedModeToggleButton.IsChecked == true) // if Expanded mode is checked
                {
                    if (_state.LevelInKU == 15)
                    {
                        // The typed foreach casts every child, so a child of another type in the
                        // grid throws InvalidCastException, which reaches StartButton_OnClick's
                        // catch.
                        foreach (AlfComparisonCustomElement item in ALFPage.Instance._alfStepFive.AlfCustomControlGrid15_expanded.Children)
                        {
                            if (item.State == _state)
                            {
                                // The new run begins before playClick is awaited, and the break
                                // then stops the search at the first matching element.
                                item.BeginNewRun();
                                await item.playClick(null, true, _state);
                                break;
                            }
                        }
                    }
                    if (_state.LevelInKU == 25)
                    {
                        foreach (AlfComparisonCustomElement item in ALFPage.Instance._alfStepFive.AlfCustomControlGrid25_expanded.Children)
                        {
                            if (item.State == _state)
                            {
                                item.BeginNewRun();
                                await item.playClick(null, true, _state);
                                break;
                            }
                        }
                    }
                    if (_state.LevelInKU == 35)
                    {
                        foreach (AlfComparisonCustomElement item in ALFPage.Instance._alfStepFive.AlfCustomControlGrid35_expanded.Children)
                        {
                            if (item.State == _state)
                            {
                                item.BeginNewRun();
                                await item.playClick(null, true, _state);
                                break;
                            }
                        }
                    }
                }
                else  // if Expanded mode not checked
                {
                    if (_state.LevelInKU == 15)
                    {
                        foreach (AlfComparisonCustomElement item in ALFPage.Instance._alfStepFive.AlfCustomControlGrid15_reduced.Children)
                        {
                            if (item.State == _state)
                            {
                                item.BeginNewRun();
                                await item.playClick(null, true, _state);
                                break;
                            }
                        }
                    }
                    if (_state.LevelInKU == 25)
                    {
                        foreach (AlfComparisonCustomElement item in ALFPage.Instance._alfStepFive.AlfCustomControlGrid25_reduced.Children)
                        {
                            if (item.State == _state)
                            {
                                item.BeginNewRun();
                                await item.playClick(null, true, _state);
                                break;
                            }
                        }
                    }
                    if (_state.LevelInKU == 35)
                    {
                        foreach (AlfComparisonCustomElement item in ALFPage.Instance._alfStepFive.AlfCustomControlGrid35_reduced.Children)
                        {
                            if (item.State == _state)
                            {
                                item.BeginNewRun();
                                await item.playClick(null, true, _state);
                                break;
                            }
                        }
                    }
                }
            }
            else 
            {
                if (_state.LevelInKU == 15)
                {
                    // This break leaves only the inner grid loop. The outer loop keeps checking
                    // the remaining anchor elements, so every anchor with the same AnchorFrequency
                    // is searched.
                    foreach (AnchorComparisonCustomElement anchor_element in ALFPage.Instance._alfStepFour.Ku15ElementList.Children)
                    {
                        if (anchor_element.AnchorFrequency == _state.AnchorFrequency)
                        {
                            foreach (AlfComparisonCustomElement item in anchor_element.AlfComparisonCustomElementsGrid.Children)
                            {
                                if (item.State == _state)
                                {
                                    item.BeginNewRun();
                                    await item.playClick(null, true, _state);
                                    break;
                                }
                            }
                        }
                    }
                }
                if (_state.LevelInKU == 25)
                {
                    foreach (AnchorComparisonCustomElement anchor_element in ALFPage.Instance._alfStepFour.Ku25ElementList.Children)
                    {
                        if (anchor_element.AnchorFrequency == _state.AnchorFrequency)
                        {
                            foreach (AlfComparisonCustomElement item in anchor_element.AlfComparisonCustomElementsGrid.Children)
                            {
                                if (item.State == _state)
                                {
                                    item.BeginNewRun();
                                    await item.playClick(null, true, _state);
                                    break;
                                }
                            }
                        }
                    }
                }
                if (_state.LevelInKU == 35)
                {
                    foreach (AnchorComparisonCustomElement anchor_element in ALFPage.Instance._alfStepFour.Ku35ElementList.Children)
                    {
                        if (anchor_element.AnchorFrequency == _state.AnchorFrequency)
                        {
                            foreach (AlfComparisonCustomElement item in anchor_element.AlfComparisonCustomElementsGrid.Children)
                            {
                                if (item.State == _state)
                                {
                                    item.BeginNewRun();
                                    await item.playClick(null, true, _state);
                                    break;
                                }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Marks the state as paused before the button's own Click handler runs, because tunnelling
        /// Preview events come first.
        /// </summary>
        private void Preview_PauseButton_OnClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _state.SetIsPause(true);

            ALFLogger.Log("AlfCustomComparisonElement.Preview_PauseButton_OnClick");
        }

        /// <summary>
        /// Mirrors StartPlaying's search with the branches in the opposite order. A non-empty
        /// AnchorFrequency, null included, selects the step-four anchor lists; an empty one selects
        /// the step-five grids chosen by ExpandedModeToggleButton. The matching element's
        /// PauseButtonClick does the actual pausing; levels other than 15, 25 and 35 find nothing.
        /// </summary>
        private void PauseButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (State.AnchorFrequency != "")
            {
                if (_state.LevelInKU == 15)
                {
                    foreach (AnchorComparisonCustomElement anchor_element in ALFPage.Instance._alfStepFour.Ku15ElementList.Children)
                    {
                        if (anchor_element.AnchorFrequency == _state.AnchorFrequency)
                        {
                            foreach (AlfComparisonCustomElement item in anchor_element.AlfComparisonCustomElementsGrid.Children)
                            {
                                if (item.State == _state)
                                {
                                    // Nothing is awaited here, and SetIsPause(true) has already
                                    // run in the Preview handler.
                                    item.PauseButtonClick();
                                    break;
                                }
                            }
                        }
                    }
                }
                if (_state.LevelInKU == 25)
                {
                    foreach (AnchorComparisonCustomElement anchor_element in ALFPage.Instance._alfStepFour.Ku25ElementList.Children)
                    {
                        if (anchor_element.AnchorFrequency == _state.AnchorFrequency)
                        {
                            foreach (AlfComparisonCustomElement item in anchor_element.AlfComparisonCustomElementsGrid.Children)
                            {
                                if (item.State == _state)
                                {
                                    item.PauseButtonClick();
                                    break;
                                }
                            }
                        }
                    }
                }
                if (_state.LevelInKU == 35)
                {
                    foreach (AnchorComparisonCustomElement anchor_element in ALFPage.Instance._alfStepFour.Ku35ElementList.Children)
                    {
                        if (anchor_element.AnchorFrequency == _state.AnchorFrequency)
                        {
                            foreach (AlfComparisonCustomElement item in anchor_element.AlfComparisonCustomElementsGrid.Children)
                            {
                                if (item.State == _state)
                                {
                                    item.PauseButtonClick();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The expanded toggle must select the same grid family the element was started
                // from, or the search finds no match and nothing is paused.
                if (ALFPage.Instance.ExpandedModeToggleButton.IsChecked == true) // if Expanded mode is checked
                {
                    if (_state.LevelInKU == 15)
                    {
                        foreach (AlfComparisonCustomElement item in ALFPage.Instance._alfStepFive.AlfCustomControlGrid15_expanded.Children)
                        {
                            if (item.State == _state)
                            {
                                item.PauseButtonClick();
                                break;
                            }
                        }
                    }
                    if (_state.LevelInKU == 25)
                    {
                        foreach (AlfComparisonCustomElement item in ALFPage.Instance._alfStepFive.AlfCustomControlGrid25_expanded.Children)
                        {
                            if (item.State == _state)
                            {
                                item.PauseButtonClick();
                                break;
                            }
                        }
                    }
                    if (_state.LevelInKU == 35)
                    {
                        foreach (AlfComparisonCustomElement item in ALFPage.Instance._alfStepFive.AlfCustomControlGrid35_expanded.Children)
                        {
                            if (item.State == _state)
                            {
                                item.PauseButtonClick();
                                break;
                            }
                        }
                    }
                }
                else  // if Expanded mode not checked
                {
                    if (_state.LevelInKU == 15)
                    {
                        foreach (AlfComparisonCustomElement item in ALFPage.Instance._alfStepFive.AlfCustomControlGrid15_reduced.Children)
                        {
                            if (item.State == _state)
                            {
                                item.PauseButtonClick();
                                break;
                            }
                        }
                    }
                    if (_state.LevelInKU == 25)
                    {
                        foreach (AlfComparisonCustomElement item in ALFPage.Instance._alfStepFive.AlfCustomControlGrid25_reduced.Children)
                        {
                            if (item.State == _state)
                            {
                                item.PauseButtonClick();
                                break;
                            }
                        }
                    }
                    if (_state.LevelInKU == 35)
                    {
                        foreach (AlfComparisonCustomElement item in ALFPage.Instance._alfStepFive.AlfCustomControlGrid35_reduced.Children)
                        {
                            if (item.State == _state)
                            {
                                item.PauseButtonClick();
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does all of its work inside Dispatcher.Invoke, since it runs on a thread-pool thread.
        /// Each tick adds 100 / (FrequencyDuration * 10) to the bar until the value reaches 100.
        /// With FrequencyDuration 1.0 that is 10 per tick, so ten ticks fill the bar and the
        /// eleventh tick ends the run instead of adding. With 2.0, twenty increments of 5 reach
        /// exactly 100 and the twenty-first tick ends it.
        /// </summary>
        private void UI_Update_Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    if (this.CustomYellowProgressBar.Value < 100)
                        this.CustomYellowProgressBar.Value += 100 /
                                                             (FrequencyDuration * 10);
                    else
                    {
                        // The bar is reset to 0 so the next run starts empty. A reference element
                        // keeps its bar visible, while other elements hide it.
                        this.CustomYellowProgressBar.Value = 0;
                        if (_state.IsReferenceElement == false)
                        {
                            this.CustomYellowProgressBar.Visibility = Visibility.Hidden;
                        }

                        this.AlfCustomButtonElement.IsActive = false;
                        // Stopping here makes each run one-shot; the timer stays stopped until it
                        // is started again.
                        _ui_update_timer.Stop();
                        IsElementActive = false;
                        // Raised last, after IsElementActive is already false, so handlers see the
                        // element as inactive; they run on the UI thread inside the Dispatcher
                        // call.
                        ElementIsActive?.Invoke(this, EventArgs.Empty);
                    }
                }));
            }
            catch (Exception e_1)
            {
                ALFLogger.Log(
                    "ALFComparisonCustomElement.UI_Update_Timer_Elapsed error" + Environment.NewLine +
                    "   (method sets progress bar and other UI elements during playing):" + Environment.NewLine +
                    "   " + e_1.FullMessage_ForLog());
            }
        }

        /// <summary>
        /// Gives the idle look: Pause collapsed and disabled, Start visible and enabled, and the
        /// anchor-frequency, volume and play-pattern controls on the step-four and step-five
        /// overlays unlocked. Collapsed, unlike the Hidden used elsewhere, also removes Pause from
        /// the layout. Either way its IsVisible becomes false, which OnSoundPlayed and
        /// OnStartStopPlaying read as not playing.
        /// </summary>
        private void EnableStartButton()
        {
            this.PauseButton.Visibility = Visibility.Collapsed;
            this.PauseButton.IsEnabled = false;
            MainScreen._overlay._alfStepFourOverlay.AnchorFrequencyComboBox.IsEnabled = true;
            MainScreen._overlay._alfStepFourOverlay.VolumeComboBox.IsEnabled = true;
            MainScreen._overlay._alfStepFiveOverlay.VolumeComboBox.IsEnabled = true;
            MainScreen._overlay._alfStepFiveOverlay.PlayPatternToggleButtonOverlay.IsEnabled = true;
            this.StartButton.Visibility = Visibility.Visible; this.StartButton.IsEnabled = true;
        }
        /// <summary>
        /// Gives the playing look, the exact inverse of EnableStartButton: Start collapsed and
        /// disabled, the shared overlay controls locked, and Pause visible and enabled so
        /// PauseButton.IsVisible can read true.
        /// </summary>
        private void EnablePauseButton()
        {
            this.StartButton.Visibility = Visibility.Collapsed;
            this.StartButton.IsEnabled = false;
            MainScreen._overlay._alfStepFourOverlay.AnchorFrequencyComboBox.IsEnabled = false;
            MainScreen._overlay._alfStepFourOverlay.VolumeComboBox.IsEnabled = false;
            MainScreen._overlay._alfStepFiveOverlay.VolumeComboBox.IsEnabled = false;
            MainScreen._overlay._alfStepFiveOverlay.PlayPatternToggleButtonOverlay.IsEnabled = false;
            this.PauseButton.Visibility = Visibility.Visible; this.PauseButton.IsEnabled = true;
        }
        /// <summary>
        /// Uses the step-four overlay's jump buttons in loop mode and the step-five overlay's
        /// otherwise. Disabling switches to the Pause button and turns both jump buttons off.
        /// Enabling switches to Start and sets the jump buttons from the element's position: the
        /// first element disables back, the last disables forward, and any other enables both. An
        /// element that is both first and last takes the IsFirst branch, so back is off but forward
        /// stays on.
        /// </summary>
        private void EnableDisable_AllOtherElements(bool shallEnable)
        {
            if (State.PlayLoop)
            {
                if (shallEnable)
                {
                    EnableStartButton();
                    if (State.IsFirst)
                    {
                        MainScreen._overlay._alfStepFourOverlay.FrequencyJumpBack.IsEnabled = false;
                        MainScreen._overlay._alfStepFourOverlay.FrequencyJumpForward.IsEnabled = true;
                    } else if (State.IsLast)
                    {
                        MainScreen._overlay._alfStepFourOverlay.FrequencyJumpBack.IsEnabled = true;
                        MainScreen._overlay._alfStepFourOverlay.FrequencyJumpForward.IsEnabled = false;
                    } else
                    {
                        MainScreen._overlay._alfStepFourOverlay.FrequencyJumpBack.IsEnabled = true;
                        MainScreen._overlay._alfStepFourOverlay.FrequencyJumpForward.IsEnabled = true;
                    }
                } else
                {
                    EnablePauseButton();
                    MainScreen._overlay._alfStepFourOverlay.FrequencyJumpBack.IsEnabled = false;
                    MainScreen._overlay._alfStepFourOverlay.FrequencyJumpForward.IsEnabled = false;
                }
            } else {
                if (shallEnable)
                {
                    EnableStartButton();
                    if (State.IsFirst)
                    {
                        MainScreen._overlay._alfStepFiveOverlay.FrequencyJumpBackStepFive.IsEnabled = false;
                        MainScreen._overlay._alfStepFiveOverlay.FrequencyJumpForwardStepFive.IsEnabled = true;
                    } else if (State.IsLast)
                    {
                        MainScreen._overlay._alfStepFiveOverlay.FrequencyJumpBackStepFive.IsEnabled = true;
                        MainScreen._overlay._alfStepFiveOverlay.FrequencyJumpForwardStepFive.IsEnabled = false;
                    } else
                    {
                        MainScreen._overlay._alfStepFiveOverlay.FrequencyJumpBackStepFive.IsEnabled = true;
                        MainScreen._overlay._alfStepFiveOverlay.FrequencyJumpForwardStepFive.IsEnabled = true;
                    }
                } else
                {
                    EnablePauseButton();
                    MainScreen._overlay._alfStepFiveOverlay.FrequencyJumpBackStepFive.IsEnabled = false;
                    MainScreen._overlay._alfStepFiveOverlay.FrequencyJumpForwardStepFive.IsEnabled = false;
                }
            }
        }
        #endregion
    }
}
