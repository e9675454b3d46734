/*
 * Page for step one that keeps two checkboxes in sync with a shared checkbox state object passed
 * in by the caller. The checkbox handlers only toggle that state. The state's Changed event then
 * writes the resulting values back onto both checkboxes, so the state, not the click, decides what
 * is shown.
 */
using System.Windows.Controls;
using System;
using smartALF.Helpers;

namespace smartALF.ALFSteps
{
    /// <summary>
    /// Interaktionslogik für AlfStepOne.xaml
    /// </summary>
    public partial class AlfStepOne : Page, IALFStep
    {
        private readonly StepOneCheckBoxState _state;
        private bool _isActive;

        public AlfStepOne(StepOneCheckBoxState state)
        {
            InitializeComponent();
            _state = state;
            // Runs after InitializeComponent because the labels it fills exist only once the XAML
            // has loaded.
            LocalizeStrings();

            // Subscribe to state changes to update checkbox UI
            _state.Changed += State_Changed;
        }

        public void LocalizeStrings()
        {
            LabelStep.Content = AlfStepOneLanguage.optionPreset.GetText();
            LabelCorrect.Text = AlfStepOneLanguage.StepCorrectlySet.GetText();
            LabelHearing.Text = AlfStepOneLanguage.CheckHearingPrepared.GetText();
            LabelHearingPower.Text = AlfStepOneLanguage.CheckStepHearingAid.GetText();
        }

        private void State_Changed(object? sender, EventArgs e)
        {
            // Update checkbox UI from state
            FirstCheckBox.IsChecked = _state.CheckBox1 == Hardware.Enm_CheckBox.Checked;
            // A checkbox is ticked only for Checked; any other enum value leaves it unticked.
            SecondCheckBox.IsChecked = _state.CheckBox2 == Hardware.Enm_CheckBox.Checked;
        }

        /// <summary>
        /// Check if both checkboxes are checked (continue button should be enabled)
        /// </summary>
        public bool AreBothCheckBoxesChecked => FirstCheckBox.IsChecked == true && SecondCheckBox.IsChecked == true;

        private void CheckBox1_OnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Toggles rather than sets, so each call flips the state, and State_Changed then
            // rewrites the box from the result.
            _state.ToggleFirst();
        }

        private void CheckBox2_OnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            _state.ToggleSecond();
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
            }
        }
    }
}
