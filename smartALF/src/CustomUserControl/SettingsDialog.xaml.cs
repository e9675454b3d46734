using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using smartALF.CustomUserControl.SettingsPages;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for SettingsDialog.xaml
    /// </summary>
    public partial class SettingsDialog : Window
    {
        public SettingsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds one row to the grid: the label in column 0, and in column 1 a text box holding the
        /// value, or a combo box offering the given choices when there are any. The control is
        /// registered under the given name, so that grid.FindName finds it when saving.
        /// </summary>
        protected void BuildRow(string label, string value, int row, Grid grid, string name, Enm_ValueRestriction restriction, ReadOnlyCollection<string> choices)
        {
            EnsureRowAndColumns(row, grid);

            var labelBlock = new TextBlock { Text = label, Margin = new Thickness(5), VerticalAlignment = VerticalAlignment.Center };
            Grid.SetRow(labelBlock, row);
            Grid.SetColumn(labelBlock, 0);
            grid.Children.Add(labelBlock);

            Control control;
            if (choices != null)
            {
                control = new ComboBox { ItemsSource = choices, SelectedItem = value };
            }
            else
            {
                control = new TextBox { Text = value };
            }
            control.Margin = new Thickness(5);
            control.MinWidth = 200;
            Grid.SetRow(control, row);
            Grid.SetColumn(control, 1);
            grid.Children.Add(control);
            grid.RegisterName(name, control);
        }

        /// <summary>
        /// Adds a button in column 1 of the given row that calls the handler when clicked.
        /// </summary>
        protected void BuildButton(string text, RoutedEventHandler handler, int row, Grid grid)
        {
            EnsureRowAndColumns(row, grid);

            var button = new Button { Content = text, Margin = new Thickness(5), MinWidth = 75, HorizontalAlignment = HorizontalAlignment.Right };
            button.Click += handler;
            Grid.SetRow(button, row);
            Grid.SetColumn(button, 1);
            grid.Children.Add(button);
        }

        private static void EnsureRowAndColumns(int row, Grid grid)
        {
            while (grid.ColumnDefinitions.Count < 2)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }
            while (grid.RowDefinitions.Count <= row)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
        }
    }
}
