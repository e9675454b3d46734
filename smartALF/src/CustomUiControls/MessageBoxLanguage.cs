/*
 * Holds shared message box wording: the general answer buttons, the save choices tied to a
 * language change, and the reminder durations for a do-not-show-again option.
 */
using smartALF.Helpers;

namespace smartALF.CustomUiControls;

public static class MessageBoxLanguage
{
    /// <summary>
    /// saveWithoutLanguage contains a \n, so its label spans two lines with the no-restart note on
    /// the second.
    /// </summary>
    public static readonly LanguageTxt
        Cancel                            = new("cancelar", "Cancel", "Abbrechen", "Annulla", "Annuler"),
        Yes                               = new("sí", "Yes", "Ja", "Sì", "Oui"),
        No                                = new("no", "No", "Nein", "No", "No"),
        DoNotShowAgain                    = new("no mostrar de nuevo", "Do not show again.", "Nicht mehr anzeigen.",
            "Non mostrare più.", "Ne plus montrer."),
        saveAndRestart                    = new("Guardar y reiniciar", "Save & restart", "Speichern & neu starten",
            "Salva e riavvia", "Enregistrer et redémarrer"),
        saveWithoutLanguage               = new("Guardar todo excepto el idioma\n(sin reinicio necesario)",
            "Save all except language\n(no restart required)", "Alles außer der Sprache speichern\n(kein Neustart erforderlich)",
            "Salvare tutto tranne la lingua\n(riavvio non necessario)", "Tout enregistrer sauf la langue\n(redémarrage non nécessaire)"),
        discardChanges                    = new("No guardar", "Don't save", "Nichts speichern", "Non salvare", "Ne pas enregistrer");
}

/// <summary>
/// The duration entries are phrased to follow remind, e.g. German "Erinnerung in:" then "einem
/// Tag". They are not interchangeable with the standalone "1 Tag" style entries in
/// ServerSettingLanguage.
/// </summary>
public static class DoNotSHowAgainLanguage
{
    public static readonly LanguageTxt
        remind                            = new("Recordatorio en:", "Reminder in:", "Erinnerung in:", "Promemoria tra:",
            "Rappel dans :"),
        oneDay                            = new("un día", "one day", "einem Tag", "un giorno", "un jour"),
        oneWeek                           = new("una semana", "one week", "einer Woche", "una settimana", "une semaine"),
        oneMonth                          = new("un mes", "one month", "einem Monat", "un mese", "un mois");
}
