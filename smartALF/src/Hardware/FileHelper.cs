using smartALF.Helpers;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace smartALF.Hardware
{
    public static class FileHelper
    {
        /// <summary>
        /// LoadWaveFileContent - loads WAVE PCM data (16 bit mono 44.1 kHz) from disk and returns it.
        /// Wraps any exception message into a new exception.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <returns>PCM data as array of shorts. Negative values indicate negative signal segments.</returns>
        public static short[] LoadWaveFileContent(string path)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path))
                    throw new ArgumentNullException("File Path");
                if (!File.Exists(path))
                    throw new Exception("There is no file at the given path.");
                byte[] bytes = File.ReadAllBytes(path);
                if (bytes == null)
                    return null;

                return ExtractPcmSamples(bytes);
            }
            catch (Exception ex)
            {
                throw new Exception("FileHelper.LoadWaveFileContent error (path \"" + path + "\"): ", ex);
            }
        }

        private static short[] ExtractPcmSamples(byte[] bytes)
        {
            int dataStart = 0, dataLength = bytes.Length;

            // Parse the RIFF/WAVE header if present, otherwise treat the whole content as raw PCM data
            if (bytes.Length >= 12
                && bytes[0] == 'R' && bytes[1] == 'I' && bytes[2] == 'F' && bytes[3] == 'F'
                && bytes[8] == 'W' && bytes[9] == 'A' && bytes[10] == 'V' && bytes[11] == 'E')
            {
                bool formatFound = false, dataFound = false;

                // Look for "fmt " and "data" chunks
                int pos = 12;
                // Each chunk needs an 8-byte header of four ASCII ID bytes and a little-endian
                // 32-bit size, so scanning stops when fewer than 8 bytes are left.
                while (pos + 8 <= bytes.Length)
                {
                    string chunkID = Encoding.ASCII.GetString(bytes, pos, 4);
                    long nextChunkSize = BitConverter.ToUInt32(bytes, pos + 4);
                    int chunkContentPos = pos + 8;

                    if (chunkID == "fmt " && chunkContentPos + 16 <= bytes.Length)
                    {
                        int bits = BitConverter.ToUInt16(bytes, chunkContentPos);
                        int channels = BitConverter.ToUInt16(bytes, chunkContentPos + 2);
                        int sampleRate = (int)BitConverter.ToInt32(bytes, chunkContentPos + 4);
                        // Offset 14 in the fmt chunk skips format tag, channels, sample rate, byte
                        // rate and block align to reach bits per sample.
                        int bitsPerSample = BitConverter.ToUInt16(bytes, chunkContentPos + 2 + 2 + 4 + 4 + 2);

                        // Ensure expected file format
                        if (bits != 1 || channels != 1 || bitsPerSample != 16 || sampleRate != 44100)
                            throw new NotSupportedException(string.Format("Only WAV files with 16 bit PCM, 1 channel and {0} Hz are supported, but this file has format {1}, {2} channel(s), {3} bit, {4} Hz.", 44100, bits, channels, bitsPerSample, sampleRate));

                        formatFound = true;
                    }
                    else if (chunkID == "data")
                    {
                        dataStart = chunkContentPos;
                        // The data size is clamped to the bytes actually present, so a truncated
                        // file yields fewer samples instead of reading past the end.
                        dataLength = (int)Math.Min(nextChunkSize, bytes.Length - chunkContentPos);
                        dataFound = true;
                        // Scanning stops at data, so a fmt chunk placed after it is never seen and
                        // the file is rejected.
                        break;
                    }

                    // Chunks are padded to an even length, so an odd size gets one extra byte; the
                    // position is capped at the file length to end the loop on oversized sizes.
                    pos = (int)Math.Min((long)(bytes.Length), chunkContentPos + nextChunkSize + (nextChunkSize % 2));
                }

                if (!formatFound || !dataFound)
                    throw new Exception("The WAV file has no valid \"fmt \" and \"data\" chunk.");
            }

            // Extract 16 bit PCM samples
            short[] pcm = new short[dataLength / 2];
            // BlockCopy keeps the file's byte order, which matches little-endian short on Windows.
            Buffer.BlockCopy(bytes, dataStart, pcm, 0, pcm.Length * 2);

            return pcm;
        }

        /// <summary>
        /// LoadWaveFileContent - loads WAVE PCM data (16 bit mono 44.1 kHz) from disk and returns it. If the target length is set, it fills up the array with the audio part, repeating it if necessary.
        /// Wraps any exception message into a new exception.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <param name="lengthMs">The length in ms (-1 to return the file content unchanged).</param>
        /// <returns>PCM data as array of shorts. Negative values indicate negative signal segments.</returns>
        public static short[] LoadWaveFileContent_Calibration(string path, int lengthMs)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path))
                    throw new ArgumentNullException("File Path");
                if (!File.Exists(path))
                    throw new Exception("There is no file at the given path.");
                byte[] bytes = File.ReadAllBytes(path);
                if (bytes == null)
                    return null;

                short[] pcm = ExtractPcmSamples(bytes);
                // -1 returns the samples exactly as stored; any other length builds a new buffer.
                if (lengthMs == -1)
                    return pcm;

                // Create buffer with the target length
                int dataLength = Math.Round(44100.ToDouble() * (lengthMs.ToDouble() / 1000)).RoundToInt32();
                short[] pcmNew = new short[dataLength];
                for (int i = 0; i < dataLength; i++)
                    pcmNew[i] = pcm[i % pcm.Length];

                return pcmNew;
            }
            catch (Exception ex)
            {
                throw new Exception("FileHelper.LoadWaveFileContent error (path \"" + path + "\"): ", ex);
            }
        }

        public static void OpenPdfFile(string path, string purpose, DispatcherObject uiElement)
        {
            try
            {
                if (!File.Exists(path))
                    throw new IOException("There is no PDF file at the given location \"" + path + "\".");
                try
                {
                    // UseShellExecute lets Windows pick the viewer registered for the file type.
                    Process.Start(new ProcessStartInfo { FileName = path, UseShellExecute = true });
                }
                catch (Win32Exception)
                {
                    // This message prefix is matched below to tell the error handler that no PDF
                    // viewer is installed.
                    throw new Exception("Windows failed to find a programm to open the PDF file." + Environment.NewLine +
                                 "Please install Adobe Acrobat Reader or another PDF reader.");
                }
            }
            catch (Exception exc)
            {
                if (uiElement == null)
                    uiElement = Application.Current;
                uiElement.HandleLocalError(exc, "failed to open PDF file " + purpose, exc.Message.StartsWith("Windows failed to find a programm to open the PDF file"));
            }
        }
    }
}
