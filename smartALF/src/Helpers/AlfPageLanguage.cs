/*
 * Holds the wording for the fitting page as public static readonly LanguageTxt fields, each built
 * from five strings in the order the class summary gives. The fields are created once by the
 * static initializer, and none of them reads another, so reordering them changes nothing at run
 * time. Some texts are plain captions and some are full dialog sentences. Some are tied to others:
 * they quote a button name, carry a {0} placeholder or break lines with Environment.NewLine, which
 * is why System is imported. Callers read the fields directly; the class has no methods or mutable
 * state of its own.
 */
using System;

namespace smartALF.Helpers {
    /// <summary>
    /// Wording shared across the whole fitting page: buttons, dialog questions and connection,
    /// calibration and hardware notices. Arguments follow the same order: Spanish, English, German,
    /// Italian, French.
    /// </summary>
    public static class AlfPageLanguage {
        /// <summary>
        /// The Spanish entry is all lowercase while the other four start with a capital letter.
        /// Many Spanish captions below follow the same pattern, so a display change that relies on
        /// capitalisation will treat Spanish differently.
        /// </summary>
        public static readonly LanguageTxt pageTitle = new LanguageTxt(
            "audífono",
            "Hearing Aid",
            "Hörgerät",
            "Apparecchi acustici",
            "Appareil auditif");

        /// <summary>
        /// The restart wording used here (reiniciar, Restart, Redémarrer) is the same verb the two
        /// restart questions further down use in their sentences. Changing the caption in one
        /// language without changing those questions leaves the dialog talking about a button name
        /// the user no longer sees.
        /// </summary>
        public static readonly LanguageTxt restartButton = new LanguageTxt(
            "reiniciar",
            "Restart",
            "Erneut starten",
            "Ricominciare",
            "Redémarrer");

        /// <summary>
        /// Unlike the short captions around it, each language here is a full sentence ending in a
        /// full stop. Keep that form if a language is edited, so the five tooltips read alike.
        /// </summary>
        public static readonly LanguageTxt restartButtonToolTip = new LanguageTxt(
            "Seleccione un nuevo audífono.",
            "Select a new hearing aid.",
            "Wählen Sie ein neues Hörgerät aus.",
            "Seleziona un nuovo apparecchio acustico.",
            "Choisissez un nouvel appareil auditif.");

        /// <summary>
        /// This field name is in PascalCase while its neighbours start lowercase. The names are
        /// compile-time references, so renaming a field to tidy the casing breaks every C# caller
        /// until it is updated.
        /// </summary>
        public static readonly LanguageTxt BackToStartButton = new LanguageTxt(
            "volver al inicio",
            "Back to beginning",
            "Zurück zum Anfang",
            "Torna all'inizio",
            "Retour au début");

        /// <summary>
        /// The reportButton caption says "See report", while printReport below says "Print report"
        /// and the restart question speaks of creating a report. These three are separate fields,
        /// so changing one wording does not change the others.
        /// </summary>
        public static readonly LanguageTxt reportButton = new LanguageTxt(
            "ver informe",
            "See report",
            "Bericht anzeigen",
            "Mostra rapporto",
            "Afficher le rapport");

        /// <summary>
        /// All five end with a space and three full stops rather than a single ellipsis character.
        /// Keep the same form in every language so they look alike on screen.
        /// </summary>
        public static readonly LanguageTxt reportButton_reportRunning = new LanguageTxt(
            "Generando informe ...",
            "Report is created ...",
            "Bericht wird erzeugt ...",
            "Il rapporto viene generato ...",
            "Génération du rapport ...");

        /// <summary>
        /// None of the five texts ends in a colon or other punctuation. Any separator shown between
        /// this text and what follows it is not part of the stored wording.
        /// </summary>
        public static readonly LanguageTxt testingTheFollowing = new LanguageTxt(
            "se comprueba lo siguiente",
            "Testing the following",
            "Folgendes wird getestet",
            "Viene testato quanto segue",
            "Les éléments suivants sont testés");

        /// <summary>
        /// Each language holds a single word and names no brand. The English, German and French
        /// entries start with a capital, while the Spanish one does not.
        /// </summary>
        public static readonly LanguageTxt AllHearingAidBrands = new LanguageTxt(
            "todo",
            "All",
            "Alle",
            "Tutto",
            "Tous");

