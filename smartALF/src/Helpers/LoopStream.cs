/*
 * Wraps an NAudio WaveStream so that playback restarts from the beginning when the source ends, as
 * long as EnableLooping is true. Format, length and position all pass straight through to the
 * wrapped stream, so only Read adds behaviour.
 */
using NAudio.Wave;

namespace smartALF.Helpers
{
    public class LoopStream : WaveStream
    {
        private readonly WaveStream sourceStream;

        public bool EnableLooping { get; set; } = true;

        public LoopStream(WaveStream sourceStream)
        {
            this.sourceStream = sourceStream;
            EnableLooping = true;
        }

        public override WaveFormat WaveFormat => sourceStream.WaveFormat;

        public override long Length => sourceStream.Length;

        public override long Position
        {
            get => sourceStream.Position;
            set => sourceStream.Position = value;
        }

        /// <summary>
        /// Keeps reading until count bytes are filled. When the source returns 0 it rewinds to 0
        /// and reads on. For example, with count 4000 and 1000 bytes left, it reads 1000, gets 0,
        /// rewinds, then reads 3000 from the start. It stops early when looping is off, or when the
        /// source returns nothing at position 0, which keeps an empty source from spinning forever.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int totalBytesRead = 0;

            while (totalBytesRead < count)
            {
                int bytesRead = sourceStream.Read(buffer, offset + totalBytesRead, count - totalBytesRead);

                if (bytesRead == 0)
                {
                    if (sourceStream.Position == 0 || !EnableLooping)
                    {
                        break;
                    }
                    sourceStream.Position = 0;
                }

                totalBytesRead += bytesRead;
            }

            return totalBytesRead;
        }
    }
}
