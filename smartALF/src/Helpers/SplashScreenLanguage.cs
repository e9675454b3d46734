/*
 * Supplies the messages shown while the program starts. These cover searching for smartALF
 * hardware, initialising it, checking the revoloud license, and starting smartALF, revoloud or
 * demo mode. They also cover the choices offered when no hardware is found or the license check is
 * overdue. Each field is a static readonly LanguageTxt built from five translations in Spanish,
 * English, German, Italian, French order. Several texts span two lines through embedded \n or \r\n
 * escapes, so whatever shows them needs to display multi-line text.
 */
namespace smartALF.Helpers
{
    public static class SplashScreenLanguage
    {
        /// <summary>
        /// retry and repeat hold the same five texts as separate instances, so editing one does not
        /// change the other.
        /// </summary>
        public static readonly LanguageTxt retry = new LanguageTxt("reintentar", "Retry", "Erneut versuchen", "Riprova", "Réessayer");
        /// <summary>
        /// demoMode is worded as an imperative button text, while startingDemoMode below is worded
        /// as a progress message.
        /// </summary>
        public static readonly LanguageTxt demoMode = new LanguageTxt("iniciar modo demo", "Start Demo Mode", "Demomodus starten", "Avvia modalità demo", "Démarrer le mode démo");
        public static readonly LanguageTxt softwareStart = new LanguageTxt("iniciando el software", "Starting software", "Software wird gestartet", "Avvio del software", "Démarrage du logiciel");
        /// <summary>
        /// In every translation, the \n separates a heading line from an instruction line.
        /// </summary>
        public static readonly LanguageTxt programSelection = new LanguageTxt("Selección de programa\nSeleccione el programa que desea iniciar.", "Program Selection\nSelect the program to be started.", "Programmauswahl\nBitte wählen Sie das Programm aus, welches gestartet werden soll.", "Selezione del programma\nSelezionare il programma da avviare.", "Sélection du programme\nSélectionnez le programme à lancer.");
        public static readonly LanguageTxt startingDemoMode = new LanguageTxt("iniciando modo demo", "Starting Demo Mode", "Demomodus wird gestartet", "Avvio della modalità demo", "Démarrage du mode démo");
        public static readonly LanguageTxt searching = new LanguageTxt("buscando hardware de smartALF", "Searching for smartALF hardware", "smartALF Hardware wird gesucht", "Ricerca dell'hardware smartALF", "Recherche du matériel smartALF");
        /// <summary>
        /// startInitialization, initializationFinishedwithServer and
        /// initializationFinishedwithoutServer use \n to put a status on the first line and the
        /// next step on the second.
        /// </summary>
        public static readonly LanguageTxt startInitialization = new LanguageTxt("smartALF encontrado...\ninicialización iniciada", "smartALF found...\nInitialization started", "smartALF gefunden...\nInitialisierung gestartet", "smartALF trovato...\nInizio inizializzazione", "smartALF trouvé...\nInitialisation démarrée");
        public static readonly LanguageTxt initializationFinished = new LanguageTxt("Inicialización finalizada", "Initialization finished", "Initialisierung beendet", "Inizializzazione completata", "Initialisation terminée");
        /// <summary>
        /// startingsmartALF and startingRevoloud share one pattern and differ only in the product
        /// name.
        /// </summary>
        public static readonly LanguageTxt startingsmartALF = new LanguageTxt("Iniciando smartALF", "smartALF is starting", "smartALF wird gestartet", "Avvio di smartALF", "Démarrage de smartALF");
        public static readonly LanguageTxt startingRevoloud = new LanguageTxt("Iniciando revoloud", "revoloud is starting", "revoloud wird gestartet", "Avvio di revoloud", "Démarrage de revoloud");
        public static readonly LanguageTxt searchRevoloudLicense = new LanguageTxt("Consultando la licencia de revoloud", "Checking revoloud license", "revoloud-Lizenz wird abgefragt", "Verifica della licenza revoloud in corso", "Vérification de la licence revoloud en cours");
        public static readonly LanguageTxt initializationFinishedwithServer = new LanguageTxt("Inicialización finalizada...\nel servidor está iniciando", "Initialization finished...\nServer is starting", "Initialisierung beendet...\nServer wird gestartet", "Inizializzazione completata...\nIl server è in fase di avvio", "Initialisation terminée...\nLe serveur démarre");
        /// <summary>
        /// Uses \r\n instead of the bare \n of the other splash texts. The question offers the same
        /// two outcomes that the retry and demoMode texts label.
        /// </summary>
        public static readonly LanguageTxt noHardwareFound = new LanguageTxt("No se detectó hardware de smartALF.\r\n¿Desea reintentar la búsqueda o iniciar smartALF en modo demo sin hardware?",
            "No smartALF hardware detected.\r\nDo you want to retry the search or start smartALF in demo mode without hardware?",
            "Keine smartALF-Hardware gefunden.\r\nMöchten Sie die Suche erneut starten oder den smartALF - Demomodus ohne Hardware nutzen?",
            "Nessun hardware smartALF rilevato.\r\nVuoi riprovare la ricerca o avviare la modalità demo smartALF senza hardware?",
            "Aucun matériel smartALF détecté.\r\nVoulez-vous relancer la recherche ou démarrer smartALF en mode démo sans matériel ?");

