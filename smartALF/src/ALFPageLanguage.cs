/*
 * Holds the texts of the main ALF page as static, read-only fields: button labels, tooltips, step
 * names, dialog questions and warnings. Each field is a Helpers.LanguageTxt built from five
 * translations of one text. In every entry the arguments run Spanish, English, German, Italian,
 * French, so a new entry must keep that order. The fields are set once by static initializers
 * before the class is first used, and being readonly they can be read but never replaced. The
 * System import supplies Environment.NewLine, which splits the longer questions into lines.
 */
using System;

namespace smartALF
{
    public static class AlfPageLanguage
    {
        /// <summary>
        /// Page heading. It shows the argument order used by every entry: Spanish "audífono",
        /// English "Hearing Aid", German "Hörgerät", then Italian, then French.
        /// </summary>
        public static readonly Helpers.LanguageTxt pageTitle = new("audífono", "Hearing Aid", "Hörgerät", "Apparecchi acustici", "Appareil auditif");
        /// <summary>
        /// Caption of the restart control. The tooltip entry right after it describes the same
        /// action as choosing a new hearing aid, so the two texts should be changed together.
        /// </summary>
        public static readonly Helpers.LanguageTxt restartButton = new("reiniciar", "Restart", "Erneut starten", "Ricominciare", "Redémarrer");
        public static readonly Helpers.LanguageTxt restartButtonToolTip = new("Seleccione un nuevo audífono.", "Select a new hearing aid.",
                                                                              "Wählen Sie ein neues Hörgerät aus.", "Seleziona un nuovo apparecchio acustico.", "Choisissez une nouvelle aide auditive.");
        /// <summary>
        /// Field names here mix leading capitals and lower case (BackToStartButton beside
        /// startButton). C# matches names case-sensitively, so every reference must spell each name
        /// exactly as declared.
        /// </summary>
        public static readonly Helpers.LanguageTxt BackToStartButton = new("volver al inicio", "Back to beginning", "Zurück zum Anfang", "Torna all'inizio", "Retour au début");
        public static readonly Helpers.LanguageTxt startButton = new("comenzar", "Start", "Starten", "Inizio", "Démarrer");
        /// <summary>
        /// The plain report caption. The entry that follows is its busy variant, ending in "...",
        /// so the two read as the idle and in-progress labels of one report action.
        /// </summary>
        public static readonly Helpers.LanguageTxt reportButton = new("ver informe", "See report", "Report anzeigen", "Mostra rapporto", "Afficher le rapport");
        public static readonly Helpers.LanguageTxt reportButton_reportRunning = new("informe generado ...", "Report is created ...", "Report wird erzeugt ...",
                                                                                    "Il rapporto viene generato ...", "Rapport généré ...");
        /// <summary>
        /// Heading text that introduces a list of items being tested. None of the five texts
        /// carries a placeholder, so the list itself has to be shown separately.
        /// </summary>
        public static readonly Helpers.LanguageTxt testingTheFollowing = new("se comprobará con las siguientes anclas :", "Testing the following", "Folgendes wird getestet",
                                                                             "Viene testato quanto segue", "Les éléments suivants sont testés");
        public static readonly Helpers.LanguageTxt AllHearingAidBrands = new("todo", "All", "Alle", "Tutto", "Tous");
        /// <summary>
        /// Label for the mode that keeps the window in front of others. Each translation states the
        /// same "on top" idea in its own words.
        /// </summary>
        public static readonly Helpers.LanguageTxt OverlayButton = new("modo siempre arriba", "On Top Mode", "On Top Modus",
                                                                       "Modalità in primo piano", "Mode toujours au top");
        /// <summary>
        /// First selection step: picking a manufacturer. Together with modelButton below, the
        /// labels describe choosing the manufacturer before the hearing aid itself.
        /// </summary>
        public static readonly Helpers.LanguageTxt selectButton = new("seleccionar fabricante", "Select manufacturer", "Hersteller auswählen",
                                                                      "Selezionare il produttore", "Choisir un fabricant");
        /// <summary>
        /// Every translation begins with the composite-format placeholder {0}, so formatting this
        /// text needs one argument. Formatting the English text with 12, for example, gives "12
        /// Frequency bands", and the German one gives "12 Frequenzbänder". A translation without
        /// {0} would silently drop the number.
        /// </summary>
        public static readonly Helpers.LanguageTxt frequencyBands = new("{0} bandas de frecuencia", "{0} Frequency bands", "{0} Frequenzbänder",
                                                                        "{0} Bande di frequenza", "{0} Bandes de fréquences");
        /// <summary>
        /// Second selection step: picking the hearing aid model once a manufacturer is chosen.
        /// </summary>
        public static readonly Helpers.LanguageTxt modelButton = new("seleccionar audífono", "Select hearing aid", "Hörsystem auswählen",
                                                                     "Selezionare l'apparecchio acustico", "Choisir une aide auditive");
        /// <summary>
        /// Label for ending the ALF process. The unsaved-data question for cancelling, further
        /// down, is worded around this same action.
        /// </summary>
        public static readonly Helpers.LanguageTxt cancelAlf = new("cancelar ALF", "Cancel ALF", "ALF abbrechen", "Annullare ALF", "Annuler ALF");
        /// <summary>
        /// Back and next form a navigation pair; "Next" is rendered as "Continuer" in French rather
        /// than a literal word-for-word match.
        /// </summary>
        public static readonly Helpers.LanguageTxt back = new("atrás", "Back", "Zurück", "Indietro", "Retour");
        public static readonly Helpers.LanguageTxt next = new("siguiente", "Next", "Weiter", "Avanti", "Continuer");
        /// <summary>
        /// Overview and expanded mode are view-related labels. The Spanish, Italian and French
        /// texts are kept in lower case or sentence case, like most short labels in this class.
        /// </summary>
        public static readonly Helpers.LanguageTxt overview = new("resumen", "Overview", "Übersicht", "Panoramica", "Aperçu");
        public static readonly Helpers.LanguageTxt expandedMode = new("mode extendido", "Expanded Mode", "Erweiterter Modus", "Modalità avanzata", "Mode avancé");
        public static readonly Helpers.LanguageTxt update = new("instalar actualización", "Install update", "Update installieren", "Installare l'aggiornamento", "Installer la mise à jour");
        /// <summary>
        /// Yes and no are dialog answers. The restart question below quotes its three choices by
        /// name, so a change to these words, or to cancel, should be mirrored in the quotes there.
        /// </summary>
        public static readonly Helpers.LanguageTxt yes = new("si", "Yes", "Ja", "Sì", "Oui");
        public static readonly Helpers.LanguageTxt no = new("no", "No", "Nein", "No", "Non");
        /// <summary>
        /// The field names carry the step numbers 4 and 5, while the texts name what each step
        /// does. Here that is frequency comparison; the next entry is the left-right balance.
        /// </summary>
        public static readonly Helpers.LanguageTxt signalRStep4Label = new("comparación de frecuencias", "Frequency Comparison", "Frequenzvergleich",
                                                                           "Confronto delle frequenze", "Comparaison des fréquences");
        public static readonly Helpers.LanguageTxt signalRStep5Label = new("equilibrio izquierda-derecha", "Left-Right Balance", "Seitenabgleich",
                                                                           "Bilanciamento Sinistra-Destra", "Équilibre Gauche-Droite");
        /// <summary>
        /// Shown when a connection to the server cannot be made. Each text uses \n to break after
        /// the first sentence and quotes the label of the button the user must press. That quoted
        /// word has to stay in step with that button's caption in each language.
        /// </summary>
        public static readonly Helpers.LanguageTxt noConnection = new("La conexión con el servidor ha fallado.\nCompruebe su conexión a Internet e inténtelo de nuevo mediante \"Conectar\".",
                                                                      "The connection to the server has failed.\nCheck your internet connection and try again using \"Connect\".",
                                                                      "Die Verbindung zum Server ist fehlgeschlagen.\nÜberprüfen Sie Ihre Internetverbindung und versuchen Sie es über \"Verbinden\" erneut.",
                                                                      "La connessione al server non è riuscita.\nControllare la connessione Internet e riprovare tramite \"Connetti\".",
                                                                      "La connexion au serveur a échoué.\nVérifiez votre connexion Internet et réessayez en utilisant \"Connecter\".");
        /// <summary>
        /// Third dialog answer, alongside yes and no. It is also the word quoted as the last choice
        /// in the restart question.
        /// </summary>
        public static readonly Helpers.LanguageTxt cancel = new("cancelar", "Cancel", "Abbrechen", "Annulla", "Annuler");
        /// <summary>
        /// Three-way question when restarting with unsaved data: "Yes" reports then restarts, "No"
        /// discards and restarts, "Cancel" aborts. Each translation is four lines joined by three
        /// Environment.NewLine values. On Windows that value is "\r\n", so the English text holds
        /// three such pairs.
        /// </summary>
        public static readonly Helpers.LanguageTxt shallRestartQuestion = new("Hay datos que no se han guardado en un informe." + Environment.NewLine +
                                                                              "¿Quiere crear inmediatamente un informe y luego reiniciar (\"sí\")," + Environment.NewLine +
                                                                              "desea ignorar los datos y reiniciar inmediatamente (\"no\")," + Environment.NewLine +
                                                                              "o quiere cancelar el reinicio (\"cancelar\") ?",
                                                                             "There are data that have not been saved in a report." + Environment.NewLine +
                                                                             "Do you immediately want to create a report and then restart (\"Yes\")," + Environment.NewLine +
                                                                             "do you want to ignore the data and restart immediately (\"No\")," + Environment.NewLine +
                                                                             "or do you want to cancel restart (\"Cancel\") ?",
                                                                             "Es gibt Daten, die nicht in einem Bericht gespeichert wurden." + Environment.NewLine +
                                                                             "Wollen Sie sofort einen Bericht erzeugen und dann neu starten (\"Ja\")," + Environment.NewLine +
                                                                             "wollen Sie die Daten löschen und sofort neu starten (\"Nein\")," + Environment.NewLine +
                                                                             "oder wollen Sie den Neustart abbrechen (\"Abbrechen\") ?",
                                                                             "Ci sono dati che non sono stati salvati in un rapporto." + Environment.NewLine +
                                                                             "Si desidera generare un rapporto immediatamente e poi riavviare (\"Sì\"), " + Environment.NewLine +
                                                                             "si desidera cancellare i dati e riavviare immediatamente (\"No\"), " + Environment.NewLine +
                                                                             "o si desidera annullare il riavvio (\"Annulla\")?",
                                                                             "Il y a des données qui n'ont pas été enregistrées dans un rapport." + Environment.NewLine +
                                                                             "Voulez-vous générer immédiatement un rapport puis redémarrer (\"Oui\")," + Environment.NewLine +
                                                                             "Voulez-vous effacer les données et redémarrer immédiatement (\"Non\")," + Environment.NewLine +
                                                                             "ou voulez-vous annuler le redémarrage (\"Annuler\") ?");
        /// <summary>
        /// Restart question without any mention of unsaved data, worded for a plain yes or no
        /// answer. It sits beside the three-way version above.
        /// </summary>
        public static readonly Helpers.LanguageTxt shallRestartCancelQuestion = new("¿Quieres reiniciar el proceso de selección de audífonos ?",
                                                                                    "Would you like to restart the hearing aid selection process?",
                                                                                    "Möchten Sie die Hörgeräteauswahl erneut starten?",
                                                                                    "Desideri riavviare il processo di selezione dell'apparecchio acustico?",
                                                                                    "Souhaitez-vous recommencer le processus de sélection des appareils auditifs ?");
        /// <summary>
        /// First of three unsaved-data questions that share the same opening sentence and differ
        /// only in their second line. This one covers closing. The next two cover cancelling ALF
        /// and changing the guiding ear. Each has one Environment.NewLine per translation, giving
        /// two lines.
        /// </summary>
        public static readonly Helpers.LanguageTxt shallReportBeforeClosingQuestion = new("Hay datos que no se han guardado en un informe." + Environment.NewLine +
                                                                                          "¿Desea crear un informe antes del cierre ?",
                                                                                          "There are data that have not been saved in a report." + Environment.NewLine +
                                                                                          "Do you want to create a report before closing ?",
                                                                                          "Es gibt Daten, die nicht in einem Bericht gespeichert wurden." + Environment.NewLine +
                                                                                          "Wollen Sie vor dem Schließen noch einen Bericht erzeugen ?",
                                                                                          "Ci sono dati che non sono stati salvati in un rapporto " + Environment.NewLine +
                                                                                          "Se si vuole generare un rapporto prima di chiuderlo?",
                                                                                          "Il y a des données qui n'ont pas été enregistrées dans un rapport " + Environment.NewLine +
                                                                                          "Souhaitez-vous générer un rapport avant de le fermer?");
        /// <summary>
        /// Same two-line pattern, tied to cancelling ALF. The English and German second lines name
        /// the cancel action explicitly.
        /// </summary>
        public static readonly Helpers.LanguageTxt shallReportBeforeCancellingQuestion = new("Hay datos que no se han guardado en un informe." + Environment.NewLine +
                                                                                             "¿Desea crear un informe antes de cancelar el ALF?",
                                                                                             "There are data that have not been saved in a report." + Environment.NewLine +
                                                                                             "Do you want to create a report before cancelling ALF ?",
                                                                                             "Es gibt Daten, die nicht in einem Bericht gespeichert wurden." + Environment.NewLine +
                                                                                             "Wollen Sie vor dem Abbrechen noch einen Bericht erzeugen ?",
                                                                                             "Ci sono dati che non sono stati salvati in un rapporto " + Environment.NewLine +
                                                                                             "Si desidera generare un rapporto prima di annullare?",
                                                                                             "Il y a des données qui n'ont pas été enregistrées dans un rapport." + Environment.NewLine +
                                                                                             "Voulez-vous générer un rapport avant d'annuler ?");
        /// <summary>
        /// Same two-line pattern, tied to switching the guiding ear. The
        /// JumpToStepWithoutEarSelection entry below refers to this same ear.
        /// </summary>
        public static readonly Helpers.LanguageTxt shallReportBeforeGuidedEarChangeQuestion = new("Hay datos que no se han guardado en un informe." + Environment.NewLine +
                                                                                                   "¿Desea generar un informe antes de cambiar la oreja guía?",
                                                                                                   "There are data that have not been saved in a report." + Environment.NewLine +
                                                                                                   "Would you like to generate a report before changing the guiding ear?",
                                                                                                   "Es gibt Daten, die nicht in einem Bericht gespeichert wurden." + Environment.NewLine +
                                                                                                   "Wollen Sie vor dem Wechsel des Führungsohres noch einen Bericht erzeugen ?",
                                                                                                   "Ci sono dati che non sono stati salvati in un rapporto " + Environment.NewLine +
                                                                                                   "Desideri generare un rapporto prima di cambiare l'orecchio guida?",
                                                                                                   "Il y a des données qui n'ont pas été enregistrées dans un rapport " + Environment.NewLine +
                                                                                                   "Souhaitez-vous générer un rapport avant de changer l'oreille directrice ?");
        /// <summary>
        /// Label for the hearing aid name filter. The tooltip that follows tells users what an
        /// empty filter does.
        /// </summary>
        public static readonly Helpers.LanguageTxt hearingAidFilterLabel = new("filtro para audifonos", "Hearing aid filter", "Hörgerätefilter",
                                                                               "Filtro per apparecchi acustici", "Filtres pour appareils auditifs");
        /// <summary>
        /// The tooltip promises that an empty filter lists every hearing aid. Whatever filters the
        /// list and this wording have to agree in all five texts.
        /// </summary>
        public static readonly Helpers.LanguageTxt hearingAidFilterToolTip = new("filtro para el nombre del audífono (vacío = mostrar todos los audífonos)",
                                                                                 "Filter for hearing aid name (empty = show all hearing aids)", "Filter für Hörgerätname (leer = alle Hörgeräte anzeigen)",
                                                                                 "Filtro per nome dell'apparecchio acustico (vuoto = mostra tutti gli apparecchi acustici)",
                                                                                 "Filtre pour nom d'aide auditive (vide = afficher toutes les aides auditives)");
        /// <summary>
        /// Two manufacturer-related option labels: standard frequencies here, calibration next.
        /// </summary>
        public static readonly Helpers.LanguageTxt ManufacturerStandardFrequencies = new("frecuencias estándar", "Standard frequencies", "Standardfrequenzen",
                                                                                         "Frequenze standard", "Fréquences standard");
        public static readonly Helpers.LanguageTxt ManufacturerCalibration = new("calibración", "Calibration", "Kalibrierung", "Calibrazione", "Étalonnage");
        /// <summary>
        /// The frequency ranges are written as digits inside each translation, so a change of range
        /// means editing all five texts. Under the standard nominal series, 100 Hz to 10 kHz spans
        /// 21 third-octave centres (100, 125, 160 ... 8000, 10000 Hz). The octave entry's 125 Hz to
        /// 8 kHz spans 7 octave centres (125, 250, 500, 1k, 2k, 4k, 8k).
        /// </summary>
        public static readonly Helpers.LanguageTxt StandardFrequenciesModelThirdOctave = new("bandas de tercera octava 100Hz-10kHz", "Third octave bands 100Hz-10kHz", "Terzbänder 100Hz-10kHz",
                                                                                             "Bande di terza ottava 100Hz-10kHz", "Troisième bande d'octave 100Hz-10kHz");
        public static readonly Helpers.LanguageTxt StandardFrequenciesModelOctave = new("bandas de octava 125-8kHz", "Octave bands 125-8kHz",
                                                                                        "Oktavbänder 125-8kHz", "Bande di ottava 125-8kHz", "Bandes d'octave 125-8kHz");
        /// <summary>
        /// Third choice of standard-frequency model. Unlike the two band entries above, it states
        /// no range.
        /// </summary>
        public static readonly Helpers.LanguageTxt StandardFrequenciesModelAudiometer = new("frecuencias del audiómetro", "Audiometer frequencies", "Audiometerfrequenzen",
                                                                                            "Frequenze dell'audiometro", "Fréquences de l'audiomètre");
        /// <summary>
        /// The one-year period is fixed in the wording of every translation. A different interval
        /// would need all five texts rewritten, not just a number changed.
        /// </summary>
        public static readonly Helpers.LanguageTxt CalibrationDateExpired = new("La última calibración se realizó hace más de un año. Se recomienda realizar una nueva calibración.",
                                                                                "The last calibration was over a year ago. It is recommended to perform a new calibration.",
                                                                                "Die letzte Kalibrierung liegt mehr als ein Jahr zurück. Es wird empfohlen, eine neue Kalibrierung durchzuführen.",
                                                                                "L’ultima calibrazione risale a oltre un anno fa. Si consiglia di effettuare una nuova calibrazione.",
                                                                                "La dernière calibration remonte à plus d’un an. Il est recommandé d’effectuer une nouvelle calibration.");
        /// <summary>
        /// Title for the calibration notice. The next entry is the label of a do-not-show-again
        /// box, which reads as an option on that notice.
        /// </summary>
        public static readonly Helpers.LanguageTxt CalibrationWarning = new("aviso de calibración", "Calibration Notice", "Kalibrierungshinweis", "Avviso di calibrazione", "Avertissement de calibration");
        public static readonly Helpers.LanguageTxt DoNotShowAgainCheckBox = new("no mostrar de nuevo", "Do not show again", "Nicht mehr anzeigen", "Non mostrare più", "Ne plus afficher");
        /// <summary>
        /// States a precondition for some steps: the guide ear must be chosen first. The Spanish
        /// text calls it the dominant ear while the others say guide ear.
        /// </summary>
        public static readonly Helpers.LanguageTxt JumpToStepWithoutEarSelection = new("Seleccione primero el oído dominante antes de continuar con este paso.",
                                                                                       "Please select the guide ear before proceeding with this step.",
                                                                                       "Bitte wählen Sie zuerst das Führungsohr aus, bevor Sie mit diesem Schritt fortfahren.",
                                                                                       "Prima di procedere con questo passaggio, selezionare l'orecchio guida.",
                                                                                       "Veuillez d'abord sélectionner l'oreille directrice avant de passer à l'étape suivante.");
        /// <summary>
        /// Built from "\n" rather than Environment.NewLine. The "\n\n" after the second sentence
        /// leaves one blank line before the closing contact lines. Each language quotes its own
        /// name for the no-hardware mode ("Sin hardware", "No Hardware", "Ohne Hardware", "Senza
        /// hardware", "Sans matériel").
        /// </summary>
        public static readonly Helpers.LanguageTxt noHardwareWarning = new("Atención: smartALF se inició en modo \"Sin hardware\".\n" +
                                                                           "Todos los botones siguen siendo funcionales, sin embargo no se reproducirá ningún sonido.\n\n" +
                                                                           "Si este modo no es deseado, póngase en contacto con nosotros en:\n" +
                                                                           "info@hearing-support.example",

                                                                           "Attention: smartALF was started in \"No Hardware\" mode.\n" +
                                                                           "All buttons remain functional, however no sound will be played.\n\n" +
                                                                           "If this mode was not intended, please contact us at:\n" +
                                                                           "info@hearing-support.example",

                                                                           "Achtung: smartALF wurde im Modus \"Ohne Hardware\" gestartet.\n" +
                                                                           "Alle Buttons bleiben funktionsfähig, jedoch wird kein Sound wiedergegeben.\n\n" +
                                                                           "Falls dieser Modus nicht beabsichtigt ist, kontaktieren Sie uns bitte unter:\n" +
                                                                           "info@hearing-support.example",

                                                                           "Attenzione: smartALF è stato avviato in modalità \"Senza hardware\".\n" +
                                                                           "Tutti i pulsanti rimangono funzionanti, tuttavia non verrà riprodotto alcun suono.\n\n" +
                                                                           "Se questa non è modalità desiderata, contattateci a:\n" +
                                                                           "info@hearing-support.example",

                                                                           "Attention : smartALF a été démarré en mode \"Sans matériel\".\n" +
                                                                           "Tous les boutons restent fonctionnels, cependant aucun son ne sera reproduit.\n\n" +
                                                                           "Si ce mode n’est pas souhaité, veuillez nous contacter à :\n" +
                                                                           "info@hearing-support.example");
        /// <summary>
        /// Each translation ends in ": ", so anything appended after it reads correctly, for
        /// example "Connected devices: 2".
        /// </summary>
        public static readonly Helpers.LanguageTxt connectedDevices = new("dispositivos conectados: ", "Connected devices: ", "Verbundene Geräte: ", "Dispositivi collegati: ", "Appareils connectés: ");
        /// <summary>
        /// Differs from noConnection above: this one describes a connection that existed and then
        /// dropped, while that one describes a failed attempt. Both quote the same reconnect button
        /// word per language.
        /// </summary>
        public static readonly Helpers.LanguageTxt connectionLost = new("La conexión con el servidor se ha interrumpido. Asegúrese de tener conexión a Internet y vuelva a conectarse mediante \"Conectar\".",
                                                                        "The connection to the server was lost. Please make sure you have an internet connection and reconnect using \"Connect\".",
                                                                        "Die Verbindung zum Server wurde unterbrochen. Bitte stellen Sie sicher, dass eine Internetverbindung besteht, und verbinden Sie sich über \"Verbinden\" erneut.",
                                                                        "La connessione al server è stata interrotta. Assicurarsi di disporre di una connessione a Internet e riconnettersi tramite \"Connetti\".",
                                                                        "La connexion au serveur a été interrompue. Veuillez vérifier votre connexion Internet et vous reconnecter via \"Connecter\".");
        /// <summary>
        /// Two sentences split by "\n". The first says the client-view access code was renewed, the
        /// second asks for a single reconnection.
        /// </summary>
        public static readonly Helpers.LanguageTxt permanentAccessExpired = new("El código de acceso permanente para la vista del cliente ha caducado y ha sido actualizado.\nPor lo tanto, es necesario volver a conectarse una vez con el dispositivo.",
                                                                                "The permanent access code for the client view has expired and has been updated.\nYou need to reconnect once with your device.",
                                                                                "Der Dauerzugangscode für die Kundenansicht ist abgelaufen und wurde aktualisiert.\nBitte verbinden Sie sich einmalig erneut mit Ihrem Endgerät.",
                                                                                "Il codice di accesso permanente per la vista cliente è scaduto ed è stato aggiornato.\nÈ necessario riconnettersi una volta con il dispositivo.",
                                                                                "Le code d’accès permanent pour la vue client a expiré et a été mis à jour.\nVeuillez vous reconnecter une fois avec votre appareil.");
    }
}
