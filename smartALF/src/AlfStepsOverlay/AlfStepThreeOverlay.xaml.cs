using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using smartALF.CustomUiControls;
using smartALF.Helpers;
using smartALF.Hardware;

namespace smartALF.AlfStepsOverlay
{
    /// <summary>
    /// Interaction logic for AlfStepThreeOverlay.xaml
    /// </summary>
    public partial class AlfStepThreeOverlay : Page
    {
        private readonly EarSelectionState _earState;

        public AlfStepThreeOverlay(EarSelectionState earState)
        {
            InitializeComponent();
            LocalizeStrings();
            _earState = earState;
            _earState.ChangedEarSelection += EarState_Changed;
        }

        private void LocalizeStrings()
        {
            LabelStepThree.Content = AlfStepThreeLanguage.optionGuide.GetText();
            LabelBetterEar.Text = AlfStepThreeLanguage.optionPreset.GetText();
            LabelLeft.Content = AlfStepThreeLanguage.leftEarShort.GetText();
            LabelRight.Content = AlfStepThreeLanguage.rightEarShort.GetText();
        }

        /// <summary>
        /// True once either toggle is checked; reads the buttons, not the shared selection.
        /// </summary>
        public bool IsOneEarChecked => LeftEarButton.IsChecked.GetValueOrDefault() || RightEarButton.IsChecked.GetValueOrDefault();

        /// <summary>
        /// Realigns both toggles with the stored side, undoing the visual toggle a cancelled click
        /// has already made.
        /// </summary>
        private void RestoreEarButtons()
        {
            LeftEarButton.IsChecked = _earState.SelectedSide == Enm_Side.Left;
            RightEarButton.IsChecked = _earState.SelectedSide == Enm_Side.Right;
        }

        private void EarState_Changed(object sender, System.EventArgs e)
        {
            // Checks for null because the event may fire before InitializeComponent has created
            // the buttons.
            if(LeftEarButton != null)
                LeftEarButton.IsChecked = _earState.SelectedSide == Enm_Side.Left;
            if(RightEarButton != null)
                RightEarButton.IsChecked = _earState.SelectedSide == Enm_Side.Right;
        }

        private async void RightEarButtonOverlay_PreviewMouseDown(object sender, System.Windows.RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait; //This is not visible, because the click goes till BlockingMessageBox is loaded
            //For now just display it waiting in the settings page, so its clear the application is loading
            try
            {
                // Handling the preview event stops the toggle from receiving the press, so the
                // click handler runs once and the button is not flipped first.
                e.Handled = true; //This prevents the PreviewMouseDown event to be escalated to the Click event
                RightEarButtonOverlay_OnClick(sender, new RoutedEventArgs()); //This way we can make sure that first the report, and then the guidance starts
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private async void LeftEarButtonOverlay_PreviewMouseDown(object sender, System.Windows.RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait; //This is not visible, because the click goes till BlockingMessageBox is loaded
            //For now just display it waiting in the settings page, so its clear the application is loading
            try
            {
                e.Handled = true; //This prevents the PreviewMouseDown event to be escalated to the Click event
                LeftEarButtonOverlay_OnClick(sender, new RoutedEventArgs()); //This way we can make sure that first the report, and then the guidance starts
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Only the unreported basic-and-frequency-dependent status asks the user; Yes reports
        /// first, No discards the data, Cancel restores the buttons and leaves the selection as it
        /// was.
        /// </summary>
        private async void LeftEarButtonOverlay_OnClick(object sender, RoutedEventArgs e)
        {
            bool hasUnreportedData = false;
            if (HasDataObserver.HasDataStatus == Enm_HasDataStatus.has_unreported_data__basic_and_frequency_dependent)
            {
                var messageBoxResult = TouchMessageBox.Show(AlfPageLanguage.shallReportBeforeGuidedEarChangeQuestion.GetText(), TouchMessageBoxButton.YesNoCancel);
                switch (messageBoxResult)
                {
                    case TouchMessageBoxResult.Yes:
                        hasUnreportedData = true;
                        break;

                    case TouchMessageBoxResult.No:
                        HasDataObserver.Reset_HasData();
                        break;

                    case TouchMessageBoxResult.Cancel:
                        RestoreEarButtons();
                        return;

                    default:
                        // Any other dialog result exits without selecting or restoring the
                        // buttons.
                        return;
                }
            }

            if (hasUnreportedData)
            {
                RightEarButton.IsEnabled = false; //Disable the right ear button, so no race conditions can happen while reporting
                LeftEarButton.IsEnabled = false; //Disable the left ear button, so no race conditions can happen while reporting
                // The side is changed only after the report finishes; both buttons stay disabled
                // meanwhile so a second selection cannot start.
                await ALFPage.Instance.Report();
                RightEarButton.IsEnabled = true; //Enable the right ear button, so the user can click again
                LeftEarButton.IsEnabled = true; //Enable the left ear button, so the user can click again
            }

            _earState.Select(Enm_Side.Left);
            // After the switch the data status is set to basic, so the next ear change asks again
            // only once frequency-dependent data exists.
            HasDataObserver.Set_HasData_Basic();
        }

        /// <summary>
        /// Same flow as LeftEarButtonOverlay_OnClick, selecting the right ear.
        /// </summary>
        private async void RightEarButtonOverlay_OnClick(object sender, RoutedEventArgs e)
        {
            bool hasUnreportedData = false;
            if (HasDataObserver.HasDataStatus == Enm_HasDataStatus.has_unreported_data__basic_and_frequency_dependent)
            {
                var messageBoxResult = TouchMessageBox.Show(AlfPageLanguage.shallReportBeforeGuidedEarChangeQuestion.GetText(), TouchMessageBoxButton.YesNoCancel);
                switch (messageBoxResult)
                {
                    case TouchMessageBoxResult.Yes:
                        hasUnreportedData = true;
                        break;

                    case TouchMessageBoxResult.No:
                        HasDataObserver.Reset_HasData();
                        break;

                    case TouchMessageBoxResult.Cancel:
                        RestoreEarButtons();
                        return;

                    default:
                        return;
                }
            }

            if (hasUnreportedData)
            {
                RightEarButton.IsEnabled = false; //Disable the right ear button, so no race conditions can happen while reporting
                LeftEarButton.IsEnabled = false; //Disable the left ear button, so no race conditions can happen while reporting
                await ALFPage.Instance.Report();
                RightEarButton.IsEnabled = true; //Enable the right ear button, so the user can click again
                LeftEarButton.IsEnabled = true; //Enable the left ear button, so the user can click again
            }

            _earState.Select(Enm_Side.Right);
            HasDataObserver.Set_HasData_Basic();
        }
    }
}
