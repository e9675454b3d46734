using NAudio.Wave;
using smartALF.CustomUiControls;
using smartALF.Helpers;
using smartALF.Hardware;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace smartALF.AlfStepsOverlay
{
    /// <summary>
    /// Interaction logic for AlfStepSixOverlay.xaml
    /// </summary>
    /// 
    public partial class AlfStepSixOverlay : Page
    {
        private StepSixCommonState _state;
        private static readonly TimeSpan ONE_MINUTE = TimeSpan.FromMinutes(1);
        public bool AudiobookComboBoxUpdate = false; // This boolean is used to check if the update is coming from the speech checkpoints or by a user decision
        public bool LoudnessComboBoxUpdate = false; // This boolean is used to check if the update is coming from the noise checkpoints or by a user decision
        /// <summary>
        /// 44100 * 5 = 220500, which matches five seconds only if one byte stands for one sample at
        /// 44.1 kHz.
        /// </summary>
        const long OFFSET_BYTES_FOR_5_SECONDS = 44100 * 5;

        /// <summary>
        /// Tag given to separator items so selection handlers can tell them apart from real
        /// entries.
        /// </summary>
        public string seperator = "SEPERATOR"; // Seperator for ComboBox items

        public AlfStepSixOverlay(StepSixCommonState state)
        {
            _state = state;
            InitializeComponent();
            _state.Changed += State_Changed;
            LocalizeStrings();
            // The ellipse lives in the control template, so it can only be found once the bar has
            // loaded its template.
            CustomYellowProgressBar.Loaded += (s, e) =>
            {
                var player = (Ellipse)CustomYellowProgressBar.Template.FindName("ProgressPlayer", CustomYellowProgressBar);
                player.MouseLeftButtonDown += (playerS, playerE) =>
                {
                    // Marking the event handled keeps the press from reaching the progress bar
                    // underneath while the knob is dragged.
                    playerE.Handled = true;
                    player.CaptureMouse();
                    BeforeUserChangesAudioPositionByUiControl();
                };
                player.MouseMove += (playerS, playerE) =>
                {
                    if (player.IsMouseCaptured)
                    {
                        var xPos = playerE.GetPosition(CustomYellowProgressBar).X;
                        UserChangesAudioPositionByUiControl(xPos);
                    }
                };
                player.MouseLeftButtonUp += (playerS, playerE) =>
                {
                    player.ReleaseMouseCapture();
                    AfterUserChangesAudioPositionByUiControl();
                };
                player.TouchDown += (playerS, playerE) =>
                {
                    playerE.Handled = true;
                    player.CaptureTouch(playerE.TouchDevice);
                    BeforeUserChangesAudioPositionByUiControl();
                };
                player.TouchMove += (playerS, playerE) =>
                {
                    // Only the touch device captured on TouchDown moves the position, so a second
                    // finger is ignored.
                    if (playerE.TouchDevice.Captured == player)
                    {
                        var xPos = playerE.GetTouchPoint(CustomYellowProgressBar).Position.X;
                        UserChangesAudioPositionByUiControl(xPos);
                    }
                };
                player.TouchUp += (playerS, playerE) =>
                {
                    player.ReleaseTouchCapture(playerE.TouchDevice);
                    AfterUserChangesAudioPositionByUiControl();
                };
            };
            Unloaded += AlfStepSix_Unloaded;
        }

        private void LocalizeStrings()
        {
            LabelStepSix.Content = AlfStepSixLanguage.optionControl.GetText();
            LabelPleasant.Text = CommonLangauge.checkPleasantlyLoud.GetText();
            LabelPlayback.Text = AlfStepSixLanguage.playback.GetText();
        }

        private void State_Changed(object sender, System.EventArgs e)
        {
            FirstCheckBox.IsChecked = (_state.checkBox == Enm_CheckBox.Checked);
        }

        /// <summary>
        /// Toggles this state, then copies the result to every stored state with the same audiobook
        /// and volume, so each combination keeps a single answer.
        /// </summary>
        private void CheckBox_OnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            _state.ToggleCheckBox();
            foreach(var state in ALFPage.Instance._alfStepSix.allStates)
            {
                if(state.audiobook == _state.audiobook && state.volume == _state.volume)
                {
                    state.SetIsCheckBoxChecked(_state.IsChecked);
                }
            }
        }

        /// <summary>
        /// Fills in the drop down list of this combobox
        /// It will be filled in in the order of the provided list of strings
        /// </summary>
        /// <param name="comboBox">The comboBox of which items need to be filled in</param>
        /// <param name="items">A list of decibel numbers as string (e.g. "23", "50", "76") for levels
        /// and a list of audiobook number as sting (e.g. "1.0", "2.0", "3.0")</param>
        /// <param name="selectedIndex">The index of the item to be selected when combobox is filled.
        /// Must be lower than the length of the array of items</param>
        public void FillWhiteDropDownMenu(ComboBox comboBox, string[] items, int selectedIndex = 0)
        {
            // Null or empty input leaves the existing items untouched.
            if (items == null)
            {
                return;
            }
            var length = items.Length;
            if (length < 1)
            {
                return;
            }
            AudiobookComboBoxUpdate = true;
            LoudnessComboBoxUpdate = true;
            comboBox.Items.Clear();

            //Style for the separator for audiobooks
            Style style = Application.Current.FindResource("blackSeparatorStyle") as Style;
            // A separator follows every item whose text differs from the last one; a duplicate of
            // the last entry therefore gets no separator and shifts later indices.
            var last = items.Last();
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].Contains("dB"))
                {
                    ComboBoxItem myItem = new ComboBoxItem();
                    myItem.Content = items[i];
                    // Tag keeps just the number, e.g. "50 dB" gives "50", which Decibels parses
                    // through SelectedValuePath="Tag".
                    myItem.Tag = items[i].Replace(" dB", "");
                    comboBox.Items.Add(myItem);
                }
                else
                {
                    ComboBoxItem myItem = new ComboBoxItem();
                    // Audiobook items show a localized label numbered from one by position, e.g.
                    // index 0 shows audiobook 1; the raw string stays in Tag.
                    myItem.Content = HearingAidLanguage.audiobook.GetText().FormatWith(i + 1);
                    myItem.Tag = items[i];
                    comboBox.Items.Add(myItem);
                }
                if (!items[i].Equals(last))
                {
                    var seperator = new ComboBoxItem
                    {
                        Style = style
                    };
                    seperator.Tag = this.seperator;
                    comboBox.Items.Add(seperator);
                }
            }
            // Select an item within the combobox
            if (selectedIndex < 0 || selectedIndex >= length)
                selectedIndex = 0;

            // Set this boolean to true, so we know that the ComboBox needs to update its selected item
            AudiobookComboBoxUpdate = true;
            // Items and separators alternate, so item n sits at 2n, e.g. the third item (index 2)
            // is at 4.
            comboBox.SelectedIndex = 2 * selectedIndex; // Skipping separator
            AudiobookComboBoxUpdate = false; // Reset it to false, so the next update will be by the user
            LoudnessComboBoxUpdate = false;

        }

        private async void StartButton_OnClick(object sender, RoutedEventArgs e)
        {
            await ALFPage.Instance._alfStepSix.StartButtonClick();
        }

        /// <summary>
        /// Extracts the currently selected level as a double.
        /// It removes the "dB" extra information from the comboBox item.
        /// </summary>
        public double Decibels
        {
            get
            {
                try
                {
                    // SelectedValue is the Tag, so a null selection or a separator tag makes this
                    // throw, and the wrapper rethrows it with the cause attached.
                    return double.Parse(LoudnessComboBox.SelectedValue.ToString().Replace(" dB", ""));
                }
                catch (Exception ex)
                {
                    throw new Exception("Error reading decibel number from UI: ", ex);
                }
            }
        }

        /// <summary>
        /// Deadline used to hold back replay-from-start after a manual seek.
        /// </summary>
        private DateTime InOneMinute => DateTime.Now + ONE_MINUTE;

        private void PauseButton_OnClick(object sender, RoutedEventArgs e)
        {
            ALFPage.Instance._alfStepSix.PauseButtonClick();
        }

        public bool IsCheckBoxChecked => FirstCheckBox.IsChecked.GetValueOrDefault();

         private void AlfStepSix_Unloaded(object sender, RoutedEventArgs e)
        {
            ALFPage.Instance._alfStepSix.Unload();
        }

        /// <summary>
        /// When the user clicks the button to jump 5 sec back,
        /// The current playing time must go back 5 seconds.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MovePlayPositionBack(object sender, RoutedEventArgs e)
        {
            ALFPage.Instance._alfStepSix.JumpPlayPositionBack();
        }

        /// <summary>
        /// When the user clicks the button to jump 5 sec forward,
        /// The current playing time must go forward 5 seconds
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MovePlayPositionForward(object sender, RoutedEventArgs e)
        {
            ALFPage.Instance._alfStepSix.JumpPlayPositionForward();
        }

        /// <summary>
        /// Forwards the user's pick to the main step page's combobox with its update flag raised,
        /// so that page does not treat the mirrored change as a new user choice.
        /// </summary>
        private async void OnNewAudiobook(object sender, SelectionChangedEventArgs e)
        {
            // Set by FillWhiteDropDownMenu while it selects programmatically, so refills do not
            // restart playback.
            if (AudiobookComboBoxUpdate) return; // Not interesting if it is coming from a speech checkpoint
            var index = (sender as ComboBox).SelectedIndex;

            // Set this boolean to true, so we know that the ComboBox needs to update its speech checkpoints
            ALFPage.Instance._alfStepSix.AudiobookComboBoxUpdate = true;

            // Set the UI element index
            ALFPage.Instance._alfStepSix.AudiobookComboBox.SelectedIndex = index; // update
                                                                                  // Reset it to false, so the next update will be by the user
            ALFPage.Instance._alfStepSix.AudiobookComboBoxUpdate = false;

            await ALFPage.Instance._alfStepSix.OnNewAudiobookTask(sender, e);
        }

        /// <summary>
        /// Same mirroring as OnNewAudiobook, for the loudness list; this flag is set by
        /// FillWhiteDropDownMenu, so only user changes are forwarded.
        /// </summary>
        private async void OnNewLoudness(object sender, SelectionChangedEventArgs e)
        {
            if (LoudnessComboBoxUpdate) return; // Not interesting if it is coming from a speech checkpoint
            var index = (sender as ComboBox).SelectedIndex;

            // Set this boolean to true, so we know that the ComboBox needs to update its speech checkpoints
            ALFPage.Instance._alfStepSix.LoudnessComboBoxUpdate = true;

            // Set the UI element index
            ALFPage.Instance._alfStepSix.LoudnessComboBox.SelectedIndex = index; // update

            // Reset it to false, so the next update will be by the user
            ALFPage.Instance._alfStepSix.LoudnessComboBoxUpdate = false;

            await ALFPage.Instance._alfStepSix.OnNewLoudnessTask(sender, e);
        }

        /// <summary>
        /// Pauses output and the progress timer only when real hardware is playing a loaded stream,
        /// so dragging does not advance the bar or sound while seeking.
        /// </summary>
        internal static void BeforeUserChangesAudioPositionByUiControl()
        {
            if (ALFPage.Instance._alfStepSix._currentPlayBackState != PlaybackState.Playing)
                return;
            if (!Properties.Settings.Default.useHardware)
                return;
            if (ALFPage.Instance._alfStepSix._outputDevice == null)
                return;
            if (ALFPage.Instance._alfStepSix._stream == null)
                return;
            ALFPage.Instance._alfStepSix._outputDevice.Pause();
            ALFPage.Instance._alfStepSix._timer.Stop();
        }

        private void UserChangesAudioPositionByUiControl(double posX)
        {
            // Position is a fraction of the bar width clamped to 0..1, e.g. x = 150 on a 300 px
            // bar gives 0.5, value 50 of Maximum 100.
            double multiplier = posX / CustomYellowProgressBar.ActualWidth;
            multiplier = Math.Max(0.0, Math.Min(1.0, multiplier));
            // Shared state and both bars are updated even when nothing plays, so the view stays in
            // step with the seek.
            _state.SetProgressBarValue(multiplier * CustomYellowProgressBar.Maximum);
            CustomYellowProgressBar.Value = multiplier * CustomYellowProgressBar.Maximum;
            ALFPage.Instance._alfStepSix.CustomYellowProgressBar.Value = _state.ProgressBarValue;
            ALFPage.Instance._alfStepSix.UpdateProgressTimerText();
            if (ALFPage.Instance._alfStepSix._currentPlayBackState != PlaybackState.Playing)
                return;
            if (!Properties.Settings.Default.useHardware)
                return;
            if (ALFPage.Instance._alfStepSix._outputDevice == null)
                return;
            if (ALFPage.Instance._alfStepSix._stream == null)
                return;
            var fileInfo = ALFPage.Instance._alfStepSix._stream;
            var moveTo = TimeSpan.FromSeconds(multiplier * fileInfo.TotalTime.TotalSeconds);
            // Seeking is kept 200 ms short of the end, e.g. a 60 s file caps at 59.8 s, so
            // playback does not stop at the end during the drag.
            var endTime = fileInfo.TotalTime - TimeSpan.FromMilliseconds(200);
            fileInfo.CurrentTime = moveTo < endTime ? moveTo : endTime;
        }

        /// <summary>
        /// Resumes only in the same conditions in which BeforeUserChangesAudioPositionByUiControl
        /// paused, so a stopped player stays stopped.
        /// </summary>
        private void AfterUserChangesAudioPositionByUiControl()
        {
            //During the next minute, the replay button is blocked,
            //so the user can continue listening after adjusting
            //the time in the file. But he is not allowed to replay
            //from the beginning
            ALFPage.Instance._alfStepSix._replayBlockedUntil = InOneMinute;

            if (ALFPage.Instance._alfStepSix._currentPlayBackState != PlaybackState.Playing)
                return;
            if (!Properties.Settings.Default.useHardware)
                return;
            if (ALFPage.Instance._alfStepSix._outputDevice == null)
                return;
            if (ALFPage.Instance._alfStepSix._stream == null)
                return;
            ALFPage.Instance._alfStepSix._outputDevice.Play();
            ALFPage.Instance._alfStepSix._timer.Start();
        }
    }
}
