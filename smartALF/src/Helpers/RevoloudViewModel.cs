/*
 * Provides a fixed grid of 12 RevoloudCell objects, 3 rows by 4 columns, as an observable
 * collection for binding. Each cell starts from RevoloudCell's own defaults.
 */
using System.Collections.ObjectModel;

namespace smartALF.Helpers
{
    public class RevoloudViewModel
    {
        public ObservableCollection<RevoloudCell> Cells { get; set; }

        public RevoloudViewModel()
        {
            // Cells are listed row by row, so a cell's index is Row*4+Column, e.g. Row 2, Column 1
            // is index 9.
            Cells = new ObservableCollection<RevoloudCell>
            {
                new RevoloudCell() { Row = 0, Column = 0 },
                new RevoloudCell() { Row = 0, Column = 1 },
                new RevoloudCell() { Row = 0, Column = 2 },
                new RevoloudCell() { Row = 0, Column = 3 },
                new RevoloudCell() { Row = 1, Column = 0 },
                new RevoloudCell() { Row = 1, Column = 1 },
                new RevoloudCell() { Row = 1, Column = 2 },
                new RevoloudCell() { Row = 1, Column = 3 },
                new RevoloudCell() { Row = 2, Column = 0 },
                new RevoloudCell() { Row = 2, Column = 1 },
                new RevoloudCell() { Row = 2, Column = 2 },
                new RevoloudCell() { Row = 2, Column = 3 },
            };
        }
    }
}
