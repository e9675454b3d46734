using System.Windows;
using System.Windows.Controls;
using smartALF.CustomUserControl.SettingsPages;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for SettingsDialog.xaml
    /// </summary>
    public partial class SettingsDialog : Window
    {
    }
}
