/*
 * Fills an info window with localized captions and the executing assembly's file version. When the
 * useHardware setting is on, it also shows a number built from the serial and two headphone
 * strings; otherwise it shows a no-hardware text.
 */
using smartALF.CustomUiControls;
using smartALF.Helpers;
using smartALF.Properties;
using Settings = smartALF.Properties.Settings;
using System.Reflection;
using System.Windows;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for infoWindow.xaml
    /// </summary>
    public partial class infoWindow
    {
        #region CustomElementImplementation
        public infoWindow()
        {
            InitializeComponent();
            // Runs after InitializeComponent because the named text blocks exist only afterwards.
            LocalizeStrings();
        }

        /// <summary>
        /// Method to load the strings for the application from .resx files
        /// </summary>
        private void LocalizeStrings()
        {

            this.Title = CommonLangauge.info.GetText();
            VersionLabel.Text = infoWindowLanguage.version.GetText();
            HardwareLabel.Text = infoWindowLanguage.hardware.GetText();
            HeadphoneLeftLabel.Text = infoWindowLanguage.headphoneLeft.GetText();
            HeadphoneRightLabel.Text = infoWindowLanguage.headphoneRight.GetText();

            VersionNumber.Text = Assembly.GetExecutingAssembly().GetFileVersion().ToString();
            if (Settings.Default.useHardware == true)
            {            
                // Keeps the last five characters of the serial behind "#0". For example,
                // "ABC123456" gives "#023456". A serial shorter than five characters makes
                // Substring throw.
                HardwareNumber.Text = "#0" + MainScreen.serialnumber.Substring(MainScreen.serialnumber.Length - 5);
                // Index 0 fills the left field and index 1 the right, so the array needs at least
                // two entries.
                if (MainScreen.Instance.strHeadphone != null)
                {                  
                    HeadphoneLeftNumber.Text = MainScreen.Instance.strHeadphone[0];
                    HeadphoneRightNumber.Text = MainScreen.Instance.strHeadphone[1];
                }
            }
            else
            {
                HardwareNumber.Text = infoWindowLanguage.noHardware.GetText();
                // Only the headphone captions are blanked here; their number text blocks are not
                // assigned in this branch.
                HeadphoneLeftLabel.Text = "";
                HeadphoneRightLabel.Text = "";
            }

        }
        #endregion
    }
}
