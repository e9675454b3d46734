/*
 * Opens a winmm mixer handle for a sound device and owns it until it is closed. The constructor
 * first tries the mixer number stored on the SoundDevice and confirms the match by comparing the
 * name from mixerGetDevCaps with ProductName_32. If the names differ, it closes that trial handle,
 * scans every mixer index for a name match and writes the found index back with SetMixerNumber.
 * Handle() hands out the open handle, Close releases it once under a lock, and Dispose and the
 * finalizer both go through Close. MixerHandle_ByNumber opens a given index without a name check
 * and follows the same lifetime rules.
 */
namespace CalvaNor.Hardware.SD
{
	using System;
	using CalvaNor.Base;
	using CalvaNor.Internal;
	using System.Diagnostics;

    public class DeviceMixerHandle : IDisposable
    {
        /// <summary>
        /// Serialises Close, so two concurrent calls cannot both pass the _closed check and close
        /// the handle twice.
        /// </summary>
        private readonly object _lock = new object();
        public readonly SoundDevice SoundDevice;
        /// <summary>
        /// Set once by Close and never cleared. After that, Handle() throws.
        /// </summary>
        private bool _closed;        
        /// <summary>
        /// -1 means there is no usable handle: before a successful open and after Close.
        /// </summary>
        private int _handle = -1;

        public unsafe DeviceMixerHandle(SoundDevice soundDevice)
        {
            try
            {
                // Like every failure in this constructor, this is wrapped by the catch below
                // together with a device description.
                if (soundDevice == null)
                    throw new ArgumentNullException("Sound Device");
                SoundDevice = soundDevice;

                lock (_lock)
                {
                    uint mixerNumber = SoundDevice.Index_MixerNumber;
                    // Kept only for the log message written when a different index is found.
                    var firstMixerNumber = mixerNumber;
                    uint mmResult = 0;
                    int finalHandle = 0;
                    // Points at the stack local finalHandle, so every mixerOpen call here,
                    // including those in the loop, writes its handle into that one variable.
                    int* finalHandlePtr = &finalHandle;

                    mmResult = WinmmWrapper.mixerOpen(finalHandlePtr, mixerNumber, &mixerNumber,
                        (uint*)(void*)(IntPtr)Process.GetCurrentProcess()
                            .Handle, SOUNDCARD_CONSTANTS.MIXER_OBJECTF_HMIXER);
                    // A failed first open throws at once. The scan below runs only when the open
                    // succeeds but the names differ.
                    if (mmResult != SOUNDCARD_CONSTANTS.MMSYSERR_NOERROR)
                        throw new Exception($"Opening mixer failed - mixerOpen has returned error {(Enm_MMRESULT)mmResult} (={mmResult}).");
                    if (finalHandle == -1)
                        throw new Exception("Opening mixer failed - mixerOpen has not set mixer handle.");

                    var name = GetNameForHandle(finalHandle); 

                    // On a name match the handle is kept and the constructor returns without
                    // scanning.
                    if (SoundDevice.ProductName_32.IsEqual_IgnoringDiffentLengths(name, false, false))
                    {
                        _handle = finalHandle;
                        return;
                    }

                    if (finalHandle != -1)
                    {
                        // The trial handle is closed before scanning. A close failure is only
                        // logged, because the search can still succeed.
                        mmResult = WinmmWrapper.mixerClose(finalHandle);
                        if (mmResult != SOUNDCARD_CONSTANTS.MMSYSERR_NOERROR)
                            SCLogger.Log($"DeviceMixerHandle.Constructor: Closing of first trial handle failed with {(Enm_MMRESULT)mmResult} = {mmResult}{Environment.NewLine}   (Handle was for wrong soundcard).");
                    }

                    // The scan covers every index from 0 to count-1, including the one already
                    // tried. With a count of 0 the loop is skipped and the exception below is
                    // thrown.
                    uint mixerCount = WinmmWrapper.mixerGetNumDevs();
                    for (uint mixerNo = 0; mixerNo < mixerCount; mixerNo++)
                    {
                        mmResult = WinmmWrapper.mixerOpen(finalHandlePtr, mixerNo, &mixerNo,
                            (uint*)(void*)(IntPtr)Process.GetCurrentProcess()
                                .Handle, SOUNDCARD_CONSTANTS.MIXER_OBJECTF_HMIXER);
                        // Per-index failures are logged and skipped, so one broken mixer does not
                        // stop the search.
                        if (mmResult != SOUNDCARD_CONSTANTS.MMSYSERR_NOERROR)
                        {
                            SCLogger.Log(
                                $"DeviceMixerHandle.Constructor error: While searching mixer handle no. {mixerNo} could not be opened - error {(Enm_MMRESULT)mmResult} = {mmResult}.");
                            continue;
                        }
                        if (finalHandle == -1)
                        {
                            SCLogger.Log(
                                $"DeviceMixerHandle.Constructor-Fehler: BWhile searching mixer handle no. {mixerNo} has not been opened.");
                            continue;
                        }

                        name = GetNameForHandle(finalHandle);

                        // The first matching index wins. Example: stored number 2 and mixers 0..3,
                        // with the name matching at 3. Index 2 is opened and closed, then 0, 1 and
                        // 2 are each opened, checked and closed, and 3 is kept.
                        if (SoundDevice.ProductName_32.IsEqual_IgnoringDiffentLengths(name, false, false))
                        {
                            _handle = finalHandle;
							// Stores the found index on the sound device and logs the old and new
							// numbers.
							SoundDevice.SetMixerNumber(mixerNo);
                            SCLogger.Log(
                                $"DeviceMixerHandle.Constructor: New mixer number of sound device has been found, and handle was opened:{Environment.NewLine}   Mixer number {mixerNo} for {SoundDevice.DescribeShort()} -> Handle {_handle} (old mixer number {firstMixerNumber}).");
                            return;
                        }
                        // Each non-matching handle is closed before the next index is tried, so at
                        // most one trial handle is open at a time.
                        if (finalHandle != -1)
                        {
                            mmResult = WinmmWrapper.mixerClose(finalHandle);
                            if (mmResult != SOUNDCARD_CONSTANTS.MMSYSERR_NOERROR)
                                SCLogger.Log(
                                    $"DeviceMixerHandle.Constructor: While searching mixer handle no. {mixerNo} that has been opened to try could not be closed again.");
                        }
                    }

                    // Reached only when no index gave a matching name.
                    throw new Exception($"Among all {mixerCount} mixers the one fitting this sound device was not found ({SoundDevice.DescribeShort()}).");
                }
            }
            catch (Exception ex)
            {
	            // Uses the parameter, not the field, because the field is still unset when the
	            // null check threw.
	            var soundDeviceDescription = soundDevice == null ? "no sound device" : soundDevice.DescribeShort();
				
                throw new Exception($"DeviceMixerHandle.Constructor error ({soundDeviceDescription}): ", ex);
            }
        }

