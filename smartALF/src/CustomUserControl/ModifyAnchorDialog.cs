/*
 * Lets the user pick a new frequency for each anchor slot and stores the choices. The constructor
 * adds one labelled row per entry in Settings.AnchorFrequencies, preset to that entry and offered
 * the Settings.AvailableFrequencies list, and names each row's control "tbAnchor" plus its index.
 * The save handler finds those controls again by the same names, writes their texts back through
 * Settings.SetAnchorFrequencies, asks ALFPage.Instance to fetch frequencies, and closes the
 * dialog.
 */
using smartALF.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace smartALF.CustomUserControl
{
    public class ModifyAnchorDialog : SettingsDialog
    {
        public ModifyAnchorDialog()
        {
            Title = ModifyAnchorDialogLanguage.title.GetText();

            System.Collections.ObjectModel.ReadOnlyCollection<String> sAvailableFrequencies = Settings.AvailableFrequencies;
            System.Collections.ObjectModel.ReadOnlyCollection<String> sAnchorFrequencies    = Settings.AnchorFrequencies;
            String sAnchorNumber = ModifyAnchorDialogLanguage.anchorNumber.GetText();
            // i holds the anchor count and j the row index; with three anchors this builds rows 0,
            // 1 and 2, labelled with the anchor-number text plus 1, 2 and 3.
            for (int i = sAnchorFrequencies.Count, j = 0; j < i; j++)
            {
                BuildRow(String.Format("{0} {1}", sAnchorNumber, j + 1), sAnchorFrequencies[j], j, GridMain, String.Format("tbAnchor{0}", j), Enm_ValueRestriction.None, sAvailableFrequencies);
            }

            // Row 6 comes after the anchor rows; ReportSettingsDialog uses the same index for its
            // button.
            BuildButton(ReportPatientDialogLanguage.save.GetText(), BtnSave_Click, 6, GridMain);
        }

        public void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // The loop must use the same count and name format as the constructor, because each
            // slot is looked up by name. If a name is not found, or the control is not a ComboBox,
            // the `as` cast returns null and reading Text throws.
            int sAnchorCount = Settings.AnchorFrequencies.Count;
            String[] sAnchorFrequencies = new String[sAnchorCount];
            for (int i = 0; i < sAnchorCount; i++)
            {
                ComboBox sComboBox = GridMain.FindName(String.Format("tbAnchor{0}", i)) as ComboBox;
                sAnchorFrequencies[i] = sComboBox.Text;
            }

            // The available list is passed back as it is, so only the anchor choices change.
            Settings.SetAnchorFrequencies(new System.Collections.ObjectModel.ReadOnlyCollection<String>(sAnchorFrequencies), Settings.AvailableFrequencies);

            #pragma warning disable
            // This runs after the settings are written, so anything it reads from Settings already
            // holds the new values. Compiler warnings are turned off only for this call.
            ALFPage.Instance.GetFrequencies();
            #pragma warning restore

            Close();
        }
    }

    public static class ModifyAnchorDialogLanguage
    {
        public static readonly LanguageTxt title        = new LanguageTxt("modificar las frecuencias de anclaje", "Modify anchor frequencies", "Ankerfrequenzen ändern", "Cambiare le frequenze di ancoraggio", "Modifier les fréquences d'ancrage");
        public static readonly LanguageTxt anchorNumber = new LanguageTxt("ancla número", "Anchor no.", "Anker Nr.", "Ancora no.", "Numéro d'ancre");
    }

}
