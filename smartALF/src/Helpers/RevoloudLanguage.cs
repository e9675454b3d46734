/*
 * Holds the texts of the revoloud measurement workflow. They cover choosing the hearing fields to
 * measure and how the customer answers (browser view or integrated scale window). They also cover
 * starting, continuing or restarting a measurement, and waiting for an answer from the
 * browser-based customer view. Each field is a static readonly LanguageTxt built only from string
 * literals, with translations in Spanish, English, German, Italian, French order.
 */
using System.Linq;
using static System.Net.Mime.MediaTypeNames;

namespace smartALF.Helpers
{
    public static class RevoloudLanguage
    {
        /// <summary>
        /// A status message that names the customer view in the browser. It applies to the browser
        /// answer channel offered in customerResponseView, not to the integrated window.
        /// </summary>
        public static readonly LanguageTxt waitingForCustomerResponse = new LanguageTxt("Esperando una respuesta del cliente mediante la vista del cliente en el navegador.", "Waiting for a response from the customer via the customer view in the browser.", "Es wird auf eine Antwort vom Kunden mittels der Kundenansicht im Browser gewartet.", "In attesa di una risposta del cliente tramite la vista cliente nel browser.", "En attente d'une réponse du client via la vue client dans le navigateur.");
        public static readonly LanguageTxt loudnessPerceptionComparison = new LanguageTxt("Percepción de sonoridad en comparación con una persona con audición normal", "Loudness perception compared to a normal-hearing person", "Lautheitswahrnehmung im Vergleich zum Normalhörenden", "Percezione della sonorità rispetto a una persona normoudente", "Perception de la sonie par rapport à une personne normo-entendante");
        public static readonly LanguageTxt revoloudMeasurementSettings = new LanguageTxt("Seleccione aquí los ajustes de la medición revoloud e inicie la medición.", "Select the settings for the revoloud measurement here and start the measurement.", "Wählen Sie hier die Einstellungen der revoloud Messung aus und starten Sie die Messung.", "Selezionare qui le impostazioni della misurazione revoloud e avviare la misurazione.", "Sélectionnez ici les paramètres de la mesure revoloud et démarrez la mesure.");
        public static readonly LanguageTxt hearingFieldsToMeasure = new LanguageTxt("Campos auditivos a medir:", "Hearing fields to be measured:", "Zu messende Hörfelder:", "Campi uditivi da misurare:", "Champs auditifs à mesurer :");
        /// <summary>
        /// Works with hearingFieldsToMeasure: it states that starting needs at least one hearing
        /// field selected. The field holds only the message; nothing in this class enforces the
        /// rule.
        /// </summary>
        public static readonly LanguageTxt selectAtLeastOneHearingField = new LanguageTxt("Debe seleccionar al menos un campo auditivo para iniciar la medición.", "You must select at least one hearing field to start the measurement.", "Sie müssen mindestens ein Hörfeld auswählen, um die Messung zu starten.", "È necessario selezionare almeno un campo uditivo per avviare la misurazione.", "Vous devez sélectionner au moins un champ auditif pour démarrer la mesure.");
        /// <summary>
        /// resume is the label for the continue choice that resumeQuestion offers against a
        /// restart.
        /// </summary>
        public static readonly LanguageTxt resume = new LanguageTxt("continuar", "Continue", "Fortfahren", "Proseguire", "Continuer");
        public static readonly LanguageTxt resumeQuestion = new LanguageTxt("¿Desea continuar o reiniciar la medición?", "Would you like to continue or restart the measurement?", "Möchten Sie die Messung fortsetzen oder neu starten?", "Desidera proseguire la misurazione o ricominciarla?", "Souhaitez-vous poursuivre ou redémarrer la mesure ?");
        /// <summary>
        /// States that restarting discards the previous measurement's data and asks for
        /// confirmation. The text therefore belongs before a restart is carried out, not after.
        /// </summary>
        public static readonly LanguageTxt restartQuestion = new LanguageTxt("Si reinicia la medición, se perderán los datos de la medición anterior. ¿Desea reiniciarla?", "If you restart the measurement, the data from the previous measurement will be lost. Do you want to restart?", "Wenn Sie die Messung neu starten, gehen die Daten der vorherigen Messung verloren. Möchten Sie die Messung wirklich neu starten?", "Se si riavvia la misurazione, i dati della misurazione precedente andranno persi. Desidera riavviare la misurazione?", "Si vous redémarrez la mesure, les données de la mesure précédente seront perdues. Voulez-vous vraiment redémarrer la mesure?");
        /// <summary>
        /// Offers two answer channels: the browser customer view and the integrated scale window.
        /// integratedWindow and showIntegratedScale both label the second channel.
        /// </summary>
        public static readonly LanguageTxt customerResponseView = new LanguageTxt("¿Desea utilizar la vista del cliente en el navegador o la ventana de escala integrada para la respuesta del cliente?", "Would you like to use the customer view in the browser or the integrated scale window for the customer's response?", "Möchten Sie die Kundenansicht im Browser oder das integrierte Skalenfenster für die Antwort des Kunden verwenden?", "Desidera utilizzare la vista cliente nel browser o la finestra della scala integrata per la risposta del cliente?", "Souhaitez-vous utiliser la vue client dans le navigateur ou la fenêtre d’échelle intégrée pour la réponse du client?");
        public static readonly LanguageTxt integratedWindow = new LanguageTxt("Ventana integrada", "Integrated window", "Integriertes Fenster", "Finestra integrata", "Fenêtre intégrée");
        /// <summary>
        /// Button text for starting a measurement, the action revoloudMeasurementSettings asks the
        /// user to take after choosing settings.
        /// </summary>
        public static readonly LanguageTxt startMeasurement = new LanguageTxt("Iniciar medición", "Start measurement", "Messung starten", "Avvia misurazione", "Démarrer la mesure");
        public static readonly LanguageTxt showIntegratedScale = new LanguageTxt("Mostrar escala integrada", "Show integrated scale", "Integrierte Skala anzeigen", "Mostra scala integrata", "Afficher l'échelle intégrée");
    }
}
