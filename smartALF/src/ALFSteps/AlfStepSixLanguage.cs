/*
 * Supplies the step 6 control texts: the step title, the instruction to re-check overall loudness
 * with an audio book, the playback label, and the confirmation line for the customer's rating.
 */
using smartALF.Helpers;

namespace smartALF.ALFSteps;

public static class AlfStepSixLanguage
{
    /// <summary>
    /// The 65 dB level and the G80 control appear only inside the instruction wording; nothing here
    /// reads or sets a level from them. checkPleasantlyLoud uses escaped \" quotes, so the rating
    /// phrase appears in quotation marks in every language.
    /// </summary>
    public static readonly LanguageTxt
        optionControl      = new("paso 6: verificación", "Step 6: Control", "Schritt 6: Kontrolle",
            "Fase 6: Controllo", "Étape 6 : Contrôle"),
        title             = new(
            "Para comprobar el volumen general, reproduce de nuevo un audiolibro a un nivel medio (65 dB) y pregunta si el volumen es medio alto. Si está demasiado alto, reduce el control G80 en el software del fabricante.",
            "To check the overall volume, play an audio book again at a medium level (65 dB) and ask if the volume is medium loud. If it is too loud, reduce the G80 control in the manufacturer's software.",
            "Spielen Sie zur Kontrolle der Gesamtlautstärke erneut ein Hörbuch bei einem mittleren Pegel (65 dB) ab und fragen Sie, ob die Lautstärke mittellaut ist. Sollte es zu laut sein, reduzieren Sie den G80-Steller in der Herstellersoftware",
            "Per verificare il volume complessivo, riprodurre un audiolibro a un livello medio (65 dB) e chiedere al cliente se il volume risulta medio-alto. Se è troppo alto, ridurre il livello dei G80 nel software dell’apparecchio acustico.",
            "Pour contrôler le volume global, faites jouer à nouveau un livre audio à un niveau moyen (65 dB) et demandez si le volume est moyen. S'il est trop fort, réduisez le réglage du G80 dans le logiciel du fabricant."),
        playback           = new("reproducción de sonido", "Sound playback", "Soundwiedergabe", "Riproduzione del suono", "Lecture du son"),
        checkPleasantlyLoud = new(
            "El cliente califica el volumen como \"agradablemente medio\".", "Customer rates the volume as \"pleasantly loud\".",
            "Kunde bewertet die Lautstärke als \"angenehm laut\".", "Il cliente giudica il volume \"piacevolmente forte\".",
            "Le client estime que le volume est \"agréablement fort\".");
}
