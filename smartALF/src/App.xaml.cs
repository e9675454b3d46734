using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using smartALF.Helpers;
using smartALF.SplashScreen_own;
using smartALF.Hardware;
using System.Windows.Markup;
using smartALF.CustomUiControls;
using System.Windows.Threading;

namespace smartALF
{
    /// <summary>
    /// Interaction logic for the App class, that represents the whole application. Any events passed to the application should be handled in this class.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Constructor for the App class object instance.
        /// </summary>
        public App()
        {
            try
            {
                // Maps the two-letter language to a full culture, for example "de" becomes
                // "de-DE"; any other value throws, and the catch leaves the default culture.
                var language = LanguageHelper.Language;

                string code;
                if (language == "en")
                {
                    code = "en-GB";
                }
                else if (language == "de")
                {
                    code = "de-DE";
                }
                else if (language == "es")
                {
                    code = "es-ES";
                }
                else if (language == "it")
                {
                    code = "it-IT";
                }
                else if (language == "fr")
                {
                    code = "fr-FR";
                }
                else
                {
                    throw new NotSupportedException($"The current language \"{language}\" is not supported.");
                }

                var culture = new CultureInfo(code);
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
                var xmlLanguage = XmlLanguage.GetLanguage(culture.IetfLanguageTag);
                // Metadata can be overridden only once per type, which is why this is done in the
                // constructor before any element is created; it gives XAML bindings the same
                // formatting culture.
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(xmlLanguage));
            }
            catch (Exception e)
            {
                ALFLogger.Log("App.Constructor: Error while initializing app language: " + e.FullMessage_ForLog());
            }
        }

        /// <summary>
        /// Private method. Gets called when the application exits. Prepares the closing of the application.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Hardware is closed only when the static flag says it was detected; in demo mode that
            // flag is false.
            if (MainScreen.hardwareFound)
            {
                HardwareController.Close();
            }
        }

        /// <summary>
        /// Private method. Gets called when an exception on the UI thread was not handled. Logs and shows the error and marks it as handled.
        /// </summary>
        private void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                bool hasException = e?.Exception != null;

                string noDetails = "(no details available)";
                string message = "smartALF application has received an unhandled exception:" + Environment.NewLine + "   Error details: ";
                ALFLogger.Log(message + (hasException ? e.Exception.FullMessage_ForLog() : noDetails));
                if (hasException)
                {
                    this.HandleLocalError(e.Exception, "smartALF application has received an unhandled exception", false);
                }
                else
                {
                    this.HandleLocalError(message + noDetails, null, false);
                }
            }
            catch (Exception ex)
            {
                ALFLogger.Log("smartALF application: Error handling unhandled exception: " + ex.FullMessage_ForLog());
            }

            // Marking the exception as handled keeps the application running after the error was
            // logged and shown.
            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Const value from user32.dll: https://learn.microsoft.com/en-us/windows/win32/hidpi/dpi-awareness-context#dpi_awareness_context_per_monitor_aware_v2
        /// </summary>
        public const int DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2 = -4;

        /// <summary>
        /// Registers the logging of unhandled exceptions, sets the DPI awareness and shows the splash screen.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // This also runs for terminating exceptions; the message box shows the exception text
            // before the process ends.
            AppDomain.CurrentDomain.UnhandledException += (s, ex) =>
            {
                ALFLogger.Log("AppDomain.UnhandledException: " + ex.ExceptionObject?.ToString());
                TouchMessageBox.Show(ex.ExceptionObject.ToString(), TouchMessageBoxButton.OK, "smartALF");
            };

            // Sets per-monitor V2 DPI awareness before any window is created, because it has to be
            // in place before windows exist; the return value is ignored.
            SetProcessDpiAwarenessContext(new IntPtr(DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2));

            var splashscreen_own = new SplashScreen_own.SplashScreen_own()
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            splashscreen_own.Show();
        }

        /// <summary>
        /// Reference to the DPI awareness context
        /// </summary>
        /// <param name="dpiFlag"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool SetProcessDpiAwarenessContext(int dpiFlag);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetProcessDpiAwarenessContext(IntPtr dpiFlag);
    }
}
