/*
 * Defines the menu and overlay texts as static LanguageTxt fields, each built once from five
 * literal strings. The runtime builds them in declaration order, before the class is first used.
 * Callers read the fields directly: nothing here picks a language, formats a string or shows a
 * dialog. The writable fields at the top can be rebound at run time, and every later reader of
 * such a field then gets the new object. The anchor-change entries form one group: a menu label, a
 * title and two prompts, one for a measurement with anchor-dependent data and one without.
 */
using smartALF.Helpers;
using System;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Holds the menu texts. Every LanguageTxt here takes its texts in the same order: Spanish,
    /// English, German, Italian, French. A new entry must keep that order, or the wrong language
    /// shows for the chosen setting.
    /// </summary>
    public static class CustomMenuLanguage
    {
        /// <summary>
        /// The first block of entries is static but not readonly, so other code can replace them at
        /// run time. The entries from license onward are readonly and are fixed once the class is
        /// initialised.
        /// </summary>
        public static LanguageTxt settings = new LanguageTxt("configuración", "Settings", "Einstellungen", "Impostazioni", "Réglages");
        /// <summary>
        /// Only the button label lives here. The message after a successful save is the separate
        /// saveSuccessfully entry further down, so a change to the wording of the save action
        /// should be checked against both.
        /// </summary>
        public static LanguageTxt save = new LanguageTxt("guardar", "Save", "Speichern", "Salva", "enregistrer");
        /// <summary>
        /// Like the other entries in this block, the field can be reassigned at run time because it
        /// is not readonly. Every reader that comes later sees the replacement, so changing it in
        /// one place changes it everywhere.
        /// </summary>
        public static LanguageTxt help = new LanguageTxt("ayuda", "Help", "Hilfe", "Aiuto", "Aide");
        /// <summary>
        /// A single-line label in all five languages. Keep new texts in this block free of line
        /// breaks, because only the prompt entries further down build multi-line text with
        /// Environment.NewLine.
        /// </summary>
        public static LanguageTxt feedback = new LanguageTxt("Informar comentarios", "Report feedback", "Feedback melden", "Segnala feedback", "Signaler des commentaires");
        /// <summary>
        /// The tooltip and the label on the next line are separate entries with different verbs,
        /// send versus report. Either one can change without the other, but both describe the same
        /// action and should stay consistent.
        /// </summary>
        public static LanguageTxt newHearingAidToolTip = new LanguageTxt("enviar nuevo audífono", "Send new hearing aid", "Neues Hörgerät übermitteln", "Trasmettere un nuovo apparecchio acustico", "Transmettre une nouvelle aide auditive");
        public static LanguageTxt newHearing = new LanguageTxt("informar nuevo audífono", "Report new hearing aid", "Neues Hörgerät melden", "Segnala nuovo apparecchio acustico", "Signaler une nouvel appareil auditif");
        /// <summary>
        /// This heading groups two separate language choices, one for the operator and one for the
        /// customer. The two labels follow on the next lines, and the names offered for each choice
        /// are the readonly entries german to french below.
        /// </summary>
        public static LanguageTxt language = new LanguageTxt("idioma", "Language", "Sprache", "Lingua", "Langue");
        public static LanguageTxt userLanguage = new LanguageTxt("Idioma del operador", "Operator language", "Bedienersprache", "Lingua dell’operatore", "Langue de l’opérateur");
        /// <summary>
        /// This label is distinct from the operator one above. The two settings are kept apart so
        /// that the operator and the customer can each have their own language.
        /// </summary>
        public static LanguageTxt customerLanguage = new LanguageTxt("Idioma del cliente", "Customer language", "Kundensprache", "Lingua del cliente", "Langue du client");
        /// <summary>
        /// The wording varies across the languages: the Spanish and English texts name the logo,
        /// while the German, Italian and French texts say to select it. Check all five when this
        /// entry is changed.
        /// </summary>
        public static LanguageTxt logo = new LanguageTxt("logo de la empresa", "Company logo", "Firmenlogo auswählen", "Selezionare il logo aziendale", "Sélectionner le logo de l'entreprise");
        /// <summary>
        /// This entry pairs with logo above. In German, Italian and French, logo says to select the
        /// logo, while this one says to reset it, so the two texts stay distinct in every language.
        /// </summary>
        public static LanguageTxt resetLogo = new LanguageTxt("Restablecer logo de la empresa", "Reset company logo", "Firmenlogo zurücksetzen", "Ripristino del logo aziendale", "Réinitialiser le logo de l'entreprise");
        /// <summary>
        /// This is the menu label for the anchor-frequency change. It shares its subject with
        /// setAnchorTitle and the setAnchorMsg prompts below, so a change of terminology, such as
        /// the German Ankerfrequenzen, should be carried through all of them.
        /// </summary>
        public static LanguageTxt anchor = new LanguageTxt("Cambiar anclas", "Change anchors", "Ankerfrequenzen ändern", "Modifica delle frequenze di ancoraggio", "Modifier les fréquences d'ancrage");
        /// <summary>
        /// Any assignment to this field or the later ones outside the class's static initialisation
        /// does not compile. A run-time change of one of these texts therefore needs the field's
        /// readonly modifier removed first.
        /// </summary>
        public static readonly LanguageTxt license = new LanguageTxt("licencia", "License", "Lizenz", "Licenza", "Licence");
        public static readonly LanguageTxt reportSettings = new LanguageTxt("configuración de Informe", "Report settings", "Berichtseinstellungen", "Impostazioni del rapporto", "Paramètres de rapport");
        public static readonly LanguageTxt generalSettings = new LanguageTxt("configuración general", "General settings", "Allgemeine Einstellungen", "Impostazioni generali", "Paramètres généraux");
        public static readonly LanguageTxt saveAndRestart = new LanguageTxt("guardar y reiniciar", "Save & Restart", "Speichern & Neustarten", "Salva e riavvia", "Enregistrer et redémarrer");
        /// <summary>
        /// Each of these five entries gives one language's name written in all five languages, so
        /// the name shows in whichever language is selected. The fields run german, english,
        /// spanish, italian, french, which is not the parameter order. For example, german's first
        /// argument is the Spanish word Alemán, and its third is Deutsch.
        /// </summary>
        public static readonly LanguageTxt german = new LanguageTxt("Alemán", "German", "Deutsch", "Tedesco", "Allemand");
        public static readonly LanguageTxt english = new LanguageTxt("Inglés", "English", "Englisch", "Inglese", "Anglais");
        public static readonly LanguageTxt spanish = new LanguageTxt("Español", "Spanish", "Spanisch", "Spagnolo", "Espagnol");
        /// <summary>
        /// The Spanish and Italian texts are both Italiano, since the word is the same in those two
        /// languages. This is the first and fourth arguments of the entry, not a repeated slot.
        /// </summary>
        public static readonly LanguageTxt italian = new LanguageTxt("Italiano", "Italian", "Italienisch", "Italiano", "Italien");
        public static readonly LanguageTxt french = new LanguageTxt("Francés", "French", "Französisch", "Francese", "Français");
        /// <summary>
        /// The German text keeps the English word, so the second and third arguments are equal.
        /// Other entries such as download and info do the same.
        /// </summary>
        public static readonly LanguageTxt homepage = new LanguageTxt("página principal", "Homepage", "Homepage", "Home page", "Page d'accueil");
        public static readonly LanguageTxt download = new LanguageTxt("descargas", "Downloads", "Downloads", "Scaricamenti", "Téléchargements");
        /// <summary>
        /// This tooltip expands the download label on the line above. Its French and German texts
        /// name an installation guide and a user manual, so it must be edited together with that
        /// label.
        /// </summary>
        public static readonly LanguageTxt downloadTooltip = new LanguageTxt("descargas – instalación y manual", "Downloads - Installation and Manual", "Downloads - Installation und Benutzerhandbuch", "Scaricamenti - Manuale d'installazione e d'uso", "Téléchargements - Installation et manuel d'utilisation");
        /// <summary>
        /// This is the short label. The dialog texts for the same subject are infoTitle and
        /// infoText below.
        /// </summary>
        public static readonly LanguageTxt info = new LanguageTxt("Información", "Info", "Info", "Informazioni", "Infos");
        /// <summary>
        /// The answer labels quoted in this message name the buttons of a yes/no/cancel prompt.
        /// When the buttons change, every language must be edited so the quoted labels still match
        /// them.
        /// </summary>
        public static readonly LanguageTxt setAnchorMsgText = new LanguageTxt(
            "La medición actual contiene datos dependientes de las frecuencias de anclaje." + Environment.NewLine +
            "Si se cambian, hay que terminar la medición actual y empezar una nueva." + Environment.NewLine +
            "¿Desea guardar la medición antigua en un informe y cambiar las frecuencias de anclaje (\"sí\"),"   + Environment.NewLine +
            "desea abortar la medición antigua sin guardar y cambiar las frecuencias de anclaje (\"no\"),"      + Environment.NewLine +
            "o desea mantener las frecuencias de anclaje actuales y continuar con la medición en curso (\"abortar\") ?",
                              "The current measurement contains data dependent on the anchor frequencies." + Environment.NewLine +
            "If they are changed, the current measurement must be finished and a new one begun." + Environment.NewLine +
            "Do you want to save old measurement in a report and change anchor frequencies (\"Yes\"),"  + Environment.NewLine +
            "do you want to abort old measurement without saving and change anchor frequencies (\"No\"),"+ Environment.NewLine +
            "or do you want to keep the current anchor frequencies and proceed with the current measurement (\"Abort\") ?",
                              "Die aktuelle Messung enthält Daten in Abhängigkeit von den Ankerfrequenzen." + Environment.NewLine +
            "Wenn sie geändert werden, muss die aktuelle Messung beendet und eine neue begonnen werden." + Environment.NewLine +
            "Möchten Sie alte Messungen in einem Bericht speichern und Ankerfrequenzen ändern (\"Ja\"),"  + Environment.NewLine +
            "wollen Sie die alte Messung ohne Speicherung abbrechen und die Ankerfrequenzen ändern (\"No\"),"  + Environment.NewLine +
            "oder wollen Sie die aktuellen Ankerfrequenzen beibehalten und mit der aktuellen Messung fortfahren (\"Abbrechen\")?",
                              "La misura corrente contiene dati che dipendono dalle frequenze di ancoraggio." + Environment.NewLine +
            "Se queste vengono modificate, è necessario terminare la misura corrente e avviarne una nuova." + Environment.NewLine +
            "Si desidera salvare le vecchie misure in un report e cambiare le frequenze di ancoraggio (\"Sì\"),"    + Environment.NewLine +
            "Si desidera annullare la vecchia misurazione senza salvare e cambiare le frequenze di ancoraggio (\"No\")," + Environment.NewLine +
            "o si desidera mantenere le frequenze di ancoraggio attuali e continuare con la misurazione corrente (\"Annulla\")?", 
                              "La mesure actuelle contient des données en fonction des fréquences d'ancrage." + Environment.NewLine +
            "Si elles sont modifiées, il faut arrêter la mesure actuelle et en commencer une nouvelle." + Environment.NewLine +
            "Souhaitez-vous enregistrer d'anciennes mesures dans un rapport et modifier les fréquences d'ancrage (\"Ja\"),"  + Environment.NewLine +
            "Souhaitez-vous annuler l'ancienne mesure sans l'enregistrer et modifier les fréquences d'ancrage (\"No\"),"  + Environment.NewLine +
            "ou souhaitez-vous conserver les fréquences d'ancrage actuelles et continuer la mesure en cours (\"Annuler\") ?");
        /// <summary>
        /// This is the shorter prompt, for when the current measurement holds no anchor-dependent
        /// data. It offers only two choices, confirm or cancel, so the dialog that shows it needs
        /// just two buttons.
        /// </summary>
        public static readonly LanguageTxt setAnchorMsgWithoutDataText = new LanguageTxt(
            "Si necesita cambiar las frecuencias de anclaje, debe detener la medición actual e iniciar una nueva." + Environment.NewLine +
            "¿Desea detener la medición y cambiar las frecuencias de anclaje (\"Sí\"),"  + Environment.NewLine +
            "o desea mantener las frecuencias de anclaje actuales y continuar con la medición actual (\"Cancelar\")?",
                              "If you need to change the anchor frequencies, the current measurement must be stopped and a new one started." + Environment.NewLine +
            "Do you want to stop the measurement and change the anchor frequencies (\"Yes\"),"  + Environment.NewLine +
            "or do you want to keep the current anchor frequencies and continue with the current measurement (\"Cancel\")?",
                              "Wenn sie die Ankerfrequenzen ändern muss die aktuelle Messung beendet und eine neue begonnen werden." + Environment.NewLine +
            "Möchten Sie die Messung beenden und die Ankerfrequenzen ändern (\"Ja\"),"  + Environment.NewLine +
            "oder wollen Sie die aktuellen Ankerfrequenzen beibehalten und mit der aktuellen Messung fortfahren (\"Abbrechen\")?",
                              "Se è necessario modificare le frequenze di ancoraggio, è necessario interrompere la misurazione corrente e avviarne una nuova." + Environment.NewLine +
            "Desideri interrompere la misurazione e modificare le frequenze di ancoraggio (\"Sì\")?" + Environment.NewLine +
            "Oppure desideri mantenere le frequenze di ancoraggio correnti e continuare con la misurazione corrente (\"Annulla\")?",
                              "Si vous devez modifier les fréquences d'ancrage, la mesure en cours doit être arrêtée et une nouvelle mesure doit être lancée." + Environment.NewLine +
            "Voulez-vous arrêter la mesure et modifier les fréquences d'ancrage (\"Oui\") ?" + Environment.NewLine + 
            "Ou voulez-vous conserver les fréquences d'ancrage actuelles et poursuivre la mesure en cours (\"Annuler\") ?");
        /// <summary>
        /// This is the prompt for when the measurement already holds anchor-dependent data. It
        /// offers three choices: save to a report and change, discard and change, or keep the
        /// current anchors.
        /// </summary>
        public static readonly LanguageTxt setAnchorMsgHasDataText = new LanguageTxt(
            "La medición actual contiene datos dependientes de las frecuencias de anclaje."         + Environment.NewLine +
            "Si se cambian, hay que terminar la medición actual y empezar una nueva."               + Environment.NewLine +
            "¿Desea guardar la medición antigua en un informe y cambiar las frecuencias de anclaje (\"sí\"),"  + Environment.NewLine +
            "desea abortar la medición antigua sin guardar y cambiar las frecuencias de anclaje (\"no\"),"    + Environment.NewLine +
            "o desea mantener las frecuencias de anclaje actuales y continuar con la medición en curso (\"abortar\") ?",
                              "The current measurement contains data dependent on the anchor frequencies." + Environment.NewLine +
            "If they are changed, the current measurement must be finished and a new one begun." + Environment.NewLine +
            "Do you want to save the old measurement in a report and change anchor frequencies (\"Yes\"),"      + Environment.NewLine +
            "do you want to abort old measurement without saving and change anchor frequencies (\"No\"),"     + Environment.NewLine +
            "or do you want to keep the current anchor frequencies and proceed with the current measurement (\"Abort\") ?",
                              "Die aktuelle Messung enthält Daten in Abhängigkeit von den Ankerfrequenzen." + Environment.NewLine +
            "Wenn sie geändert werden, muss die aktuelle Messung beendet und eine neue begonnen werden." + Environment.NewLine +
            "Möchten Sie alte die Messungen in einem Bericht speichern und Ankerfrequenzen ändern (\"Ja\"),"  + Environment.NewLine +
            "wollen Sie die alte Messung ohne Speicherung abbrechen und die Ankerfrequenzen ändern (\"No\"),"   + Environment.NewLine +
            "oder wollen Sie die aktuellen Ankerfrequenzen beibehalten und mit der aktuellen Messung fortfahren (\"Abbrechen\")?",
                              "La misura corrente contiene dati che dipendono dalle frequenze di ancoraggio." + Environment.NewLine +
            "Se queste vengono modificate, è necessario terminare la misura corrente e avviarne una nuova."   + Environment.NewLine +
            "Si desidera salvare le vecchie misure in un report e cambiare le frequenze di ancoraggio (\"Sì\"),"          + Environment.NewLine +
            "Si desidera annullare la vecchia misurazione senza salvare e cambiare le frequenze di ancoraggio (\"No\"),"  + Environment.NewLine +
            "o si desidera mantenere le frequenze di ancoraggio attuali e continuare con la misurazione corrente (\"Annulla\")?",
                              "La mesure actuelle contient des données en fonction des fréquences d'ancrage." + Environment.NewLine +
            "Si elles sont modifiées, il faut arrêter la mesure actuelle et en commencer une nouvelle." + Environment.NewLine +
            "Souhaitez-vous enregistrer d'anciennes mesures dans un rapport et modifier les fréquences d'ancrage (\"Ja\"),"             + Environment.NewLine +
            "Souhaitez-vous annuler l'ancienne mesure sans l'enregistrer et modifier les fréquences d'ancrage (\"No\"),"                + Environment.NewLine +
            "ou souhaitez-vous conserver les fréquences d'ancrage actuelles et continuer la mesure en cours (\"Annuler\") ?");
        /// <summary>
        /// Unlike the two prompts above it, this is a single line with no Environment.NewLine. The
        /// Italian and French texts match the wording of the anchor menu label.
        /// </summary>
        public static readonly LanguageTxt setAnchorTitle = new LanguageTxt("cambio de frecuencias de anclaje", "changing anchor frequencies", "Ankerfrequenzen Ändern", "Modifica delle frequenze di ancoraggio", "Modifier les fréquences d'ancrage");
        /// <summary>
        /// Each text is a format string with four placeholders, {0} to {3}. Whoever formats it
        /// must pass at least four arguments, or string.Format throws a FormatException.
        /// </summary>
        public static readonly LanguageTxt infoText = new LanguageTxt("Versión:{0}\n\nHardware: {1}\n\nAuricular izquierdo: {2}\nAuricular derecho: {3}", "Version:{0}\n\nHardware: {1}\n\nLeft earphone: {2}\nRight earphone: {3}", "Version:{0}\n\nHardware: {1}\n\nKopfhörer links: {2}\nKopfhörer rechts: {3}", "Versione:{0}\n\nHardware: {1}\n\nCuffia sinistra: {2}\nCuffia destra: {3}", "Version:{0}\n\nMatériel: {1}\n\nÉcouteur gauche: {2}\nÉcouteur droit: {3}");
        /// <summary>
        /// The product name smartALF appears unchanged in every language, and only the word after
        /// it is translated. So the German text equals the English one here.
        /// </summary>
        public static readonly LanguageTxt infoTitle = new LanguageTxt("smartALF Información", "smartALF Info", "smartALF Info", "smartALF Informazioni", "smartALF Infos");
        /// <summary>
        /// A complete sentence ending in an exclamation mark in every language. The label of the
        /// action it confirms is the save entry above.
        /// </summary>
        public static readonly LanguageTxt saveSuccessfully = new LanguageTxt("¡La configuración se ha guardado correctamente!", "The settings have been saved successfully!", "Die Einstellungen wurden erfolgreich gespeichert!", "Le impostazioni sono state salvate correttamente!", "Les paramètres ont été enregistrés avec succès!");
        /// <summary>
        /// A single-word verb label in all five languages. Like the other readonly entries, it
        /// cannot be reassigned after initialisation.
        /// </summary>
        public static readonly LanguageTxt connect = new LanguageTxt("Conectar", "Connect", "Verbinden", "Connetti", "Connecter");


    }

    /// <summary>
    /// Holds the texts for the menu overlay. It uses the same language order as above.
    /// </summary>
    public static class CustomMenuOverlayLanguage
    {
        /// <summary>
        /// The only entry in this class, with the same five-argument order as CustomMenuLanguage.
        /// The text names a mode, normal mode, rather than the back action that the field name
        /// suggests.
        /// </summary>
        public static readonly LanguageTxt backButtonText = new LanguageTxt("modo normal", "Normal mode", "Normalmodus", "Modalità normale", "Mode normal");
    }
}
