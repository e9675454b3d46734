/*
 * Holds the splash-screen texts shown while smartALF starts: progress messages for the hardware
 * search, initialization and demo start, the buttons offered when no hardware is found, and that
 * question itself. Each field is a Helpers.LanguageTxt of five texts in Spanish, English, German,
 * Italian, French order. The short name Helpers resolves because this namespace lies inside
 * smartALF.
 */
namespace smartALF.SplashScreen_own
{
    public static class SplashScreenLanguage
    {
        /// <summary>
        /// Exit, repeat and demoMode are the three captions that fit the no-hardware question at
        /// the end of this class. That question names retrying the search or starting demo mode,
        /// with exit as the way out.
        /// </summary>
        public static readonly Helpers.LanguageTxt exit = new("salir", "Exit", "Beenden", "Esci", "Quitter");
        public static readonly Helpers.LanguageTxt repeat = new("reintentar", "Retry", "Erneut versuchen", "Riprova", "Réessayer");
        public static readonly Helpers.LanguageTxt demoMode = new("iniciar modo demo", "Start Demo Mode",
                                                                 "Demomodus starten", "Avvia modalità demo", "Démarrer le mode démo");
        public static readonly Helpers.LanguageTxt softwareStart = new("iniciando el software", "Starting software", "Software wird gestartet",
                                                                       "Avvio del software", "Démarrage du logiciel");
        public static readonly Helpers.LanguageTxt startingDemoMode = new("iniciando modo demo", "Starting Demo Mode",
                                                                          "Demomodus wird gestartet", "Avvio della modalità demo", "Démarrage du mode démo");
        /// <summary>
        /// Progress messages in start-up order: searching, hardware found with initialization
        /// started, then one of two finish messages. Several use "\n" to split a status line from
        /// the next action.
        /// </summary>
        public static readonly Helpers.LanguageTxt searching = new("buscando hardware de smartALF", "Searching for smartALF hardware",
                                                                   "smartALF Hardware wird gesucht", "Ricerca dell'hardware smartALF", "Recherche du matériel smartALF");
        public static readonly Helpers.LanguageTxt startInitialization = new("smartALF encontrado...\ninicialización iniciada", "smartALF found...\nInitialization started",
                                                                             "smartALF gefunden...\nInitialisierung gestartet", "smartALF trovato...\nInizio inizializzazione",
                                                                             "smartALF trouvé...\nInitialisation démarrée");
        /// <summary>
        /// The two finish variants differ only in their second line: one goes straight to starting
        /// smartALF, the other reports that the server is starting.
        /// </summary>
        public static readonly Helpers.LanguageTxt initializationFinishedwithoutServer = new("Inicialización finalizada...\nIniciando smartALF", "Initialization finished...\nStarting smartALF",
                                                                                             "Initialisierung beendet...\nsmartALF wird gestartet", "Inizializzazione completata...\nAvvio di smartALF",
                                                                                             "Initialisation terminée...\nDémarrage de smartALF");
        /// <summary>
        /// The field name is spelled staringsmartALF, and references must use that exact spelling.
        /// </summary>
        public static readonly Helpers.LanguageTxt staringsmartALF = new("Iniciando smartALF", "smartALF is starting", "smartALF wird gestartet", "Avvio di smartALF", "Démarrage de smartALF");
        public static readonly Helpers.LanguageTxt initializationFinishedwithServer = new("Inicialización finalizada...\nel servidor está iniciando", "Initialization finished...\nServer is starting",
                                                                                          "Initialisierung beendet...\nServer wird gestartet", "Inizializzazione completata...\nIl server è in fase di avvio",
                                                                                          "Initialisation terminée...\nLe serveur démarre");
        /// <summary>
        /// Uses "\r\n" to put the question on its own line beneath the statement that no hardware
        /// was found.
        /// </summary>
        public static readonly Helpers.LanguageTxt noHardwareFound = new("No se detectó hardware de smartALF.\r\n¿Desea reintentar la búsqueda o iniciar smartALF en modo demo sin hardware?",
                                                                         "No smartALF hardware detected.\r\nDo you want to retry the search or start smartALF in demo mode without hardware?",
                                                                         "Keine smartALF-Hardware gefunden.\r\nMöchten Sie die Suche erneut starten oder den smartALF - Demomodus ohne Hardware nutzen?",
                                                                         "Nessun hardware smartALF rilevato.\r\nVuoi riprovare la ricerca o avviare la modalità demo smartALF senza hardware?",
                                                                         "Aucun matériel smartALF détecté.\r\nVoulez-vous relancer la recherche ou démarrer smartALF en mode démo sans matériel ?");
    }
}
