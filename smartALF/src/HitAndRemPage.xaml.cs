/*
 * Sets up the page's controls and reacts to its clicks. The constructor fills four drop-down menus
 * and builds two identical level tables with hidden defaults. The handlers switch panel
 * visibility, keep the three ear buttons exclusive, and add a coloured legend entry per start
 * click. Each legend entry's info button opens the same detail view, which the close button hides
 * again. `Item` supplies the row objects whose property names the table columns bind to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Linq;
using smartALF.CustomUserControl;

namespace smartALF
{
    /// <summary>
    /// Interaction logic for HitAndRemPage.xaml
    /// </summary>
    public partial class HitAndRemPage
    {
        /// <summary>
        /// Each array becomes one menu through FillBlueDropDownMenu; the first entry of each is the
        /// one shown as selected at start.
        /// </summary>
        private readonly string[] _messauswahlList = { "REUR", "REUR1" };
        private readonly string[] _pegelList = { "60 dB", "80 dB", "100 dB", "800 dB" };
        private readonly string[] _signalArtList = { "Rauschen1", "Rauschen2", "Rauschen3" };
        private readonly string[] _zielkurveList = { "NAL-NL21", "NAL-NL22", "NAL-NL23" };


        public HitAndRemPage()
        {
            // Must run first: the named controls used below (the boxes, DataGrid, dgSimple and
            // others) are created by it and are null before.
            InitializeComponent();

            FillBlueDropDownMenu(MessauswahlBox, _messauswahlList);
            FillBlueDropDownMenu(PegelBox, _pegelList);
            FillBlueDropDownMenu(SignalartBox, _signalArtList);
            FillBlueDropDownMenu(ZielkurveBox, _zielkurveList);

            // The table area starts collapsed and only appears when ToggleButton2D4D is checked.
            DataGrid.Visibility = Visibility.Collapsed;
            TableTitles.Visibility = Visibility.Collapsed;

            // Each call appends 20 columns and 4 rows, so calling it twice on one grid would
            // duplicate both.
            generate_columns(dgSimple);
            generate_columns(dgSimple1);
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Collapsed rather than Hidden, so the rest of the layout can take the freed space.
            LeftSideBar.Visibility = LeftSideBar.Visibility == Visibility.Visible
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

        /// <summary>
        /// Interleaves a separator item after each entry, so strings sit at even indices and
        /// separators at odd ones; 4 entries give 7 items, with the strings at 0, 2, 4 and 6.
        /// </summary>
        private void FillBlueDropDownMenu(ComboBox comboBox, string[] items)
        {
            // FindResource throws if the key is missing; `as` yields null only when the resource
            // is not a Style.
            var whiteSeparatorStyle = Application.Current.FindResource("whiteSeparatorStyle") as Style;
            // Last() throws InvalidOperationException on an empty array, so every list passed in
            // must have at least one entry.
            var lastItemOfList = items.Last();
            foreach (var item in items)
            {
                comboBox.Items.Add(item);
                // Compared by value, so an earlier entry equal to the last one also gets no
                // separator after it.
                if (!item.Equals(lastItemOfList))
                {
                    var currentComboBoxItem = new ComboBoxItem { Style = whiteSeparatorStyle };
                    comboBox.Items.Add(currentComboBoxItem);
                }
            }

            // Index 0 is always the first string, never a separator.
            comboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// The three ear handlers keep the choice exclusive by clearing the other two; the clicked
        /// button keeps whatever state its own click gave it.
        /// </summary>
        private void LeftEarButton_OnClick(object sender, RoutedEventArgs e)
        {
            RightEarButton.IsChecked = false;
            BothEarsButton.IsChecked = false;
        }

        private void RightEarButton_OnClick(object sender, RoutedEventArgs e)
        {
            LeftEarButton.IsChecked = false;
            BothEarsButton.IsChecked = false;
        }

        private void BothEarsButton_OnClick(object sender, RoutedEventArgs e)
        {
            LeftEarButton.IsChecked = false;
            RightEarButton.IsChecked = false;
        }

        private void StartButton_OnClick(object sender, RoutedEventArgs e)
        {
            var whiteDashedSeparatorStyle = Application.Current.FindResource("LightGreyHorizontalSeparator")
                as Style;

            // The handler is wired before the item is added, so every legend entry opens the same
            // DetailView.
            var currentHitAndRemLegendeItem = new HitAndRemLegendeItem();
            currentHitAndRemLegendeItem.InfoButton.Click += InfoButton_Click;
            // The count includes separators, which decides the colour: with one entry the count is
            // 1, giving Red; with entry, separator, entry it is 3, giving BurlyWood for the third
            // and all later entries.
            var currentItemCount = LegendeItemsStackPanel.Children.Count;
            if (currentItemCount == 0)
            {
                // The first entry gets no separator above it, hence the early return.
                currentHitAndRemLegendeItem.SetColor(Brushes.Aqua);
                LegendeItemsStackPanel.Children.Add(currentHitAndRemLegendeItem);
                return;
            }

            currentHitAndRemLegendeItem.SetColor(currentItemCount == 1 ? Brushes.Red : Brushes.BurlyWood);
            LegendeItemsStackPanel.Children.Add(new Separator { Style = whiteDashedSeparatorStyle });
            LegendeItemsStackPanel.Children.Add(currentHitAndRemLegendeItem);
        }

        private void InfoButton_Click(object sender, RoutedEventArgs e)
        {
            // Stays visible until CloseDetailViewButton_OnClick hides it; further info clicks
            // change nothing.
            DetailView.Visibility = Visibility.Visible;
        }


        private void ToggleButton2D4D_OnClick(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate state (null) takes the collapse
            // branch.
            if (ToggleButton2D4D.IsChecked == true)
            {
                DataGrid.Visibility = Visibility.Visible;
                TableTitles.Visibility = Visibility.Visible;
                
            }
            else
            {
                DataGrid.Visibility = Visibility.Collapsed;
                TableTitles.Visibility = Visibility.Collapsed;
            }
        }

        private void generate_columns(DataGrid dataGrid)
        {
                // The first column is a template rather than a bound text column: every row shows
                // the same HitAndRemLePegelItem with text "60" in red, whatever the row object
                // holds.
                var pegelColumn = new DataGridTemplateColumn();
                pegelColumn.Header = "LE-\nPegel";
             
                // The factory describes the element; the DataGrid creates a fresh instance from it
                // for each cell.
                var PegelItem = new FrameworkElementFactory(typeof(HitAndRemLePegelItem));
                PegelItem.SetValue(HitAndRemLePegelItem.PegelTextProperty, "60");
                PegelItem.SetValue(HitAndRemLePegelItem.DrawColorProperty, Brushes.Red);
            
                var PegelItemTemplate = new DataTemplate();
                PegelItemTemplate.VisualTree = PegelItem;
                pegelColumn.CellTemplate = PegelItemTemplate;
             
                // A fixed width of 45 device-independent units, while the text columns below keep
                // the grid's default width.
                pegelColumn.Width = new DataGridLength(45);
            
                dataGrid.Columns.Add(pegelColumn);

                // Each text column binds by property name to an Item property; the name is only
                // checked at run time, so renaming a property leaves its column empty with only a
                // binding error in the trace output. The "\n" in the headers puts the number and
                // the unit on two lines.
                var Pegel125HzColumn = new DataGridTextColumn();
                Pegel125HzColumn.Header = "125\nHz";
                Pegel125HzColumn.Binding = new System.Windows.Data.Binding("Pegel125Hz");
                dataGrid.Columns.Add(Pegel125HzColumn);

                var Pegel160HzColumn = new DataGridTextColumn();
                Pegel160HzColumn.Header = "160\nHz";
                Pegel160HzColumn.Binding = new System.Windows.Data.Binding("Pegel160Hz");
                dataGrid.Columns.Add(Pegel160HzColumn);

                var Pegel200HzColumn = new DataGridTextColumn();
                Pegel200HzColumn.Header = "200\nHz";
                Pegel200HzColumn.Binding = new System.Windows.Data.Binding("Pegel200Hz");
                dataGrid.Columns.Add(Pegel200HzColumn);

                var Pegel250HzColumn = new DataGridTextColumn();
                Pegel250HzColumn.Header = "250\nHz";
                Pegel250HzColumn.Binding = new System.Windows.Data.Binding("Pegel250Hz");
                dataGrid.Columns.Add(Pegel250HzColumn);

                var Pegel315HzColumn = new DataGridTextColumn();
                Pegel315HzColumn.Header = "315\nHz";
                Pegel315HzColumn.Binding = new System.Windows.Data.Binding("Pegel315Hz");
                dataGrid.Columns.Add(Pegel315HzColumn);

                var Pegel400HzColumn = new DataGridTextColumn();
                Pegel400HzColumn.Header = "400\nHz";
                Pegel400HzColumn.Binding = new System.Windows.Data.Binding("Pegel400Hz");
                dataGrid.Columns.Add(Pegel400HzColumn);

                var Pegel500HzColumn = new DataGridTextColumn();
                Pegel500HzColumn.Header = "500\nHz";
                Pegel500HzColumn.Binding = new System.Windows.Data.Binding("Pegel500Hz");
                dataGrid.Columns.Add(Pegel500HzColumn);

                var Pegel630HzColumn = new DataGridTextColumn();
                Pegel630HzColumn.Header = "630\nHz";
                Pegel630HzColumn.Binding = new System.Windows.Data.Binding("Pegel630Hz");
                dataGrid.Columns.Add(Pegel630HzColumn);

                var pegel800HzColumn = new DataGridTextColumn();
                pegel800HzColumn.Header = "800\nHz";
                pegel800HzColumn.Binding = new System.Windows.Data.Binding("Pegel800Hz");
                dataGrid.Columns.Add(pegel800HzColumn);

                var pegel1kHzColumn = new DataGridTextColumn();
                pegel1kHzColumn.Header = "1\nkHz";
                pegel1kHzColumn.Binding = new System.Windows.Data.Binding("Pegel1kHz");
                dataGrid.Columns.Add(pegel1kHzColumn);

                var pegel1_25kHzColumn = new DataGridTextColumn();
                pegel1_25kHzColumn.Header = "1.25\nkHz";
                pegel1_25kHzColumn.Binding = new System.Windows.Data.Binding("Pegel1_25kHz");
                dataGrid.Columns.Add(pegel1_25kHzColumn);

                var pegel1_6kHzColumn = new DataGridTextColumn();
                pegel1_6kHzColumn.Header = "1.6\nkHz";
                pegel1_6kHzColumn.Binding = new System.Windows.Data.Binding("Pegel1_6kHz");
                dataGrid.Columns.Add(pegel1_6kHzColumn);

                var pegel2kHzColumn = new DataGridTextColumn();
                pegel2kHzColumn.Header = "2\nkHz";
                pegel2kHzColumn.Binding = new System.Windows.Data.Binding("Pegel2kHz");
                dataGrid.Columns.Add(pegel2kHzColumn);

                var pegel2_5kHzColumn = new DataGridTextColumn();
                pegel2_5kHzColumn.Header = "2.5\nkHz";
                pegel2_5kHzColumn.Binding = new System.Windows.Data.Binding("Pegel2_5kHz");
                dataGrid.Columns.Add(pegel2_5kHzColumn);

                var pegel3_15kHzColumn = new DataGridTextColumn();
                pegel3_15kHzColumn.Header = "3.15\nkHz";
                pegel3_15kHzColumn.Binding = new System.Windows.Data.Binding("Pegel3_15kHz");
                dataGrid.Columns.Add(pegel3_15kHzColumn);

                var pegel4kHzColumn = new DataGridTextColumn();
                pegel4kHzColumn.Header = "4\nkHz";
                pegel4kHzColumn.Binding = new System.Windows.Data.Binding("Pegel4kHz");
                dataGrid.Columns.Add(pegel4kHzColumn);

                var pegel6_3kHzColumn = new DataGridTextColumn();
                pegel6_3kHzColumn.Header = "6.3\nkHz";
                pegel6_3kHzColumn.Binding = new System.Windows.Data.Binding("Pegel6_3kHz");
                dataGrid.Columns.Add(pegel6_3kHzColumn);

                var pegel8kHzColumn = new DataGridTextColumn();
                pegel8kHzColumn.Header = "8\nkHz";
                pegel8kHzColumn.Binding = new System.Windows.Data.Binding("Pegel8kHz");
                dataGrid.Columns.Add(pegel8kHzColumn);

                var pegel10kHzColumn = new DataGridTextColumn();
                pegel10kHzColumn.Header = "10\nkHz";
                pegel10kHzColumn.Binding = new System.Windows.Data.Binding("Pegel10kHz");
                dataGrid.Columns.Add(pegel10kHzColumn);

            // Rows go straight into Items, not ItemsSource; WPF throws if ItemsSource is set later
            // while Items is non-empty.
            dataGrid.Items.Add(new Item());
            dataGrid.Items.Add(new Item());
            dataGrid.Items.Add(new Item());
            // This row has all properties null, so its text cells are blank; only the template
            // column still shows its fixed content.
            dataGrid.Items.Add(new Item(true));
        }


        private void CloseDetailViewButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Hidden keeps the layout space reserved, unlike the Collapsed used elsewhere on the
            // page.
            DetailView.Visibility = Visibility.Hidden;
        }
    }

    /// <summary>
    /// Row model for the level tables; its property names must match the binding paths in
    /// generate_columns.
    /// </summary>
    public class Item
    {
        /// <summary>
        /// The default fills all 19 properties with fixed sample strings; true returns at once and
        /// leaves every property null.
        /// </summary>
        public Item(bool lastItem = false)
        {
            if (lastItem) { return; }
            Pegel125Hz = "10";
            Pegel160Hz = "20";
            Pegel10kHz = "30";
            Pegel1_25kHz = "40";
            Pegel1_6kHz = "50";

            Pegel200Hz = "30";
            Pegel1kHz = "40";
            Pegel250Hz = "80";
            Pegel2_5kHz = "70";
            Pegel315Hz = "90";
            Pegel400Hz = "100";
            Pegel500Hz = "200";
            Pegel800Hz = "50";

            Pegel630Hz = "10";
            Pegel2kHz = "75";
            Pegel3_15kHz = "65";
            Pegel4kHz = "55";
            Pegel6_3kHz = "5";
            Pegel8kHz = "0";
        }

        public string Pegel125Hz { get; set; }
        public string Pegel160Hz { get; set; }
        public string Pegel200Hz { get; set; }
        public string Pegel250Hz { get; set; }
        public string Pegel315Hz { get; set; }
        public string Pegel400Hz { get; set; }
        public string Pegel500Hz { get; set; }
        public string Pegel630Hz { get; set; }
        public string Pegel800Hz { get; set; }
        public string Pegel1kHz { get; set; }
        public string Pegel1_25kHz { get; set; }
        public string Pegel1_6kHz { get; set; }
        public string Pegel2kHz { get; set; }
        public string Pegel2_5kHz { get; set; }
        public string Pegel3_15kHz { get; set; }
        public string Pegel4kHz { get; set; }
        public string Pegel6_3kHz { get; set; }
        public string Pegel8kHz { get; set; }
        public string Pegel10kHz { get; set; }
    }
}
