/*
 * Shows one comparison element of a WPF page, keeps an AlfComparisonState and the control's own
 * dependency properties and child controls in step, and plays narrow-band noise through Player (or
 * only waits for the same time when hardware is off) while colouring tiles through the page's
 * SignalR client. Every state setter raises PropertyChanged, and State_PropertyChanged turns each
 * named property into UI changes, so code changes the state and the view follows. Start swaps in a
 * fresh CancellationTokenSource and calls playClick. Pause cancels that token, stops the devices
 * and resets the state. A 100 ms timer advances the progress bar. The nested DisablingGroup
 * disables every other member while one member plays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Timers;
using smartALF.Hardware;
using smartALF.Helpers;

namespace smartALF.CustomUserControl.ALFCustomControls
{
    public partial class AlfComparisonCustomElement : UserControl
    {
        #region State
        /// <summary>
        /// Elapsed fires on a thread-pool thread, so the handler marshals to the Dispatcher. A new
        /// instance replaces this one whenever the frequency duration changes. playClick starts it,
        /// and it is stopped by pause or once the progress bar passes 100.
        /// </summary>
        public System.Timers.Timer _ui_update_timer;

        /// <summary>
        /// Also the default of the FrequencyDuration dependency property. Passed to the Timer
        /// constructor, whose argument is milliseconds, it is at once superseded by Interval = 100.
        /// </summary>
        private const double DefaultFrequencyTime = 1.0; // default frequency time in seconds;

        /// <summary>
        /// May be null: the constructor and OnSoundPlayed check for that before using it.
        /// </summary>
        public readonly DisablingGroup MyDisablingGroup;

        // NEW: shared state object
        private readonly AlfComparisonState _state;

        // NEW: gives playClick a "final" cancellation token for the current “run”
        private CancellationTokenSource _runCts;

        // NEW: convenient accessor
        public AlfComparisonState State => _state;

        // NEW: convenient shared run token (never null)
        public System.Threading.CancellationToken RunToken => _runCts?.Token ?? System.Threading.CancellationToken.None;

        /// <summary>
        /// Cancellation ends the wait early instead of throwing. Callers therefore check
        /// ct.IsCancellationRequested after the await rather than catching. An already-cancelled
        /// token returns at once.
        /// </summary>
        private static async Task DelayCancelable(int milliseconds, CancellationToken cancellationToken)
        {
            try
            {
                await Task.Delay(milliseconds, cancellationToken);
            }
            catch (TaskCanceledException)
            {
            }
        }

        /// <summary>
        /// Colour strings sent to the SignalR client: the play code sends green for the tile that
        /// is currently sounding and blue to return it to idle.
        /// </summary>
        private string blue = "#7996B8";
        private string green = "#3FAF66";

        #endregion State


        // Code API
        public AlfComparisonCustomElement(AlfComparisonState state, DisablingGroup disablingGroup)
        {
            // Checks run in this order: state present, level range, frequency text. Any failure is
            // logged and rethrown wrapped in a plain Exception, with the original as inner
            // exception.
            try
            {
                _state = state ?? throw new ArgumentNullException(nameof(state));

                // The range is inclusive on both ends: 0 and 54 pass, -1 and 55 throw.
                if (_state.LevelInKU < 0 || _state.LevelInKU > 54)
                {
                    throw new ArgumentException($"Given level-in-CU ({_state.LevelInKU}) is outside of possible range 0 ... 54 CU.");
                }

                // Frequency is the string sent to the SignalR client when Start is pressed outside
                // loop mode, so it must have content.
                if (string.IsNullOrEmpty(_state.Frequency))
                {
                    throw new ArgumentNullException("element text");
                }

                MyDisablingGroup = disablingGroup;
                // Add ignores an element that is already a member, so registering twice has no
                // effect.
                MyDisablingGroup?.Add(this);

                // Must come before SyncStateToUI, which touches named children such as
                // AlfCustomButtonElement and StartButton.
                InitializeComponent();

                // Subscribing first matters: SyncStateToUI calls
                // UpdateLayoutAccordingToReferenceStatus, which sets progress-bar visibility on
                // the state, and that change has to come back through State_PropertyChanged to
                // show or hide CustomYellowProgressBar.
                _state.PropertyChanged += State_PropertyChanged;
                SyncStateToUI();
                DataContext = _state;

                _ui_update_timer = new System.Timers.Timer(DefaultFrequencyTime);
                _ui_update_timer.Interval = 100;
                _ui_update_timer.Elapsed += UI_Update_Timer_Elapsed;

                // When the FrequencyDuration setting changes, the new duration is pushed into the
                // state and the progress timer is rebuilt with the same 100 ms interval and
                // handler.
                Properties.Settings.Default.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Properties.Settings.Default.FrequencyDuration))
                    {
                        _state.SetFrequencyDuration(Properties.Settings.Default.FrequencyDuration);
                        _ui_update_timer = new System.Timers.Timer(Properties.Settings.Default.FrequencyDuration);
                        _ui_update_timer.Interval = 100;
                        _ui_update_timer.Elapsed += UI_Update_Timer_Elapsed;
                    }
                };
            }
            catch (Exception ex)
            {
                // Logged here as well as rethrown, so the failure is recorded even if the caller
                // swallows it.
                var message = "AlfComparisonCustomElement.Constructor error: ";
                ALFLogger.Log(message + ex.FullMessage_ForLog());
                throw new Exception(message, ex);
            }
        }

        #region Properties

        /// <summary>
        /// In this file it is set by State_PropertyChanged and cleared when pause runs or the
        /// progress bar completes.
        /// </summary>
        public bool IsElementActive
        {
            get => (bool)GetValue(IsElementActiveProperty);
            set => SetValue(IsElementActiveProperty, value);
        }
        public static readonly System.Windows.DependencyProperty IsElementActiveProperty =
           System.Windows.DependencyProperty.Register(nameof(IsElementActive), typeof(bool), typeof(AlfComparisonCustomElement), new System.Windows.PropertyMetadata(false));

        /// <summary>
        /// Mirrors _state.IsDisabled. The visible disabled state is the DisabledOverlay, which
        /// State_PropertyChanged toggles at the same time.
        /// </summary>
        public bool IsDisabled
        {
            get => (bool)GetValue(IsDisabledProperty);
            set => SetValue(IsDisabledProperty, value);
        }

        public static readonly System.Windows.DependencyProperty IsDisabledProperty =
            System.Windows.DependencyProperty.Register(nameof(IsDisabled), typeof(bool), typeof(AlfComparisonCustomElement), new System.Windows.PropertyMetadata(false));

        public string ElementText
        {
            get => (string)GetValue(ElementTextProperty);
            set => SetValue(ElementTextProperty, value);
        }

        public static readonly System.Windows.DependencyProperty ElementTextProperty =
            System.Windows.DependencyProperty.Register(nameof(ElementText), typeof(string), typeof(AlfComparisonCustomElement), new System.Windows.PropertyMetadata(string.Empty));

        /// <summary>
        /// Copied from _state.ProgressBarValue, which the timer handler raises in steps from 0
        /// toward 100.
        /// </summary>
        public double ProgressBarValue
        {
            get => (double)GetValue(ProgressBarValueProperty);
            set => SetValue(ProgressBarValueProperty, value);
        }

        public static readonly System.Windows.DependencyProperty ProgressBarValueProperty =
            System.Windows.DependencyProperty.Register(nameof(ProgressBarValue), typeof(double), typeof(AlfComparisonCustomElement), new System.Windows.PropertyMetadata(0.0));

        public string AnchorId
        {
            get => (string)GetValue(AnchorIdProperty);
            set => SetValue(AnchorIdProperty, value);
        }

        public static readonly System.Windows.DependencyProperty AnchorIdProperty =
            System.Windows.DependencyProperty.Register(nameof(AnchorId), typeof(string), typeof(AlfComparisonCustomElement), new System.Windows.PropertyMetadata(string.Empty));

        public bool IsReferenceElement
        {
            get => (bool)GetValue(IsReferenceElementProperty);
            set => SetValue(IsReferenceElementProperty, value);
        }

        public static readonly System.Windows.DependencyProperty IsReferenceElementProperty =
            System.Windows.DependencyProperty.Register(nameof(IsReferenceElement), typeof(bool), typeof(AlfComparisonCustomElement), new System.Windows.PropertyMetadata(false));

        /// <summary>
        /// Chooses between the two branches of playClick, so the branch follows this control's
        /// value (copied from its own state), not the value of the state passed to playClick.
        /// </summary>
        public bool PlayLoop
        {
            get => (bool)GetValue(PlayLoopProperty);
            set => SetValue(PlayLoopProperty, value);
        }

        public static readonly System.Windows.DependencyProperty PlayLoopProperty =
            System.Windows.DependencyProperty.Register(nameof(PlayLoop), typeof(bool), typeof(AlfComparisonCustomElement), new System.Windows.PropertyMetadata(false));

        /// <summary>
        /// In seconds. The timer handler divides by it to size each progress step, and playClick
        /// uses the state's copy to compute the sound length.
        /// </summary>
        public double FrequencyDuration
        {
            get => (double)GetValue(FrequencyDurationProperty);
            set => SetValue(FrequencyDurationProperty, value);
        }

        public static readonly System.Windows.DependencyProperty FrequencyDurationProperty =
            System.Windows.DependencyProperty.Register(nameof(FrequencyDuration), typeof(double), typeof(AlfComparisonCustomElement), new System.Windows.PropertyMetadata(DefaultFrequencyTime));

        /// <summary>
        /// SyncStateToUI does not copy this, so in this code it changes from 25 only when the state
        /// raises a LevelInKU change.
        /// </summary>
        public int LevelInKU
        {
            get => (int)GetValue(LevelInKUProperty);
            set => SetValue(LevelInKUProperty, value);
        }

        public static readonly System.Windows.DependencyProperty LevelInKUProperty =
            System.Windows.DependencyProperty.Register(nameof(LevelInKU), typeof(int), typeof(AlfComparisonCustomElement), new System.Windows.PropertyMetadata(25));


        #endregion Properties
        #region Events
        /// <summary>
        /// Raised after pause and when the progress bar completes, after IsElementActive has been
        /// set to false.
        /// </summary>
        public event System.EventHandler ElementIsActive;
        /// <summary>
        /// Raised from OnSoundPlayed with the sender it was given, not necessarily this control.
        /// </summary>
        public event AlfComparisonCustomElement_EventHandler SoundPlayed;
        /// <summary>
        /// Raised only on pause in loop mode. It is invoked without a null check, but the
        /// surrounding catch logs a missing subscriber.
        /// </summary>
        public event AlfComparisonCustomElement_EventHandler ResetReference;

        /// <summary>
        /// Each property name is checked by its own if, so one event triggers at most one branch.
        /// Exceptions are logged and not rethrown, so a failing UI update does not break the code
        /// that changed the state.
        /// </summary>
        private void State_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(AlfComparisonState.IsDisabled))
                {
                    // A reference element's yellow bar is tied to its enabled state: hidden while
                    // disabled, shown otherwise.
                    if (_state.IsReferenceElement == true)
                    {
                        CustomYellowProgressBar.Visibility = _state.IsDisabled ? Visibility.Hidden : Visibility.Visible;
                    }
                    DisabledOverlay.Visibility = _state.IsDisabled ? Visibility.Visible : Visibility.Hidden;
                    IsDisabled = _state.IsDisabled;     // keep dependency property in sync. 
                }

                // Changing reference status re-runs the layout. That layout sets progress-bar
                // visibility on the state, which re-enters this handler under
                // ProgressBarVisibility.
                if (e.PropertyName == nameof(AlfComparisonState.IsReferenceElement))
                {
                    IsReferenceElement = _state.IsReferenceElement;
                    AlfCustomButtonElement.IsReference = _state.IsReferenceElement;
                    UpdateLayoutAccordingToReferenceStatus();
                }

                if (e.PropertyName == nameof(AlfComparisonState.FrequencyDuration))
                {
                    FrequencyDuration = _state.FrequencyDuration;

                    // The timer is rebuilt so the new duration takes effect the same way as in the
                    // constructor's settings handler.
                    _ui_update_timer = new System.Timers.Timer(_state.FrequencyDuration);
                    _ui_update_timer.Interval = 100;
                    _ui_update_timer.Elapsed += UI_Update_Timer_Elapsed;
                }

                if (e.PropertyName == nameof(AlfComparisonState.IsAdjusted))
                {
                    AlfCustomButtonElement.IsAdjusted = _state.IsAdjusted;
                    CheckBox.IsChecked = _state.IsAdjusted;
                }

                if (e.PropertyName == nameof(AlfComparisonState.LevelInKU))
                {
                    LevelInKU = _state.LevelInKU;
                }

                if (e.PropertyName == nameof(AlfComparisonState.PlayLoop))
                {
                    PlayLoop = _state.PlayLoop;
                }

                if (e.PropertyName == nameof(AlfComparisonState.AnchorId))
                {
                    AnchorId = _state.AnchorId;
                }

                if (e.PropertyName == nameof(AlfComparisonState.ElementText))
                {
                    ElementText = _state.ElementText;
                }

                if (e.PropertyName == nameof(AlfComparisonState.IsElementActive))
                {
                    IsElementActive = _state.IsElementActive;
                }

                // Entering play shows Pause and disables every other group member. Leaving play
                // shows Start and enables them again. EnableDisable_AllOtherElements also swaps
                // this control's own buttons.
                if (e.PropertyName == nameof(AlfComparisonState.IsPlaying))
                {
                    PauseButton.Visibility = _state.IsPlaying ? Visibility.Visible : Visibility.Hidden;
                    StartButton.Visibility = _state.IsPlaying ? Visibility.Hidden : Visibility.Visible;
                    MyDisablingGroup.EnableDisable_AllOtherElements(this, !_state.IsPlaying);
                }

                if (e.PropertyName == nameof(AlfComparisonState.ProgressBarValue))
                {
                    ProgressBarValue = _state.ProgressBarValue;
                }

                // Also set directly by the IsDisabled branch for reference elements; whichever
                // change arrives last wins.
                if (e.PropertyName == nameof(AlfComparisonState.ProgressBarVisibility))
                {
                    if (_state.ProgressBarVisibility == true)
                    {
                        CustomYellowProgressBar.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        CustomYellowProgressBar.Visibility = Visibility.Hidden;
                    }
                }

                if (e.PropertyName == nameof(AlfComparisonState.IsActive))
                {
                    AlfCustomButtonElement.IsActive = _state.IsActive;
                }
            }
            catch (Exception ex)
            {
                ALFLogger.Log("AlfComparisonCustomElement.OnPropertyChanged error: " + ex.FullMessage_ForLog());
            }
        }

        private void SyncStateToUI()
        {
            // Invoke runs synchronously on the UI thread, so the dependency properties and
            // children are set before the constructor goes on to assign the DataContext.
            this.Dispatcher.Invoke(() =>
            {
                ElementText = _state.ElementText;
                IsDisabled = _state.IsDisabled;
                PlayLoop = _state.PlayLoop;
                FrequencyDuration = _state.FrequencyDuration;

                AlfCustomButtonElement.IsAdjusted = _state.IsAdjusted;
                AlfCustomButtonElement.IsReference = _state.IsReferenceElement;

                UpdateLayoutAccordingToReferenceStatus();
            });
        }

        /// <summary>
        /// Keeps other group members disabled while this control is still playing (Pause visible)
        /// before notifying subscribers. Visibility is read again after SoundPlayed, because a
        /// subscriber may have ended play; only then are the others re-enabled.
        /// </summary>
        public void OnSoundPlayed(AlfComparisonCustomElement sender, System.EventArgs e)
        {
            try
            {
                bool hasGroup = this.MyDisablingGroup != null;

                if (hasGroup && PauseButton.Visibility == Visibility.Visible)
                {
                    this.MyDisablingGroup.EnableDisable_AllOtherElements(this, false);
                }

                if (SoundPlayed != null)
                { SoundPlayed(sender, e); }

                if (hasGroup && PauseButton.Visibility != Visibility.Visible)
                {
                    this.MyDisablingGroup.EnableDisable_AllOtherElements(this, true);
                }
            }
            catch (Exception ex)
            {
                ALFLogger.Log("AlfComparisonCustomElement.OnSoundPlayed error: " + ex.FullMessage_ForLog());
            }
        }
        #endregion Events
        #region Private Methods
        /// <summary>
        /// A reference element gets no Start, Pause or checkbox, and shows its progress bar unless
        /// disabled. A normal element shows Start, hides the bar, and its button's adjusted look
        /// follows the checkbox.
        /// </summary>
        private void UpdateLayoutAccordingToReferenceStatus()
        {
            if (_state.IsReferenceElement == true)
            {
                StartButton.Visibility = Visibility.Hidden;
                PauseButton.Visibility = Visibility.Hidden;
                AlfCustomButtonElement.IsReference = true;
                CheckBox.Visibility = Visibility.Hidden;

                if (_state.IsDisabled == true)
                {
                    AlfCustomButtonElement.IsDisabled = true;
                    // Hiding the bar goes through the state so State_PropertyChanged applies it,
                    // rather than setting the control directly.
                    _state.SetProgressBarVisibility(false);
                }
                else
                {
                    AlfCustomButtonElement.IsReference = true;
                    _state.SetProgressBarVisibility(true);
                }
            }
            else
            {
                StartButton.Visibility = Visibility.Visible;
                PauseButton.Visibility = Visibility.Hidden;
                _state.SetProgressBarVisibility(false);
                AlfCustomButtonElement.IsReference = false;
                // Reads the checkbox rather than _state.IsAdjusted. The two match after
                // CheckBox_OnClick or an IsAdjusted change.
                AlfCustomButtonElement.IsAdjusted = CheckBox.IsChecked == true;
            }
        }

        /// <summary>
        /// After storing the flag, every state on the page is re-evaluated, so the step marks
        /// reflect all elements, not just this one. Example: A adjusted in loop mode and B not
        /// adjusted gives step four visible and step five hidden.
        /// </summary>
        private void CheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                _state.SetAdjusted(CheckBox.IsChecked == true);

                // Custom check box
                if (ALFPage.Instance._allComparisonStates.Any(state => state.IsAdjusted))
                {
                    // With no adjusted state left, the data level drops back to basic only.
                    HasDataObserver.Set_HasData_Basic_and_FrequencyDependent();
                }
                else
                {
                    HasDataObserver.Set_HasData_Basic();
                }

                if (ALFPage.Instance._allComparisonStates.Any(state => state.IsAdjusted && state.PlayLoop))
                {
                    ALFPage.Instance.ProgressBar.StepFourCheck.Visibility = Visibility.Visible;
                }
                else
                {
                    ALFPage.Instance.ProgressBar.StepFourCheck.Visibility = Visibility.Hidden;
                }

                if (ALFPage.Instance._allComparisonStates.Any(state => state.IsAdjusted && !state.PlayLoop))
                {
                    ALFPage.Instance.ProgressBar.StepFiveCheck.Visibility = Visibility.Visible;
                }
                else
                {
                    ALFPage.Instance.ProgressBar.StepFiveCheck.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                // Errors go to the local error handler rather than to the click.
                this.HandleLocalError(ex, "while handling click on checkbox of single-frequency element");
            }
        }
        #endregion

        #region Play buttons
        /// <summary>
        /// The preview mouse event fires before Click, so the pause flag is cleared before the
        /// start logic runs.
        /// </summary>
        private void Preview_StartButton_OnClick(object sender, MouseButtonEventArgs e)
        {
            _state.SetIsPause(false);    // Without tis change, it could happen in LoopPlay that another PauseButton-press is needed before playsound is ready.                                
            ALFLogger.Log("AlfCustomComparisonElement.Preview_StartButton_OnClick");
        }
        private async void StartButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears the pause flag set by the preview pause handler, so checks of IsPaused
                // inside playClick let playback proceed.
                _state.SetIsPause(false);    // Without this change, it could happen in LoopPlay that another PauseButton-press is needed before playsound is ready.                                

                // Begin a new run token (so a later pause/cancel can stop cleanly)
                var oldCts = Interlocked.Exchange(ref _runCts, new CancellationTokenSource());
                // Cancelling the previous source makes any playClick still holding its token stop
                // at its next cancellation check.
                oldCts?.Cancel();

                ALFLogger.Log("AlfCustomComparisonElement.StartButton_OnClick");

                // Loop mode sends the anchor and the compared frequency to the tiles of the ear
                // chosen in step three. Otherwise the element's frequency is sent to both anchor
                // tiles.
                if (_state.PlayLoop)
                {
                    if (ALFPage.Instance._alfStepThree.earSelectionState.SelectedSide == Enm_Side.Left)
                    {
                        await ALFPage.Instance._signalRClient.SendFrequency("anchor_left", _state.AnchorFrequency);
                        await ALFPage.Instance._signalRClient.SendFrequency("freq2_left", _state.Frequency);
                    }
                    else
                    {
                        await ALFPage.Instance._signalRClient.SendFrequency("anchor_right", _state.AnchorFrequency);
                        await ALFPage.Instance._signalRClient.SendFrequency("freq2_right", _state.Frequency);
                    }
                }
                else
                {
                    await ALFPage.Instance._signalRClient.SendFrequency("anchor_right", _state.Frequency);
                    await ALFPage.Instance._signalRClient.SendFrequency("anchor_left", _state.Frequency);
                }

                // A null frequency makes playClick parse AnchorId. startFromAnchor true means that
                // in loop mode the call only colours tiles and raises SoundPlayed, without playing
                // or advancing the counter itself.
                await this.playClick(null, true, _state);
            }
            catch (Exception ex)
            {
                ALFLogger.Log("AlfComparisonCustomElement.StartButton_OnClick error: " + ex.FullMessage_ForLog());
                await this.HandleLocalError(ex, "while starting to play sound at single frequency");
            }
        }
        /// <summary>
        /// The same token swap as Start, for callers that drive playClick themselves and rely on
        /// RunToken.
        /// </summary>
        public void BeginNewRun()
        {
            var oldCts = Interlocked.Exchange(ref _runCts, new CancellationTokenSource());
            oldCts?.Cancel();
        }
        /// <summary>
        /// Outside loop mode one call plays every repetition up to CountTo. In loop mode each call
        /// does a single step, and a call made after the counter reaches CountTo resets it. Errors
        /// are logged and passed to the local error handler, not thrown to the caller.
        /// </summary>
        public async Task playClick(string frequency, bool startFromAnchor, AlfComparisonState state, CancellationToken cancellationToken = default)
        {
            try
            {
                //Highlight rectangle for selfperformance screen element with currently played frequency

                if (!state.IsActualReferenceElement && state.counter == 0)
                {
                    if (state.PlayLoop)
                    {
                        MainScreen._overlay._alfStepFourOverlay.SetCurrentElement(state);
                    }
                    else
                    {
                        MainScreen._overlay._alfStepFiveOverlay.SetCurrentStepFiveElement(state);
                    }
                }

                string mode = startFromAnchor ? " (starting from anchor)" : null;
                ALFLogger.Log($"AlfComparisonCustomElement.playClick: ENTER for {frequency} Hz{mode}");

                // While the lock is held the call returns without changing counters or colours.
                if (PlayLock.IsLocked == true)
                {
                    ALFLogger.Log($"AlfComparisonCustomElement.playClick: EXIT - Playlock is locked - do nothing.");
                    return;
                }

                // A value that is not a whole number throws FormatException, which the outer catch
                // reports.
                int frequencyHz = int.Parse(frequency ?? state.AnchorId);
                // Frequencies under 200 Hz or above 8000 Hz get the longer ramp. Example: 150 Hz
                // gives ramp 200 and pause 600 ms; 1000 Hz gives 100 and 300 ms, and with a 1.0 s
                // duration the total is 1000 + 300 = 1300 ms.
                int RampTime = (frequencyHz < 200 || frequencyHz > 8000) ? 200 : 100;
                int PauseTime = 3 * RampTime;
                int totalLengthMs = (int)(state.FrequencyDuration * 1000).RoundToInt32() + PauseTime;
                CancellationToken ct;

                if (PlayLoop == false)
                {
                    // This branch takes its token only from the current run source and does not
                    // use the cancellationToken parameter.
                    ct = _runCts?.Token ?? CancellationToken.None;
                    state.SetPlaying(true);

                    // The loop ends when CountTo repetitions are done, when something clears
                    // IsPlaying, or when the run is cancelled by pause or a new Start.
                    while (state.counter < state.CountTo && state.IsPlaying && !ct.IsCancellationRequested)
                    {
                        // Binaural parallel: both anchor tiles are green while both channels play,
                        // then blue, followed by a 500 ms gap. When both settings flags are set,
                        // one iteration runs this part and then the alternating part.
                        if (Settings.binauralParallel == true)
                        {
                            await ALFPage.Instance._signalRClient.SendFrequencyColor($"anchor_left", green);
                            await ALFPage.Instance._signalRClient.SendFrequencyColor($"anchor_right", green);

                            if (Properties.Settings.Default.useHardware == true)
                            {
                                await Player.Play_NarrowBandNoise_Binaural_WithSeparateChannels(state.LevelInKU, frequencyHz, totalLengthMs, ct);
                            }
                            else
                            {
                                await DelayCancelable(totalLengthMs, ct);
                            }

                            await ALFPage.Instance._signalRClient.SendFrequencyColor("anchor_left", blue);
                            await ALFPage.Instance._signalRClient.SendFrequencyColor("anchor_right", blue);
                            await DelayCancelable(500, ct);
                        }

                        if (Settings.binauralAlternate == true && !state.IsPaused && !ct.IsCancellationRequested)
                        {
                            // Example: side Left gives guide Left and compare Right. Unknown is
                            // treated as Right, so compare becomes Left.
                            var guide_ear = Settings.side == Enm_Side.Unknown ? Enm_Side.Right : Settings.side;      // start ear
                            var compare_ear = guide_ear == Enm_Side.Right ? Enm_Side.Left : Enm_Side.Right; // other ear
                            await ALFPage.Instance._signalRClient.SendFrequencyColor($"anchor_{(guide_ear == Enm_Side.Right ? "right" : "left")}", green);

                            if (Properties.Settings.Default.useHardware == true)
                            {
                                // Play on first ear
                                await Player.Play_NarrowBandNoise_Monaural(state.LevelInKU, frequencyHz, guide_ear, totalLengthMs, ct);
                            }
                            else
                            {
                                await DelayCancelable(totalLengthMs, ct);
                            }

                            await ALFPage.Instance._signalRClient.SendFrequencyColor($"anchor_{(guide_ear == Enm_Side.Right ? "right" : "left")}", blue);

                            // If pause or cancel arrives during the first ear, the second ear is
                            // skipped.
                            if (!state.IsPaused && !ct.IsCancellationRequested)
                            {
                                await ALFPage.Instance._signalRClient.SendFrequencyColor($"anchor_{(compare_ear == Enm_Side.Right ? "right" : "left")}", green);
                                if (Properties.Settings.Default.useHardware == true)
                                {
                                    // Play on second ear
                                    await Player.Play_NarrowBandNoise_Monaural(state.LevelInKU, frequencyHz, compare_ear, totalLengthMs, ct);
                                }
                                else
                                {
                                    await DelayCancelable(totalLengthMs, ct);
                                }
                                await ALFPage.Instance._signalRClient.SendFrequencyColor($"anchor_{(compare_ear == Enm_Side.Right ? "right" : "left")}", blue);
                            }
                        }

                        // A cancelled iteration does not count. Pause then resets the counter
                        // itself.
                        if (!ct.IsCancellationRequested)
                        {
                            state.SetCounter(state.counter + 1);
                        }
                    }

                    // Only a run that finished on its own resets tiles, counter and playing flag
                    // here. After cancellation, PauseButtonClick does that reset.
                    if (!ct.IsCancellationRequested)
                    {
                        await ALFPage.Instance._signalRClient.SetAllBlue();
                        state.SetCounter(0);
                        state.SetPlaying(false);
                    }
                }
                else
                {
                    // A caller-supplied token is used if it can be cancelled at all; otherwise the
                    // shared run token is used.
                    ct = cancellationToken.CanBeCanceled ? cancellationToken : RunToken;

                    if (ct.IsCancellationRequested)
                    {
                        ALFLogger.Log("AlfComparisonCustomElement.playClick: EXIT - run has been cancelled (pause).");
                        return;
                    }

                    // Example with CountTo 3: calls one to three play and raise the counter from 0
                    // to 3, and a fourth call takes the else branch, resets the counter and stops
                    // play.
                    if (state.counter < state.CountTo)
                    {
                        // Indicate currently playing element with color change to green

                        if (ALFPage.Instance._alfStepThree.earSelectionState.SelectedSide == Enm_Side.Left)
                        {
                            if (state.IsActualReferenceElement)
                            {
                                await ALFPage.Instance._signalRClient.SendFrequencyColor("anchor_left", green);
                                await ALFPage.Instance._signalRClient.SendFrequencyColor("freq2_left", blue);
                            }
                            else
                            {
                                await ALFPage.Instance._signalRClient.SendFrequencyColor("freq2_left", green);
                                await ALFPage.Instance._signalRClient.SendFrequencyColor("anchor_left", blue);
                            }
                        }
                        else
                        {
                            if (state.IsActualReferenceElement)
                            {
                                await ALFPage.Instance._signalRClient.SendFrequencyColor("anchor_right", green);
                                await ALFPage.Instance._signalRClient.SendFrequencyColor("freq2_right", blue);
                            }
                            else
                            {
                                await ALFPage.Instance._signalRClient.SendFrequencyColor("freq2_right", green);
                                await ALFPage.Instance._signalRClient.SendFrequencyColor("anchor_right", blue);
                            }
                        }

                        // The colour sends are awaited, so a pause can arrive during them. Tiles
                        // are reset before returning.
                        if (ct.IsCancellationRequested)
                        {
                            await ALFPage.Instance._signalRClient.SetAllBlue();
                            ALFLogger.Log("AlfComparisonCustomElement.playClick: EXIT - run has been cancelled (pause) while sending colors.");
                            return;
                        }

                        // Checks this control's own state, not the passed one: a reference control
                        // never marks the state as playing or active.
                        if (_state.IsReferenceElement == false)
                        {
                            state.SetPlaying(true);
                            state.SetIsActive(true);
                        }

                        // Only this path plays sound and counts a repetition. The progress timer
                        // runs alongside so the bar tracks the sound.
                        if (!startFromAnchor)
                        {
                            state.SetProgressBarVisibility(true);
                            _ui_update_timer.Start();

                            if (Properties.Settings.Default.useHardware == true)
                            {
                                // Plays on Settings.side, not on the ear chosen in step three that
                                // was used for colouring.
                                await Player.Play_NarrowBandNoise_Monaural(_state.LevelInKU, frequencyHz, Settings.side, totalLengthMs, ct);
                            }
                            else
                            {
                                await DelayCancelable(totalLengthMs, ct);
                            }

                            // A cancelled step returns without counting and without raising
                            // SoundPlayed.
                            if (ct.IsCancellationRequested)
                            {
                                ALFLogger.Log("AlfComparisonCustomElement.playClick: EXIT - run has been cancelled (pause) while playing.");
                                return;
                            }

                            state.SetCounter(state.counter + 1);
                        }

                        if (_state.IsReferenceElement == false)
                        {
                            this.OnSoundPlayed(this, EventArgs.Empty); //only register the event if the sound was activated by the st elemement, not the reference elements
                        }
                    }
                    else
                    {
                        // Resetting to 0 lets the next call start a fresh sequence.
                        state.SetCounter(0);

                        if (_state.IsReferenceElement == false)
                        {
                            state.SetPlaying(false);
                        }

                        // Only the tiles for this element's role go back to blue.
                        if (state.IsActualReferenceElement)
                        {
                            await ALFPage.Instance._signalRClient.SendFrequencyColor("anchor_left", blue);
                            await ALFPage.Instance._signalRClient.SendFrequencyColor("anchor_right", blue);
                        }
                        else
                        {
                            await ALFPage.Instance._signalRClient.SendFrequencyColor("freq2_left", blue);
                            await ALFPage.Instance._signalRClient.SendFrequencyColor("freq2_right", blue);
                        }
                    }
                }
                ALFLogger.Log("AlfComparisonCustomElement.playClick: EXIT - all done");
                return;
            }
            catch (Exception ex)
            {
                ALFLogger.Log("AlfComparisonCustomElement.playClick error: " + ex.FullMessage_ForLog());
                await this.HandleLocalError(ex, "while starting to play sound at " + frequency + " Hz");
            }
        }
        /// <summary>
        /// Fires before the click, so loops in playClick that check IsPaused see the pause as early
        /// as possible.
        /// </summary>
        private void Preview_PauseButton_OnClick(object sender, MouseButtonEventArgs e)
        {
            _state.SetIsPause(true);
            ALFLogger.Log("AlfCustomComparisonElement.Preview_PauseButton_OnClick");
        }
        private void PauseButton_OnClick(object sender, RoutedEventArgs e)
        {
            PauseButtonClick();
        }
        /// <summary>
        /// async void because it also serves as a click handler; its errors are logged, never
        /// thrown. The order is: flag, cancel, stop devices, reset state, stop the timer, notify.
        /// SetPlaying(false) comes last so the button swap and the re-enabling of other elements
        /// happen after the reset.
        /// </summary>
        public async void PauseButtonClick()
        {
            try
            {
                _state.SetIsPause(true);
                // Cancelling makes awaited delays in playClick end at once and its loops exit at
                // their next check.
                _runCts?.Cancel();

                ALFLogger.Log("AlfCustomComparisonElement.PauseButton_OnClick");

                if (Properties.Settings.Default.useHardware == true)
                {
                    // StopAllPlayingDevices runs on a thread-pool thread so the UI thread is not
                    // blocked while devices stop.
                    await Task.Run(() =>
                    {
                        Player.StopAllPlayingDevices();
                    });
                }

                ALFLogger.Log("AlfCustomComparisonElement.PauseButton_OnClick: Setting visibilities and counters");

                _state.SetProgressBarValue(0);
                _state.SetProgressBarVisibility(false);

                // Each notification step has its own try so one failure does not skip the resets
                // that follow.
                try
                {
                    _state.SetIsActive(false);
                }
                catch (Exception ex)
                {
                    ALFLogger.Log("AlfCustomComparisonElement.PauseButton_OnClick: Error while setting Button to inactive: " + ex.FullMessage_ForLog());
                }

                _state.SetCounter(0);

                ALFLogger.Log("AlfCustomComparisonElement.PauseButton_OnClick: Stopping ui update timer");
                try
                {
                    if (_ui_update_timer != null)
                    {
                        _ui_update_timer.Stop();
                    }
                }
                catch (Exception ex)
                {
                    ALFLogger.Log("AlfCustomComparisonElement.PauseButton_OnClick: Error while stopping ui update timer: " + ex.FullMessage_ForLog());
                }

                ALFLogger.Log("AlfCustomComparisonElement.PauseButton_OnClick: Setting to inactive");
                try
                {
                    IsElementActive = false;
                }
                catch (Exception ex)
                {
                    ALFLogger.Log("AlfCustomComparisonElement.PauseButton_OnClick: Error while setting myself to inactive: " + ex.FullMessage_ForLog());
                }

                ALFLogger.Log("AlfCustomComparisonElement.PauseButton_OnClick: Sending event for setting inactive");
                try
                {
                    ElementIsActive?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    ALFLogger.Log("AlfCustomComparisonElement.PauseButton_OnClick: Error in element active/inactive event: " + ex.FullMessage_ForLog());
                }

                ALFLogger.Log("AlfCustomComparisonElement.PauseButton_OnClick: Sending reset reference event");
                try
                {
                    // Only loop mode involves a reference element that must be reset.
                    if (_state.PlayLoop)
                    {
                        ResetReference(this, EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    ALFLogger.Log("AlfCustomComparisonElement.PauseButton_OnClick: Error in reset reference event: " + ex.FullMessage_ForLog());
                }

                ALFLogger.Log("AlfCustomComparisonElement.PauseButton_OnClick: OnStartStopPlaying");
                _state.SetPlaying(false);

                ALFLogger.Log("AlfCustomComparisonElement.PauseButton_OnClick: Finished");
            }
            catch (Exception ex)
            {
                ALFLogger.Log("AlfCustomComparisonElement.PauseButton_OnClick error: " + ex.FullMessage_ForLog());
                await this.HandleLocalError(ex, "while pausing to play sound at single frequency");
            }
            // Kept outside the main try so the tiles go blue even when the pause steps above
            // failed.
            try
            {
                await ALFPage.Instance._signalRClient.SetAllBlue();
            }
            catch (Exception ex)
            {
                ALFLogger.Log("AlfCustomComparisonElement.PauseButton_OnClick: Error while setting all tiles to blue: " + ex.FullMessage_ForLog());
            }
        }

        // Periodic event which indicates that it is time to increase the visualization of the progress bar
        private void UI_Update_Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs on a timer thread, so all state and control access is marshalled to the UI
            // thread. Errors are logged only, and the timer keeps ticking.
            try
            {
                this.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                   (System.Action)(() =>
                   {
                       // Each 100 ms tick adds 100 / (FrequencyDuration * 10). Example: with 1.0
                       // s, ten ticks of 10 reach 100, and the eleventh tick resets the bar, about
                       // 1.1 s after start.
                       if (_state.ProgressBarValue < 100)
                       {
                           // Update progress bar value
                           _state.SetProgressBarValue(_state.ProgressBarValue + (100 / (FrequencyDuration * (1000 / 100))));
                       }
                       else
                       {
                           // Reset ProgressBar
                           _state.SetProgressBarValue(0);
                           // A reference element keeps its bar visible after a cycle; other
                           // elements hide it.
                           if (_state.IsReferenceElement == false)
                           {
                               _state.SetProgressBarVisibility(false);
                           }
                           _state.SetIsActive(false);

                           // Stop ressource intensive UI-Update-Timer
                           _ui_update_timer.Stop();

                           // Raise event and communicated with subscribed SingleFrequencyItems
                           IsElementActive = false;
                           // Lets subscribers react to the end of the visual cycle, as they do
                           // after a pause.
                           ElementIsActive?.Invoke(this, EventArgs.Empty);
                       }
                   })
           );
            }
            catch (Exception ex)
            {
                ALFLogger.Log("ALFComparisonCustomElement.UI_Update_Timer_Elapsed error" + Environment.NewLine
                   + $"   (method sets progress bar and other UI elements during playing):" + Environment.NewLine
                   + "   " + ex.FullMessage_ForLog());
            }
        }
        /// <summary>
        /// Called by DisablingGroup when play ends. The idle button is Collapsed and disabled, not
        /// just Hidden.
        /// </summary>
        private void EnableStartButton()
        {
            PauseButton.Visibility = Visibility.Collapsed;
            PauseButton.IsEnabled = false;
            StartButton.Visibility = Visibility.Visible;
            StartButton.IsEnabled = true;
        }
        /// <summary>
        /// Counterpart used by DisablingGroup when play starts.
        /// </summary>
        private void EnablePauseButton()
        {
            StartButton.Visibility = Visibility.Collapsed;
            StartButton.IsEnabled = false;
            PauseButton.Visibility = Visibility.Visible;
            PauseButton.IsEnabled = true;
        }


        #endregion Play buttons

        #region Private fields

        /// <summary>
        /// A named set of elements of which one plays at a time: whenever a member starts or stops
        /// playing, every other member's state is disabled or enabled. A lock guards the list
        /// because members may call in from different threads.
        /// </summary>
        public class DisablingGroup
        {
            public readonly string Name;
            private readonly List<AlfComparisonCustomElement> _elements = new List<AlfComparisonCustomElement>();
            private readonly object _elementsLock = new object();

            public DisablingGroup(string name)
            {
                try
                {
                    // Blank or whitespace names throw, and the exception is rethrown wrapped, so
                    // construction fails.
                    if (string.IsNullOrWhiteSpace(name))
                    {
                        throw new ArgumentNullException(nameof(Name));
                    }
                    Name = name;
                }
                catch (Exception ex)
                {
                    throw new Exception("AlfComparisonCustomElement.DisablingGroup.Constructor error: ", ex);
                }
            }

            /// <summary>
            /// Null is logged rather than thrown, so a failed Add leaves the group unchanged
            /// without stopping the caller.
            /// </summary>
            public void Add(AlfComparisonCustomElement element)
            {
                try
                {
                    if (element == null)
                    {
                        throw new ArgumentNullException("Element");
                    }

                    lock (_elementsLock)   // Lock prevents multiple threads to interact with each other in this critical stage
                    {
                        if (_elements.Contains(element) == false)
                        {
                            _elements.Add(element);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ALFLogger.Log("AlfComparisonCustomElement.DisablingGroup.Add (" + Name + ") error: " + ex.FullMessage_ForLog());
                }
            }

            /// <summary>
            /// shallEnable false gives the caller its Pause button and disables all other members.
            /// True gives it Start and enables the others. A caller that is not a member is logged
            /// and nothing changes.
            /// </summary>
            public void EnableDisable_AllOtherElements(AlfComparisonCustomElement callingElement, bool shallEnable)
            {
                try
                {
                    if (callingElement == null)
                    { throw new ArgumentNullException("Calling element"); }

                    bool disableAll = !shallEnable;

                    lock (_elementsLock)   // Lock prevents multiple threads to interact with each other in this critical stage
                    {
                        if (!_elements.Contains(callingElement))
                        {
                            throw new ArgumentException("Calling element \"" + callingElement.Name + "\" is not contained in this group.");
                        }

                        if (shallEnable == true)
                        {
                            callingElement.EnableStartButton();
                        }
                        else
                        {
                            callingElement.EnablePauseButton();
                        }

                        // Disable/Enable all other elements that were added
                        foreach (var other in _elements)
                        {
                            if (other != callingElement)
                            {
                                // Goes through each state so State_PropertyChanged shows or hides
                                // each member's overlay.
                                other.State.SetIsDisabled(disableAll);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ALFLogger.Log("AlfComparisonCustomElement.DisablingGroup.EnableDisable_AllOtherElements (" + Name + ") error: " + ex.FullMessage_ForLog());
                }
            }
        }
        #endregion Private Methods
    }
}
