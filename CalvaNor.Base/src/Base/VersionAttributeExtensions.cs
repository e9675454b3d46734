/*
 * Assembly extension methods that return the cached file version through AssemblyAttributeHelper
 * or the simple name from the full name.
 */
using System.Reflection;

namespace CalvaNor.Base
{
  public static class VersionAttributeExtensions
  {
		public static string GetFileVersion(this Assembly assembly)
		{
			// Any failure, including a null assembly, is logged and turned into an empty string.
			try
			{
				return AssemblyAttributeHelper.Get_Instance(assembly).Version_File;
			}
			catch (System.Exception exc)
			{
				SCLogger.Log("VersionAttributeExtensions.GetFileVersion error - will return empty string: " + SoundcardBaseExtensions.FullMessage_ForLog(exc));
				return System.String.Empty;
			}
		}

		public static string GetShortName(this Assembly assembly)
		{
			if (assembly == null)
			{
				return "-";
			}

			string fullname = assembly.FullName;
			int idx = fullname.IndexOf(',');
			return fullname.Substring(0, idx);
		}
	}
}
