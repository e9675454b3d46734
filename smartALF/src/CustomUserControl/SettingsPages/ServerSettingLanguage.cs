/*
 * Supplies the server settings page texts: an explanation, the auto-start question, and the labels
 * and notice for the permanent access code and its validity period.
 */
using smartALF.Helpers;

namespace smartALF.CustomUserControl.SettingsPages;

public static class ServerSettingLanguage
{
    /// <summary>
    /// explanation and automaticStart share one declaration without readonly, so both references
    /// can be replaced at run time, unlike the entries in the block below. automaticStart is
    /// phrased as a yes-or-no question.
    /// </summary>
    public static LanguageTxt
        explanation = new LanguageTxt(
            "En la configuración del servidor puede ajustar la vista del cliente en el navegador.",
            "In the server settings, you can configure the client view in the browser.",
            "In den Servereinstellungen können Sie Einstellungen für die Kundenansicht im Browser vornehmen.",
            "Nelle impostazioni del server è possibile configurare la vista cliente nel browser.",
            "Dans les paramètres du serveur, vous pouvez configurer la vue client dans le navigateur."),
        automaticStart                    = new LanguageTxt(
            "¿Debe iniciarse el servidor automáticamente al iniciar el software?",
            "Should the server start automatically when the software starts?",
            "Soll der Server beim Start der Software automatisch gestartet werden?",
            "Il server deve avviarsi automaticamente all’avvio del software?",
            "Le serveur doit-il démarrer automatiquement au lancement du logiciel?");

    /// <summary>
    /// oneDay, oneWeek and oneMonth are worded as choices for permanentAccessValidity and use the
    /// numeral form "1 day", unlike the sentence-following forms in DoNotSHowAgainLanguage.
    /// regeneratePermanentAccessCodeInfo holds two paragraphs split by \n\n. The first says
    /// regenerating invalidates the current code. The second limits the action to codes that were
    /// actually shared, because an expired code is replaced when the server starts.
    /// </summary>
    public static readonly LanguageTxt
        permanentAccessValidity           = new("Periodo de validez del acceso permanente:",
            "Validity period of the permanent access:", "Gültigkeitszeitraum des Dauerzugangs:",
            "Periodo di validità dell’accesso permanente:", "Période de validité de l’accès permanent :"),
        regenerateButton                  = new("Regenerar", "Regenerate", "Neu generieren", "Rigenera", "Régénérer"),
        regeneratePermanentAccessLabel    = new("Regeneración del código de acceso permanente:",
            "Regeneration of the permanent access code:", "Neugenerierung des Dauerzugangscodes:",
            "Rigenerazione del codice di accesso permanente:",
            "Régénération du code d’accès permanent :"),
        oneDay                            = new("1 día", "1 day", "1 Tag", "1 giorno", "1 jour"),
        oneWeek                           = new("1 semana", "1 week", "1 Woche", "1 settimana", "1 semaine"),
        oneMonth                          = new("1 mes", "1 month", "1 Monat", "1 mese", "1 mois"),
        regeneratePermanentAccessCodeInfo = new(
            "Si ha proporcionado el código de acceso permanente a clientes, puede generar uno nuevo aquí. El código de acceso permanente actual se invalidará automáticamente.\n\nUtilice esta función solo si el código ha sido realmente compartido. Si el código de acceso permanente expira normalmente, se generará automáticamente uno nuevo al iniciar el servidor.",
            "If you have shared the permanent access code with clients, you can generate a new one here. The current permanent access code will be automatically invalidated.\n\nOnly use this function if the code has actually been shared. If the permanent access code expires normally, a new one will be generated automatically when the server starts.",
            "Falls Sie den Dauerzugangscode an Kunden weitergegeben haben, können Sie hier einen neuen generieren. Der bisherige Dauerzugangscode wird dabei automatisch ungültig.\n\nBitte nutzen Sie diese Funktion nur, wenn der Code tatsächlich weitergegeben wurde. Läuft der Dauerzugangscode regulär ab, wird beim Start des Servers automatisch ein neuer Code erstellt.",
            "Se il codice di accesso permanente è stato fornito ai clienti, è possibile generarne uno nuovo qui. L’attuale codice di accesso permanente verrà automaticamente invalidato.\n\nUtilizzare questa funzione solo se il codice è stato effettivamente condiviso. Se il codice di accesso permanente scade normalmente, ne verrà generato automaticamente uno nuovo all’avvio del server.",
            "Si vous avez communiqué le code d’accès permanent à des clients, vous pouvez en générer un nouveau ici. Le code d’accès permanent actuel sera automatiquement invalidé.\n\nUtilisez cette fonction uniquement si le code a réellement été partagé. Si le code d’accès permanent expire normalement, un nouveau sera généré automatiquement au démarrage du serveur.");
}
