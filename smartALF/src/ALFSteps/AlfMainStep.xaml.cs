/*
 * Builds a page listing six steps with localized names and check marks. The constructor loads the
 * XAML, sets the texts, then sets the check states: a final page mirrors the progress kept by the
 * shared ALFPage instance, and any other page starts with every step unchecked. IsActive is a
 * plain flag exposed through IALFStep.
 */
using smartALF.Helpers;
using System.Windows.Controls;

namespace smartALF.ALFSteps
{
    /// <summary>
    /// Lógica de interacción para AlfMainStep.xaml
    /// </summary>
    public partial class AlfMainStep : Page, IALFStep
    {
        private bool _isActive = false;

        public AlfMainStep(bool isFinal = false)
        {
            InitializeComponent();
            // Runs after InitializeComponent, because the label and Step controls it writes exist
            // only once the XAML has loaded.
            LocalizeStrings();
            SetAllStepsAsChecked(isFinal);
        }

        private void LocalizeStrings()
        {
            LabelPresets.Content = AlfMainStepLanguage.testingTitle.GetText();
            Step1.StepName = AlfMainStepLanguage.optionPresets.GetText();
            Step2.StepName = AlfMainStepLanguage.optionVolume.GetText();
            Step3.StepName = AlfMainStepLanguage.optionGuide.GetText();
            Step4.StepName = AlfMainStepLanguage.optionAnchor.GetText();
            Step5.StepName = AlfMainStepLanguage.optionBinaural.GetText();
            Step6.StepName = AlfMainStepLanguage.optionControl.GetText();
        }

        private void SetAllStepsAsChecked(bool isFinal)
        {
            if (isFinal)
            {
                Step1.IsChecked = true;
                Step2.IsChecked = true;
                Step3.IsChecked = true;
                Step4.IsChecked = true;
                Step5.IsChecked = true;
                Step6.IsChecked = true;

                // These reads need ALFPage.Instance to be set before a final page is built.
                Step1.IsChecked = ALFPage.Instance.Step1.IsChecked;
                Step2.IsChecked = ALFPage.Instance.Step2.IsChecked;
                Step3.IsChecked = ALFPage.Instance.Step3.IsChecked;
                // Steps four and five take their state from whether the progress bar shows their
                // check icon, not from a step control.
                Step4.IsChecked = ALFPage.Instance.ProgressBar.StepFourCheck.Visibility == System.Windows.Visibility.Visible;
                Step5.IsChecked = ALFPage.Instance.ProgressBar.StepFiveCheck.Visibility == System.Windows.Visibility.Visible;
                Step6.IsChecked = ALFPage.Instance.Step6.IsChecked;
            }
            else
            {
                // A non-final page shows no progress.
                Step1.IsChecked = false;
                Step2.IsChecked = false;
                Step3.IsChecked = false;
                Step4.IsChecked = false;
                Step5.IsChecked = false;
                Step6.IsChecked = false;
            }
        }

        public bool IsActive { get => _isActive; set => _isActive = value; }
    }
}