        /// <summary>
        /// The German text keeps the English words "On Top" and only translates "Modus". The other
        /// languages translate the whole phrase.
        /// </summary>
        public static readonly LanguageTxt OverlayButton = new LanguageTxt(
            "modo siempre arriba",
            "On Top Mode",
            "On Top Modus",
            "Modalità in primo piano",
            "Mode toujours au top");

        /// <summary>
        /// This and modelButton below form a parallel pair: the first names the manufacturer choice
        /// and the second the hearing aid choice. Both use the same verb in each language, so
        /// change them together.
        /// </summary>
        public static readonly LanguageTxt selectButton = new LanguageTxt(
            "seleccionar fabricante",
            "Select manufacturer",
            "Hersteller auswählen",
            "Selezionare il produttore",
            "Choisir un fabricant");

        /// <summary>
        /// {0} is a composite format placeholder, so every language must keep exactly one {0}.
        /// string.Format with no argument for it throws FormatException. Passing 12 to the English
        /// text gives "12 Frequency bands".
        /// </summary>
        public static readonly LanguageTxt frequencyBands = new LanguageTxt(
            "{0} bandas de frecuencia",
            "{0} Frequency bands",
            "{0} Frequenzbänder",
            "{0} Bande di frequenza",
            "{0} Bandes de fréquences");

        /// <summary>
        /// Its Spanish and Italian verbs match the ones in selectButton above, "seleccionar" and
        /// "Selezionare". A rewording in one of the two should be repeated in the other.
        /// </summary>
        public static readonly LanguageTxt modelButton = new LanguageTxt(
            "seleccionar audífono",
            "Select hearing aid",
            "Hörgerät auswählen",
            "Selezionare l'apparecchio acustico",
            "Choisir un appareil auditif");

        /// <summary>
        /// "ALF" is left untranslated in all five languages. In shallReportBeforeCancellingQuestion
        /// the English and Spanish texts name ALF and the German names none, while the Italian and
        /// French only say "cancel" without naming ALF.
        /// </summary>
        public static readonly LanguageTxt cancelAlf = new LanguageTxt(
            "cancelar ALF",
            "Cancel ALF",
            "ALF abbrechen",
            "Annullare ALF",
            "Annuler ALF");

        /// <summary>
        /// This pairs with next below as a navigation pair. In every language both are single words
        /// or short phrases with no punctuation.
        /// </summary>
        public static readonly LanguageTxt back = new LanguageTxt(
            "atrás",
            "Back",
            "Zurück",
            "Indietro",
            "Retour");

        /// <summary>
        /// The German "Weiter" and Italian "Avanti" are the usual forward words. The pairing with
        /// back only holds if both are edited together.
        /// </summary>
        public static readonly LanguageTxt next = new LanguageTxt(
            "siguiente",
            "Next",
            "Weiter",
            "Avanti",
            "Suivant");

        /// <summary>
        /// This is a one-word caption in every language with no punctuation. Spanish is again
        /// lowercase while the rest are capitalised.
        /// </summary>
        public static readonly LanguageTxt overview = new LanguageTxt(
            "resumen",
            "Overview",
            "Übersicht",
            "Panoramica",
            "Aperçu");

        /// <summary>
        /// AlfStepFourLanguage.OptionExpertMode holds a similar but different text: "Expanded mode"
        /// against "Expanded Mode", "modo ampliado" against "modo extendido", "Modalità estesa"
        /// against "Modalità avanzata" and "Mode étendu" against "Mode avancé". The two fields are
        /// independent, so editing one leaves the other unchanged.
        /// </summary>
        public static readonly LanguageTxt expandedMode = new LanguageTxt(
            "modo extendido",
            "Expanded Mode",
            "Erweiterter Modus",
            "Modalità avanzata",
            "Mode avancé");

