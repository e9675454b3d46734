/*
 * Exposes a native library to managed code through P/Invoke, with the public RevoLoud class
 * forwarding each call to a matching extern in Native. Activate passes three strings.
 * GetNextSignal and Evaluate_LVM take the same previous-ID and previous-response arrays, each
 * paired with a size array. GetNextSignal packs its out values into a tuple. Evaluate_LVM writes
 * its results into arrays the caller supplies.
 */
using System.Runtime.InteropServices;

namespace RevoloudWrapper
{
    public static class RevoLoud
    {
        public static int Activate(string serial, string integrator, string customer)
        {
            return Native.revoloud_activate_licence(serial, integrator, customer);
        }

        /// <summary>
        /// Returns the native result code together with the two out values as a tuple. The ID and
        /// progress are returned unchanged whatever resultCode holds, so callers should check
        /// resultCode before using them.
        /// </summary>
        public static (int nextTestsignalID, double progress, int resultCode) GetNextSignal(
            int[] previousIDs_data,
            int[] previousIDs_size,
            int[] previousResponses_data,
            int[] previousResponses_size,
            int seed,
            int[] range)
        {
            int resultCode = Native.revoloud_get_next_testsignal(
                previousIDs_data,
                previousIDs_size,
                previousResponses_data,
                previousResponses_size,
                seed,
                range,
                out int nextTestsignalID,
                out double progress
            );

            return (nextTestsignalID, progress, resultCode);
        }

        /// <summary>
        /// colorCodes, finishedFlag and sensitivityScores are filled in place by the native call.
        /// The caller must allocate them at the sizes the library expects, because this wrapper
        /// checks no lengths.
        /// </summary>
        public static int Evaluate_LVM(
            int[] previousIDs_data,
            int[] previousIDs_size,
            int[] previousResponses_data,
            int[] previousResponses_size,
            int[] range,
            int[] colorCodes,
            int[] finishedFlag,
            int[] sensitivityScores)
        {
            return Native.revoloud_evaluate_LVM(
                previousIDs_data,
                previousIDs_size,
                previousResponses_data,
                previousResponses_size,
                range,
                colorCodes,
                finishedFlag,
                sensitivityScores
            );
        }
    }

    internal static class Native
    {
        /// <summary>
        /// CharSet.Ansi marshals each string as a null-terminated narrow-character buffer. Cdecl
        /// must match the native export, or the stack is left unbalanced after the call.
        /// </summary>
        [DllImport("revoloud.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int revoloud_activate_licence(
            string serial,
            string integratorKey,
            string customerKey
        );

        [DllImport("revoloud.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int revoloud_get_next_testsignal(
            [In] int[] previousIDs_data,
            [In] int[] previousIDs_size,
            [In] int[] previousResponses_data,
            [In] int[] previousResponses_size,
            int seed,
            [In] int[] range,
            out int nextTestsignalID,
            out double progress
        );

        /// <summary>
        /// [Out] makes the marshaler carry native writes back into the caller's last three arrays.
        /// Because int[] is blittable, these arrays are pinned and written directly.
        /// </summary>
        [DllImport("revoloud.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int revoloud_evaluate_LVM(
            [In] int[] previousIDs_data,
            [In] int[] previousIDs_size,
            [In] int[] previousResponses_data,
            [In] int[] previousResponses_size,
            [In] int[] range,
            [Out] int[] colorCodes,
            [Out] int[] finishedFlag,
            [Out] int[] sensitivityScores
        );
    }
}
