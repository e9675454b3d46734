/*
 * Shows a window listing two requirements, a license and a calibration, plus a button to request a
 * license by email. Each requirement has a status icon and a text that depends on the current
 * state. The constructor localizes the texts first and then sets visibility and icons from the
 * application settings and the calibration flag. These are the same flags that LocalizeStrings
 * uses to pick its texts.
 */
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using smartALF.Helpers;
using static smartALF.Hardware.Calculator;

namespace smartALF.CustomUserControl
{
    public partial class RevoloudRequirementsWindow : Window
    {
        public RevoloudRequirementsWindow()
        {
            InitializeComponent();
            LocalizeStrings();
            
            // The request link shows only when no license is registered and the offline license
            // has not expired; either flag hides it.
            LicenseRequestText.Visibility = Properties.Settings.Default.HasRevoloudLicense || Properties.Settings.Default.RevoloudLicenseOfflineExpired ? Visibility.Collapsed : Visibility.Visible;
            CalibrateStatusIcon.ContentTemplate = CalibratorPublic._hasRevoloudCalibrated ? (DataTemplate)this.FindResource("CheckIconVariableColor") : (DataTemplate)this.FindResource("CrossIconVariableColor");
            // Tag carries the icon colour, green when calibrated and red otherwise, next to the
            // matching check or cross template; FindResource throws if a key is missing.
            CalibrateStatusIcon.Tag = CalibratorPublic._hasRevoloudCalibrated ? (Brush)FindResource("CustomGreenColor") : (Brush)FindResource("CustomRedColor");
            LicenseStatusIcon.Tag = Properties.Settings.Default.HasRevoloudLicense ? (Brush)FindResource("CustomGreenColor") : (Brush)FindResource("CustomRedColor");
            LicenseStatusIcon.ContentTemplate = Properties.Settings.Default.HasRevoloudLicense ? (DataTemplate)this.FindResource("CheckIconVariableColor") : (DataTemplate)this.FindResource("CrossIconVariableColor");
        }

        private void LocalizeStrings()
        {
            this.RequirementsIntroText.Text = CustomMenuLanguage.revoloudRequirementsIntro.GetText();
            this.StatusText.Text = CustomMenuLanguage.currentStatus.GetText() + ":";
            this.RequirementsTitle.Text = CustomMenuLanguage.revoloudRequirementsTitle.GetText();
            this.LicenseRequirementTitle.Text = CustomMenuLanguage.revoloudLicenseTitle.GetText();
            // A registered license takes precedence over an expired offline one, so a device with
            // both flags set shows the already-registered text.
            if (Properties.Settings.Default.HasRevoloudLicense)
            {
                this.LicenseRequirementsText.Text = CustomMenuLanguage.revoloudLicenseAlreadyRegistered.GetText();
            }
            else if (Properties.Settings.Default.RevoloudLicenseOfflineExpired)
            {
                this.LicenseRequirementsText.Text = CustomMenuLanguage.revoloudLicenseOfflineExpiredInfo.GetText();
            }
            else
            {
                this.LicenseRequirementsText.Text = CustomMenuLanguage.revoloudLicenseInfo.GetText();
            }
            this.LicenseRequestText.Text = CustomMenuLanguage.revoloudRequestLicense.GetText();
            this.CalibrationRequirementTitle.Text = CustomMenuLanguage.revoloudCalibrationTitle.GetText();
            this.CalibrationRequirementsText.Text = CalibratorPublic._hasRevoloudCalibrated ? CustomMenuLanguage.revoloudAlreadyCalibrated.GetText() : CustomMenuLanguage.revoloudCalibrationInfo.GetText();
            this.FurtherInfoText.Text = CustomMenuLanguage.revoloudFurtherInfo.GetText();
            this.CalibrationText.Text = CommonLangauge.calibration.GetText();
            this.LicenseText.Text = CustomMenuLanguage.license.GetText();
        }

        private void OKButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void requestLicenseClick(object sender, RoutedEventArgs e)
        {
            string mailadress = "info@vendor.example";
            // The subject joins a literal 0 with the last five characters of the serial number,
            // e.g. a serial ending 12345 gives smartALF 012345, followed by the localized request
            // title. A serial shorter than five characters makes Substring throw.
            string subject = WebUtility.UrlEncode($"smartALF 0{MainScreen.serialnumber.Substring(MainScreen.serialnumber.Length - 5)}: {CustomMenuLanguage.revoloudLicenseRequest.GetText()}");
            Process.Start($"mailto:{mailadress}?subject={subject}");
        }
    }
}
