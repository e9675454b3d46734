/*
 * Holds the program's fixed user-interface texts as static LanguageTxt fields, grouped into one
 * static class per screen or dialog: settings pages, the access-code window, the info window,
 * message boxes, menus and the updater. Every field is built from five strings that, going by
 * their content, come in the order Spanish, English, German, Italian, French, and any new entry
 * has to keep that order. Several entries are composite-format templates whose {0} and {1} slots
 * the caller fills, so the caller's argument order must match each template. The classes have no
 * methods, and each class's fields are created by its static initializers, in declaration order,
 * no later than the first use of one of its fields.
 */
using System.Linq;

namespace smartALF.Helpers
{
    /// <summary>
    /// Texts for the settings page of the feature this class is named after. None of its three
    /// fields is readonly, so an assignment anywhere in the program would replace the text for
    /// every later reader.
    /// </summary>
    public static class RevoloudSettingLanguage
    {
        /// <summary>
        /// The feature name appears unchanged inside all five strings, so a rename has to be made
        /// in each language separately.
        /// </summary>
        public static LanguageTxt explanation = new LanguageTxt(
            "En la configuración de revoloud puede ajustar todos los parámetros relacionados con revoloud.",
            "In the revoloud settings, you can configure all settings related to revoloud.",
            "In den revoloud-Einstellungen können Sie alle Einstellungen bezüglich revoloud vornehmen.",
            "Nelle impostazioni di revoloud è possibile configurare tutte le opzioni relative a revoloud.",
            "Dans les paramètres revoloud, vous pouvez effectuer tous les réglages relatifs à revoloud.");
        /// <summary>
        /// Only the caption of the option. Whether symbols are drawn depends on the setting this
        /// text labels, not on the text itself.
        /// </summary>
        public static LanguageTxt useSymbols = new LanguageTxt(
            "Mostrar también los símbolos en la carta de colores.",
            "Additionally display the symbols in the color chart.",
            "Zusätzlich die Symbole in der Farbkarte anzeigen.",
            "Visualizzare anche i simboli nella cartella colori.",
            "Afficher également les symboles dans le nuancier.");
        /// <summary>
        /// Written as a question in every language. The French string keeps a space before the
        /// question mark, so edits should keep the spacing each language already uses.
        /// </summary>
        public static LanguageTxt useIntegratedScale = new LanguageTxt(
            "¿Mostrar siempre la escala de respuestas en la ventana principal?",
            "Always display the response scale in the main window?",
            "Immer die Antwortskala im Hauptfenster anzeigen?",
            "Mostrare sempre la scala delle risposte nella finestra principale?",
            "Toujours afficher l'échelle de réponses dans la fenêtre principale ?");
    }


    /// <summary>
    /// Texts for the server settings page. That page covers the customer view in the browser,
    /// automatic start, and the lifetime and regeneration of the permanent access code. explanation
    /// and automaticStart are not readonly and can be reassigned at run time; every field from
    /// permanentAccessValidity on is readonly.
    /// </summary>
    public static class ServerSettingLanguage
    {
        public static LanguageTxt explanation = new LanguageTxt(
            "En la configuración del servidor puede ajustar la vista del cliente en el navegador.",
            "In the server settings, you can configure the customer view in the browser.",
            "In den Servereinstellungen können Sie Einstellungen für die Kundenansicht im Browser vornehmen.",
            "Nelle impostazioni del server è possibile configurare la vista cliente nel browser.",
            "Dans les paramètres du serveur, vous pouvez configurer la vue client dans le navigateur.");
        /// <summary>
        /// A yes/no question about starting the server together with the program. It is only the
        /// wording, and it has no bearing on whether the server actually starts.
        /// </summary>
        public static LanguageTxt automaticStart = new LanguageTxt(
            "¿Debe iniciarse el servidor automáticamente al iniciar el software?",
            "Should the server start automatically when the software starts?",
            "Soll der Server beim Start der Software automatisch gestartet werden?",
            "Il server deve avviarsi automaticamente all’avvio del software?",
            "Le serveur doit-il démarrer automatiquement au lancement du logiciel?");
        /// <summary>
        /// A label that ends in a colon in every language, so the chosen period (oneDay, oneWeek or
        /// oneMonth below) reads as its value. The French string puts a space before the colon.
        /// </summary>
        public static readonly LanguageTxt permanentAccessValidity = new LanguageTxt(
            "Periodo de validez del acceso permanente:",
            "Validity period of the permanent access:",
            "Gültigkeitszeitraum des Dauerzugangs:",
            "Periodo di validità dell’accesso permanente:",
            "Période de validité de l’accès permanent :");
        /// <summary>
        /// The text of this button is quoted inside warningUnlimitedAccess in every language, for
        /// example "Regenerate" in English and „Neu generieren“ in German. Changing a string here
        /// therefore means changing the matching quote there as well, or the warning will name a
        /// button that no longer exists.
        /// </summary>
        public static readonly LanguageTxt regenerateButton = new LanguageTxt(
            "Regenerar",
            "Regenerate",
            "Neu generieren",
            "Rigenera",
            "Régénérer");
        /// <summary>
        /// The label placed next to regenerateButton. regeneratePermanentAccessCodeInfo below holds
        /// the longer explanation of what regeneration does.
        /// </summary>
        public static readonly LanguageTxt regeneratePermanentAccessLabel = new LanguageTxt(
            "Regeneración del código de acceso permanente:",
            "Regeneration of the permanent access code:",
            "Neugenerierung des Dauerzugangscodes:",
            "Rigenerazione del codice di accesso permanente:",
            "Régénération du code d’accès permanent :");
        /// <summary>
        /// Each of the five strings contains exactly one blank line, made of two \n characters. It
        /// splits the text into an action paragraph and a usage note. The note states that an
        /// expired code is replaced when the server starts; that statement lives only in this text.
        /// </summary>
        public static readonly LanguageTxt regeneratePermanentAccessCodeInfo = new LanguageTxt(
            "Si ha proporcionado el código de acceso permanente a clientes, puede generar uno nuevo aquí. El código de acceso permanente actual se invalidará automáticamente.\n\nUtilice esta función solo si el código ha sido realmente compartido. Si el código de acceso permanente expira normalmente, se generará automáticamente uno nuevo al iniciar el servidor.",
            "If you have shared the permanent access code with customers, you can generate a new one here. The current permanent access code will be automatically invalidated.\n\nOnly use this function if the code has actually been shared. If the permanent access code expires normally, a new one will be generated automatically when the server starts.",
            "Falls Sie den Dauerzugangscode an Kunden weitergegeben haben, können Sie hier einen neuen generieren. Der bisherige Dauerzugangscode wird dabei automatisch ungültig.\n\nBitte nutzen Sie diese Funktion nur, wenn der Code tatsächlich weitergegeben wurde. Läuft der Dauerzugangscode regulär ab, wird beim Start des Servers automatisch ein neuer Code erstellt.",
            "Se il codice di accesso permanente è stato fornito ai clienti, è possibile generarne uno nuovo qui. L’attuale codice di accesso permanente verrà automaticamente invalidato.\n\nUtilizzare questa funzione solo se il codice è stato effettivamente condiviso. Se il codice di accesso permanente scade normalmente, ne verrà generato automaticamente uno nuovo all’avvio del server.",
            "Si vous avez communiqué le code d’accès permanent à des clients, vous pouvez en générer un nouveau ici. Le code d’accès permanent actuel sera automatiquement invalidé.\n\nUtilisez cette fonction uniquement si le code a réellement été partagé. Si le code d’accès permanent expire normalement, un nouveau sera généré automatiquement au démarrage du serveur.");
        /// <summary>
        /// A confirmation question in three paragraphs separated by \n\n, ending in a yes/no
        /// question. Each language uses its own quotation marks around the button name: « » in
        /// Spanish, Italian and French, „ “ in German, and \" in English. The English marks need
        /// the backslash escapes to stay inside the C# literal. The quoted name must match
        /// regenerateButton in the same language.
        /// </summary>
        public static readonly LanguageTxt warningUnlimitedAccess = new LanguageTxt(
            "Atención: Esta URL nunca caduca automáticamente y sigue siendo válida hasta que se invalida manualmente mediante «Regenerar».\n\nRiesgo de seguridad: Si comparte el enlace, cualquier persona que tenga acceso a él tendrá acceso permanente. No hay una fecha de caducidad que proteja contra una divulgación accidental.\n\n¿Está seguro de que desea crear un acceso con validez ilimitada?",
            "Warning: This URL never expires automatically and remains valid until it is manually invalidated via \"Regenerate\".\n\nSecurity risk: If you share the link, anyone with access to it will have permanent access. There is no expiration date to protect against accidental sharing.\n\nAre you sure you want to create access with unlimited validity?",
            "Achtung: Diese URL läuft niemals automatisch ab und bleibt gültig, bis sie manuell über „Neu generieren“ ungültig gemacht wird.\n\nSicherheitsrisiko: Bei Weitergabe erhält jede Person mit Zugriff auf den Link dauerhaft Zugang. Ein Ablaufdatum als Schutz vor einer unbeabsichtigten Weitergabe gibt es nicht.\n\nMöchten Sie wirklich einen unbegrenzt gültigen Zugang erstellen?",
            "Attenzione: Questo URL non scade mai automaticamente e rimane valido finché non viene invalidato manualmente tramite «Rigenera».\n\nRischio per la sicurezza: Se condivide il link, chiunque vi abbia accesso avrà accesso permanente. Non esiste una data di scadenza che protegga da una condivisione accidentale.\n\nÈ sicuro di voler creare un accesso con validità illimitata?",
            "Attention : Cette URL n’expire jamais automatiquement et reste valide jusqu’à ce qu’elle soit invalidée manuellement via « Régénérer ».\n\nRisque de sécurité : Si vous partagez le lien, toute personne y ayant accès disposera d’un accès permanent. Il n’y a pas de date d’expiration pour protéger contre un partage accidentel.\n\nVoulez-vous vraiment créer un accès à validité illimitée ?");
        // Texts that only the copy in CustomUserControl/SettingsPages/ServerSettingLanguage.cs had (that copy is kept out of the build).
        public static readonly LanguageTxt oneDay = new LanguageTxt("1 día", "1 day", "1 Tag", "1 giorno", "1 jour");
        /// <summary>
        /// oneDay, oneWeek and oneMonth are standalone period captions with a numeral, such as "1
        /// week". DoNotSHowAgainLanguage declares fields with the same three names but words them
        /// to follow "Reminder in:", so the two sets are not interchangeable.
        /// </summary>
        public static readonly LanguageTxt oneWeek = new LanguageTxt("1 semana", "1 week", "1 Woche", "1 settimana", "1 semaine");
        /// <summary>
        /// The unlimited case has no period caption here. Its wording is held in
        /// warningUnlimitedAccess and in the unlimited texts of QRCodeWindowLanguage.
        /// </summary>
        public static readonly LanguageTxt oneMonth = new LanguageTxt("1 mes", "1 month", "1 Monat", "1 mese", "1 mois");
    }

