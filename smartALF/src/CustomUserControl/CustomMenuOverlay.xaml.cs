using System;
using System.Net.Cache;
using System.Windows;
using smartALF.Helpers;
using smartALF.Properties;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for CustomMenuOverlay.xaml
    /// </summary>
    public partial class CustomMenuOverlay
    {
        ///METHODS
        #region CustomElementImplementation
        /// <summary>
        /// Initializes a new CustomMenuOverlay
        /// </summary>
        public CustomMenuOverlay()
        {
            // Created before the try so LogoImg still gets an empty bitmap if loading fails.
            System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();
            try
            {
                bitmap.BeginInit();
                bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.None;
                // Bypassing the request cache and ignoring the image cache makes a replaced logo
                // file show up on the next overlay instead of an earlier copy.
                bitmap.UriCachePolicy = new RequestCachePolicy(RequestCacheLevel.BypassCache);
                //set the cache option
                bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                //tell it to always create a new object
                bitmap.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
                //set the path

                bitmap.UriSource = LogoHelper.ImageUri;
                // OnLoad reads the whole file here, so the file is not kept locked after EndInit.
                bitmap.EndInit();
            }
            catch (Exception ex)
            {
                // Errors are reported but not rethrown; the overlay still opens without a logo.
                this.HandleGlobalError(new Exception("No logo image was found, or error loading it: ", ex));
            }
           
            // Components are created after the bitmap, so LogoImg and BackButton exist only from
            // here on.
            InitializeComponent();
            LogoImg.Source = bitmap;
            this.BackButton.Content = CustomMenuOverlayLanguage.backButtonText.GetText();
        }

        public event EventHandler NormalModeButtonClicked;

        /// <summary>
        /// Handles EventHandler to close CustomMenuOverlay
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void BackButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Same path as a programmatic close, so subscribers are notified either way.
            CloseOverlay();
        }

        /// <summary>
        /// Closes CustomMenuOverlay
        /// </summary>
        public void CloseOverlay()
        {
            //Triggers close of Hit&REM Patient Menu and goes back to Normal Mode Menu
            Window.GetWindow(this).Owner.Show(); //enables last owner
            // The hosting window must have an Owner, or this throws.
            Window.GetWindow(this).Owner.Focus();
            // Hidden, not closed, so the same window can be shown again.
            Window.GetWindow(this).Hide();
            // Raised after the owner is visible again, so handlers run against the normal mode
            // window.
            NormalModeButtonClicked?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
