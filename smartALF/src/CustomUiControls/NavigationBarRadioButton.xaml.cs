/*
 * A radio button for the navigation bar that carries a Page object alongside its checked state.
 */
using System.Windows.Controls;
using smartALF.Model;

namespace smartALF.CustomUiControls
{
    public class NavigationBarRadioButton : RadioButton
    {
        public Model.Page Page { get; set; }
    }
}
