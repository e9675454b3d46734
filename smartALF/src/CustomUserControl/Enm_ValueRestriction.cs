using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace smartALF.CustomUserControl
{
    #region Enumerations

    /// <summary>
    /// This is the Enumeration which describes which type of Value a TextBox supports
    /// </summary>
    public enum Enm_ValueRestriction
    {
        /// <summary>
        /// This Option means there is no restriction applied to the Value = Normal text editing possible
        /// </summary>
        None,
        /// <summary>
        /// This Option means only a numeric Value is supported within the TextBox
        /// </summary>
        Numeric
    }

    #endregion
}
