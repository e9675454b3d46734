/*
 * Holds the captions and notices for the QR code window as static LanguageTxt values. Each value
 * is built from five translations in the order Spanish, English, German, Italian, French, as the
 * literals show. Some texts contain "\n", which splits a heading such as "GUEST ACCESS:" from its
 * body text. warningPermanentAccess contains a "{0}" slot for the number of days, so its text must
 * go through a formatting step that fills that slot.
 */
using smartALF.Helpers;

namespace smartALF.CustomUserControl
{
    public static class QRCodeWindowLanguage
    {
        public static readonly LanguageTxt openLink                   = new LanguageTxt("abrir el enlace", "Open Link", "Link öffnen", "Aprire il link", "Ouvrir le lien");
        public static readonly LanguageTxt disconnect                 = new LanguageTxt("Desconectar", "Disconnect", "Verbindung trennen", "Disconnettere", "Déconnecter");
        public static readonly LanguageTxt serverStarting             = new LanguageTxt("el servidor está iniciando...", "Server is starting...", "Server wird gestartet...", "Il server è in fase di avvio...", "Le serveur démarre...");
        public static readonly LanguageTxt sameNetworkText            = new LanguageTxt("El dispositivo debe estar en la misma red que el dispositivo en el que se ejecuta smartALF.", "The device must be on the same network as the device running smartALF.", "Das Endgerät muss sich im gleichen Netzwerk befinden wie das Gerät, auf dem smartALF läuft.", "Il dispositivo deve trovarsi sulla stessa rete del dispositivo su cui è in esecuzione smartALF.", "L’appareil doit être sur le même réseau que l’appareil exécutant smartALF.");
        public static readonly LanguageTxt sameNetworkNotice          = new LanguageTxt("Aviso:", "Notice:", "Hinweis:", "Avviso:", "Remarque:");
        /// <summary>
        /// The guest text says that the code stops working after a restart. The permanent text
        /// below is the one that needs a day count.
        /// </summary>
        public static readonly LanguageTxt warningGuestAccess         = new LanguageTxt("ACCESO DE INVITADO:\nEste código solo es válido para esta sesión; dejará de ser válido al reiniciar.", "GUEST ACCESS:\nThis code is only valid for this session; it will become invalid after restart.", "GASTZUGANG:\nDieser Zugangscode ist nur für diese Sitzung gültig. Bei einem Neustart der Software ist er ungültig.", "ACCESSO OSPITE:\nQuesto codice è valido solo per questa sessione; non sarà più valido dopo il riavvio.", "ACCÈS INVITÉ :\nCe code n’est valable que pour cette session ; il ne sera plus valide après le redémarrage.");
        /// <summary>
        /// Every translation keeps "{0}" where the remaining number of days goes. A format call
        /// without an argument for it would throw.
        /// </summary>
        public static readonly LanguageTxt warningPermanentAccess     = new LanguageTxt("ACCESO PERMANENTE:\nEste código es válido durante {0} días. No comparta este código.", "PERMANENT ACCESS:\nThis code is valid for {0} days. Do not share this code.", "DAUERZUGANG:\nDieser Zugangscode ist noch {0} Tage gültig. Geben Sie ihn nicht an Dritte weiter.", "ACCESSO PERMANENTE:\nQuesto codice è valido ancora per {0} giorni. Non condividere questo codice.", "ACCÈS PERMANENT :\nCe code est valable encore {0} jours. Ne partagez pas ce code.");
        public static readonly LanguageTxt permanentAccess            = new LanguageTxt("Acceso permanente", "Permanent access", "Dauerzugang", "Accesso permanente", "Accès permanent");
        public static readonly LanguageTxt guestAccess                = new LanguageTxt("Acceso temporal", "Guest access", "Gastzugang", "Accesso temporaneo", "Accès temporaire");
    }
}
