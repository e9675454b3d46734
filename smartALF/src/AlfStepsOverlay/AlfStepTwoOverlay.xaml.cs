/*
 * Acts as the volume-step overlay and forwards its buttons, audiobook choice and progress-bar
 * dragging to ALFPage.Instance._alfStepTwo. It also keeps one check box in sync with a shared
 * StepTwoCheckBoxState. Dragging the progress thumb runs in three steps, shared by mouse and
 * touch. Press pauses output and the timer when hardware playback is running. Move maps the
 * pointer position to a ratio, updates both progress bars and the timer text, and seeks the
 * stream. Release sets the replay block time and resumes playback.
 */
using NAudio.Wave;

using smartALF.Helpers;
using smartALF.Hardware;
using smartALF.Model;
using smartALF.Properties;
using Settings = smartALF.Properties.Settings;
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace smartALF.AlfStepsOverlay
{
    public partial class AlfStepTwoOverlay : System.Windows.Controls.Page
    {
        #region Variables

        private readonly StepTwoCheckBoxState _state;

        /// <summary>
        /// While true, OnNewAudiobook ignores selection changes.
        /// </summary>
        public bool AudiobookComboboxUpdate;

        private const long OFFSET_BYTES_FOR_5_SECONDS = 220500;

        #endregion
        public AlfStepTwoOverlay(Helpers.StepTwoCheckBoxState checkBoxState)
        {
            _state = checkBoxState;
            InitializeComponent();
            LocalizeStrings();
            // The jump buttons start disabled, and this class never enables them itself.
            MoveBackwardButton.IsEnabled = false;
            MoveForwardButton.IsEnabled = false;
            Unloaded += AlfStepTwo_Unloaded;
            _state.Changed += State_Changed;

            // The thumb Ellipse belongs to the bar's control template, so it is looked up once the
            // bar has loaded rather than in the constructor.
            CustomYellowProgressBar.Loaded += (s, e) => {

                var player = (Ellipse)CustomYellowProgressBar.Template.FindName("ProgressPlayer", CustomYellowProgressBar);

                player.MouseLeftButtonDown += (playerS, playerE) => {
                    // Marks the press handled so it stops routing further, and captures the mouse
                    // so moves outside the thumb still reach it.
                    playerE.Handled = true;
                    player.CaptureMouse();
                    InteractionStarted();
                };

                player.MouseMove += (playerS, playerE) => {
                    // Moves are ignored unless this thumb holds the capture taken on press.
                    if (player.IsMouseCaptured) UpdatePosition(playerE.GetPosition(CustomYellowProgressBar).X);
                };

                player.MouseLeftButtonUp += (playerS, playerE) => {
                    player.ReleaseMouseCapture();
                    InteractionEnded();
                };

                player.TouchDown += (playerS, playerE) => {
                    playerE.Handled = true;
                    player.CaptureTouch(playerE.TouchDevice);
                    InteractionStarted();
                };

                player.TouchMove += (playerS, playerE) => {
                    // Only the touch device captured on TouchDown drives the position, so other
                    // fingers do nothing.
                    if (playerE.TouchDevice.Captured == player) UpdatePosition(playerE.GetTouchPoint(CustomYellowProgressBar).Position.X);
                };

                player.TouchUp += (playerS, playerE) => {
                    player.ReleaseTouchCapture(playerE.TouchDevice);
                    InteractionEnded();
                };
            };
        }


        private void State_Changed(object sender, EventArgs e)
        {
            FirstCheckBox.IsChecked = _state.checkBox == Enm_CheckBox.Checked;
        }

        private void CheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            _state.ToggleCheckBox();
        }


        public void LocalizeStrings()
        {
            // Reads the saved step-two volume once and formats it into both the label text and its
            // tooltip.
            var lv = Settings.Default.VolumeStep2;
            LabelPlayback.Text = AlfStepTwoLanguage.playback.GetText().FormatWith(lv.ToString());
            LabelPlayback.ToolTip = AlfStepTwoLanguage.playbackTooltip.GetText().FormatWith(lv.ToString());
            LabelPleasant.Text = CommonLangauge.checkPleasantlyLoud.GetText();
            LabelStepTwo.Content = AlfStepTwoLanguage.optionVolume.GetText();
        }

        /// <summary>
        /// Each entry shows a 1-based numbered audiobook label and carries its string in Tag.
        /// Separators go between entries, so entry i sits at combo index 2*i. For three items the
        /// order is entry, separator, entry, separator, entry. An empty array throws from Last().
        /// </summary>
        public void FillWhiteDropDownMenu(ComboBox comboBox, string[] items)
        {
            comboBox.Items.Clear();
            var separatorStyle = Application.Current.FindResource("blackSeparatorStyle") as Style;
            var last = items.Last();

            for (int i = 0; i < items.Length; i++)
            {
                var item = new ComboBoxItem();
                item.Content = HearingAidLanguage.audiobook.GetText().FormatWith(i + 1);
                item.Tag = items[i];
                comboBox.Items.Add(item);

                // Compares by value, so any earlier item equal to the last string also gets no
                // separator.
                if (!items[i].Equals(last))
                {
                    var separator = new ComboBoxItem
                    {
                        Style = separatorStyle
                    };
                    comboBox.Items.Add(separator);
                }
            }
            // select first item is default
            comboBox.SelectedIndex = 0;
        }

        private async void StartButton_OnClick(object sender, RoutedEventArgs e)
        {
            await ALFPage.Instance._alfStepTwo.StartButtonClick();
        }

        private void PauseButton_OnClick(object sender, RoutedEventArgs e)
        {
            ALFPage.Instance._alfStepTwo.PauseButtonClick();
        }

        private void AlfStepTwo_Unloaded(object sender, RoutedEventArgs e)
        {
            ALFPage.Instance._alfStepTwo.Unload();
        }


        private void MovePlayPositionBack(object sender, RoutedEventArgs e)
        {
            ALFPage.Instance._alfStepTwo.JumpPlayPositionBack();
        }

        private void MovePlayPositionForward(object sender, RoutedEventArgs e)
        {
            ALFPage.Instance._alfStepTwo.JumpPlayPositionForward();
        }

        /// <summary>
        /// Copies the raw index onto the step-two page's box, so both boxes need the same layout,
        /// separators included. That page's AudiobookComboBoxUpdate flag is raised around the
        /// assignment, and the audiobook is then loaded through OnNewAudiobookTask.
        /// </summary>
        private async void OnNewAudiobook(object sender, SelectionChangedEventArgs e)
        {
            if (AudiobookComboboxUpdate) return;
            var selectedIndex = (sender as ComboBox).SelectedIndex;
            ALFPage.Instance._alfStepTwo.AudiobookComboBoxUpdate = true;
            ALFPage.Instance._alfStepTwo.AudiobookComboBox.SelectedIndex = selectedIndex;
            ALFPage.Instance._alfStepTwo.AudiobookComboBoxUpdate = false;
            await ALFPage.Instance._alfStepTwo.OnNewAudiobookTask(sender, e);
        }

        internal static void InteractionStarted()
        {
            // Pauses only when all four hold: state is Playing, hardware is in use, and both
            // device and stream exist. Otherwise the drag only moves the bar.
            if (ALFPage.Instance._alfStepTwo._currentPlayBackState == PlaybackState.Playing &&
                Settings.Default.useHardware &&
                ALFPage.Instance._alfStepTwo.outputDevice != null &&
                ALFPage.Instance._alfStepTwo.stream != null)
            {
                ALFPage.Instance._alfStepTwo.outputDevice.Pause();
                ALFPage.Instance._alfStepTwo.timer.Stop();
            }
        }
        private void UpdatePosition(double posX)
        {
            // For example, posX 150 on a 300-wide bar gives 0.5. A drag left of the bar gives a
            // negative ratio, clamped to 0, and one past the right end is clamped to 1.
            var progressRatio = posX / CustomYellowProgressBar.ActualWidth;
            progressRatio = Math.Max(0, Math.Min(1, progressRatio)); // trim range 0-1

            // The state is set first, then this bar. The step-two page's bar is set from the
            // state, so all three hold the same value.
            _state.SetProgressBarValue(progressRatio * CustomYellowProgressBar.Maximum);
            CustomYellowProgressBar.Value = progressRatio * (CustomYellowProgressBar.Maximum);
            ALFPage.Instance._alfStepTwo.CustomYellowProgressBar.Value = _state.ProgressBarValue;
            ALFPage.Instance._alfStepTwo.UpdateProgressTimerText();

            // yep, we iz touching and dragging the progress bar

            if (ALFPage.Instance._alfStepTwo._currentPlayBackState == PlaybackState.Playing &&
                Settings.Default.useHardware &&
                ALFPage.Instance._alfStepTwo.outputDevice != null &&
                ALFPage.Instance._alfStepTwo.stream != null)
            {
                var s = ALFPage.Instance._alfStepTwo.stream;
                // Seeks by the same ratio of the stream length, so 0.5 of a 300-second stream
                // gives 150 s. The target is capped 200 ms before the end, so a drag to 1.0 lands
                // at TotalTime minus 200 ms.
                var newPosition = TimeSpan.FromSeconds(progressRatio * s.TotalTime.TotalSeconds);
                var safePosition = s.TotalTime - TimeSpan.FromMilliseconds(200);
                s.CurrentTime = newPosition < safePosition ? newPosition : safePosition;
            }
        }

        internal static void InteractionEnded()
        {
            // Runs on every release, whether or not playback was running, before deciding whether
            // to resume.
            ALFPage.Instance._alfStepTwo.replayBlockedUntil = ALFPage.Instance._alfStepTwo.InOneMinute;
            // Resumes under the same four conditions that InteractionStarted checks for pausing.
            if (ALFPage.Instance._alfStepTwo._currentPlayBackState == PlaybackState.Playing &&
                Settings.Default.useHardware &&
                ALFPage.Instance._alfStepTwo.outputDevice != null &&
                ALFPage.Instance._alfStepTwo.stream != null)
            {
                ALFPage.Instance._alfStepTwo.outputDevice.Play();
                ALFPage.Instance._alfStepTwo.timer.Start();
            }
        }
    }
}
