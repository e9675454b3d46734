/*
 * Lets the user pick which program starts automatically from three checkboxes that act as one
 * exclusive choice, and stores the choice in Properties.Settings.Default.AutomaticProgramStart.
 * The position of the checked box in checkBoxes (0 program selection, 1 smartALF, 2 revoloud) is
 * the index kept in originalSettings. The stored setting uses a different order, so the
 * constructor and both save methods translate between the two. hasSettingsChanged compares the
 * checked position with the index recorded at load or at the last save.
 */
using smartALF.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace smartALF.CustomUserControl.SettingsPages
{
    /// <summary>
    /// Interaction logic for ProgramStartSettings.xaml
    /// </summary>
    public partial class ProgramStartSettings : System.Windows.Controls.Page
    {
        // original program index
        private ProgramSTartSettingsStruct originalSettings;

        // all checkboxes in one list for easy access
        private List<CheckBox> checkBoxes = new List<CheckBox>();

        public ProgramStartSettings()
        {
            InitializeComponent();
            LocalizeStrings();

            // The order of these adds fixes each box's index: 0, 1 and 2 as used by
            // originalSettings and hasSettingsChanged.
            checkBoxes.Add(ProgramSelectionCb);
            checkBoxes.Add(smartALFProgramCb);
            checkBoxes.Add(RevoloudProgramCb);

            // Maps the stored value to an index as 0 -> 0, 2 -> 1, and any other value, including
            // 1, -> 2, so a stored 1 checks the revoloud box.
            switch (Properties.Settings.Default.AutomaticProgramStart)
            {
                case 0:
                    originalSettings.progamIndex = 0;
                    ProgramSelectionCb.IsChecked = true;
                    break;

                case 2:
                    originalSettings.progamIndex = 1;
                    smartALFProgramCb.IsChecked = true;
                    break;

                default:
                    originalSettings.progamIndex = 2;
                    RevoloudProgramCb.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Returns true for the checked box whose position differs from the baseline; if no box is
        /// checked, the loop finds nothing and the result is false.
        /// </summary>
        public bool hasSettingsChanged()
        {
            for (int i = 0; i < checkBoxes.Count; i++)
            {
                if (checkBoxes[i].IsChecked == true) // find the checked on
                {
                    if (originalSettings.progamIndex != i) // if it is not the original value
                        return true;
                }
            }


            return false;
        }

        public void LocalizeStrings()
        {
            ExplanationText.Text = ProgramStartSettingsLanguage.explanation.GetText();
            whichProgramText.Text = ProgramStartSettingsLanguage.header.GetText();
            ProgramSelectionText.Text = ProgramStartSettingsLanguage.programSelection.GetText();
            SaveBtn.Content = CommonLangauge.save.GetText();
        }

        /// <summary>
        /// Clicking a label selects its checkbox, matched by the localized program-selection text
        /// or by the literal names smartALF and revoloud; any other text changes nothing.
        /// </summary>
        private async void Text_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var text = sender as TextBlock;
            if (text.Text == ProgramStartSettingsLanguage.programSelection.GetText())
            {
                ProgramSelectionCb.IsChecked = true;
                smartALFProgramCb.IsChecked = false;
                RevoloudProgramCb.IsChecked = false;
            }
            if (text.Text == "smartALF")
            {
                ProgramSelectionCb.IsChecked = false;
                smartALFProgramCb.IsChecked = true;
                RevoloudProgramCb.IsChecked = false;
            }

            if (text.Text == "revoloud")
            {
                ProgramSelectionCb.IsChecked = false;
                smartALFProgramCb.IsChecked = false;
                RevoloudProgramCb.IsChecked = true;
            }
        }
        /// <summary>
        /// Makes the boxes exclusive: the clicked box ends checked and the others unchecked, so
        /// clicking the already checked box again cannot leave none selected.
        /// </summary>
        private async void Checkbox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            foreach (CheckBox checkbox1 in checkBoxes)
            {
                if (checkbox1 == checkbox)
                {
                    checkbox1.IsChecked = true;
                }
                else
                {
                    checkbox1.IsChecked = false;
                }
            }

        }

        /// <summary>
        /// Maps the index back to the stored value: program selection writes 0, smartALF writes 2,
        /// and the else branch writes 1 for revoloud, which is also taken when no box is checked.
        /// The baseline is updated before Save persists, then the confirmation shows for one
        /// second.
        /// </summary>
        private async void SaveBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ProgramSelectionCb.IsChecked == true)
            {
                originalSettings.progamIndex = 0;
                Properties.Settings.Default.AutomaticProgramStart = 0;
            }
            else if (smartALFProgramCb.IsChecked == true)
            {
                originalSettings.progamIndex = 1;
                Properties.Settings.Default.AutomaticProgramStart = 2;
            }
            else
            {
                originalSettings.progamIndex = 2;
                Properties.Settings.Default.AutomaticProgramStart = 1;
            }

            Properties.Settings.Default.Save();

            this.saveSuccessfullyText.Visibility = Visibility.Visible;
            await Task.Delay(1000);
            this.saveSuccessfullyText.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// Applies the same mapping as SaveBtn_Click to the in-memory settings and the baseline,
        /// with no Save call and no confirmation text.
        /// </summary>
        public void saveProgramStartSettings()
        {
            if (ProgramSelectionCb.IsChecked == true)
            {
                originalSettings.progamIndex = 0;
                Properties.Settings.Default.AutomaticProgramStart = 0;
            }
            else if (smartALFProgramCb.IsChecked == true)
            {
                originalSettings.progamIndex = 1;
                Properties.Settings.Default.AutomaticProgramStart = 2;
            }
            else
            {
                originalSettings.progamIndex = 2;
                Properties.Settings.Default.AutomaticProgramStart = 1;
            }
        }
    }
}
