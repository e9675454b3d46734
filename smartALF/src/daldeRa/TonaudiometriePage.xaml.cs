/*
 * Code-behind for the pure-tone audiometry page. The constructor fills two side-bar ComboBoxes
 * with labels, puts a styled separator item between neighbours, picks a default selection, and
 * hooks Ctrl+M to show a popup. The click handlers toggle the side bar and hide the popup. They
 * also keep two groups of three buttons mutually exclusive by unchecking the other two in the
 * group.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Linq;
using NAudio.CoreAudioApi;

namespace smartALF
{
    /// <summary>
    /// Interaction logic for TonaudiometriePage.xaml
    /// </summary>

    public partial class TonaudiometriePage : Page
    {
        public TonaudiometriePage()
        {
            InitializeComponent();

            // BUTTONS IN THE SIDE BAR
            var whiteDropDownMenu = new[]
            {
                "60 dB",
                "80 dB",
                "100 dB",
                "800 dB"
            };
            FillWhiteDropDownMenu(whiteDropDownMenu);
            // Separators come after each label, so index 0 is still the first label.
            TonaudiometrieSideBarDropDownMenu.SelectedIndex = 0; //Setting the "60 dB" option to be displayed at pageload

            /* BUTTONS IN THE SIDE BAR */
            var blueDropDownMenu = new[] { "Kopfhörer", "Knochenhörer", "Lautsprecher", "Einsteckhörer", "Freifeldkopfhörer" };
            FillBlueDropDownMenu(blueDropDownMenu);
            // Items run Kopfhörer (0), separator (1), Knochenhörer (2), so index 2 selects
            // "Knochenhörer".
            BlueDropDownMenu.SelectedIndex = 2;

            this.KeyDown += TonaudiometrieWindow_KeyDown;
        }

        private void TonaudiometrieWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Keyboard.Modifiers must equal exactly Control, so Ctrl+Shift+M does not match.
            // Presses of the Ctrl keys themselves are ignored.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key != Key.LeftCtrl && e.Key != Key.RightCtrl)
            {
                // Shows the popup only if it is not already visible; CloseButton_OnClick hides it
                // again.
                if (e.Key == Key.M && !popupLayout.IsVisible)
                {
                    this.popupLayout.Visibility = Visibility.Visible;
                }
            }
        }

        //METHODS

        /* ACTION OF SIDE BAR BUTTON */
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Any state other than Visible, including Hidden, becomes Visible.
            LeftSideBar.Visibility = LeftSideBar.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        /* TEXT FOR SIDE BAR DROP DOWN MENU WITH SEPARATORS */
        private void FillWhiteDropDownMenu(IEnumerable<string> items)
        {
            //PRING SEPARATOR
            var style = Application.Current.FindResource("blackSeparatorStyle") as Style;
            // Last() throws InvalidOperationException on an empty sequence, so callers must pass
            // at least one label.
            var lastParameter = items.Last();

            foreach (var item in items)
            {
                TonaudiometrieSideBarDropDownMenu.Items.Add(item);

                // Labels are compared by value, so any earlier label equal to the last also gets
                // no separator. With four distinct labels the menu ends up with 7 items.
                if (!item.Equals(lastParameter))
                {
                    var sp_sep = new ComboBoxItem
                    {
                        Style = style
                    };

                    TonaudiometrieSideBarDropDownMenu.Items.Add(sp_sep);
                }
            }
        }

        private void FillBlueDropDownMenu(IEnumerable<string> items)
        {
            //PRING SEPARATOR
            var style = Application.Current.FindResource("whiteSeparatorStyle") as Style;
            // The same interleaving as the white menu, but with the white separator style. Five
            // labels give 9 items.
            var lastParameter = items.Last();

            foreach (var item in items)
            {
                BlueDropDownMenu.Items.Add(item);

                if (!item.Equals(lastParameter))
                {
                    var sp_sep = new ComboBoxItem
                    {
                        Style = style
                    };

                    BlueDropDownMenu.Items.Add(sp_sep);
                }
            }
        }

        //EVENT HANDLERS





        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Hidden keeps the popup's layout space, unlike Collapsed.
            popupLayout.Visibility = Visibility.Hidden;
        }

        private void HSButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Only the other two buttons are cleared; the clicked button keeps whatever state the
            // click gave it.
            MCLButton.IsChecked = false;
            UCLButton.IsChecked = false;
        }

        private void MCLButton_OnClick(object sender, RoutedEventArgs e)
        {
            HSButton.IsChecked = false;
            UCLButton.IsChecked = false;
        }

        private void UCLButton_OnClick(object sender, RoutedEventArgs e)
        {
            MCLButton.IsChecked = false;
            HSButton.IsChecked = false;
        }

        private void LeftEarButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The ear buttons form a second exclusive group that works the same way as the
            // HS/MCL/UCL group.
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
    }
}
