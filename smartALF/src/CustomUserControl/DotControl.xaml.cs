/*
 * Shows a single status dot whose inner part is green when the item was understood and red when it
 * was not.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace smartALF.CustomUserControl;

public partial class DotControl : UserControl
{
    private readonly Brush _greenBrush;
    private readonly Brush _redBrush;
    
    public DotControl()
    {
        // Both brushes are looked up before InitializeComponent, and FindResource throws if a key
        // cannot be found.
        _greenBrush = (Brush)FindResource("CustomGreenColor")!;
        _redBrush = (Brush)FindResource("CustomRedColor")!;
        InitializeComponent();
    }
    
    public void UpdateDotStatus(bool isUnderstood)
    {
        if (isUnderstood)
        {
            OuterBorder.Background = Brushes.Transparent; 
            InnerBorder.Background = _greenBrush;
        }
        else
        {
            OuterBorder.Background = Brushes.Transparent;
            InnerBorder.Background = _redBrush;
        }
    }
}
