using System.Reflection;

namespace smartALF.Helpers
{
    /// <summary>
    /// Some extension methods concerning <see cref="AssemblyVersionAttribute"/>.
    /// </summary>
    public static class VersionAttributeExtensions
    {
        /// <summary>
        /// Returns the file version of an assembly object
        /// </summary>
        /// <param name="assembly">Assembly object to return the file version for</param>
        /// <returns>Value of related attribute</returns>
        /// <remarks>This is a required file version, an optional file version part will not be returned.</remarks>
        public static string GetFileVersion(this Assembly assembly)
        {
            try
            {
                // Goes through the cached helper, so the attributes of this assembly are read at
                // most once.
                return AssemblyAttributeHelper.Get_Instance(assembly).Version_File;
            }
            catch (System.Exception exc)
            {
                // Errors, a null assembly among them, are logged and turned into an empty string,
                // so this never throws to the caller.
                ALFLogger.Log("VersionAttributeExtensions.GetFileVersion error - will return empty string: " + exc.FullMessage_ForLog());
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the short name of a full name.
        /// This is often usable to display a programs file name.
        /// </summary>
        /// <param name="assembly">The assembly to analyze</param>
        public static string GetShortName(this Assembly assembly)
        {
            // A null assembly gives "-" instead of throwing.
            if (assembly == null) return "-";

            var full = assembly.FullName;
            var index = full.IndexOf(',');
            var ret = full.Substring(0, index);
            return ret;
        }
    }
}
