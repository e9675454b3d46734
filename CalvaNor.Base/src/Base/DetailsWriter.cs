using CalvaNor.Hardware;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CalvaNor.Base
{
    /// <summary>
    /// Use this class when an error occurs that should be stored for future investigation.<br></br>
    /// <br></br>
    /// Step 1: <see cref="SaveDetails(string, IList{IChange}, out int)"/> saves a string given as a parameter into a file.<br></br>
    /// Step 2: <see cref="SaveDetails(string, IList{IChange}, out int)"/> tries to clean up the folder where the file(s) have been stored.<br></br>
    /// Step 3: <see cref="GetMessageByNumber"/> returns the text previously saved by <see cref="SaveDetails(string, IList{IChange}, out int)"/>, given the number of its file.<br></br>
    /// </summary>
    public static class DetailsWriter
    {
        /// <summary>
        /// Upper bound for file numbers. Once the counter reaches this value, the next number wraps
        /// back to 1, so file names stay in the range err1.dat to err1000000000.dat.
        /// </summary>
        private const int MAX_NUMBER = 1000000000;

        private static readonly string FOLDER = Path.Combine(FolderHelper.SETTINGS_ROOT_PATH, "ErrorDetails");
        private static readonly string NUMBER_FILE_PATH = Path.Combine(FOLDER, "NextNumber.time");
        /// <summary>
        /// A value of -1 means no number has been taken in this process yet. The first read of
        /// NextNumber then tries the number file on disk.
        /// </summary>
        private static int _nextNumber = -1;
        private static readonly object _numberLock = new object();
        /// <summary>
        /// CleanUp runs at most once per process, on the first SaveDetails call. Files written
        /// after that are kept until the next process starts.
        /// </summary>
        private static bool _hasCleanedUp = false;

        /* Here we cache the messages to avoid file read errors
         * and also to reduce the number of read operations. */
        private static readonly Dictionary<int, string> _messages = new Dictionary<int, string>();
        private static readonly object _messagesLock = new object();

        /// <summary>
        /// If error: returns false and numberOfFile is -1.
        /// </summary>
        public static bool SaveDetails(string description, out int numberOfFile)
        {
            return SaveDetails(description, null, out numberOfFile);
        }

        /// <summary>
        /// If error: returns false and numberOfFile is -1.
        /// </summary>
        public static bool SaveDetails(string description_operation, IList<IChange> changes,
            out int numberOfFile)
        {
            // This is set before the try block, so every failure path leaves -1 as the documented
            // result.
            numberOfFile = -1;

            try
            {
                // This runs before any file of this session is written, so only .dat files from
                // earlier runs are deleted. The cache is not cleared, so numbers from earlier runs
                // give null from GetMessageByNumber.
                CleanUp();

                int number = NextNumber;
                StringBuilder text = new StringBuilder();
                text.AppendLine(description_operation);
                text.AppendLine();
                // Length() is called on changes before the null check below, so it has to cope
                // with a null list. The catch block relies on the same behaviour.
                text.AppendLine(changes.Length() + " changes:");

                if (changes != null)
                {
                    foreach (var change in changes)
                    {
                        if (change != null) text.AppendLine(change.Describe());
                    }
                }

                string textno = text.ToString();

                /* Save into cache */
                lock (_messagesLock)
                {
                    // The cache entry is written before the file. A message can still be read back
                    // by number even if the disk write below throws, although SaveDetails then
                    // returns false.
                    _messages.AddOrSet(number, textno);
                }

                /* Make sure folder exists */
                if (!Directory.Exists(FOLDER)) Directory.CreateDirectory(FOLDER); // Avoid DirectoryNotFoundException

                /* Save file */
                string path = Path.Combine(FOLDER, $"err{number}.dat");
                // A number whose file write fails is not reused. The counter has already advanced
                // and been saved.
                File.WriteAllText(path, textno);

                numberOfFile = number;

                SCLogger.Log($"DetailsWriter.SaveDetails: Error details file written to{Environment.NewLine}   file \"{path}\"{Environment.NewLine}" +
                    $"   about operation \"{description_operation}\" with {changes.Length()} changes.");

                return true;
            }
            catch (Exception ex)
            {
                SCLogger.Log($"DetailsWriter.SaveDetails: Could not save details of Set-Volume-Operation to file because of error:" +
                    $"{Environment.NewLine}Arguments: operation \"{description_operation}\" with {changes.Length()} changes" +
                    $"{Environment.NewLine}Error: {ex.FullMessage_ForLog()}");

                return false;
            }
        }

        public static string GetMessageByNumber(int number)
        {
            lock (_messagesLock)
            {
                return _messages.GetFor(number); // gives null if number does not exist
            }
        }

        private static int NextNumber
        {
            get
            {
                lock (_numberLock)
                try
                {
                    /* Try loading from file if not cached */
                    if (_nextNumber < 0)
                    {
                        /* First try to load the previously saved number */
                        int loaded = -1;
                        try
                        {
                            if (File.Exists(NUMBER_FILE_PATH))
                            {
                                loaded = int.Parse(File.ReadAllText(NUMBER_FILE_PATH));

                                // A saved value outside 1 to MAX_NUMBER is treated like a missing
                                // file. Numbering then restarts from 1 in the code further down.
                                if (loaded < 1 || loaded > MAX_NUMBER) throw new Exception($"Saved number {loaded} is outside of allowed range 1 ... {MAX_NUMBER}."); // => will be caught, resulting in loaded = -1, so we continue
                            }
                        }
                        catch (Exception ex)
                        {
                            loaded = -1;
                            SCLogger.Log("DetailsWriter.get_NextNumber error while loading number from file: " + ex.FullMessage_ForLog());
                        }

                        // loaded is never 0 here, because the range check rejects it. The zero
                        // branch below is dead, and only loaded == MAX_NUMBER wraps. For example,
                        // a stored 1000000000 resumes at 2, and a stored 41 resumes at 42.
                        if (loaded >= 0)
                        {
                            if (loaded == 0) loaded = 1;
                            else if (loaded >= MAX_NUMBER) loaded = 1;

                            // The number read back is the last one handed out, so the next one is
                            // loaded + 1. Saving it straight away keeps the file equal to the last
                            // number used.
                            _nextNumber = loaded + 1;
                            SaveNumber();

                            return _nextNumber;
                        }
                    }

                    /* Calculate the new number */
                    if (_nextNumber >= MAX_NUMBER) _nextNumber = 0;

                    // Example: with no file present, _nextNumber is -1, and this step gives 0. The
                    // check below raises it to 1, so the first file is err1.dat.
                    _nextNumber++;

                    if (_nextNumber < 1) _nextNumber = 1;

                    SaveNumber();

                    return _nextNumber;
                }
                catch (Exception ex)
                {
                    throw new Exception("DetailsWriter.get_NextNumber error: ", ex);
                }
            }
        }

        private static void SaveNumber()
        {
            try
            {
                if (!Directory.Exists(FOLDER)) Directory.CreateDirectory(FOLDER); // Avoid DirectoryNotFoundException

                File.WriteAllText(NUMBER_FILE_PATH, _nextNumber.ToString());
            }
            catch (Exception ex)
            {
                SCLogger.Log("DetailsWriter.SaveNumber error: " + ex.FullMessage_ForLog());
            }
        }

        private static void CleanUp()
        {
            try
            {
                // The flag is set before deleting. A failed cleanup is therefore not retried in
                // this process.
                if (_hasCleanedUp) return;
                _hasCleanedUp = true;

                if (Directory.Exists(FOLDER))
                {
                    DirectoryInfo dir = new DirectoryInfo(FOLDER);

                    string[] all = dir.GetFiles("*.dat", SearchOption.TopDirectoryOnly).Select(file => file.FullName).ToArray();

                    if (all != null)
                    {
                        foreach (string path in all)
                        {
                            File.Delete(path);
                        }
                    }

                    SCLogger.Log($"DetailsWriter.CleanUp: Deleted {all.Length} old data files.");
                }
            }
            catch (Exception ex)
            {
                SCLogger.Log("DetailsWriter.Cleanup error: " + ex.FullMessage_ForLog());
            }
        }
    }
}
