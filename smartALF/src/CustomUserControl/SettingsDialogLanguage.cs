/*
 * Holds message templates for settings whose value is not valid. msgValueNotNumeric takes the
 * setting name as "{0}" and the rejected value as "{1}". useOldValue takes the previous value as
 * "{0}". Each translation keeps the same slots, so one set of format arguments fits every
 * language.
 */
using smartALF.Helpers;

namespace smartALF.CustomUserControl
{
    public static class SettingsDialogLanguage
    {
        public static readonly LanguageTxt msgValueNotNumeric = new LanguageTxt("La configuración de \"{0}\" necesita un valor numérico, pero el valor actual \"{1}\" no es un número.", "Setting \"{0}\" needs a number value - but current value \"{1}\" is no number.", "Einstellung \"{0}\" benötigt einen Zahlenwert - aber der aktuelle Wert \"{1}\" ist keine Zahl.", "L'impostazione \"{0}\" richiede un valore numerico, ma il valore corrente \"{1}\" non è un numero.", "Le réglage \"{0}\" nécessite une valeur numérique - mais la valeur actuelle \"{1}\" n'est pas un nombre.");
        public static readonly LanguageTxt useOldValue        = new LanguageTxt("Este valor no se utiliza, sino el antiguo \"{0}\".", "This value is not used, but the old one \"{0}\".", "Dieser Wert wird nicht verwendet, sondern der alte \"{0}\".", "Questo valore non viene utilizzato, ma il vecchio \"{0}\".", "Cette valeur n'est pas utilisée, mais l'ancienne \"{0}\".");
    }
}
