/*
 * Wraps a bar-chart rectangle from the control's markup and hands it to callers as a settable
 * property.
 */
using System.Windows.Controls;
using System.Windows.Shapes;

namespace smartALF.CustomUiControls
{
    /// <summary>
    /// Interaction logic for AnpassungResultHorizontalBarChart.xaml
    /// </summary>
    public partial class AnpassungResultHorizontalBarChart : UserControl
    {
        public AnpassungResultHorizontalBarChart()
        {
            InitializeComponent();
            // Has to run after InitializeComponent, which is what assigns ChartRectangle; before
            // that call the field is null.
            this.BarChartRectangle = this.ChartRectangle;
        }
        public Rectangle BarChartRectangle { get; set; }
    }
}
