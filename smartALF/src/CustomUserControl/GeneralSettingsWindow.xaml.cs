using System.Windows;
using System.Windows.Controls;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for GeneralSettingsWindow.xaml
    /// </summary>
    public partial class GeneralSettingsWindow : Window
    {
    }
}
