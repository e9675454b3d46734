/*
 * Plays calibrated test sounds on the smartALF USB sound card and prepares sound files for playing
 * elsewhere. Each sound is turned into 16-bit, 44.1 kHz PCM and routed to the left, right or both
 * channels with NAudio. The Play methods get the sample buffer and hardware gain from Calculator,
 * then hand them to PlayInternal. PlayInternal opens the device, runs one playback at a time under
 * PlayLock, sets the gain, waits out the length on a cancellable timer, then polls the device
 * until it stops. StopAllPlayingDevices cancels those timers through the shared _delaySources
 * list. The Prepare methods build the stream, its bytes, gain and duration without playing
 * anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static smartALF.Hardware.FTDIHelper;
using NAudio;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using smartALF.Helpers;

namespace smartALF.Hardware
{    
    /// <summary>
    /// All state is static and shared by every caller: the play counter, the registered delay
    /// timers and the devices being polled, the last two each guarded by their own lock object.
    /// </summary>
    public static class Player
    {
        /// <summary>
        /// The bracketed part of a WaveOut product name is compared with this text exactly,
        /// including the double space, to find the smartALF sound card.
        /// </summary>
        private const String AUDIO_CODEC = "USB AUDIO  CODEC";
        /// <summary>
        /// Used to drop any prefix that comes before the codec text inside the brackets, so a name
        /// such as "(2- USB AUDIO  CODEC)" still matches.
        /// </summary>
        private const String AUDIO_CODEC_START = "USB ";

        /// <summary>
        /// Exits at once if the token is already cancelled. When ALFPage.Instance.WritingWavDat is
        /// set, the buffer and gain are still calculated but nothing is played. Every exception,
        /// including one rethrown by PlayInternal, goes to HandleLocalError instead of to the
        /// caller, so an awaiting caller cannot tell a failed play from a finished one.
        /// </summary>
        public static async Task Play_NarrowBandNoise_Monaural(int ku, int frequencyHz, Enm_Side side, int lengthMs, CancellationToken cancellationToken = default)
        {
            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var levelGainAndBuffer = Calculator.Calculate_NarrowBandNoise(ku, frequencyHz, side, lengthMs);
                if (!ALFPage.Instance.WritingWavDat)
                {
                    // The mono noise is placed on the requested channel and the other channel gets
                    // silence of the same length.
                    var sampleProvider = CreateSampleProvider_OneChannelMono_OneChannelSilent(levelGainAndBuffer.Buffer, side);
                    await PlayInternal(sampleProvider, lengthMs, levelGainAndBuffer.Gain, $"on {side} side at loudness {ku} KU, frequency {frequencyHz} Hz", cancellationToken);
                }
            }
            catch (Exception e)
            {
                await Application.Current.HandleLocalError(e, $"while playing sound for {lengthMs} ms on {side} side at loudness {ku} KU, frequency {frequencyHz} Hz)");
            }
        }

        /// <summary>
        /// Each side is calculated on its own first. If the two gains differ, both sides are
        /// calculated again with the greater gain. For example, if the left side would need one
        /// gain step and the right side a higher one, both buffers end up computed for the higher
        /// step. Errors are handled locally, as in the monaural method.
        /// </summary>
        public static async Task Play_NarrowBandNoise_Binaural_WithSeparateChannels(int ku, int frequencyHz, int lengthMs, CancellationToken cancellationToken = default)
        {
            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                var left = Calculator.Calculate_NarrowBandNoise(ku, frequencyHz, Enm_Side.Left, lengthMs);
                var right = Calculator.Calculate_NarrowBandNoise(ku, frequencyHz, Enm_Side.Right, lengthMs);
                if (left.Gain != right.Gain)
                {
                    // The greater gain is chosen so the side that needs more output can still
                    // reach its level. The other side is recalculated at that same gain.
                    var greaterGain = Calculator.GetGreater(left.Gain, right.Gain);
                    left = Calculator.Calculate_NarrowBandNoise(ku, frequencyHz, Enm_Side.Left, lengthMs, greaterGain);
                    right = Calculator.Calculate_NarrowBandNoise(ku, frequencyHz, Enm_Side.Right, lengthMs, greaterGain);
                }

                var waveProvider = CreateWaveProvider_Binaural_WithSeparateChannels(left.Buffer, right.Buffer);
                // The left gain is passed on as the single gain for both channels.
                await PlayInternal(waveProvider, lengthMs, left.Gain, $"on both sides at loudness {ku} KU, frequency {frequencyHz} Hz)", cancellationToken);
            }
            catch (Exception e)
            {
                await Application.Current.HandleLocalError(e, $"while playing sound for {lengthMs} ms on both sides at loudness {ku} KU, frequency {frequencyHz} Hz)");
            }
        }


        /// <summary>
        /// Nothing is played here. The result holds a mono 44.1 kHz stream, the byte array it reads
        /// from, the gain from Calculator and the duration. The duration is the number of samples
        /// divided by 44100, so 88200 samples give 2 s. Any failure is wrapped with the file path,
        /// level and side and then rethrown.
        /// </summary>
        public static BytesGainStreamAndDuration PreparePlayingFromFile_Monaural(string filePath, float leveldB, Enm_Side side)
        {
            try
            {
                var levelGainAndBuffer = Calculator.CalculateFromFile(filePath, leveldB, side);
                var streamAndDuration = CreateWaveProvider(levelGainAndBuffer.Buffer);
                return new BytesGainStreamAndDuration(streamAndDuration.Stream, streamAndDuration.Buffer, levelGainAndBuffer.Gain, streamAndDuration.Duration);
            }
            catch (Exception e)
            {
                throw new Exception($"Player.PreparePlayingFromFile_Monaural error (\"{filePath}\", {leveldB} dB, {side}): ", e);
            }
        }


        /// <summary>
        /// Builds the same kind of result as the monaural version, but the buffer comes from the
        /// binaural one-channel calculation. The exception text names
        /// PreparePlayingFromFile_Binaural.
        /// </summary>
        public static BytesGainStreamAndDuration PreparePlayingFromFile_Binaural_WithOneChannel(string filePath, float leveldB)
        {
            try
            {
                var levelGainAndBuffer = Calculator.CalculateFromFile_Binaural_WithOneChannel(filePath, leveldB);
                var streamAndDuration = CreateSampleProvider_Binaural_WithOneChannel(levelGainAndBuffer.Buffer);
                return new BytesGainStreamAndDuration(streamAndDuration.Stream, streamAndDuration.Buffer, levelGainAndBuffer.Gain, streamAndDuration.Duration);
            }
            catch (Exception e)
            {
                throw new Exception($"Player.PreparePlayingFromFile_Binaural (\"{filePath}\", {leveldB} dB): ", e);
            }
        }
        
        
        /// <summary>
        /// Same as the non-looping binaural version, but the returned stream is a LoopStream with
        /// looping enabled. Duration still gives the length of one pass through the buffer, not the
        /// total playing time.
        /// </summary>
        public static BytesGainStreamAndDuration PreparePlayingFromFile_Binaural_WithOneChannel_Loop(string filePath, float leveldB)
        {
            try
            {
                var levelGainAndBuffer = Calculator.CalculateFromFile_Binaural_WithOneChannel(filePath, leveldB);
                var streamAndDuration = CreateSampleProvider_Binaural_WithOneChannel_Loop(levelGainAndBuffer.Buffer);
                return new BytesGainStreamAndDuration(streamAndDuration.Stream, streamAndDuration.Buffer, levelGainAndBuffer.Gain, streamAndDuration.Duration);
            }
            catch (Exception e)
            {
                throw new Exception($"Player.PreparePlayingFromFile_Binaural (\"{filePath}\", {leveldB} dB): ", e);
            }
        }


        /// <summary>
        /// Uses the Revoloud calculation for the buffer and gain. It builds the stream with the
        /// same helper as the binaural one-channel preparation.
        /// </summary>
        public static BytesGainStreamAndDuration PreparePlayingFromFile_Revoloud(string filePath, float leveldB)
        {
            try
            {
                var levelGainAndBuffer = Calculator.CalculateFromFile_Binaural_Revoloud(filePath, leveldB);
                var streamAndDuration = CreateSampleProvider_Binaural_WithOneChannel(levelGainAndBuffer.Buffer);
                return new BytesGainStreamAndDuration(streamAndDuration.Stream, streamAndDuration.Buffer, levelGainAndBuffer.Gain, streamAndDuration.Duration);
            }
            catch (Exception e)
            {
                throw new Exception($"Player.PreparePlayingFromFile_Revoloud (\"{filePath}\", {leveldB} dB): ", e);
            }
        }

        
        /// <summary>
        /// Numbers each PlayInternal call, starting at 1. The number is used only in log lines, to
        /// tie together the messages of one playback.
        /// </summary>
        private static int _nextPlayNo = 1;

        /// <summary>
        /// Takes either an ISampleProvider or an IWaveProvider as object and opens a fresh output
        /// device for each call. It waits for PlayLock, so only one sound plays at a time, and
        /// checks for cancellation again after the wait. It plays for lengthMs and then waits until
        /// the device stops. Failures are logged, wrapped and rethrown. Callers pass ku/frequency
        /// text as description, which is used only in log and error text.
        /// </summary>
        private static async Task PlayInternal(object sampleOrWaveProvider, int lengthMs, Enm_Gain gain, string description, CancellationToken cancellationToken = default)
        {
            try
            {
                int playNo = _nextPlayNo;
                _nextPlayNo++;
                ALFLogger.Log($"Player.Play No. {playNo}: For {lengthMs} ms [{description}] - Preparing ....");

                using (var waveDevice = GetWaveDevice())
                {
                    // The monaural path passes a MultiplexingSampleProvider and takes this branch.
                    // The binaural path passes a MultiplexingWaveProvider and takes the next one.
                    if (sampleOrWaveProvider is ISampleProvider sampleProvider)
                    {
                        waveDevice.Init(sampleProvider);
                    }
                    else if (sampleOrWaveProvider is IWaveProvider waveProvider)
                    {
                        waveDevice.Init(waveProvider);
                    }
                    else
                    {
                        // A null argument fails both type tests and lands here, where it is told
                        // apart from an object of the wrong type.
                        switch (sampleOrWaveProvider)
                        {
                            case null:
                                throw new ArgumentNullException("Sample or Wave Provider");
                            default:
                                throw new ArgumentException("The object given as sample or wave provider (" + sampleOrWaveProvider.GetType().Name + ") is neither a sample provider nor a wave provider.");
                        }
                    }

                    // PlayLock.Lock is run on a pool thread so the awaiting caller is not blocked
                    // while another playback holds the lock. The returned number must be handed
                    // back to Unlock.
                    int lockNo = await Task.Run(() => PlayLock.Lock());
                    try
                    {
                        // The wait for the lock can be as long as a whole earlier playback, so a
                        // sound cancelled during that wait is dropped here. The finally block
                        // still releases the lock.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            ALFLogger.Log($"Player.Play No. {playNo}: Cancelled before playing began - not playing.");
                            return;
                        }

                        ALFLogger.Log($"Player.Play No. {playNo}: Beginning to play ...");

                        // One hardware gain applies to the whole playback, which is why binaural
                        // data is calculated for a common gain. It is set under the play lock, so a
                        // sound that is still playing keeps its level.
                        BitMaskHelper.SetGain(gain);

                        // A driver error from Play is reported but does not end the method. The
                        // timer below still runs for lengthMs, and the lock is held for that time.
                        try
                        {
                            waveDevice.Play();
                        }
                        catch (MmException mmException)
                        {
                            await Application.Current.HandleLocalError(mmException, $"while directly playing sound for {lengthMs} ms {description}");
                        }

                        #region wait for the end of the playing
                        
                        // The timer is linked to the caller's token and registered in
                        // _delaySources. Either the caller or StopAllPlayingDevices can then end
                        // the wait early.
                        var shallWait_forEndOfPlaying = true;
                        CancellationTokenSource delaySource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                        var delay = Task.Delay(TimeSpan.FromMilliseconds(lengthMs), delaySource.Token);
                        try
                        {
                            lock (_delayLock)
                            {
                                _delaySources.Add(delaySource);
                            }

                            // If either source is cancelled, awaiting the delay throws
                            // TaskCanceledException. The flag is then cleared, so the device is
                            // stopped right away without polling.
                            await delay;
                        }
                        catch (TaskCanceledException )
                        {
                            shallWait_forEndOfPlaying = false;
                        }
                        finally
                        {
                            // StopAllPlayingDevices may already have cleared the list, so the
                            // source is removed only if it is still there.
                            lock (_delayLock)
                            {
                                if (_delaySources.Contains(delaySource))
                                {
                                    _delaySources.Remove(delaySource);
                                }
                            }
                        }

                        // The timer and the device are not synchronized. After a full timer run,
                        // this blocks until the device state is no longer Playing.
                        if (shallWait_forEndOfPlaying)
                        {
                            WaitForEndOfPlaying(waveDevice);
                        }
                        #endregion wait for the end of the playing

                        ALFLogger.Log($"Player.Play No. {playNo}: Playing finished");
                        // Stopping and disposing here, while the lock is still held, releases the
                        // device before the next playback can begin. The using block disposes it
                        // again afterwards.
                        waveDevice?.Stop();
                        waveDevice?.Dispose();
                    }
                    finally
                    {
                        // Runs on every exit, including early cancellation and exceptions, so a
                        // failed playback cannot leave PlayLock held.
                        PlayLock.Unlock(lockNo);
                    }

                    ALFLogger.Log($"Player.Play No. {playNo}: Cleanup after playing finished");
                    return;
                }
            }
            catch (Exception e)
            {
                string message = $"Player.PlayInternal error ({lengthMs} ms {description}): ";
                ALFLogger.Log(message + e.FullMessage_ForLog());
                throw new Exception(message, e);
            }
        }

        /// <summary>
        /// Holds one timer source for each playback that is currently waiting out its length.
        /// PlayInternal adds and removes entries, and StopAllPlayingDevices empties the list. All
        /// access goes through _delayLock.
        /// </summary>
        private static readonly List<CancellationTokenSource> _delaySources = new List<CancellationTokenSource>();
        private static readonly object _delayLock = new object();
        /// <summary>
        /// Cancels only the registered timers. Each affected PlayInternal then skips its polling
        /// wait and stops its own device. A playback whose timer has already run out and which is
        /// polling in WaitForEndOfPlaying is not reached from here. The list is copied and cleared
        /// under the lock, and the sources are cancelled after the lock is released. Callbacks set
        /// off by Cancel can then take _delayLock without waiting on this method. Errors are only
        /// logged.
        /// </summary>
        public static void StopAllPlayingDevices()
        {
            try
            {
                ALFLogger.Log("Player.StopAllPlayingDevices");

                CancellationTokenSource[] copiedDelaySources;
                lock (_delayLock)
                {
                    copiedDelaySources = _delaySources.ToArray() ?? new CancellationTokenSource[0];
                    _delaySources.Clear();
                }
                
                if (copiedDelaySources != null)
                {
                    var playNo = 1;
                    // playNo here only counts the cancelled entries for the log. It is not the
                    // play number assigned by PlayInternal.
                    foreach (var copiedDelaySource in copiedDelaySources)
                    {
                        if (copiedDelaySource != null)
                        {
                            ALFLogger.Log($"Player.StopAllPlayingDevices: Cancelling playing no. {playNo}.");
                            playNo++;

                            copiedDelaySource.Cancel();
                        }
                    }
                    ALFLogger.Log($"Player.StopAllPlayingDevices: All {playNo} have been cancelled.");
                }
                else
                {
                    ALFLogger.Log("Player.StopAllPlayingDevices: Nothing to do.");
                }
            }
            catch (Exception e)
            {
                ALFLogger.Log($@"Player.StopAllPlayingDevices error: {e.FullMessage_ForLog()}");
            }
        }



        /// <summary>
        /// Devices currently being polled by WaitForEndOfPlaying. When a device is removed, by its
        /// PlaybackStopped handler or by the waiter, the polling loop for it ends. Guarded by
        /// _waveDevices_waiting_lock.
        /// </summary>
        private static readonly List<WaveOutEvent> _waveDevices_waiting = new List<WaveOutEvent>();
        private static readonly object _waveDevices_waiting_lock = new object();
        /// <summary>
        /// Blocks the calling thread, checking every 10 ms. The wait ends when the device leaves
        /// the Playing state or when the device has been taken off the waiting list. A null device
        /// or a device that is not playing returns at once. Errors are only logged, so the caller
        /// continues as if playback had ended.
        /// </summary>
        public static void WaitForEndOfPlaying(WaveOutEvent waveDevice)
        {
            try
            {
                if (waveDevice == null)
                {
                    ALFLogger.Log("Player.WaitForEndOfPlaying - WaveDevice is NULL -> nothing to do");
                    return;
                }
                if (waveDevice.PlaybackState != PlaybackState.Playing)
                {
                    ALFLogger.Log("Player.WaitForEndOfPlaying - WaveDevice is not any more playing -> nothing to do");
                    return;
                }

                // The handler is attached before the device is listed. If the stop event fires in
                // between, the handler finds nothing to remove, and the loop still ends through
                // the PlaybackState check.
                waveDevice.PlaybackStopped += PlaybackStopped_ForWaiting;

                lock (_waveDevices_waiting_lock)
                {
                    if (!_waveDevices_waiting.Contains(waveDevice))
                    {
                        _waveDevices_waiting.Add(waveDevice);
                    }
                }

                ALFLogger.Log("Player.WaitForEndOfPlaying - Start Waiting because WaveDevice exists and is still playing");
                while (true)
                {
                    if (waveDevice.PlaybackState != PlaybackState.Playing)
                    {
                        ALFLogger.Log("Player.WaitForEndOfPlaying - Going to end waiting because WaveDevice is not playing any more");
                        break;
                    }

                    lock (_waveDevices_waiting_lock)
                    {
                        if (!_waveDevices_waiting.Contains(waveDevice))
                        {
                            ALFLogger.Log("Player.WaitForEndOfPlaying - Going to end waiting because WaveDevice is not any more in list of waiting devices");
                            break;
                        }
                    }
                    // With a 10 ms pause, the wait ends at most about 10 ms after the device
                    // stops, plus scheduling delay.
                    Thread.Sleep(10);
                }

                // Removes the device when the loop ended because of its state rather than through
                // the handler.
                lock (_waveDevices_waiting_lock)
                {
                    if (_waveDevices_waiting.Contains(waveDevice))
                    {
                        _waveDevices_waiting.Remove(waveDevice);
                    }
                }

                ALFLogger.Log("Player.WaitForEndOfPlaying - Finished Waiting");

            }
            catch (Exception e)
            {
                ALFLogger.Log($@"Player.WaitForEndOfPlaying error: {e.FullMessage_ForLog()}");
            }
        }

        /// <summary>
        /// Raised by NAudio when a device stops. Taking the sender off the waiting list ends its
        /// waiter's loop at the next 10 ms check, even if PlaybackState has not yet changed.
        /// </summary>
        private static void PlaybackStopped_ForWaiting(object sender, StoppedEventArgs e)
        {
            try
            {
                var waveDevice = (WaveOutEvent)sender;
                lock (_waveDevices_waiting_lock)
                {
                    if (_waveDevices_waiting.Contains(waveDevice))
                    {
                        _waveDevices_waiting.Remove(waveDevice);
                    }
                }
                ALFLogger.Log("Player.PlaybackStopped_ForWaiting");
            }
            catch (Exception ex)
            {
                ALFLogger.Log($@"Player.PlaybackStopped_ForWaiting error: {ex.FullMessage_ForLog()}");
            }
        }

        /// <summary>
        /// Copies the samples into bytes, 2 per 16-bit sample, and reads them as 44.1 kHz mono. A
        /// zero-filled stream of the same length serves as the silent input. Both are multiplexed
        /// into two outputs, with input 0 carrying the sound and input 1 the silence. For example,
        /// 44100 samples give two 88200-byte streams and one second of stereo. Any side other than
        /// Left or Right throws.
        /// </summary>
        private static ISampleProvider CreateSampleProvider_OneChannelMono_OneChannelSilent(short[] audioData, Enm_Side side_non_silent)
        {
            try
            {
                if (audioData == null)
                {
                    throw new ArgumentNullException("Audio data");
                }

                // The silent array has the same size as the audio array, so both inputs run out at
                // the same sample.
                byte[] sleftArray = new byte[audioData.Length * 2];
                byte[] sRightArray = new byte[audioData.Length * 2];
                Buffer.BlockCopy(audioData, 0, sleftArray, 0, audioData.Length * 2);

                var leftNAudioDataSource = new MemoryStream(sleftArray); //stream out of the byte array
                var leftAudioDataWaveFormat = new WaveFormat(44100, 16, 1);
                var leftAudioDataReader = new RawSourceWaveStream(leftNAudioDataSource, leftAudioDataWaveFormat); //read the stream as raw source

                sRightArray.Initialize();
                var rightNAudioDataSource = new MemoryStream(sRightArray); //stream out of the byte array filled with zeros
                var rightAudioDataWaveFormat = new WaveFormat(44100, 16, 1);
                var rightAudioDataReader = new RawSourceWaveStream(rightNAudioDataSource, rightAudioDataWaveFormat); //read the stream as raw source

                var samplesList = new System.Collections.Generic.List<ISampleProvider>
                {
                    leftAudioDataReader.ToSampleProvider(),
                    rightAudioDataReader.ToSampleProvider(),
                };
                var panningSampleProvider = new MultiplexingSampleProvider(samplesList, 2);

                // Output 0 is the left channel and output 1 the right. Left sends the sound to
                // output 0. Right swaps the two inputs, so the silence goes left.
                if (side_non_silent == Enm_Side.Left)
                {
                    panningSampleProvider.ConnectInputToOutput(0, 0);
                    panningSampleProvider.ConnectInputToOutput(1, 1);
                }
                else if (side_non_silent == Enm_Side.Right)
                {
                    panningSampleProvider.ConnectInputToOutput(0, 1);
                    panningSampleProvider.ConnectInputToOutput(1, 0);
                }
                else
                {
                    throw new ArgumentException($"The given side {side_non_silent} is invalid.");
                }

                return panningSampleProvider;
            }
            catch (Exception e)
            {
                // The exception is logged here as well as wrapped, and the caller logs it again.
                string message = $"Player.CreateSampleProvider error ({side_non_silent}, audio data of length {audioData.GetLength()}): ";
                ALFLogger.Log(message + e.FullMessage_ForLog());
                throw new Exception(message, e);
            }
        }

        /// <summary>
        /// Converts the samples to a mono 44.1 kHz RawSourceWaveStream over a byte copy and returns
        /// the stream, the bytes and the duration. For example, 22050 samples give 44100 bytes and
        /// 0.5 s.
        /// </summary>
        private static BytesStreamAndDuration CreateSampleProvider_Binaural_WithOneChannel(short[] audioData)
        {
            try
            {
                if (audioData == null)
                {
                    throw new ArgumentNullException("Audio data");
                }

                var length = audioData.Length;
                var duration = ((double)length / 44100);

                var byteArray = new byte[length * 2];
                Buffer.BlockCopy(audioData, 0, byteArray, 0, length * 2);

                var audioData_nAudioDataSource = new MemoryStream(byteArray); //stream out of the byte array
                var audioData_waveFormat = new WaveFormat(44100, 16, 1);
                var stream = new RawSourceWaveStream(audioData_nAudioDataSource, audioData_waveFormat); //read the stream as raw source

                var sampleProvider = stream.ToSampleProvider();
                var panningSampleProvider = new PanningSampleProvider(sampleProvider);
                panningSampleProvider.Pan = 0;

                return new BytesStreamAndDuration(stream, byteArray, TimeSpan.FromSeconds(duration));
            }
            catch (Exception e)
            {
                string message = $"Player.CreateSampleProvider_Binaural_WithOneChannel error (audio data of length {audioData.GetLength()}): ";
                throw new Exception(message, e);
            }
        }
        
        
        /// <summary>
        /// Builds the same mono stream as the non-looping version, wrapped in a LoopStream with
        /// EnableLooping set. The returned Duration is the length of one pass.
        /// </summary>
        private static BytesStreamAndDuration CreateSampleProvider_Binaural_WithOneChannel_Loop(short[] audioData)
        {
            try
            {
                if (audioData == null)
                {
                    throw new ArgumentNullException("Audio data");
                }

                var length = audioData.Length;
                var duration = ((double)length / 44100);

                var byteArray = new byte[length * 2];
                Buffer.BlockCopy(audioData, 0, byteArray, 0, length * 2);

                var audioData_nAudioDataSource = new MemoryStream(byteArray); //stream out of the byte array
                var audioData_waveFormat = new WaveFormat(44100, 16, 1);
                var waveStream = new RawSourceWaveStream(audioData_nAudioDataSource, audioData_waveFormat); //read the stream as raw source
                var loopStream = new LoopStream(waveStream) {EnableLooping = true};

                return new BytesStreamAndDuration(loopStream, byteArray, TimeSpan.FromSeconds(duration));
            }
            catch (Exception e)
            {
                string message = $"Player.CreateSampleProvider_Binaural_WithOneChannel error (audio data of length {audioData.GetLength()}): ";
                throw new Exception(message, e);
            }
        }

        
        /// <summary>
        /// Turns each side's samples into its own mono 44.1 kHz stream. Both streams share one
        /// format, and the multiplexer needs that. Input 0 is routed to output 0 (left) and input 1
        /// to output 1 (right). Either array being null throws before any copying.
        /// </summary>
        private static MultiplexingWaveProvider CreateWaveProvider_Binaural_WithSeparateChannels(short[] audioData_left, short[] audioData_right)
        {
            try
            {
                if (audioData_left == null)
                {
                    throw new ArgumentNullException("Audio data (left)");
                }
                if (audioData_right == null)
                {
                    throw new ArgumentNullException("Audio data (right)");
                }

                var byteArray_left = new byte[audioData_left.Length * 2];
                var byteArray_right = new byte[audioData_right.Length * 2];
                Buffer.BlockCopy(audioData_left, 0, byteArray_left, 0, audioData_left.Length * 2);
                Buffer.BlockCopy(audioData_right, 0, byteArray_right, 0, audioData_right.Length * 2);

                var leftAudioDataSource = new MemoryStream(byteArray_left); //stream out of the byte array
                var rightAudioDataSource = new MemoryStream(byteArray_right); //stream out of the byte array
                var leftWaveStream = new RawSourceWaveStream(leftAudioDataSource, new WaveFormat(44100, 16, 1)); //read the stream as raw source
                var rightWaveStream = new RawSourceWaveStream(rightAudioDataSource, new WaveFormat(44100, 16, 1)); //read the stream as raw source

                var multiplexingWaveProvider = new MultiplexingWaveProvider(new[] { leftWaveStream, rightWaveStream }, 2);
                multiplexingWaveProvider.ConnectInputToOutput(0, 0); // route our wave to our left channel output
                // Route the right-hand wave to the right channel output.
                multiplexingWaveProvider.ConnectInputToOutput(1, 1);

                return multiplexingWaveProvider;
            }
            catch (Exception e)
            {
                string message = $"Player.CreateWaveProvider_Binaural_WithSeparateChannels error (length of audio data: left {audioData_left.GetLength()}, right {audioData_right.GetLength()}): ";
                throw new Exception(message, e);
            }
        }

        /// <summary>
        /// Builds a mono 44.1 kHz stream over a byte copy of the samples, with no channel routing.
        /// Returns it with the bytes and the duration, computed as samples divided by 44100.
        /// </summary>
        private static BytesStreamAndDuration CreateWaveProvider(short[] audioData)
        {
            try
            {
                if (audioData == null)
                {
                    throw new ArgumentNullException("Audio data");
                }

                var length = audioData.Length;
                var duration = ((double)length / 44100);

                var byteArray = new byte[length * 2];
                Buffer.BlockCopy(audioData, 0, byteArray, 0, length * 2);

                var audioData_nAudioDataSource = new MemoryStream(byteArray); //stream out of the byte array
                var audioData_waveFormat = new WaveFormat(44100, 16, 1);
                var stream = new RawSourceWaveStream(audioData_nAudioDataSource, audioData_waveFormat); //read the stream as raw source
                
                return new BytesStreamAndDuration(stream, byteArray, TimeSpan.FromSeconds(duration));
            }
            catch (Exception e)
            {
                string message = $"Player.CreateWaveProvider error (audio data of length {audioData.GetLength()}): ";
                throw new Exception(message, e);
            }
        }

        /// <summary>
        /// Calls InitController.EndInitHardware and searches for the sound card's number again on
        /// every call. Returns a new, uninitialised WaveOutEvent that the caller owns and must
        /// dispose. If the card is not found, the error from the search is wrapped and rethrown.
        /// </summary>
        public static WaveOutEvent GetWaveDevice()
        {
            try
            {
                InitController.EndInitHardware();

                int deviceNumber = GetWaveDeviceNumber();
                return new WaveOutEvent() { DeviceNumber = deviceNumber };
            }
            catch (Exception e)
            {
                throw new Exception("Player.GetWaveDevice error: ", e);
            }
        }

        /// <summary>
        /// Checks each WaveOut device's product name. Only the text after the first '(' is
        /// considered, up to the next ')' or to the end of the name when there is none. For
        /// "Speakers (2- USB AUDIO  CODEC)" the part is "2- USB AUDIO  CODEC". "USB " is found at
        /// index 3, the part is cut to "USB AUDIO  CODEC", and at 16 characters it starts with
        /// AUDIO_CODEC, so the device matches. Throws, listing every device, when none matches.
        /// </summary>
        private static int GetWaveDeviceNumber()
        {
            int result = -1;
            try
            {
                ALFLogger.Log("Player.GetWaveDeviceNumber - starting ...");
                int waveOutDevicesCount = WaveOut.DeviceCount;
                var lines = new List<string>();
                string foundLine = null;
                for (int deviceNum = 0; deviceNum < waveOutDevicesCount; deviceNum++)
                {
                    string productName = "?";
                    try
                    {
                        var wmWaveDeviceCapabilities = WaveOut.GetCapabilities(deviceNum);
                        productName = wmWaveDeviceCapabilities.ProductName;
                        var line = $"No. {deviceNum}: \"{productName}\" (NameGuid {wmWaveDeviceCapabilities.NameGuid}, ProductId {wmWaveDeviceCapabilities.ProductGuid}, ManufacturerId {wmWaveDeviceCapabilities.ManufacturerGuid}, {wmWaveDeviceCapabilities.Channels} channels)";

                        // The name lastClosingBracket holds the first ')' after the opening
                        // bracket, not the last one.
                        int firstOpeningBracket = productName.IndexOf('(');
                        if (firstOpeningBracket >= 0)
                        {
                            var partInBrackets = productName.Substring(firstOpeningBracket + 1);
                            int lastClosingBracket = partInBrackets.IndexOf(')');
                            if (lastClosingBracket >= 0)
                            {
                                partInBrackets = partInBrackets.Substring(0, lastClosingBracket);
                            }

                            int codecIndex = partInBrackets.IndexOf(AUDIO_CODEC_START);
                            // An index of 0 needs no cut, and -1 means "USB " is absent, so the
                            // part is left as it is.
                            if (codecIndex > 0)
                            {
                                partInBrackets = partInBrackets.Substring(codecIndex);
                            }

                            if (partInBrackets.Length >= AUDIO_CODEC.Length)
                            {
                                // A part at least as long as AUDIO_CODEC must start with it.
                                if (partInBrackets.StartsWith(AUDIO_CODEC))
                                {
                                    // The loop keeps going after a match, so with several matching
                                    // devices the last one found is used.
                                    result = deviceNum;
                                    foundLine = line;
                                }
                            }
                            else if (AUDIO_CODEC.Substring(0, partInBrackets.Length) == partInBrackets)
                            {
                                result = deviceNum;
                                foundLine = line;
                            }
                        }
                        lines.Add(line);
                    }
                    catch (Exception ex1)
                    {
                        // A failure while reading one device's capabilities aborts the whole
                        // search, with that device's name in the message.
                        throw new Exception("Error while handling NAudio wave device \"" + productName + "\": ", ex1);
                    }
                }

                // result starts at -1 and stays there only if no device matched.
                if (result < 0)
                {
                    throw new Exception(
                        $"smartALF soundcard has not been found in list of NAudio Wave Devices:{Environment.NewLine}\tMissing \"... USB AUDIO  CODEC)\" in list of {waveOutDevicesCount} audio devices:{Environment.NewLine}\t{string.Join(Environment.NewLine + "\t", lines)}"
                    );
                }
                ALFLogger.Log($"Player.Initialize_WaveDeviceNumber: Successful - device number is {result}{Environment.NewLine}   for this audio device:{Environment.NewLine}\t{foundLine}{Environment.NewLine}\tout of these devices:{Environment.NewLine}\t{string.Join(Environment.NewLine + "   ", lines)}");
            }
            catch (Exception e)
            {
                throw new Exception("Player.Initialize_WaveDeviceNumber error: ", e);
            }
            return result;
        }
    }

    /// <summary>
    /// Carries the stream to read from, the byte array behind it and its playing time. For the mono
    /// helpers, Stream reads straight from Buffer through a MemoryStream.
    /// </summary>
    public struct BytesStreamAndDuration
    {
        public readonly WaveStream Stream;
        public readonly byte[] Buffer;
        public readonly TimeSpan Duration;

        public BytesStreamAndDuration(WaveStream stream, byte[] buffer, TimeSpan durationSeconds)
        {
            Stream = stream;
            Buffer = buffer;
            Duration = durationSeconds;
        }
    }

    /// <summary>
    /// Result of the Prepare methods: the stream, its bytes, the gain that Calculator returned for
    /// the buffer, and the playing time of one pass.
    /// </summary>
    public struct BytesGainStreamAndDuration
    {
        public readonly WaveStream Stream;
        public readonly byte[] Buffer;
        public readonly Enm_Gain Gain;
        public readonly TimeSpan Duration;

        public BytesGainStreamAndDuration(WaveStream stream, byte[] buffer, Enm_Gain gain, TimeSpan duration)
        {
            Stream = stream;
            Buffer = buffer;
            Gain = gain;
            Duration = duration;
        }
    }

    public struct WaveProviderGainAndDuration
    {
        public readonly IWaveProvider WaveProvider;
        public readonly Enm_Gain Gain;
        public readonly TimeSpan Duration;

        public WaveProviderGainAndDuration(IWaveProvider waveProvider, Enm_Gain gain, TimeSpan duration)
        {
            WaveProvider = waveProvider;
            Gain = gain;
            Duration = duration;
        }
    }
}
