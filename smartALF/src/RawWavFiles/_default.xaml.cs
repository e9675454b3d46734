using System.Windows;

namespace smartALF.RawWavFiles
{
    /// <summary>
    /// Interaction logic for _default.xaml
    /// </summary>
    public partial class _default : Window
    {
        public _default()
        {
            InitializeComponent();
        }
    }
}
