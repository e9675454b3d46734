/*
 * Shows the current step's overlay page in a window above an owner window. ShowOverlay places the
 * window on a visible screen, hides the owner, and shows itself topmost. The next and back buttons
 * forward to ALFPage.Instance. Nothing in this class assigns the public overlay fields, so they
 * stay null until set from outside.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Media;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using smartALF.AlfStepsOverlay;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.Forms.MessageBox;

namespace smartALF
{
    [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
    public partial class OverlayMainScreen
    {
        public AlfStepThreeOverlay _alfStepThreeOverlay;
        public AlfStepOneOverlay _alfStepOneOverlay;
        public AlfStepTwoOverlay _alfStepTwoOverlay;
        public AlfStepFourOverlay _alfStepFourOverlay;
        public AlfStepFiveOverlay _alfStepFiveOverlay;
        public AlfStepSixOverlay _alfStepSixOverlay;
        private readonly Window _owner;



        public OverlayMainScreen(Window owner)
        {
            InitializeComponent();
            PreparePages();
            // ShowOverlay relies on this value, since it makes it the window's Owner and then
            // hides that owner.
            _owner = owner; // Store the owner window
        }

        public void ShowOverlay()
        {
            // Ensure the window position is valid
            Owner = _owner;
            // Manual placement makes the window use the Left and Top values it already has.
            WindowStartupLocation = WindowStartupLocation.Manual;
            // Check if the position is still off-screen
            if (!IsWindowVisibleOnAnyScreen(Left, Top)) 
            {
                var screen = Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(MainScreen.Instance).Handle);
                Left = screen.Bounds.Left + 100; // Place within visible screen bounds
                Top = screen.Bounds.Top + 100;
            }
            // Prepare the window
            Owner.Hide();

            // Show the window
            Topmost = true;
            Show();
            Activate();
        }
        /// <summary>
        /// Checks only the top-left point, truncated to int, so a window whose corner is on screen
        /// counts as visible even if the rest hangs off.
        /// </summary>
        private bool IsWindowVisibleOnAnyScreen(double left, double top)
        {
            foreach (var screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.Contains((int)left, (int)top))
                {
                    return true;
                }
            }
            return false;
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Any exception from DragMove is ignored, so a failed drag just leaves the window
                // where it is.
                try
                {
                    DragMove();
                }
                catch (Exception exception)
                {
                }
            }
        }

        private void PreparePages()
        {

        }

        /// <summary>
        /// Checks steps 3, 1 and 2 in that order, and a later match overwrites an earlier one. If
        /// none is current, Content stays unchanged.
        /// </summary>
        private void SetOverlayPage()
        {
            if (ALFPage.Instance.Step3.IsCurrentStep)
            {
                MainContentOverlay.Content = _alfStepThreeOverlay;
            }
            if (ALFPage.Instance.Step1.IsCurrentStep)
            {
                MainContentOverlay.Content = _alfStepOneOverlay;
            }
            if (ALFPage.Instance.Step2.IsCurrentStep)
            {
                MainContentOverlay.Content = _alfStepTwoOverlay;
            }
        }
        
        
        private void NextButtonOverlay_OnClick(object sender, RoutedEventArgs e)
        {
            // Uses a reference comparison. When the sixth overlay is showing, the overlay is
            // closed first, and the step still advances afterwards.
            if (MainContentOverlay.Content == _alfStepSixOverlay)
            {
                MenuBar.CloseOverlay();
            }
            ALFPage.Instance.NextButtonClick();
            
        }
        private void BackButtonOverlay_OnClick(object sender, RoutedEventArgs e)
        {
            ALFPage.Instance.BackButtonClick();
            
        }
    }
}
