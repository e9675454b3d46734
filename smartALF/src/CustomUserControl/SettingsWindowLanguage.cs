/*
 * Supplies the settings window texts: section names, the reset and save buttons, the restart
 * prompt after a language change, and two success notices. The section names match the pages whose
 * own texts sit in the SettingsPages language classes: report, logo, expert mode, server, sound
 * and anchor frequencies.
 */
using smartALF.Helpers;

namespace smartALF.CustomUserControl;

public static class SettingsWindowLanguage
{
    /// <summary>
    /// languageChangeRestart asks whether to continue with a restart. MessageBoxLanguage holds
    /// matching wording for the possible answers in saveAndRestart, saveWithoutLanguage and
    /// discardChanges. resetAllSettingsSuccessfully differs from saveAllSettingsSuccessfully only
    /// by also saying the values were reset, so each fits a different button's outcome.
    /// </summary>
    public static readonly LanguageTxt
        language                          = new("Idioma", "Language", "Sprache", "Lingua", "Langue"),
        reportSettings                    = new("Configuración de informes", "Report settings",
            "Berichteinstellungen", "Impostazioni dei report", "Paramètres des rapports"),
        companyLogo                       = new("Logotipo de la empresa", "Company logo", "Firmenlogo",
            "Logo aziendale", "Logo de l’entreprise"),
        expertMode                        = new("Modo experto", "Expert mode", "Expertenmodus",
            "Modalità esperto", "Mode expert"),
        serverSettings                    = new("Configuración del servidor", "Server settings", "Servereinstellungen",
            "Impostazioni del server", "Paramètres du serveur"),
        generalSoundSettings              = new("Configuración general de sonido", "General sound settings",
            "Allgemeine Soundeinstellungen", "Impostazioni generali del suono", "Paramètres généraux du son"),
        setAnchorTitle                    = new("cambio de frecuencias de anclaje", "changing anchor frequencies",
            "Ankerfrequenzen ändern", "Modifica delle frequenze di ancoraggio", "Modifier les fréquences d'ancrage"),
        resetToDefaultSettings            = new("Restablecer valores", "Reset to default settings",
            "Auf Standardeinstellungen zurücksetzen", "Ripristina le impostazioni predefinite",
            "Réinitialiser les paramètres par défaut"),
        saveAllSettings                   = new("Guardar toda la configuración", "Save all settings",
            "Alle Einstellungen speichern", "Salvare tutte le impostazioni", "Enregistrer tous les paramètres"),
        languageChangeRestart             = new(
            "El idioma ha sido cambiado. Para aplicar los cambios, smartALF necesita reiniciarse. ¿Desea continuar?",
            "The language has been changed. smartALF needs to restart to apply the changes. Do you want to continue?",
            "Die Sprache wurde geändert. Damit die Änderungen wirksam werden, muss smartALF neu gestartet werden. Möchten Sie fortfahren?",
            "La lingua è stata modificata. Per applicare le modifiche, smartALF deve essere riavviato. Vuoi continuare?",
            "La langue a été modifiée. Pour appliquer les changements, smartALF doit redémarrer. Voulez-vous continuer ?"),
        saveAllSettingsSuccessfully        = new("Todos los ajustes se han guardado correctamente.",
            "All settings have been saved successfully.", "Alle Einstellungen wurden erfolgreich gespeichert.",
            "Tutte le impostazioni sono state salvate correttamente.", "Tous les paramètres ont été enregistrés avec succès."),
        resetAllSettingsSuccessfully    = new(
            "Todos los ajustes se han restablecido y guardado correctamente.",
            "All settings have been reset and saved successfully.",
            "Alle Einstellungen wurden erfolgreich zurückgesetzt und gespeichert.",
            "Tutte le impostazioni sono state ripristinate e salvate correttamente.",
            "Tous les paramètres ont été réinitialisés et enregistrés avec succès.");
}