    /// <summary>
    /// Captions for the settings window: section names, the reset and save buttons, and the
    /// messages shown around saving and resetting. All fields are readonly, so each caption is
    /// fixed once the class has been initialized.
    /// </summary>
    public static class SettingsWindowLanguage
    {
        /// <summary>
        /// CustomMenuLanguage also has a reportSettings field with slightly different wording. The
        /// two are separate instances, so editing one leaves the other as it is.
        /// </summary>
        public static readonly LanguageTxt reportSettings = new LanguageTxt(
            "configuración de informes",
            "Report settings",
            "Berichteinstellungen",
            "Impostazioni dei rapporti",
            "Paramètres des rapports");

        public static readonly LanguageTxt programStart = new LanguageTxt(
            "inicio del programa",
            "Program start",
            "Programmstart",
            "Avvio del programma",
            "Démarrage du programme");

        /// <summary>
        /// CustomMenuLanguage.logo covers a similar caption but uses "select"-style wording in
        /// German, Italian and French. Check which class a screen reads from before changing either
        /// one.
        /// </summary>
        public static readonly LanguageTxt companyLogo = new LanguageTxt(
            "logotipo de la empresa",
            "Company logo",
            "Firmenlogo",
            "Logo aziendale",
            "Logo de l’entreprise");

        /// <summary>
        /// Counterpart of CustomMenuOverlayLanguage.backButtonText, whose English text is "Normal
        /// mode".
        /// </summary>
        public static readonly LanguageTxt expertMode = new LanguageTxt(
            "modo experto",
            "Expert mode",
            "Expertenmodus",
            "Modalità esperto",
            "Mode expert");

        /// <summary>
        /// This caption is also the second step of the menu path spelled out in
        /// QRCodeWindowLanguage.explainPermanentAccess, so a rename should be mirrored there in
        /// each language.
        /// </summary>
        public static readonly LanguageTxt serverSettings = new LanguageTxt(
            "configuración del servidor",
            "Server settings",
            "Servereinstellungen",
            "Impostazioni del server",
            "Paramètres du serveur");

        public static readonly LanguageTxt generalSoundSettings = new LanguageTxt(
            "configuración general de sonido",
            "General sound settings",
            "Allgemeine Soundeinstellungen",
            "Impostazioni generali del suono",
            "Paramètres généraux du son");

        /// <summary>
        /// Names the same feature as RevoloudSettingLanguage. The English string keeps the
        /// lowercase spelling even at the start of the caption.
        /// </summary>
        public static readonly LanguageTxt revoloudSettings = new LanguageTxt(
            "configuración de revoloud",
            "revoloud settings",
            "revoloud-Einstellungen",
            "Impostazioni di revoloud",
            "Paramètres revoloud");

        /// <summary>
        /// Button caption for resetting. Its result message is resetAllSettingsSuccessfully below,
        /// which says the reset values were also saved, not just restored.
        /// </summary>
        public static readonly LanguageTxt resetToDefaultSettings = new LanguageTxt(
            "Restablecer valores",
            "Reset to default settings",
            "Auf Standardeinstellungen zurücksetzen",
            "Ripristina le impostazioni predefinite",
            "Réinitialiser les paramètres par défaut");

        /// <summary>
        /// Button caption for saving. Its result message is saveAllSettingsSuccessfully below.
        /// </summary>
        public static readonly LanguageTxt saveAllSettings = new LanguageTxt(
            "Guardar toda la configuración",
            "Save all settings",
            "Alle Einstellungen speichern",
            "Salvare tutte le impostazioni",
            "Enregistrer tous les paramètres");

        /// <summary>
        /// A question shown after the language choice has changed. It says a restart is needed to
        /// apply the change. MessageBoxLanguage.saveAndRestart and saveWithoutLanguage hold
        /// captions that match the two ways forward it implies.
        /// </summary>
        public static readonly LanguageTxt languageChangeRestart = new LanguageTxt(
            "El idioma ha sido cambiado. Para aplicar los cambios, smartALF necesita reiniciarse. ¿Desea continuar?",
            "The language has been changed. smartALF needs to restart to apply the changes. Do you want to continue?",
            "Die Sprache wurde geändert. Damit die Änderungen wirksam werden, muss smartALF neu gestartet werden. Möchten Sie fortfahren?",
            "La lingua è stata modificata. Per applicare le modifiche, smartALF deve essere riavviato. Vuoi continuare?",
            "La langue a été modifiée. Pour appliquer les changements, smartALF doit redémarrer. Voulez-vous continuer ?");

        public static readonly LanguageTxt saveAllSettingsSuccessfully = new LanguageTxt(
            "Toda la configuración se ha guardado correctamente.",
            "All settings have been saved successfully.",
            "Alle Einstellungen wurden erfolgreich gespeichert.",
            "Tutte le impostazioni sono state salvate correttamente.",
            "Tous les paramètres ont été enregistrés avec succès.");

