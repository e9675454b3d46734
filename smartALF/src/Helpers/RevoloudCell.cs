/*
 * Bindable state for one cell of the Revoloud grid. Each notifying property raises PropertyChanged
 * only when the new value differs from the old one, so repeated equal assignments cause no UI
 * updates. Row and Column are plain auto-properties without notification and are meant to be set
 * once in an initializer.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace smartALF.Helpers
{
    public class RevoloudCell : INotifyPropertyChanged
    {
        private bool _isActive;
        public bool _isInProgress;
        /// <summary>
        /// Reads the setting once when the cell is created; later changes to the setting do not
        /// reach existing cells.
        /// </summary>
        private bool _showSymbols = Properties.Settings.Default.RevoloudShowSymbols;
        private string _symbolPath = "/Revoloud/data/map_icons/empty.png";
        /// <summary>
        /// Each cell gets its own light-grey brush instance.
        /// </summary>
        private Brush _cellBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dddddd"));

        public int Row { get; set; }
        public int Column { get; set; }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (_isActive == value)
                {
                    return;
                }

                _isActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }

        public bool ShowSymbols
        {
            get => _showSymbols;
            set
            {
                if (_showSymbols == value)
                {
                    return;
                }

                _showSymbols = value;
                OnPropertyChanged(nameof(ShowSymbols));
            }
        }
        
        public string SymbolPath
        {
            get => _symbolPath;
            set
            {
                if (_symbolPath == value)
                {
                    return;
                }

                _symbolPath = value;
                OnPropertyChanged(nameof(SymbolPath));
            }
        }

        public bool IsInProgress
        {
            get => _isInProgress;
            set
            {
                if (_isInProgress == value)
                {
                    return;
                }

                _isInProgress = value;
                OnPropertyChanged(nameof(IsInProgress));
            }
        }
        
        public Brush CellBackground
        {
            get => _cellBackground;
            set
            {
                // Brush equality here is by reference, so assigning a different brush of the same
                // colour still raises PropertyChanged.
                if (_cellBackground == value)
                {
                    return;
                }

                _cellBackground = value;
                OnPropertyChanged(nameof(CellBackground));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName would fill in the caller's name, but every setter here passes nameof
        /// explicitly.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

}
