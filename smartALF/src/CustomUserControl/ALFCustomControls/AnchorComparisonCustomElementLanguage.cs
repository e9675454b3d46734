/*
 * Holds the three button labels of the anchor comparison control; the same strings also exist as
 * separate entries in AlfStepFiveLanguage.
 */
using smartALF.Helpers;

namespace smartALF.CustomUserControl.ALFCustomControls;

public static class AnchorComparisonCustomElementLanguage
{
    public static readonly LanguageTxt
        buttonFrequency                   = new("frecuencia", "Frequency", "Frequenz", "Frequenza", "Fréquence"),
        buttonPlay                        = new("reproducir", "Play", "Abspielen", "Riproduci", "Lire"),
        buttonAdjusted                    = new("ajustado", "Adjusted", "Angepasst", "Adattamento", "Adapté");
}
