/*
 * Loads a layout defined entirely in XAML; the code-behind only calls InitializeComponent and adds
 * no state or behavior.
 */
using System.Windows;
using System.Windows.Controls;
using smartALF.CustomUiControls;
using smartALF.Helpers;
using smartALF.Properties;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for LoudnessScalingControl.xaml
    /// </summary>
    public partial class LoudnessScalingControl
    {
        ///METHODS
        #region CustomElementImplementation
        public LoudnessScalingControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
