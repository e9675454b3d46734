/// <summary>
/// Supplies the info window's texts — version, hardware, left and right earphone, a no-hardware
/// notice and the window title — as static read-only LanguageTxt fields in the same Spanish,
/// English, German, Italian, French order. The class sits in no namespace, so LanguageTxt is
/// reached through the full smartALF.Helpers name.
/// </summary>
public static class infoWindowLanguage
{
    public static readonly smartALF.Helpers.LanguageTxt version = new("versión:", "version:", "Version:", "versione:", "version:");
    public static readonly smartALF.Helpers.LanguageTxt hardware = new("hardware:", "hardware:", "Hardware:", "hardware:", "matériel:");
    public static readonly smartALF.Helpers.LanguageTxt headphoneLeft = new("auricular izquierdo:", "left earphone:", "Linker Kopfhörer:", "cuffia sinistra:", "écouteur gauche:");
    public static readonly smartALF.Helpers.LanguageTxt headphoneRight = new("auricular derecho:", "right earphone:", "Rechter Kopfhörer:", "cuffia destra:", "écouteur droit:");
    public static readonly smartALF.Helpers.LanguageTxt noHardware = new("ningún hardware conectado", "No hardware connected", "Keine Hardware verbunden", "Nessun hardware collegato", "Aucun matériel connecté");
    public static readonly smartALF.Helpers.LanguageTxt info = new("información", "info", "Info", "informazioni", "infos");
};