        /// <summary>
        /// The "Connect" name quoted in each language should match that language's connect button
        /// caption. connectionLost uses the same quoted word.
        /// </summary>
        public static readonly LanguageTxt noConnection = new LanguageTxt(
            "La conexión con el servidor ha fallado.\n" +
            "Compruebe su conexión a Internet e inténtelo de nuevo mediante \"Conectar\".",

            "The connection to the server has failed.\n" +
            "Check your internet connection and try again using \"Connect\".",

            "Die Verbindung zum Server ist fehlgeschlagen.\n" +
            "Überprüfen Sie Ihre Internetverbindung und versuchen Sie es über \"Verbinden\" erneut.",

            "La connessione al server non è riuscita.\n" +
            "Controllare la connessione Internet e riprovare tramite \"Connetti\".",

            "La connexion au serveur a échoué.\n" +
            "Vérifiez votre connexion Internet et réessayez en utilisant \"Connecter\"."
            );

        /// <summary>
        /// This question offers two ways forward, report then restart or delete then restart.
        /// printReport and deleteData are worded as the matching button captions, so all three
        /// should be changed together.
        /// </summary>
        public static readonly LanguageTxt shallRestartQuestion = new LanguageTxt(
            "Hay datos que aún no se han guardado en un informe.\n" +
            "¿Desea crear primero un informe y luego reiniciar, o eliminar los datos y reiniciar inmediatamente?",

            "There are data that have not yet been saved in a report.\n" +
            "Would you like to create a report first and then restart, or delete the data and restart immediately?",

            "Es gibt Daten, die noch nicht in einem Bericht gespeichert wurden.\n" +
            "Möchten Sie zuerst einen Bericht erstellen und anschließend neu starten oder die Daten löschen und sofort neu starten?",

            "Ci sono dati che non sono ancora stati salvati in un rapporto.\n" +
            "Desidera prima creare un rapporto e poi riavviare, oppure eliminare i dati e riavviare immediatamente?",

            "Certaines données n'ont pas encore été enregistrées dans un rapport.\n" +
            "Voulez-vous d'abord créer un rapport puis redémarrer, ou supprimer les données et redémarrer immédiatement ?"
            );

        /// <summary>
        /// Unlike most Spanish captions in this class, this text and deleteData start with a
        /// capital letter in every language.
        /// </summary>
        public static readonly LanguageTxt printReport = new LanguageTxt(
            "Imprimir informe",
            "Print report",
            "Bericht drucken",
            "Stampa rapporto",
            "Imprimer le rapport");

        /// <summary>
        /// The closing parenthesis sits on its own line here. It only changes layout; the field is
        /// built like the others.
        /// </summary>
        public static readonly LanguageTxt deleteData = new LanguageTxt(
            "Eliminar datos",
            "Delete data",
            "Daten löschen",
            "Elimina dati",
            "Supprimer les données"
            );

        /// <summary>
        /// Each language holds one question sentence with no line break. Unlike
        /// shallRestartQuestion, it mentions no unsaved data and offers no report choice, so it
        /// reads as a plain yes-or-no question.
        /// </summary>
        public static readonly LanguageTxt shallRestartCancelQuestion = new LanguageTxt(
            "¿Quieres reiniciar el proceso de selección de audífonos?",

            "Would you like to restart the hearing aid selection process?",

            "Möchten Sie die Hörgeräteauswahl erneut starten?",

            "Desideri riavviare il processo di selezione dell'apparecchio acustico?",

            "Souhaitez-vous recommencer le processus de sélection des appareils auditifs ?"
            );

        /// <summary>
        /// These texts use Environment.NewLine and are built once, when the class starts up. Other
        /// texts in this file use a literal "\n". Both break the line in WPF text, but they are
        /// different characters if the text is compared or saved.
        /// </summary>
        public static readonly LanguageTxt shallReportBeforeClosingQuestion = new LanguageTxt(
            $"Hay datos que no se han guardado en un informe.{Environment.NewLine}" +
            $"¿Desea crear un informe antes de cerrar?",

            $"There is data that has not been saved in a report.{Environment.NewLine}" +
            $"Would you like to create a report before closing?",

            $"Es gibt Daten, die nicht in einem Bericht gespeichert wurden.{Environment.NewLine}" +
            $"Möchten Sie vor dem Schließen noch einen Bericht erstellen?",

            $"Ci sono dati che non sono stati salvati in un rapporto.{Environment.NewLine}" +
            $"Desidera creare un rapporto prima di chiudere?",

            $"Certaines données n'ont pas été enregistrées dans un rapport.{Environment.NewLine}" +
            $"Souhaitez-vous créer un rapport avant de fermer ?"
            );