        public static readonly LanguageTxt resetAllSettingsSuccessfully = new LanguageTxt(
            "Toda la configuración se ha restablecido y guardado correctamente.",
            "All settings have been reset and saved successfully.",
            "Alle Einstellungen wurden erfolgreich zurückgesetzt und gespeichert.",
            "Tutte le impostazioni sono state ripristinate e salvate correttamente.",
            "Tous les paramètres ont été réinitialisés et enregistrés avec succès.");

        /// <summary>
        /// A single \n splits the statement from the question, giving two lines.
        /// MessageBoxLanguage.discardChanges reads as the negative answer to it.
        /// </summary>
        public static readonly LanguageTxt changesNotSaved = new LanguageTxt(
            "Hay cambios en la configuración que aún no se han guardado.\n¿Desea guardar los cambios?",
            "There are unsaved changes to the settings.\nWould you like to save the changes?",
            "Es gibt noch nicht gespeicherte Änderungen an den Einstellungen.\nMöchten Sie die Änderungen speichern?",
            "Ci sono modifiche alle impostazioni che non sono ancora state salvate.\nDesidera salvare le modifiche?",
            "Certaines modifications des paramètres n’ont pas encore été enregistrées.\nSouhaitez-vous enregistrer les modifications ?");
        // Texts that only the copy in CustomUserControl/SettingsWindowLanguage.cs had (that copy is kept out of the build).
        public static readonly LanguageTxt language = new LanguageTxt("Idioma", "Language", "Sprache", "Lingua", "Langue");
        /// <summary>
        /// CustomMenuLanguage has its own setAnchorTitle that differs only in the German
        /// capitalization. They are independent instances, and editing one does not change the
        /// other.
        /// </summary>
        public static readonly LanguageTxt setAnchorTitle = new LanguageTxt("cambio de frecuencias de anclaje", "changing anchor frequencies", "Ankerfrequenzen ändern", "Modifica delle frequenze di ancoraggio", "Modifier les fréquences d'ancrage");
    }

    /// <summary>
    /// Texts for the window that shows the access link and code: the link and disconnect buttons,
    /// the server start notice, and the status lines for the two access kinds. The permanent status
    /// comes in four variants (limited or unlimited validity, each with or without a known creation
    /// date). Each variant expects a different set of format arguments, so the caller must pick the
    /// template and the argument list together.
    /// </summary>
    public static class QRCodeWindowLanguage
    {
        public static readonly LanguageTxt openLink = new LanguageTxt(
            "abrir el enlace",
            "Open Link",
            "Link öffnen",
            "Aprire il link",
            "Ouvrir le lien");

        public static readonly LanguageTxt disconnect = new LanguageTxt(
            "Desconectar",
            "Disconnect",
            "Verbindung trennen",
            "Disconnettere",
            "Déconnecter");

        /// <summary>
        /// The trailing "..." is part of the text in every language and is not added by the caller.
        /// </summary>
        public static readonly LanguageTxt serverStarting = new LanguageTxt(
            "el servidor está iniciando...",
            "Server is starting...",
            "Server wird gestartet...",
            "Il server è in fase di avvio...",
            "Le serveur démarre...");

        /// <summary>
        /// The first of two lines for guest access: it limits the code to the current session.
        /// explainGuestAccess below says what ends that session.
        /// </summary>
        public static readonly LanguageTxt warningGuestAccess = new LanguageTxt(
            "Este código de acceso solo es válido para esta sesión.",
            "This access code is only valid for this session.",
            "Dieser Zugangscode ist nur für diese Sitzung gültig.",
            "Questo codice di accesso è valido solo per questa sessione.",
            "Ce code d’accès n’est valable que pour cette session.");

        /// <summary>
        /// The second line for guest access. It names a restart as the event that invalidates the
        /// code, and holds no format items.
        /// </summary>
        public static readonly LanguageTxt explainGuestAccess = new LanguageTxt(
            "El código de acceso dejará de ser válido al reiniciar.",
            "The access code becomes invalid after a restart.",
            "Bei einem Neustart wird der Zugangscode ungültig.",
            "Il codice di accesso non sarà più valido dopo un riavvio.",
            "Le code d’accès ne sera plus valide après un redémarrage.");

        /// <summary>
        /// A composite-format template. {0} takes the remaining number of days and {1} takes the
        /// creation date, already turned into text, for example with dateFormat below. Under
        /// string.Format, passing one argument instead of two throws FormatException. A count of 1
        /// still reads "1 days", because the plural is fixed in the text.
        /// </summary>
        public static readonly LanguageTxt warningPermanentAccess = new LanguageTxt(
            "Este código de acceso es válido todavía durante {0} días. Creado por última vez el {1}.",
            "This access code is still valid for {0} days. Last created on {1}.",
            "Dieser Zugangscode ist noch {0} Tage gültig. Zuletzt erstellt am {1}.",
            "Questo codice di accesso è ancora valido per {0} giorni. Ultima creazione il {1}.",
            "Ce code d’accès est encore valable pendant {0} jours. Dernière création le {1}.");

        /// <summary>
        /// Keeps the day slot {0} of warningPermanentAccess but has no date slot, for when no
        /// creation date is known. string.Format ignores extra arguments, so passing the same
        /// (days, date) list as for the dated variant still prints only the days.
        /// </summary>
        public static readonly LanguageTxt warningPermanentAccessNoDate = new LanguageTxt(
            "Este código de acceso es válido todavía durante {0} días. Fecha de creación desconocida.",
            "This access code is still valid for {0} days. Creation date unknown.",
            "Dieser Zugangscode ist noch {0} Tage gültig. Erstellungsdatum unbekannt.",
            "Questo codice di accesso è ancora valido per {0} giorni. Data di creazione sconosciuta.",
            "Ce code d’accès est encore valable pendant {0} jours. Date de création inconnue.");

        /// <summary>
        /// Spells out the path Settings → Server Settings in words that mirror
        /// CustomMenuLanguage.settings and SettingsWindowLanguage.serverSettings. The arrow is a
        /// literal character in each string, not a format item.
        /// </summary>
        public static readonly LanguageTxt explainPermanentAccess = new LanguageTxt(
            "No lo comparta con terceros. Si lo comparte accidentalmente, puede generar un nuevo código de acceso en Configuración → Configuración del servidor.",
            "Do not share it with third parties. If you accidentally share it, you can generate a new access code under Settings → Server Settings.",
            "Geben Sie ihn nicht an Dritte weiter. Bei versehentlicher Weitergabe können Sie unter Einstellungen → Servereinstellungen einen neuen Zugangscode generieren.",
            "Non condividerlo con terzi. In caso di condivisione accidentale, è possibile generare un nuovo codice di accesso in Impostazioni → Impostazioni del server.",
            "Ne le transmettez pas à des tiers. En cas de transmission accidentelle, vous pouvez générer un nouveau code d’accès dans Paramètres → Paramètres du serveur.");

        /// <summary>
        /// Here {0} is the creation date, not a day count: the unlimited variant drops the day slot
        /// and moves the date to the first position. A caller switching between this template and
        /// warningPermanentAccess must change the argument order too. Passing days first would
        /// print the number where the date belongs.
        /// </summary>
        public static readonly LanguageTxt warningPermanentAccessUnlimited = new LanguageTxt(
            "Este código de acceso es válido indefinidamente. Creado por última vez el {0}.",
            "This access code is valid indefinitely. Last created on {0}.",
            "Dieser Zugangscode ist unbegrenzt gültig. Zuletzt erstellt am {0}.",
            "Questo codice di accesso è valido a tempo indeterminato. Ultima creazione il {0}.",
            "Ce code d’accès est valable indéfiniment. Dernière création le {0}.");

        /// <summary>
        /// Has no format items at all, so it can be shown as it is. Running it through
        /// string.Format with arguments leaves it unchanged.
        /// </summary>
        public static readonly LanguageTxt warningPermanentAccessUnlimitedNoDate = new LanguageTxt(
            "Este código de acceso es válido indefinidamente. Fecha de creación desconocida.",
            "This access code is valid indefinitely. Creation date unknown.",
            "Dieser Zugangscode ist unbegrenzt gültig. Erstellungsdatum unbekannt.",
            "Questo codice di accesso è valido a tempo indeterminato. Data di creazione sconosciuta.",
            "Ce code d’accès est valable indéfiniment. Date de création inconnue.");

