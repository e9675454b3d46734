using smartALF.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace smartALF.CustomUserControl.ALFCustomControls
{
    /// <summary>
    /// This class is a workaround for the bug in WPF, which when moving the Width of a column
    /// to* or 1*, the behavior of the Grid breaks completely for Horizontal Scroll Bars:
    ///
    /// https://stackoverflow.com/questions/10423612/grid-with-starred-column-does-not-overflow-in-scrollviewer-insight-please
    ///
    /// This implementation solves this issue by calculating the sum of the widths of all the items
    /// and updating the constraint for the inner children of the grid based on this.
    /// </summary>
    public class ALFWideGrid : Grid
    {
        /// <summary>
        /// Sums the widest child of each column, margins included, and uses that sum as the minimum
        /// width, so star columns inside a ScrollViewer make the grid overflow instead of shrinking
        /// to the viewport.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            try
            {
                var maxWidthPerColumn = new Dictionary<int, double>();

                foreach (UIElement child in Children)
                {
                    var columnIndex = Grid.GetColumn(child);
                    // Children are measured against the original constraint first; their desired
                    // widths decide whether the constraint must grow.
                    child.Measure(constraint);
                    var width = child.DesiredSize.Width;
                    if (child is FrameworkElement fe)
                        width += fe.Margin.Left + fe.Margin.Right;
                    // Keeps one entry per column, the largest width seen, so several children
                    // stacked in one column count once. Example: widths 80 and 120 in column 0
                    // plus 60 in column 1 give a total of 180.
                    maxWidthPerColumn.AddIfMax(columnIndex, width);
                }

                double totalcolumnwidth = maxWidthPerColumn.Values.Sum();

                // Only widens the constraint; a sum of 180 against an available width of 300
                // leaves the constraint unchanged, and the height is never touched.
                var newConstraint = totalcolumnwidth > constraint.Width
                    ? new Size(totalcolumnwidth, constraint.Height)
                    : constraint;

                var desiredSizeMine = base.MeasureOverride(newConstraint);
                // Reports at least the summed width even when base returns less, so the parent
                // ScrollViewer sees the full extent and shows a horizontal bar.
                var desiredSize = totalcolumnwidth > desiredSizeMine.Width
                    ? new Size(totalcolumnwidth, desiredSizeMine.Height)
                    : desiredSizeMine;
                return desiredSize;
            }
            catch (Exception exc)
            {
                const string exceptionMessage = "ALFWideGrid.MeasureOverride error: ";
                ALFLogger.Log(exceptionMessage + exc.FullMessage_ForLog());
                // The error is logged before it is rethrown, so a layout failure appears in the
                // log even if the wrapping exception is caught higher up.
                throw new Exception(exceptionMessage, exc);
            }
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            return base.ArrangeOverride(arrangeSize);
        }
    }
}