        /// <summary>
        /// "revoloud" is left untranslated in every language. Only the surrounding sentence
        /// changes.
        /// </summary>
        public static readonly LanguageTxt shallReportRevoloudBeforeClosingQuestion = new LanguageTxt(
            $"Hay datos de revoloud que no se han guardado en un informe.{Environment.NewLine}" +
            $"¿Desea crear un informe antes de cerrar?",

            $"There are revoloud data that have not been saved in a report.{Environment.NewLine}" +
            $"Do you want to create a report before closing?",

            $"Es gibt revoloud-Daten, die nicht in einem Bericht gespeichert wurden.{Environment.NewLine}" +
            $"Möchten Sie vor dem Schließen noch einen Bericht erstellen?",

            $"Ci sono dati di revoloud che non sono stati salvati in un rapporto.{Environment.NewLine}" +
            $"Si desidera creare un rapporto prima di chiudere?",

            $"Il existe des données revoloud qui n'ont pas été enregistrées dans un rapport.{Environment.NewLine}" +
            $"Souhaitez-vous créer un rapport avant de fermer?"
            );

        /// <summary>
        /// Used when there is both revoloud and smartALF data still unsaved. It sits alongside the
        /// two questions above, which each cover one kind.
        /// </summary>
        public static readonly LanguageTxt shallReportCombinedBeforeClosingQuestion = new LanguageTxt(
            $"Hay datos de revoloud y smartALF que no se han guardado en un informe.{Environment.NewLine}" +
            $"¿Desea crear un informe antes de cerrar?",

            $"There is revoloud and smartALF data that has not been saved in a report.{Environment.NewLine}" +
            $"Would you like to create a report before closing?",

            $"Es gibt revoloud- und smartALF-Daten, die nicht in einem Bericht gespeichert wurden.{Environment.NewLine}" +
            $"Möchten Sie vor dem Schließen noch einen Bericht erstellen?",

            $"Ci sono dati di revoloud e smartALF che non sono stati salvati in un rapporto.{Environment.NewLine}" +
            $"Si desidera creare un rapporto prima di chiudere?",

            $"Il existe des données revoloud et smartALF qui n'ont pas été enregistrées dans un rapport.{Environment.NewLine}" +
            $"Souhaitez-vous créer un rapport avant de fermer?"
            );

        /// <summary>
        /// Same pattern as the closing questions, but the second sentence names the action about to
        /// happen, here cancelling ALF.
        /// </summary>
        public static readonly LanguageTxt shallReportBeforeCancellingQuestion = new LanguageTxt(
            $"Hay datos que no se han guardado en un informe.{Environment.NewLine}" +
            $"¿Desea crear un informe antes de cancelar el ALF?",

            $"There are data that have not been saved in a report.{Environment.NewLine}" +
            $"Do you want to create a report before cancelling ALF?",

            $"Es gibt Daten, die nicht in einem Bericht gespeichert wurden.{Environment.NewLine}" +
            $"Wollen Sie vor dem Abbrechen noch einen Bericht erzeugen?",

            $"Ci sono dati che non sono stati salvati in un rapporto.{Environment.NewLine}" +
            $"Si desidera generare un rapporto prima di annullare?",

            $"Il y a des données qui n'ont pas été enregistrées dans un rapport.{Environment.NewLine}" +
            $"Voulez-vous générer un rapport avant d'annuler ?"
            );

        /// <summary>
        /// The guide ear choice starts steps 4 and 5, so changing it is treated like a restart and
        /// unsaved data is offered for a report first.
        /// </summary>
        public static readonly LanguageTxt shallReportBeforeGuidedEarChangeQuestion = new LanguageTxt(
            $"Hay datos que no se han guardado en un informe.{Environment.NewLine}" +
            $"¿Desea generar un informe antes de cambiar el oído guía?",

            $"There are data that have not been saved in a report.{Environment.NewLine}" +
            $"Would you like to generate a report before changing the guide ear?",

            $"Es gibt Daten, die nicht in einem Bericht gespeichert wurden.{Environment.NewLine}" +
            $"Wollen Sie vor dem Wechsel des Führungsohres noch einen Bericht erzeugen?",

            $"Ci sono dati che non sono stati salvati in un rapporto.{Environment.NewLine}" +
            $"Desideri generare un rapporto prima di cambiare l'orecchio guida?",

            $"Il y a des données qui n'ont pas été enregistrées dans un rapport.{Environment.NewLine}" +
            $"Souhaitez-vous générer un rapport avant de changer l'oreille guide ?"
            );

