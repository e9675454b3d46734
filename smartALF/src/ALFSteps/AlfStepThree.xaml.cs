/*
 * Lets the user pick the guiding ear (left or right) with two toggle buttons, and keeps those
 * buttons matched to a shared EarSelectionState through its ChangedEarSelection event. A click, or
 * a mouse press routed into the click logic, first checks HasDataObserver. If basic and
 * frequency-dependent data are still unreported, the user is asked to report first: Yes awaits
 * ALFPage.Instance.Report with both buttons disabled, No resets the data flag, and any other
 * answer aborts. Otherwise the side is selected on the shared state and the basic data flag is
 * set. GetResult turns the checked button into a localized ear name for ResultData_Step3.
 */
using smartALF.CustomUiControls;
using smartALF.Hardware;
using smartALF.Helpers;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Input;

namespace smartALF.ALFSteps
{
    /// <summary>
    /// Interaction logic for AlfStepThree.xaml
    /// </summary>
    public partial class AlfStepThree : Page, IALFStep
    {
        /// <summary>
        /// Shared state passed to the constructor; the page writes the choice through Select and
        /// follows its change event.
        /// </summary>
        private readonly EarSelectionState _earState;
        /// <summary>
        /// Backing field for IsActive; this page itself never reads it.
        /// </summary>
        private bool _isActive;

        public EarSelectionState earSelectionState
        {
            get
            {
                return _earState;
            }
        }

        /// <summary>
        /// InitializeComponent must run first so the named labels and buttons exist before
        /// LocalizeStrings and the event handler use them.
        /// </summary>
        public AlfStepThree(EarSelectionState earState)
        {
            InitializeComponent();
            this._earState = earState;
            this.LocalizeStrings();
            _earState.ChangedEarSelection += EarState_Changed;
        }
        public void LocalizeStrings()
        {
            this.LabelStepThree.Content = AlfStepThreeLanguage.optionGuide.GetText();
            this.LabelBetterEar.Text = AlfStepThreeLanguage.optionPreset.GetText();
            this.LabelLeft.Content = AlfStepThreeLanguage.leftEarShort.GetText();
            this.LabelRight.Content = AlfStepThreeLanguage.rightEarShort.GetText();
        }

        /// <summary>
        /// At most one button ends up checked, and neither is checked if SelectedSide is some other
        /// value; the null checks cover the event arriving while the buttons are not built.
        /// </summary>
        private async void EarState_Changed(object sender, EventArgs e)
        {
            if (LeftEarButton != null)
            {
               LeftEarButton.IsChecked = _earState.SelectedSide == Enm_Side.Left;
            }
            if (RightEarButton != null)
            {
                RightEarButton.IsChecked = _earState.SelectedSide == Enm_Side.Right;
            }
        }

        /// <summary>
        /// Same sync without null checks, used after Cancel to undo any toggle the press or click
        /// applied to the buttons.
        /// </summary>
        private void RestoreEarButtons()
        {
            LeftEarButton.IsChecked = (this._earState.SelectedSide == Hardware.Enm_Side.Left);
            RightEarButton.IsChecked = (this._earState.SelectedSide == Hardware.Enm_Side.Right);
        }

        /// <summary>
        /// IsChecked is bool?, so comparing with true counts null as unchecked.
        /// </summary>
        public bool IsOneEarChecked => (this.LeftEarButton.IsChecked == true || this.RightEarButton.IsChecked == true);

