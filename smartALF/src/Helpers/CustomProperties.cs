/*
 * Registers an attached bool property, IsStepEnabled, that is true unless set otherwise, with
 * static Set and Get wrappers for any UIElement.
 */
using System.Windows;

namespace smartALF.Helpers
{
    public static class CustomProperties
    {
        public static readonly DependencyProperty IsStepEnabledProperty =
            DependencyProperty.RegisterAttached("IsStepEnabled", typeof(bool), typeof(CustomProperties),
                new PropertyMetadata(true));

        public static void SetIsStepEnabled(UIElement element, bool value)
        {
            element.SetValue(IsStepEnabledProperty, value);
        }

        public static bool GetIsStepEnabled(UIElement element)
        {
            return (bool)element.GetValue(IsStepEnabledProperty);
        }
    }
}
