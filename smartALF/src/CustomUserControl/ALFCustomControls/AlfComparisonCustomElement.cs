/*
 * Delegate type for events raised by an AlfComparisonCustomElement, which passes itself as the
 * sender along with plain EventArgs.
 */
using smartALF.Helpers;
using smartALF.Hardware;
using smartALF.Model;
using System;
using System.Windows;
using System.Windows.Controls;


namespace smartALF.CustomUserControl.ALFCustomControls
{
    public delegate void AlfComparisonCustomElement_EventHandler(AlfComparisonCustomElement sender, EventArgs e);
}
