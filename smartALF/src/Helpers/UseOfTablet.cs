/*
 * Reports whether Windows sees a mouse, through the WinForms SystemInformation.MousePresent
 * property.
 */
using System.Windows;

namespace smartALF.Helpers
{
    public class UseOfTablet
    {
        public UseOfTablet()
        {
        }

        public bool IsMousePresent()
        {
            return System.Windows.Forms.SystemInformation.MousePresent;
        }
    }
}
