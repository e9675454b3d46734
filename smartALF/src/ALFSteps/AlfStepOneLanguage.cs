/*
 * Supplies the texts for step one, where the fitter confirms that the hearing aids are preset and
 * worn before the later steps. Each field is a static LanguageTxt given five strings in the order
 * Spanish, English, German, Italian, French.
 */
using smartALF.Helpers;

namespace smartALF.ALFSteps
{
    public static class AlfStepOneLanguage
    {
        /// <summary>
        /// Step title; a field named optionPreset also exists in the step three class, where it
        /// holds a different text.
        /// </summary>
        public static readonly LanguageTxt optionPreset = new LanguageTxt("paso 1: preajuste", "Step 1: Preset", "Schritt 1: Voreinstellung", "Fase 1: Requisiti preliminari", "Étape 1 : Préréglage");

        /// <summary>
        /// Full instruction whose two sentences correspond to the two confirmation texts below:
        /// presetting in the software, then fitting and switching on.
        /// </summary>
        public static readonly LanguageTxt StepCorrectlySet = new LanguageTxt("Asegúrese de que el audífono está preajustado en el software de adaptación. Coloque los audífonos en los oídos del cliente y enciéndalos.",
            "Make sure the hearing aid is preset in the fitting software. Place the hearing aids at the client's ears and turn them on.", 
            "Stellen Sie sicher, dass das Hörgerät in der Anpasssoftware korrekt voreingestellt ist. Bringen Sie die Hörsysteme an den Ohren des Kunden an, und schalten Sie die Geräte ein.",
            "Assicurarsi che l’apparecchio acustico sia correttamente regolato nel software di fitting. Far indossare gli apparecchi acustici al cliente e accendere i dispositivi.", 
            "Assurez-vous que l'appareil auditif est correctement préréglé dans le logiciel d'adaptation. Placez les aides auditives sur les oreilles du patient et mettez les appareils en marche.");

        /// <summary>
        /// Confirmation text matching the presetting sentence of the instruction above.
        /// </summary>
        public static readonly LanguageTxt CheckHearingPrepared = new LanguageTxt("El audífono se conecta al software de adaptación y se preajusta.", "The hearing aid is connected to the fitting software and is preset", "Das Hörgerät ist mit der Anpasssoftware verbunden und ersteingestellt", "L’apparecchio acustico è stato collegato al software di fitting e regolato", "L'aide auditive est connectée au logiciel d'adaptation et réglée pour la première fois.");
        /// <summary>
        /// Confirmation text matching the fitting and switching-on sentence.
        /// </summary>
        public static readonly LanguageTxt CheckStepHearingAid = new LanguageTxt("Se adaptó el audífono al cliente y se encendió.", "The hearing aid is placed on the client's ear and switched on.", "Das Hörgerät wurde dem Kunden eingesetzt und eingeschaltet.", "L’apparecchio acustico è acceso ed è stato applicato al cliente.", "L'appareil auditif a été mis en place et allumé pour le patient.");
       
        /// <summary>
        /// Single-word caption that carries no step-specific wording.
        /// </summary>
        public static readonly LanguageTxt Progress = new LanguageTxt("progreso", "Progress", "Fortschritt", "Progressi", "Progrès");
    }
}
