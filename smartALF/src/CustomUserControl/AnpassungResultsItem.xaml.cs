/*
 * Builds one result row whose horizontal bar gets the width passed to the constructor and a fill
 * colour chosen from that width. Both brushes come from application resources.
 */
using System.Windows;
using System.Windows.Controls;
using smartALF.CustomUiControls;
using smartALF.Helpers;
using smartALF.Properties;
using System.Windows.Media;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for AnpassungResultsItem.xaml
    /// </summary>
    public partial class AnpassungResultsItem

    {
        ///MEMBERVARIABLES
    #region MemberVariables
       
        public readonly Brush _customGreenBrushColor = Application.Current.FindResource("CustomGreenColor") as Brush;
        /// <summary>
        /// FindResource throws when the key is missing, and "as" yields null if the resource is not
        /// a Brush.
        /// </summary>
        private readonly Brush _customRedBrushColor = Application.Current.FindResource("CustomRedColor") as Brush;
        #endregion

        ///METHODS
        #region CustomElementImplementation
        public AnpassungResultsItem(double barChartWidth)
        {
            InitializeComponent();
            AnpassungResultHorizontalBarChart.BarChartRectangle.Width = barChartWidth;
            // Widths below 80 get the red brush. For example, 79.5 gives red, while 80 and above
            // give green.
            AnpassungResultHorizontalBarChart.BarChartRectangle.Fill = barChartWidth < 80 ? _customRedBrushColor : _customGreenBrushColor;
        }
        #endregion
    }
}
