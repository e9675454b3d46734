/*
 * Registers an attached bool property, IsPseudoHovered, that is false by default and can be
 * carried by any DependencyObject. XAML and code write and read it through the static Set and Get
 * wrappers.
 */
using System.Windows;

namespace smartALF.Helpers
{
    public static class ComboBoxHelper
    {
        public static readonly DependencyProperty IsPseudoHoveredProperty =
            DependencyProperty.RegisterAttached("IsPseudoHovered", typeof(bool), typeof(ComboBoxHelper),
                new UIPropertyMetadata(false));

        public static void SetIsPseudoHovered(DependencyObject element, bool value)
        {
            element.SetValue(IsPseudoHoveredProperty, value);
        }

        public static bool GetIsPseudoHovered(DependencyObject element)
        {
            return (bool)element.GetValue(IsPseudoHoveredProperty);
        }
    }
}
