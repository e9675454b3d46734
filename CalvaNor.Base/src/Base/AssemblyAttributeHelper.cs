/*
 * Builds and caches, once per assembly, a read-only table of that assembly's descriptive
 * attributes as strings, and renders them as single-line or multi-line description texts.
 * Get_Instance is the entry point: under a shared lock it creates an instance through the private
 * constructor on first request and returns the stored one afterwards. All_Instances first fills
 * the cache with every assembly loaded in the current AppDomain. The constructor reads the custom
 * attributes once, keeps only non-blank values keyed by attribute type, and takes the assembly
 * version from the assembly name when no attribute supplied one. The named properties read that
 * table through GetValue, and the three description properties combine them with file path, full
 * name and runtime version.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;


namespace CalvaNor.Base
{
  public class AssemblyAttributeHelper
  {
    /// <summary>
    /// Retrieves (and permanently stores) an AssemblyAttributeHelper for an assembly which as helper instance is already existing or if not creates a new instance.
    /// Use this method instead of calling the constructor of the class if possible.
    /// </summary>
    public static AssemblyAttributeHelper Get_Instance(Assembly assembly)
    {
      // Every failure, including the null check below, is rethrown wrapped in a plain Exception,
      // so callers cannot catch ArgumentNullException directly.
      try
      {
        if (assembly == null)
        {
          throw new ArgumentNullException("Assembly");
        }

        // The check and the add happen under the same lock, so two threads asking for the same
        // assembly get one shared instance; no code here removes an entry once added.
        lock (_instanceLock)
        {
          if (!_instances.ContainsKey(assembly))
          {
            _instances.Add(assembly, new AssemblyAttributeHelper(assembly));
          }

          return _instances[assembly];
        }
      }
      catch (Exception e)
      {
        throw new Exception("AssemblyAttributHelfer.Get_Instance error: ", e);
      }
    }

    /// <summary>
    /// Returns an array with all AssemblyAttributeHelpers of the current AppDomain and all known so far.
    /// </summary>
    public static AssemblyAttributeHelper[] All_Instances
    {
      get
      {
        try
        {
          List<Assembly> knownAssemblies;
          // Only a snapshot of the keys is taken, so another thread may add an assembly after the
          // copy; Get_Instance's own check under the lock keeps that from creating a second
          // instance.
          lock (_instanceLock)
          {
            knownAssemblies = _instances.Keys.ToList();
          }

          foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
          {
            if (!knownAssemblies.Contains(assembly))
            {
              // creates a (then readonly static) instance of the AssemblyAttributeHelper
              Get_Instance(assembly);
            }
          }

          lock (_instanceLock)
          {
            // The result holds every assembly of the AppDomain plus any other assembly passed to
            // Get_Instance earlier.
            return _instances.Values.ToArray();
          }
        }
        catch (Exception e)
        {
          throw new Exception("AssemblyAttributHelfer.get_All_Instances error: ", e);
        }
      }
    }

    private AssemblyAttributeHelper(Assembly assembly)
    {
      try
      {
        if (assembly == null)
        {
          throw new ArgumentNullException("Assembly");
        }

        Assembly = assembly;
        // Keys are the attribute's runtime type, which is what GetValue<T> looks up; if a type
        // appeared twice, Add would throw and the outer catch would wrap that.
        Dictionary<Type, string> attributValues = new Dictionary<Type, string>();
        object[] customAttributes = assembly.GetCustomAttributes(true);
        if (customAttributes != null)
        {
          foreach (object customAttribute in customAttributes)
          {
            if (customAttribute != null)
            {
              string stringValue = null;
              // Each branch turns one attribute into display text; an attribute that matches no
              // branch leaves stringValue null and is dropped below.
              if (customAttribute is AssemblyAlgorithmIdAttribute)
              {
                // Written as hexadecimal without a prefix, e.g. an id of 255 becomes FF.
                stringValue = ((AssemblyAlgorithmIdAttribute)customAttribute).AlgorithmId.ToString("X", CultureInfo.InvariantCulture);
              }
              else if (customAttribute is AssemblyCompanyAttribute)
              {
                stringValue = ((AssemblyCompanyAttribute)customAttribute).Company;
              }
              else if (customAttribute is AssemblyConfigurationAttribute)
              {
                stringValue = ((AssemblyConfigurationAttribute)customAttribute).Configuration;
              }
              else if (customAttribute is AssemblyCopyrightAttribute)
              {
                stringValue = ((AssemblyCopyrightAttribute)customAttribute).Copyright;
              }
              else if (customAttribute is AssemblyCultureAttribute)
              {
                stringValue = ((AssemblyCultureAttribute)customAttribute).Culture;
              }
              else if (customAttribute is AssemblyDefaultAliasAttribute)
              {
                stringValue = ((AssemblyDefaultAliasAttribute)customAttribute).DefaultAlias;
              }
              else if (customAttribute is AssemblyDelaySignAttribute)
              {
                // False yields null, so an assembly that is not delay-signed gets no entry at all.
                stringValue = ((AssemblyDelaySignAttribute)customAttribute).DelaySign ? "With Delayed Signing" : null;
              }
              else if (customAttribute is AssemblyDescriptionAttribute)
              {
                stringValue = ((AssemblyDescriptionAttribute)customAttribute).Description;
              }
              else if (customAttribute is AssemblyFileVersionAttribute)
              {
                stringValue = ((AssemblyFileVersionAttribute)customAttribute).Version;
              }
              else if (customAttribute is AssemblyFlagsAttribute)
              {
                // The raw integer is cast to AssemblyNameFlags so the enum's name text is stored
                // instead of a number.
                stringValue = ((AssemblyNameFlags)((AssemblyFlagsAttribute)customAttribute).AssemblyFlags).ToString();
              }
              else if (customAttribute is AssemblyInformationalVersionAttribute)
              {
                stringValue = ((AssemblyInformationalVersionAttribute)customAttribute).InformationalVersion;
              }
              else if (customAttribute is AssemblyKeyFileAttribute)
              {
                stringValue = ((AssemblyKeyFileAttribute)customAttribute).KeyFile;
              }
              else if (customAttribute is AssemblyKeyNameAttribute)
              {
                stringValue = ((AssemblyKeyNameAttribute)customAttribute).KeyName;
              }
              else if (customAttribute is AssemblyProductAttribute)
              {
                stringValue = ((AssemblyProductAttribute)customAttribute).Product;
              }
              else if (customAttribute is AssemblyTitleAttribute)
              {
                stringValue = ((AssemblyTitleAttribute)customAttribute).Title;
              }
              else if (customAttribute is AssemblyTrademarkAttribute)
              {
                stringValue = ((AssemblyTrademarkAttribute)customAttribute).Trademark;
              }
              else if (customAttribute is AssemblyVersionAttribute)
              {
                stringValue = ((AssemblyVersionAttribute)customAttribute).Version;
              }
              else if (customAttribute is ComVisibleAttribute)
              {
                // Unlike DelaySign, both states produce text, so a ComVisible attribute always
                // leaves an entry.
                stringValue = ((ComVisibleAttribute)customAttribute).Value ? "Yes" : "No";
              }
              else if (customAttribute is GuidAttribute)
              {
                stringValue = ((GuidAttribute)customAttribute).Value;
              }

              // Null or blank texts are skipped, so every stored value is non-blank and the
              // getters return null, not empty text, for absent data.
              if (!string.IsNullOrWhiteSpace(stringValue))
              {
                attributValues.Add(customAttribute.GetType(), stringValue);
              }
            }
          }
        }

        // The assembly version is kept only in the assembly metadata, so it is read from the name.
        Version assemblyVersion = assembly.GetName().Version;
        // A value already found among the attributes wins; the version from the name is only a
        // fallback.
        if (assemblyVersion != null && !attributValues.ContainsKey(typeof(AssemblyVersionAttribute)))
        {
          attributValues.Add(typeof(AssemblyVersionAttribute), assemblyVersion.ToString());
        }

        AttributeValues = new ReadOnlyDictionary<Type, string>(attributValues);
        // Dynamic assemblies have no file location, so they get a placeholder text instead.
        File = assembly.IsDynamic ? "(No file path available for dynamic assemblies)" : assembly.Location;
        DotNetRuntimeVersion = assembly.ImageRuntimeVersion;
        AssemblyName = assembly.FullName;
      }
      catch (Exception e)
      {
        throw new Exception("AssemblyAttributeHelper.Constructor error: ", e);
      }
    }



    
    /// <summary>
    /// Returns null when the type has no entry, which also covers attributes whose text was blank.
    /// </summary>
    private string GetValue<T>()
    {
      if (AttributeValues.ContainsKey(typeof(T)))
      {
        return AttributeValues[typeof(T)];
      }

      return null;
    }

    public string Title
    {
      get
      {
        return GetValue<AssemblyTitleAttribute>();
      }
    }

    public string Description
    {
      get
      {
        return GetValue<AssemblyDescriptionAttribute>();
      }
    }

    public string Version_File
    {
      get
      {
        return GetValue<AssemblyFileVersionAttribute>();
      }
    }

    public string Version_Assembly
    {
      get
      {
        return GetValue<AssemblyVersionAttribute>();
      }
    }

    public string Manufacturer
    {
      get
      {
        return GetValue<AssemblyCompanyAttribute>();
      }
    }

    public string Product
    {
      get
      {
        return GetValue<AssemblyProductAttribute>();
      }
    }

    public string Trademark
    {
      get
      {
        return GetValue<AssemblyTrademarkAttribute>();
      }
    }

    public string VersionsInformation
    {
      get
      {
        return GetValue<AssemblyInformationalVersionAttribute>();
      }
    }

    public string Copyright
    {
      get
      {
        return GetValue<AssemblyCopyrightAttribute>();
      }
    }

    public string FullDescription
    {
      get
      {
        string dscr;
        string title = Title;
        string description = Description;
        // Covers four cases: both title and description, only one of them, or neither; with
        // neither, dscr stays null and the line starts directly with Version.
        if (string.IsNullOrWhiteSpace(title))
        {
          if (string.IsNullOrWhiteSpace(description))
          {
            dscr = null;
          }
          else
          {
            dscr = "{0} - ".FormatWith(description);
          }
        }
        else if (string.IsNullOrWhiteSpace(description))
        {
          dscr = "{0} - ".FormatWith(title);
        }
        else
        {
          dscr = "{0}: {1} - ".FormatWith(title, description);
        }

        // ensure that we always have a version "-" if no file version is found.
        string versionFile = Version_File;
        if (string.IsNullOrWhiteSpace(versionFile))
        {
          versionFile = "-";
        }

        // The assembly and informational versions are wrapped in parentheses only when present, so
        // missing ones add nothing to the line.
        string version_assembly = Version_Assembly;
        if (!string.IsNullOrWhiteSpace(version_assembly))
        {
          version_assembly = " ({0})".FormatWith(version_assembly);
        }

        string version_inf = VersionsInformation;
        if (!string.IsNullOrWhiteSpace(version_inf))
        {
          version_inf = " ({0})".FormatWith(version_inf);
        }

        string product = Product;
        if (!string.IsNullOrWhiteSpace(product))
        {
          product = "; Product: {0}".FormatWith(product);
        }

        string trademark = Trademark;
        if (!string.IsNullOrWhiteSpace(trademark))
        {
          trademark = "; Trademark: {0}".FormatWith(trademark);
        }

        string manufacturer = Manufacturer;
        if (!string.IsNullOrWhiteSpace(manufacturer))
        {
          manufacturer = "; Manufacturer: {0}".FormatWith(manufacturer);
        }

        string copyright = Copyright;
        if (!string.IsNullOrWhiteSpace(copyright))
        {
          if (copyright.Contains("copyright", StringComparison.InvariantCultureIgnoreCase))
          {
            copyright = Regex.Replace(copyright, "copyright", string.Empty, RegexOptions.IgnoreCase).Trim();
          }
          copyright = "; Copyright: {0}".FormatWith(copyright);
        }

        // Collects every stored attribute not already printed above, such as configuration,
        // culture, flags, Guid and ComVisible, in the dictionary's enumeration order, which is not
        // sorted here.
        List<string> others = new List<string>();
        foreach (KeyValuePair<Type, string> kvp in AttributeValues)
        {
          if (kvp.Key != typeof(AssemblyTitleAttribute) 
            && kvp.Key != typeof(AssemblyDescriptionAttribute)
            && kvp.Key != typeof(AssemblyVersionAttribute)
            && kvp.Key != typeof(AssemblyFileVersionAttribute)
            && kvp.Key != typeof(AssemblyCopyrightAttribute)
            && kvp.Key != typeof(AssemblyCompanyAttribute)
            && kvp.Key != typeof(AssemblyProductAttribute)
            && kvp.Key != typeof(AssemblyTrademarkAttribute)
            )
          {
            string cleanKey;
            if (kvp.Key == typeof(ComVisibleAttribute))
            {
              cleanKey = "In COM visible";
            }
            else
            {
              // Removing both words from the type name gives the label, e.g.
              // AssemblyConfigurationAttribute becomes Configuration and GuidAttribute becomes
              // Guid.
              cleanKey = kvp.Key.Name.Replace("Assembly", null).Replace("Attribute", null);
            }

            others.Add("{0}: {1}".FormatWith(cleanKey, kvp.Value));
          }
        }

        string others2 = null;
        if (others.Count > 0)
        {
          others2 = "; {0}".FormatWith(string.Join("; ", others));
        }

        // Unlike the optional pieces, file, assembly name and runtime version are always written,
        // even when one of them is empty.
        string file = "; File \"{0}\"; Assembly \"{1}\"; DotNet Version \"{2}\"".FormatWith(File, AssemblyName, DotNetRuntimeVersion);

        string dscrApplicated = "{0}Version: {1}{2}{3}{4}{5}{6}{7}{8}{9}".FormatWith(dscr, versionFile, version_assembly, version_inf, product, trademark, manufacturer,
          copyright, file, others2);

        return dscrApplicated;
      }
    }

    /// <summary>
    /// Uses the same data as FullDescription but puts one labelled item per line. Missing items are
    /// first added as null or blank and then removed by the final filter. The Version line is
    /// always kept because the file version falls back to "-".
    /// </summary>
    public string FullDescription_Multiline
    {
      get
      {
        List<string> parts = new List<string>();
        string title = Title;
        string description = Description;

        if (!string.IsNullOrWhiteSpace(title))
        {
          title = "Title: {0}".FormatWith(title);
        }

        parts.Add(title);

        if (!string.IsNullOrWhiteSpace(description))
        {
          description = "Description: {0}".FormatWith(description);
        }

        parts.Add(description);

        string versionFile = Version_File;
        if (string.IsNullOrWhiteSpace(versionFile))
        {
          versionFile = "-";
        }

        string version_assembly = Version_Assembly;
        if (!string.IsNullOrWhiteSpace(version_assembly))
        {
          version_assembly = " ({0})".FormatWith(version_assembly);
        }

        string version_inf = VersionsInformation;
        if (!string.IsNullOrWhiteSpace(version_inf))
        {
          version_inf = " ({0})".FormatWith(version_inf);
        }

        string version = "Version: {0}{1}{2}".FormatWith(versionFile, version_assembly, version_inf);
        parts.Add(version);

        string product = Product;
        if (!string.IsNullOrWhiteSpace(product))
        {
          product = "Product: {0}".FormatWith(product);
        }

        parts.Add(product);

        string trademark = Trademark;
        if (!string.IsNullOrWhiteSpace(trademark))
        {
          trademark = "Trademark: {0}".FormatWith(trademark);
        }

        parts.Add(trademark);

        string manufacturer = Manufacturer;
        if (!string.IsNullOrWhiteSpace(manufacturer))
        {
          manufacturer = "Manufacturer: {0}".FormatWith(manufacturer);
        }

        parts.Add(manufacturer);

        string copyright = Copyright;
        if (!string.IsNullOrWhiteSpace(copyright))
        {
          if (copyright.Contains("copyright", StringComparison.InvariantCultureIgnoreCase))
          {
            copyright = Regex.Replace(copyright, "copyright", string.Empty, RegexOptions.IgnoreCase).Trim();
          }
          copyright = "Copyright: {0}".FormatWith(copyright);
        }

        parts.Add(copyright);

        string file = File;
        string assembly = AssemblyName;
        string runtime = DotNetRuntimeVersion;
        if (!string.IsNullOrWhiteSpace(file))
        {
          file = "File: {0}".FormatWith(file);
        }
        if (!string.IsNullOrWhiteSpace(assembly))
        {
          assembly = "Assembly: {0}".FormatWith(assembly);
        }
        if (!string.IsNullOrWhiteSpace(runtime))
        {
          runtime = "DotNet Version: {0}".FormatWith(runtime);
        }

        // Unlike DescriptionForDocument, this text includes the file path, the full assembly name
        // and the runtime version.
        parts.Add(file);
        parts.Add(assembly);
        parts.Add(runtime);

        foreach (KeyValuePair<Type, string> kvp in AttributeValues)
        {
          if (kvp.Key != typeof(AssemblyTitleAttribute) && kvp.Key != typeof(AssemblyDescriptionAttribute) && kvp.Key != typeof(AssemblyVersionAttribute) && kvp.Key != typeof(AssemblyFileVersionAttribute) && kvp.Key != typeof(AssemblyCopyrightAttribute) && kvp.Key != typeof(AssemblyCompanyAttribute) && kvp.Key != typeof(AssemblyProductAttribute) && kvp.Key != typeof(AssemblyTrademarkAttribute))
          {
            string cleanKey;
            if (kvp.Key == typeof(ComVisibleAttribute))
            {
              cleanKey = "In COM visible";
            }
            else
            {
              cleanKey = kvp.Key.Name.Replace("Assembly", null).Replace("Attribute", null);
            }

            parts.Add("{0}: {1}".FormatWith(cleanKey, kvp.Value));
          }
        }

        // Drops the null or blank entries added for missing values, so the joined text has no
        // empty lines.
        parts = parts.Where(s => !string.IsNullOrWhiteSpace(s)).ToList();

        return string.Join(Environment.NewLine, parts);
      }
    }

    /// <summary>
    /// Like FullDescription_Multiline, but without the file, assembly name and runtime lines, and
    /// with ComVisible and Guid left out of the extra attributes.
    /// </summary>
    public string DescriptionForDocument
    {
      get
      {
        List<string> parts = new List<string>();
        string title = Title;
        string description = Description;

        if (!string.IsNullOrWhiteSpace(title))
        {
          title = "Title: {0}".FormatWith(title);
        }

        parts.Add(title);

        if (!string.IsNullOrWhiteSpace(description))
        {
          description = "Description: {0}".FormatWith(description);
        }

        parts.Add(description);

        string versionFile = Version_File;
        if (string.IsNullOrWhiteSpace(versionFile))
        {
          versionFile = "-";
        }

        string version_assembly = Version_Assembly;
        if (!string.IsNullOrWhiteSpace(version_assembly))
        {
          version_assembly = " ({0})".FormatWith(version_assembly);
        }

        string version_inf = VersionsInformation;
        if (!string.IsNullOrWhiteSpace(version_inf))
        {
          version_inf = " ({0})".FormatWith(version_inf);
        }

        string version = "Version: {0}{1}{2}".FormatWith(versionFile, version_assembly, version_inf);
        parts.Add(version);

        string product = Product;
        if (!string.IsNullOrWhiteSpace(product))
        {
          product = "Product: {0}".FormatWith(product);
        }

        parts.Add(product);

        string trademark = Trademark;
        if (!string.IsNullOrWhiteSpace(trademark))
        {
          trademark = "Trademark: {0}".FormatWith(trademark);
        }

        parts.Add(trademark);

        string manufacturer = Manufacturer;
        if (!string.IsNullOrWhiteSpace(manufacturer))
        {
          manufacturer = "Manufacturer: {0}".FormatWith(manufacturer);
        }

        parts.Add(manufacturer);

        string copyright = Copyright;
        if (!string.IsNullOrWhiteSpace(copyright))
        {
          if (copyright.Contains("copyright", StringComparison.InvariantCultureIgnoreCase))
          {
            copyright = Regex.Replace(copyright, "copyright", string.Empty, RegexOptions.IgnoreCase).Trim();
          }
          copyright = "Copyright: {0}".FormatWith(copyright);
        }

        parts.Add(copyright);

        foreach (KeyValuePair<Type, string> kvp in AttributeValues)
        {
          if (kvp.Key != typeof(AssemblyTitleAttribute) && kvp.Key != typeof(AssemblyDescriptionAttribute) && kvp.Key != typeof(AssemblyVersionAttribute) && kvp.Key != typeof(AssemblyFileVersionAttribute) && kvp.Key != typeof(AssemblyCopyrightAttribute) && kvp.Key != typeof(AssemblyCompanyAttribute) && kvp.Key != typeof(AssemblyProductAttribute) && kvp.Key != typeof(AssemblyTrademarkAttribute)
            && kvp.Key != typeof(ComVisibleAttribute)
            && kvp.Key != typeof(GuidAttribute)
            )
          {
            // ComVisible and Guid are already filtered out above, so the prefix and suffix
            // stripping is the only label rule needed here.
            string cleanKey = kvp.Key.Name.Replace("Assembly", null).Replace("Attribute", null);

            parts.Add("{0}: {1}".FormatWith(cleanKey, kvp.Value));
          }
        }

        parts = parts.Where(s => !string.IsNullOrWhiteSpace(s)).ToList();

        return string.Join(Environment.NewLine, parts);
      }
    }



    /// <summary>
    /// Guards every read and write of _instances, which is a plain Dictionary and not thread-safe
    /// on its own.
    /// </summary>
    private static readonly object _instanceLock = new object();
    /// <summary>
    /// One helper per Assembly; Get_Instance is the only code that adds entries, and none are
    /// removed.
    /// </summary>
    private static readonly Dictionary<Assembly, AssemblyAttributeHelper> _instances = new Dictionary<Assembly, AssemblyAttributeHelper>();

    public readonly Assembly Assembly;
    /// <summary>
    /// Holds only non-blank values keyed by attribute runtime type; the AssemblyVersionAttribute
    /// entry may come from the assembly name rather than from an attribute.
    /// </summary>
    public readonly ReadOnlyDictionary<Type, string> AttributeValues;
    public readonly string File;
    public readonly string AssemblyName;
    public readonly string DotNetRuntimeVersion;
  }
}
