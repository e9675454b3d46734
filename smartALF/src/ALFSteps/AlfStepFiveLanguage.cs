/*
 * Supplies the text for step 5, binaural matching: the instruction paragraph, a warning shown
 * before the procedure, the choice between two signal presentation modes, and the button labels.
 * Entries use the same five-language argument order as the other language files, with Spanish
 * first and French last.
 */
using smartALF.Helpers;

namespace smartALF.ALFSteps;

/// <summary>
/// Holds text only, as static readonly fields, with no logic of its own.
/// </summary>
public static class AlfStepFiveLanguage
{
    /// <summary>
    /// customerFrequencies embeds \n breaks, so each translation splits into three instructions.
    /// The first asks whether the signal sounds centred, the second says to adjust only the ear not
    /// used for frequency matching, and the third says to lower the level on the side where the
    /// sound is heard, otherwise raise it. optionParallel and optionAlternating are the two answers
    /// under optionPlaybackPattern. buttonFrequency, buttonPlay and buttonAdjusted repeat the
    /// strings in AnchorComparisonCustomElementLanguage but are separate objects. A wording change
    /// must therefore be made in both classes for the two to stay alike.
    /// </summary>
    public static readonly LanguageTxt
        customerFrequencies               = new(
            "Las frecuencias se reproducen simultáneamente a ambos lados del oído del cliente. Durante la prueba, pregunte al cliente si percibe la señal como si estuviera en el medio (mismo volumen).\nAjuste el nivel de la frecuencia probada si no es igual solamente en el oído en el que no realizó el ajuste de frecuencia.\nSi la señal se percibe en el oído opuesto, disminuya el nivel en ese lado, de lo contrario aumente el nivel.",
            "The frequencies are played back to the client simultaneously on both sides of the ear. During the test, ask the client whether the signal is perceived as being in the middle (same loudness).\nAdjust the level of the tested frequency if it is not equal ONLY on the ear on which you did not perform the frequency adjustment.\nIf the signal is perceived on the opposite ear, decrease the level on that side, otherwise increase the level.",
            "Dem Kunden werden die Frequenzen zeitgleich auf beiden Ohrseiten abgespielt. Fragen sie während der Durchführung, ob das Signal mittig (gleichlaut) wahrgenommen wird.\nPassen Sie den Pegel der untersuchten Frequenz bei Ungleichheit NUR auf dem Ohr an, auf dem Sie nicht die Frequenzanpassung durchgeführt haben.\nWenn das Signal auf dem Gegenohr wahrgenommen wird, verringern Sie den Pegel auf dieser Seite, andernfalls erhöhen Sie den Pegel. ",
            "Le frequenze vengono riprodotte contemporaneamente su entrambe le orecchie. Durante la procedura, chiedere al paziente se il segnale viene percepito al centro (con uguale intensità in entrambe le orecchie).\nSe il segnale non è percepito al centro, regolare il livello della frequenza in esame esclusivamente sull'orecchio sul quale non è stato eseguito il confronto delle frequenze.\nSe il segnale viene percepito sull’orecchio opposto, ridurre il livello su quel lato; in caso contrario, aumentarlo.",
            "Les fréquences sont jouées simultanément des deux côtés de l'oreille du client. Demandez pendant l'exécution si le signal est perçu au milieu (même son). \nAjustez le niveau de la fréquence examinée en cas d'inégalité UNIQUEMENT sur l'oreille sur laquelle vous n'avez pas effectué l'ajustement de fréquence.\nSi le signal est perçu par l'oreille opposée, diminuez le niveau de ce côté, sinon, augmentez le niveau."),
        titleAttention                    = new(
            "ATENCIÓN: Antes de realizar la operación, desacople el lado derecho y el izquierdo en el software del fabricante.",
            "ATTENTION: Before performing the procedure, decouple the right and left hearing aids in the manufacturer's software.",
            "ACHTUNG: Entkoppeln Sie vor der Durchführung das rechte und linke Hörgerät in der Herstellersoftware.",
            "ATTENZIONE: prima di avviare la procedura, disaccoppiare gli apparecchi acustici destro e sinistro nel software del produttore.",
            "ATTENTION : avant de procéder, découplez les appareils auditifs droit et gauche dans le logiciel du fabricant."),
        optionPlaybackPattern             = new("presentación de la señal", "Signal presentation",
            "Signaldarbietung", "Presentazione del segnale", "Présentation du signal"),
        optionParallel                    = new("binaural", "Binaural", "Binaural", "Binaurale", "Binaural"),
        optionAlternating                 = new("alternando", "Alternating", "Alternierend", "Alternato", "Alternance"),
        buttonFrequency                   = new("frecuencia", "Frequency", "Frequenz", "Frequenza", "Fréquence"),
        buttonPlay                        = new("reproducir", "Play", "Abspielen", "Riproduci", "Lire"),
        buttonAdjusted                    = new("ajustado", "Adjusted", "Angepasst", "Adattamento", "Adapté"),
        optionBinaural                    = new("paso 5: coincidencia binaural", "Step 5: Binaural matching",
            "Schritt 5: Binaural-Abgleich", "Fase 5: Bilanciamento binaurale", "Étape 5 : Ajustement binaural");
}
