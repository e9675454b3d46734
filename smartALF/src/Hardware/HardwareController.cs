/*
 * Starts up and shuts down the hardware: Initialize searches for FTDI devices and hands the
 * results to both the soundcard wrapper and the FTDI device setup, while Close stops them in a
 * fixed order.
 */
using smartALF.Helpers;
using System;
using System.Threading.Tasks;

namespace smartALF.Hardware
{
    public static class HardwareController
    {

        /// <summary>
        /// The await on the FTDI search uses ConfigureAwait(false), so the splash update and both
        /// initialization calls after it may run on a thread-pool thread, not the caller's context.
        /// </summary>
        public static async Task Initialize()
        {
            //Update splashscreen
            await SplashScreen_own.SplashScreen_own.Instance.UpdateStatus(SplashScreenLanguage.searching.GetText());

            FTDIHelper.CreateDevice();

            //Search for FTDI device
            FTDISearch[] successfulSearches = await FTDISearchHelper.FindFTDI().ConfigureAwait(continueOnCapturedContext: false);

            //Update splashscreen
            await SplashScreen_own.SplashScreen_own.Instance.UpdateStatus(SplashScreenLanguage.startInitialization.GetText());

            //Initialize soundcard library
            SoundcardWrapper.StartInit(successfulSearches);

            //Initialize our FTDI device "client"
            await FTDIHelper.Start_InitializeDevice(successfulSearches);
        }

        /// <summary>
        /// Each step has its own try/catch, so a failure is only logged and later steps still run.
        /// The soundcard end is started first, the FTDI device is muted and closed, and only then
        /// is the soundcard end waited for.
        /// </summary>
        public static void Close()
        {
            try
            {
                SoundcardWrapper.StartEnd();
            }
            catch (Exception exc)
            {
                ALFLogger.Log("HardwareController.Close: Error while starting to close soundcard component: " + exc.FullMessage_ForLog());
            }
            try
            {
                FTDIHelper.MuteAndClose();
            }
            catch (Exception exc)
            {
                ALFLogger.Log("HardwareController.Close: Error while closing FTDI device: " + exc.FullMessage_ForLog());
            }
            try
            {
                SoundcardWrapper.WaitForEnd();
            }
            catch (Exception exc)
            {
                ALFLogger.Log("HardwareController.Close: Error while waiting until soundcard component has finished ending:" +
                    Environment.NewLine + "\t" + exc.FullMessage_ForLog());
            }
        }
    }
}