        /// <summary>
        /// Opens nothing itself. Both failure cases are wrapped with the device description, like
        /// the other errors in this class.
        /// </summary>
        public int Handle()
        {
            try
            {
                if (_closed)
                    throw new InvalidOperationException("This mixer handle has already been closed.");

                if (_handle == -1)
                    throw new InvalidOperationException("This mixer handle has not been opened successfully on creation.");

                return _handle;
            }
            catch (Exception ex)
            {
                throw new Exception($"DeviceMixerHandle.Handle error (for {SoundDevice.DescribeShort()}): ", ex);
            }
        }

        public void Dispose()
        {
            Close();
        }

        ~DeviceMixerHandle()
        {
            // Runs the same Close. Because Close calls GC.SuppressFinalize, an object that was
            // already disposed is not finalized again.
            Close();
        }

        public void Close()
        {
            lock (_lock)
            {
                // Makes Close idempotent: second and later calls return without calling winmm.
                if (_closed)
                    return;
                try
                {
                    // A failed close is logged, not thrown, so neither Dispose nor the finalizer
                    // throws from here. The object is marked closed either way.
                    uint mmResult = WinmmWrapper.mixerClose(_handle);
                    if (mmResult != SOUNDCARD_CONSTANTS.MMSYSERR_NOERROR)
                        throw new Exception(
                            $"Closing mixer failed: mixerClose returned error {(Enm_MMRESULT)mmResult} (={mmResult}).");
                }
                catch (Exception ex)
                {
                    SCLogger.Log("DeviceMixerHandle.Close error: {0}", ex.FullMessage_ForLog());
                }

                _closed = true;
                _handle = -1;

                GC.SuppressFinalize(this);
            }
        }

