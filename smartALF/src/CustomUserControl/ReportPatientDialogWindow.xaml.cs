/*
 * Collects patient details and the choice of data sources before a report is created for a
 * ResultData. Each source checkbox is enabled and preset only when its part of the result, General
 * or Revoloud, is not null. The patient name box rejects characters that are invalid in file
 * names, both while typing and when pasting. On save, the entered fields are written back to
 * Settings. ALFPrinter then builds a combined, smartALF-only or Revoloud-only report, optionally a
 * second one in the customer language, and the window closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using smartALF.Helpers;


namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for ReportPatientDialogWindow.xaml
    /// </summary>
    public partial class ReportPatientDialogWindow : Window
    {

        /// <summary>
        /// Read once from Path.GetInvalidFileNameChars and shared by the typing and pasting
        /// filters.
        /// </summary>
        private static readonly char[] _invalidFileNameChars = Path.GetInvalidFileNameChars();

        private ResultData _result;

        /// <summary>
        /// Becomes true once saving goes ahead with at least one data source selected, before any
        /// report is created; it stays false when the window closes with both boxes unchecked.
        /// </summary>
        public bool has_saved = false;

        public ReportPatientDialogWindow(ResultData result)
        {
            InitializeComponent();
            _result = result;
            // A missing part dims its panel to 0.6 opacity and disables and unchecks its box, so
            // BtnSave_Click can only select sources that have data.
            smartALF_sp.Opacity = _result.General == null ? .6 : 1;
            smartALFCb.IsEnabled = _result.General != null;
            smartALFCb.IsChecked = _result.General != null;
            Revoloud_sp.Opacity = _result.Revoloud == null ? .6 : 1;
            RevoloudCb.IsEnabled = _result.Revoloud != null;
            RevoloudCb.IsChecked = _result.Revoloud != null;
            LocalizeStrings();
            patientNameTb.PreviewTextInput += PatientNameTb_PreviewTextInput;
            DataObject.AddPastingHandler(patientNameTb, PatientNameTb_Pasting);
            // The customer view print option is shown only while ALFPage reports the server as
            // started.
            if (ALFPage.Instance.ServerStarted)
            {
                CustomerViewPrint.Visibility = Visibility.Visible;
            }
            else
            {
                CustomerViewPrint.Visibility = Visibility.Collapsed;
            }
        }

        private static string RemoveInvalidFileNameChars(string text)
        {
            // Keeps only characters absent from the invalid set, so a pasted "a/b" becomes "ab"
            // because '/' is in that set.
            var cleanText = new string(text.Where(c => Array.IndexOf(_invalidFileNameChars, c) < 0).ToArray());
            return cleanText;
        }

        private void PatientNameTb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the whole typed chunk when any of its characters is
            // invalid, rather than filtering it.
            e.Handled = (e.Text.IndexOfAny(_invalidFileNameChars) >= 0);
        }

        /// <summary>
        /// Pasted text with invalid characters is replaced by a cleaned copy and unchanged text
        /// passes through as is; a paste without Unicode text is cancelled.
        /// </summary>
        private void PatientNameTb_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(DataFormats.UnicodeText))
            {
                var text = e.DataObject.GetData(DataFormats.UnicodeText) as string;
                    text = text ?? "";
                    var cleanText = RemoveInvalidFileNameChars(text);
                    if (cleanText != text)
                    {
                        var safeData = new DataObject();
                        safeData.SetData(DataFormats.UnicodeText, cleanText);
                        e.DataObject = safeData;
                    }
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void LocalizeStrings()
        {
            patientDataLabel.Text = ReportPatientDialogLanguage.customerData.GetText();
            patientNameLabel.Text = ReportPatientDialogLanguage.custromerName.GetText();
            accessionNumberLabel.Text = ReportPatientDialogLanguage.accessionNumber.GetText();
            sexLabel.Text = ReportPatientDialogLanguage.sex.GetText();
            ageLabel.Text = ReportPatientDialogLanguage.age.GetText();
            // The data fields are prefilled from Settings, the same place BtnSave_Click writes
            // them back to.
            patientNameTb.Text = Settings.patientName;
            accessionNumberTb.Text = Settings.accessionNumber;
            sexTb.Text = Settings.sex;
            ageTb.Text = Settings.age;

            printSettingsLabel.Text = ReportPatientDialogLanguage.moreSettings.GetText();
            SaveText.Text = ReportPatientDialogLanguage.print.GetText();
            Title = ReportPatientDialogLanguage.title.GetText();
            CustomerViewText.Text = ReportPatientDialogLanguage.showReportInCustomerView.GetText();
            DataSelecetionText.Text = ReportPatientDialogLanguage.dataSelection.GetText();

           
        }

        public async void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled with the spinner showing; the normal paths end in Close,
            // so nothing here re-enables it.
            Btn_Save.IsEnabled = false;
            SaveText.Visibility = Visibility.Collapsed;
            Spinner.Visibility = Visibility.Visible;

            Settings.patientName = patientNameTb.Text;
            Settings.accessionNumber = accessionNumberTb.Text;
            Settings.sex = sexTb.Text;
            Settings.age = ageTb.Text;

            // With no source selected the fields are still saved, but no report is made and
            // has_saved stays false.
            if(smartALFCb.IsChecked == false && RevoloudCb.IsChecked == false)
            {
                this.Close();
                return;
            }

            has_saved = true;

            // Each branch resets the observer for the data it prints before calling ALFPrinter,
            // and the combined branch resets both.
            if(smartALFCb.IsChecked==true && RevoloudCb.IsChecked == true)
            {
                HasDataObserver.Reset_HasData();
                HasDataRevoloudObserver.Reset_HasData();
                await ALFPrinter.CreateHtml_CombinedWithRevoloud(_result, false);
                if (CustomerViewCb.IsChecked == true)
                {                    
                    // For the customer view copy, the app language is switched to languageCustomer
                    // and saved, the report is created with true, and then the previous language
                    // is restored and saved again. The same swap appears in all three branches.
                    string language = Properties.Settings.Default.language;
                    Properties.Settings.Default.language = Properties.Settings.Default.languageCustomer;
                    Properties.Settings.Default.Save();
                    await ALFPrinter.CreateHtml_CombinedWithRevoloud(_result, true);
                    Properties.Settings.Default.language = language;
                    Properties.Settings.Default.Save();
                }
            } else if(smartALFCb.IsChecked == true)
            {
                HasDataObserver.Reset_HasData();
                await ALFPrinter.CreateHtml(_result, false);
                if (CustomerViewCb.IsChecked == true)
                {
                    string language = Properties.Settings.Default.language;
                    Properties.Settings.Default.language = Properties.Settings.Default.languageCustomer;
                    Properties.Settings.Default.Save();
                    await ALFPrinter.CreateHtml(_result, true);
                    Properties.Settings.Default.language = language;
                    Properties.Settings.Default.Save();
                }
            } else
            {
                HasDataRevoloudObserver.Reset_HasData();
                await ALFPrinter.CreateHtml_Revoloud(_result, false);
                if (CustomerViewCb.IsChecked == true)
                {
                    string language = Properties.Settings.Default.language;
                    Properties.Settings.Default.language = Properties.Settings.Default.languageCustomer;
                    Properties.Settings.Default.Save();
                    await ALFPrinter.CreateHtml_Revoloud(_result, true);
                    Properties.Settings.Default.language = language;
                    Properties.Settings.Default.Save();
                }
            }
            Close();       
        }

        private void CheckBoxClick(object sender, RoutedEventArgs e)
        {
            // Flips CustomerViewCb each time this handler runs, and leaves an indeterminate (null)
            // state unchanged.
            CustomerViewCb.IsChecked = CustomerViewCb.IsChecked == null ? null : !CustomerViewCb.IsChecked;
        }    
    }
}