        /// <summary>
        /// Not display text but a .NET custom date format, one per language. dd and MM give a
        /// two-digit day and month and yyyy a four-digit year. '/' is not a literal slash but the
        /// date separator of the culture used for formatting, so the four slash entries print that
        /// culture's separator. Only the German entry uses literal dots. Every entry puts the day
        /// first, English included.
        /// </summary>
        public static readonly LanguageTxt dateFormat = new LanguageTxt(
            "dd/MM/yyyy",
            "dd/MM/yyyy",
            "dd.MM.yyyy",
            "dd/MM/yyyy",
            "dd/MM/yyyy");

        /// <summary>
        /// Caption for the permanent access kind, whose status lines are the warningPermanentAccess
        /// templates above.
        /// </summary>
        public static readonly LanguageTxt permanentAccess = new LanguageTxt(
            "Acceso permanente",
            "Permanent access",
            "Dauerzugang",
            "Accesso permanente",
            "Accès permanent");

        /// <summary>
        /// The English word is "Guest access", while the Spanish, Italian and French words mean
        /// temporary access. Both refer to the session-bound code described by warningGuestAccess.
        /// </summary>
        public static readonly LanguageTxt guestAccess = new LanguageTxt(
            "Acceso temporal",
            "Guest access",
            "Gastzugang",
            "Accesso temporaneo",
            "Accès temporaire");
        // Texts that only the copy in CustomUserControl/QRCodeWindowLanguage.cs had (that copy is kept out of the build).
        public static readonly LanguageTxt sameNetworkText = new LanguageTxt("El dispositivo debe estar en la misma red que el dispositivo en el que se ejecuta smartALF.", "The device must be on the same network as the device running smartALF.", "Das Endgerät muss sich im gleichen Netzwerk befinden wie das Gerät, auf dem smartALF läuft.", "Il dispositivo deve trovarsi sulla stessa rete del dispositivo su cui è in esecuzione smartALF.", "L’appareil doit être sur le même réseau que l’appareil exécutant smartALF.");
        /// <summary>
        /// A heading meant to sit before sameNetworkText, which says the viewing device must be on
        /// the same network. The colon is part of each string.
        /// </summary>
        public static readonly LanguageTxt sameNetworkNotice = new LanguageTxt("Aviso:", "Notice:", "Hinweis:", "Avviso:", "Remarque:");
    }

    /// <summary>
    /// Labels for the info window. Each of the four labels ends in its own colon, so a value can
    /// follow it directly. CustomMenuLanguage.infoText bundles the same four items into one
    /// template, separately from these labels.
    /// </summary>
    public static class infoWindowLanguage
    {
        public static readonly LanguageTxt version = new LanguageTxt(
            "versión:",
            "version:",
            "Version:",
            "versione:",
            "version:");

        /// <summary>
        /// English and Spanish use the same word here. All five slots must still be filled, because
        /// every LanguageTxt in this file is built from five strings.
        /// </summary>
        public static readonly LanguageTxt hardware = new LanguageTxt(
            "hardware:",
            "hardware:",
            "Hardware:",
            "hardware:",
            "matériel:");

        /// <summary>
        /// The left and right earphone labels are separate fields, so each side's value can be
        /// placed after its own label.
        /// </summary>
        public static readonly LanguageTxt headphoneLeft = new LanguageTxt(
            "auricular izquierdo:",
            "left earphone:",
            "Linker Kopfhörer:",
            "cuffia sinistra:",
            "écouteur gauche:");

        public static readonly LanguageTxt headphoneRight = new LanguageTxt(
            "auricular derecho:",
            "right earphone:",
            "Rechter Kopfhörer:",
            "cuffia destra:",
            "écouteur droit:");

        /// <summary>
        /// The fallback shown in place of a hardware name. It has no colon, because it is a value
        /// rather than a label.
        /// </summary>
        public static readonly LanguageTxt noHardware = new LanguageTxt(
            "ningún hardware conectado",
            "No hardware connected",
            "Keine Hardware verbunden",
            "Nessun hardware collegato",
            "Aucun matériel connecté");
        // Texts that only the copy in InfoWindowLanguage.cs had (that copy is kept out of the build).
        public static readonly LanguageTxt info = new LanguageTxt("información", "info", "Info", "informazioni", "infos");
    }

    public static class HearingAidLanguage
    {
        /// <summary>
        /// Caption for the standard third-octave band set; the German Terz-Bänder is the same term.
        /// </summary>
        public static readonly LanguageTxt thirdBand = new LanguageTxt(
            "bandas de tercio de octava estándar",
            "Standard Third Octave Bands",
            "Standard-Terz-Bänder",
            "Bande standard di terzi d'ottava",
            "Bandes de tiers d'octave standard");

        /// <summary>
        /// A template with one slot, {0}, which the caller fills with whatever tells the audiobooks
        /// apart. For example, 2 gives "Audiobook 2" in English and "Hörbuch 2" in German.
        /// </summary>
        public static readonly LanguageTxt audiobook = new LanguageTxt(
            "audiolibro {0}",
            "Audiobook {0}",
            "Hörbuch {0}",
            "Audiolibro {0}",
            "Livre audio {0}");
    }

    /// <summary>
    /// Captions for message-box buttons. The first three answer the unsaved-settings and
    /// language-change questions. Cancel, Yes, No and DoNotShowAgain are general-purpose captions.
    /// All fields are readonly.
    /// </summary>
    public static class MessageBoxLanguage
    {
        /// <summary>
        /// CustomMenuLanguage.saveAndRestart is a separate instance with different capitalization,
        /// so the two can drift apart when only one is edited.
        /// </summary>
        public static readonly LanguageTxt saveAndRestart = new LanguageTxt(
            "Guardar y reiniciar",
            "Save & restart",
            "Speichern & neu starten",
            "Salva e riavvia", 
            "Enregistrer et redémarrer");

        /// <summary>
        /// Each string contains a \n that puts the parenthesized note on its own line. The caption
        /// therefore takes two lines wherever the line break is honored.
        /// </summary>
        public static readonly LanguageTxt saveWithoutLanguage = new LanguageTxt(
            "Guardar todo excepto el idioma\n(sin reinicio necesario)",
            "Save all except language\n(no restart required)",
            "Alles außer der Sprache speichern\n(kein Neustart erforderlich)",
            "Salvare tutto tranne la lingua\n(riavvio non necessario)",
            "Tout enregistrer sauf la langue\n(redémarrage non nécessaire)");

        /// <summary>
        /// The negative answer: keep the current settings and do not write the changes.
        /// </summary>
        public static readonly LanguageTxt discardChanges = new LanguageTxt(
            "No guardar",
            "Don't save",
            "Nicht speichern",
            "Non salvare",
            "Ne pas enregistrer");
        // Texts that only the copy in CustomUiControls/MessageBoxLanguage.cs had (that copy is kept out of the build).
        public static readonly LanguageTxt Cancel = new LanguageTxt("cancelar", "Cancel", "Abbrechen", "Annulla", "Annuler");
        public static readonly LanguageTxt Yes = new LanguageTxt("sí", "Yes", "Ja", "Sì", "Oui");
        /// <summary>
        /// Italian and French use the same word as English here. All five slots are still filled.
        /// </summary>
        public static readonly LanguageTxt No = new LanguageTxt("no", "No", "Nein", "No", "No");
        public static readonly LanguageTxt DoNotShowAgain = new LanguageTxt("no mostrar de nuevo", "Do not show again.", "Nicht mehr anzeigen.", "Non mostrare più.", "Ne plus montrer.");
    }    

