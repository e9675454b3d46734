/*
 * Shows a dialog where the user picks which hearing fields to measure. All four checkboxes start
 * ticked, and their labels come from localized strings. On start, the selection is written as a
 * four-entry 0/1 array into RevoloudMainPage.Instance.range. Only when at least one entry is 1
 * does it set shallStart and close; otherwise it shows a message and stays open.
 */
using smartALF.Helpers;
using System.Linq;
using System.Windows;

namespace smartALF.Revoloud
{
    /// <summary>
    /// Holds the int array passed to the constructor; the reference is stored without copying, so
    /// later changes to that array show through Colors.
    /// </summary>
    public class RevoloudReportResult

    {
        public int[] Colors;
        public RevoloudReportResult(int[] colors)
        {
            Colors = colors;

        }

    }
    /// <summary>
    /// Interaktionslogik für RevoloudPreSettings.xaml
    /// </summary>
    public partial class RevoloudPreSettings : Window

    {
        public RevoloudPreSettings()
        {
            InitializeComponent();
            MiddlesCb.IsChecked = true;
            LowsCb.IsChecked = true;
            HighsCb.IsChecked = true;
            WidebandCb.IsChecked = true;
            LocalizeStrings();
        }

        private void LocalizeStrings()
        {
            MiddlesText.Text = RevoloudUserControlLanguage.middleFreq.GetText();

            LowsText.Text = RevoloudUserControlLanguage.lowFreq.GetText();

            HighsText.Text = RevoloudUserControlLanguage.highFreq.GetText();

            WidebandText.Text = RevoloudUserControlLanguage.wideBand.GetText();

            HearingFieldsText.Text = RevoloudLanguage.hearingFieldsToMeasure.GetText();

            Explanation.Text = RevoloudLanguage.revoloudMeasurementSettings.GetText();

            StartBtn.Content = RevoloudLanguage.startMeasurement.GetText() ;


        }


        private async void StartBtn_Click(object sender, RoutedEventArgs e)
        {
            // The order is lows, middles, highs, wideband. IsChecked is a nullable bool, so ==
            // true maps both false and null to 0. Example: only highs ticked gives {0,0,1,0}.
            RevoloudMainPage.Instance.range = new int[]{ LowsCb.IsChecked==true?1:0 ,MiddlesCb.IsChecked == true ? 1 : 0 ,HighsCb.IsChecked == true ? 1 : 0,WidebandCb.IsChecked == true ? 1 : 0 };
            // At least one field must be selected before the measurement is flagged to start.
            if (RevoloudMainPage.Instance.range.Any(x => x == 1))
            {
                RevoloudMainPage.Instance.shallStart = true;
                this.Close();
            }
            else
            {
                CustomUiControls.TouchMessageBox.Show(RevoloudLanguage.selectAtLeastOneHearingField.GetText(),
                   smartALF.Helpers.TouchMessageBoxButton.OK, "revoloud");
            }
        }

        /// <summary>
        /// Clicking the text beside a checkbox flips that checkbox; the next three handlers do the
        /// same for their own boxes.
        /// </summary>
        private void LowClick(object sender, RoutedEventArgs e)
        {
            LowsCb.IsChecked = !LowsCb.IsChecked; 
        }

        private void MiddleClick(object sender, RoutedEventArgs e)
        {
            MiddlesCb.IsChecked = !MiddlesCb.IsChecked;
        }

        private void HighClick(object sender, RoutedEventArgs e)
        {
            HighsCb.IsChecked = !HighsCb.IsChecked;
        }

        private void WidebandClick(object sender, RoutedEventArgs e)
        {
            WidebandCb.IsChecked = !WidebandCb.IsChecked;
        }
    }
}
