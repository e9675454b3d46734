namespace SignalRServerClient
{
    /// <summary>
    /// Texts of the customer view. Every entry passes its five translations in the order Spanish,
    /// English, German, Italian, French. liveView and the ear letters are those of smartALF's
    /// AlfStepFourLanguage and AlfStepThreeLanguage.
    /// </summary>
    public static class SignalRLibLanguage
    {
        public static readonly LanguageText nosignal = new LanguageText("sin señal", "no signal", "kein Signal", "nessun segnale", "aucun signal");
        public static readonly LanguageText liveView = new LanguageText("vista del cliente", "Customer View", "Kundenansicht", "Vista cliente", "Vue client");
        public static readonly LanguageText leftEarShort = new LanguageText("I", "L", "L", "S", "G");
        public static readonly LanguageText rightEarShort = new LanguageText("D", "R", "R", "D", "D");

        /// <summary>
        /// One text per supported language, picked by the language code given to GetText.
        /// </summary>
        public class LanguageText
        {
            private readonly string es;
            private readonly string en;
            private readonly string de;
            private readonly string it;
            private readonly string fr;

            public LanguageText(string es, string en, string de, string it, string fr)
            {
                this.es = es;
                this.en = en;
                this.de = de;
                this.it = it;
                this.fr = fr;
            }

            /// <summary>
            /// A null or unknown language code gives the English text.
            /// </summary>
            public string GetText(string language)
            {
                switch (language)
                {
                    case ("es"):
                        return es;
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
}
