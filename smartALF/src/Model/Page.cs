/*
 * Page identifiers numbered implicitly from zero in declaration order, with Übersicht first.
 */
namespace smartALF.Model
{
    public enum Page
    {
        Übersicht,
        Tonaudiometrie,
        Sprachaudiometrie,
        ANL,
        SNR,
        HIT_REM,
        Anpassung,
        LautheitsSkalierung,
        Player,
        Kundendaten,
        ALF,
    }
}
