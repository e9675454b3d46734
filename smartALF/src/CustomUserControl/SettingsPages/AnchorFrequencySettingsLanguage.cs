/*
 * Supplies the anchor frequency settings page texts: its title, a per-anchor label, and two
 * notices for when settings cannot be changed.
 */
using smartALF.Helpers;

namespace smartALF.CustomUserControl.SettingsPages;

public static class AnchorFrequencySettingsLanguage
{
    /// <summary>
    /// anchorNumber carries a {0} composite-format slot in every translation. Formatted with 2, it
    /// reads "Anchor no. 2" in English and "Anker Nr. 2" in German.
    /// </summary>
    public static readonly LanguageTxt
        title                             = new("modificar las frecuencias de anclaje", "Modify anchor frequencies",
            "Ankerfrequenzen ändern", "Cambiare le frequenze di ancoraggio",
            "Modifier les fréquences d'ancrage"),
        anchorNumber = new("ancla número {0}", "Anchor no. {0}", "Anker Nr. {0}", "Ancora nr. {0}",
            "Numéro d'ancre {0}");

    /// <summary>
    /// Unlike the fields above, this field and anchorFrequencyChangeBlocked are not readonly, so
    /// any code can assign a different LanguageTxt to them at run time.
    /// </summary>
    public static LanguageTxt hearingAidSelectionRequired = new LanguageTxt(
        "Por favor, seleccione primero un audífono para poder realizar ajustes.",
        "Please select a hearing aid first to make settings.",
        "Bitte wählen Sie zuerst ein Hörgerät aus, um Einstellungen vornehmen zu können.",
        "Selezionare prima un apparecchio acustico per poter effettuare le impostazioni.",
        "Veuillez d’abord sélectionner un appareil auditif pour pouvoir effectuer des réglages.");

    public static LanguageTxt anchorFrequencyChangeBlocked = new LanguageTxt(
        "Las frecuencias de anclaje no se pueden cambiar durante una medición en curso. Cancelar primero ALF para poder modificarlas.",
        "Anchor frequencies cannot be changed during an ongoing measurement. Cancel ALF first to change the anchor frequencies.",
        "Die Ankerfrequenzen können während einer laufenden Messung nicht geändert werden. Brechen Sie zuerst ALF ab, um die Ankerfrequenzen zu ändern.",
        "Le frequenze di ancoraggio non possono essere modificate durante una misurazione in corso. Annullare prima ALF per poterle modificare.",
        "Les fréquences d’ancrage ne peuvent pas être modifiées pendant une mesure en cours. Annulez d’abord ALF pour pouvoir les modifier.");
}
