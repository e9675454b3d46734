/*
 * Holds plain state containers for a client: button, icon, scaling, license and audiogram flags,
 * all collected in AllStates. It also holds a parser that turns a comma-separated audiogram file
 * into point lists sorted by measurement type, side and NR flag. AllStates builds its defaults
 * when it is constructed: four named buttons, two ear icons and a 20-by-11 grid of nullable values
 * per ear, filled by initAudiogramSatus. AudiogramParser.Parse reads the whole file, skips blank
 * and header lines, and parses four integer fields per line. It then appends each point to one of
 * the forty lists of a fresh AudiogramVectors.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SignalRServerClient
{
    /// <summary>
    /// Frequency and Color start as empty strings rather than null, so readers can use them before
    /// any value is assigned.
    /// </summary>
    public class ButtonStatus
    {
        public bool Visible { get; set; }
        public string Frequency { get; set; } = "";
        public string Color { get; set; } = "";
    }

    public class IconStatus
    {
        /// <summary>
        /// A single visibility flag, used by AllStates.earIcons for each ear.
        /// </summary>
        public bool Visible {get; set;}
    }
    /// <summary>
    /// Uses public fields rather than properties, and all three flags start true, unlike most other
    /// flags in this file.
    /// </summary>
    public class AhaScalingStatus
    {
        public bool isNumberColumnVisible = true;
        public bool isConeColored = true;
        public bool isConeVisible = true;
    }

    /// <summary>
    /// All three string properties have no initializer, so they stay null until they are assigned.
    /// </summary>
    public class URLResponse
    {
        public string url { get; set; }
        public string signature { get; set; }
        public string validUntil { get; set; }
    }

    public class RevoloudLicenseResponse
    {
        /// <summary>
        /// False until it is set explicitly.
        /// </summary>
        public bool hasLicense = false;
    }
    public class RevoloudResult
    {
        public bool iconsVisible = false;
        /// <summary>
        /// Twelve integers that all start at zero, the same length as AllStates.LoudspeakerCount.
        /// </summary>
        public int[] colors = new int[12];
    }

    public class AudiogramStatus
    {
        /// <summary>
        /// Every visibility flag below starts false.
        /// </summary>
        public bool symbolCheckboxesIsVisible = false;
        public bool dataChecbkoxesIsVisible = false;
        public bool speechBananaOldIsVisible = false;
        public bool speechBananaNewIsVisible = false;
        public bool speechBananaNewWithInfoIsVisible = false;
        public bool lettersIsVisible = false;
        public bool indicationLineIsVisible = false;
        public bool symbolsIsVisible = false;
        public bool LLIsVisible = false;
        public bool KLIsVisible = false;
        public bool MCLIsVisible = false;
        public bool USIsVisible = false;
        public bool FFIsVisible = false;
        public bool ENIsVisible = false;
        public bool HA1IsVisible = false;
        public bool HA2IsVisible = false;
        public bool HA3IsVisible = false;
        public bool HA4IsVisible = false;
        /// <summary>
        /// Only the outer arrays of 20 rows are created here, and every row starts null.
        /// AllStates.initAudiogramSatus gives each row 11 slots, so an AudiogramStatus built on its
        /// own has null rows.
        /// </summary>
        public int?[][] AudiogramdataLeft = new int?[20][];
        public int?[][] AudiogramdataRight = new int?[20][];
    }

    public class AllStates
    {
        public bool showPDF = false;
        public bool hasShownPDF = false;
        public bool isPlaying = false;
        public bool repeatButtonVisible = false;
        /// <summary>
        /// Replaces all 20 rows on each side with new 11-element arrays of nulls, so calling it
        /// again wipes any stored audiogram data. The bound 20 must match the outer array length in
        /// AudiogramStatus, or an index exception follows.
        /// </summary>
        public void initAudiogramSatus()
        {
            for(var i = 0; i < 20; i++)
            {
                audiogramStatus.AudiogramdataLeft[i] = new int?[11];
                audiogramStatus.AudiogramdataRight[i] = new int?[11];
            }
        }
        /// <summary>
        /// All four entries start hidden, with an empty frequency and the same color. Code that
        /// looks these up by key depends on these exact key strings.
        /// </summary>
        public Dictionary<string, ButtonStatus> buttonStatuses = new Dictionary<string, ButtonStatus>()
        {
            {"anchor_left", new ButtonStatus() { Frequency = "", Visible = false, Color = "#7996B8" } },
            {"anchor_right", new ButtonStatus() { Frequency = "", Visible = false, Color = "#7996B8" } },
            { "freq2_left", new ButtonStatus() { Frequency = "", Visible = false, Color = "#7996B8"} },
            {"freq2_right", new ButtonStatus() { Frequency = "", Visible = false, Color = "#7996B8"} }
        };

        /// <summary>
        /// One hidden icon per ear, keyed "ear_left" and "ear_right".
        /// </summary>
        public Dictionary<string, IconStatus> earIcons = new Dictionary<string, IconStatus>()
        {
            { "ear_left", new IconStatus { Visible = false } },
            { "ear_right", new IconStatus { Visible = false } }
        };

        public AhaScalingStatus AhaScalingStatus { get; set; } = new AhaScalingStatus();
        public AudiogramStatus audiogramStatus { get; set; } = new AudiogramStatus();
        /// <summary>
        /// Defaults: automatic scale confirmation on, Category "Idle", twelve loudspeaker flags off
        /// and an empty matrix test language.
        /// </summary>
        public bool IsAutomaticScaleConfirm = true;
        public string Category = "Idle";
        public bool[] LoudspeakerCount = new bool[12];
        public RevoloudResult revoloudResult = new RevoloudResult();
        public string MatrixTestLanguage = "";

        /// <summary>
        /// Field initializers run before this body, so audiogramStatus already exists when its rows
        /// are filled here.
        /// </summary>
        public AllStates()
        {
            initAudiogramSatus();
        }
    }

    // =========================
    // 1. Container für alle Hörschwellen-Punkte
    // =========================
    public class AudiogramPoint
    {
        public int Frequency { get; set; }  // z.B. 125, 250, ...
        public int Value { get; set; }      // z.B. 5, 10, 15 ...
    }

    // =========================
    // 2. Container für alle Hörschwellen-Arten
    //    (LL, KL, US, FF, MCL, EarNoise, HA1..HA4)
    // =========================
    public class AudiogramVectors
    {
        // Hörschwellen - Links (LL, KL, US, FF, MCL, EarNoise, HA1..4)
        public List<AudiogramPoint> LL_Links { get; set; } = new List<AudiogramPoint>();
        /// <summary>
        /// Each list keeps points in the order their lines appear in the file, with no sorting or
        /// merging of duplicate frequencies.
        /// </summary>
        public List<AudiogramPoint> KL_Links { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> US_Links { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> FF_Links { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> MCL_Links { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> EarNoise_Links { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> HA1_Links { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> HA2_Links { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> HA3_Links { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> HA4_Links { get; set; } = new List<AudiogramPoint>();

        // NR-Arten - Links
        public List<AudiogramPoint> LL_LinksNR { get; set; } = new List<AudiogramPoint>();
        /// <summary>
        /// The NR lists receive only lines whose fifth field parses to exactly 1.
        /// </summary>
        public List<AudiogramPoint> KL_LinksNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> US_LinksNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> FF_LinksNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> MCL_LinksNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> EarNoise_LinksNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> HA1_LinksNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> HA2_LinksNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> HA3_LinksNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> HA4_LinksNR { get; set; } = new List<AudiogramPoint>();

        // Hörschwellen - Rechts
        public List<AudiogramPoint> LL_Rechts { get; set; } = new List<AudiogramPoint>();
        /// <summary>
        /// The right-side lists receive every line whose side field is anything other than exactly
        /// "Links".
        /// </summary>
        public List<AudiogramPoint> KL_Rechts { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> US_Rechts { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> FF_Rechts { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> MCL_Rechts { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> EarNoise_Rechts { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> HA1_Rechts { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> HA2_Rechts { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> HA3_Rechts { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> HA4_Rechts { get; set; } = new List<AudiogramPoint>();

        // NR-Arten - Rechts
        public List<AudiogramPoint> LL_RechtsNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> KL_RechtsNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> US_RechtsNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> FF_RechtsNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> MCL_RechtsNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> EarNoise_RechtsNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> HA1_RechtsNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> HA2_RechtsNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> HA3_RechtsNR { get; set; } = new List<AudiogramPoint>();
        public List<AudiogramPoint> HA4_RechtsNR { get; set; } = new List<AudiogramPoint>();

    }

    // =========================
    // 3. Die Audiogram-Parsing-Klasse
    // =========================
    public class AudiogramParser
    {
        /// <summary>
        /// Parst die Daten aus einer Datei und liefert ein AudiogramVectors-Objekt zurück.
        /// </summary>
        /// <param name="filePath">Pfad zur Audiogrammdatei</param>
        public static AudiogramVectors Parse(string filePath)
        {
            // Neues Objekt zum Befüllen
            var vectors = new AudiogramVectors();
            // Loads the entire file into memory at once. Errors from the file system, such as a
            // missing file, propagate to the caller.
            var lines = File.ReadAllLines(filePath);

            // Zeilenweise verarbeiten
            foreach (var line in lines)
            {
                // Kommentar- oder Versionszeilen ignorieren
                if (string.IsNullOrWhiteSpace(line)) continue;
                // The prefix checks are case-sensitive, so a lowercase header line is not skipped
                // here. Such a line is dropped below only if it has fewer than six fields or its
                // type code matches no case.
                if (line.StartsWith("Version")) continue;
                if (line.StartsWith("Data")) continue;
                if (line.StartsWith("Kommentar")) continue;

                // CSV-Split
                var parts = line.Split(',');
                // Lines with fewer than six fields are skipped silently, and any fields beyond the
                // sixth are ignored.
                if (parts.Length < 6) continue;

                // Werte bereinigen
                string messart = parts[0].Trim();            // z. B. LL, KL, US, FF, MCL, TI (EarNoise), Mit1...Mit4
                string seite = parts[1].Trim();            // Links / Rechts
                // int.Parse allows surrounding whitespace but throws on a non-integer such as
                // "12.5" or on an empty field. That exception aborts the whole parse, so no
                // partial result is returned.
                int freq = int.Parse(parts[2], CultureInfo.InvariantCulture);        // Messfrequenz in Hz
                int wert = int.Parse(parts[3], CultureInfo.InvariantCulture);        // Wert in dB
                // Only the value 1 selects an NR list. Any other integer, such as 0, 2 or -1, goes
                // to the normal list.
                int nr = int.Parse(parts[4], CultureInfo.InvariantCulture);          // "0" = normal, "1" = NR
                // The parsed value is discarded, but a non-integer sixth field still throws, so
                // the field must remain numeric.
                int.Parse(parts[5], CultureInfo.InvariantCulture);                   // Kanal-Nr wird geprüft, aber nicht verwendet

                // Einen AudiogramPoint-Eintrag anlegen
                var point = new AudiogramPoint
                {
                    Frequency = freq,
                    Value = wert
                };

                // Automatisch je nach messart & seite & nr die Liste zuweisen
                switch (messart + "_" + (seite == "Links" ? "Links" : "Rechts"))
                {
                    //
                    // =========== LINKS =============
                    //
                    case "LL_Links":
                        // Each case follows the same pattern: the NR flag decides between the
                        // paired list and the plain list for that type and side.
                        if (nr == 1) vectors.LL_LinksNR.Add(point);
                        else vectors.LL_Links.Add(point);
                        break;
                    case "KL_Links":
                        if (nr == 1) vectors.KL_LinksNR.Add(point);
                        else vectors.KL_Links.Add(point);
                        break;
                    case "US_Links":
                        if (nr == 1) vectors.US_LinksNR.Add(point);
                        else vectors.US_Links.Add(point);
                        break;
                    case "FF_Links":
                        if (nr == 1) vectors.FF_LinksNR.Add(point);
                        else vectors.FF_Links.Add(point);
                        break;
                    // The file code TI feeds the EarNoise lists.
                    case "TI_Links": // EarNoise
                        if (nr == 1) vectors.EarNoise_LinksNR.Add(point);
                        else vectors.EarNoise_Links.Add(point);
                        break;
                    // Matches only the two-letter code MC, not MCL.
                    case "MC_Links":
                        if (nr == 1) vectors.MCL_LinksNR.Add(point);
                        else vectors.MCL_Links.Add(point);
                        break;
                    // Mit1 to Mit4 feed HA1 to HA4 in order.
                    case "Mit1_Links":
                        if (nr == 1) vectors.HA1_LinksNR.Add(point);
                        else vectors.HA1_Links.Add(point);
                        break;
                    case "Mit2_Links":
                        if (nr == 1) vectors.HA2_LinksNR.Add(point);
                        else vectors.HA2_Links.Add(point);
                        break;
                    case "Mit3_Links":
                        if (nr == 1) vectors.HA3_LinksNR.Add(point);
                        else vectors.HA3_Links.Add(point);
                        break;
                    case "Mit4_Links":
                        if (nr == 1) vectors.HA4_LinksNR.Add(point);
                        else vectors.HA4_Links.Add(point);
                        break;

                    //
                    // =========== RECHTS =============
                    //
                    case "LL_Rechts":
                        if (nr == 1) vectors.LL_RechtsNR.Add(point);
                        else vectors.LL_Rechts.Add(point);
                        break;
                    case "KL_Rechts":
                        if (nr == 1) vectors.KL_RechtsNR.Add(point);
                        else vectors.KL_Rechts.Add(point);
                        break;
                    case "US_Rechts":
                        if (nr == 1) vectors.US_RechtsNR.Add(point);
                        else vectors.US_Rechts.Add(point);
                        break;
                    case "FF_Rechts":
                        if (nr == 1) vectors.FF_RechtsNR.Add(point);
                        else vectors.FF_Rechts.Add(point);
                        break;
                    // Right-side EarNoise, reached by TI with any side other than "Links".
                    case "TI_Rechts":
                        if (nr == 1) vectors.EarNoise_RechtsNR.Add(point);
                        else vectors.EarNoise_Rechts.Add(point);
                        break;
                    case "MC_Rechts":
                        if (nr == 1) vectors.MCL_RechtsNR.Add(point);
                        else vectors.MCL_Rechts.Add(point);
                        break;
                    case "Mit1_Rechts":
                        if (nr == 1) vectors.HA1_RechtsNR.Add(point);
                        else vectors.HA1_Rechts.Add(point);
                        break;
                    case "Mit2_Rechts":
                        if (nr == 1) vectors.HA2_RechtsNR.Add(point);
                        else vectors.HA2_Rechts.Add(point);
                        break;
                    case "Mit3_Rechts":
                        if (nr == 1) vectors.HA3_RechtsNR.Add(point);
                        else vectors.HA3_Rechts.Add(point);
                        break;
                    case "Mit4_Rechts":
                        if (nr == 1) vectors.HA4_RechtsNR.Add(point);
                        else vectors.HA4_Rechts.Add(point);
                        break;

                    // Unknown type codes are dropped without an error, so a misspelled code
                    // silently loses its data.
                    default:
                        break;
                }
            }

            // Ergebnis zurückgeben
            return vectors;
        }
    }
}