    /// <summary>
    /// Texts for choosing when a hidden message comes back. remind ends in a colon, and the period
    /// fields are worded to complete it as a phrase, for example "Reminder in: one week". That is
    /// why German uses dative forms here ("einem Tag", "einer Woche").
    /// </summary>
    public static class DoNotSHowAgainLanguage
    {
        public static readonly LanguageTxt remind = new LanguageTxt(
            "Recordatorio en:",
            "Reminder in:",
            "Erinnerung in:",
            "Promemoria tra:",
            "Rappel dans :");
        // Texts that only the copy in CustomUiControls/MessageBoxLanguage.cs had (that copy is kept out of the build).
        public static readonly LanguageTxt oneDay = new LanguageTxt("un día", "one day", "einem Tag", "un giorno", "un jour");
        /// <summary>
        /// These names match ServerSettingLanguage.oneDay, oneWeek and oneMonth, but the wording
        /// differs. Both classes are in the same namespace, so always qualify the field with its
        /// class name.
        /// </summary>
        public static readonly LanguageTxt oneWeek = new LanguageTxt("una semana", "one week", "einer Woche", "una settimana", "une semaine");
        public static readonly LanguageTxt oneMonth = new LanguageTxt("un mes", "one month", "einem Monat", "un mese", "un mois");
    }

    /// <summary>
    /// Holds a single text, the back button caption "Normal mode" in English.
    /// </summary>
    public static class CustomMenuOverlayLanguage
    {
        public static readonly LanguageTxt backButtonText = new LanguageTxt(
            "modo normal",
            "Normal mode",
            "Normalmodus",
            "Modalità normale",
            "Mode normal");
    }

    /// <summary>
    /// The largest group: menu entries, language names, link captions, save and info messages,
    /// anchor-frequency dialogs and the requirement texts for the separately licensed feature.
    /// Fields up to customerLanguage and from revoloudRequirementsIntro through
    /// revoloudLicenseRequest are not readonly; the rest are.
    /// </summary>
    public static class CustomMenuLanguage
    {
        public static LanguageTxt settings = new LanguageTxt(
            "configuración",
            "Settings",
            "Einstellungen",
            "Impostazioni",
            "Paramètres");
        public static LanguageTxt help = new LanguageTxt(
            "ayuda",
            "Help",
            "Hilfe",
            "Aiuto",
            "Aide");
        public static LanguageTxt feedback = new LanguageTxt(
            "Informar comentarios",
            "Report feedback",
            "Feedback melden",
            "Segnala feedback",
            "Signaler des commentaires");
        /// <summary>
        /// The tooltip wording ("Send") for the same action that newHearing below captions as
        /// "Report".
        /// </summary>
        public static LanguageTxt newHearingAidToolTip = new LanguageTxt(
            "enviar nuevo audífono",
            "Send new hearing aid",
            "Neues Hörgerät übermitteln",
            "Trasmettere un nuovo apparecchio acustico",
            "Transmettre un nouvel appareil auditif");
        /// <summary>
        /// Shown when the default mail program cannot be opened. Each string ends with the same
        /// fallback contact address on its own line after \n, so changing the address means editing
        /// all five strings.
        /// </summary>
        public static LanguageTxt mailProgramNotOpened = new LanguageTxt(
            "No se pudo abrir el programa de correo predeterminado.\nEscriba a info@solbevo.example.", 
            "The default email program could not be opened.\nPlease write to info@solbevo.example.", 
            "Das Standard-Mailprogramm konnte nicht geöffnet werden.\nBitte schreiben Sie an info@solbevo.example.", 
            "Impossibile aprire il programma di posta predefinito.\nScrivere a info@solbevo.example.",
            "Le programme de messagerie par défaut n'a pas pu être ouvert.\nVeuillez écrire à info@solbevo.example.");
        public static LanguageTxt newHearing = new LanguageTxt(
            "informar nuevo audífono",
            "Report new hearing aid",
            "Neues Hörgerät melden",
            "Segnala nuovo apparecchio acustico",
            "Signaler un nouvel appareil auditif");
        /// <summary>
        /// Caption for the language choice of the person operating the program. customerLanguage
        /// below is the separate choice for what the customer sees.
        /// </summary>
        public static LanguageTxt userLanguage = new LanguageTxt(
            "Idioma del operador",
            "Operator language",
            "Bedienersprache",
            "Lingua dell’operatore",
            "Langue de l’opérateur");
        public static LanguageTxt customerLanguage = new LanguageTxt(
            "Idioma del cliente",
            "Customer language",
            "Kundensprache", 
            "Lingua del cliente",
            "Langue du client");
        public static readonly LanguageTxt license = new LanguageTxt(
            "licencia",
            "License",
            "Lizenz",
            "Licenza",
            "Licence");
        /// <summary>
        /// Each language name is itself translated five ways, so the Spanish slot of german holds
        /// the Spanish word for German. The five fields are declared in the order German, English,
        /// Spanish, Italian, French. That differs from the constructor's argument order and must
        /// not be mixed up with it.
        /// </summary>
        public static readonly LanguageTxt german = new LanguageTxt(
            "Alemán",
            "German",
            "Deutsch",
            "Tedesco",
            "Allemand");

        public static readonly LanguageTxt english = new LanguageTxt(
            "Inglés",
            "English",
            "Englisch",
            "Inglese",
            "Anglais");

        public static readonly LanguageTxt spanish = new LanguageTxt(
            "Español",
            "Spanish",
            "Spanisch",
            "Spagnolo",
            "Espagnol");

        public static readonly LanguageTxt italian = new LanguageTxt(
            "Italiano",
            "Italian",
            "Italienisch",
            "Italiano",
            "Italien");

        public static readonly LanguageTxt french = new LanguageTxt(
            "Francés",
            "French",
            "Französisch",
            "Francese",
            "Français");

        /// <summary>
        /// English and German share the same word. The Italian slot has its own two-word form.
        /// </summary>
        public static readonly LanguageTxt homepage = new LanguageTxt(
            "página de inicio",
            "Homepage",
            "Homepage",
            "Home page",
            "Page d'accueil"
            );

        public static readonly LanguageTxt download = new LanguageTxt(
            "descargas",
            "Downloads",
            "Downloads",
            "Download",
            "Téléchargements"
            );

        /// <summary>
        /// The longer form of download, used for a tooltip. It adds what the downloads contain
        /// after the same first word.
        /// </summary>
        public static readonly LanguageTxt downloadTooltip = new LanguageTxt(
            "descargas – instalación y manual",
            "Downloads - Installation and Manual",
            "Downloads - Installation und Benutzerhandbuch",
            "Download - Installazione e manuale d'uso",
            "Téléchargements - Installation et manuel d'utilisation"
            );
        /// <summary>
        /// A shorter success message than SettingsWindowLanguage.saveAllSettingsSuccessfully. The
        /// two are separate, and either one can be changed alone.
        /// </summary>
        public static readonly LanguageTxt saveSuccessfully = new LanguageTxt(
            "¡La configuración se ha guardado correctamente!",
            "The settings have been saved successfully!",
            "Die Einstellungen wurden erfolgreich gespeichert!",
            "Le impostazioni sono state salvate correttamente!",
            "Les paramètres ont été enregistrés avec succès!"
            );
        /// <summary>
        /// Counterpart of QRCodeWindowLanguage.disconnect, kept in this class.
        /// </summary>
        public static readonly LanguageTxt connect = new LanguageTxt(
            "Conectar",
            "Connect",
            "Verbinden",
            "Connetti",
            "Connecter"
            );

