/*
 * Code-behind for a WPF page that fills the test option drop-downs and the word-group display,
 * then lets the user add test columns and device rows, run a measurement and inspect per-item
 * details. Test columns go into DeviceSettingMainSp and device result rows into
 * DeviceTestResultsSP, whose first child is the "Ohne Geräte" item created in the constructor and
 * read back by position. Adding or deleting a test column passes the change to the result rows
 * through UpdateResultItem or RemoveResultItem. Start and Stop swap two grids, and Start replaces
 * one result entry chosen by two static fields. The detail view keeps an unsorted and a sorted
 * copy of its items and redraws from one of them when the toggle changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NAudio.Gui;
using smartALF.CustomUserControl;
using smartALF.CustomUiControls;
using smartALF.Model;
using ProgressBar = System.Windows.Controls.ProgressBar;

namespace smartALF
{
    public partial class AnpassungPage : System.Windows.Controls.Page
    {
        /// <summary>
        /// Option texts for the four white drop-downs, filled in this order by the constructor.
        /// </summary>
        private readonly string[] _sprachtestList = new string[] { "Freiburger (DIN 45621)", "Freiburger (DIN 45622)", "Freiburger (DIN 45623)" };
        private readonly string[] _wiedergabesteuerungList = new string[] { "Eingabegesteuert", "Festen Pausen" };
        private readonly string[] _richtungList = new string[] { "Vorwärts", "Rückwärts", "Zufällig" };
        private readonly string[] _spektralerAusgleichList = new string[] { "Lineare Kurve" };

        private readonly Style _deviceSectionBlackSeparatorStyle = Application.Current.FindResource("LightGreyVerticalSeparator") as Style;

        /// <summary>
        /// Holds 40 entries, the same 20 strings listed twice. The same list is passed to both the
        /// dots grid and the words list.
        /// </summary>
        private readonly List<string> _wordGroupList = new List<string>() { "Boat", "Chalk", "Choice", "Death", "Dime", "Gap", "Goose", "hash", "Hur1", "Jail", "Boa1t", "Chal1k", "Choice1", "Deat1h", "Dime1", "Gap1", "Goose1", "h1ash", "Hur11", "Jail1", "Boat", "Chalk", "Choice", "Death", "Dime", "Gap", "Goose", "hash", "Hur1", "Jail", "Boa1t", "Chal1k", "Choice1", "Deat1h", "Dime1", "Gap1", "Goose1", "h1ash", "Hur11", "Jail1" };

        /// <summary>
        /// Being static, these two fields are shared by every instance of the page.
        /// UpdateMeasureMissingButton reads them, and ItemOfSelectedButtonIndex must refer to an
        /// item before Start is clicked, or that method throws on the null dereference.
        /// </summary>
        public static int SelectedButtonIndex = 0;
        public static AnpassungDeviceTestResultItem ItemOfSelectedButtonIndex;

        /// <summary>
        /// Set from application resources in the constructor and used only by
        /// AdaptDetailViewContent to colour detail rows.
        /// </summary>
        private readonly Brush _greenBrush;
        private readonly Brush _detailViewItemGreyColor;
        private readonly Brush _redBrush;

        /// <summary>
        /// Both lists stay null until InfoButtonOnClick runs, and the toggle handler redraws from
        /// them.
        /// </summary>
        private List<DetailViewResultsItem> _normalDetailViewItems;
        private List<DetailViewResultsItem> _sortedDetailViewItems;

        public AnpassungPage()
        {
            InitializeComponent();
            FillWhiteDropDownMenu(FirstDropDownMenu, _sprachtestList);
            FillWhiteDropDownMenu(SecondDropDownMenu, _richtungList);
            FillWhiteDropDownMenu(ThirdDropDownMenu, _wiedergabesteuerungList);
            FillWhiteDropDownMenu(FourthDropDownMenu, _spektralerAusgleichList);
            FillBlueDropDownMenu(FifthDropDownMenu, new string[] { "Test1", "Test2", "Test3" });
            FillBlueDropDownMenu(WordGroupBox, new string[] { "Wortgruppe1", "Wortgruppe2", "Wortgruppe3" });
            HWordGroupCustomControlGrid.DotsListControl.InitializeDotsListGrid(_wordGroupList);
            HWordGroupCustomControlGrid.WordsList.InitializeWordsListControl(_wordGroupList);
            // The "Ohne Geräte" item is inserted here at position 0 of DeviceTestResultsSP, before
            // any device row can be added.
            CreateWithOutDeviceTestResultsSection();
            _greenBrush = (Brush)FindResource("CustomGreenColor");
            _redBrush = (Brush)FindResource("CustomRedColor");
            _detailViewItemGreyColor = (Brush)FindResource("DetailViewItemGreyColor");
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Any state other than Visible, Hidden included, switches back to Visible. Collapsed
            // also frees the sidebar's layout space.
            LeftSideBar.Visibility = LeftSideBar.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Adds a separator item after every text item that differs from the last one. Three items
        /// give five entries (text, separator, text, separator, text), so the text items sit at
        /// even indices. A duplicate of the last string also gets no separator, and an empty array
        /// makes Last() throw.
        /// </summary>
        private void FillWhiteDropDownMenu(ComboBox comboBox, string[] items)
        {
            Style whiteSeparatorStyle = Application.Current.FindResource("blackSeparatorStyle") as Style;
            string lastItem = items.Last();

            foreach (string item in items)
            {
                comboBox.Items.Add(item);
                if (!item.Equals(lastItem))
                {
                    ComboBoxItem separator = new ComboBoxItem()
                    {
                        Style = whiteSeparatorStyle
                    };
                    comboBox.Items.Add(separator);
                }
            }

            // Index 0 is always a text item, never a separator.
            comboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Same layout as FillWhiteDropDownMenu, but it uses the whiteSeparatorStyle resource.
        /// </summary>
        private void FillBlueDropDownMenu(ComboBox comboBox, string[] items)
        {
            Style whiteSeparatorStyle = Application.Current.FindResource("whiteSeparatorStyle") as Style;
            string lastItem = items.Last();

            foreach (string item in items)
            {
                comboBox.Items.Add(item);
                if (!item.Equals(lastItem))
                {
                    ComboBoxItem separator = new ComboBoxItem()
                    {
                        Style = whiteSeparatorStyle
                    };
                    comboBox.Items.Add(separator);
                }
            }

            comboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Each ear button unchecks the other, so at most one stays checked. The clicked button's
        /// own state is left as the click set it.
        /// </summary>
        private void LeftEarButton_OnClick(object sender, RoutedEventArgs e)
        {
            RightEarButton.IsChecked = false;
        }

        private void RightEarButton_OnClick(object sender, RoutedEventArgs e)
        {
            LeftEarButton.IsChecked = false;
        }
        
        private void StartButton_OnClick(object sender, RoutedEventArgs e)
        {
            DefaultGrid.Visibility = Visibility.Hidden;
            MeasurementsGrid.Visibility = Visibility.Visible;
            // Start uses a MinHeight of 650 and Stop sets it back to 720.
            DevicesMainGrid.MinHeight = 650;
            UpdateMeasureMissingButton();
        }

        private void StopButton_OnClick(object sender, RoutedEventArgs e)
        {
            MeasurementsGrid.Visibility = Visibility.Hidden;
            DefaultGrid.Visibility = Visibility.Visible;
            DevicesMainGrid.MinHeight = 720;

        }

        private void CreateWithOutDeviceTestResultsSection()
        {
            AnpassungDeviceTestResultItem anpassungDeviceTestResultItem = new AnpassungDeviceTestResultItem(0, null)
            {
                HeaderLable = { Text = "Ohne Geräte", IsEnabled = false },
                DeleteButton = { Visibility = Visibility.Hidden }
            };
            
            DeviceTestResultsSP.Children.Insert(0, anpassungDeviceTestResultItem);
        }

        private void NewTestButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Inserts the new column before the last child so that child stays at the end. With
            // one child both branches insert at 0. The else branch also covers an empty panel,
            // where Count - 1 would be -1.
            if (DeviceSettingMainSp.Children.Count > 1)
            {
                DeviceSettingMainSp.Children.Insert(DeviceSettingMainSp.Children.Count - 1, GetElement());
            }
            else
            {
                DeviceSettingMainSp.Children.Insert(0, GetElement());
            }
            
            UpdateResultItem();
        }

        private UIElement GetElement()
        {
            AnpassungTestNameGrid anpassungTestNameGrid = new AnpassungTestNameGrid();
            StackPanel anpassungTestNameAndSeparatorSp = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            Separator deviceNameSeparator = new Separator()
            {
                Style = _deviceSectionBlackSeparatorStyle
            };

            anpassungTestNameGrid.DeleteButton.Click += (sender, args) =>
            {
                // The index is looked up at click time because earlier deletions shift positions.
                // It is read before the Remove call so RemoveResultItem gets the column's position
                // while it is still in the panel.
                int index = DeviceSettingMainSp.Children.IndexOf(anpassungTestNameAndSeparatorSp);
                RemoveResultItem(index);
                DeviceSettingMainSp.Children.Remove(anpassungTestNameAndSeparatorSp);
            };

            anpassungTestNameAndSeparatorSp.Children.Insert(0, anpassungTestNameGrid);
            anpassungTestNameAndSeparatorSp.Children.Insert(1, deviceNameSeparator);

            return anpassungTestNameAndSeparatorSp;
        }

        private void NewDeviceButton_OnClick(object sender, RoutedEventArgs e)
        {
            // When the test panel holds a single child, no device row is added.
            if (DeviceSettingMainSp.Children.Count == 1)
            {
                return;
            }

            DeviceTestResultsSP.Children.Insert(DeviceTestResultsSP.Children.Count - 1, GetAnpassungDeviceTestResultItem());
        }

        private UIElement GetAnpassungDeviceTestResultItem()
        {
            // The row number comes from the test panel's child count. With a count of 3 the header
            // reads "Test Device3" and the constructor gets 2. The "Ohne Geräte" item is passed in
            // when it is at index 0, otherwise null.
            int index = DeviceSettingMainSp.Children.Count;
            AnpassungDeviceTestResultItem withoutDevicesItem = DeviceTestResultsSP.Children[0] is AnpassungDeviceTestResultItem item ? item : null;
            AnpassungDeviceTestResultItem newAnpassungDeviceTestResultItem = new AnpassungDeviceTestResultItem(index - 1, withoutDevicesItem);
            newAnpassungDeviceTestResultItem.HeaderLable.Text = "Test Device" + index;
            
            newAnpassungDeviceTestResultItem.DeleteButton.Click += (sender, args) =>
            {
                // Looks up the current position so the right row is removed after other rows have
                // moved.
                int currentIndex = DeviceTestResultsSP.Children.IndexOf(newAnpassungDeviceTestResultItem);
                DeviceTestResultsSP.Children.RemoveAt(currentIndex);
            };

            return newAnpassungDeviceTestResultItem;
        }

        private void RemoveResultItem(int index)
        {
            int count = DeviceTestResultsSP.Children.Count;
            // Skips the last child of DeviceTestResultsSP, and each result item drops the column
            // at the given index.
            for (int i = 0; i < count - 1; i++)
            {
                if (DeviceTestResultsSP.Children[i] is AnpassungDeviceTestResultItem item)
                {
                    item.RemoveCurrentItem(index);
                }
            }
        }

        private void UpdateResultItem()
        {
            AnpassungDeviceTestResultItem withoutDevicesItem = DeviceTestResultsSP.Children[0] is AnpassungDeviceTestResultItem item ? item : null;
            int withDevicesCount = DeviceSettingMainSp.Children.Count;
            int resultsCount = DeviceTestResultsSP.Children.Count;
            // Runs only when the test panel does not hold exactly one child and at least one
            // result row exists. The "Ohne Geräte" item at index 0 gets null and every other item
            // gets that item, while the last child is skipped.
            if (withDevicesCount != 1 && resultsCount > 1)
            {
                for (int i = 0; i < resultsCount - 1; i++)
                {
                    if (DeviceTestResultsSP.Children[i] is AnpassungDeviceTestResultItem anpassungDeviceTestResultItem)
                    {
                        anpassungDeviceTestResultItem.UpdateAnpassungDeviceTestResultItem(i == 0 ? null : withoutDevicesItem);
                    }
                }
            }
        }

        private void UpdateMeasureMissingButton()
        {
            // The value passed depends on the selected index, so index 2 gives 65.
            var anpassungResultsItem = new AnpassungResultsItem(SelectedButtonIndex * 30 + 5) { Margin = new Thickness(23, 15, 48, 15) };
            // Copies the statics into locals so the delete handler keeps the values from this
            // moment even if the statics change later.
            var selectedItem = ItemOfSelectedButtonIndex;
            var selectedIndex = SelectedButtonIndex;
            anpassungResultsItem.DeleteButton.Click += (sender2, args) =>
            {
                selectedItem.ResultsItemDeleteButton_Click(selectedIndex, selectedItem);
            };
            anpassungResultsItem.InfoButton.Click += InfoButtonOnClick;
            // RemoveAt followed by Insert replaces the entry in place. SelectedButtonIndex must be
            // below the ResultsSP child count, or RemoveAt throws.
            ItemOfSelectedButtonIndex.ResultsSP.Children.RemoveAt(SelectedButtonIndex);
            ItemOfSelectedButtonIndex.ResultsSP.Children.Insert(SelectedButtonIndex, anpassungResultsItem);
        }

        private void InfoButtonOnClick(object sender, RoutedEventArgs e)
        {
            DetailView.Visibility = Visibility.Visible;

            var list = new List<DetailViewResultsItem>();

            // Builds 25 rows, "test text 1" to "test text 25". Every index divisible by 3 is
            // marked correct: 0, 3, …, 24, which makes 9 correct and 16 wrong.
            for (int i = 0; i < 25; i++)
            {
                var item = new DetailViewResultsItem { IsCorrect = i % 3 == 0, TestText = "test text " + (i + 1) };
                list.Add(item);
            }

            _normalDetailViewItems = list;

            // OrderBy puts false before true and is stable, so wrong rows come first in their
            // original order, followed by the correct ones.
            var sortedList = list.OrderBy(o => o.IsCorrect).ToList();

            _sortedDetailViewItems = sortedList;

            AdaptDetailViewContent(_normalDetailViewItems, false);
        }

        /// <summary>
        /// Appends to DetailViewListView without clearing it, so callers clear first when
        /// redrawing. In sorted mode a correct row's green circle is replaced by grey, and its text
        /// is greyed too. Wrong rows are red in both modes.
        /// </summary>
        private void AdaptDetailViewContent(List<DetailViewResultsItem> list, bool isSorted)
        {
            for (int i = 0; i < list.Count; i++)
            {
                var detailViewItem = new AnpassungDetailViewItem
                {
                    TestText = { Text = list[i].TestText }
                };

                if (list[i].IsCorrect)
                {
                    detailViewItem.CheckerCircle.Background = _greenBrush;
                    if (isSorted)
                    {
                        detailViewItem.TestText.Foreground = _detailViewItemGreyColor;
                        detailViewItem.CheckerCircle.Background = _detailViewItemGreyColor;
                    }
                }
                else
                {
                    detailViewItem.CheckerCircle.Background = _redBrush;
                }

                DetailViewListView.Items.Add(detailViewItem);
            }
        }

        private void DetailViewToggleButton_OnClick(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so the indeterminate state matches neither test and
            // leaves the list as it is. Both branches need InfoButtonOnClick to have filled the
            // lists, or list.Count throws.
            if (DetailViewToggleButton.IsChecked == true)
            {
                DetailViewListView.Items.Clear();
                AdaptDetailViewContent(_sortedDetailViewItems, true);
            }

            if (DetailViewToggleButton.IsChecked == false)
            {
                DetailViewListView.Items.Clear();
                AdaptDetailViewContent(_normalDetailViewItems, false);
            }
        }

        private void CloseDetailViewButton_OnClick(object sender, RoutedEventArgs e)
        {
            DetailView.Visibility = Visibility.Hidden;
            // Clearing here lets the next InfoButtonOnClick append to an empty list.
            DetailViewListView.Items.Clear();
        }
    }
}
