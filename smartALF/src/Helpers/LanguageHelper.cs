/*
 * Reads and stores the UI language code and the customer language code kept in application
 * settings, limited to five two-letter codes. Each getter lowercases the stored value and returns
 * it if it is allowed. Otherwise it falls back to the installed OS UI culture's language, or "en",
 * and saves that fallback so later reads return it directly. The save methods validate the code,
 * persist it and reload the settings, and they log bad input instead of throwing. LanguageTxt
 * picks its string through the Language getter on every call, so a later SaveLanguage changes what
 * GetText returns.
 */
using smartALF.Properties;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using static smartALF.Helpers.SmartAlfExtensions;

namespace smartALF.Helpers
{
    public static class LanguageHelper
    {
        /// <summary>
        /// These codes are repeated as switch cases in the Language getter, so adding a language
        /// means changing both.
        /// </summary>
        public readonly static ReadOnlyCollection<string> ALLOWED_LANGUAGES = new ReadOnlyCollection<string>(new[] { "es", "en", "de", "it", "fr" });
       
        public static string Language
        {
            get
            {
                try
                {
                    string v = Properties.Settings.Default.language;

                    // Language mapping
                    if (v != null)
                    {
                        // Lowercasing lets a stored "DE" match "de". A null value skips this step
                        // and reaches the default branch, because no case matches null.
                        v = v.ToLowerInvariant();
                    }
                    #region Language mapping
                    // The default branch handles null, empty and unknown codes, for example "pt".
                    switch (v)
                    {
                        case "en":
                        case "es":
                        case "de":
                        case "it":
                        case "fr":
                            return v;

                        // Language not specified or invalid
                        default:
                            {
                                // Check for system language
                                string l = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
                                // On a German system this gives "de", which is kept. On a Japanese
                                // system it gives "ja", which is not allowed, so the result is
                                // "en".
                                l = l.ToLowerInvariant();
                                if (ALLOWED_LANGUAGES.Contains(l))
                                {
                                    v = l;
                                }
                                else
                                {
                                    v = "en";
                                }

                                // Save
                                Properties.Settings.Default.language = v;
                                // Saving the fallback means it is worked out only on the first
                                // read. Later reads return through the matching case above.
                                Properties.Settings.Default.Save();

                                // Return
                                return v;
                            }
                    }
                    #endregion
                }

                catch (Exception e)
                {
                    // Any failure, including a failed settings save, is wrapped and rethrown to
                    // the caller.
                    throw new Exception("LanguageHelper.get_Language error: ", e);
                }
            }

          
        }

        /// <summary>
        /// This list is kept apart from ALLOWED_LANGUAGES but currently holds the same five codes.
        /// </summary>
        public readonly static ReadOnlyCollection<string> ALLOWED_LANGUAGES_CUSTOMER = new ReadOnlyCollection<string>(new[] { "es", "en", "de", "it", "fr" });

        public static string LanguageCustomer
        {
            get
            {
                try
                {
                    // Works like the Language getter, but reads and writes the separate
                    // languageCustomer setting.
                    string v = Properties.Settings.Default.languageCustomer;

                    // Language mapping
                    if (v != null)
                    {
                        v = v.ToLowerInvariant();
                    }
                    #region Language mapping
                    switch (v)
                    {
                        case "en":
                        case "es":
                        case "de":
                        case "it":
                        case "fr":
                            return v;

                        // Language not specified or invalid
                        default:
                            {
                                // Check for system language
                                string l = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
                                l = l.ToLowerInvariant();
                                // The fallback is checked against the customer list, not
                                // ALLOWED_LANGUAGES.
                                if (ALLOWED_LANGUAGES_CUSTOMER.Contains(l))
                                {
                                    v = l;
                                }
                                else
                                {
                                    v = "en";
                                }

                                // Save
                                Properties.Settings.Default.languageCustomer = v;
                                Properties.Settings.Default.Save();

                                // Return
                                return v;
                            }
                    }
                    #endregion
                }

                catch (Exception e)
                {
                    throw new Exception("LanguageHelper.get_Language error: ", e);
                }
            }


        }

        /// <summary>
        /// Never throws. A null language becomes empty, fails the check below, and is only logged,
        /// so the caller gets no signal that the save failed.
        /// </summary>
        public static void SaveLanguage(string language)
        {
            try
            {
                // Format
                if (language == null)
                {
                    language = String.Empty;
                }
                // Lowercasing means "FR" is stored as "fr", which matches the getter's switch
                // cases.
                language = language.ToLowerInvariant();

                // Check whether language is one of defined array
                if (!ALLOWED_LANGUAGES.Contains(language))
                {
                    // Produces a readable list for the message, for example es", "en", "de", "it",
                    // "fr inside the outer quotes.
                    string items = string.Join("\", \"", ALLOWED_LANGUAGES);
                    throw new ArgumentException("The given language \"{0}\" is not one of the allowed ones: \"{1}\".".FormatWith(language, items));
                }

                // Save
                Properties.Settings.Default.language = language;
                Properties.Settings.Default.Save();
                // Reload re-reads the persisted values, so Settings.Default reflects what was just
                // written.
                Properties.Settings.Default.Reload();
            }
            catch (Exception e)
            {
                ALFLogger.Log("LanguageHelper.SaveLanguage error (\"{0}\"): {1}", language, e.FullMessage_ForLog());
            }
        }

        /// <summary>
        /// Follows the same steps as SaveLanguage, but writes languageCustomer. Failures are
        /// logged, not thrown.
        /// </summary>
        public static void SaveLanguageCustomer(string language)
        {
            try
            {
                // Format
                if (language == null)
                {
                    language = String.Empty;
                }
                language = language.ToLowerInvariant();

                // Check whether language is one of defined array
                if (!ALLOWED_LANGUAGES.Contains(language))
                {
                    // The message lists the customer codes; both lists hold the same five codes.
                    string items = string.Join("\", \"", ALLOWED_LANGUAGES_CUSTOMER);
                    throw new ArgumentException("The given customer language \"{0}\" is not one of the allowed ones: \"{1}\".".FormatWith(language, items));
                }

                // Save
                Properties.Settings.Default.languageCustomer = language;
                Properties.Settings.Default.Save();
                Properties.Settings.Default.Reload();
            }
            catch (Exception e)
            {
                ALFLogger.Log("LanguageHelper.SaveLanguage error (\"{0}\"): {1}", language, e.FullMessage_ForLog());
            }
        }
    }

    /// <summary>
    /// Holds one translation per supported language and returns the one for the current UI
    /// language.
    /// </summary>
    public class LanguageTxt
    {
        private string es;
        private string en;
        private string de;
        private string it;
        private string fr;


        /// <summary>
        /// The parameter order es, en, de, it, fr matches ALLOWED_LANGUAGES. Null translations are
        /// accepted and returned as they are.
        /// </summary>
        public LanguageTxt(string es, string en, string de, string it, string fr)
        {

            this.es = es;
            this.en = en;
            this.de = de;
            this.it = it;

            this.fr = fr;


        }


        /// <summary>
        /// Reads LanguageHelper.Language on each call, so the first call may save a fallback
        /// language to settings. The default case returns the English text for any other code.
        /// </summary>
        public string GetText()
        {
            switch (LanguageHelper.Language)
            {
                case ("es"):
                    return es;
                case ("en"):
                    return en;

                case ("de"):
                    return de;

                case ("fr"):
                    return fr;

                case ("it"):
                    return it;


                default:
                    return en;
            }
        }
    }

}
