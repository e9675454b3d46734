/*
 * Manages the company logo image kept in a per-user folder under LocalApplicationData, with its
 * path and pixel size stored in the application settings. Every getter first calls Init. When the
 * stored path no longer points to an existing file, Init installs the default logo and re-measures
 * it, so the returned values always describe a file that exists. SetLogo copies a chosen image
 * into the folder, measures it and saves the settings. ResetLog deletes the folder's files and
 * leaves the settings untouched, so the next getter's Init falls back to the default. Failures are
 * rethrown wrapped with a message naming the member.
 */
using smartALF.Properties;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace smartALF.Helpers
{
    public static class LogoHelper
    {
        public static Uri ImageUri
        {
            get
            {
                try
                {
                    var filename = Init();
                    // Prefixes the absolute local path, e.g. C:\Users\x\...\logo.png, to form a
                    // file URI.
                    var uri = new Uri("file:///" + filename, UriKind.Absolute);
                    return uri;
                }
                catch (Exception ex)
                {
                    throw new Exception($"LogoHelper.get_ImageUri error: ", ex);
                }
            }
        }

        public static string LogoFileExtension
        {
            get
            {
                try
                {
                    var filename = Init();
                    var extension = Path.GetExtension(filename);

                    // Path.GetExtension returns ".png" for logo.png; the leading dot is stripped
                    // so callers get "png".
                    if (extension != null && extension.StartsWith("."))
                    {
                        extension = extension.Substring(1);
                    }

                    return extension;
                }
                catch (Exception ex)
                {
                    throw new Exception($"LogoHelper.get_LogoFileExtension error: ", ex);
                }
            }
        }

        public static byte[] LogoFileContent
        {
            get
            {
                try
                {
                    var filename = Init();
                    var bytes = File.ReadAllBytes(filename);
                    return bytes;
                }
                catch (Exception ex)
                {
                    throw new Exception($"LogoHelper.get_LogoFileContent error: ", ex);
                }
            }
        }

        public static int LogoWidth
        {
            get
            {
                try
                {
                    // Init runs only for its repair side effect, so the width and height read next
                    // match the file actually in use.
                    Init();
                    return Properties.Settings.Default.LogoWidth;
                }
                catch (Exception ex)
                {
                    throw new Exception($"LogoHelper.get_LogoWidth error: ", ex);
                }
            }
        }

        public static int LogoHeight
        {
            get
            {
                try
                {
                    Init();
                    return Properties.Settings.Default.LogoHeight;
                }
                catch (Exception ex)
                {
                    throw new Exception($"LogoHelper.get_LogoHeight error: ", ex);
                }
            }
        }

        public static void SetLogo(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    throw new Exception("The given file does not exist.");
                }

                // The folder may not exist yet on first use or after a manual delete, and
                // File.Copy needs it.
                if (!Directory.Exists(_folder))
                {
                    Directory.CreateDirectory(_folder);
                }

                var extension = Path.GetExtension(filePath);

                if (extension.StartsWith("."))
                {
                    extension = extension.Substring(1);
                }
                // Only the lower-case spelling is mapped, e.g. photo.jpeg becomes logo.jpg.
                if (extension == "jpeg")
                {
                    extension = "jpg";
                }

                var newFilename = $"logo." + extension;
                var newPath = Path.Combine(_folder, newFilename);

                // Overwriting replaces an earlier logo with the same extension; logos with other
                // extensions stay in the folder until ResetLog.
                File.Copy(filePath, newPath, true);

                // The Bitmap is opened on the copy only to read its pixel size, and the using
                // block releases the file again.
                using (var img = new Bitmap(newPath))
                {
                    Properties.Settings.Default.LogoFileName = newPath;
                    Properties.Settings.Default.LogoWidth = img.Width;
                    Properties.Settings.Default.LogoHeight = img.Height;
                }

                // Without Save the new path and size would live only in memory for this session.
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                throw new Exception($"Error while setting new company logo, using this image file:{Environment.NewLine}\"{filePath}\":{Environment.NewLine}", ex);
            }
        }

        public static void ResetLog()
        {
            try
            {
                var directory = new DirectoryInfo(_folder);

                if (directory.Exists)
                {
                    // Only files are deleted, and LogoFileName still names a now-missing file,
                    // which is what makes Init restore the default on the next access.
                    foreach (var file in directory.GetFiles())
                    {
                        file.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Error while resetting company logo: ", ex);
            }
        }

        /// <summary>
        /// Returns the logo path from the settings, first repairing the path and size when the file
        /// is gone. If a logo.png already sits in the folder, it is kept and re-measured instead of
        /// being overwritten with the default, so an earlier PNG logo survives a lost setting.
        /// </summary>
        private static string Init()
        {
            try
            {
                // falls der Pfad im Settings nicht mehr richtig ist oder die Datei nicht mehr existiert, wird die Datei aus dem img-Ordner des Exe-Files kopiert
                if (!File.Exists(Properties.Settings.Default.LogoFileName))
                {
                    if (!Directory.Exists(_folder))
                    {
                        Directory.CreateDirectory(_folder);
                    }

                    var assemlblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    // The default image is expected in an img folder beside the running assembly;
                    // if it is missing, File.Copy throws and the getter fails.
                    var sourcePath = Path.Combine(assemlblyFolder, "img", "default_logo.png");
                    var destinationPath = Path.Combine(_folder, "logo.png");

                    if (!File.Exists(destinationPath))
                    {
                        File.Copy(sourcePath, destinationPath);
                    }

                    using (var img = new Bitmap(destinationPath))
                    {
                        Properties.Settings.Default.LogoFileName = destinationPath;
                        Properties.Settings.Default.LogoWidth = img.Width;
                        Properties.Settings.Default.LogoHeight = img.Height;
                    }

                    Properties.Settings.Default.Save();
                }

                return Properties.Settings.Default.LogoFileName;
            }
            catch (Exception ex)
            {
                throw new Exception("LogoHelper.Init error: ", ex);
            }
        }

        /// <summary>
        /// Fixed per-user logo folder. As a static field initializer, it is set before any member
        /// of the class runs, even though it is declared last.
        /// </summary>
        private static string _folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Solbevo", "smartALF", "Logo");
    }
}
