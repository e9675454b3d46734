/*
 * Code-behind of a WPF user control that fetches two brushes by resource key, then loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for AnpassungTestNameGrid.xaml
    /// </summary>
    public partial class AnpassungTestNameGrid : UserControl
    {

        public AnpassungTestNameGrid()
        {
            // Runs before InitializeComponent, so these keys must resolve outside this control's
            // XAML; a missing key throws.
            _uiLightGray = (Brush)this.FindResource("UiLightGray");
            _uiBlue = (Brush)this.FindResource("UiBlue");
            InitializeComponent();
        }

        private readonly Brush _uiLightGray;
        private readonly Brush _uiBlue;
    }
}
