/*
 * Collects the texts printed on the customer report. These include headings, field labels,
 * explanatory paragraphs for the anchor comparison, binaural and control steps, status words, a
 * certification sentence and follow-up advice. Each is a static LanguageTxt created from five
 * translations in Spanish, English, German, Italian, French order. Most fields are readonly, but
 * notdone and playbackRepeats5 can be reassigned at run time. Several texts are split, padded or
 * end in a colon so that they join with neighbouring printed text. Their leading spaces, line
 * breaks and trailing punctuation are therefore part of the content.
 */
namespace smartALF.Helpers
{
    public static class PrinterLanguage
    {
        /// <summary>
        /// Written as one word without spaces in every language, unlike the other report texts.
        /// </summary>
        public static readonly LanguageTxt customerReport = new LanguageTxt("InformeDelCliente", "CustomerReport", "Kundenbericht", "RapportoCliente", "RapportClient");
        public static readonly LanguageTxt years = new LanguageTxt("años", "Years", "Jahre", "Anni", "ans");
        /// <summary>
        /// yourALF and yourRevoloud follow one pattern: a possessive followed by a product name
        /// that stays untranslated in all five languages.
        /// </summary>
        public static readonly LanguageTxt yourALF = new LanguageTxt("su ALF", "Your ALF", "Ihr ALF", "Il vostro ALF", "Votre ALF");
        public static readonly LanguageTxt yourRevoloud = new LanguageTxt("su revoloud", "Your revoloud", "Ihr revoloud", "Il vostro revoloud", "Votre revoloud");
        /// <summary>
        /// Tells the reader to give the surname first, then the first name, in every language.
        /// </summary>
        public static readonly LanguageTxt fullName = new LanguageTxt("apellidos, nombre", "Surname, first name", "Nachname, Vorname", "Cognome, nome", "Nom de famille, Prénom");

        public static readonly LanguageTxt accessionNumberTitle = new LanguageTxt("número de cliente", "Customer number", "Kundennummer", "Numero cliente", "Numéro de client");
        public static readonly LanguageTxt basicInfo = new LanguageTxt("sexo y edad", "Sex and age", "Geschlecht und Alter", "Genere ed età", "Sexe et âge");
        public static readonly LanguageTxt testdate = new LanguageTxt("fecha de la prueba", "Date of test", "Testdatum", "Data del test", "Date du test");
        /// <summary>
        /// The Italian entry adds the product name and reads "Rapporto ALF", while the other four
        /// entries are the bare word for report.
        /// </summary>
        public static readonly LanguageTxt report = new LanguageTxt("informe", "Report", "Bericht", "Rapporto ALF", "Rapport");

        public static readonly LanguageTxt thanksForHearingTest = new LanguageTxt("gracias por hacerse una revisión auditiva.", "Thank you for having your hearing checked.", "Danke, dass Sie einen Hörtest gemacht haben.", "Grazie per aver effettuato un controllo dell'udito.", "Merci d'avoir passé un test auditif.");
        /// <summary>
        /// hearingAidInfo, tested and guideEar end in a colon in every language, so a value can
        /// follow on the same line.
        /// </summary>
        public static readonly LanguageTxt hearingAidInfo = new LanguageTxt("información sobre los audífonos:", "Hearing aid information:", "Hörgeräte-Information:", "Informazioni sugli apparecchi acustici:", "Informations sur les appareils auditifs:");
        public static readonly LanguageTxt tested = new LanguageTxt("probado:", "Tested:", "Geprüft:", "Testato:", "Vérifié:");
        public static readonly LanguageTxt guideEar = new LanguageTxt("oído guía:", "Guide ear:", "Führungsohr:", "Orecchio guida:", "Oreille guide:");

