using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Input;
using System;
using System.Windows.Automation.Peers;
using System.Resources;
using smartALF.Helpers;
using smartALF.Properties;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for HitAndRemLegendeItem.xaml
    /// </summary>
    public partial class HitAndRemLegendeItem
    {
        #region CustomElementSetup
        public HitAndRemLegendeItem()
        {
            // Colour is set afterwards through SetColor.
            InitializeComponent();
        }

        public void SetColor(Brush color)
        {
            FirstEllipse.Stroke = color;
            SecondEllipse.Stroke = color;
            Line.Stroke = color;
        }

        /// <summary>
        /// Handles Event: Opens a ToolTip/Popup when the Mouse Cursor enters over the texts next to the 8 kHz and 10 kHz dots
        /// and then closes after 10 seconds automatically.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LabelsStackPanel_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // A new timer on every enter; each one closes the popup ten seconds after its own
            // start, so re-entering does not extend an earlier timer.
            DispatcherTimer timer = new DispatcherTimer();
            //Opens defined ToolTip/Popup
            TooltipPopup.IsOpen = true;
            //Sets Timer to close ToolTip
            timer.Interval = TimeSpan.FromSeconds(10);
            timer.Start();
            //When timer perioide expires closes TooltipPopup
            timer.Tick += (timerSender, timerArgs) =>
            {
                TooltipPopup.IsOpen = false;
                timer.Stop();
            };
        }

        /// <summary>
        /// Closes opened ToolTip/Popup 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InfoButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Any running timers keep going and will just set IsOpen false again.
            TooltipPopup.IsOpen = false;
        }
        #endregion
    }
}
