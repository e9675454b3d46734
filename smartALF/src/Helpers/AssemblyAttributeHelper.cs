/*
 * Reads an assembly's attributes once, in the private constructor, into a read-only map from
 * attribute type to non-blank text, and records the assembly's location, full name and image
 * runtime version. Instances are cached per assembly in a static dictionary under a lock.
 * Get_Instance builds one on first request, and All_Instances also builds one for each assembly
 * loaded in the current AppDomain. Each named property looks up one attribute type through
 * GetValue. FullDescription, FullDescription_Multiline and DescriptionForDocument format those
 * values, plus the remaining map entries, as text. Failures in the constructor and the static
 * accessors are rethrown wrapped in a plain Exception.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace smartALF.Helpers
{
    /// <summary>
    /// Helper to access an assemblies attributes.
    /// Attributes are the values from the Assembly
    /// </summary>
    public class AssemblyAttributeHelper
    {
        #region Fields, Properties

        /// <summary>
        /// The instance of the assembly that was given in the constructor
        /// </summary>
        public readonly Assembly Assembly;

        /// <summary>
        /// Attribute values, key: attribute type, value: attribute value (as string, may by null or empty)
        /// </summary>
        public readonly ReadOnlyDictionary<Type, string> AttributeValues;

        /// <summary>
        /// The file path of the assembly
        /// </summary>
        public readonly string File;

        /// <summary>
        /// The name of the assembly (its FullName)
        /// </summary>
        public readonly string AssemblyName;

        /// <summary>
        /// The .Net Runtime Verion this assembly is designed for (Reflects too the operating  system)
        /// </summary>
        public readonly string DotNetRuntimeVersion;

        /// <summary>
        /// Returns the value of <see cref="AssemblyTitleAttribute"/>
        /// </summary>
        public string Title
        {
            // Null when the assembly has no title attribute, and never blank, because the
            // constructor stores only values that are not null or whitespace.
            get { return GetValue<AssemblyTitleAttribute>(); }
        }

        /// <summary>
        /// Returns the value of <see cref="AssemblyDescriptionAttribute"/>
        /// </summary>
        public string Description
        {
            get { return GetValue<AssemblyDescriptionAttribute>(); }
        }

        /// <summary>
        /// Returns the value of <see cref="AssemblyFileVersionAttribute"/>
        /// </summary>
        public string Version_File
        {
            // Null without an AssemblyFileVersionAttribute; the description properties then show
            // "-" in its place.
            get { return GetValue<AssemblyFileVersionAttribute>(); }
        }

        /// <summary>
        /// Returns the value of <see cref="AssemblyVersionAttribute"/>
        /// </summary>
        public string Version_Assembly
        {
            // Falls back to assembly.GetName().Version, which the constructor stores under this
            // key when no attribute supplied a value, so it is null only when the name carries no
            // version either.
            get { return GetValue<AssemblyVersionAttribute>(); }
        }

        /// <summary>
        /// Returns the value of <see cref="AssemblyCompanyAttribute"/>
        /// </summary>
        public string Manufacturer
        {
            // Reads the company attribute, which the description properties label as Manufacturer.
            get { return GetValue<AssemblyCompanyAttribute>(); }
        }

        /// <summary>
        /// Returns the value of <see cref="AssemblyProductAttribute"/>
        /// </summary>
        public string Product
        {
            get { return GetValue<AssemblyProductAttribute>(); }
        }

        /// <summary>
        /// Returns the value of <see cref="AssemblyTrademarkAttribute"/>
        /// </summary>
        public string Trademark
        {
            get { return GetValue<AssemblyTrademarkAttribute>(); }
        }

        /// <summary>
        /// Returns the value of <see cref="AssemblyInformationalVersionAttribute"/>
        /// </summary>
        public string VersionsInformation
        {
            // The description properties append this in parentheses after the file and assembly
            // versions.
            get { return GetValue<AssemblyInformationalVersionAttribute>(); }
        }

        /// <summary>
        /// Returns the value of <see cref="AssemblyCopyrightAttribute"/>
        /// </summary>
        public string Copyright
        {
            get { return GetValue<AssemblyCopyrightAttribute>(); }
        }

        /// <summary>
        /// Readonly combined description of full assembly attributes set.
        /// All attribute values are seperated by ; or - instead of line breaks as done in <see cref="FullDescription_Multiline"/>
        /// Use in startups to log it.
        /// Sample (is in one line only): 
        ///     smartALF Emulator - Description123 
        ///     Version: 2.2.1.6 (2.2.1.6) 
        ///     Product: smartALF Emulator 
        ///     Trademark: smartALF 
        ///     Copyright: Copyright ©  2019 
        ///     File "C:\Binaries\smartALF.Emulator_v2.2.1.5.exe"; Assembly "smartALF.Emulator, Version=2.2.1.6, Culture=neutral, PublicKeyToken=null"; DotNet Version "v4.0.30319"
        ///
        /// </summary>
        public string FullDescription
        {
            get
            {
                var title = Title;
                var description = Description;
                // Four cases: both blank leaves no title part, only one present gives "X - ", and
                // both give "Title: Description - ", e.g. "Emulator: Tool - ".
                if (string.IsNullOrWhiteSpace(Title))
                {
                    if (string.IsNullOrWhiteSpace(Description))
                        title = null;
                    else
                        title = "{0} - ".FormatWith(description);
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(Description))
                        title = "{0} - ".FormatWith(title);
                    else
                        title = "{0}: {1} - ".FormatWith(title, description);
                }
                // A missing file version is shown as "-" so the Version label always has a value.
                var fileVersion = Version_File;
                if (string.IsNullOrWhiteSpace(fileVersion))
                    fileVersion = "-";
                var assemblyVersion = Version_Assembly;
                if (!string.IsNullOrWhiteSpace(assemblyVersion))
                    assemblyVersion = " ({0})".FormatWith(assemblyVersion);

                // When an informational version exists, it is appended as another parenthesised
                // part after the assembly version.
                var versionInformation = VersionsInformation;
                if (!string.IsNullOrWhiteSpace(versionInformation))
                    versionInformation = " ({0})".FormatWith(versionInformation);

                var product = Product;
                if (!string.IsNullOrWhiteSpace(product))
                    product = "; Product: {0}".FormatWith(product);
                var trademark = Trademark;
                if (!string.IsNullOrWhiteSpace(trademark))
                    trademark = "; Trademark: {0}".FormatWith(trademark);
                var manufacturer = Manufacturer;
                if (!string.IsNullOrWhiteSpace(manufacturer))
                    manufacturer = "; Manufacturer: {0}".FormatWith(manufacturer);
                var copyright = Copyright;
                if (!string.IsNullOrWhiteSpace(copyright))
                {
                    if (copyright.Contains("copyright", StringComparison.InvariantCultureIgnoreCase))
                        copyright = copyright.Replace("copyright", null).Trim();
                    copyright = "; Copyright: {0}".FormatWith(copyright);
                }
                // Collects each stored attribute that has no dedicated property here, such as
                // configuration, GUID or informational version, as a "Name: value" pair.
                List<string> attributeKeyValues = new List<string>();
                foreach (var key in AttributeValues)
                {
                    if (key.Key == typeof(AssemblyTitleAttribute)
                        || key.Key == typeof(AssemblyDescriptionAttribute)
                        || key.Key == typeof(AssemblyVersionAttribute)
                        || key.Key == typeof(AssemblyFileVersionAttribute)
                        || key.Key == typeof(AssemblyCopyrightAttribute)
                        || key.Key == typeof(AssemblyCompanyAttribute)
                        || key.Key == typeof(AssemblyProductAttribute)
                        || key.Key == typeof(AssemblyTrademarkAttribute)
                        )
                    {
                        continue;   //that are existing special properties in this class
                    }
                    string name;
                    // COM visibility gets a readable label. Other type names lose every "Assembly"
                    // and "Attribute", so AssemblyConfigurationAttribute with "Release" becomes
                    // "Configuration: Release".
                    if (key.Key == typeof(ComVisibleAttribute))
                        name = "In COM visible";
                    else
                        name = key.Key.Name.Replace("Assembly", null).Replace("Attribute", null);
                    attributeKeyValues.Add("{0}: {1}".FormatWith(name, key.Value));
                }
                // Stays null when nothing is left over; otherwise the pairs are joined with "; "
                // and get the same leading separator as the other segments.
                string specialAttributes = null;
                if (attributeKeyValues.Count > 0)
                    specialAttributes = "; {0}".FormatWith(string.Join("; ", attributeKeyValues));

                // Unlike the other segments, this one is always built, even when File or
                // AssemblyName is empty.
                string technicalInfo = "; File \"{0}\"; Assembly \"{1}\"; DotNet Version \"{2}\"".FormatWith(File, AssemblyName, DotNetRuntimeVersion);

                return @"{0}Version: {1}{2}{3}{4}{5}{6}{7}{8}{9}".FormatWith(title, fileVersion, assemblyVersion, versionInformation, product, trademark, manufacturer, copyright, technicalInfo, specialAttributes);
            }
        }

        /// <summary>
        /// Readonly combined description of full assembly attributes set.
        /// All attribute values are seperated by line breaks instead of ; or - as done in <see cref="FullDescription"/>
        /// Use in about dialogs.
        /// Sample:
        /// Title: smartALF Emulator
        /// Description: Description123
        /// Version: 2.2.1.6 (2.2.1.6)
        /// Product: smartALF Emulator
        /// Trademark: smartALF
        /// Copyright: Copyright ©  2019
        /// File: C:\Binaries\smartALF.Emulator_v2.2.1.5.exe
        /// Assembly: smartALF.Emulator, Version=2.2.1.6, Culture=neutral, PublicKeyToken=null
        /// DotNet Version: v4.0.30319
        /// </summary>
        public string FullDescription_Multiline
        {
            get
            {
                List<string> lines = new List<string>();

                var title = Title;
                var description = Description;

                // A missing title stays null and is dropped by the filter below rather than
                // printed as an empty line.
                if (!string.IsNullOrWhiteSpace(title))
                    title = "Title: {0}".FormatWith(title);
                lines.Add(title);
                if (!string.IsNullOrWhiteSpace(description))
                    description = "Description: {0}".FormatWith(description);
                lines.Add(description);
                // The version line is always kept, showing "-" when no file version is stored.
                var fileVersion = Version_File;
                if (string.IsNullOrWhiteSpace(fileVersion))
                    fileVersion = "-";
                var assemblyVersion = Version_Assembly;
                if (!string.IsNullOrWhiteSpace(assemblyVersion))
                    assemblyVersion = " ({0})".FormatWith(assemblyVersion);

                var versionInformation = VersionsInformation;
                if (!string.IsNullOrWhiteSpace(versionInformation))
                    versionInformation = " ({0})".FormatWith(versionInformation);

                var versionLine = "Version: {0}{1}{2}".FormatWith(fileVersion, assemblyVersion, versionInformation);
                lines.Add(versionLine);
                var product = Product;
                if (!string.IsNullOrWhiteSpace(product))
                    product = "Product: {0}".FormatWith(product);
                lines.Add(product);
                var trademark = Trademark;
                if (!string.IsNullOrWhiteSpace(trademark))
                    trademark = "Trademark: {0}".FormatWith(trademark);
                lines.Add(trademark);
                var manufacturer = Manufacturer;
                if (!string.IsNullOrWhiteSpace(manufacturer))
                    manufacturer = "Manufacturer: {0}".FormatWith(manufacturer);
                lines.Add(manufacturer);
                var copyright = Copyright;
                if (!string.IsNullOrWhiteSpace(copyright))
                {
                    if (copyright.Contains("copyright", StringComparison.InvariantCultureIgnoreCase))
                        copyright = copyright.Replace("copyright", null).Trim();
                    copyright = "Copyright: {0}".FormatWith(copyright);
                }
                lines.Add(copyright);
                var file = File;
                var assembly = AssemblyName;
                var runtime = DotNetRuntimeVersion;
                // Each technical line is labelled only when it has text; an empty Location, for
                // example, leaves a blank entry that the filter removes.
                if (!string.IsNullOrWhiteSpace(file))
                    file = "File: {0}".FormatWith(file);
                if (!string.IsNullOrWhiteSpace(assembly))
                    assembly = "Assembly: {0}".FormatWith(assembly);
                if (!string.IsNullOrWhiteSpace(runtime))
                    runtime = "DotNet Version: {0}".FormatWith(runtime);
                lines.Add(file);
                lines.Add(assembly);
                lines.Add(runtime);

                // Same selection and naming as in FullDescription, but each pair becomes its own
                // line.
                foreach (var key in AttributeValues)
                {
                    if (key.Key == typeof(AssemblyTitleAttribute)
                        || key.Key == typeof(AssemblyDescriptionAttribute)
                        || key.Key == typeof(AssemblyVersionAttribute)
                        || key.Key == typeof(AssemblyFileVersionAttribute)
                        || key.Key == typeof(AssemblyCopyrightAttribute)
                        || key.Key == typeof(AssemblyCompanyAttribute)
                        || key.Key == typeof(AssemblyProductAttribute)
                        || key.Key == typeof(AssemblyTrademarkAttribute))
                    {
                        continue;   //that are existing special properties in this class
                    }
                    string name;
                    if (key.Key == typeof(ComVisibleAttribute))
                        name = "In COM visible";
                    else
                        name = key.Key.Name.Replace("Assembly", null).Replace("Attribute", null);
                    lines.Add("{0}: {1}".FormatWith(name, key.Value));
                }
                // Removing null and whitespace entries here is what lets the steps above add
                // absent values unconditionally.
                lines = lines.Where(s => { return !string.IsNullOrWhiteSpace(s); }).ToList();
                // Lines are joined with the platform newline, with no trailing newline.
                var ret = string.Join(Environment.NewLine, lines);
                return ret;
            }
        }

        /// <summary>
        /// Readonly combined description of full assembly attributes set.
        /// All attribute values are seperated by line breaks instead of ; or - as done in <see cref="FullDescription"/>
        /// As <see cref="FullDescription_Multiline"/> but without the file/assembly/dot-net version. Anything
        /// that is specific for the user, so it doesn't belong in an automatic documentation.
        /// Sample:
        /// Title: smartALF Emulator
        /// Description: Description123
        /// Version: 2.2.1.6 (2.2.1.6)
        /// Product: smartALF Emulator
        /// Trademark: smartALF
        /// Copyright: Copyright ©  2019
        /// </summary>
        public string DescriptionForDocument
        {
            // Follows FullDescription_Multiline step by step, but omits the file, assembly and
            // runtime lines.
            get
            {
                List<string> lines = new List<string>();

                var title = Title;
                var description = Description;

                if (!string.IsNullOrWhiteSpace(title))
                    title = "Title: {0}".FormatWith(title);
                lines.Add(title);
                if (!string.IsNullOrWhiteSpace(description))
                    description = "Description: {0}".FormatWith(description);
                lines.Add(description);
                var fileVersion = Version_File;
                if (string.IsNullOrWhiteSpace(fileVersion))
                    fileVersion = "-";
                var assemblyVersion = Version_Assembly;
                if (!string.IsNullOrWhiteSpace(assemblyVersion))
                    assemblyVersion = " ({0})".FormatWith(assemblyVersion);

                var versionInformation = VersionsInformation;
                if (!string.IsNullOrWhiteSpace(versionInformation))
                    versionInformation = " ({0})".FormatWith(versionInformation);

                var versionLine = "Version: {0}{1}{2}".FormatWith(fileVersion, assemblyVersion, versionInformation);
                lines.Add(versionLine);
                var product = Product;
                if (!string.IsNullOrWhiteSpace(product))
                    product = "Product: {0}".FormatWith(product);
                lines.Add(product);
                var trademark = Trademark;
                if (!string.IsNullOrWhiteSpace(trademark))
                    trademark = "Trademark: {0}".FormatWith(trademark);
                lines.Add(trademark);
                var manufacturer = Manufacturer;
                if (!string.IsNullOrWhiteSpace(manufacturer))
                    manufacturer = "Manufacturer: {0}".FormatWith(manufacturer);
                lines.Add(manufacturer);
                var copyright = Copyright;
                if (!string.IsNullOrWhiteSpace(copyright))
                {
                    if (copyright.Contains("copyright", StringComparison.InvariantCultureIgnoreCase))
                        copyright = copyright.Replace("copyright", null).Trim();
                    copyright = "Copyright: {0}".FormatWith(copyright);
                }
                lines.Add(copyright);

                // GUID and COM visibility are skipped here as well, so only entries such as
                // configuration or informational version are listed.
                foreach (var key in AttributeValues)
                {
                    if (key.Key == typeof(AssemblyTitleAttribute)
                        || key.Key == typeof(AssemblyDescriptionAttribute)
                        || key.Key == typeof(AssemblyVersionAttribute)
                        || key.Key == typeof(AssemblyFileVersionAttribute)
                        || key.Key == typeof(AssemblyCopyrightAttribute)
                        || key.Key == typeof(AssemblyCompanyAttribute)
                        || key.Key == typeof(AssemblyProductAttribute)
                        || key.Key == typeof(AssemblyTrademarkAttribute)
                        || key.Key == typeof(ComVisibleAttribute)
                        || key.Key == typeof(GuidAttribute)
                        )
                    {
                        continue;   //that are existing special properties in this class
                    }
                    // No COM visibility label is needed, since that type is skipped above.
                    string name = key.Key.Name.Replace("Assembly", null).Replace("Attribute", null);

                    lines.Add("{0}: {1}".FormatWith(name, key.Value));
                }
                lines = lines.Where(s => { return !string.IsNullOrWhiteSpace(s); }).ToList();
                var ret = string.Join(Environment.NewLine, lines);
                return ret;
            }
        }

        #endregion Fields, Properties

        #region Accessors & lazy implementation

        /// <summary>
        /// Returns the instance of this helper for a given assembly.
        /// </summary>
        /// <param name="assembly">Assembly to use (e.g. Assembly.GetEntryAssembly() )</param>
        /// <exception cref="ArgumentNullException">If argument is null</exception>
        /// <returns>An AssemblyAttributeHelper instance containing the values of given assembly.</returns>
        public static AssemblyAttributeHelper Get_Instance(Assembly assembly)
        {
            // The ArgumentNullException thrown below is caught by this try block, so callers
            // receive it as the inner exception of the wrapping Exception.
            try
            {
                if (assembly == null)
                    throw new ArgumentNullException("Assembly");

                // Checking and adding under one lock means concurrent callers for the same
                // assembly share a single instance. A constructor that throws adds nothing, so the
                // next call tries again.
                lock (_instanceLock)
                {
                    if (!_instances.ContainsKey(assembly))
                        _instances.Add(assembly, new AssemblyAttributeHelper(assembly));
                    return _instances[assembly];
                }
            }
            catch (Exception exc)
            {
                throw new Exception("AssemblyAttributHelfer.Get_Instance error: ", exc);
            }
        }

        /// <summary>
        /// Returns all instances known of this class
        /// </summary>
        public static AssemblyAttributeHelper[] All_Instances
        {
            get
            {
                // Snapshots the cached keys, then creates helpers for loaded assemblies not yet
                // cached. It returns every cached value, including any added earlier through
                // Get_Instance.
                try
                {
                    List<Assembly> ret;

                    lock (_instanceLock)
                    {
                        ret = _instances.Keys.ToList();
                    }
                    // Get_Instance takes the lock itself. One assembly whose constructor throws
                    // makes the whole property throw, wrapped a second time by the catch below.
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        // A helper added by another thread after the snapshot is found by
                        // Get_Instance's own check, so no duplicate is created.
                        if (!ret.Contains(assembly))
                            Get_Instance(assembly);
                    }

                    lock (_instanceLock)
                    {
                        // ToArray copies the values while the lock is held, so the returned array
                        // does not change with later additions.
                        return _instances.Values.ToArray();
                    }
                }
                catch (Exception exc)
                {
                    throw new Exception("AssemblyAttributHelfer.get_All_Instances error: ", exc);
                }
            }
        }

        /// <summary>
        /// Instanciate a helper that reads the attributes assigned to the given assembly
        /// </summary>
        /// <param name="assembly">The assembly to read attributes from.</param>
        private AssemblyAttributeHelper(Assembly assembly)
        {
            // The null check below is also caught and wrapped by the catch at the end of this
            // constructor.
            try
            {
                if (assembly == null)
                    throw new ArgumentNullException("Assembly");
                Assembly = assembly;

                Dictionary<Type, string> attributeValues = new Dictionary<Type, string>();

                // The array can hold attributes of any type; only the types handled below yield a
                // value.
                object[] attributes = assembly.GetCustomAttributes(true); // Fetch List of All Attributes

                if (attributes != null)
                {
                    foreach (object attribute in attributes)
                    {
                        if (attribute != null)
                        {
                            string value = null;

                            // Each listed type is turned into text, and unlisted types leave value
                            // null. AlgorithmId is printed as uppercase hex, e.g. 255 as "FF", and
                            // the flags as AssemblyNameFlags names. A false DelaySign yields null,
                            // while COM visibility always yields "Yes" or "No".
                            if (attribute is AssemblyAlgorithmIdAttribute)
                                value = ((AssemblyAlgorithmIdAttribute)attribute).AlgorithmId.ToString("X", CultureInfo.InvariantCulture);
                            else if (attribute is AssemblyCompanyAttribute)
                                value = ((AssemblyCompanyAttribute)attribute).Company;
                            else if (attribute is AssemblyConfigurationAttribute)
                                value = ((AssemblyConfigurationAttribute)attribute).Configuration;
                            else if (attribute is AssemblyCopyrightAttribute)
                                value = ((AssemblyCopyrightAttribute)attribute).Copyright;
                            else if (attribute is AssemblyCultureAttribute)
                                value = ((AssemblyCultureAttribute)attribute).Culture;
                            else if (attribute is AssemblyDefaultAliasAttribute)
                                value = ((AssemblyDefaultAliasAttribute)attribute).DefaultAlias;
                            else if (attribute is AssemblyDelaySignAttribute)
                                value = (((AssemblyDelaySignAttribute)attribute).DelaySign ? "With Delayed Signing" : null);
                            else if (attribute is AssemblyDescriptionAttribute)
                                value = ((AssemblyDescriptionAttribute)attribute).Description;
                            else if (attribute is AssemblyFileVersionAttribute)
                                value = ((AssemblyFileVersionAttribute)attribute).Version;
                            else if (attribute is AssemblyFlagsAttribute)
                                value = ((AssemblyNameFlags)((AssemblyFlagsAttribute)attribute).AssemblyFlags).ToString();
                            else if (attribute is AssemblyInformationalVersionAttribute)
                                value = ((AssemblyInformationalVersionAttribute)attribute).InformationalVersion;
                            else if (attribute is AssemblyKeyFileAttribute)
                                value = ((AssemblyKeyFileAttribute)attribute).KeyFile;
                            else if (attribute is AssemblyKeyNameAttribute)
                                value = ((AssemblyKeyNameAttribute)attribute).KeyName;
                            else if (attribute is AssemblyProductAttribute)
                                value = ((AssemblyProductAttribute)attribute).Product;
                            else if (attribute is AssemblyTitleAttribute)
                                value = ((AssemblyTitleAttribute)attribute).Title;
                            else if (attribute is AssemblyTrademarkAttribute)
                                value = ((AssemblyTrademarkAttribute)attribute).Trademark;
                            else if (attribute is AssemblyVersionAttribute)
                                value = ((AssemblyVersionAttribute)attribute).Version;
                            else if (attribute is ComVisibleAttribute)
                                value = ((ComVisibleAttribute)attribute).Value ? "Yes" : "No";
                            else if (attribute is GuidAttribute)
                                value = ((GuidAttribute)attribute).Value;

                            // Only non-blank values are stored, which is why GetValue returns
                            // either null or non-blank text.
                            if (!string.IsNullOrWhiteSpace(value))
                            {
                                // The key is the attribute's runtime type. Add throws if that type
                                // was already stored, and the catch below wraps the error.
                                attributeValues.Add(attribute.GetType(), value);
                            }
                        }
                    }
                }
                // The assembly version is not returned as a custom attribute, so it is read from the assembly name.
                var assemblyVersion = assembly.GetName().Version;
                // A stored attribute value takes precedence over the version from the assembly
                // name.
                if (assemblyVersion != null && !attributeValues.ContainsKey(typeof(AssemblyVersionAttribute)))
                    attributeValues.Add(typeof(AssemblyVersionAttribute), assemblyVersion.ToString());
                // Wrapping the local dictionary, which nothing else references, keeps the public
                // map fixed after construction.
                AttributeValues = new ReadOnlyDictionary<Type, string>(attributeValues);
                // Dynamic assemblies get placeholder text instead of Location.
                File = assembly.IsDynamic ? "(No file path available for dynamic assemblies)" : assembly.Location;
                // The runtime version the image was built against, e.g. "v4.0.30319".
                DotNetRuntimeVersion = assembly.ImageRuntimeVersion;
                AssemblyName = assembly.FullName;
            }
            catch (Exception exc)
            {
                throw new Exception("AssemblyAttributeHelper.Constructor error: ", exc);
            }
        }

        /// <summary>
        /// Looks up the exact type T, so an attribute stored under a derived type would not match.
        /// </summary>
        private string GetValue<T>()
        {
            if (AttributeValues.ContainsKey(typeof(T)))
                return AttributeValues[typeof(T)];
            else
                return null;
        }

        /// <summary>
        /// Every read or write of _instances goes through this lock.
        /// </summary>
        private static readonly object _instanceLock = new object();
        /// <summary>
        /// Keyed by Assembly object. Nothing in the class removes entries, so each helper stays
        /// cached as long as the type is loaded.
        /// </summary>
        private static readonly Dictionary<Assembly, AssemblyAttributeHelper> _instances = new Dictionary<Assembly, AssemblyAttributeHelper>();

        #endregion Accessors & lazy implementation
    }
}