        /// <summary>
        /// One message that combines both requirements (calibration and a license) with the contact
        /// line. The same content is also split into the separate title and info fields below, so a
        /// wording change usually has to be made in both places.
        /// </summary>
        public static readonly LanguageTxt revoloudCalibrationLicenseInfo = new LanguageTxt(
            "Para utilizar revoloud, primero es necesario realizar una calibración. Para ello, debe enviar su smartALF junto con el A2000 a Solbevo para que se pueda realizar la calibración necesaria.\n\nAdemás, se requiere una licencia válida de revoloud. Si todavía no ha adquirido una licencia, puede hacerlo directamente a través de Solbevo.\n\nSi tiene alguna pregunta o necesita más información, no dude en ponerse en contacto con nosotros en info@solbevo.example.",
            "To use revoloud, a calibration must first be performed. To do this, you need to send your smartALF, including the A2000, to Solbevo so that the required calibration can be carried out.\n\nA valid revoloud license is also required. If you have not yet purchased a license, you can do so directly from Solbevo.\n\nIf you have any questions or need further information, please feel free to contact us at info@solbevo.example.",
            "Um revoloud verwenden zu können, muss zunächst eine Kalibrierung durchgeführt werden. Dafür müssen Sie Ihren smartALF inklusive des A2000 an Solbevo schicken, damit die erforderliche Kalibrierung durchgeführt werden kann.\n\nZusätzlich ist eine gültige revoloud-Lizenz erforderlich. Sollten Sie diese noch nicht erworben haben, können Sie die Lizenz direkt bei Solbevo erwerben.\n\nBei Fragen oder für weitere Informationen wenden Sie sich gerne an uns unter info@solbevo.example.",
            "Per utilizzare revoloud, è innanzitutto necessario effettuare una calibrazione. A tal fine, è necessario inviare il proprio smartALF, incluso l'A2000, ad Solbevo affinché venga eseguita la calibrazione necessaria.\n\nÈ inoltre necessaria una licenza revoloud valida. Se non avete ancora acquistato una licenza, potete farlo direttamente presso Solbevo.\n\nPer qualsiasi domanda o per ulteriori informazioni, non esitate a contattarci all'indirizzo info@solbevo.example.",
            "Pour utiliser revoloud, un étalonnage doit d'abord être effectué. Pour cela, vous devez envoyer votre smartALF, y compris l'A2000, à Solbevo afin que l'étalonnage nécessaire puisse être réalisé.\n\nUne licence revoloud valide est également requise. Si vous n'avez pas encore acheté de licence, vous pouvez le faire directement auprès d'Solbevo.\n\nPour toute question ou information complémentaire, n'hésitez pas à nous contacter à l'adresse info@solbevo.example."
            );

        /// <summary>
        /// An introductory line for the requirements dialog. The title and info pairs below list
        /// the individual requirements.
        /// </summary>
        public static LanguageTxt revoloudRequirementsIntro = new LanguageTxt(
            "Para utilizar revoloud con su smartALF, deben cumplirse los siguientes requisitos:",
            "To use revoloud with your smartALF, the following requirements must be met:",
            "Damit Sie revoloud mit Ihrem smartALF nutzen können, müssen folgende Voraussetzungen erfüllt sein:",
            "Per utilizzare revoloud con il vostro smartALF, devono essere soddisfatti i seguenti requisiti:",
            "Pour utiliser revoloud avec votre smartALF, les conditions suivantes doivent être remplies :");

        /// <summary>
        /// License requirement title. revoloudLicenseInfo below is its explanation and
        /// revoloudLicenseAlreadyRegistered its met-state text.
        /// </summary>
        public static LanguageTxt revoloudLicenseTitle = new LanguageTxt(
            "Licencia de revoloud",
            "revoloud license",
            "revoloud-Lizenz",
            "Licenza revoloud",
            "Licence revoloud");

        public static LanguageTxt revoloudLicenseInfo = new LanguageTxt(
            "Para utilizar revoloud, necesita una licencia correspondiente. Puede adquirirla a través de Solbevo.",
            "To use revoloud, you need a corresponding license. You can purchase one from Solbevo.",
            "Für die Nutzung von revoloud benötigen Sie eine entsprechende Lizenz. Diese können Sie bei Solbevo erwerben.",
            "Per utilizzare revoloud è necessaria una licenza. È possibile acquistarla presso Solbevo.",
            "Pour utiliser revoloud, vous avez besoin d'une licence correspondante. Vous pouvez l'acheter auprès d'Solbevo.");

        /// <summary>
        /// Calibration requirement title. revoloudCalibrationInfo below is its explanation and
        /// revoloudAlreadyCalibrated its met-state text.
        /// </summary>
        public static LanguageTxt revoloudCalibrationTitle = new LanguageTxt(
            "Calibración del dispositivo",
            "Device calibration",
            "Kalibrierung des Geräts",
            "Calibrazione del dispositivo",
            "Étalonnage de l'appareil");

        public static LanguageTxt revoloudCalibrationInfo = new LanguageTxt(
            "Su smartALF debe estar calibrado para utilizar revoloud. Para ello, deberá enviar su dispositivo a Solbevo para su calibración.",
            "Your smartALF must be calibrated for use with revoloud. To do so, you will need to send your device to Solbevo for calibration.",
            "Ihr smartALF muss für die Verwendung von revoloud kalibriert werden. Hierfür müssen Sie Ihr Gerät zur Kalibrierung an Solbevo einschicken.",
            "Il vostro smartALF deve essere calibrato per poter utilizzare revoloud. A tal fine, è necessario inviare il dispositivo ad Solbevo per la calibrazione.",
            "Votre smartALF doit être étalonné pour pouvoir utiliser revoloud. Pour cela, vous devrez envoyer votre appareil à Solbevo pour son étalonnage.");

        /// <summary>
        /// Each of the five strings names a fixed number of days in plain text, not as a format
        /// item. If the allowed offline period changes, the number has to be edited in every
        /// language.
        /// </summary>
        public static LanguageTxt revoloudLicenseOfflineExpiredInfo = new LanguageTxt(
            "La licencia de revoloud no se ha podido verificar en línea desde hace más de 14 días, por lo que revoloud está bloqueado temporalmente. Conecte el PC a Internet y reinicie smartALF para actualizar la licencia.",
            "The revoloud license could not be verified online for more than 14 days, so revoloud is temporarily disabled. Please connect the PC to the internet and restart smartALF to update the license.",
            "Die revoloud-Lizenz konnte seit mehr als 14 Tagen nicht online überprüft werden, daher ist revoloud vorübergehend gesperrt. Bitte verbinden Sie den PC mit dem Internet und starten Sie smartALF neu, um die Lizenz zu aktualisieren.",
            "Da oltre 14 giorni non è stato possibile verificare online la licenza revoloud, pertanto revoloud è temporaneamente bloccato. Collegare il PC a Internet e riavviare smartALF per aggiornare la licenza.",
            "La licence revoloud n'a pas pu être vérifiée en ligne depuis plus de 14 jours, revoloud est donc temporairement bloqué. Veuillez connecter le PC à Internet et redémarrer smartALF pour mettre à jour la licence.");

        /// <summary>
        /// The same contact sentence as the last paragraph of revoloudCalibrationLicenseInfo, held
        /// as a separate field.
        /// </summary>
        public static LanguageTxt revoloudFurtherInfo = new LanguageTxt(
            "Si tiene alguna pregunta o necesita más información, no dude en ponerse en contacto con nosotros en info@solbevo.example.",
            "If you have any questions or need further information, please feel free to contact us at info@solbevo.example.",
            "Bei Fragen oder für weitere Informationen können Sie uns gerne unter info@solbevo.example kontaktieren.",
            "Per domande o ulteriori informazioni, non esitate a contattarci all'indirizzo info@solbevo.example.",
            "Pour toute question ou information complémentaire, n'hésitez pas à nous contacter à l'adresse info@solbevo.example.");

        public static LanguageTxt revoloudRequirementsTitle = new LanguageTxt(
            "Requisitos para revoloud",
            "Requirements for revoloud",
            "Anforderungen für revoloud",
            "Requisiti per revoloud",
            "Conditions requises pour revoloud");

        public static LanguageTxt currentStatus = new LanguageTxt(
            "Estado actual",
            "Current status",
            "Aktueller Status",
            "Stato attuale",
            "État actuel");

        /// <summary>
        /// Button caption for asking for a license. revoloudLicenseRequest below is the matching
        /// request title.
        /// </summary>
        public static LanguageTxt revoloudRequestLicense = new LanguageTxt(
            "Solicitar licencia",
            "Request license",
            "Lizenz anfragen",
            "Richiedi licenza",
            "Demander une licence");

