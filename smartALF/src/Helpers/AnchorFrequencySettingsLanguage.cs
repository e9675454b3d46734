/*
 * Supplies the fixed user-facing texts for changing anchor frequencies. Each text is a static
 * LanguageTxt built from five translations, passed in the order Spanish, English, German, Italian,
 * French. The class has no methods and no state beyond these fields. The fields are created during
 * the type's static initialization before first use, so callers only read a field.
 */
namespace smartALF.Helpers
{
    public static class AnchorFrequencySettingsLanguage
    {
        public static readonly LanguageTxt title = new LanguageTxt("modificar las frecuencias de anclaje", "Modify anchor frequencies", "Ankerfrequenzen ändern", "Cambiare le frequenze di ancoraggio", "Modifier les fréquences d'ancrage");
        /// <summary>
        /// The {0} in every translation is a composite-format placeholder for the anchor's number.
        /// Formatted with string.Format and the value 3, the English entry reads "Anchor no. 3".
        /// </summary>
        public static readonly LanguageTxt anchorNumber = new LanguageTxt("ancla número {0}", "Anchor no. {0}", "Anker Nr. {0}", "Ancora nr. {0}","Numéro d'ancre {0}");
        /// <summary>
        /// Unlike title and anchorNumber, this field is not readonly. Any code can replace the
        /// instance at run time, and every later reader then gets the replacement.
        /// </summary>
        public static LanguageTxt hearingAidSelectionRequired = new LanguageTxt("Por favor, seleccione primero un audífono para poder realizar ajustes.",
            "Please select a hearing aid first to make settings.",
            "Bitte wählen Sie zuerst ein Hörgerät aus, um Einstellungen vornehmen zu können.",
            "Selezionare prima un apparecchio acustico per poter effettuare le impostazioni.",
            "Veuillez d’abord sélectionner un appareil auditif pour pouvoir effectuer des réglages.");

        /// <summary>
        /// This field is also assignable. Its text says that anchor frequencies cannot change while
        /// a measurement runs and that ALF must be cancelled first. The field only carries the
        /// message; nothing here enforces the rule.
        /// </summary>
        public static LanguageTxt anchorFrequencyChangeBlocked = new LanguageTxt(
            "Las frecuencias de anclaje no se pueden cambiar durante una medición en curso. Cancelar primero ALF para poder modificarlas.",
            "Anchor frequencies cannot be changed during an ongoing measurement. Cancel ALF first to change the anchor frequencies.",
            "Die Ankerfrequenzen können während einer laufenden Messung nicht geändert werden. Brechen Sie zuerst ALF ab, um die Ankerfrequenzen zu ändern.",
            "Le frequenze di ancoraggio non possono essere modificate durante una misurazione in corso. Annullare prima ALF per poterle modificare.",
            "Les fréquences d’ancrage ne peuvent pas être modifiées pendant une mesure en cours. Annulez d’abord ALF pour pouvoir les modifier.");

        public static readonly LanguageTxt explanation = new LanguageTxt("En la configuración de las frecuencias de anclaje puede modificar las distintas frecuencias de anclaje.", "In the anchor frequency settings, you can change the individual anchor frequencies.", "In den Ankerfrequenzeinstellungen können Sie die einzelnen Ankerfrequenzen verändern.", "Nelle impostazioni delle frequenze di ancoraggio è possibile modificare le singole frequenze di ancoraggio.", "Dans les paramètres des fréquences d’ancrage, vous pouvez modifier les différentes fréquences d’ancrage.");
    }
}