        private async void LeftEarButton_OnClick(object sender, RoutedEventArgs e)
        {
            bool shallReport = false;
            if (HasDataObserver.HasDataStatus == Enm_HasDataStatus.has_unreported_data__basic_and_frequency_dependent)
            {
                // Drops the wait cursor set by the PreviewMouseDown handler so the dialog shows a
                // normal cursor.
                Mouse.OverrideCursor = null;
                var answer = TouchMessageBox.Show(AlfPageLanguage.shallReportBeforeGuidedEarChangeQuestion.GetText(), TouchMessageBoxButton.YesNoCancel);

                if (answer == TouchMessageBoxResult.Yes)
                {
                    shallReport = true;
                }
                else if (answer == TouchMessageBoxResult.No)
                {
                    HasDataObserver.Reset_HasData();
                }
                else
                {
                    // Any answer other than Yes or No aborts the change; only Cancel also restores
                    // the buttons.
                    if (answer == TouchMessageBoxResult.Cancel)
                    {
                        RestoreEarButtons();
                    }
                    return;
                }
            }

            if (shallReport)
            {
                // Both buttons stay disabled while the report is awaited, so no second ear change
                // can start meanwhile.
                RightEarButton.IsEnabled = false;
                LeftEarButton.IsEnabled = false;
                await ALFPage.Instance.Report();
                RightEarButton.IsEnabled = true;
                LeftEarButton.IsEnabled = true;
            }

            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                this._earState.Select(Hardware.Enm_Side.Left);
            }
            finally
            {
                // Without a report this method runs synchronously, and the PreviewMouseDown
                // handler's finally clears the cursor afterwards.
                if (shallReport)
                {
                    Mouse.OverrideCursor = null;
                }
            }

            // Reached on every path that did not return early, whether data was reported, reset or
            // never pending.
            HasDataObserver.Set_HasData_Basic();
        }
        /// <summary>
        /// Marking the press handled stops the toggle button's own processing, so the OnClick logic
        /// below decides the toggle. OnClick is not awaited, so this finally runs once it returns
        /// or reaches its first await.
        /// </summary>
        private async void RightEarButton_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                e.Handled = true;
                RightEarButton_OnClick(sender, new RoutedEventArgs());
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private async void LeftEarButton_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                e.Handled = true;
                LeftEarButton_OnClick(sender, new RoutedEventArgs());
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Mirrors LeftEarButton_OnClick with the right side; a change to one handler needs the
        /// same change in the other.
        /// </summary>
        private async void RightEarButton_OnClick(object sender, RoutedEventArgs e)
        {
            bool shallReport = false;
            if (HasDataObserver.HasDataStatus == Enm_HasDataStatus.has_unreported_data__basic_and_frequency_dependent)
            {
                Mouse.OverrideCursor = null;
                var answer = TouchMessageBox.Show(AlfPageLanguage.shallReportBeforeGuidedEarChangeQuestion.GetText(), TouchMessageBoxButton.YesNoCancel);

                if (answer == TouchMessageBoxResult.Yes)
                {
                    shallReport = true;
                }
                else if (answer == TouchMessageBoxResult.No)
                {
                    HasDataObserver.Reset_HasData();
                }
                else
                {
                    if (answer == TouchMessageBoxResult.Cancel)
                    {
                        RestoreEarButtons();
                    }
                    return;
                }
            }

            if (shallReport)
            {
                RightEarButton.IsEnabled = false;
                LeftEarButton.IsEnabled = false;
                await ALFPage.Instance.Report();
                RightEarButton.IsEnabled = true;
                LeftEarButton.IsEnabled = true;
            }

            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                this._earState.Select(Hardware.Enm_Side.Right);
            }
            finally
            {
                if (shallReport)
                {
                    Mouse.OverrideCursor = null;
                }
            }

            HasDataObserver.Set_HasData_Basic();
        }

        

        /// <summary>
        /// Left wins if both are checked; with neither checked GuidingEar is null. The long
        /// localized ear name is stored, not the side value.
        /// </summary>
        public ResultData_Step3 GetResult()
        {
            string selectedGuidingEar = null;
            if (this.LeftEarButton.IsChecked == true)
            {
                selectedGuidingEar = AlfStepThreeLanguage.leftEar.GetText();
            }
            else if (this.RightEarButton.IsChecked == true)
            {
                selectedGuidingEar = AlfStepThreeLanguage.rightEar.GetText();
            }

            return new ResultData_Step3(selectedGuidingEar);
        }

        /// <summary>
        /// Set by whoever hosts the step; nothing in this page acts on it.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this._isActive;
            }
            set
            {
                this._isActive = value;
            }
        }
    }
}