        /// <summary>
        /// The positive counterpart of revoloudLicenseInfo, for when a license is already
        /// registered.
        /// </summary>
        public static LanguageTxt revoloudLicenseAlreadyRegistered = new LanguageTxt(
            "Ya hay registrada una licencia de revoloud válida.",
            "A valid revoloud license is already registered.",
            "Eine gültige revoloud-Lizenz ist bereits registriert.",
            "È già registrata una licenza revoloud valida.",
            "Une licence revoloud valide est déjà enregistrée.");

        public static LanguageTxt revoloudAlreadyCalibrated = new LanguageTxt(
            "Su smartALF ya está calibrado.",
            "Your smartALF is already calibrated.",
            "Ihr smartALF ist bereits kalibriert.",
            "Il vostro smartALF è già calibrato.",
            "Votre smartALF est déjà étalonné.");

        /// <summary>
        /// A request title with no format items, built like the other fixed captions.
        /// </summary>
        public static LanguageTxt revoloudLicenseRequest = new LanguageTxt(
            "Solicitud de licencia de revoloud",
            "revoloud license request",
            "Anfrage zu revoloud-Lizenz",
            "Richiesta di licenza revoloud",
            "Demande de licence revoloud");
        // Texts that only the copy in CustomUserControl/CustomMenuLanguage.cs had (that copy is kept out of the build).
        public static readonly LanguageTxt save = new LanguageTxt("guardar", "Save", "Speichern", "Salva", "enregistrer");
        /// <summary>
        /// The same English text as SettingsWindowLanguage.language but a separate instance, with
        /// the Spanish word in lowercase.
        /// </summary>
        public static readonly LanguageTxt language = new LanguageTxt("idioma", "Language", "Sprache", "Lingua", "Langue");
        public static readonly LanguageTxt logo = new LanguageTxt("logo de la empresa", "Company logo", "Firmenlogo auswählen", "Selezionare il logo aziendale", "Sélectionner le logo de l'entreprise");
        public static readonly LanguageTxt resetLogo = new LanguageTxt("Restablecer logo de la empresa", "Reset company logo", "Firmenlogo zurücksetzen", "Ripristino del logo aziendale", "Réinitialiser le logo de l'entreprise");
        /// <summary>
        /// The German and Italian strings match setAnchorTitle, but this is an independent field.
        /// </summary>
        public static readonly LanguageTxt anchor = new LanguageTxt("Cambiar anclas", "Change anchors", "Ankerfrequenzen ändern", "Modifica delle frequenze di ancoraggio", "Modifier les fréquences d'ancrage");
        public static readonly LanguageTxt reportSettings = new LanguageTxt("configuración de Informe", "Report settings", "Berichtseinstellungen", "Impostazioni del rapporto", "Paramètres de rapport");
        public static readonly LanguageTxt generalSettings = new LanguageTxt("configuración general", "General settings", "Allgemeine Einstellungen", "Impostazioni generali", "Paramètres généraux");
        public static readonly LanguageTxt saveAndRestart = new LanguageTxt("guardar y reiniciar", "Save & Restart", "Speichern & Neustarten", "Salva e riavvia", "Enregistrer et redémarrer");
        public static readonly LanguageTxt info = new LanguageTxt("Información", "Info", "Info", "Informazioni", "Infos");
        /// <summary>
        /// Built by joining lines with System.Environment.NewLine. That is a runtime property, not
        /// a constant, so the string is assembled during type initialization and uses the
        /// platform's line ending ("\r\n" on Windows) instead of the "\n" used elsewhere in this
        /// file. It offers three answers, tied by the quoted button names to Yes, No and a cancel
        /// choice.
        /// </summary>
        public static readonly LanguageTxt setAnchorMsgText = new LanguageTxt("La medición actual contiene datos dependientes de las frecuencias de anclaje." + System.Environment.NewLine + "Si se cambian, hay que terminar la medición actual y empezar una nueva." + System.Environment.NewLine + "¿Desea guardar la medición antigua en un informe y cambiar las frecuencias de anclaje (\"sí\")," + System.Environment.NewLine + "desea abortar la medición antigua sin guardar y cambiar las frecuencias de anclaje (\"no\")," + System.Environment.NewLine + "o desea mantener las frecuencias de anclaje actuales y continuar con la medición en curso (\"abortar\") ?", "The current measurement contains data dependent on the anchor frequencies." + System.Environment.NewLine + "If they are changed, the current measurement must be finished and a new one begun." + System.Environment.NewLine + "Do you want to save old measurement in a report and change anchor frequencies (\"Yes\")," + System.Environment.NewLine + "do you want to abort old measurement without saving and change anchor frequencies (\"No\"),"+ System.Environment.NewLine + "or do you want to keep the current anchor frequencies and proceed with the current measurement (\"Abort\") ?", "Die aktuelle Messung enthält Daten in Abhängigkeit von den Ankerfrequenzen." + System.Environment.NewLine + "Wenn sie geändert werden, muss die aktuelle Messung beendet und eine neue begonnen werden." + System.Environment.NewLine + "Möchten Sie alte Messungen in einem Bericht speichern und Ankerfrequenzen ändern (\"Ja\")," + System.Environment.NewLine + "wollen Sie die alte Messung ohne Speicherung abbrechen und die Ankerfrequenzen ändern (\"No\")," + System.Environment.NewLine + "oder wollen Sie die aktuellen Ankerfrequenzen beibehalten und mit der aktuellen Messung fortfahren (\"Abbrechen\")?", "La misura corrente contiene dati che dipendono dalle frequenze di ancoraggio." + System.Environment.NewLine + "Se queste vengono modificate, è necessario terminare la misura corrente e avviarne una nuova." + System.Environment.NewLine + "Si desidera salvare le vecchie misure in un report e cambiare le frequenze di ancoraggio (\"Sì\")," + System.Environment.NewLine + "Si desidera annullare la vecchia misurazione senza salvare e cambiare le frequenze di ancoraggio (\"No\")," + System.Environment.NewLine + "o si desidera mantenere le frequenze di ancoraggio attuali e continuare con la misurazione corrente (\"Annulla\")?", "La mesure actuelle contient des données en fonction des fréquences d'ancrage." + System.Environment.NewLine + "Si elles sont modifiées, il faut arrêter la mesure actuelle et en commencer une nouvelle." + System.Environment.NewLine + "Souhaitez-vous enregistrer d'anciennes mesures dans un rapport et modifier les fréquences d'ancrage (\"Ja\")," + System.Environment.NewLine + "Souhaitez-vous annuler l'ancienne mesure sans l'enregistrer et modifier les fréquences d'ancrage (\"No\")," + System.Environment.NewLine + "ou souhaitez-vous conserver les fréquences d'ancrage actuelles et continuer la mesure en cours (\"Annuler\") ?");
        /// <summary>
        /// The two-answer form, for when the current measurement holds no anchor-dependent data:
        /// stop and change (Yes) or keep going (Cancel). It uses the same NewLine concatenation as
        /// setAnchorMsgText.
        /// </summary>
        public static readonly LanguageTxt setAnchorMsgWithoutDataText = new LanguageTxt("Si necesita cambiar las frecuencias de anclaje, debe detener la medición actual e iniciar una nueva." + System.Environment.NewLine + "¿Desea detener la medición y cambiar las frecuencias de anclaje (\"Sí\")," + System.Environment.NewLine + "o desea mantener las frecuencias de anclaje actuales y continuar con la medición actual (\"Cancelar\")?", "If you need to change the anchor frequencies, the current measurement must be stopped and a new one started." + System.Environment.NewLine + "Do you want to stop the measurement and change the anchor frequencies (\"Yes\")," + System.Environment.NewLine + "or do you want to keep the current anchor frequencies and continue with the current measurement (\"Cancel\")?", "Wenn sie die Ankerfrequenzen ändern muss die aktuelle Messung beendet und eine neue begonnen werden." + System.Environment.NewLine + "Möchten Sie die Messung beenden und die Ankerfrequenzen ändern (\"Ja\")," + System.Environment.NewLine + "oder wollen Sie die aktuellen Ankerfrequenzen beibehalten und mit der aktuellen Messung fortfahren (\"Abbrechen\")?", "Se è necessario modificare le frequenze di ancoraggio, è necessario interrompere la misurazione corrente e avviarne una nuova." + System.Environment.NewLine + "Desideri interrompere la misurazione e modificare le frequenze di ancoraggio (\"Sì\")?" + System.Environment.NewLine + "Oppure desideri mantenere le frequenze di ancoraggio correnti e continuare con la misurazione corrente (\"Annulla\")?", "Si vous devez modifier les fréquences d'ancrage, la mesure en cours doit être arrêtée et une nouvelle mesure doit être lancée." + System.Environment.NewLine + "Voulez-vous arrêter la mesure et modifier les fréquences d'ancrage (\"Oui\") ?" + System.Environment.NewLine + "Ou voulez-vous conserver les fréquences d'ancrage actuelles et poursuivre la mesure en cours (\"Annuler\") ?");
        /// <summary>
        /// The three-answer form, nearly the same as setAnchorMsgText. The two are separate fields,
        /// so a change to one does not reach the other.
        /// </summary>
        public static readonly LanguageTxt setAnchorMsgHasDataText = new LanguageTxt("La medición actual contiene datos dependientes de las frecuencias de anclaje." + System.Environment.NewLine + "Si se cambian, hay que terminar la medición actual y empezar una nueva." + System.Environment.NewLine + "¿Desea guardar la medición antigua en un informe y cambiar las frecuencias de anclaje (\"sí\")," + System.Environment.NewLine + "desea abortar la medición antigua sin guardar y cambiar las frecuencias de anclaje (\"no\")," + System.Environment.NewLine + "o desea mantener las frecuencias de anclaje actuales y continuar con la medición en curso (\"abortar\") ?", "The current measurement contains data dependent on the anchor frequencies." + System.Environment.NewLine + "If they are changed, the current measurement must be finished and a new one begun." + System.Environment.NewLine + "Do you want to save the old measurement in a report and change anchor frequencies (\"Yes\")," + System.Environment.NewLine + "do you want to abort old measurement without saving and change anchor frequencies (\"No\")," + System.Environment.NewLine + "or do you want to keep the current anchor frequencies and proceed with the current measurement (\"Abort\") ?", "Die aktuelle Messung enthält Daten in Abhängigkeit von den Ankerfrequenzen." + System.Environment.NewLine + "Wenn sie geändert werden, muss die aktuelle Messung beendet und eine neue begonnen werden." + System.Environment.NewLine + "Möchten Sie alte die Messungen in einem Bericht speichern und Ankerfrequenzen ändern (\"Ja\")," + System.Environment.NewLine + "wollen Sie die alte Messung ohne Speicherung abbrechen und die Ankerfrequenzen ändern (\"No\")," + System.Environment.NewLine + "oder wollen Sie die aktuellen Ankerfrequenzen beibehalten und mit der aktuellen Messung fortfahren (\"Abbrechen\")?", "La misura corrente contiene dati che dipendono dalle frequenze di ancoraggio." + System.Environment.NewLine + "Se queste vengono modificate, è necessario terminare la misura corrente e avviarne una nuova." + System.Environment.NewLine + "Si desidera salvare le vecchie misure in un report e cambiare le frequenze di ancoraggio (\"Sì\")," + System.Environment.NewLine + "Si desidera annullare la vecchia misurazione senza salvare e cambiare le frequenze di ancoraggio (\"No\")," + System.Environment.NewLine + "o si desidera mantenere le frequenze di ancoraggio attuali e continuare con la misurazione corrente (\"Annulla\")?", "La mesure actuelle contient des données en fonction des fréquences d'ancrage." + System.Environment.NewLine + "Si elles sont modifiées, il faut arrêter la mesure actuelle et en commencer une nouvelle." + System.Environment.NewLine + "Souhaitez-vous enregistrer d'anciennes mesures dans un rapport et modifier les fréquences d'ancrage (\"Ja\")," + System.Environment.NewLine + "Souhaitez-vous annuler l'ancienne mesure sans l'enregistrer et modifier les fréquences d'ancrage (\"No\")," + System.Environment.NewLine + "ou souhaitez-vous conserver les fréquences d'ancrage actuelles et continuer la mesure en cours (\"Annuler\") ?");
        /// <summary>
        /// Window title for the anchor-frequency questions above.
        /// </summary>
        public static readonly LanguageTxt setAnchorTitle = new LanguageTxt("cambio de frecuencias de anclaje", "changing anchor frequencies", "Ankerfrequenzen Ändern", "Modifica delle frequenze di ancoraggio", "Modifier les fréquences d'ancrage");
        /// <summary>
        /// A template with four slots, filled in this order: version, hardware, left earphone,
        /// right earphone. The \n\n pairs leave a blank line after the version and hardware lines.
        /// Under string.Format, fewer than four arguments throws FormatException.
        /// </summary>
        public static readonly LanguageTxt infoText = new LanguageTxt("Versión:{0}\n\nHardware: {1}\n\nAuricular izquierdo: {2}\nAuricular derecho: {3}", "Version:{0}\n\nHardware: {1}\n\nLeft earphone: {2}\nRight earphone: {3}", "Version:{0}\n\nHardware: {1}\n\nKopfhörer links: {2}\nKopfhörer rechts: {3}", "Versione:{0}\n\nHardware: {1}\n\nCuffia sinistra: {2}\nCuffia destra: {3}", "Version:{0}\n\nMatériel: {1}\n\nÉcouteur gauche: {2}\nÉcouteur droit: {3}");
        public static readonly LanguageTxt infoTitle = new LanguageTxt("smartALF Información", "smartALF Info", "smartALF Info", "smartALF Informazioni", "smartALF Infos");
    }

