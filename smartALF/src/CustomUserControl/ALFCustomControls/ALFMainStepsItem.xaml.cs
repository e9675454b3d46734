/*
 * A step entry for a list of steps with two dependency properties, StepName and IsChecked, which
 * OnPropertyChanged copies into the label, the check icons and the jump button. Clicking the arrow
 * compares StepName with the localized option texts to pick a target step. It then calls
 * JumpToStep to reset the shared page buttons and content frame, sends template, title or opacity
 * messages through the page's SignalR client, marks that step current and swaps the overlay
 * content. All of this state is shared through ALFPage.Instance and MainScreen._overlay.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using smartALF.Helpers;
using smartALF.Hardware;


namespace smartALF.CustomUserControl.ALFCustomControls
{
    /// <summary>
    /// Interaction logic for ALFMainStepsItem.xaml
    /// </summary>
    public partial class ALFMainStepsItem : UserControl
    {
        public static readonly DependencyProperty StepNameProperty = DependencyProperty.Register(nameof(StepName), typeof(string), typeof(ALFMainStepsItem), new PropertyMetadata(string.Empty));
        /// <summary>
        /// OnPropertyChanged runs only when the effective value changes, so the icons and jump
        /// button keep their XAML visibility until IsChecked is first set to a different value.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(ALFMainStepsItem), new PropertyMetadata(default(bool)));

        public ALFMainStepsItem()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == StepNameProperty)
            {
                this.StepLabel.Content = StepName;
            }
            if (e.Property == IsCheckedProperty)
            {
                // The two icons are switched as a pair, so exactly one of them shows for either
                // value.
                this.CheckIcon.Visibility = IsChecked ? Visibility.Visible : Visibility.Collapsed;
                this.NotCheckedIcon.Visibility = IsChecked ? Visibility.Collapsed : Visibility.Visible;

                // Expert mode jump to function
                if (Properties.Settings.Default.ExpertMode && ALFPage.Instance._hasStarted)
                {
                    // In expert mode, once the page has started, the jump button shows whatever
                    // the check state is.
                    this.JumpButton.Visibility = Visibility.Visible;
                }
                else
                {
                    // Otherwise only checked steps show the button; Hidden, unlike Collapsed,
                    // keeps its layout space so the row does not shift.
                    this.JumpButton.Visibility = IsChecked ? Visibility.Visible : Visibility.Hidden;
                }
                // The tooltip is built from StepName as it is when IsChecked changes.
                this.JumpButton.ToolTip = AlfMainStepLanguage.JumpTo.GetText() + " " + StepName;
            }
        }

        public string StepName
        {
            get => (string)GetValue(StepNameProperty);
            set => SetValue(StepNameProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        /// <summary>
        /// StepName must hold exactly one of the localized option texts, because the branch is
        /// chosen by string equality; a name that matches none does nothing. For example,
        /// optionAnchor jumps to step four with number 4, sends template "ALF", title 4 and an
        /// opacity taken from the side picked in step three.
        /// </summary>
        public async void ArrowButton_Click(object sender, RoutedEventArgs e)
        {                       
            // Both values are read once, before any await.
            var name = this.StepName;
            var isChecked = this.IsChecked;

            if (name == AlfMainStepLanguage.optionGuide.GetText())
            {
                // JumpToStep updates the page before any message is awaited, so the new step's
                // content appears first.
                JumpToStep(ALFPage.Instance._alfStepThree, 3);
                await ALFPage.Instance._signalRClient.SendTemplate("Idle");
                await ALFPage.Instance._signalRClient.SendTitle(0);
                await ALFPage.Instance._signalRClient.SetOpacity(false);
                ALFPage.Instance.Step3.IsCurrentStep = true;
                MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepThreeOverlay;
            }
            else if (name == AlfMainStepLanguage.optionPresets.GetText())
            {
                JumpToStep(ALFPage.Instance._alfStepOne, 1);
                await ALFPage.Instance._signalRClient.SendTemplate("Idle");
                await ALFPage.Instance._signalRClient.SendTitle(0);
                await ALFPage.Instance._signalRClient.SetOpacity(false);
                ALFPage.Instance.Step1.IsCurrentStep = true;
                MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepOneOverlay;
            }
            else if (name == AlfMainStepLanguage.optionAnchor.GetText())
            {
                JumpToStep(ALFPage.Instance._alfStepFour, 4);
                await ALFPage.Instance._signalRClient.SendTemplate("ALF");
                await ALFPage.Instance._signalRClient.SendTitle(4);
                // The opacity call uses the side chosen in step three's earSelectionState,
                // converted to a bool.
                await ALFPage.Instance._signalRClient.SetOpacity(ALFPage.Instance._alfStepThree.earSelectionState.SelectedSide.ConvertEnm_SideToBool(), true);
                ALFPage.Instance.Step4.IsCurrentStep = true;
                MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepFourOverlay;
            }
            else if (name == AlfMainStepLanguage.optionControl.GetText())
            {
                // The control and volume branches send only the "Idle" template, with no title or
                // opacity message.
                JumpToStep(ALFPage.Instance._alfStepSix, 6);
                await ALFPage.Instance._signalRClient.SendTemplate("Idle");
                ALFPage.Instance.Step6.IsCurrentStep = true;
                MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepSixOverlay;
            }
            else if (name == AlfMainStepLanguage.optionVolume.GetText())
            {
                JumpToStep(ALFPage.Instance._alfStepTwo, 2);
                await ALFPage.Instance._signalRClient.SendTemplate("Idle");
                ALFPage.Instance.Step2.IsCurrentStep = true;
                MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepTwoOverlay;
            }
            else if (name == AlfMainStepLanguage.optionBinaural.GetText())
            {
                JumpToStep(ALFPage.Instance._alfStepFive, 5);
                await ALFPage.Instance._signalRClient.SendTemplate("ALF");
                await ALFPage.Instance._signalRClient.SendTitle(5);
                // The binaural branch turns off the comparison frequency instead of setting
                // opacity.
                await ALFPage.Instance._signalRClient.DisableComparisonFrequency();
                ALFPage.Instance.Step5.IsCurrentStep = true;
                MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepFiveOverlay;
            }
        }

        public void StepLabel_Click(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// newStep chooses the button texts, and jumpToStep is handed on unchanged to the page's
        /// content methods. For example, 1 gives the restart text with its tooltip, 6 makes the
        /// next button read "overview", and any other value gives back-to-start and next.
        /// </summary>
        public void JumpToStep(object jumpToStep, int newStep)
        {
            if (newStep == 1) // change start button to restart button
            {
                ALFPage.Instance.StartButton.Content = AlfPageLanguage.restartButton.GetText();
                ALFPage.Instance.StartButton.ToolTip = AlfPageLanguage.restartButtonToolTip.GetText();
            }
            else
            {
                ALFPage.Instance.StartButton.Content = AlfPageLanguage.BackToStartButton.GetText();
                // A null ToolTip clears any restart tooltip set by an earlier jump to step one.
                ALFPage.Instance.StartButton.ToolTip = null;
            }
               

            if (newStep == 6)
            {
                ALFPage.Instance.NextButton.Content = AlfPageLanguage.overview.GetText();
            }
            else
            {
                ALFPage.Instance.NextButton.Content = AlfPageLanguage.next.GetText();
            }
            ALFPage.Instance.OverlayButton.Visibility = Visibility.Visible;
            ALFPage.Instance.BottomSection.Visibility = Visibility.Visible;
            // CurrentStep is set before the content calls below, so it already holds the new step
            // when they run.
            ALFPage.Instance.CurrentStep = newStep;
            ALFPage.Instance.SideBarButton.Visibility = Visibility.Visible;

            // PrepareContentChange runs before UpdateCurrentContentFrame, and both get the same
            // target object.
            ALFPage.Instance.PrepareContentChange(jumpToStep);
            ALFPage.Instance.UpdateCurrentContentFrame(jumpToStep);
        }

    }
}