        public static readonly LanguageTxt anchorComparisonTitle = new LanguageTxt("comparación con anclas", "Anchor comparison", "Ankervergleich", "Confronto delle frequenze", "Comparaison des fréquences");
        /// <summary>
        /// Each translation is a verbatim string that starts with a line break and indentation, and
        /// those characters are printed as well. The German entry ends with a bare line break. The
        /// other four end with a line break plus indentation, so the trailing whitespace differs by
        /// language.
        /// </summary>
        public static readonly LanguageTxt anchorComparisonSignal = new LanguageTxt(@"
          En la comparación con anclas, se reprodujeron las señales enumeradas a continuación y se ajustaron en consecuencia.
        ",
            @"
          In the anchor comparison, the signals listed below were played and adjusted accordingly.
        ",
            @"
          Im Ankervergleich wurden die unten genannten Signale abgespielt und entsprechend angepasst.
",
            @"
          Nel confronto delle frequenze, sono stati riprodotti i segnali elencati di seguito e regolati di conseguenza.
        ",
            @"
          Lors de la comparaison des fréquences, les signaux mentionnés ci-dessous ont été reproduits et adaptés en conséquence.
        ");

        /// <summary>
        /// These are also verbatim strings. Each translation begins with a line break and deep
        /// indentation that become part of the printed paragraph, but none of them ends with a line
        /// break.
        /// </summary>
        public static readonly LanguageTxt controlText = new LanguageTxt(@"
                En el paso de control, el volumen general de los audífonos se ajustó a un nivel de escucha cómodo para poder seguir un audiolibro a un nivel medio sin gran esfuerzo.",
            @"
                In the control step, the overall volume of the hearing aids was set to a comfortable listening level so that an audiobook can be followed at a medium level without great effort.",
            @"
                Im Kontrollschritt wurde die Gesamtlautstärke der Hörgeräte auf angenehmes Hören eingestellt, sodass einem Hörbuch bei mittlerem Pegel ohne große Anstrengung gefolgt werden kann.",
            @"
                Nella fase di controllo, il volume complessivo degli apparecchi acustici è stato impostato a un livello di ascolto confortevole, in modo che un audiolibro possa essere seguito a un livello medio senza grande sforzo.",
            @"
                Au cours de l'étape de contrôle, le volume global des appareils auditifs a été réglé sur une écoute confortable, de sorte qu'il est possible de suivre un livre audio à un niveau moyen sans trop d'efforts.");
        /// <summary>
        /// audiobookTitle and levelSelection end in a colon in all five languages.
        /// </summary>
        public static readonly LanguageTxt audiobookTitle = new LanguageTxt("audiolibro:", "Audiobook:", "Hörbuch:", "Audiolibro:", "Livre audio:");
        public static readonly LanguageTxt levelSelection = new LanguageTxt("selección de nivel:", "Level selection:", "Pegelauswahl:", "Selezione del livello:", "Sélection du niveau:");

        /// <summary>
        /// done and notdone are a pair of status words. Only notdone is not readonly, so only it
        /// can be replaced at run time.
        /// </summary>
        public static readonly LanguageTxt done = new LanguageTxt("hecho", "Done", "Erledigt", "Fatto", "Fait");
        public static LanguageTxt notdone = new LanguageTxt("no hecho", "Not done", "Nicht erledigt", "Non fatto", "Pas fait");
        public static readonly LanguageTxt appointment = new LanguageTxt("cita previa", "Appointment", "Termin", "Appuntamento", "Rendez-vous");
        public static readonly LanguageTxt reminder = new LanguageTxt("recordatorio", "Reminder", "Erinnerung", "Promemoria", "Rappel");
        /// <summary>
        /// The English and Spanish entries are regular strings. The German, Italian and French
        /// entries are verbatim strings that each end with a line break, so those three print one
        /// extra line ending.
        /// </summary>
        public static readonly LanguageTxt testCorrect = new LanguageTxt("Certifico que he realizado las mediciones anteriores y que los audífonos se han ajustado en consecuencia.",
            "I hereby certify that the above measurements have been carried out by me and that the hearing aids have been adjusted accordingly.",
            @"Hiermit versichere ich, dass die oben aufgeführten Messungen von mir durchgeführt und die Hörgeräte entsprechend eingestellt wurden.
",
            @"Con la presente certifico che le misurazioni di cui sopra sono state effettuate da me e che gli apparecchi acustici sono stati regolati di conseguenza.
",
            @"Je certifie par la présente que les mesures ci-dessus ont été effectuées par mes soins et que les appareils auditifs ont été réglés en conséquence.
");
        /// <summary>
        /// The 6 to 12 month check interval is written literally into all five translations.
        /// Changing it means editing each translation by hand.
        /// </summary>
        public static readonly LanguageTxt keepTrack = new LanguageTxt("Le recomendamos que controle de cerca su propio rendimiento auditivo. Si nota un deterioro, póngase en contacto con nosotros. En cualquier caso, su audición y sus audífonos deben revisarse periódicamente (aproximadamente cada 6 a 12 meses). Estaremos encantados de concertar una cita de seguimiento con usted.",
            "We recommend that you monitor your own hearing performance closely. If you notice a deterioration, please contact us. In any case, your hearing and hearing aids should be checked regularly (approximately every 6 to 12 months). We will be happy to arrange a follow-up appointment with you.",
            "Wir empfehlen Ihnen, die eigene Hörleistung aufmerksam zu beobachten. Stellen Sie eine Verschlechterung fest, sprechen Sie uns an. In jedem Fall sollten Ihr Gehör und die Hörgeräte regelmäßig (etwa alle 6 bis 12 Monate) überprüft werden. Wir vereinbaren gerne einen Folgetermin mit Ihnen.",
            "Si consiglia di monitorare attentamente le proprie prestazioni uditive. Se notate un peggioramento, contattateci. In ogni caso, l'udito e gli apparecchi acustici dovrebbero essere controllati regolarmente (ogni 6-12 mesi circa). Saremo lieti di fissare con voi un appuntamento di controllo.",
            "Nous vous recommandons de surveiller attentivement vos propres performances auditives. Si vous constatez une détérioration, contactez-nous. Dans tous les cas, votre audition et vos appareils auditifs doivent être contrôlés régulièrement (tous les 6 à 12 mois environ). Nous nous ferons un plaisir de convenir avec vous d'un rendez-vous de suivi.");
        public static readonly LanguageTxt audiologistTitle = new LanguageTxt("audioprotesista", "Hearing care professional", "Hörakustiker", "Audioprotesista", "Audioprothésiste");
        public static readonly LanguageTxt cu = new LanguageTxt("UC", "CU", "KU", "UC", "UC");

        /// <summary>
        /// Starts with a space, a dash and a space, and ends with a colon and a space. It therefore
        /// reads as an inserted clause between preceding text and a following value, not as a
        /// standalone label.
        /// </summary>
        public static LanguageTxt playbackRepeats5 = new LanguageTxt(" - repeticiones de señal: ", " - signal repetitions: ", " - Signalwiederholungen: ", " - ripetizioni del segnale: ", " - répétitions du signal: ");

        /// <summary>
        /// First half of a sentence that explanationBinaural_2 completes. The English, Spanish and
        /// German entries stop mid-sentence, so the two fields have to be printed in this order.
        /// The Italian entry here already holds the whole sentence on its own.
        /// </summary>
        public static readonly LanguageTxt explanationBinaural_1 = new LanguageTxt("Para lograr el mismo volumen en ambos oídos, las señales mencionadas a continuación se reprodujeron simultáneamente",
            "In order to achieve equal volume in both ears, the signals mentioned below",
            "Um eine gleiche Lautstärke auf beiden Ohren zu erreichen, wurden die unten genannten Signale gleichzeitig auf beiden",
            "Per ottenere lo stesso volume in entrambe le orecchie, i segnali elencati di seguito sono stati riprodotti simultaneamente in entrambe le orecchie e le frequenze sono state regolate di conseguenza.",
            "Afin d'obtenir un volume sonore identique dans les deux oreilles, les signaux mentionnés ci-dessous ont été émis simultanément dans les deux oreilles");
        /// <summary>
        /// Completes explanationBinaural_1 and ends with a full stop in the English, Spanish,
        /// German and French entries. The Italian sentence is finished in explanationBinaural_1
        /// instead.
        /// </summary>
        public static readonly LanguageTxt explanationBinaural_2 = new LanguageTxt("en ambos oídos y la frecuencia se ajustó en consecuencia.",
            "were played simultaneously in both ears and the frequency was adjusted accordingly.",
            "Ohren abgespielt und die Frequenz entsprechend angepasst.",
            "",
            "ont été joués simultanément dans les deux oreilles et la fréquence a été ajustée en conséquence.");

        /// <summary>
        /// A plain section heading with no trailing colon, unlike the labels above it.
        /// </summary>
        public static readonly LanguageTxt playPattern = new LanguageTxt("presentación de la señal", "Signal presentation", "Signaldarbietung", "Presentazione del segnale", "Présentation du signal");


    }
}