        /// <summary>
        /// This general caption sits in front of the three StandardFrequenciesModel fields that
        /// follow, which each name one concrete frequency set. Only the words are translated here;
        /// there are no numbers.
        /// </summary>
        public static readonly LanguageTxt ManufacturerStandardFrequencies = new LanguageTxt(
            "frecuencias estándar",
            "Standard frequencies",
            "Standardfrequenzen",
            "Frequenze standard",
            "Fréquences standard");

        /// <summary>
        /// The frequency ranges are written the same in every language, with only the band names
        /// translated.
        /// </summary>
        public static readonly LanguageTxt StandardFrequenciesModelThirdOctave = new LanguageTxt(
            "bandas de tercio de octava 100Hz-10kHz",
            "Third octave bands 100Hz-10kHz",
            "Terzbänder 100Hz-10kHz",
            "Bande di terzi d'ottava 100Hz-10kHz",
            "Bandes de tiers d'octave 100Hz-10kHz");

        /// <summary>
        /// The range is written as "125-8kHz", without "Hz" after 125, while the third octave field
        /// writes "100Hz-10kHz". Standard octave centres from 125 Hz to 8 kHz are 125, 250, 500,
        /// 1k, 2k, 4k and 8k, which is 7 bands. The third octave range from 100 Hz to 10 kHz holds
        /// 21 standard bands. Passing 7 to frequencyBands gives the English "7 Frequency bands".
        /// </summary>
        public static readonly LanguageTxt StandardFrequenciesModelOctave = new LanguageTxt(
            "bandas de octava 125-8kHz",
            "Octave bands 125-8kHz",
            "Oktavbänder 125-8kHz",
            "Bande di ottava 125-8kHz",
            "Bandes d'octave 125-8kHz");

        /// <summary>
        /// Unlike the two fields above, this text gives no frequency range or band count in any
        /// language. It names only the source of the frequencies.
        /// </summary>
        public static readonly LanguageTxt StandardFrequenciesModelAudiometer = new LanguageTxt(
            "frecuencias del audiómetro",
            "Audiometer frequencies",
            "Audiometerfrequenzen",
            "Frequenze dell'audiometro",
            "Fréquences de l'audiomètre");

        /// <summary>
        /// The text says "over a year". The age check that shows it is not in this class, so a
        /// different threshold there would make this text wrong.
        /// </summary>
        public static readonly LanguageTxt CalibrationDateExpired = new LanguageTxt(
            "La última calibración se realizó hace más de un año. Se recomienda realizar una nueva calibración.",
            "The last calibration was over a year ago. It is recommended to perform a new calibration.",
            "Die letzte Kalibrierung liegt mehr als ein Jahr zurück. Es wird empfohlen, eine neue Kalibrierung durchzuführen.",
            "L’ultima calibrazione risale a oltre un anno fa. Si consiglia di effettuare una nuova calibrazione.",
            "Le dernier étalonnage remonte à plus d’un an. Il est recommandé d’effectuer un nouvel étalonnage.");

        /// <summary>
        /// This is a short heading text, while CalibrationDateExpired above holds the full
        /// sentences. Both use the curly apostrophe in Italian and French (d’étalonnage, L’ultima),
        /// whereas most other texts in this class use a straight apostrophe. A text search for one
        /// form will miss the other.
        /// </summary>
        public static readonly LanguageTxt CalibrationWarning = new LanguageTxt(
            "aviso de calibración",
            "Calibration Notice",
            "Kalibrierungshinweis",
            "Avviso di calibrazione",
            "Avertissement d’étalonnage");

        /// <summary>
        /// Shown when a later step is opened before the guide ear from step 3 is chosen.
        /// </summary>
        public static readonly LanguageTxt JumpToStepWithoutEarSelection = new LanguageTxt(
            "Seleccione primero el oído guía antes de continuar con este paso.",
            "Please select the guide ear before proceeding with this step.",
            "Bitte wählen Sie zuerst das Führungsohr aus, bevor Sie mit diesem Schritt fortfahren.",
            "Prima di procedere con questo passaggio, selezionare l'orecchio guida.",
            "Veuillez d'abord sélectionner l'oreille guide avant de passer à l'étape suivante.");

