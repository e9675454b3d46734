using System;
using NAudio.Wave;

namespace smartALF.Hardware
{
    /// <summary>
    /// A sample provider that can perform a quick “fade‑to‑silence” ramp
    /// on demand, while forwarding all samples in‑between untouched.
    /// </summary>
    public class FadeOutOnRequestSampleProvider : ISampleProvider
    {
        // Source sample provider
        private readonly ISampleProvider _source;

        private readonly object _lock = new object();

        // Length of fade in sample frames, set by BeginFadeOut()
        private int _fadeLength;

        // Fade position counter
        private int _fadePos = -1;

        // Flag to indicate that the sound must be finished
        private bool _finished;

        /// <param name="source">The upstream provider to wrap.</param>
        public FadeOutOnRequestSampleProvider(ISampleProvider source)
        {
            _source = source ?? throw new ArgumentNullException(nameof(source));
        }

        #region ISampleProvider members -----------------------------------------------------

        /// <inheritdoc />
        public WaveFormat WaveFormat => _source.WaveFormat;

        public bool IsFadingOrFinished
        {
            get
            {
                lock (_lock)
                {
                    // True from the moment a fade is requested until forever after, because
                    // _finished is never reset.
                    return (_fadePos >= 0) || _finished;
                }
            }
        }

        #endregion



        /// <summary>
        /// Begin a fade‑to‑zero ramp lasting <paramref name="fadeMs"/> milliseconds.
        /// Calling it repeatedly has no effect once a fade is already running.
        /// </summary>
        public void BeginFadeOut(double fadeMs = 20)
        {
            lock (_lock)
            {
                if (_fadePos >= 0 || _finished) // already fading/finished
                    return;

                // Frames = SampleRate * fadeMs / 1000, at least 1; for example 44100 Hz and 20 ms
                // give 882 frames.
                _fadeLength = Math.Max(1,
                        (int)((double)WaveFormat.SampleRate * fadeMs / 1000.0));
                _fadePos = 0;
            }
        }



        /// <inheritdoc />
        public int Read(float[] buffer, int offset, int count)
        {
            // Read and BeginFadeOut share one lock, so a fade can only start between two buffers
            // and never in the middle of one.
            lock (_lock)
            {
                if (_finished)
                    return 0;

                int read = _source.Read(buffer, offset, count);

                // no request for fading
                if (_fadePos < 0)
                    return read;

                int channels = WaveFormat.Channels;

                // Note: avoid a logarithmic attenuation (exp(-x)) which will never really make zero,
                //       but will approximately reach zero in a short period of time.

                for (int i = 0; i < read; i += channels)
                {
                    // Attenuation factor: Cosine fadeout
                    float attenuation = (_fadePos >= _fadeLength)
                                            ? 0f
                                            : (float)(0.5d * (1.0d + Math.Cos(Math.PI * (double)_fadePos / (double)_fadeLength)));

                    // Per channel
                    for (int ch = 0; ch < channels; ch++)
                    {
                        buffer[offset + i + ch] *= attenuation;
                    }
                    _fadePos++;
                }

                // When the fade ends within a buffer, the rest of that buffer is already scaled by
                // 0, and later reads return 0 so the player stops.
                if (_fadePos >= _fadeLength
                        || read == 0) // sound has finished
                    _finished = true;

                return read;
            }
        }
    }





    // The next classes are only auxiliary classes for ALFBackend.

    public struct LevelAndGain
    {
        public readonly float Level;
        public readonly float PresentationLevel;
        public readonly Enm_Gain Gain;

        public LevelAndGain(float level, float presentationLevel, Enm_Gain gain)
        {
            this.Level = level;
            this.PresentationLevel = presentationLevel;
            this.Gain = gain;
        }
    }

    public struct LevelGainAndBuffer
    {
        public readonly float Level;
        public readonly float PresentationLevel;
        public readonly Enm_Gain Gain;
        public readonly short[] Buffer;

        public LevelGainAndBuffer(LevelAndGain levelAndGain, short[] buffer)
        {
            this.Level = levelAndGain.Level;
            this.PresentationLevel = levelAndGain.PresentationLevel;
            this.Gain = levelAndGain.Gain;
            this.Buffer = buffer;
        }
    }

    public struct LevelGainBufferAndNormalization
    {
        public readonly float Level;
        public readonly float PresentationLevel;
        public readonly Enm_Gain Gain;
        public readonly short[] Buffer;
        public readonly double Normalization;

        public LevelGainBufferAndNormalization(LevelAndGain levelAndGain, BufferAndNormalization bufferAndNormalization)
        {
            this.Level = levelAndGain.Level;
            this.PresentationLevel = levelAndGain.PresentationLevel;
            this.Gain = levelAndGain.Gain;
            this.Buffer = bufferAndNormalization.Buffer;
            this.Normalization = bufferAndNormalization.Normalization;
        }
    }

    public struct BufferAndNormalization
    {
        public readonly double Normalization;
        public readonly short[] Buffer;

        public BufferAndNormalization(double normalization, short[] buffer)
        {
            this.Normalization = normalization;
            this.Buffer = buffer;
        }
    }
}
