/*
 * Plays audiobooks at a loudness picked in a combo box and records a checkbox tick for each
 * audiobook and loudness combination. When Settings.Default.useHardware is on, NAudio streams a
 * prepared file to a wave output device, and a one-second timer moves the progress bar from the
 * stream position. When it is off, no sound plays, and the timer advances the bar by one second's
 * share of the file length per tick. Every button state, bar value and timer label is copied onto
 * the matching overlay page. Start, pause, seek, skip, stop and selection changes coordinate
 * through _playSession, _replayBlockedUntil and the wanted and current playback states, which
 * decide whether a pending wait or a stopped device may still act.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Timers;
using System.Linq;
using NAudio;
using NAudio.Wave;
using smartALF.Helpers;
using smartALF.Hardware;
using static smartALF.Hardware.FTDIHelper;
using smartALF.Properties;
using Settings = smartALF.Properties.Settings;
using Timer = System.Timers.Timer;
using Path = System.IO.Path;

namespace smartALF.ALFSteps
{
    /// <summary>
    /// Interaktionslogik für AlfStepSix.xaml
    /// </summary>
    public partial class AlfStepSix : Page, IALFStep
    {
        /// <summary>
        /// Length of the window, counted from each pause, seek, skip or stop, during which a
        /// PlaybackStopped event does not restart playback.
        /// </summary>
        private static readonly TimeSpan ONE_MINUTE = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Loudness the hardware stream was started with. NaN stands for "no known loudness", and
        /// since NaN never compares equal, StartButtonClick cannot take its resume path while it
        /// holds NaN.
        /// </summary>
        double _playingDecibels = double.NaN;
        public Timer _timer;
        public WaveOutEvent _outputDevice;
        public WaveStream _stream;
        TimeSpan _fileDuration;
        /// <summary>
        /// State the user asked for. OutputDevice_PlaybackStopped only restarts playback while this
        /// is Playing, so pausing or stopping must set it first.
        /// </summary>
        PlaybackState _wantedPlaybackState;
        /// <summary>
        /// State the page believes it is in. Seek handlers and StartButtonClick read it, and it is
        /// also the only state record in the mode without hardware.
        /// </summary>
        public PlaybackState _currentPlayBackState;
        /// <summary>
        /// While this holds a future time, OutputDevice_PlaybackStopped ignores stop events. An
        /// expired value is cleared on the next such event.
        /// </summary>
        public DateTime? _replayBlockedUntil;
        /// <summary>
        /// Audiobook key of the stream that is actually playing. StartButtonClick compares it with
        /// the combo box to choose between resuming and a fresh start.
        /// </summary>
        string _selectedAudiobook;
        private StepSixCommonState _state;
        /// <summary>
        /// One entry per loudness and audiobook pair, built by SetStateList. Each entry holds that
        /// pair's checkbox tick, and GetResult reads the ticks back from here.
        /// </summary>
        public List<StepSixCommonState> allStates = new List<StepSixCommonState>();
        /// <summary>
        /// While true, OnNewAudiobook returns at once. This lets code fill or select items without
        /// triggering a restart of playback.
        /// </summary>
        public bool AudiobookComboBoxUpdate;
        public bool LoudnessComboBoxUpdate;
        public string seperator = "SEPERATOR";
        /// <summary>
        /// Bar value saved at the moment of pausing. PlayAudiobook_AfterPause compares it with the
        /// current bar to tell whether the user dragged the bar during the pause.
        /// </summary>
        private double progressBarValueAfterPause;
        
        /// <summary>
        /// Incremented on each start and stop, so that waits of an older playback can be ignored.
        /// </summary>
        private int _playSession;
        private const long OFFSET_BYTES_FOR_5_SECONDS = 220_500L;

        /// <summary>
        /// The shared state is stored before anything else, because the handlers and
        /// SetProgressBarValue below depend on it.
        /// </summary>
        public AlfStepSix(StepSixCommonState state)
        {
            _state = state;
            InitializeComponent();
            _state.Changed += State_Changed;
            LocalizeStrings();
            _state.SetProgressBarValue(0);
            // The play knob lives in the bar's control template, so it can only be looked up once
            // the bar has loaded and its template has been applied.
            CustomYellowProgressBar.Loaded += (s, e) =>
            {
                var player = (Ellipse)CustomYellowProgressBar.Template.FindName("ProgressPlayer", CustomYellowProgressBar);

                // Dragging works the same way for mouse and touch. Pressing pauses the device,
                // each move seeks, and releasing resumes. Setting Handled keeps the bar from also
                // reacting to the press.
                player.MouseLeftButtonDown += (playerS, playerE) =>
                {
                    playerE.Handled = true;
                    player.CaptureMouse();
                    PausePlaybackForSeek();
                };
                player.MouseMove += (playerS, playerE) =>
                {
                    // Moves are only acted on while this knob holds the capture, so hovering over
                    // the knob without pressing does not seek.
                    if (player.IsMouseCaptured)
                    {
                        SeekToBarPosition(playerE.GetPosition(CustomYellowProgressBar).X);
                    }
                };
                player.MouseLeftButtonUp += (playerS, playerE) =>
                {
                    player.ReleaseMouseCapture();
                    ResumePlaybackAfterSeek();
                };
                player.TouchDown += (playerS, playerE) =>
                {
                    playerE.Handled = true;
                    player.CaptureTouch(playerE.TouchDevice);
                    PausePlaybackForSeek();
                };
                player.TouchMove += (playerS, playerE) =>
                {
                    if (playerE.TouchDevice.Captured == player)
                    {
                        SeekToBarPosition(playerE.GetTouchPoint(CustomYellowProgressBar).Position.X);
                    }
                };
                player.TouchUp += (playerS, playerE) =>
                {
                    player.ReleaseTouchCapture(playerE.TouchDevice);
                    ResumePlaybackAfterSeek();
                };
            };
            // The skip buttons on both this page and the overlay stay disabled until a playback
            // actually starts.
            MoveBackwardButton.IsEnabled = false;
            MoveForwardButton.IsEnabled = false;
            MainScreen._overlay._alfStepSixOverlay.MoveBackwardButton.IsEnabled = false;
            MainScreen._overlay._alfStepSixOverlay.MoveForwardButton.IsEnabled = false;
            // The timer raises Elapsed every 1000 ms on a thread-pool thread, and Timer_Elapsed
            // marshals the work to the UI thread. It only runs between a start and a pause or
            // stop.
            _timer = new Timer(1000);
            _timer.Elapsed += Timer_Elapsed;
            Unloaded += AlfStepSix_Unloaded;
        }

        /// <summary>
        /// Only a real hardware playback is paused here. In any other state the drag just moves the
        /// bar, and the new position is applied when play is pressed next.
        /// </summary>
        private void PausePlaybackForSeek()
        {
            if (_currentPlayBackState == PlaybackState.Playing && Settings.Default.useHardware &&
                _outputDevice != null && _stream != null)
            {
                _outputDevice.Pause();
                // The timer is stopped so that a tick cannot overwrite the dragged bar value with
                // the old stream position.
                _timer.Stop();
            }
        }

        private void SeekToBarPosition(double posX)
        {
            // The pointer position is turned into a fraction of the bar width and clamped to 0..1.
            // For example, x = 150 on a 300-wide bar gives 0.5, which is then scaled to the bar's
            // Maximum.
            double percent = posX / CustomYellowProgressBar.ActualWidth;
            percent = Math.Max(0, Math.Min(1, percent));
            _state.SetProgressBarValue(percent * CustomYellowProgressBar.Maximum);
            CustomYellowProgressBar.Value = percent * CustomYellowProgressBar.Maximum;
            MainScreen._overlay._alfStepSixOverlay.CustomYellowProgressBar.Value = _state.ProgressBarValue;
            UpdateProgressTimerText();

            if (_currentPlayBackState == PlaybackState.Playing && Settings.Default.useHardware &&
                _outputDevice != null && _stream != null)
            {
                // The target time is capped 200 ms before the end. For example, dragging to 100%
                // of a 120 s file seeks to 119.8 s, so some data is still left to play.
                TimeSpan target = TimeSpan.FromSeconds(percent * _stream.TotalTime.TotalSeconds);
                TimeSpan maxSeek = _stream.TotalTime - TimeSpan.FromMilliseconds(200);
                _stream.CurrentTime = target < maxSeek ? target : maxSeek;
            }
        }

        private void ResumePlaybackAfterSeek()
        {
            // The replay block is set even when nothing was playing, so that a device stop caused
            // by the drag is not answered by restarting from the beginning.
            _replayBlockedUntil = InOneMinute;

            if (_currentPlayBackState == PlaybackState.Playing && Settings.Default.useHardware &&
                _outputDevice != null && _stream != null)
            {
                _outputDevice.Play();
                _timer.Start();
            }
        }

        public void LocalizeStrings()
        {
            LabelStepSix.Content = AlfStepSixLanguage.optionControl.GetText();
            LabelTitle.Text = AlfStepSixLanguage.title.GetText();
            LabelPleasant.Text = CommonLangauge.checkPleasantlyLoud.GetText();
        }

        /// <summary>
        /// Copies the shared checkbox state onto the visible checkbox whenever the shared state
        /// raises Changed.
        /// </summary>
        private void State_Changed(object sender, EventArgs e)
        {
            FirstCheckBox.IsChecked = _state.checkBox == Enm_CheckBox.Checked;
        }

        /// <summary>
        /// After the tick is toggled, its value is copied into the allStates entry for the current
        /// audiobook and loudness. Without this step, GetResult would not see the tick.
        /// </summary>
        private void CheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            _state.ToggleCheckBox();

            foreach (StepSixCommonState s in allStates)
            {
                if (s.audiobook == _state.audiobook && s.volume == _state.volume)
                {
                    s.SetIsCheckBoxChecked(_state.IsChecked);
                }
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The work is done through the dispatcher because this handler runs off the UI thread
            // and touches WPF controls.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                double total = _fileDuration.TotalSeconds;
                // Share of the bar that one tick represents in the mode without hardware. For
                // example, a 200 s file gives 0.5 per tick, so the bar reaches 100 after 200
                // ticks.
                double onePercent = 100.0 / total;

                if (CustomYellowProgressBar.Value < 100)
                {
                    if (Settings.Default.useHardware && _stream != null)
                    {
                        // With hardware, the bar follows the real stream position instead, capped
                        // at 100. For example, 30 s into a 120 s file gives 25.
                        _state.SetProgressBarValue(Math.Min(100, 100 * (_stream.CurrentTime.TotalSeconds / _fileDuration.TotalSeconds)));
                    }
                    else
                    {
                        _state.SetProgressBarValue(_state.ProgressBarValue + onePercent);
                    }

                    CustomYellowProgressBar.Value = _state.ProgressBarValue;
                    MainScreen._overlay._alfStepSixOverlay.CustomYellowProgressBar.Value = _state.ProgressBarValue;
                    UpdateProgressTimerText();
                }
                else
                {
                    // Once the bar reaches 100, the next tick treats the playback as finished and
                    // resets the controls.
                    ResetPlayerUiAfterEnd();
                }
            }));
        }

        /// <summary>
        /// Puts the page back into the idle state: the timer is stopped, both states become
        /// Stopped, the bar is set to 0, the skip buttons are disabled, and Start replaces Pause on
        /// both pages. The device and stream are not touched here.
        /// </summary>
        private void ResetPlayerUiAfterEnd()
        {
            _timer.Stop();

            _wantedPlaybackState = PlaybackState.Stopped;
            _currentPlayBackState = PlaybackState.Stopped;

            _state.SetProgressBarValue(0);
            CustomYellowProgressBar.Value = 0;
            MainScreen._overlay._alfStepSixOverlay.CustomYellowProgressBar.Value = 0;
            UpdateProgressTimerText();
            MoveForwardButton.IsEnabled = false;
            MoveBackwardButton.IsEnabled = false;
            MainScreen._overlay._alfStepSixOverlay.MoveForwardButton.IsEnabled = false;
            MainScreen._overlay._alfStepSixOverlay.MoveBackwardButton.IsEnabled = false;
            PauseButton.Visibility = Visibility.Hidden;
            StartButton.Visibility = Visibility.Visible;
            MainScreen._overlay._alfStepSixOverlay.PauseButton.Visibility = Visibility.Hidden;
            MainScreen._overlay._alfStepSixOverlay.StartButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Fills a combo box so that real items alternate with separator items. Items containing
        /// "dB" become loudness entries, and all other items become audiobook entries.
        /// </summary>
        public void FillWhiteDropDownMenu(ComboBox comboBox, string[] items, int selectedIndex = 0)
        {
            // nothing to fill without items
            if (items == null)
            {
                return;
            }

            // make sure, the string array is not empty
            int cbLength = items.Length;
            if (cbLength < 1)
            {
                return;
            }

            // clear the existing items of the ComboBox to ensure, that it initializes empty
            AudiobookComboBoxUpdate = true;
            // The flag is raised before clearing, because removing the selected item would
            // otherwise raise a selection change.
            comboBox.Items.Clear();

            //seperator pattern
            Style seperatorLine = Application.Current.FindResource("blackSeparatorStyle") as Style;

            string lastItem = items.Last();

            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].Contains("dB"))
                {
                    // A loudness label keeps its text for display, and its Tag holds the bare
                    // number. For example, "65 dB" is stored with the Tag "65", which SetStateList
                    // and OnNewLoudnessTask parse as a double.
                    ComboBoxItem comboBoxItem = new ComboBoxItem
                    {
                        Content = items[i],
                        Tag = items[i].Replace(" dB", "")
                    };
                    comboBox.Items.Add(comboBoxItem);
                }
                else
                {
                    // An audiobook entry shows a localized name numbered from 1 by its position in
                    // the list, while its Tag keeps the raw key used to look up the file in
                    // HearingAidsHelper.Data.Audiobooks.
                    ComboBoxItem comboBoxItem = new ComboBoxItem
                    {
                        Content = (HearingAidLanguage.audiobook.GetText()).FormatWith(i + 1),
                        Tag = items[i]
                    };
                    comboBox.Items.Add(comboBoxItem);
                }

                // A separator follows every item except the last. The comparison is by value, so
                // an earlier item equal to the last one also gets no separator.
                if (!items[i].Equals(lastItem))
                {
                    ComboBoxItem sepComboBoxItem = new ComboBoxItem
                    {
                        Style = seperatorLine,
                        Tag = seperator
                    };
                    comboBox.Items.Add(sepComboBoxItem);
                }
            }

            // if the function parameter selectedindex is not valid, set it to 0 be default
            if (selectedIndex < 0 || selectedIndex >= cbLength)
            {
                selectedIndex = 0;
            }

            AudiobookComboBoxUpdate = true;
            // Separators sit at the odd indices, so logical index n is at index 2n. For example,
            // selectedIndex 2 selects the item at index 4.
            comboBox.SelectedIndex = selectedIndex * 2;
            AudiobookComboBoxUpdate = false;

            // Update duration if this is the audiobook ComboBox
            if (comboBox == AudiobookComboBox)
            {
                // For the audiobook box, the new selection's length is read right away so that the
                // timer label shows the correct total before play is pressed.
                UpdateAudiobookDuration();
            }
        }

        /// <summary>
        /// Builds the cross product of real loudness items and real audiobook items. For example, 3
        /// loudness values and 2 audiobooks add 6 entries. Each call appends to allStates and does
        /// not clear it first.
        /// </summary>
        public void SetStateList()
        {
            //Avoid seperator loops
            for (int i = 0; i < LoudnessComboBox.Items.Count; i++)
            {
                ComboBoxItem itemI = (ComboBoxItem)LoudnessComboBox.Items[i];

                if (itemI.Tag.ToString() == seperator)
                {
                    continue;
                }

                for (int j = 0; j < AudiobookComboBox.Items.Count; j++)
                {
                    ComboBoxItem itemJ = (ComboBoxItem)AudiobookComboBox.Items[j];

                    if (itemJ.Tag.ToString() == seperator)
                    {
                        continue;
                    }

                    StepSixCommonState newState = new StepSixCommonState();
                    newState.SetVolume(double.Parse(itemI.Tag.ToString()));
                    newState.SetAudiobook(itemJ.Tag.ToString());
                    allStates.Add(newState);
                }
            }

            // Both combo boxes must already have a selected item, because their Tags are used
            // without a null check to set up the shared state.
            ComboBoxItem audiobookItem = (ComboBoxItem)AudiobookComboBox.SelectedItem;
            _state.SetAudiobook(audiobookItem.Tag.ToString());

            ComboBoxItem loudnessItem = (ComboBoxItem)LoudnessComboBox.SelectedItem;
            _state.SetVolume(double.Parse(loudnessItem.Tag.ToString()));
        }

        async void StartButton_OnClick(object sender, RoutedEventArgs e)
        {
            await StartButtonClick();
        }

        /// <summary>
        /// Chooses one of three paths. A paused hardware device resumes when both the loudness and
        /// the audiobook are unchanged. A paused playback without hardware always resumes. Every
        /// other case starts a new playback.
        /// </summary>
        public async Task StartButtonClick()
        {
            ALFLogger.Log("ALFStep6.StartButtonClick");
            
            StartButton.Visibility = Visibility.Hidden;
            PauseButton.Visibility = Visibility.Visible;
            MainScreen._overlay._alfStepSixOverlay.StartButton.Visibility = Visibility.Hidden;
            MainScreen._overlay._alfStepSixOverlay.PauseButton.Visibility = Visibility.Visible;
            
            if (_outputDevice != null && _outputDevice.PlaybackState == PlaybackState.Paused && _playingDecibels == _state.volume)
            {
                // loudness is the same --> just continue playing, when sth is paused using hardware
                ComboBoxItem selection = (ComboBoxItem)AudiobookComboBox.SelectedItem;
                if (_selectedAudiobook == selection.Tag.ToString())
                {
                    await PlayAudiobook_AfterPause();
                    return;
                }
            }

            if (_currentPlayBackState == PlaybackState.Paused && !Settings.Default.useHardware)
            {
                // loudness is the same --> just continue playing, when sth is paused
                await PlayAudiobook_AfterPause();
                return;
            }

            await PlayAudiobook_Step6();
        }

        public double Decibels
        {
            get
            {
                try
                {
                    // Reads the loudness from the combo box by stripping " dB" and parsing. Any
                    // failure is rethrown wrapped in a plain Exception.
                    return double.Parse(LoudnessComboBox.SelectedValue.ToString().Replace(" dB", ""));
                }
                catch (Exception e)
                {
                    throw new Exception("Error reading decibel number from UI: ", e);
                }
            }
        }
        
        /// <summary>
        /// Starts a playback from the beginning or from the current bar position. When arguments
        /// are omitted, the selected audiobook and the shared loudness are used. With hardware, the
        /// call awaits until the file ends or a newer session replaces this one.
        /// </summary>
        async Task PlayAudiobook_Step6(string strSelectedAudiobook = null, double? decibelsGiven = null)
        {
            double decibels = double.NaN;

            try
            {
                if (Settings.Default.useHardware)
                {
                    _wantedPlaybackState = PlaybackState.Playing;
                    StartButton.Visibility = Visibility.Hidden;
                    PauseButton.Visibility = Visibility.Visible;
                    MainScreen._overlay._alfStepSixOverlay.StartButton.Visibility = Visibility.Hidden;
                    MainScreen._overlay._alfStepSixOverlay.PauseButton.Visibility = Visibility.Visible;
                    MoveBackwardButton.IsEnabled = true;
                    MoveForwardButton.IsEnabled = true;
                    MainScreen._overlay._alfStepSixOverlay.MoveBackwardButton.IsEnabled = true;
                    MainScreen._overlay._alfStepSixOverlay.MoveForwardButton.IsEnabled = true;
                    // NaN is set here until the device has really started, so that
                    // StartButtonClick cannot resume a half-prepared stream.
                    _playingDecibels = double.NaN;

                    if (decibelsGiven.HasValue)
                    {
                        decibels = decibelsGiven.Value;
                    }
                    else
                    {
                        decibels = _state.volume;
                    }

                    if (string.IsNullOrWhiteSpace(strSelectedAudiobook))
                    {
                        ComboBoxItem selection = (ComboBoxItem)AudiobookComboBox.SelectedItem;
                        strSelectedAudiobook = selection.Tag.ToString();
                    }

                    string fileName = HearingAidsHelper.Data.Audiobooks[strSelectedAudiobook];
                    string file = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "audiobooks", fileName);

                    ALFLogger.Log($"ALFPage6.PlayAudiobook_Step6: Going to play \"{strSelectedAudiobook}\" = \"{fileName}\" at {decibels} dB.");

                    // The player helper returns the stream, its duration and a gain value for the
                    // loudness. The gain is passed on to the hardware through
                    // BitMaskHelper.SetGain.
                    BytesGainStreamAndDuration bytesGainStreamAndDuration =
                        Player.PreparePlayingFromFile_Binaural_WithOneChannel(file, decibels.ToFloat());

                    _stream = bytesGainStreamAndDuration.Stream;
                    _fileDuration = bytesGainStreamAndDuration.Duration;
                    UpdateProgressTimerText();

                    BitMaskHelper.SetGain(bytesGainStreamAndDuration.Gain);
                    
                    ALFLogger.Log($"ALFStep6.PlayAudiobook_Step6 - duration is {_fileDuration}.");

                    // The device is created once and kept between playbacks. Its PlaybackStopped
                    // event is subscribed only when it is created, so there is a single
                    // subscription per device.
                    if (_outputDevice == null)
                    {
                        _outputDevice = Player.GetWaveDevice();
                        _outputDevice.PlaybackStopped += OutputDevice_PlaybackStopped;
                    }

                    // A device that is already playing is left alone, and the call ends without
                    // starting this stream.
                    if (_outputDevice.PlaybackState == PlaybackState.Playing)
                    {
                        return;
                    }

                    _outputDevice.Init(_stream);

                    // The session number is copied before the try, so that a failed Play still
                    // gives WaitForPlaybackEnd a valid number to compare against.
                    int session = _playSession;
                    try
                    {
                        ALFLogger.Log("ALFStep6.PlayAudiobook_Step6: Start playing ...");
                        _currentPlayBackState = PlaybackState.Playing;

                        // jump to seconds, where audiobook was paused
                        if (_state.ProgressBarValue != 0)
                        {
                            // Playback resumes at the bar position. For example, a bar value of 40
                            // on a 300 s stream jumps to 120 s.
                            _stream.CurrentTime = TimeSpan.FromSeconds(_state.ProgressBarValue / 100 * _stream.TotalTime.TotalSeconds);
                        }

                        // Incrementing the session makes any older WaitForPlaybackEnd loop notice
                        // the change and return false.
                        ++_playSession;
                        session = _playSession;
                        _outputDevice.Play(); // start playing
                        _timer.Start();
                        _playingDecibels = decibels;
                        _selectedAudiobook = strSelectedAudiobook;
                    }
                    catch (MmException m)
                    {
                        await this.HandleLocalError(m, $"while playing audiobook in step 6 at {decibels.ToString()} dB", false);
                    }

                    // A false result means the playback was stopped or replaced. In that case,
                    // whoever took over owns the device and stream, so nothing is reset here.
                    if (!await WaitForPlaybackEnd(session))
                    {
                        return;
                    }

                    ALFLogger.Log("ALFStep6.PlayAudiobook_Step6: Finished.");
                    ResetPlayerUiAfterEnd();
                    // After a natural end, the device and stream are disposed, and the next start
                    // creates them fresh.
                    _outputDevice?.Stop();
                    _outputDevice?.Dispose();
                    _outputDevice = null;
                    _stream?.Dispose();
                    _stream = null;
                }
                else
                {
                    // Without hardware, no audio is played. Only the file length is read so that
                    // the bar can be simulated.
                    ComboBoxItem selection = (ComboBoxItem)AudiobookComboBox.SelectedItem;
                    using (var audioReader = new AudioFileReader(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "audiobooks",
                        HearingAidsHelper.Data.Audiobooks[selection.Tag.ToString()])))
                    {
                        _fileDuration = audioReader.TotalTime;
                    }
                    UpdateProgressTimerText();
                    _wantedPlaybackState = PlaybackState.Playing;
                    _currentPlayBackState = PlaybackState.Playing;
                    MoveBackwardButton.IsEnabled = true;
                    MoveForwardButton.IsEnabled = true;
                    MainScreen._overlay._alfStepSixOverlay.MoveBackwardButton.IsEnabled = true;
                    MainScreen._overlay._alfStepSixOverlay.MoveForwardButton.IsEnabled = true;
                    StartButton.Visibility = Visibility.Hidden;
                    PauseButton.Visibility = Visibility.Visible;
                    MainScreen._overlay._alfStepSixOverlay.StartButton.Visibility = Visibility.Hidden;
                    MainScreen._overlay._alfStepSixOverlay.PauseButton.Visibility = Visibility.Visible;
                    
                    _timer.Start();
                    // This wait covers the whole file length and does not shorten on pause or
                    // stop, so the task can finish long after the bar is reset.
                    await Task.Delay(_fileDuration);
                }
            }
            catch (Exception exception)
            {
                await this.HandleLocalError(exception, $"while playing audiobook in step 6 at {decibels.ToString()} dB", false);
            }
        }

        /// <summary>
        /// Polls every 50 ms until the stream position reaches its length, the stream is gone, or
        /// the session changes. Returns true only when this session is still current after the end.
        /// </summary>
        async Task<bool> WaitForPlaybackEnd(int session)
        {
            try
            {
                while (session == _playSession && _stream != null && _stream.Position < _stream.Length)
                {
                    await Task.Delay(50);
                }

                // If the stream was removed or the session changed, the playback was stopped or
                // replaced, so false is returned.
                if (session != _playSession || _stream == null)
                {
                    return false;
                }

                // The replay block is set before the device winds down, so that the stop event
                // raised at the natural end does not restart the audiobook.
                _replayBlockedUntil = InOneMinute;

                // Waits at most 60 × 50 ms = 3 s for the device to report Stopped. It leaves
                // earlier if the session changes or the device is released.
                for (int i = 0; i < 60 && session == _playSession && _outputDevice != null &&
                                 _outputDevice.PlaybackState != PlaybackState.Stopped; i++)
                {
                    await Task.Delay(50);
                }

                return session == _playSession;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
        }

        /// <summary>
        /// Formats a time as total minutes and two-digit seconds, without wrapping into hours. For
        /// example, 125.4 s gives "2:05" and 75 min 15 s gives "75:15". A negative time shows as
        /// "0:00".
        /// </summary>
        private static string FormatMinutesSeconds(TimeSpan time)
        {
            if (time < TimeSpan.Zero)
            {
                time = TimeSpan.Zero;
            }
            return $"{(int)time.TotalMinutes}:{time.Seconds:00}";
        }

        /// <summary>Shows the "m:ss / m:ss" label from the bar percent and the known duration.</summary>
        public void UpdateProgressTimerText()
        {
            // The bar value is clamped to 0..100 and turned into a fraction. For example, 25 on a
            // 4-minute file gives "1:00 / 4:00".
            double pct = Math.Max(0, Math.Min(100, _state.ProgressBarValue)) / 100.0;
            string text = FormatMinutesSeconds(TimeSpan.FromSeconds(_fileDuration.TotalSeconds * pct)) + " / " +
                FormatMinutesSeconds(_fileDuration);
            ProgressTimer.Text = text;
            var overlay = MainScreen._overlay?._alfStepSixOverlay;
            if (overlay != null)
            {
                overlay.ProgressTimer.Text = text;
            }
        }

        /// <summary>
        /// Prefetches the selected audiobook length so the total is correct even before a user presses play.
        /// </summary>
        private void UpdateAudiobookDuration()
        {
            try
            {
                // The duration is reset to zero first, so a missing key or a read error leaves the
                // label at "0:00 / 0:00" rather than the previous file's length.
                _fileDuration = TimeSpan.Zero;
                ComboBoxItem selection = AudiobookComboBox.SelectedItem as ComboBoxItem;
                if (selection != null && selection.Tag != null &&
                    HearingAidsHelper.Data.Audiobooks.ContainsKey(selection.Tag.ToString()))
                {
                    using (var audioReader = new AudioFileReader(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                               "audiobooks", HearingAidsHelper.Data.Audiobooks[selection.Tag.ToString()])))
                    {
                        _fileDuration = audioReader.TotalTime;
                    }
                }
            }
            catch (Exception e)
            {
                ALFLogger.Log("AlfStepSix.UpdateAudiobookDuration error: " + e.FullMessage_ForLog());
                _fileDuration = TimeSpan.Zero;
            }

            UpdateProgressTimerText();
        }

        /// <summary>Point in time one minute from now, used to block automatic replays.</summary>
        private DateTime InOneMinute => DateTime.Now + ONE_MINUTE;

        /// <summary>
        /// Restarts playback only when the user still wants it playing and no replay block is
        /// active. An expired block is cleared here. The restart goes through StopAudiobook, which
        /// resets the bar, so playback starts again from the beginning.
        /// </summary>
        private async void OutputDevice_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            if (_wantedPlaybackState == PlaybackState.Playing)
            {
                if (_replayBlockedUntil != null)
                {
                    if (_replayBlockedUntil.Value < DateTime.Now)
                    {
                        _replayBlockedUntil = null;
                    }
                    else
                    {
                        return;
                    }
                }
                ALFLogger.Log("ALFStep6.OutputDevice_PlaybackStopped - Wanted is playing, replay not blocked -> restarting");
                StopAudiobook();
                await PlayAudiobook_Step6();
            }
        }

        /// <summary>
        /// Fully ends a playback. It bumps the session, resets both states, the bar, the label and
        /// the buttons, then stops and disposes the device and the stream. Errors are logged
        /// without being awaited.
        /// </summary>
        public void StopAudiobook()
        {
            try
            {
                ALFLogger.Log("ALFStep6.StopAudiobook");

                // Invalidates the "drain playback" loop for the old device
                _playSession++;
                _wantedPlaybackState = PlaybackState.Stopped;
                _currentPlayBackState = PlaybackState.Stopped;
                MoveBackwardButton.IsEnabled = false;
                MoveForwardButton.IsEnabled = false;
                MainScreen._overlay._alfStepSixOverlay.MoveForwardButton.IsEnabled = false;
                MainScreen._overlay._alfStepSixOverlay.MoveBackwardButton.IsEnabled = false;
                _state.SetProgressBarValue(0);
                CustomYellowProgressBar.Value = _state.ProgressBarValue;
                MainScreen._overlay._alfStepSixOverlay.CustomYellowProgressBar.Value = _state.ProgressBarValue;
                UpdateProgressTimerText();
                PauseButton.Visibility = Visibility.Hidden;
                StartButton.Visibility = Visibility.Visible;
                MainScreen._overlay._alfStepSixOverlay.PauseButton.Visibility = Visibility.Hidden;
                MainScreen._overlay._alfStepSixOverlay.StartButton.Visibility = Visibility.Visible;

                if (_outputDevice != null)
                {
                    // The block is set before Stop and lasts a full minute, so it also covers stop
                    // events of a playback started shortly after this call.
                    _replayBlockedUntil = InOneMinute;
                    _outputDevice.Stop();
                    _outputDevice?.Dispose();
                    _outputDevice = null;
                }

                if (_stream != null)
                {
                    _stream.Dispose();
                    _stream = null;
                }
                _timer.Stop();
            }
            catch (Exception exception)
            {
                this.HandleLocalError(exception, "while stopping audiobook", false);
            }
        }

        /// <summary>
        /// Pauses without releasing anything. The device and stream stay alive, and
        /// StartButtonClick can later resume through PlayAudiobook_AfterPause.
        /// </summary>
        void PauseAudiobook()
        {
            try
            {
                ALFLogger.Log("ALFStep6.PauseAudiobook");

                _wantedPlaybackState = PlaybackState.Paused;
                _currentPlayBackState = PlaybackState.Paused;
                MoveBackwardButton.IsEnabled = false;
                MoveForwardButton.IsEnabled = false;
                MainScreen._overlay._alfStepSixOverlay.MoveForwardButton.IsEnabled = false;
                MainScreen._overlay._alfStepSixOverlay.MoveBackwardButton.IsEnabled = false;

                if (Settings.Default.useHardware)
                {
                    // Pausing only happens on a device that is not already paused, and the replay
                    // block stops the device's pause from being read as an unexpected stop.
                    if (_outputDevice != null && _outputDevice.PlaybackState != PlaybackState.Paused)
                    {
                        _replayBlockedUntil = InOneMinute;
                        _outputDevice.Pause();
                    }
                }

                _timer.Stop();
                // The bar value is saved here so that a drag made during the pause can be detected
                // when playback resumes.
                progressBarValueAfterPause = _state.ProgressBarValue;
            }
            catch (Exception exception)
            {
                this.HandleLocalError(exception, "while pausing audiobook", false);
            }
        }

        /// <summary>
        /// Resumes a paused playback. With hardware, the stream is first moved if the bar was
        /// dragged during the pause. Without hardware, only the timer restarts. Callers only await
        /// the returned task, and its value carries nothing.
        /// </summary>
        async Task<object> PlayAudiobook_AfterPause()
        {
            TaskCompletionSource<object> completion = new TaskCompletionSource<object>(null);
            try
            {
                ALFLogger.Log("ALFStep6.PlayAudiobook_AfterPause");

                _wantedPlaybackState = PlaybackState.Playing;
                _currentPlayBackState = PlaybackState.Playing;
                MoveBackwardButton.IsEnabled = true;
                MoveForwardButton.IsEnabled = true;
                MainScreen._overlay._alfStepSixOverlay.MoveForwardButton.IsEnabled = true;
                MainScreen._overlay._alfStepSixOverlay.MoveBackwardButton.IsEnabled = true;

                if (Settings.Default.useHardware)
                {
                    if (_outputDevice.PlaybackState == PlaybackState.Paused)
                    {
                        // The stream is only repositioned when the bar changed while paused. For
                        // example, if the bar was paused at 30 and dragged to 50 on a 200 s
                        // stream, the stream jumps to 100 s.
                        if (progressBarValueAfterPause != _state.ProgressBarValue)
                        {
                            _stream.CurrentTime =
                                TimeSpan.FromSeconds(_state.ProgressBarValue / 100 * _stream.TotalTime.TotalSeconds);
                        }

                        _outputDevice.Play();
                        _timer.Start();
                    }

                    completion.SetResult(null);
                    return completion.Task;
                }
                _timer.Start();
            }
            catch (Exception exception)
            {
                completion.SetException(exception);
                await this.HandleLocalError(exception, "while playing audiobook after pause", false);
            }
            return completion.Task;
        }

        void PauseButton_OnClick(object sender, RoutedEventArgs e)
        {
            PauseButtonClick();
        }

        /// <summary>
        /// Switches Pause to Start on both pages before pausing, so the buttons change even if
        /// PauseAudiobook fails.
        /// </summary>
        public void PauseButtonClick()
        {
            ALFLogger.Log("ALFStep6.PauseButtonClick");
            PauseButton.Visibility = Visibility.Hidden;
            StartButton.Visibility = Visibility.Visible;
            MainScreen._overlay._alfStepSixOverlay.PauseButton.Visibility = Visibility.Hidden;
            MainScreen._overlay._alfStepSixOverlay.StartButton.Visibility = Visibility.Visible;
            PauseAudiobook();
        }

        public bool IsCheckBoxChecked => FirstCheckBox.IsChecked ?? false;

        private void AlfStepSix_Unloaded(object sender, RoutedEventArgs e)
        {
            Unload();
        }

        /// <summary>
        /// Runs when the page is unloaded. Playback is stopped and the bar is reset on both pages.
        /// </summary>
        public void Unload()
        {
            PauseButton.Visibility = Visibility.Hidden;
            StartButton.Visibility = Visibility.Visible;
            MainScreen._overlay._alfStepSixOverlay.PauseButton.Visibility = Visibility.Hidden;
            MainScreen._overlay._alfStepSixOverlay.StartButton.Visibility = Visibility.Visible;
            StopAudiobook();

            _state.SetProgressBarValue(0);
            CustomYellowProgressBar.Value = 0;
            MainScreen._overlay._alfStepSixOverlay.CustomYellowProgressBar.Value = 0;
        }

        void MovePlayPositionBack(object sender, RoutedEventArgs e)
        {
            JumpPlayPositionBack();
        }

        /// <summary>
        /// With hardware, this only acts while the device is playing. It pauses, moves back 5 s
        /// (not below 0), updates the bar and resumes. For example, 55 s into a 200 s file becomes
        /// 50 s, which is a bar value of 25.
        /// </summary>
        public void JumpPlayPositionBack()
        {
            try
            {
                if (Settings.Default.useHardware)
                {
                    if (_stream != null && _outputDevice != null && _outputDevice.PlaybackState == PlaybackState.Playing)
                    {
                        // The block prevents the short pause from counting as an unexpected stop
                        // that would restart the file.
                        _replayBlockedUntil = InOneMinute;
                        _outputDevice.Pause();
                        _stream.CurrentTime = TimeSpan.FromSeconds(Math.Max(_stream.CurrentTime.TotalSeconds - 5, 0));
                        _state.SetProgressBarValue(100.0 / _fileDuration.TotalSeconds * _stream.CurrentTime.TotalSeconds);
                        CustomYellowProgressBar.Value = _state.ProgressBarValue;
                        MainScreen._overlay._alfStepSixOverlay.CustomYellowProgressBar.Value = _state.ProgressBarValue;
                        UpdateProgressTimerText();
                        _outputDevice.Play();
                    }
                }
                else
                {
                    // Without hardware, 5 s is converted to bar points and the result is clamped
                    // to 0..100. For example, a 200 s file loses 2.5 points.
                    var newProgressBarValue = _state.ProgressBarValue - 1.0 / _fileDuration.TotalSeconds * 100.0 * 5;
                    _state.SetProgressBarValue(Math.Max(0.0, Math.Min(100.0, newProgressBarValue)));
                    CustomYellowProgressBar.Value = _state.ProgressBarValue;
                    MainScreen._overlay._alfStepSixOverlay.CustomYellowProgressBar.Value = _state.ProgressBarValue;
                    UpdateProgressTimerText();
                }
            }
            catch (Exception e)
            {
                this.HandleLocalError(e, "while moving playing stream 5 seconds back", false);
            }
        }

        void MovePlayPositionForward(object sender, RoutedEventArgs e)
        {
            JumpPlayPositionForward();
        }

        /// <summary>
        /// Mirrors JumpPlayPositionBack but moves 5 s forward, capped at the stream's total time.
        /// For example, 198 s into a 200 s file becomes 200 s.
        /// </summary>
        public void JumpPlayPositionForward()
        {
            try
            {
                if (Settings.Default.useHardware)
                {
                    if (_stream != null && _outputDevice != null && _outputDevice.PlaybackState == PlaybackState.Playing)
                    {
                        _replayBlockedUntil = InOneMinute;
                        _outputDevice.Pause();
                        _stream.CurrentTime = TimeSpan.FromSeconds(
                            Math.Min(_stream.CurrentTime.TotalSeconds + 5, _stream.TotalTime.TotalSeconds));
                        _state.SetProgressBarValue(100.0 / _fileDuration.TotalSeconds * _stream.CurrentTime.TotalSeconds);
                        CustomYellowProgressBar.Value = _state.ProgressBarValue;
                        MainScreen._overlay._alfStepSixOverlay.CustomYellowProgressBar.Value = _state.ProgressBarValue;
                        UpdateProgressTimerText();
                        _outputDevice.Play();
                    }
                }
                else
                {
                    // Without hardware, 5 s worth of bar points is added and the result is clamped
                    // to 100. For example, a 400 s file gains 1.25 points.
                    var newProgressBarValue = _state.ProgressBarValue + 1.0 / _fileDuration.TotalSeconds * 100.0 * 5;
                    _state.SetProgressBarValue(Math.Max(0.0, Math.Min(100.0, newProgressBarValue)));
                    CustomYellowProgressBar.Value = _state.ProgressBarValue;
                    MainScreen._overlay._alfStepSixOverlay.CustomYellowProgressBar.Value = _state.ProgressBarValue;
                    UpdateProgressTimerText();
                }
            }
            catch (Exception e)
            {
                this.HandleLocalError(e, "while moving playing stream 5 seconds forward", false);
            }
        }

        /// <summary>
        /// Copies the selected index to the overlay's audiobook box while that page's update flag
        /// is raised, so the overlay does not react to the copy, then handles the change on this
        /// page.
        /// </summary>
        async void OnNewAudiobook(object sender, SelectionChangedEventArgs e)
        {
            if (AudiobookComboBoxUpdate)
            {
                return;
            }

            int selectedIndex = (sender as ComboBox).SelectedIndex;
            MainScreen._overlay._alfStepSixOverlay.AudiobookComboBoxUpdate = true;
            MainScreen._overlay._alfStepSixOverlay.AudiobookComboBox.SelectedIndex = selectedIndex;
            MainScreen._overlay._alfStepSixOverlay.AudiobookComboBoxUpdate = false;
            await OnNewAudiobookTask(sender, e);
        }

        /// <summary>
        /// Applies a new audiobook selection. It reloads the duration, restores the tick saved for
        /// the new combination, and then restarts, keeps or stops playback depending on the mode
        /// and the device state.
        /// </summary>
        public async Task OnNewAudiobookTask(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e != null && !e.HasChange(false))
                {
                    return;
                }

                UpdateAudiobookDuration();

                ALFLogger.Log($"ALFStep6 - New audiobook selected: {e.GetFirstNewItem()}");

                if (AudiobookComboBox.SelectedValue != null)
                {
                    ComboBoxItem temp = (ComboBoxItem)AudiobookComboBox.SelectedItem;
                    _state.SetAudiobook(temp.Tag.ToString());
                    
                    // The shared checkbox state is loaded from the allStates entry that matches
                    // both the new audiobook and the current loudness.
                    foreach (StepSixCommonState s in allStates)
                    {
                        if (s.audiobook == _state.audiobook && s.volume == _state.volume)
                        {
                            _state.SetCheckBoxState(s.isCheckBoxChecked);
                        }
                    }
                }
                
                if (Settings.Default.useHardware)
                {
                    if (_outputDevice != null)
                    {
                        if (_outputDevice.PlaybackState == PlaybackState.Playing)
                        {
                            // A different book restarts playback from the start, because
                            // StopAudiobook resets the bar. Picking the same book again lets the
                            // current playback continue.
                            if (_selectedAudiobook != AudiobookComboBox.SelectedValue.ToString())
                            {
                                ALFLogger.Log($"ALFPage6 - stopping played audiobook and starting newly selected one.");
                                StopAudiobook();
                                await PlayAudiobook_Step6();
                            }
                            else
                            {
                                ALFLogger.Log($"ALFPage6 - same audiobook was chosen, continue playing.");
                            }
                        }
                        else if (_outputDevice.PlaybackState == PlaybackState.Paused ||
                                 _outputDevice.PlaybackState == PlaybackState.Stopped)
                        {
                            // A paused or stopped device is stopped completely, so the next Start
                            // begins the new book from the beginning.
                            StopAudiobook();
                        }
                        else
                        {
                            ALFLogger.Log(
                                $"ALFPage6 - No reaction to new audiobook, because output device is not playing, but {_outputDevice.PlaybackState}..");
                        }
                    }
                    else
                    {
                        ALFLogger.Log(
                            $"ALFPage6 - No reaction to new audiobook, because no output device defined.");
                    }
                }
                else
                {
                    if (_currentPlayBackState == PlaybackState.Playing)
                    {
                        StopAudiobook();
                        await PlayAudiobook_Step6();
                    }
                    else
                    {
                        StopAudiobook();
                    }
                }
            }
            catch (Exception exception)
            {
                await this.HandleLocalError(exception, "while handling selection of another audiobook", false);
            }
        }

        /// <summary>
        /// Copies the selected loudness index to the overlay with its update flag raised, then
        /// handles the change here.
        /// </summary>
        private async void OnNewLoudness(object sender, SelectionChangedEventArgs e)
        {
            if (LoudnessComboBoxUpdate)
            {
                return;
            }

            int selectedIndex = (sender as ComboBox).SelectedIndex;
            MainScreen._overlay._alfStepSixOverlay.LoudnessComboBoxUpdate = true;
            MainScreen._overlay._alfStepSixOverlay.LoudnessComboBox.SelectedIndex = selectedIndex;
            MainScreen._overlay._alfStepSixOverlay.LoudnessComboBoxUpdate = false;
            await OnNewLoudnessTask(sender, e);
        }

        /// <summary>
        /// Applies a new loudness. It parses the Tag as a double, restores the saved tick for the
        /// combination, and restarts any running playback at the new loudness.
        /// </summary>
        public async Task OnNewLoudnessTask(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e != null && !e.HasChange(false))
                {
                    return;
                }

                string added = "?";
                if (e != null && e.AddedItems.Count > 0)
                {
                    added = ((ComboBoxItem)e.AddedItems[0]).Tag.ToString();
                }

                ALFLogger.Log($"ALFPage6.OnNewLoudness: Loudness has been set to {added}.");

                var comboBoxItem = (ComboBoxItem)e.GetFirstNewItem();
                string selectedAmount = comboBoxItem?.Tag.ToString();
                _state.SetVolume(double.Parse(selectedAmount.ToString()));

                foreach (StepSixCommonState s in allStates)
                {
                    if (s.audiobook == _state.audiobook && s.volume == _state.volume)
                    {
                        _state.SetCheckBoxState(s.isCheckBoxChecked);
                    }
                }

                if (Settings.Default.useHardware)
                {
                    if (_outputDevice != null)
                    {
                        if (_outputDevice.PlaybackState == PlaybackState.Playing)
                        {
                            // The bar value is saved around StopAudiobook, which resets it to 0.
                            // PlayAudiobook_Step6 then jumps back to the saved position, so a
                            // hardware playback continues where it was.
                            double progressBeforeStop = _state.ProgressBarValue;
                            StopAudiobook();
                            _state.SetProgressBarValue(progressBeforeStop);
                            await PlayAudiobook_Step6(null, _state.volume);
                        }
                        else if (_outputDevice.PlaybackState == PlaybackState.Paused)
                        {
                            // A paused device is stopped instead of resumed, because its stream
                            // was prepared for the old loudness.
                            StopAudiobook();
                        }
                    }
                }
                else
                {
                    if (_currentPlayBackState == PlaybackState.Playing)
                    {
                        // Without hardware, the restart is not preceded by saving the bar value,
                        // so the simulated bar begins again at 0.
                        StopAudiobook();
                        await PlayAudiobook_Step6(null, _state.volume);
                    }
                }
            }
            catch (Exception exception)
            {
                await this.HandleLocalError(exception, "while handling selection of another loudness", false);
            }
        }

        /// <summary>
        /// Collects every ticked combination into two lists of equal length, where matching indices
        /// belong together. Loudness values come back with " dB" appended, for example "65 dB".
        /// </summary>
        public ResultData_Step6 GetResult()
        {
            List<string> audiobooksList = new List<string>();
            List<string> loudnessList = new List<string>();

            foreach (StepSixCommonState temp in allStates)
            {
                if (temp.isCheckBoxChecked)
                {
                    audiobooksList.Add(temp.audiobook);
                    loudnessList.Add($"{temp.volume} dB");
                }
            }

            return new ResultData_Step6(
                new ReadOnlyCollection<string>(audiobooksList),
                new ReadOnlyCollection<string>(loudnessList)
            );
        }

        private bool _isActive;

        public bool IsActive
        {
            get { return _isActive; }
            // Deactivating the page stops any playback, and activating it starts nothing.
            set
            {
                _isActive = value;
                if (!_isActive)
                    StopAudiobook();
            }
        }
    }
}