        /// <summary>
        /// The literal "\n" breaks and the empty line between them split this into a warning
        /// paragraph and a contact paragraph. The contact line is the same in all five languages.
        /// </summary>
        public static readonly LanguageTxt noHardwareWarning = new LanguageTxt(
            "Atención: smartALF se inició en modo \"Sin hardware\".\n" +
            "Todos los botones siguen siendo funcionales, sin embargo no se reproducirá ningún sonido.\n" +
            "\n" +
            "Si este modo no es deseado, póngase en contacto con nosotros en:\n" +
            "info@hearing-support.example",

            "Attention: smartALF was started in \"No Hardware\" mode.\n" +
            "All buttons remain functional, however no sound will be played.\n" +
            "\n" +
            "If this mode was not intended, please contact us at:\n" +
            "info@hearing-support.example",

            "Achtung: smartALF wurde im Modus \"Ohne Hardware\" gestartet.\n" +
            "Alle Buttons bleiben funktionsfähig, jedoch wird kein Sound wiedergegeben.\n" +
            "\n" +
            "Falls dieser Modus nicht beabsichtigt ist, kontaktieren Sie uns bitte unter:\n" +
            "info@hearing-support.example",

            "Attenzione: smartALF è stato avviato in modalità \"Senza hardware\".\n" +
            "Tutti i pulsanti rimangono funzionanti, tuttavia non verrà riprodotto alcun suono.\n" +
            "\n" +
            "Se questa modalità non è desiderata, contattateci a:\n" +
            "info@hearing-support.example",

            "Attention : smartALF a été démarré en mode \"Sans matériel\".\n" +
            "Tous les boutons restent fonctionnels, cependant aucun son ne sera reproduit.\n" +
            "\n" +
            "Si ce mode n’est pas souhaité, veuillez nous contacter à :\n" +
            "info@hearing-support.example"
        );

        /// <summary>
        /// Unlike noConnection, each language here is a single line without "\n". Both texts quote
        /// the same connect caption per language, such as "Conectar" and "Connetti".
        /// </summary>
        public static readonly LanguageTxt connectionLost = new LanguageTxt(
            "La conexión con el servidor se ha interrumpido. Asegúrese de tener conexión a Internet y vuelva a conectarse mediante \"Conectar\".",
            "The connection to the server was lost. Please make sure you have an internet connection and reconnect using \"Connect\".",
            "Die Verbindung zum Server wurde unterbrochen. Bitte stellen Sie sicher, dass eine Internetverbindung besteht, und verbinden Sie sich über \"Verbinden\" erneut.",
            "La connessione al server è stata interrotta. Assicurarsi di disporre di una connessione a Internet e riconnettersi tramite \"Connetti\".",
            "La connexion au serveur a été interrompue. Veuillez vérifier votre connexion Internet et vous reconnecter via \"Connecter\"."
            );

