/*
 * Holds the two button labels of the logo setting, for resetting the logo and opening a file; both
 * fields are assignable, not readonly.
 */
using smartALF.Helpers;

namespace smartALF.CustomUserControl.SettingsPages;

public static class LogoSettingLanguage
{
    public static LanguageTxt resetLogo = new LanguageTxt("restablecer logotipo", "Reset logo",
        "Logo zurücksetzen", "reimpostare il logo", "réinitialiser le logo");

    public static LanguageTxt openFile = new LanguageTxt("Abrir archivo", "Open file",
        "Datei öffnen", "Apri file", "Ouvrir le fichier");
}