        /// <summary>
        /// The 7 and 14 day limits are written into all five translations as plain text. Nothing in
        /// this class links them to a computed age of the last license check, so changing either
        /// limit means editing every translation of both license messages.
        /// </summary>
        public static readonly LanguageTxt revoloudLicenseCheckReminder = new LanguageTxt("La licencia de revoloud no se ha verificado en línea desde hace más de 7 días. revoloud se puede seguir utilizando.\nConecte el PC a Internet y reinicie smartALF. Sin verificación, revoloud se bloqueará 14 días después de la última comprobación correcta.",
            "The revoloud license has not been verified online for more than 7 days. revoloud can still be used.\nPlease connect the PC to the internet and restart smartALF. Without verification, revoloud will be disabled 14 days after the last successful check.",
            "Die revoloud-Lizenz wurde seit mehr als 7 Tagen nicht online überprüft. revoloud kann weiterhin verwendet werden.\nBitte verbinden Sie den PC mit dem Internet und starten Sie smartALF neu. Ohne Überprüfung wird revoloud 14 Tage nach der letzten erfolgreichen Prüfung gesperrt.",
            "La licenza revoloud non viene verificata online da oltre 7 giorni. revoloud può ancora essere utilizzato.\nCollegare il PC a Internet e riavviare smartALF. Senza verifica, revoloud verrà bloccato 14 giorni dopo l'ultimo controllo riuscito.",
            "La licence revoloud n'a pas été vérifiée en ligne depuis plus de 7 jours. revoloud peut toujours être utilisé.\nVeuillez connecter le PC à Internet et redémarrer smartALF. Sans vérification, revoloud sera bloqué 14 jours après la dernière vérification réussie.");

        /// <summary>
        /// Counterpart of revoloudLicenseCheckReminder for the 14-day limit. It states that
        /// revoloud is blocked and that connecting to the internet and restarting smartALF makes it
        /// usable again.
        /// </summary>
        public static readonly LanguageTxt revoloudLicenseCheckExpired = new LanguageTxt("La licencia de revoloud no se ha podido verificar en línea desde hace más de 14 días. Por ello, revoloud está bloqueado temporalmente.\nConecte el PC a Internet y reinicie smartALF para volver a utilizar revoloud.",
            "The revoloud license could not be verified online for more than 14 days. revoloud is therefore temporarily disabled.\nPlease connect the PC to the internet and restart smartALF to use revoloud again.",
            "Die revoloud-Lizenz konnte seit mehr als 14 Tagen nicht online überprüft werden. revoloud ist deshalb vorübergehend gesperrt.\nBitte verbinden Sie den PC mit dem Internet und starten Sie smartALF neu, um revoloud wieder zu verwenden.",
            "Da oltre 14 giorni non è stato possibile verificare online la licenza revoloud. revoloud è quindi temporaneamente bloccato.\nCollegare il PC a Internet e riavviare smartALF per utilizzare nuovamente revoloud.",
            "La licence revoloud n'a pas pu être vérifiée en ligne depuis plus de 14 jours. revoloud est donc temporairement bloqué.\nVeuillez connecter le PC à Internet et redémarrer smartALF pour utiliser à nouveau revoloud.");
        // Texts that only the copy in SplashScreen_own/SplashScreenLanguage.cs had (that copy is kept out of the build).
        public static readonly LanguageTxt exit = new LanguageTxt("salir", "Exit", "Beenden", "Esci", "Quitter");
        /// <summary>
        /// Same five texts as retry, held in its own instance.
        /// </summary>
        public static readonly LanguageTxt repeat = new LanguageTxt("reintentar", "Retry", "Erneut versuchen", "Riprova", "Réessayer");
        /// <summary>
        /// Counterpart of initializationFinishedwithServer; its second line announces smartALF
        /// starting instead of the server.
        /// </summary>
        public static readonly LanguageTxt initializationFinishedwithoutServer = new LanguageTxt("Inicialización finalizada...\nIniciando smartALF", "Initialization finished...\nStarting smartALF", "Initialisierung beendet...\nsmartALF wird gestartet", "Inizializzazione completata...\nAvvio di smartALF", "Initialisation terminée...\nDémarrage de smartALF");
        /// <summary>
        /// Same five texts as startingsmartALF in a separate instance, under a name kept as it
        /// stands.
        /// </summary>
        public static readonly LanguageTxt staringsmartALF = new LanguageTxt("Iniciando smartALF", "smartALF is starting", "smartALF wird gestartet", "Avvio di smartALF", "Démarrage de smartALF");
    }
}