    /// <summary>
    /// Two update prompts: one for an installer that has already been downloaded, and one that
    /// sends the user to a web page instead. Neither field is readonly.
    /// </summary>
    public static class AppUpdaterLanguage
    {
        /// <summary>
        /// {0} is the name of the downloaded installation file, shown inside escaped double quotes.
        /// A \n starts the closing yes/no question on its own line.
        /// </summary>
        public static LanguageTxt newVersionAvailable = new LanguageTxt(
            "Hay una nueva versión de smartALF disponible y se ha descargado el archivo de instalación \"{0}\".\n¿Desea instalarla ahora?",
            "A new version of smartALF is available, and its installation file \"{0}\" has been downloaded.\nShall it now be installed?",
            "Eine neue Version von smartALF ist verfügbar und die Installationsdatei \"{0}\" wurde heruntergeladen.\nSoll sie jetzt installiert werden?",
            "È disponibile una nuova versione di smartALF e il file di installazione \"{0}\" è stato scaricato.\nSi desidera installarla ora?",
            "Une nouvelle version de smartALF est disponible et le fichier d'installation \"{0}\" a été téléchargé.\nSouhaitez-vous l'installer maintenant?");

        /// <summary>
        /// {0} is the new version and {1} is the address that will be opened, placed on its own
        /// line after \n. Swapping the two arguments would put the address inside the sentence and
        /// the version at the end.
        /// </summary>
        public static LanguageTxt newVersionDownloadAvailable = new LanguageTxt(
            "Hay una nueva versión del software smartALF disponible: {0}.\nsmartALF abrirá un navegador con su página de inicio para descargar la nueva instalación:\n{1}",
            "There is a new version of smartALF software available: {0}.\nsmartALF will open a browser with its homepage to download the new installation:\n{1}",
            "Eine neue Version der smartALF-Software ist verfügbar: {0}.\nsmartALF öffnet einen Browser mit der Homepage, um die neue Installation herunterzuladen:\n{1}",
            "È disponibile una nuova versione del software smartALF: {0}.\nsmartALF aprirà un browser con la sua home page per scaricare la nuova installazione:\n{1}",
            "Une nouvelle version du logiciel smartALF est disponible : {0}.\nsmartALF ouvrira un navigateur sur sa page d'accueil pour télécharger la nouvelle installation :\n{1}");
    }
}
