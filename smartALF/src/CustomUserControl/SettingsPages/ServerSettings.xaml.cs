/*
 * Shows server options: automatic start, how many days a permanent access URL stays valid, and a
 * button to regenerate that URL. The validity combo box is filled in code with four periods
 * separated by disabled items, and the stored day count picks the initial entry. Picking the
 * unlimited period asks for confirmation and reverts on refusal. Regeneration disconnects from the
 * SignalR server, revokes the signature parsed from the stored URL, requests a new URL and
 * reconnects if a connection existed before. A baseline snapshot lets HasSettingsChanged compare
 * the toggle and period against the last loaded or saved state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using smartALF.CustomUiControls;
using smartALF.Helpers;
namespace smartALF.CustomUserControl.SettingsPages
{
    public partial class ServerSettings : System.Windows.Controls.Page
    {

        /// <summary>
        /// Holds automaticServerStart and validForDaysIndex, an index into the four selectable
        /// periods rather than into the combo box items.
        /// </summary>
        private ServerSettingStruct originalSettings;
        public ServerSettings()
        {
            InitializeComponent();
            LocalizeStrings();
            automaticServerStartToggleButton.IsChecked = Properties.Settings.Default.AutomaticServerStart;
            originalSettings.automaticServerStart = Properties.Settings.Default.AutomaticServerStart;
            // The combo box is filled before the handler below is attached, so preselecting the
            // unlimited entry from stored settings raises no warning.
            FillBlueDropDownMenu(ValidForDaysCb);
            ValidForDaysCb.SelectionChanged += (s, e) => {
                var selectedItemCb = ValidForDaysCb.SelectedItem as ComboBoxItem;
                // The unlimited entry is recognised by its localized text, compared against the
                // same GetText call used when the item was built.
                if(selectedItemCb != null && (string)selectedItemCb.Content == CommonLangauge.unlimited.GetText())
                {
                    var response = TouchMessageBox.Show(ServerSettingLanguage.warningUnlimitedAccess.GetText(), TouchMessageBoxButton.YesNo);
                    if(response == TouchMessageBoxResult.No)
                    {
                        // Declining restores the deselected item, or clears the selection if there
                        // was none. That reselect raises SelectionChanged again, but the restored
                        // item is not unlimited, so there is no second prompt.
                        ValidForDaysCb.SelectedItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
                    }
                }
            };
        }
        public bool HasSettingsChanged()
        {
            if(originalSettings.automaticServerStart != automaticServerStartToggleButton.IsChecked.GetValueOrDefault()
                || originalSettings.validForDaysIndex != (ValidForDaysCb.SelectedIndex/2)) {
              return true;
            }
            return false;
        }
        public void LocalizeStrings()
        {
            ExplanationText.Text = ServerSettingLanguage.explanation.GetText();
            AutomaticServerStartText.Text = ServerSettingLanguage.automaticStart.GetText();
            yesText.Text = CommonLangauge.yes.GetText();
            noText.Text = CommonLangauge.no.GetText();
            saveSuccessfullyText.Text = CustomMenuLanguage.saveSuccessfully.GetText();
            ValidForDaysText.Text = ServerSettingLanguage.permanentAccessValidity.GetText();
            RegenaretUrlText.Text = ServerSettingLanguage.regeneratePermanentAccessLabel.GetText();
            RegenerateUrlBtn.Content = ServerSettingLanguage.regenerateButton.GetText();
            RegenerateUrlHelpIcon.ToolTip = ServerSettingLanguage.regeneratePermanentAccessCodeInfo.GetText();
            // The text is kept in a field so HelpIcon_Click can show it.
            RegernerateUrlInfoText = ServerSettingLanguage.regeneratePermanentAccessCodeInfo.GetText();
            SaveBtn.Content = CommonLangauge.save.GetText();
        }

        /// <summary>
        /// Fills the blue drop-down menu with the possible validity periods
        /// </summary>
        private void FillBlueDropDownMenu(ComboBox cb)
        {
            List<ComboBoxItem> dynamicComboBoxItems = new List<ComboBoxItem>();
            // Separator items get this style and are disabled so they cannot be chosen. Their Tag
            // of -1 never matches a stored day count.
            Style separatorCbStyle = Application.Current.FindResource("whiteSeparatorStyle") as Style;
            ComboBoxItem oneDay = new ComboBoxItem()
              {
                  Tag = 1,
                  Content = CommonLangauge.oneDay.GetText()
              };
            cb.Items.Add(oneDay);//1
            dynamicComboBoxItems.Add(oneDay);
            cb.Items.Add(new ComboBoxItem()//Separator
            {
                Style = separatorCbStyle,
                IsEnabled = false,
                Tag = -1
            });
            ComboBoxItem oneWeek = new ComboBoxItem()
            {
                Tag = 7,
                Content = CommonLangauge.oneWeek.GetText()
            };
            cb.Items.Add(oneWeek);//2
            dynamicComboBoxItems.Add(oneWeek);
            cb.Items.Add(new ComboBoxItem()//Separator
            {
                Style = separatorCbStyle,
                IsEnabled = false,
                Tag = -1
            });
            ComboBoxItem oneMonth = new ComboBoxItem()
            {
                Tag = 30,
                Content = CommonLangauge.oneMonth.GetText()
            };
            cb.Items.Add(oneMonth);//3
            dynamicComboBoxItems.Add(oneMonth);
            cb.Items.Add(new ComboBoxItem()//Separator
            {
                Style = separatorCbStyle,
                IsEnabled = false,
                Tag = -1
            });
            ComboBoxItem unlimited = new ComboBoxItem()
            {
                Tag = 1825,
                Content = CommonLangauge.unlimited.GetText()
            };
            cb.Items.Add(unlimited);//4
            dynamicComboBoxItems.Add(unlimited);
            // Looks up the stored validForDays among the period Tags 1, 7, 30 and 1825. The loop
            // index becomes the baseline period index; for example, a stored 30 matches at i = 2
            // and selects one month.
            for(int i = 0; i < dynamicComboBoxItems.Count; i++)
            {
                if((int)dynamicComboBoxItems[i].Tag == Properties.Settings.Default.validForDays)
                {
                    cb.SelectedItem = dynamicComboBoxItems[i];
                    originalSettings.validForDaysIndex = i;
                    return;
                }
            }
            // When no Tag matches the stored value, the first period (one day) is selected, and
            // the stored setting itself is left unchanged here.
            cb.SelectedIndex = 0;
            originalSettings.validForDaysIndex = 0;
        }

        /// <summary>
        /// Updates the validity period according to the item selected in the drop-down menu
        /// </summary>
        private async void ValidForDaysSelectioNChanged(object sender, EventArgs e)
        {
            var selectedItem = (ComboBoxItem)ValidForDaysCb.SelectedItem;
            // The day count is written to Settings.Default as soon as the selection changes, and
            // the next Save() call persists it. The baseline moves too, so a period change alone
            // does not make HasSettingsChanged true.
            Properties.Settings.Default.validForDays = (int)selectedItem.Tag;
            originalSettings.validForDaysIndex = ValidForDaysCb.SelectedIndex / 2;
        }

        private async void RegenerateUrlBtn_Click(object sender, RoutedEventArgs e)
        {
            // Records whether a live connection existed, so the finally block can restore it.
            bool wasConnected = false;
            try
            {
                // Close QR Window if open
                var openQRWindow = Application.Current.Windows.OfType<QRCodeWindow>().FirstOrDefault();
                // Any open QRCodeWindow is closed before the URL is replaced.
                openQRWindow?.Close();
                
                // Check connection status
                if (ALFPage.Instance._signalRClient._connected)
                {
                    // Save connection status
                    wasConnected = true;
                    
                    // Disconnect from signal-R-Server
                    await ALFPage.Instance.StopAndDisconnectSignalRServer();
                }
                else
                {
                    // Temporary connect to Signal-R-Server to revoke old signature
                    await ALFPage.Instance.StartAndConnectSignalRServer(true);
                    // Either branch leaves the client disconnected before the revoke and generate
                    // calls below.
                    await ALFPage.Instance.StopAndDisconnectSignalRServer();
                }
                
                // Extract Signature from Url
                if (!string.IsNullOrEmpty(Properties.Settings.Default.masterUrl))
                {
                    var uri = new Uri(Properties.Settings.Default.masterUrl);
                    // The path is trimmed of slashes and split on '/'. Segment 3 is read as a
                    // yyMMdd date and segment 5 as the signature. A path with fewer than six
                    // segments throws, and the catch below handles it.
                    var segments = uri.AbsolutePath.Trim('/').Split('/');
                    var dateString = segments[3];
                    var signature = segments[5];
                    // If the date segment does not parse in the invariant culture, revocation is
                    // skipped but URL generation still proceeds.
                    if (DateTime.TryParseExact(dateString, "yyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var expirydate))
                    {
                        // Revoke old signature in signal-R-Server
                        await ALFPage.Instance._signalRClient.RevokeSignature(signature, expirydate);
                    }
                }
                
                // Generate a new url
                var url = await ALFPage.Instance._signalRClient.GenerateUrl(DateTime.Now.AddDays(Properties.Settings.Default.validForDays));
                // The timestamp is recorded even when GenerateUrl returns null or empty, while
                // masterUrl is only replaced by a non-empty result.
                Properties.Settings.Default.LastMasterUrlGeneration = DateTime.Now;
                if (!string.IsNullOrEmpty(url))
                {
                    Properties.Settings.Default.masterUrl = url;
                }
            }
            catch (Exception ex)
            {
                // Any failure in the steps above ends up here, and the finally block still runs.
                await this.HandleLocalError(ex, "failed to regenerate server URL");
            }
            finally
            {
                // Restore connection status
                if (wasConnected)
                {
                    try
                    {
                        // The reconnect runs after both success and failure. Its own errors are
                        // only logged, so they do not escape the async void handler.
                        await ALFPage.Instance.StartAndConnectSignalRServer(true);
                    }
                    catch (Exception ex)
                    {
                        ALFLogger.Log($"ServerSettings.RegenerateUrlBtn_Click: reconnect failed: {ex.Message}");
                    }
                }
            }
        }
        /// <summary>
        /// String with the text of the info button
        /// </summary>
        private string RegernerateUrlInfoText = "";
        /// <summary>
        /// Shows Text about regnerations permanaet Access
        /// </summary>
        private void HelpIcon_Click(object sender, RoutedEventArgs e)
        {
            TouchMessageBox.Show(RegernerateUrlInfoText, TouchMessageBoxButton.OK);
        }

        /// <summary>
        /// Saves the changed settings
        /// </summary>
        private async void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Save togglebutton value
            Properties.Settings.Default.AutomaticServerStart = automaticServerStartToggleButton.IsChecked.GetValueOrDefault();
            // Only the toggle is written here, since validForDays was written on selection change.
            // Save() below persists both after the one-second confirmation.
            originalSettings.automaticServerStart = automaticServerStartToggleButton.IsChecked.GetValueOrDefault();
            saveSuccessfullyText.Visibility = Visibility.Visible;
            await Task.Delay(1000);
            saveSuccessfullyText.Visibility = Visibility.Hidden;
            //Save user settings
            Properties.Settings.Default.Save();
        }
        /// <summary>
        /// Updates the in-memory toggle setting and its baseline without calling Save().
        /// </summary>
        public void saveServerSettings()
        {
            Properties.Settings.Default.AutomaticServerStart = automaticServerStartToggleButton.IsChecked.GetValueOrDefault();
            originalSettings.automaticServerStart = automaticServerStartToggleButton.IsChecked.GetValueOrDefault();
        }
    }


}
