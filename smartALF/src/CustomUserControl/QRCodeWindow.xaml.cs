/*
 * Shows a QR code and link for a customer view URL and lets the user switch between a guest URL
 * from ALFPage.Instance.url and a stored master URL from Settings.Default.masterUrl. The
 * constructor fills the localized texts, and when the SignalR client is connected, ShowQRCode
 * replaces the loading state with the code for whichever URL QRCodeCheckBox selects.
 * QRCodeCheckBoxClick reads the date embedded in the master URL and, once that date has passed,
 * asks the SignalR client for a new master URL. It then sets the warning text from the remaining
 * days. The disconnect button stops the server through ALFPage before the window closes.
 */
using smartALF.Helpers;
using Settings = smartALF.Properties.Settings;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for QRCodeWindow.xaml
    /// </summary>
    public partial class QRCodeWindow : Window
    {
        /// <summary>
        /// One helper serves both ShowQRCode and QRCodeCheckBoxClick; each use chains GenerateQr
        /// into ConvertBitmapToImageSource to get the ImageSource for QrImage.
        /// </summary>
        Helpers.QRCodeHelper qRCodeHelper = new Helpers.QRCodeHelper();

        public QRCodeWindow()
        {
            InitializeComponent();
            LocalizeStrings();
            // Only a connected client gets the QR code here; otherwise this constructor leaves the
            // loading label, spinner and code areas as the layout sets them, and the public
            // ShowQRCode makes that switch when called.
            if (ALFPage.Instance._signalRClient._connected)
            {
                ShowQRCode();
            }
        }

        private void LocalizeStrings()
        {
            Disconnect_Btn.Content = QRCodeWindowLanguage.disconnect.GetText();
            // Against a non-live server the title also carries the server base URL, so a test
            // connection shows in the window title.
            if (SignalRServerClient.SignalRClient.IsNonLiveServer)
            {
                Title = "smartALF " + CommonLangauge.customerView.GetText() + " (TEST: " + SignalRServerClient.SignalRClient.ServerBaseUrl + ")";
            } else
            {
                Title = "smartALF " + CommonLangauge.customerView.GetText();
            }            
            ServerLoading_Label.Text = QRCodeWindowLanguage.serverStarting.GetText();
            // The texts start in guest wording because an unchecked QRCodeCheckBox means guest
            // access; QRCodeCheckBoxClick swaps accesOptionText and the warning and explain texts
            // when the box changes.
            SessionCode.Text = QRCodeWindowLanguage.guestAccess.GetText();
            DayCode.Text = QRCodeWindowLanguage.permanentAccess.GetText();
            OpenLinkText.Text = QRCodeWindowLanguage.openLink.GetText();
            accesOptionText.Text = QRCodeWindowLanguage.guestAccess.GetText();
            WarningText.Text = QRCodeWindowLanguage.warningGuestAccess.GetText();
            ExplainText.Text = QRCodeWindowLanguage.explainGuestAccess.GetText();
        }

        /// <summary>
        /// Opens the URL the checkbox selects, as in ShowQRCode but without the v query value;
        /// UseShellExecute hands the URL to the shell so the system's default handler opens it.
        /// </summary>
        private void QRCode_Click(object sender, RoutedEventArgs e)
        {
            if (QRCodeCheckBox.IsChecked == true)
            {
                Process.Start(new ProcessStartInfo { FileName = Settings.Default.masterUrl, UseShellExecute = true });
            }
            else
            {
                Process.Start(new ProcessStartInfo { FileName = ALFPage.Instance.url, UseShellExecute = true });
            }
            
        }
        /// <summary>
        /// Same choice of URL as QRCode_Click, reached from the link text.
        /// </summary>
        private void OpenLinkClick(object sender, RoutedEventArgs e)
        {
            if (QRCodeCheckBox.IsChecked == true)
            {
                Process.Start(new ProcessStartInfo { FileName = Settings.Default.masterUrl, UseShellExecute = true });
            } else
            {
                Process.Start(new ProcessStartInfo { FileName = ALFPage.Instance.url, UseShellExecute = true });
            }            
        }

        private async void DisconnectBtn_Click(object sender, RoutedEventArgs e)
        {
            // The stop is awaited before Close, so the window stays open until ALFPage has stopped
            // and disconnected the server.
            await ALFPage.Instance.StopAndDisconnectSignalRServer();
            Close();
        }

        public void ShowQRCode()
        {
            ServerLoading_Label.Visibility = Visibility.Collapsed;
            Spinner.Visibility = Visibility.Collapsed;
            OpenLinkText.Visibility = Visibility.Visible;
            // Appending DateTime.Now.Ticks as v makes each rendered code encode a distinct URL
            // even when the base URL is unchanged; a checked box picks the master URL, and false
            // or null picks the guest URL.
            var url = QRCodeCheckBox.IsChecked == true ? Settings.Default.masterUrl + "?v=" + DateTime.Now.Ticks.ToString() : ALFPage.Instance.url + "?v=" + DateTime.Now.Ticks.ToString();
            QrImage.Source = qRCodeHelper.ConvertBitmapToImageSource(qRCodeHelper.GenerateQr(url));
            Disconnect_Btn.Visibility = Visibility.Visible;
            SecondQRCode.Visibility = Visibility.Visible;
            InfoGrid.Visibility = Visibility.Visible;
            
        }

        /// <summary>
        /// Reads the expiry from the master URL path: after splitting on '/', the third segment
        /// from the end must parse as yyMMdd. The result is the number of days from now to that
        /// date's midnight, rounded up. At 18:00 on the expiry day the span is -0.75 days and
        /// yields 0; at 06:00 the day before it is 0.75 and yields 1. Null means there is no
        /// parseable date, which includes a URL with fewer than two slashes.
        /// </summary>
        private static double? GetMasterUrlDaysValid()
        {
            string masterUrl = Settings.Default.masterUrl ?? "";

            string[] parts = masterUrl.Split('/');
            if (parts.Length < 3)
            {
                return null;
            }

            string dateString = parts[parts.Length - 3];

            DateTime date;
            if (!DateTime.TryParseExact(dateString, "yyMMdd", CultureInfo.InvariantCulture,
                                        DateTimeStyles.None, out date))
            {
                return null;
            }

            return Math.Ceiling((date - DateTime.Now).TotalDays);

        }

        private async void QRCodeCheckBoxClick(object sender, RoutedEventArgs e)
        {
            if(QRCodeCheckBox.IsChecked == true)
            {
                Disconnect_Btn.Visibility = Visibility.Visible;
                accesOptionText.Text = QRCodeWindowLanguage.permanentAccess.GetText();
                ExplainText.Text = QRCodeWindowLanguage.explainPermanentAccess.GetText();
                var days = GetMasterUrlDaysValid();

                // Without a readable date, the box is unchecked and the handler calls itself so
                // that the else branch restores the guest code and texts. That second call cannot
                // recurse again because the box is no longer checked.
                if(days == null)
                {
                    QRCodeCheckBox.IsChecked = false;
                    QRCodeCheckBoxClick(sender, e);
                    return;
                }
                // Zero or negative days means the embedded date is today or already past. A new
                // master URL is requested, valid until now plus Settings.Default.validForDays, and
                // its generation time is stored for the warning text.
                if (days <= 0)
                {
                    //Show message that old time was expired and generating new url
                    try
                    {
                        Settings.Default.masterUrl = await ALFPage.Instance._signalRClient.GenerateUrl(DateTime.Now.AddDays(Settings.Default.validForDays));
                        Settings.Default.LastMasterUrlGeneration = DateTime.Now;                        
                    }
                    catch(Exception ex)
                    {
                        ALFLogger.Log("QRCodeWindow.QRCodeCheckBoxClick: Generating new master url failed: " + ex.Message);
                        CustomUiControls.TouchMessageBox.Show(AlfPageLanguage.noConnection.GetText(), TouchMessageBoxButton.OK, "smartALF " + CommonLangauge.customerView.GetText());
                        QRCodeCheckBox.IsChecked = false;
                        QRCodeCheckBoxClick(sender, e);
                        return;
                    }
                    CustomUiControls.TouchMessageBox.Show(AlfPageLanguage.permanentAccessExpired.GetText(), TouchMessageBoxButton.OK, "smartALF " + CommonLangauge.customerView.GetText());
                    // The new URL is parsed again so the warning uses its days. If it still has no
                    // readable date, the handler stops and leaves the warning text and QR image as
                    // they were before this click.
                    days = GetMasterUrlDaysValid();
                    if (days == null)
                    {
                        return;
                    }
                }

                var lastMasterUrlGeneration = Settings.Default.LastMasterUrlGeneration;
                // A generation time that fails this year check counts as unknown, which covers an
                // unset DateTime (year 1); an unknown time selects the NoDate variants of the
                // warnings.
                bool lastMasterUrlGenerationKnown = lastMasterUrlGeneration.Year > 2001;
                string lastGenerationString = lastMasterUrlGeneration.ToString(QRCodeWindowLanguage.dateFormat.GetText(), CultureInfo.InvariantCulture);
                // Below 40 remaining days the warning states the day count; from 40 upward the
                // unlimited wording is used, with the last generation date when it is known.
                if (days < 40) 
                {
                    WarningText.Text = lastMasterUrlGenerationKnown ? SmartAlfExtensions.FormatWith(QRCodeWindowLanguage.warningPermanentAccess.GetText(), days, lastGenerationString) : SmartAlfExtensions.FormatWith(QRCodeWindowLanguage.warningPermanentAccessNoDate.GetText(), days);
                } else {
                    WarningText.Text = lastMasterUrlGenerationKnown ? SmartAlfExtensions.FormatWith(QRCodeWindowLanguage.warningPermanentAccessUnlimited.GetText(), lastGenerationString) : QRCodeWindowLanguage.warningPermanentAccessUnlimitedNoDate.GetText();
                }
                string url = Settings.Default.masterUrl + "?v=" + DateTime.Now.Ticks.ToString();
                QrImage.Source = qRCodeHelper.ConvertBitmapToImageSource(qRCodeHelper.GenerateQr(url));
            } else
            {
                Disconnect_Btn.Visibility = Visibility.Hidden;

                // In guest mode the code shows ALFPage.Instance.url with a fresh v value, whatever
                // state the master URL is in.
                string url = ALFPage.Instance.url + "?v=" + DateTime.Now.Ticks.ToString();
                QrImage.Source = qRCodeHelper.ConvertBitmapToImageSource(qRCodeHelper.GenerateQr(url));
                Disconnect_Btn.Visibility = Visibility.Visible;
                accesOptionText.Text = QRCodeWindowLanguage.guestAccess.GetText();
                WarningText.Text = QRCodeWindowLanguage.warningGuestAccess.GetText();
                ExplainText.Text = QRCodeWindowLanguage.explainGuestAccess.GetText();
            }
        }
    }
}
