/*
 * Holds the text keys used by QRCodeWindow, most of them public static strings whose value equals
 * the field name, plus english and german dictionaries shared across the program. The window
 * passes these keys to GetText to get the text it displays.
 */
using System.Collections.Generic;

namespace smartALF.Helpers
{
    public class QRCodeWindowLanguage
    {

        public static Dictionary<string, string> english = new Dictionary<string, string>();
        public static Dictionary<string, string> german = new Dictionary<string, string>();
        /// <summary>
        /// Unlike the other strings, this value is a date pattern; QRCodeWindow formats the last
        /// master URL generation time with whatever GetText returns for it.
        /// </summary>
        public static string dateFormat = "dd.MM.yyyy";        
        public static string disconnect = "disconnect";
        public static string serverStarting = "serverStarting";
        public static string guestAccess = "guestAccess";
        public static string permanentAccess = "permanentAccess";
        public static string openLink = "openLink";
        public static string warningGuestAccess = "warningGuestAccess";
        public static string warningPermanentAccess = "warningPermanentAccess";
        public static string warningPermanentAccessNoDate = "warningPermanentAccessNoDate";
        public static string warningPermanentAccessUnlimited = "warningPermanentAccessUnlimited";
        public static string warningPermanentAccessUnlimitedNoDate = "warningPermanentAccessUnlimitedNoDate";        
        public static string explainGuestAccess = "explainGuestAccess";
        public static string explainPermanentAccess = "explainPermanentAccess";
        public static string headerRecording = "headerRecording";
        public static string headerConnection = "headerConnection";        

    }
}
