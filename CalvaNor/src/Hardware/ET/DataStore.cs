/*
 * Keeps named text blobs as .dat files in a DataStore folder under the settings root. Save writes
 * one file per name, returns true or false and logs any failure. Load reads the file back and
 * returns null when nothing was saved under that name.
 */
using System;
using System.IO;
using CalvaNor.Base;

namespace CalvaNor.Hardware.ET
{
  internal static class DataStore
  {

    private static readonly string _folder = Path.Combine(FolderHelper.SETTINGS_ROOT_PATH, "DataStore");

    public static bool Save(string name, string data)
    {
      try
      {
        if (!Directory.Exists(_folder))
        {
          Directory.CreateDirectory(_folder);
        }
        // Checked again because creation could fail without throwing; the exception then goes to
        // the log and Save returns false.
        if (!Directory.Exists(_folder))
        {
          throw new Exception("Could not create directory.");
        }
        name = name.OnlyDigitNumberUnderscore();
        string fileName = Path.Combine(_folder, name + ".dat");
        File.WriteAllText(fileName, data);
        return true;
      }
      catch (Exception ex)
      {
        SCLogger.Log("DataStore.Save error (" + name + "): " + ex.FullMessage_ForLog());
      }
      return false;
    }

    public static string Load(string name)
    {
      try
      {
        if (string.IsNullOrWhiteSpace(name))
        {
          throw new ArgumentNullException("Name");
        }
        name = name.OnlyDigitNumberUnderscore();
        string fileName = Path.Combine(_folder, name + ".dat");
        // This also covers a missing folder, since Load never creates it; Load wraps any error in
        // a new exception and throws it.
        if (!File.Exists(fileName))
        {
          return null;
        }
        return File.ReadAllText(fileName);
      }
      catch (Exception ex)
      {
        throw new Exception("DataStore.Load error (" + name + "): ", ex);
      }
    }
  }
}
