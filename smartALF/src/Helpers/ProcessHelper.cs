using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace smartALF.Helpers
{
    /// <summary>
    /// Keeps smartALF from running twice or at the same time as ACAM5.
    /// </summary>
    public static class ProcessHelper
    {
        private const int ERROR_ALREADY_EXISTS = 183;

        [DllImport("kernel32.dll", EntryPoint = "CreateMutexA")]
        private static extern UInt32 CreateMutexA([In] Int32 pSecAttributes, [In] bool acquireMutex, [In] string name);

        [DllImport("kernel32.dll", EntryPoint = "ReleaseMutex")]
        public static extern bool ReleaseMutex(UInt32 hMutex);

        public static void Ensure_NotAlreadyRunning()
        {
            try
            {
                // hier wird geprüft, ob ACAM5 läuft
                var acamProcess = GetACAM5Process();
                // The error is reported but the method goes on; the splash screen reacts to the
                // flag.
                if (acamProcess != null)
                {
                    System.Windows.Application.Current.HandleGlobalError("This process must not run simultaneously with ACAM5 - smartALF will now close." + Environment.NewLine + "If you want to run smartALF, please close ACAM5 first.");
                    SplashScreen_own.SplashScreen_own.SetOtherProcessRunning(true); // neuer Versuch, smartALF im Splashscreen fortzusetzen kommt erst später
                }

                // hier wird geprüft, ob smartALF 2x aufgerufen wurde
                TestForOtherSmartALFProcess();

                // wenn der Process alleine ist, wird der Mutex angelegt, damit nicht mehrfach geöffnet werden kann
                CreateMutexA(0, true, "ACAM5ACAM5");
            }
            catch (Exception ex)
            {
                System.Windows.Application.Current.HandleLocalError(ex, "while checking if smartALF is already running", false);
            }
        }

        /// <summary>
        /// Returns true only if another process with the same name still exists after waiting up to
        /// 10 seconds for it to exit.
        /// </summary>
        public static bool TestForOtherSmartALFProcess()
        {
            var currentProcess = Process.GetCurrentProcess();
            var otherSmartAlfProcess = GetOtherSmartAlfProcess(currentProcess);

            if (otherSmartAlfProcess != null)
            {
                try
                {
                    otherSmartAlfProcess.WaitForExit(10000); // bis zu 10 Sekunden warten, wenn der "alte" Sofware instanz noch nicht beendet ist
                }
                catch (Exception ex)
                {
                    ALFLogger.Log($"TestForOtherSmartALFProcess: WaitForExit fehlgeschlagen: {ex.Message}");
                }

                // prüfe nochmals nach einer zweiten smartALF exe, da die erste Instanz von nun an bestand haben könnte
                // Bsp.: parallel updaten und smartALF öffnen: es wird zu viel geprüft und das Programm stürtzt ab
                var otherSmartAlfProcess_2 = GetOtherSmartAlfProcess(currentProcess);
                if (otherSmartAlfProcess_2 != null)
                {
                    System.Windows.Application.Current.HandleGlobalError("The smartALF software is already running - this instance will now close.");
                    SplashScreen_own.SplashScreen_own.SetOtherProcessRunning(true); // neuer Versuch, smartALF im Splashscreen fortzusetzen kommt erst später
                    return true;
                }
            }
            return false;
        }

        private static Process GetOtherSmartAlfProcess(Process currentProcess)
        {
            // Matches by exact process name and ignores the current process's own ID.
            var otherSmartAlfProcess = Process.GetProcesses()
                                              .Where(process => process.Id != currentProcess.Id && 
                                                                process.ProcessName.Equals(currentProcess.ProcessName, StringComparison.Ordinal))
                                              .FirstOrDefault();
            return otherSmartAlfProcess;
        }
        
        private static Process GetACAM5Process()
        {
            // Name comparison ignores case.
            var acamProcess = Process.GetProcesses()
                                     .Where(process => process.ProcessName.Equals("ACAM5", StringComparison.InvariantCultureIgnoreCase))
                                     .FirstOrDefault();
            return acamProcess;
        }


    }
}
