/*
 * Holds the two logo setting button texts, reset and open file, as static LanguageTxt fields that
 * any code can reassign, because neither is readonly.
 */
namespace smartALF.Helpers
{
    public static class LogoSettingLanguage
    {
        public static LanguageTxt resetLogo = new LanguageTxt("restablecer logotipo", "Reset logo", "Logo zurücksetzen", "reimpostare il logo", "réinitialiser le logo");
        public static LanguageTxt openFile = new LanguageTxt("Abrir archivo", "Open file", "Datei öffnen", "Apri file", "Ouvrir le fichier");
    }
}
