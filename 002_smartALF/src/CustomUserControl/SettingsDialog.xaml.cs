using System.Windows;
using System.Windows.Controls;
using smartALF.CustomUserControl.SettingsPages;
using smartALF.HelperClasses;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for SettingsDialog.xaml
    /// </summary>
    public partial class SettingsDialog : Window
    {
    }
}
