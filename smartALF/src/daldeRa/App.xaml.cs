/*
 * Keeps two static flags that say whether closing the app should be blocked: one general and one
 * for Revoloud. The flags are read through read-only properties and set by the Block methods. The
 * Unblock methods clear them, and all but UnblockAppClosingWithoutClosing then shut the
 * application down. Shutdown work that touches WPF objects must run on the dispatcher thread.
 * Calls from other threads re-queue themselves there, so the actual close happens asynchronously.
 * The flags are plain static fields with no locking.
 */
using System;
using System.Windows;
using System.Linq;

using smartALF.Helpers;
using smartALF.Revoloud;
using smartALF.CustomUserControl;
using System.Windows.Threading;

namespace smartALF
{
    public static class AppCloseBlocker
    {
        private static bool _shallBlock_appClosing = false;
        private static bool _shallBlock_appClosing_Revoloud = false;

        public static bool ShallBlock_AppClosing {
            get {
                return _shallBlock_appClosing;
            }
        }

        public static bool ShallBlock_AppClosing_Revoloud {
            get {
                return _shallBlock_appClosing_Revoloud;
            }
        }
        public static void BlockAppClosing()
        {
            _shallBlock_appClosing = true;
        }

        public static void BlockAppClosing_Revoloud()
        {
            _shallBlock_appClosing_Revoloud = true;
        }

        public static void UnblockAppClosing()
        {
            try
            {
                _shallBlock_appClosing = false;
                // The flag is cleared before this check, so it is reset on both the off-thread
                // call and the re-queued call. BeginInvoke returns at once, and the close then
                // happens later on the UI thread.
                if (!Application.Current.CheckAccess())
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(UnblockAppClosing));
                }
                else
                {
                    Console.WriteLine("Application hat Access");
                    // Only the first open ReportPatientDialogWindow is closed, and FirstOrDefault
                    // gives null when none is open.
                    Window window = Application.Current.Windows.OfType<ReportPatientDialogWindow>().FirstOrDefault() as Window;
                    if (window != null)
                    {
                        window.Close();
                    }
                    Application.Current.Shutdown();
                }
            } catch (Exception exp1)
            {
                // Exceptions are handed to HandleLocalError instead of propagating to the caller,
                // which may be a dispatcher callback.
                Application.Current.HandleLocalError(exp1, "while unblocking closing of app and closing it", false);
            }
        }

        public static void UnblockAppClosingWithoutClosing()
        {
            try
            {
                // This only clears the flag and shuts nothing down, so the caller decides when the
                // app closes.
                _shallBlock_appClosing = false;
            }
            catch (Exception exp1)
            {
                Application.Current.HandleLocalError(exp1, "while unblocking closing of app and not closing it", false);
            }
        }

        public static void UnblockAppClosing_Revoloud()
        {
            try
            {
                _shallBlock_appClosing_Revoloud = false;
                if (!Application.Current.CheckAccess())
                {
                    // Same re-queue pattern as UnblockAppClosing.
                    Application.Current.Dispatcher.BeginInvoke(new Action(UnblockAppClosing_Revoloud));
                }
                else
                {
                    // Unlike the general unblock, no dialog window is closed before shutting down.
                    Application.Current.Shutdown();
                }
            }
            catch (Exception exp1)
            {
                Application.Current.HandleLocalError(exp1, "while unblocking revoloud closing of app", false);
            }
        }
    }
}