        /// <summary>
        /// The second sentence is always separated by "\n" and asks for a single reconnect from the
        /// device.
        /// </summary>
        public static readonly LanguageTxt permanentAccessExpired = new LanguageTxt(
            "El código de acceso permanente para la vista del cliente ha caducado y ha sido actualizado.\nPor lo tanto, es necesario volver a conectarse una vez con el dispositivo.",
            "The permanent access code for the customer view has expired and has been updated.\nYou need to reconnect once with your device.",
            "Der Dauerzugangscode für die Kundenansicht ist abgelaufen und wurde aktualisiert.\nBitte verbinden Sie sich einmalig erneut mit Ihrem Endgerät.",
            "Il codice di accesso permanente per la vista cliente è scaduto ed è stato aggiornato.\nÈ necessario riconnettersi una volta con il dispositivo.",
            "Le code d’accès permanent pour la vue client a expiré et a été mis à jour.\nVeuillez vous reconnecter une fois avec votre appareil.");
        // Texts that only the copy in ALFPageLanguage.cs had (that copy is kept out of the build).
        public static readonly LanguageTxt startButton = new LanguageTxt("comenzar", "Start", "Starten", "Inizio", "Démarrer");
        /// <summary>
        /// This and the fields below are written on one line each, but they are built the same way
        /// as the multi-line fields above, with the same language order.
        /// </summary>
        public static readonly LanguageTxt update = new LanguageTxt("instalar actualización", "Install update", "Update installieren", "Installare l'aggiornamento", "Installer la mise à jour");
        /// <summary>
        /// Each language is one bare word without punctuation. The same holds for no below, whose
        /// Spanish and Italian entries differ only in the capital letter.
        /// </summary>
        public static readonly LanguageTxt yes = new LanguageTxt("si", "Yes", "Ja", "Sì", "Oui");
        public static readonly LanguageTxt no = new LanguageTxt("no", "No", "Nein", "No", "Non");
        /// <summary>
        /// AlfStepFourLanguage.optionAnchor also labels step 4 but reads "Step 4: Anchor
        /// comparison" in English. Only its Italian text, "Confronto delle frequenze", matches this
        /// label. The two are separate fields, so they drift apart unless they are edited together.
        /// </summary>
        public static readonly LanguageTxt signalRStep4Label = new LanguageTxt("comparación de frecuencias", "Frequency Comparison", "Frequenzvergleich", "Confronto delle frequenze", "Comparaison des fréquences");
        /// <summary>
        /// The German "Seitenabgleich" does not translate "left" and "right" word for word the way
        /// the other four languages do. Its meaning matches the step 5 balance step.
        /// </summary>
        public static readonly LanguageTxt signalRStep5Label = new LanguageTxt("equilibrio izquierda-derecha", "Left-Right Balance", "Seitenabgleich", "Bilanciamento Sinistra-Destra", "Équilibre Gauche-Droite");
        /// <summary>
        /// Unlike cancelAlf, this text names no object of the cancel. It is the single-word form in
        /// every language.
        /// </summary>
        public static readonly LanguageTxt cancel = new LanguageTxt("cancelar", "Cancel", "Abbrechen", "Annulla", "Annuler");
        /// <summary>
        /// This is the short label for the filter. Its tooltip on the next field explains what an
        /// empty filter does.
        /// </summary>
        public static readonly LanguageTxt hearingAidFilterLabel = new LanguageTxt("filtro para audifonos", "Hearing aid filter", "Hörgerätefilter", "Filtro per apparecchi acustici", "Filtres pour appareils auditifs");
        /// <summary>
        /// Each language states that an empty filter shows all hearing aids. This class only holds
        /// that statement, so the filtering code elsewhere must keep the same behaviour for the
        /// text to stay true.
        /// </summary>
        public static readonly LanguageTxt hearingAidFilterToolTip = new LanguageTxt("filtro para el nombre del audífono (vacío = mostrar todos los audífonos)", "Filter for hearing aid name (empty = show all hearing aids)", "Filter für Hörgerätname (leer = alle Hörgeräte anzeigen)", "Filtro per nome dell'apparecchio acustico (vuoto = mostra tutti gli apparecchi acustici)", "Filtre pour nom d'aide auditive (vide = afficher toutes les aides auditives)");
        /// <summary>
        /// Spanish is lowercase here as in most captions. The other four use a capitalised single
        /// word with no punctuation.
        /// </summary>
        public static readonly LanguageTxt ManufacturerCalibration = new LanguageTxt("calibración", "Calibration", "Kalibrierung", "Calibrazione", "Étalonnage");
        /// <summary>
        /// A short imperative in every language with no full stop. Spanish is lowercase while the
        /// others start with a capital.
        /// </summary>
        public static readonly LanguageTxt DoNotShowAgainCheckBox = new LanguageTxt("no mostrar de nuevo", "Do not show again", "Nicht mehr anzeigen", "Non mostrare più", "Ne plus afficher");
        /// <summary>
        /// Every language ends with a colon and a trailing space, so a value can be appended
        /// directly: appending "2" to the English text gives "Connected devices: 2". The French
        /// text has no space before the colon, unlike "Attention :" in noHardwareWarning.
        /// </summary>
        public static readonly LanguageTxt connectedDevices = new LanguageTxt("dispositivos conectados: ", "Connected devices: ", "Verbundene Geräte: ", "Dispositivi collegati: ", "Appareils connectés: ");
    }
}
