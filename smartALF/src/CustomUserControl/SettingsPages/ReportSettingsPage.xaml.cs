/*
 * Edits the employee name, the company details and the show-all-frequencies option, each backed by
 * a value in Properties.Settings.Default. The constructor fills the inputs from the settings and
 * copies the displayed values into originalSettings. hasSettingsChanged compares that baseline
 * field by field against the current inputs. Both save methods write the inputs back to the
 * settings and reset the baseline, so a later check reports no change. Only SaveBtn_Click also
 * persists with Save and shows a confirmation.
 */
using smartALF.Helpers;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace smartALF.CustomUserControl.SettingsPages
{
    /// <summary>
    /// Interaction logic for ReportSettingsPage.xaml
    /// </summary>
    public partial class ReportSettingsPage : System.Windows.Controls.Page
    {
        // original settings for comparison in settingspage
        private ReportSettingsStruct originalSettings;

        // colors
        private System.Windows.Media.Brush green;
        private System.Windows.Media.Brush gray;

        public ReportSettingsPage()
        {
            InitializeComponent();
            LocalizeStrings();

            gray = (System.Windows.Media.Brush)this.FindResource("LightBlack");
            green = (System.Windows.Media.Brush)this.FindResource("CustomGreenColor");

            // Each baseline value is read back from its input after assignment, so later
            // comparisons are always between two TextBox texts; SignatureName feeds the employee
            // field and CompanyWeb feeds the homepage field.
            employeeNameInput.Text = Properties.Settings.Default.SignatureName;
            originalSettings.employee = this.employeeNameInput.Text;
            companyNameInput.Text = Properties.Settings.Default.CompanyName;
            originalSettings.companyName = this.companyNameInput.Text;
            companyAdressInput.Text = Properties.Settings.Default.CompanyAddress;
            originalSettings.companyAdress = this.companyAdressInput.Text;
            companyTelephoneInput.Text = Properties.Settings.Default.CompanyPhone;
            originalSettings.companyTelephone = this.companyTelephoneInput.Text;
            companyMailInput.Text = Properties.Settings.Default.CompanyEmail;
            originalSettings.companyMail = this.companyMailInput.Text;
            companyHomepageInput.Text = Properties.Settings.Default.CompanyWeb;
            originalSettings.companyHomepage = this.companyHomepageInput.Text;
            showAllFrequenciesToggleButton.IsChecked = Properties.Settings.Default.ShowAllFrequenciesInReport;
            originalSettings.showAllFrequencies = Properties.Settings.Default.ShowAllFrequenciesInReport;

        }

        /// <summary>
        /// True as soon as any of the six texts or the toggle differs from the baseline; string
        /// comparison here is ordinal and case-sensitive, so changing "abc" to "ABC" counts as a
        /// change.
        /// </summary>
        public bool hasSettingsChanged()
        {
            return this.originalSettings.employee != this.employeeNameInput.Text ||
                this.originalSettings.companyName != this.companyNameInput.Text ||
                this.originalSettings.companyAdress != this.companyAdressInput.Text ||
                this.originalSettings.companyTelephone != this.companyTelephoneInput.Text ||
                this.originalSettings.companyMail != this.companyMailInput.Text ||
                this.originalSettings.companyHomepage != this.companyHomepageInput.Text ||
                this.originalSettings.showAllFrequencies != (bool)this.showAllFrequenciesToggleButton.IsChecked;
        }

        /// <summary>
        /// Sets only label and button texts from the language tables and leaves the input values
        /// alone, so it can run again without losing edits.
        /// </summary>
        public void LocalizeStrings()
        {
            this.reportDataTitle.Text = ReportSettingsLanguage.reportData.GetText();
            this.employeeNameLabel.Text = ReportSettingsLanguage.employeeName.GetText();
            this.companyNameLabel.Text = ReportSettingsLanguage.companyName.GetText();
            this.companyAdressLabel.Text = ReportSettingsLanguage.companyAddress.GetText();
            this.companyHomepageLabel.Text = ReportSettingsLanguage.companyInternet.GetText();
            this.companyTelephoneLabel.Text = ReportSettingsLanguage.companyPhone.GetText();
            this.companyMailLabel.Text = ReportSettingsLanguage.companyEmail.GetText();
            this.moreSettingsTitle.Text = ReportSettingsLanguage.additionalReportSettings.GetText();
            this.showAllFrequenciesText.Text = ReportSettingsLanguage.showAllFrequenciesInReport.GetText();
            yesText.Text = CommonLangauge.yes.GetText();
            noText.Text = CommonLangauge.no.GetText();
            SaveBtn.Content = CommonLangauge.save.GetText();
        }

        /// <summary>
        /// Writes every field without checking for changes, then sets the baseline to the same
        /// values so hasSettingsChanged returns false until the next edit. Save persists the
        /// settings, and awaiting Task.Delay keeps the UI responsive while the confirmation shows
        /// for one second.
        /// </summary>
        private async void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.SignatureName = this.employeeNameInput.Text;
            Properties.Settings.Default.CompanyName = this.companyNameInput.Text;
            Properties.Settings.Default.CompanyAddress = this.companyAdressInput.Text;
            Properties.Settings.Default.CompanyPhone = this.companyTelephoneInput.Text;
            Properties.Settings.Default.CompanyEmail = this.companyMailInput.Text;
            Properties.Settings.Default.CompanyWeb = this.companyHomepageInput.Text;
            // The bool? from IsChecked is cast to bool here just as hasSettingsChanged reads it,
            // so the stored value and the baseline agree.
            Properties.Settings.Default.ShowAllFrequenciesInReport = (bool)this.showAllFrequenciesToggleButton.IsChecked;
            this.originalSettings.employee = this.employeeNameInput.Text;
            this.originalSettings.companyName = this.companyNameInput.Text;
            this.originalSettings.companyAdress = this.companyAdressInput.Text;
            this.originalSettings.companyTelephone = this.companyTelephoneInput.Text;
            this.originalSettings.companyMail = this.companyMailInput.Text;
            this.originalSettings.companyHomepage = this.companyHomepageInput.Text;
            this.originalSettings.showAllFrequencies = (bool)this.showAllFrequenciesToggleButton.IsChecked;


            Properties.Settings.Default.Save();
            this.saveSuccessfullyText.Visibility = Visibility.Visible;
            await Task.Delay(1000);
            this.saveSuccessfullyText.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Makes the same writes and baseline update as SaveBtn_Click, but without Save and without
        /// the confirmation text.
        /// </summary>
        public void saveReportSettings()
        {
            Properties.Settings.Default.SignatureName = this.employeeNameInput.Text;
            Properties.Settings.Default.CompanyName = this.companyNameInput.Text;
            Properties.Settings.Default.CompanyAddress = this.companyAdressInput.Text;
            Properties.Settings.Default.CompanyPhone = this.companyTelephoneInput.Text;
            Properties.Settings.Default.CompanyEmail = this.companyMailInput.Text;
            Properties.Settings.Default.CompanyWeb = this.companyHomepageInput.Text;
            Properties.Settings.Default.ShowAllFrequenciesInReport = (bool)this.showAllFrequenciesToggleButton.IsChecked;
            this.originalSettings.employee = this.employeeNameInput.Text;
            this.originalSettings.companyName = this.companyNameInput.Text;
            this.originalSettings.companyAdress = this.companyAdressInput.Text;
            this.originalSettings.companyTelephone = this.companyTelephoneInput.Text;
            this.originalSettings.companyMail = this.companyMailInput.Text;
            this.originalSettings.companyHomepage = this.companyHomepageInput.Text;
            this.originalSettings.showAllFrequencies = (bool)this.showAllFrequenciesToggleButton.IsChecked;
        }
    }
}
