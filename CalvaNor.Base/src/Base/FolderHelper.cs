/*
 * Builds the per-user local application data path under which SCLogger keeps its log folder.
 */
using System;
using System.IO;

namespace CalvaNor.Base
{
    public static class FolderHelper
    {
        public static readonly string SETTINGS_ROOT_PATH = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Solbevo", "CalvaNor");
    }
}
