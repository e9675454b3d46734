/*
 * Plays a selected audiobook at the configured step-two volume, shows its progress and mirrors
 * every button, progress and timer change onto the step-two overlay of MainScreen. When
 * Settings.Default.useHardware is set, audio runs through an NAudio WaveOutEvent and WaveStream,
 * and a one-second timer reads progress from the stream position. Otherwise no audio plays and the
 * timer advances the progress value by one second's share of the file length. Progress is kept as
 * 0 to 100 in the shared StepTwoCheckBoxState, so a seek made while stopped or paused is applied
 * to the stream when playback next starts. The playSession counter lets a stop or a newer start
 * cancel an older start's wait for the end. replayBlockedUntil keeps the PlaybackStopped handler
 * from restarting playback for a minute after the page itself stops, pauses or moves the device.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Timers;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using smartALF.Hardware;
using static smartALF.Hardware.FTDIHelper;
using smartALF.Helpers;
using smartALF.Properties;
using Settings = smartALF.Properties.Settings;
using MessageBox = System.Windows.MessageBox;

using Timer = System.Timers.Timer;
using WaveOut = NAudio.Wave.WaveOut;
using Path = System.IO.Path;
using smartALF.AlfStepsOverlay;
using System.Linq;

namespace smartALF.ALFSteps
{
    public partial class AlfStepTwo : System.Windows.Controls.Page, IALFStep
    {
        /// <summary>
        /// Ticks once a second on a thread-pool thread, so Timer_Elapsed must marshal to the
        /// dispatcher before touching controls.
        /// </summary>
        public Timer timer;
        /// <summary>
        /// Output device of the hardware path. It is created lazily and kept across starts, and it
        /// is disposed and set to null on stop or natural end, so the next start creates a fresh
        /// one and subscribes PlaybackStopped again.
        /// </summary>
        public WaveOutEvent outputDevice;
        /// <summary>
        /// Audio prepared for the current hardware playback. Seeking writes its CurrentTime, and
        /// WaitForPlaybackEnd polls its Position against Length.
        /// </summary>
        public WaveStream stream;
        /// <summary>
        /// Length of the selected file. It is the divisor of every progress calculation and the
        /// total shown in the timer text.
        /// </summary>
        private TimeSpan fileDuration;
        /// <summary>
        /// What the user asked for, as opposed to what the device reports.
        /// OutputDevice_PlaybackStopped restarts playback only while this is Playing.
        /// </summary>
        private PlaybackState wantedPlaybackState = PlaybackState.Stopped;
        /// <summary>
        /// State the UI believes it is in. It is the only playback state the simulated path has,
        /// and it gates the seek handlers in the hardware path.
        /// </summary>
        public PlaybackState _currentPlayBackState;
        /// <summary>
        /// Length of the window in which a PlaybackStopped event is ignored after the page itself
        /// stops, pauses or moves the device.
        /// </summary>
        private static readonly TimeSpan ONE_MINUTE = TimeSpan.FromMinutes(1);
        /// <summary>
        /// Null means that no block is active. A date in the past is cleared by the next
        /// PlaybackStopped event, which is then treated as an unexpected stop.
        /// </summary>
        public DateTime? replayBlockedUntil = null;

        private double _volume = 65;
        /// <summary>
        /// Volume and audiobook key of the last hardware start. StartButtonClick resumes a paused
        /// device only if both still match the current setting and selection; otherwise it starts
        /// over.
        /// </summary>
        private string _selectedAudiobook;
        /// <summary>
        /// Shared with other code through its Changed event. It holds the check box state and the
        /// progress value, in percent.
        /// </summary>
        private StepTwoCheckBoxState _state;

        /// <summary>
        /// Set by the overlay while it mirrors its selection into this page's combo box, so
        /// OnNewAudiobook ignores that echo.
        /// </summary>
        public bool AudiobookComboBoxUpdate = false;
        /// <summary>
        /// Progress at the moment of the last hardware pause. PlayAudiobook_AfterPause compares
        /// against it to detect a drag made during the pause.
        /// </summary>
        private double progressBarValueAfterPause;
        /// <summary>
        /// Incremented by every stop and every hardware start. A wait begun under an older value
        /// therefore knows it has been replaced.
        /// </summary>
        private int playSession = 0;
        private const long OFFSET_BYTES_FOR_5_SECONDS = 220500L;


        /// <summary>
        /// The state object is shared, so the check box and the progress value survive when the
        /// page is recreated.
        /// </summary>
        public AlfStepTwo(StepTwoCheckBoxState checkBoxState)
        {
            _state = checkBoxState;

            InitializeComponent();
            LocalizeStrings();

            // The thumb is a part of the progress bar's control template, which exists only once
            // the bar is loaded, so the drag handlers are attached here.
            this.CustomYellowProgressBar.Loaded += (s, e) =>
            {

                // The template must contain an Ellipse named ProgressPlayer; otherwise the cast or
                // the handler attachment below throws.
                var player = (Ellipse)this.CustomYellowProgressBar.Template.FindName("ProgressPlayer", this.CustomYellowProgressBar);

                player.MouseLeftButtonDown += (playerS, playerE) =>
                {
                    // Marking the event handled stops it from reaching the progress bar itself.
                    // Capturing the mouse keeps move events coming when the pointer leaves the
                    // small thumb.
                    playerE.Handled = true;
                    player.CaptureMouse();
                    PausePlaybackForSeeking();
                };

                player.MouseMove += (playerS, playerE) =>
                {
                    if (player.IsMouseCaptured)
                    {
                        // The position is taken relative to the whole bar, not the thumb, so
                        // SeekToPosition can turn it into a fraction of the bar width.
                        SeekToPosition(playerE.GetPosition(CustomYellowProgressBar).X);
                    }
                };

                player.MouseLeftButtonUp += (playerS, playerE) =>
                {
                    player.ReleaseMouseCapture();
                    ResumePlaybackAfterSeeking();
                };

                player.TouchDown += (playerS, playerE) =>
                 {
                     // Touch drags mirror the mouse handlers: capture the finger's device, pause,
                     // seek on each move and resume on release.
                     playerE.Handled = true;
                     player.CaptureTouch(playerE.TouchDevice);
                     PausePlaybackForSeeking();
                 };

                player.TouchMove += (playerS, playerE) =>
                {
                    // Only the touch device captured on touch-down moves the thumb, so a second
                    // finger elsewhere is ignored.
                    if (playerE.TouchDevice.Captured == player)
                    {
                        SeekToPosition(playerE.GetTouchPoint(CustomYellowProgressBar).Position.X);
                    }
                };

                player.TouchUp += (playerS, playerE) =>
                {
                    player.ReleaseTouchCapture(playerE.TouchDevice);
                    ResumePlaybackAfterSeeking();
                };
            };

            // Keeps the check box in step when another holder of the same state toggles it.
            _state.Changed += State_Changed;

            // The one-second interval matches the simulated path, which adds one second's share of
            // the file length per tick.
            timer = new Timer(1000);
            timer.Elapsed += Timer_Elapsed;

            // Jumping is enabled only while something is playing; the start paths enable these
            // buttons and the stop and pause paths disable them again.
            MoveBackwardButton.IsEnabled = false;
            MoveForwardButton.IsEnabled = false;

            // Leaving the page stops and releases the audio device through Unload.
            Unloaded += AlfStepTwo_Unloaded;
        }

        private void PausePlaybackForSeeking()
        {
            // Pausing both the device and the timer keeps the timer from overwriting the thumb
            // position while the user drags it. When nothing is playing, dragging only changes the
            // stored progress value.
            if (_currentPlayBackState == PlaybackState.Playing && Settings.Default.useHardware && outputDevice != null && stream != null)
            {
                outputDevice.Pause();
                timer.Stop();
            }
        }

        private void SeekToPosition(double posX)
        {
            // Turns the pointer's x position into a fraction of the bar, clamped to 0..1. For
            // example, on a bar 400 wide, x = 100 gives 0.25, and with Maximum 100 the progress
            // value becomes 25.
            var value = posX / CustomYellowProgressBar.ActualWidth;
            value = Math.Max(0, Math.Min(1, value));

            _state.SetProgressBarValue(value * CustomYellowProgressBar.Maximum);
            CustomYellowProgressBar.Value = value * CustomYellowProgressBar.Maximum;
            MainScreen._overlay._alfStepTwoOverlay.CustomYellowProgressBar.Value = _state.ProgressBarValue;
            UpdateProgressTimerText();

            // The stream is moved only during hardware playback. Otherwise the stored progress is
            // applied by PlayAudiobook_Step2 or PlayAudiobook_AfterPause at the next start.
            if (_currentPlayBackState == PlaybackState.Playing && Settings.Default.useHardware && outputDevice != null && stream != null)
            {
                var newTime = TimeSpan.FromSeconds(value * stream.TotalTime.TotalSeconds);
                // The target time is kept 200 ms short of the end. For a 120 s file, dragging to
                // the very end places the stream at 119.8 s rather than at 120 s.
                var maxAllowed = stream.TotalTime - TimeSpan.FromMilliseconds(200);
                stream.CurrentTime = newTime < maxAllowed ? newTime : maxAllowed;
            }
        }

        private void ResumePlaybackAfterSeeking()
        {
            // The block is set even when nothing was paused, so a PlaybackStopped event arriving
            // within the next minute does not restart the book from the beginning.
            replayBlockedUntil = InOneMinute;

            if (_currentPlayBackState == PlaybackState.Playing && Settings.Default.useHardware && outputDevice != null && stream != null)
            {
                outputDevice.Play();
                timer.Start();
            }
        }

        public void UpdateTexts()
        {
            // Playback is stopped before strings are reloaded, because the playback label includes
            // the volume setting and a running book would otherwise keep its old volume.
            StopAudiobook();

            PauseButton.Visibility = Visibility.Hidden;
            StartButton.Visibility = Visibility.Visible;

            LocalizeStrings();
            MainScreen._overlay._alfStepTwoOverlay.LocalizeStrings();
        }

        private void State_Changed(object sender, EventArgs e)
        {
            // A state other than Checked shows as unchecked.
            FirstCheckBox.IsChecked = _state.checkBox == Enm_CheckBox.Checked;
        }

        private void CheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            _state.ToggleCheckBox();
        }

        public void LocalizeStrings()
        {
            LabelAudiobook.Text = AlfStepTwoLanguage.testingAudiobook.GetText();

            // The current VolumeStep2 value is formatted into both the label and its tooltip, so
            // these strings must be rebuilt whenever that setting changes.
            var level = Settings.Default.VolumeStep2;
            LabelPlayback.Content = AlfStepTwoLanguage.playback.GetText().FormatWith(level.ToString());
            LabelPlayback.ToolTip = AlfStepTwoLanguage.playbackTooltip.GetText().FormatWith(level.ToString());
            LabelPleasant.Text = CommonLangauge.checkPleasantlyLoud.GetText();
            LabelStep2.Content = AlfStepTwoLanguage.optionVolume.GetText();
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Timer events arrive on a worker thread; Invoke runs the update on the UI thread and
            // blocks the timer thread until it has finished.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                var playedTimeInSeconds = fileDuration.TotalSeconds;
                // Progress added per tick in the simulated path. For example, a 200 s file gives
                // 0.5 per one-second tick, so 100 is reached after 200 ticks.
                var progressBarIncrease = 100 / playedTimeInSeconds;

                // The end is detected one tick after the value reaches 100, so the full bar stays
                // visible for one second before the reset.
                if (_state.ProgressBarValue >= 100)
                {
                    ResetPlayerUiAfterEnd();
                }
                else
                {
                    if (Settings.Default.useHardware && stream != null)
                    {
                        // With hardware, progress is read from the stream rather than accumulated,
                        // so seeks and pauses stay accurate. For example, 30 s into a 120 s file
                        // gives 25, and the value is capped at 100.
                        _state.SetProgressBarValue(Math.Min(100, 100D * stream.CurrentTime.TotalSeconds / fileDuration.TotalSeconds));
                    }
                    else
                    {
                        _state.SetProgressBarValue(_state.ProgressBarValue + progressBarIncrease);
                    }
                    CustomYellowProgressBar.Value = _state.ProgressBarValue;
                    MainScreen._overlay._alfStepTwoOverlay.CustomYellowProgressBar.Value = _state.ProgressBarValue;
                    UpdateProgressTimerText();
                }
            }));
        }

        /// <summary>
        /// Kehrt nach dem Ende der Wiedergabe in den Grundzustand zurück: Buttons,
        /// Ladebalken und Zeitanzeige werden zurückgesetzt.
        /// </summary>
        private void ResetPlayerUiAfterEnd()
        {
            // Also stops the timer, so the reset runs once. Both wanted and current states become
            // Stopped, which keeps the PlaybackStopped handler from restarting playback.
            timer.Stop();
            wantedPlaybackState = PlaybackState.Stopped;
            _currentPlayBackState = PlaybackState.Stopped;
            _state.SetProgressBarValue(0);
            CustomYellowProgressBar.Value = 0;
            MainScreen._overlay._alfStepTwoOverlay.CustomYellowProgressBar.Value = 0;
            UpdateProgressTimerText();

            MoveForwardButton.IsEnabled = false;
            MoveBackwardButton.IsEnabled = false;
            MainScreen._overlay._alfStepTwoOverlay.MoveForwardButton.IsEnabled = false;
            MainScreen._overlay._alfStepTwoOverlay.MoveBackwardButton.IsEnabled = false;

            PauseButton.Visibility = Visibility.Hidden;
            StartButton.Visibility = Visibility.Visible;
            MainScreen._overlay._alfStepTwoOverlay.PauseButton.Visibility = Visibility.Hidden;
            MainScreen._overlay._alfStepTwoOverlay.StartButton.Visibility = Visibility.Visible;
        }

        public void FillWhiteDropDownMenu(System.Windows.Controls.ComboBox comboBox, string[] items)
        {
            // The list is rebuilt from scratch, and items must not be empty, because Last throws
            // InvalidOperationException on an empty array.
            comboBox.Items.Clear();

            var separatorStyle = System.Windows.Application.Current.FindResource("blackSeparatorStyle") as Style;
            var lastItem = items.Last();

            for (int i = 0; i < items.Length; ++i)
            {
                System.Windows.Controls.ComboBoxItem comboBoxItem = new System.Windows.Controls.ComboBoxItem();
                // Items are labelled by their 1-based position, and the Tag carries the key used
                // to look up the file name in HearingAidsHelper.Data.Audiobooks.
                comboBoxItem.Content = HearingAidLanguage.audiobook.GetText().FormatWith(i + 1);
                comboBoxItem.Tag = items[i];
                comboBox.Items.Add(comboBoxItem);

                // A separator follows every item except the last. For three items the combo box
                // holds five entries: item, separator, item, separator, item. The test compares
                // values, so an earlier item equal to the last one also gets no separator.
                if (!items[i].Equals(lastItem))
                {
                    var separatorItem = new System.Windows.Controls.ComboBoxItem { Style = separatorStyle };
                    comboBox.Items.Add(separatorItem);
                }
            }
            comboBox.SelectedIndex = 0;

            // Only this page's own audiobook box refreshes the shown duration; other boxes filled
            // through this method just get their items.
            if (comboBox == AudiobookComboBox)
            {
                UpdateAudiobookDuration();
            }
        }

        private async void StartButton_OnClick(object sender, RoutedEventArgs e)
        {
            await StartButtonClick();
        }

        public async Task StartButtonClick()
        {
            StartButton.Visibility = Visibility.Hidden;
            PauseButton.Visibility = Visibility.Visible;
            MainScreen._overlay._alfStepTwoOverlay.StartButton.Visibility = Visibility.Hidden;
            MainScreen._overlay._alfStepTwoOverlay.PauseButton.Visibility = Visibility.Visible;

            // Resumes a paused device only if neither the volume setting nor the selection has
            // changed since it started. For example, if the volume changed from 65 to 70 during
            // the pause, this test fails and PlayAudiobook_Step2 rebuilds the stream with the new
            // gain from the stored progress.
            if (outputDevice != null &&
                outputDevice.PlaybackState == PlaybackState.Paused &&
                _volume == Settings.Default.VolumeStep2)
            {
                var currentAudiobook = (System.Windows.Controls.ComboBoxItem)AudiobookComboBox.SelectedItem;
                if (_selectedAudiobook == currentAudiobook.Tag.ToString())
                {
                    PlayAudiobook_AfterPause();
                    return;
                }
            }
            // The simulated path keeps no device, so its resume check uses only the UI state.
            if (_currentPlayBackState == PlaybackState.Paused && !Settings.Default.useHardware)
            {
                PlayAudiobook_AfterPause();
                return;
            }
            // Any other case starts playback, which, with hardware, prepares a new stream and
            // waits for it to end.
            await PlayAudiobook_Step2();
        }

        private async Task PlayAudiobook_Step2(string strSelectedAudiobook = null)
        {
            try
            {
                if (Settings.Default.useHardware)
                {
                    wantedPlaybackState = PlaybackState.Playing;
                    _currentPlayBackState = PlaybackState.Playing;
                    StartButton.Visibility = Visibility.Hidden;
                    PauseButton.Visibility = Visibility.Visible;
                    MainScreen._overlay._alfStepTwoOverlay.StartButton.Visibility = Visibility.Hidden;
                    MainScreen._overlay._alfStepTwoOverlay.PauseButton.Visibility = Visibility.Visible;
                    MoveForwardButton.IsEnabled = true;
                    MoveBackwardButton.IsEnabled = true;
                    MainScreen._overlay._alfStepTwoOverlay.MoveForwardButton.IsEnabled = true;
                    MainScreen._overlay._alfStepTwoOverlay.MoveBackwardButton.IsEnabled = true;

                    // Callers may pass a key; otherwise the combo box selection is used. A key
                    // missing from the dictionary throws, and the outer catch reports it.
                    if (string.IsNullOrWhiteSpace(strSelectedAudiobook))
                    {
                        var currentAudiobook = (System.Windows.Controls.ComboBoxItem)AudiobookComboBox.SelectedItem;
                        strSelectedAudiobook = currentAudiobook.Tag.ToString();
                    }

                    var strSelectedAudiobookFilename = HearingAidsHelper.Data.Audiobooks[strSelectedAudiobook];

                    // Audiobooks are looked up in an audiobooks folder beside the executing
                    // assembly.
                    var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "audiobooks", strSelectedAudiobookFilename);


                    var volume = Settings.Default.VolumeStep2;

                    ALFLogger.Log($"ALFPage2.PlayAudiobook_Step2: Going to play \"{strSelectedAudiobook}\" = \"{strSelectedAudiobookFilename}\" at volume {volume} dB.");


                    // Recorded so that StartButtonClick can tell later whether a pause can simply
                    // be resumed.
                    _volume = volume;
                    _selectedAudiobook = strSelectedAudiobook;

                    // The helper returns the stream, its duration and a gain value; the gain is
                    // handed to BitMaskHelper before the device starts.
                    var bytesGainStreamAndDuration = Player.PreparePlayingFromFile_Binaural_WithOneChannel(path, volume.ToFloat());
                    stream = bytesGainStreamAndDuration.Stream;
                    fileDuration = bytesGainStreamAndDuration.Duration;
                    UpdateProgressTimerText();

                    BitMaskHelper.SetGain(bytesGainStreamAndDuration.Gain);


                    if (outputDevice == null) //Otherwise the audio device cuts the audio signal to the speakers during speaker change. So playback will not be played anymore with hearing aid even if actual speaker gets output again, because it already has ended (it is not paused or stopped, but ended).
                    {
                        outputDevice = Player.GetWaveDevice();
                        outputDevice.PlaybackStopped += OutputDevice_PlaybackStopped;
                    }


                    // A device that is already playing is left alone, and this call does not wait
                    // for an end.
                    if (outputDevice.PlaybackState == PlaybackState.Playing)
                    {
                        return;
                    }

                    // A paused device must be stopped before it can be initialised again. The block
                    // keeps the resulting PlaybackStopped event from restarting playback.
                    if (outputDevice.PlaybackState == PlaybackState.Paused)
                    {
                        replayBlockedUntil = InOneMinute;
                        outputDevice.Stop();
                    }


                    // Init always runs on a stopped or newly created device; the branch above
                    // stops a paused one first.
                    outputDevice.Init(stream);
                    var session = playSession;
                    try
                    {
                        ALFLogger.Log("ALFStep2.PlayAudiobook_Step2: Start playing ...");


                        // A progress value set by seeking or jumping while stopped is turned into
                        // a start time. For example, 40 on a 150 s stream starts at 60 s.
                        if (_state.ProgressBarValue != 0)
                        {
                            stream.CurrentTime = TimeSpan.FromSeconds((_state.ProgressBarValue / 100D) * stream.TotalTime.TotalSeconds);
                        }

                        // The new session number is taken just before Play, so any older wait sees
                        // a different value and gives up.
                        session = ++playSession;
                        outputDevice.Play();
                        timer.Start();
                    }
                    catch (NAudio.MmException ex)
                    {
                        await this.HandleLocalError(ex, "while playing audiobook in step 2");
                    }


                    // The wait returns false when StopAudiobook or a newer start replaced this
                    // playback. That playback must then keep its device, so this call returns
                    // without cleanup.
                    if (!await WaitForPlaybackEnd(session))
                    {
                        // Ein neuer Play-Aufruf (oder ein Stop) hat die Wiedergabe ersetzt.
                        return;
                    }


                    ALFLogger.Log("ALFStep2.PlayAudiobook_Step2: Playing finished");
                    // After a natural end the UI resets, and the device and stream are released,
                    // so the next start builds them anew.
                    ResetPlayerUiAfterEnd();
                    if (outputDevice != null)
                    {
                        outputDevice.Stop();
                        outputDevice.Dispose();
                        outputDevice = null;
                    }
                    if (stream != null)
                    {
                        stream.Dispose();
                        stream = null;
                    }
                }
                else
                {
                    // The simulated path opens the file only to read its length; no audio is
                    // played.
                    var currentAudiobook = (System.Windows.Controls.ComboBoxItem)AudiobookComboBox.SelectedItem;
                    using (var audiofile = new AudioFileReader(
                        Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "audiobooks",
                            HearingAidsHelper.Data.Audiobooks[currentAudiobook.Tag.ToString()])))
                    {
                        fileDuration = audiofile.TotalTime;
                    }
                    UpdateProgressTimerText();

                    _currentPlayBackState = PlaybackState.Playing;
                    MoveForwardButton.IsEnabled = true;
                    MoveBackwardButton.IsEnabled = true;
                    MainScreen._overlay._alfStepTwoOverlay.MoveForwardButton.IsEnabled = true;
                    MainScreen._overlay._alfStepTwoOverlay.MoveBackwardButton.IsEnabled = true;
                    StartButton.Visibility = Visibility.Hidden;
                    PauseButton.Visibility = Visibility.Visible;
                    MainScreen._overlay._alfStepTwoOverlay.StartButton.Visibility = Visibility.Hidden;
                    MainScreen._overlay._alfStepTwoOverlay.PauseButton.Visibility = Visibility.Visible;
                    timer.Start();
                    // Keeps this task pending for the nominal length; the timer drives the
                    // progress and detects the end.
                    await Task.Delay(fileDuration);
                }
            }
            catch (Exception ex)
            {
                await this.HandleLocalError(ex, "while playing audiobook in step 2");
            }
        }

        /// <summary>
        /// Wartet auf das Ende der aktuellen Wiedergabe.
        /// </summary>
        /// <returns><c>true</c>, wenn die Wiedergabe regulär zu Ende ging.
        /// <c>false</c>, wenn in der Zwischenzeit eine neue Wiedergabe gestartet bzw. die alte gestoppt wurde.</returns>
        private async Task<bool> WaitForPlaybackEnd(int session)
        {
            try
            {
                // Polls every 50 ms until the stream has been read to its end. The loop also exits
                // early if the session changes or the stream is released. While paused, the
                // position stands still, so the loop keeps waiting.
                while (session == playSession && stream != null && stream.Position < stream.Length)
                {
                    await Task.Delay(50);
                }

                if (session != playSession || stream == null)
                {
                    return false;
                }

                // Das Ende von PlaybackStopped soll nicht die nächste Wiedergabe auslösen.
                replayBlockedUntil = InOneMinute;

                // Warten, bis die Ausgabe tatsächlich zu Ende ist.
                for (int i = 0; i < 60 && session == playSession && outputDevice != null &&
                                outputDevice.PlaybackState != PlaybackState.Stopped; i++)
                {
                    await Task.Delay(50);
                }

                // A stop or new start during those 3 s still makes the result false.
                return session == playSession;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
        }

        private static string FormatMinutesSeconds(TimeSpan time)
        {
            // Negative times show as 0:00.
            if (time < TimeSpan.Zero)
            {
                time = TimeSpan.Zero;
            }

            // Minutes are not wrapped into hours. For example, 125 s gives 2:05 and 3725 s gives
            // 62:05.
            return $"{(int)time.TotalMinutes}:{time.Seconds:00}";
        }

        public void UpdateProgressTimerText()
        {
            // Progress is clamped to 0..100 before it is turned into elapsed time. For example, 40
            // on a 150 s file gives 1:00 / 2:30.
            var progressPercent = Math.Max(0, Math.Min(100, _state.ProgressBarValue)) / 100D;
            var currentTime = TimeSpan.FromSeconds(fileDuration.TotalSeconds * progressPercent);
            var itemTimerText = $"{FormatMinutesSeconds(currentTime)} / {FormatMinutesSeconds(fileDuration)}";
            ProgressTimer.Text = itemTimerText;

            // Unlike other overlay accesses in this class, this one tolerates a missing overlay.
            var overlayStep2 = MainScreen._overlay?._alfStepTwoOverlay;
            if (overlayStep2 != null)
            {
                overlayStep2.ProgressTimer.Text = itemTimerText;
            }
        }

        private void UpdateAudiobookDuration()
        {
            try
            {
                // Cleared first, so a missing selection, an unknown key or an unreadable file all
                // show 0:00 as the total.
                fileDuration = TimeSpan.Zero;
                var selectedAudiobook = AudiobookComboBox.SelectedItem as System.Windows.Controls.ComboBoxItem;
                // A separator entry has no Tag, so selecting one leaves the duration at zero
                // instead of throwing.
                if (selectedAudiobook != null &&
                    selectedAudiobook.Tag != null &&
                    HearingAidsHelper.Data.Audiobooks.ContainsKey(selectedAudiobook.Tag.ToString()))
                {
                    using (var audiofile = new AudioFileReader(
                        Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "audiobooks",
                            HearingAidsHelper.Data.Audiobooks[selectedAudiobook.Tag.ToString()])))
                    {
                        fileDuration = audiofile.TotalTime;
                    }
                }
            }
            catch (Exception ex)
            {
                ALFLogger.Log("AlfStepTwo.UpdateAudiobookDuration error: " + ex.FullMessage_ForLog());
                fileDuration = TimeSpan.Zero;
            }

            UpdateProgressTimerText();
        }

        /// <summary>
        /// Each read gives a fresh deadline one minute from now; the callers store it in
        /// replayBlockedUntil.
        /// </summary>
        public DateTime InOneMinute => DateTime.Now + ONE_MINUTE; //These properties are needed because this bug: https://naudio.codeplex.com/workitem/9097

        private async void OutputDevice_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            // Acts only when the user still wants playback. Stops requested through pause or stop
            // have already moved wantedPlaybackState away from Playing.
            if (wantedPlaybackState == PlaybackState.Playing)
            {
                if (replayBlockedUntil != null)
                {
                    // An expired block is cleared and the event is treated as an unexpected stop;
                    // within the minute the event is ignored.
                    if (replayBlockedUntil < DateTime.Now)
                    {
                        replayBlockedUntil = null;
                    }
                    else
                    {
                        return;
                    }
                }

                //Otherwise audio is played two times
                StopAudiobook();

                // StopAudiobook has reset the progress, so the restart begins at the start of the
                // selected book with a new device.
                await PlayAudiobook_Step2();
            }
        }

        public void StopAudiobook(string name = "while stopping audiobook")
        {
            try
            {
                // Incremented first, so a pending WaitForPlaybackEnd returns false and does not
                // reset the UI or dispose a device created later.
                playSession++;
                wantedPlaybackState = PlaybackState.Stopped;
                _currentPlayBackState = PlaybackState.Stopped;
                MoveForwardButton.IsEnabled = false;
                MoveBackwardButton.IsEnabled = false;
                MainScreen._overlay._alfStepTwoOverlay.MoveForwardButton.IsEnabled = false;
                MainScreen._overlay._alfStepTwoOverlay.MoveBackwardButton.IsEnabled = false;
                PauseButton.Visibility = Visibility.Hidden;
                StartButton.Visibility = Visibility.Visible;
                MainScreen._overlay._alfStepTwoOverlay.PauseButton.Visibility = Visibility.Hidden;
                MainScreen._overlay._alfStepTwoOverlay.StartButton.Visibility = Visibility.Visible;
                // Stopping always rewinds to the start; only pausing keeps the position.
                _state.SetProgressBarValue(0);
                CustomYellowProgressBar.Value = _state.ProgressBarValue;
                MainScreen._overlay._alfStepTwoOverlay.CustomYellowProgressBar.Value = _state.ProgressBarValue;
                UpdateProgressTimerText();


                if (outputDevice != null)
                {
                    // Stop can raise PlaybackStopped; the block makes the handler ignore it.
                    // Disposing and clearing the device forces the next start to create and
                    // subscribe a new one.
                    replayBlockedUntil = InOneMinute;
                    outputDevice.Stop();
                    outputDevice.Dispose();
                    outputDevice = null;
                }
                if (stream != null)
                {
                    stream.Dispose();
                    stream = null;
                }
                if (timer != null)
                {
                    timer.Stop();
                }
            }
            catch (Exception ex)
            {
                // Error reporting is not awaited, so callers continue synchronously.
                _ = this.HandleLocalError(ex, name);
            }
        }

        private void PauseAudiobook()
        {
            try
            {
                wantedPlaybackState = PlaybackState.Paused; //Muss hier schon gesetzt werden, damit beim späteren Beenden dieses Ereignis nicht erneut aufgerufen wird. Gefahr eines Deadlocks.
                _currentPlayBackState = PlaybackState.Paused;
                MoveForwardButton.IsEnabled = false;
                MoveBackwardButton.IsEnabled = false;
                MainScreen._overlay._alfStepTwoOverlay.MoveForwardButton.IsEnabled = false;
                MainScreen._overlay._alfStepTwoOverlay.MoveBackwardButton.IsEnabled = false;

                if (Settings.Default.useHardware)
                {
                    // Pause runs only on a device that is not already paused; the block keeps the
                    // resulting events from restarting playback.
                    if (outputDevice != null && outputDevice.PlaybackState != PlaybackState.Paused) //Necessary to avoid crash, if outputDevice has not been played at all before.
                    {
                        replayBlockedUntil = InOneMinute;
                        outputDevice.Pause();
                    }
                    timer.Stop();
                    // Stored so PlayAudiobook_AfterPause can tell whether the user dragged the
                    // thumb during the pause.
                    progressBarValueAfterPause = _state.ProgressBarValue;
                }
                else
                {
                    timer.Stop();
                }
            }
            catch (Exception ex)
            {
                _ = this.HandleLocalError(ex, "while pausing audiobook");
            }
        }

        private void PlayAudiobook_AfterPause()
        {
            try
            {
                wantedPlaybackState = PlaybackState.Playing;
                _currentPlayBackState = PlaybackState.Playing;
                MoveForwardButton.IsEnabled = true;
                MoveBackwardButton.IsEnabled = true;
                MainScreen._overlay._alfStepTwoOverlay.MoveForwardButton.IsEnabled = true;
                MainScreen._overlay._alfStepTwoOverlay.MoveBackwardButton.IsEnabled = true;

                if (Settings.Default.useHardware)
                {
                    // This resume path expects a device to exist, as StartButtonClick checks
                    // before calling it. A device that is not paused is left as it is.
                    if (outputDevice.PlaybackState == PlaybackState.Paused)
                    {
                        // A changed value means the user dragged the thumb while paused. For
                        // example, after pausing at 30 and dragging to 55, the stream moves to 55%
                        // of its length before Play.
                        if (progressBarValueAfterPause != _state.ProgressBarValue)
                        {
                            stream.CurrentTime = TimeSpan.FromSeconds((_state.ProgressBarValue / 100D) * stream.TotalTime.TotalSeconds);
                        }
                        outputDevice.Play();
                        timer.Start();
                    }
                }
                else
                {
                    // The simulated path resumes from the stored progress value, which the timer
                    // keeps advancing.
                    timer.Start();
                }
            }
            catch (Exception ex)
            {
                _ = this.HandleLocalError(ex, "while playing audiobook after pause");
            }
        }

        private void PauseButton_OnClick(object sender, RoutedEventArgs e)
        {
            PauseButtonClick();
        }

        public void PauseButtonClick()
        {
            try
            {
                // The buttons are switched before pausing, so the UI shows the paused state even
                // if pausing fails.
                PauseButton.Visibility = Visibility.Hidden;
                StartButton.Visibility = Visibility.Visible;
                MainScreen._overlay._alfStepTwoOverlay.PauseButton.Visibility = Visibility.Hidden;
                MainScreen._overlay._alfStepTwoOverlay.StartButton.Visibility = Visibility.Visible;
                PauseAudiobook();
            }
            catch (Exception ex)
            {
                _ = this.HandleLocalError(ex, "while trying to pause audiobook");
            }
        }

        /// <summary>
        /// An indeterminate (null) check box counts as unchecked.
        /// </summary>
        public bool IsCheckBoxChecked => FirstCheckBox.IsChecked.GetValueOrDefault();

        private void AlfStepTwo_Unloaded(object sender, RoutedEventArgs e)
        {
            Unload();
        }

        /// <summary>
        /// Called on the Unloaded event and usable directly. Leaves the page stopped and rewound
        /// with the start button visible.
        /// </summary>
        public void Unload()
        {
            PauseButton.Visibility = Visibility.Hidden;
            StartButton.Visibility = Visibility.Visible;
            MainScreen._overlay._alfStepTwoOverlay.PauseButton.Visibility = Visibility.Hidden;
            MainScreen._overlay._alfStepTwoOverlay.StartButton.Visibility = Visibility.Visible;
            StopAudiobook();
            _state.SetProgressBarValue(0);
            CustomYellowProgressBar.Value = _state.ProgressBarValue;
            MainScreen._overlay._alfStepTwoOverlay.CustomYellowProgressBar.Value = _state.ProgressBarValue;
        }

        private void MovePlayPositionBack(object sender, RoutedEventArgs e)
        {
            JumpPlayPositionBack();
        }

        public void JumpPlayPositionBack()
        {
            try
            {
                if (Settings.Default.useHardware)
                {
                    // Jumping works only while the device is playing. The device is paused around
                    // the move, and the block keeps that pause from triggering a restart.
                    if (stream != null && outputDevice != null && outputDevice.PlaybackState == PlaybackState.Playing)
                    {
                        replayBlockedUntil = InOneMinute;
                        outputDevice.Pause();
                        // Moves back five seconds but not before zero. For example, on a 200 s
                        // file at 12 s the stream moves to 7 s and the progress becomes 3.5.
                        stream.CurrentTime = TimeSpan.FromSeconds(Math.Max(stream.CurrentTime.TotalSeconds - 5, 0));
                        _state.SetProgressBarValue((100D / fileDuration.TotalSeconds) * stream.CurrentTime.TotalSeconds);
                        CustomYellowProgressBar.Value = _state.ProgressBarValue;
                        MainScreen._overlay._alfStepTwoOverlay.CustomYellowProgressBar.Value = _state.ProgressBarValue;
                        UpdateProgressTimerText();
                        outputDevice.Play();
                    }
                }
                else
                {
                    // Five seconds expressed as progress points. For example, a 200 s file gives
                    // 100 / 200 × 5 = 2.5 points, and the result is clamped to 0..100.
                    var newValue = _state.ProgressBarValue - (100 / fileDuration.TotalSeconds) * 5; //entspricht jeweils fünf Sekunden
                    _state.SetProgressBarValue(Math.Max(0, Math.Min(100, newValue)));
                    CustomYellowProgressBar.Value = _state.ProgressBarValue;
                    MainScreen._overlay._alfStepTwoOverlay.CustomYellowProgressBar.Value = _state.ProgressBarValue;
                    UpdateProgressTimerText();
                }
            }
            catch (Exception ex)
            {
                _ = this.HandleLocalError(ex, "while moving playing stream 5 seconds back");
            }
        }

        private void MovePlayPositionForward(object sender, RoutedEventArgs e)
        {
            JumpPlayPositionForward();
        }

        public void JumpPlayPositionForward()
        {
            try
            {
                if (Settings.Default.useHardware)
                {
                    if (stream != null && outputDevice != null && outputDevice.PlaybackState == PlaybackState.Playing)
                    {
                        replayBlockedUntil = InOneMinute;
                        outputDevice.Pause();
                        // Moves forward five seconds but not past the stream length. For example,
                        // at 198 s of 200 s the stream goes to 200 s, progress becomes 100, and
                        // the next timer tick resets the UI.
                        stream.CurrentTime = TimeSpan.FromSeconds(Math.Min(stream.CurrentTime.TotalSeconds + 5, stream.TotalTime.TotalSeconds));
                        _state.SetProgressBarValue((100D / fileDuration.TotalSeconds) * stream.CurrentTime.TotalSeconds);
                        CustomYellowProgressBar.Value = _state.ProgressBarValue;
                        MainScreen._overlay._alfStepTwoOverlay.CustomYellowProgressBar.Value = _state.ProgressBarValue;
                        UpdateProgressTimerText();
                        outputDevice.Play();
                    }
                }
                else
                {
                    // Same five-second conversion as the backward jump; a jump past the end clamps
                    // at 100, which the timer then treats as finished.
                    var newValue = _state.ProgressBarValue + (100 / fileDuration.TotalSeconds) * 5; //entspricht jeweils fünf Sekunden
                    _state.SetProgressBarValue(Math.Max(0, Math.Min(100, newValue)));
                    CustomYellowProgressBar.Value = _state.ProgressBarValue;
                    MainScreen._overlay._alfStepTwoOverlay.CustomYellowProgressBar.Value = _state.ProgressBarValue;
                    UpdateProgressTimerText();
                }
            }
            catch (Exception ex)
            {
                _ = this.HandleLocalError(ex, "while moving playing stream 5 seconds forward");
            }
        }

        private async void OnNewAudiobook(object sender, SelectionChangedEventArgs e) //In step 2 this is not done by button click. onClick() - method does not exist. Instead the combobox change selection event determines this.
        {
            // Set while the overlay copies its selection here; returning avoids handling the same
            // change twice.
            if (AudiobookComboBoxUpdate == true)
            {
                return;
            }
            var selectedIndex = (sender as System.Windows.Controls.ComboBox).SelectedIndex;
            // The overlay's own flag is raised around the assignment, so the overlay's selection
            // handler does not copy the index back and start a loop.
            MainScreen._overlay._alfStepTwoOverlay.AudiobookComboboxUpdate = true; //If not being set, a circular update loop will take place
            MainScreen._overlay._alfStepTwoOverlay.AudiobookComboBox.SelectedIndex = selectedIndex; //https://stackoverflow.com/questions/1488907/wpf-combobox-selectionchanged-fires-twice
            MainScreen._overlay._alfStepTwoOverlay.AudiobookComboboxUpdate = false;
            // The sender's SelectedIndex counts separator entries as well, so the overlay box must
            // be filled the same way for the indexes to match.
            await OnNewAudiobookTask(sender, e);
        }

        public async Task OnNewAudiobookTask(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Null event arguments are allowed, for callers that invoke this directly.
                if (e != null && !e.HasChange())
                {
                    return;
                }
                // The duration is refreshed before any restart, so the timer text shows the new
                // book's length.
                UpdateAudiobookDuration();
                if (Settings.Default.useHardware)
                {
                    if (outputDevice != null)
                    {
                        // A playing book is replaced by the new one from the start. A paused or
                        // stopped device is only released, so the next start plays the new book
                        // instead of resuming the old one. Without a device, only the duration
                        // changes.
                        if (outputDevice.PlaybackState == PlaybackState.Playing)
                        {
                            StopAudiobook();
                            await PlayAudiobook_Step2();
                        }
                        else if (outputDevice.PlaybackState == PlaybackState.Paused ||
                                 outputDevice.PlaybackState == PlaybackState.Stopped)
                        {
                            StopAudiobook();
                        }
                    }
                }
                else
                {
                    // The simulated path uses the UI state for the same decision: restart if
                    // playing, otherwise stop and rewind.
                    if (_currentPlayBackState == PlaybackState.Playing)
                    {
                        StopAudiobook();
                        await PlayAudiobook_Step2();
                    }
                    else
                    {
                        StopAudiobook();
                    }
                }
            }
            catch (Exception ex)
            {
                _ = this.HandleLocalError(ex, "while handling selection of another audiobook");
            }
        }

        private bool _isActive;

        public bool IsActive
        {
            get => _isActive;
            // Deactivating the step stops and rewinds playback; activating it starts nothing.
            set
            {
                _isActive = value;
                if (!_isActive)
                {
                    StopAudiobook();
                }
            }
        }
    }
}
