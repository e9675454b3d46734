using smartALF.Helpers;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using FormsApplication = System.Windows.Forms.Application;

namespace smartALF.Hardware
{
    /// <summary>
    /// Collects the hardware and hearing-aid setup tasks and finishes them once, raising
    /// HardwareInitFinished when done.
    /// </summary>
    public static class InitController
    {
        private static Task _taskHardware;
        private static Task _taskHearingAids;
        private static bool _endInitCalled = false;
        private static bool _endInitFinished = false;

        /// <summary>
        /// Set a task initializing the hardware to wait for when EndInitHardware() is called.
        /// </summary>
        public static void SetTaskHardware(Task task)
        {
            _taskHardware = task;
        }

        /// <summary>
        /// Set a task initializing the hearing aid data to wait for when EndInitHardware() is called.
        /// </summary>
        public static void SetTaskHearingAids(Task task)
        {
            _taskHearingAids = task;
        }

        /// <summary>
        /// Runs finishing code for hardware initialization of the tasks set previously.
        /// Errors are logged or handled as global errors.
        /// </summary>
        public static async void EndInitHardware()
        {
            try
            {
                if (_endInitCalled)
                    // EndInitHardware was already called, wait until its finished, then return
                    while (!_endInitFinished)
                    {
                        if (Application.Current.Dispatcher.Thread == Thread.CurrentThread)
                            FormsApplication.DoEvents();
                        Thread.Sleep(20);
                    }
                else
                {
                    // Set before any waiting so a second call made during the wait takes the
                    // polling path.
                    _endInitCalled = true;
                    try
                    {
                        try
                        {
                            if (_taskHardware == null)
                                throw new Exception("No task to start hardware found");
                            _taskHardware.WaitAndUnwrapException();
                        }
                        catch (Exception ex)
                        {
                            // Test if the failure was caused by another running smartALF process
                            bool failureCausedByOtherSmartALF = false;
                            try
                            {
                                failureCausedByOtherSmartALF = ProcessHelper.TestForOtherSmartALFProcess();
                            }
                            catch (Exception exc)
                            {
                                ALFLogger.Log("InitController.EndInitHardware: Error while testing if hardware error was caused by another running smartALF: " + exc.FullMessage_ForLog());
                            }
                            // If no other smartALF process holds the hardware, it is marked as not
                            // found and the hearing-aid and soundcard steps are skipped.
                            if (failureCausedByOtherSmartALF == false)
                            {
                                MainScreen.hardwareFound = false;
                                ALFLogger.Log("Error while initializing hardware:\n" + ex);
                                // This early return skips the finally block's event, so
                                // HardwareInitFinished is not raised when hardware is missing.
                                _endInitFinished = true;
                                return;
                            }
                            else
                                ALFLogger.Log("InitController.EndInitHardware: Error while initializing hardware - probably because the other smartALF process blocks access to hardware:" + Environment.NewLine + "   " + ex.FullMessage_ForLog());
                        }
                        try
                        {
                            if (_taskHearingAids == null)
                                throw new Exception("No task to initialize hearing aid data found.");
                            _taskHearingAids.WaitAndUnwrapException();
                        }
                        catch (Exception exc)
                        {
                            await Application.Current.HandleGlobalError(exc, "while initializing hearing aid data");
                        }
                        try
                        {
                            SoundcardWrapper.WaitForInit();
                            // The card starts muted; signals reach it only once it is at full volume.
                            if (!SoundcardWrapper.ShallContinueWithError)
                                SoundcardWrapper.SetVolume(true);
                        }
                        catch (Exception exc)
                        {
                            await Application.Current.HandleGlobalError(exc, "while initializing soundcard connection with CalvaNor");
                        }
                    }
                    finally
                    {
                        // The event is raised before the finished flag is set, so handlers run
                        // while a second caller is still waiting.
                        HardwareInitFinished?.Invoke();
                        _endInitFinished = true;
                    }
                }
            }
            catch (Exception exc)
            {
                await Application.Current.HandleGlobalError(exc, "in InitController.EndHardwareInit");
            }
        }

        /// <summary>
        /// Raised when the hardware initialization has finished.
        /// </summary>
        public static event Action HardwareInitFinished;
    }
}