        private unsafe string GetNameForHandle(int handle)
        {
            try
            {
                MIXERCAPS caps = new MIXERCAPS();

                // The byte size of the managed struct is passed as cbmxcaps, telling winmm how
                // much it may fill.
                uint res2 = WinmmWrapper.mixerGetDevCaps(handle, ref caps, sizeof(MIXERCAPS).ToUInt());

                if (res2 != SOUNDCARD_CONSTANTS.MMSYSERR_NOERROR)
                    throw new Exception($"Retrieving mixer properties (caps) failed with error {(Enm_MMRESULT)res2} = {res2}.");

                // Reads the fixed sbyte name buffer up to its first zero byte.
                return new String(caps.szPname);
            }
            catch (Exception ex)
            {
                throw new Exception($"DeviceMixerHandle.GetNameForHandle error: ", ex);
            }
        }
	}

	/// <summary>
	/// Unlike DeviceMixerHandle, the opened mixer's name is never checked, so the caller's index
	/// must already be the right one.
	/// </summary>
	public class MixerHandle_ByNumber : IDisposable
	{
		private readonly object _lock = new object();
		public readonly uint MixerNumber;

		private bool _closed;
		private int _handle = -1;

		public unsafe MixerHandle_ByNumber(uint mixerNumber)
		{
			try
			{
				MixerNumber = mixerNumber;
				lock (_lock)
				{
					uint mmResult = 0;
					int finalHandle = 0;
					int* finalHandlePtr = &finalHandle;

					mmResult = WinmmWrapper.mixerOpen(finalHandlePtr, mixerNumber, &mixerNumber,
						(uint*)(void*)(IntPtr)Process.GetCurrentProcess().Handle, SOUNDCARD_CONSTANTS.MIXER_OBJECTF_HMIXER);
					if (mmResult != SOUNDCARD_CONSTANTS.MMSYSERR_NOERROR)
						throw new Exception($"Opening mixer failed - mixerOpen returned error {(Enm_MMRESULT)mmResult} (={mmResult}).");
					if (finalHandle == -1)
						throw new Exception("Opening mixer failed - mixerOpen did not return a valid handle");

					// _handle leaves -1 only after both the result code and the handle checks
					// pass.
					_handle = finalHandle;
				}
			}
			catch (Exception ex)
			{
				throw new Exception($"MixerHandle_ByNumber.Constructor error (Mixer number {mixerNumber}): ", ex);
			}
		}

		public int Handle()
		{
			try
			{
				if (_closed)
					throw new InvalidOperationException("This handle already has been closed.");

				if (_handle == -1)
					throw new InvalidOperationException("This handle wasn't opened successfully on creation.");

				return _handle;
			}
			catch (Exception ex)
			{
				throw new Exception($"MixerHandle_ByNumber.Handle error (Mixer number {MixerNumber}): ", ex);
			}
		}
		// ***************************************************************

		public void Dispose()
		{
			Close();
		}

		// *********************************************************

		~MixerHandle_ByNumber()
		{
			Close();
		}

		public void Close()
		{
			lock (_lock)
			{
				// As in DeviceMixerHandle.Close, repeat calls do nothing, and a close error is
				// logged rather than thrown.
				if (_closed)
					return;
				try
				{
					uint mmResult = WinmmWrapper.mixerClose(_handle);
					if (mmResult != SOUNDCARD_CONSTANTS.MMSYSERR_NOERROR)
						throw new Exception(
							$"Closing mixer failed: mixerClose returned error {(Enm_MMRESULT)mmResult} (={mmResult}).");
				}
				catch (Exception ex)
				{
					SCLogger.Log("MixerHandle_ByNumber.Close error: {0}", ex.FullMessage_ForLog());
				}

				_closed = true;
				_handle = -1;
                GC.SuppressFinalize(this);
            }
		}
	}
}
