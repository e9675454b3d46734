/*
 * A Grid that, while measuring, measures each child against the full constraint and collects its
 * name, column and desired size into a text, then returns the normal Grid measure result;
 * arranging is left to the base Grid.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace smartALF.CustomUserControl.ALFCustomControls
{
    public class ALFGrid : Grid
    {
        protected override Size MeasureOverride(Size constraint)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(this.Name + " children: ");
            foreach (UIElement child in Children)
            {
                child.Measure(constraint);
                sb.AppendLine(string.Format("{0} (column {1}) -> Size {2}", ((FrameworkElement)child).Name, Grid.GetColumn(child), child.DesiredSize));
            }
             // The returned size comes only from the base Grid measure; the per-child Measure
             // calls above feed only the collected text.
             var result = base.MeasureOverride(constraint);

            sb.AppendLine();
            sb.AppendLine(string.Format("Total: Constraint {0} -> Result {1}", constraint, this.DesiredSize));
            String debugText = sb.ToString();

            return result;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            return base.ArrangeOverride(arrangeSize);
        }
    }
}
