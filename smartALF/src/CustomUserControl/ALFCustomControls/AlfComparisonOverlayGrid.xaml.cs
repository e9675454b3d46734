/*
 * Code-behind for a user control whose content comes wholly from its XAML, which the constructor
 * loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace smartALF.CustomUserControl.ALFCustomControls
{
    /// <summary>
    /// Interaction logic for AlfComparisonOverlayGrid.xaml
    /// </summary>
    public partial class AlfComparisonOverlayGrid : UserControl
    {
        public AlfComparisonOverlayGrid()
        {
            InitializeComponent();
        }
    }
}
