/*
 * Holds the fixed wording for the main ALF step screen as shared LanguageTxt values, each built
 * once from five translations. Every entry passes its strings in one order: Spanish, English,
 * German, Italian, French. The same argument position therefore carries the same language across
 * this file and the other language files here, so a new entry must keep that order.
 */
using smartALF.Helpers;

namespace smartALF.ALFSteps;

/// <summary>
/// Has no instance state and no methods. Other code reads the fields directly, and C# runs their
/// initializers once, before the class is first used.
/// </summary>
public static class AlfMainStepLanguage
{
    /// <summary>
    /// The six option entries appear in step order. Volume is second, matching the step 2
    /// audio-book volume in the sound settings. Binaural and control are fifth and sixth, matching
    /// the Step 5 and Step 6 titles elsewhere. seconds is the unit label that goes with
    /// playbackDuration.
    /// </summary>
    public static readonly LanguageTxt
        pageTitle                         = new("audífono", "Hearing Aid", "Hörgerät", "Apparecchi acustici", "Appareil auditif"),
        restartButton = new("reiniciar", "Restart", "Erneut starten", "Ricominciare", "Redémarrer"),
        startButton                       = new("comenzar", "Start", "Starten", "Inizio", "Démarrer"),
        reportButton                      = new("ver informe", "See report", "Report anzeigen", "Mostra il rapporto",
            "Afficher le rapport"),
        testingTheFollowing               = new("se prueba lo siguiente", "Testing the following", "Folgendes wird getestet",
            "Viene testato quanto segue", "Les éléments suivants sont testés"),
        selectButton                      = new("seleccionar fabricante", "Select manufacturer", "Hersteller auswählen",
            "Selezionare il produttore", "Choisir un fabricant"),
        testingTitle                      = new("pasos de la medición ALF", "Steps of ALF measurement",
            "Schritte der ALF Messung", "Fasi della misurazione ALF", "Étapes de la mesure de l'ALF"),
        optionPresets                     = new("preajuste", "Preset", "Voreinstellung", "Verifica dei prerequisiti",
            "Préréglage"),
        optionVolume                      = new("volumen agradable", "Pleasant volume", "Angenehme Lautstärke",
            "Volume piacevole", "Volume sonore agréable"),
        optionGuide                       = new("determinación del mejor oido", "Determination of better ear",
            "Bestimmung besseres Ohr", "Identificazione dell’orecchio migliore", "Détermination meilleure oreille"),
        optionAnchor                      = new("comparación de frecuencias", "Frequency matching", "Frequenz-Abgleich",
            "Confronto delle frequenze", "Réglage de la fréquence"),
        optionBinaural                    = new("equilibrio binaural", "Binaural matching", "Binaural-Abgleich",
            "Bilanciamento binaurale", "Réglage binaural"),
        optionControl                     = new("control", "Control", "Kontrolle", "Controllo", "Contrôle"),
        testingAnchor                     = new("frecuencia ancla", "Anchor", "Anker", "Ancora", "Ancre"),
        playbackDuration = new("tiempo reproducción", "playback", "Abspieldauer", "Tempo di riproduzione",
            "Durée de lecture"),
        seconds                           = new("seg", "sec", "Sek", "Sec", "Sec"),
        JumpTo = new("saltar a", "Jump to", "Springe zu", "Vai a", "Aller à");
}
