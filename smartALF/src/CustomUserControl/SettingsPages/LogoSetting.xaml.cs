/*
 * Lets the user pick a company logo image and preview it in currentImage, either by dropping a
 * single PNG or JPEG file onto DropArea, through a file dialog, or by falling back to a bundled
 * default. Each of these paths stores the chosen path in _filename and hides fileOptions, and
 * nothing is applied until SaveBtn_Click or saveLogoSettings runs. Saving hands the path to
 * LogoHelper and refreshes the logo in MainScreen's CustomMenu. When ALFPage reports its server as
 * started, saving also passes the file to the SignalR client. hasSettingsChanged compares
 * _filename with the path last saved here.
 */
using Microsoft.Win32;
using smartALF.Helpers;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace smartALF.CustomUserControl.SettingsPages
{
    /// <summary>
    /// Interaction logic for LogoSetting.xaml
    /// </summary>
    public partial class LogoSetting : System.Windows.Controls.Page
    {
        // filename of the logo that was opened previously
        private string originalSettings = "";

        /// <summary>
        /// Path of the image currently previewed, set by a drop, by the file dialog or by the reset
        /// button; it stays empty until one of them succeeds.
        /// </summary>
        private string _filename = "";

        // colors
        private System.Windows.Media.Brush grey;
        private System.Windows.Media.Brush green;

        public LogoSetting()
        {
            InitializeComponent();
            LocalizeStrings();

            // The brushes come from the page's resources, so this must follow InitializeComponent,
            // and FindResource throws if a key is missing; grey is the resting border and green
            // marks an acceptable drag.
            grey = (System.Windows.Media.Brush)this.FindResource("LightBlack");
            green = (System.Windows.Media.Brush)this.FindResource("CustomGreenColor");
        }

        /// <summary>
        /// Both fields start empty, so this stays false until an image is chosen, and becomes false
        /// again once a save copies _filename into originalSettings.
        /// </summary>
        public bool hasSettingsChanged()
        {
            return _filename != originalSettings;
        }

        public void LocalizeStrings()
        {
            ResetLogoBtn.Content = LogoSettingLanguage.resetLogo.GetText();
            OpenFileBtn.Content = LogoSettingLanguage.openFile.GetText();
            SaveBtn.Content = CommonLangauge.save.GetText();
            saveSuccessfullyText.Text = CustomMenuLanguage.saveSuccessfully.GetText();
        }

        /// <summary>
        /// Only a single file ending in .png, .jpg or .jpeg gets the Copy effect and a green
        /// border; anything else, including data that is not a file drop, gets None and the No
        /// cursor. Setting e.Handled stops further routing of the event.
        /// </summary>
        private void DropArea_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop) == true)
            {
                string[] filenames = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (IsValidImage(filenames))
                {
                    DropArea.BorderBrush = green;

                    e.Effects = DragDropEffects.Copy;
                    Mouse.OverrideCursor = null;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.No;
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
                Mouse.OverrideCursor = System.Windows.Input.Cursors.No;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Repeats the DragEnter check on every move over the area, so the effect and cursor stay
        /// set for the whole drag.
        /// </summary>
        private void DropArea_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop) == true)
            {
                string[] filenames = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (IsValidImage(filenames))
                {
                    DropArea.BorderBrush = green;

                    e.Effects = DragDropEffects.Copy;
                    Mouse.OverrideCursor = null;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.No;
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
                Mouse.OverrideCursor = System.Windows.Input.Cursors.No;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Restores the grey border and clears the cursor override set during the drag, because
        /// Mouse.OverrideCursor stays in force application-wide until it is reset.
        /// </summary>
        private void DropArea_DragLeave(object sender, DragEventArgs e)
        {
            DropArea.BorderBrush = grey;

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// The drag visuals are reset first, so they are cleared even when the drop is rejected or
        /// loading fails.
        /// </summary>
        private void DropArea_Drop(object sender, System.Windows.DragEventArgs e)
        {
            Mouse.OverrideCursor = null;
            DropArea.BorderBrush = grey;

            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop) == true)
            {
                string[] filenames = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                if (IsValidImage(filenames))
                {
                    // IsValidImage has guaranteed exactly one entry, so index 0 is the only file.
                    string file = filenames[0];

                    try
                    {
                        fileOptions.Visibility = System.Windows.Visibility.Hidden;
                        // The extension check does not look at the content, so a misnamed file can
                        // fail here; the catch reports it, and _filename keeps its previous value
                        // because it is assigned only after the image loads.
                        this.currentImage.Source = new BitmapImage(new Uri(file));
                        currentImage.Visibility = System.Windows.Visibility.Visible;

                        this._filename = file;
                    }
                    catch (Exception caught)
                    {
                        SmartAlfExtensions.HandleLocalError(this, caught, "while dropping image file for company logo");
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only a one-element array whose entry ends in a supported extension, compared
        /// case-insensitively: {"Logo.PNG"} passes, while {"a.png","b.png"}, {"logo.gif"} and an
        /// empty array fail, and the Length test runs first so an empty array is never indexed.
        /// </summary>
        private Boolean IsValidImage(string[] file)
        {
            return file.Length == 1 && (file[0].EndsWith(".png", StringComparison.OrdinalIgnoreCase) || file[0].EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || file[0].EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Applies the logo only when a path was chosen and it differs from
        /// Properties.Settings.Default.LogoFileName. The baseline is updated first, then LogoHelper
        /// and the menu, then the server steps in this order: set the name, upload the file, set
        /// the logo. The confirmation text shows for one second in every case.
        /// </summary>
        private async void SaveBtn_Click(object sender, EventArgs e)
        {
            if (Properties.Settings.Default.LogoFileName != _filename && _filename != "")
            {
                originalSettings = _filename;
                LogoHelper.SetLogo(_filename);
                MainScreen.Instance.CustomMenu.SetLogo();

                if (ALFPage.Instance.ServerStarted)
                {
                    ALFPage.Instance._signalRClient.SetNewLogoFileName(_filename);
                    await ALFPage.Instance._signalRClient.UploadLogoToServer();
                    await ALFPage.Instance._signalRClient.SetLogo();
                }
            }
            this.saveSuccessfullyText.Visibility = Visibility.Visible;
            await Task.Delay(1000);
            this.saveSuccessfullyText.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Runs the same steps as SaveBtn_Click without the confirmation text; being async void, it
        /// returns control to its caller at the first await, before the server upload finishes.
        /// </summary>
        public async void saveLogoSettings()
        {
            if (Properties.Settings.Default.LogoFileName != _filename && _filename != "")
            {
                originalSettings = _filename;
                LogoHelper.SetLogo(_filename);
                MainScreen.Instance.CustomMenu.SetLogo();

                if (ALFPage.Instance.ServerStarted)
                {
                    ALFPage.Instance._signalRClient.SetNewLogoFileName(_filename);
                    await ALFPage.Instance._signalRClient.UploadLogoToServer();
                    await ALFPage.Instance._signalRClient.SetLogo();
                }
            }
        }

        private void OpenFile_Click(object sender, EventArgs e)
        {
            try
            {
                
                // The filter offers the same three extensions that IsValidImage accepts, and the
                // existence checks mean a returned name points to an existing file.
                Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog()
                {
                    Title = "Please select image file containing your company logo",
                    Multiselect = false,
                    Filter = "Supported image files|*.png;*.jpg;*.jpeg",
                    FilterIndex = 0,
                    CheckFileExists = true,
                    CheckPathExists = true,
                    RestoreDirectory = true,
                    DereferenceLinks = false
                };

                // ShowDialog returns bool?, and the cast treats true as a confirmed choice; false
                // means cancel, which leaves the preview and _filename unchanged.
                if ((bool)ofd.ShowDialog())
                {
                    _filename = ofd.FileName;

                    fileOptions.Visibility = System.Windows.Visibility.Hidden;
                    this.currentImage.Source = new BitmapImage(new Uri(this._filename));
                    currentImage.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch (Exception caught)
            {
                SmartAlfExtensions.HandleLocalError(this, caught, "while selecting image file for company logo");
            }
        }

        private void ResetLogo_Click(object sender, EventArgs e)
        {
            try
            {
                // The default image is expected in an img folder beside the executing assembly,
                // for example <install dir>\img\default_logo.png.
                string resourceDir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "img");

                // LogoHelper.ResetLog is called at once, before any save, while the default path
                // is only stored in _filename and previewed; that path then goes through the
                // normal save check like any chosen file.
                LogoHelper.ResetLog();
                _filename = Path.Combine(resourceDir, "default_logo.png");

                fileOptions.Visibility = System.Windows.Visibility.Hidden;
                this.currentImage.Source = new BitmapImage(new Uri(this._filename));
                currentImage.Visibility = System.Windows.Visibility.Visible;
            }
            catch (Exception caught)
            {
                SmartAlfExtensions.HandleLocalError(this, caught, "while resetting company logo");
            }
        }
    }
}
