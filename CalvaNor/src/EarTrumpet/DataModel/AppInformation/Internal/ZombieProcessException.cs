/*
 * Throws when a zero-timeout wait on a process handle shows the process is no longer running.
 */
using EarTrumpet.Interop;
using System;

namespace EarTrumpet.DataModel.AppInformation.Internal
{
    public class ZombieProcessException : Exception
    {
        private const uint WAIT_TIMEOUT = 0x00000102;

        public ZombieProcessException(int processId) :
            base($"Process is a zombie: {processId}")
        {
        }

        public static void ThrowIfZombie(int processId, IntPtr handle)
        {
            // Zero timeout polls without blocking; any result but WAIT_TIMEOUT, including a failed
            // wait, throws.
            if (Kernel32.WaitForSingleObject(handle, 0) != WAIT_TIMEOUT)
            {
                throw new ZombieProcessException(processId);
            }
        }
    }
}
