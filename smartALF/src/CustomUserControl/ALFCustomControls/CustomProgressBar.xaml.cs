/*
 * A six-step progress bar for the ALF flow. It fills the step ellipses up to CurrentStep, shows
 * check marks taken from the step entries on ALFPage, and lets the user jump to an enabled step by
 * clicking its ellipse. Setting CurrentStep repaints through the property callback. A click runs
 * Ellipse_OnClick, which clears the old current-step marker, finalizes steps four and five, awaits
 * template, title and opacity calls on the _signalRClient, and then calls JumpToStep to switch
 * ALFPage's content. All shared state lives on ALFPage.Instance and MainScreen._overlay, which
 * this control reads and writes directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using smartALF.Hardware;
using smartALF.Helpers;

namespace smartALF.CustomUserControl.ALFCustomControls
{
    /// <summary>
    /// Ellipse-Tag equals the StepIndex
    /// </summary>
    public partial class CustomProgressBar : UserControl
    {
        #region DependencyProperties

        /// <summary>
        /// Only IsStepFiveEnabled and IsStepSixEnabled are set in this class, by the click handler
        /// after a jump to step four or five. The handler's own gate is the IsStepEnabled value
        /// attached to the clicked ellipse.
        /// </summary>
        public static readonly DependencyProperty IsStepOneEnabledProperty = DependencyProperty.Register("IsStepOneEnabled", typeof(bool), typeof(CustomProgressBar), new PropertyMetadata(false));

        public static readonly DependencyProperty IsStepTwoEnabledProperty = DependencyProperty.Register("IsStepTwoEnabled", typeof(bool), typeof(CustomProgressBar), new PropertyMetadata(false));

        public static readonly DependencyProperty IsStepThreeEnabledProperty = DependencyProperty.Register("IsStepThreeEnabled", typeof(bool), typeof(CustomProgressBar), new PropertyMetadata(false));

        public static readonly DependencyProperty IsStepFourEnabledProperty = DependencyProperty.Register("IsStepFourEnabled", typeof(bool), typeof(CustomProgressBar), new PropertyMetadata(false));

        public static readonly DependencyProperty IsStepFiveEnabledProperty = DependencyProperty.Register("IsStepFiveEnabled", typeof(bool), typeof(CustomProgressBar), new PropertyMetadata(false));

        public static readonly DependencyProperty IsStepSixEnabledProperty = DependencyProperty.Register("IsStepSixEnabled", typeof(bool), typeof(CustomProgressBar), new PropertyMetadata(false));

        /// <summary>
        /// The default is 1, and the callback repaints on every change. The default itself is not a
        /// change, so a fresh control is not filled until CurrentStep is set to something other
        /// than 1.
        /// </summary>
        public static readonly DependencyProperty CurrentStepProperty = DependencyProperty.Register("CurrentStep", typeof(int), typeof(CustomProgressBar), new PropertyMetadata(1, OnCurrentStepChanged));

        #endregion

        #region Publics

        public bool IsStepOneEnabled
        {
            get => (bool)GetValue(IsStepOneEnabledProperty);
            set => SetValue(IsStepOneEnabledProperty, value);
        }

        public bool IsStepTwoEnabled
        {
            get => (bool)GetValue(IsStepTwoEnabledProperty);
            set => SetValue(IsStepTwoEnabledProperty, value);
        }

        public bool IsStepThreeEnabled
        {
            get => (bool)GetValue(IsStepThreeEnabledProperty);
            set => SetValue(IsStepThreeEnabledProperty, value);
        }

        public bool IsStepFourEnabled
        {
            get => (bool)GetValue(IsStepFourEnabledProperty);
            set => SetValue(IsStepFourEnabledProperty, value);
        }

        public bool IsStepFiveEnabled
        {
            get => (bool)GetValue(IsStepFiveEnabledProperty);
            set => SetValue(IsStepFiveEnabledProperty, value);
        }

        public bool IsStepSixEnabled
        {
            get => (bool)GetValue(IsStepSixEnabledProperty);
            set => SetValue(IsStepSixEnabledProperty, value);
        }

        public int CurrentStep
        {
            get => (int)GetValue(CurrentStepProperty);
            set => SetValue(CurrentStepProperty, value);
        }

        private static void OnCurrentStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast always holds because the property is registered with CustomProgressBar as
            // its owner.
            CustomProgressBar customElement = (CustomProgressBar)d;
            customElement.UpdateFilling();
        }

        #endregion

        public CustomProgressBar()
        {
            InitializeComponent();
            // LocalizeStrings runs only here, so the step labels keep the language in effect when
            // the control was constructed.
            LocalizeStrings();
        }

        /// <summary>
        /// Localize the language of each step headline
        /// </summary>
        private void LocalizeStrings()
        {
            StepOneLabel.Text = AlfStepOneLanguage.optionPreset.GetText();
            StepTwoLabel.Text = AlfStepTwoLanguage.optionVolume.GetText();
            StepThreeLabel.Text = AlfStepThreeLanguage.optionGuide.GetText();
            StepFourLabel.Text = AlfStepFourLanguage.optionAnchor.GetText();
            StepFiveLabel.Text = AlfStepFiveLanguage.optionBinaural.GetText();
            StepSixLabel.Text = AlfStepSixLanguage.optionControl.GetText();
        }

        /// <summary>
        /// Updates the progressbar current fill
        /// </summary>
        private void UpdateFilling()
        {
            // Every ellipse up to and including CurrentStep is yellow and the rest are gray. For
            // example, CurrentStep 3 paints steps one to three yellow and four to six gray. A
            // value of 0 leaves all six gray, and any value above 6 leaves all six yellow.
            StepOne.Fill = CurrentStep >= 1 ? (Brush)FindResource("UiYellow") : (Brush)FindResource("UiGray");
            StepTwo.Fill = CurrentStep >= 2 ? (Brush)FindResource("UiYellow") : (Brush)FindResource("UiGray");
            StepThree.Fill = CurrentStep >= 3 ? (Brush)FindResource("UiYellow") : (Brush)FindResource("UiGray");
            StepFour.Fill = CurrentStep >= 4 ? (Brush)FindResource("UiYellow") : (Brush)FindResource("UiGray");
            StepFive.Fill = CurrentStep >= 5 ? (Brush)FindResource("UiYellow") : (Brush)FindResource("UiGray");
            StepSix.Fill = CurrentStep >= 6 ? (Brush)FindResource("UiYellow") : (Brush)FindResource("UiGray");

            // Check marks mirror the IsChecked flags of the ALFPage step entries, not CurrentStep,
            // so a step can show a check while its ellipse is gray.
            StepOneCheck.Visibility = ALFPage.Instance.Step1.IsChecked ? Visibility.Visible : Visibility.Collapsed;
            StepTwoCheck.Visibility = ALFPage.Instance.Step2.IsChecked ? Visibility.Visible : Visibility.Collapsed;
            StepThreeCheck.Visibility = ALFPage.Instance.Step3.IsChecked ? Visibility.Visible : Visibility.Collapsed;
            StepSixCheck.Visibility = ALFPage.Instance.Step6.IsChecked ? Visibility.Visible : Visibility.Collapsed;

            // The active border spans CurrentStep grid columns from its own column, so step 4
            // covers four columns. For steps 0 and 1 it is collapsed instead.
            if (CurrentStep == 0 || CurrentStep == 1)
            {
                ActiveBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                ActiveBorder.Visibility = Visibility.Visible;
                ActiveBorder.SetValue(Grid.ColumnSpanProperty, CurrentStep);
            }
        }

        /// <summary>
        /// Resets the progressbar
        /// </summary>
        public void ResetProgressBar()
        {
            // Unlike UpdateFilling, this paints every ellipse gray and hides all six check marks
            // regardless of CurrentStep. It leaves CurrentStep unchanged, so setting the same
            // value again afterwards does not repaint.
            StepOne.Fill = (Brush)FindResource("UiGray");
            StepTwo.Fill = (Brush)FindResource("UiGray");
            StepThree.Fill = (Brush)FindResource("UiGray");
            StepFour.Fill = (Brush)FindResource("UiGray");
            StepFive.Fill = (Brush)FindResource("UiGray");
            StepSix.Fill = (Brush)FindResource("UiGray");

            StepOneCheck.Visibility = Visibility.Collapsed;
            StepTwoCheck.Visibility = Visibility.Collapsed;
            StepThreeCheck.Visibility = Visibility.Collapsed;
            StepFourCheck.Visibility = Visibility.Collapsed;
            StepFiveCheck.Visibility = Visibility.Collapsed;
            StepSixCheck.Visibility = Visibility.Collapsed;

            // The active border is still sized from CurrentStep, so a reset while on step 3 keeps
            // a three-column border over gray ellipses.
            if (CurrentStep == 0 || CurrentStep == 1)
            {
                ActiveBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                ActiveBorder.Visibility = Visibility.Visible;
                ActiveBorder.SetValue(Grid.ColumnSpanProperty, CurrentStep);
            }
        }

        /// <summary>
        /// Removes the current step marker from the active step of the anamnesis process
        /// </summary>
        private void SetCurrentStepFalse()
        {
            // This reads the step being left, so it must run before JumpToStep overwrites
            // ALFPage's CurrentStep. Values outside 1 to 6 clear nothing.
            int currentStep = ALFPage.Instance.CurrentStep;
            if (currentStep == 1)
                ALFPage.Instance.Step1.IsCurrentStep = false;
            if (currentStep == 2)
                ALFPage.Instance.Step2.IsCurrentStep = false;
            if (currentStep == 3)
                ALFPage.Instance.Step3.IsCurrentStep = false;
            if (currentStep == 4)
                ALFPage.Instance.Step4.IsCurrentStep = false;
            if (currentStep == 5)
                ALFPage.Instance.Step5.IsCurrentStep = false;
            if (currentStep == 6)
                ALFPage.Instance.Step6.IsCurrentStep = false;
        }

        private async void Ellipse_OnClick(object sender, RoutedEventArgs e)
        {
            Ellipse ell = sender as Ellipse;

            // A disabled step marks the event handled and returns before any state or remote call
            // changes.
            if (!(bool)ell.GetValue(CustomProperties.IsStepEnabledProperty))
            {
                e.Handled = true;
                return;
            }

            // The marker is cleared before the jump because SetCurrentStepFalse depends on
            // ALFPage's CurrentStep still naming the old step.
            SetCurrentStepFalse();

            // The ellipse's Tag must hold its step number as text, 1 to 6. Any other number
            // matches no branch below, although the old marker was already cleared.
            int ellTag = int.Parse(ell.Tag.ToString());

            // Leaving step four or five always stops that step and marks it checked, whatever the
            // target is, including a click on the same step.
            if (ALFPage.Instance.CurrentStep == 4)
            {
                ALFPage.Instance._alfStepFour.StopAll();
                ALFPage.Instance.Step4.IsChecked = true;
            }

            if (ALFPage.Instance.CurrentStep == 5)
            {
                ALFPage.Instance.Step5.IsChecked = true;
                ALFPage.Instance._alfStepFive.StopAll();
            }

            // Steps one, two, three and six send the same Idle template, title 0 and opacity false
            // before switching. If an awaited call throws, the rest of the branch is skipped and
            // the page does not switch.
            if (ellTag == 1)
            {
                await ALFPage.Instance._signalRClient.SendTemplate("Idle");
                await ALFPage.Instance._signalRClient.SendTitle(0);
                await ALFPage.Instance._signalRClient.SetOpacity(false);

                JumpToStep(ALFPage.Instance._alfStepOne, 1);
                ALFPage.Instance.NextButton.Content = AlfPageLanguage.next.GetText();
                // The next button's enabled state follows the target step's own completion flag,
                // here both check boxes of step one.
                ALFPage.Instance.UpdateNextButtonStatus(ALFPage.Instance._alfStepOne.AreBothCheckBoxesChecked);
                ALFPage.Instance.Step1.IsCurrentStep = true;
                // Step one is the first step, so both back buttons are hidden. Every other branch
                // makes them visible again.
                ALFPage.Instance.BackButton.Visibility = Visibility.Hidden;

                MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepOneOverlay;
                MainScreen._overlay.BackButtonOverlay.Visibility = Visibility.Hidden;
            }
            if (ellTag == 2)
            {
                await ALFPage.Instance._signalRClient.SendTemplate("Idle");
                await ALFPage.Instance._signalRClient.SendTitle(0);
                await ALFPage.Instance._signalRClient.SetOpacity(false);

                JumpToStep(ALFPage.Instance._alfStepTwo, 2);
                ALFPage.Instance.NextButton.Content = AlfPageLanguage.next.GetText();
                ALFPage.Instance.UpdateNextButtonStatus(ALFPage.Instance._alfStepTwo.IsCheckBoxChecked);
                ALFPage.Instance.Step2.IsCurrentStep = true;
                ALFPage.Instance.BackButton.Visibility = Visibility.Visible;

                MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepTwoOverlay;
                MainScreen._overlay.BackButtonOverlay.Visibility = Visibility.Visible;
            }
            if (ellTag == 3)
            {
                await ALFPage.Instance._signalRClient.SendTemplate("Idle");
                await ALFPage.Instance._signalRClient.SendTitle(0);
                await ALFPage.Instance._signalRClient.SetOpacity(false);

                JumpToStep(ALFPage.Instance._alfStepThree, 3);
                ALFPage.Instance.NextButton.Content = AlfPageLanguage.next.GetText();
                ALFPage.Instance.UpdateNextButtonStatus(ALFPage.Instance._alfStepThree.IsOneEarChecked);
                ALFPage.Instance.Step3.IsCurrentStep = true;
                ALFPage.Instance.BackButton.Visibility = Visibility.Visible;

                MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepThreeOverlay;
                MainScreen._overlay.BackButtonOverlay.Visibility = Visibility.Visible;
            }
            if (ellTag == 4)
            {
                // Step four requires an ear chosen in step three. Without one, the user sees a
                // message and lands on step three instead, with markers and buttons set as for
                // step three.
                if (!ALFPage.Instance._alfStepThree.IsOneEarChecked)
                {
                    await ALFPage.Instance._signalRClient.SendTemplate("Idle");
                    await ALFPage.Instance._signalRClient.SendTitle(0);
                    await ALFPage.Instance._signalRClient.SetOpacity(false);

                    this.ShowMessageBoxWithResult(AlfPageLanguage.JumpToStepWithoutEarSelection.GetText(), TouchMessageBoxButton.OK, MessageBoxImage.Question, MessageBoxResult.OK, null);

                    JumpToStep(ALFPage.Instance._alfStepThree, 3);
                    ALFPage.Instance.NextButton.Content = AlfPageLanguage.next.GetText();
                    ALFPage.Instance.UpdateNextButtonStatus(ALFPage.Instance._alfStepThree.IsOneEarChecked);
                    ALFPage.Instance.Step3.IsCurrentStep = true;
                    ALFPage.Instance.BackButton.Visibility = Visibility.Visible;

                    MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepThreeOverlay;
                    MainScreen._overlay.BackButtonOverlay.Visibility = Visibility.Visible;

                }
                else
                {
                    await ALFPage.Instance._signalRClient.SendTemplate("ALF");
                    await ALFPage.Instance._signalRClient.SendTitle(4);
                    // Opacity follows the side chosen in step three, converted to a bool by
                    // Enm_SideToBool.
                    await ALFPage.Instance._signalRClient.SetOpacity(Enm_SideToBool.ConvertEnm_SideToBool(ALFPage.Instance._alfStepThree.earSelectionState.SelectedSide), true);

                    JumpToStep(ALFPage.Instance._alfStepFour, 4);
                    ALFPage.Instance.NextButton.Content = AlfPageLanguage.next.GetText();
                    // Steps four and five enable the next button unconditionally, unlike the other
                    // steps, which depend on check-box state.
                    ALFPage.Instance.UpdateNextButtonStatus(true);
                    ALFPage.Instance.Step4.IsCurrentStep = true;
                    ALFPage.Instance.BackButton.Visibility = Visibility.Visible;

                    MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepFourOverlay;
                    MainScreen._overlay.BackButtonOverlay.Visibility = Visibility.Visible;
                    // Reaching step four unlocks step five here, and reaching step five unlocks
                    // step six. No branch in this handler sets the earlier steps' flags.
                    IsStepFiveEnabled = true;
                }
            }
            if (ellTag == 5)
            {
                await ALFPage.Instance._signalRClient.SendTemplate("ALF");
                await ALFPage.Instance._signalRClient.SendTitle(5);
                // Step five keeps the ALF template but disables the comparison frequency instead
                // of sending an opacity.
                await ALFPage.Instance._signalRClient.DisableComparisonFrequency();

                JumpToStep(ALFPage.Instance._alfStepFive, 5);
                ALFPage.Instance.NextButton.Content = AlfPageLanguage.next.GetText();
                ALFPage.Instance.UpdateNextButtonStatus(true);
                ALFPage.Instance.Step5.IsCurrentStep = true;
                ALFPage.Instance.BackButton.Visibility = Visibility.Visible;

                MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepFiveOverlay;
                MainScreen._overlay.BackButtonOverlay.Visibility = Visibility.Visible;
                IsStepSixEnabled = true;
            }
            if (ellTag == 6)
            {
                await ALFPage.Instance._signalRClient.SendTemplate("Idle");
                await ALFPage.Instance._signalRClient.SendTitle(0);
                await ALFPage.Instance._signalRClient.SetOpacity(false);

                JumpToStep(ALFPage.Instance._alfStepSix, 6);
                // Step six is the last step, so the next button reads overview instead of next.
                ALFPage.Instance.NextButton.Content = AlfPageLanguage.overview.GetText();
                ALFPage.Instance.UpdateNextButtonStatus(ALFPage.Instance._alfStepSix.IsCheckBoxChecked);
                ALFPage.Instance.Step6.IsCurrentStep = true;
                ALFPage.Instance.BackButton.Visibility = Visibility.Visible;

                MainScreen._overlay.MainContentOverlay.Content = MainScreen._overlay._alfStepSixOverlay;
                MainScreen._overlay.BackButtonOverlay.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// jumps to the selected ALF step
        /// </summary>
        public void JumpToStep(object jumpToStep, int newStep)
        {
            // Step one turns the start button into a restart button with a tooltip. Any other step
            // labels it back-to-start and clears the tooltip.
            if (newStep == 1)
            {
                ALFPage.Instance.StartButton.Content = AlfPageLanguage.restartButton.GetText();
                ALFPage.Instance.StartButton.ToolTip = AlfPageLanguage.restartButtonToolTip.GetText();
            }
            else
            {
                ALFPage.Instance.StartButton.Content = AlfPageLanguage.BackToStartButton.GetText();
                ALFPage.Instance.StartButton.ToolTip = null;
            }

            ALFPage.Instance.OverlayButton.Visibility = Visibility.Visible;
            ALFPage.Instance.BottomSection.Visibility = Visibility.Visible;
            // SetCurrentStepFalse and the step-four and step-five checks in the click handler read
            // this value on the next click to know which step is being left.
            ALFPage.Instance.CurrentStep = newStep;

            // The same step object goes first to PrepareContentChange and then to
            // UpdateCurrentContentFrame, in that order.
            ALFPage.Instance.PrepareContentChange(jumpToStep);
            ALFPage.Instance.UpdateCurrentContentFrame(jumpToStep);
        }
    }
}
