/*
 * Keeps two on-screen check boxes in step with a StepOneCheckBoxState passed in by the caller. A
 * user click asks the state to toggle, and each Changed event from the state writes both boxes
 * back from the state's values. The constructor fills in the localized label texts and then syncs
 * the boxes once, so they are right before any event fires.
 */
using System;
using System.Windows.Controls;
using smartALF.Helpers;
using smartALF.Hardware;

namespace smartALF.AlfStepsOverlay
{
    /// <summary>
    /// Interaction logic for AlfStepOneOverlay.xaml
    /// </summary>
    public partial class AlfStepOneOverlay : Page
    {
        /// <summary>
        /// Set once in the constructor. This page reads it to set the boxes and calls its toggle
        /// methods on user input.
        /// </summary>
        private readonly StepOneCheckBoxState _state;

        public AlfStepOneOverlay(StepOneCheckBoxState state)
        {
            InitializeComponent();
            _state = state;
            LocalizeStrings();
            _state.Changed += State_Changed;
            // Calls the handler directly once so the boxes match the state even if no Changed
            // event is raised later.
            State_Changed(this, EventArgs.Empty);
        }

        private void LocalizeStrings()
        {
            LabelStepOne.Content = AlfStepOneLanguage.optionPreset.GetText();
            LabelCorrect.Text = AlfStepOneLanguage.StepCorrectlySet.GetText();
            LabelHearing.Text = AlfStepOneLanguage.CheckHearingPrepared.GetText();
            LabelHearingPower.Text = AlfStepOneLanguage.CheckStepHearingAid.GetText();
        }

        private void State_Changed(object sender, System.EventArgs e)
        {
            // A box is checked only for Enm_CheckBox.Checked; any other value unchecks it.
            FirstCheckBox.IsChecked = _state.CheckBox1 == Enm_CheckBox.Checked;
            SecondCheckBox.IsChecked = _state.CheckBox2 == Enm_CheckBox.Checked;
        }

        /// <summary>
        /// Reads the on-screen boxes, which follow the shared state from construction and after
        /// each Changed event.
        /// </summary>
        public bool AreBothCheckBoxesChecked => FirstCheckBox.IsChecked.GetValueOrDefault() && SecondCheckBox.IsChecked.GetValueOrDefault();

        private void CheckBox1_OnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Toggles rather than sets, so the box's final state comes from the state object's
            // value, written back by State_Changed.
            _state.ToggleFirst();
        }

        private void CheckBox2_OnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            _state.ToggleSecond();
        }
    }
}
