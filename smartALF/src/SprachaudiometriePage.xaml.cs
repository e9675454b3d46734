/*
 * Builds a setup page for the Sprachaudiometrie test. Its combo boxes are filled from fixed string
 * lists, with separator items between entries, and the word list is handed to the word-group
 * control. Two groups of toggle buttons are kept mutually exclusive by hand. Start and Stop swap
 * between a setup grid and a measuring grid, and Start copies the step one selections to step two.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using smartALF.CustomUserControl;

namespace smartALF;

public partial class SprachaudiometriePage : Page
{
    readonly string[] _sprachtestList =
    {
        "Freiburger (DIN 45621)",
        "Freiburger (DIN 45622)",
        "Freiburger (DIN 45623)"


    };

    readonly string[] _wiedergabesteuerungList = { "Eingabegesteuert", "Festen Pausen" };
    readonly string[] _richtungList = { "Vorwärts", "Rückwärts", "Zufällig" };
    readonly string[] _spektralerAusgleichList = { "Lineare Kurve" };
    /// <summary>
    /// Holds 40 words in four rows of ten. The same list feeds both the dots grid and the words
    /// list.
    /// </summary>
    readonly List<string> _wordGroupList = new()
    {
        "Boat", "Chalk", "Choice", "Death", "Dime", "Gap", "Goose", "hash", "Hur1", "Jail",
        "Boa1t", "Chal1k", "Choice1", "Deat1h", "Dime1", "Gap1", "Goose1", "h1ash", "Hur11", "Jail1",
        "Bonn", "Mannheim", "Darmstadt", "Duisburg", "Berlin", "Köln", "FFM", "BN", "DA", "DI",
        "Bonn1", "Mannheim2", "Darmstadt3", "Duisburg4", "Berlin5", "Köln6", "FFM7", "BN8", "DA9", "DI10",
    };
    readonly string[] _pegelList = { "60 dB", "80 dB", "100 dB", "800 dB" };
    readonly string[] _wandlerList = { "Wandler-LL", "Kopfhörer", "Lautsprecher", "Freifeldkopfhörer" };
    readonly string[] _modusList = { "Wortgruppe" };

    public SprachaudiometriePage()
    {


        InitializeComponent();
        // These calls must come after InitializeComponent, because that call creates the combo
        // boxes.
        FillWhiteDropDownMenu(SprachtestComboBox, _sprachtestList);
        FillWhiteDropDownMenu(WiedergabesteuerungComboBox, _wiedergabesteuerungList);
        FillWhiteDropDownMenu(RichtungComboBox, _richtungList);
        FillWhiteDropDownMenu(SpektralerAusgleichComboBox, _spektralerAusgleichList);
        FillBlueDropDownMenu(FirstComboBox, _wandlerList);
        FillBlueDropDownMenu(SecondComoBox, _modusList);
        FillBlueDropDownMenu(SpracheDropDownMenuStepOne, _pegelList);
        FillBlueDropDownMenu(StoergeraeuschDropDownMenuStepOne, _pegelList);
        FillBlueDropDownMenu(VertaeubungBarDropDownMenuStepOne, _pegelList);

        // Step two combo boxes are filled from the same lists as step one, separators included, so
        // indexes line up between steps.
        FillBlueDropDownMenu(SpracheDropDownMenuStepTwo, _pegelList);
        FillBlueDropDownMenu(StoergeraeuschDropDownMenuStepTwo, _pegelList);
        FillBlueDropDownMenu(VertaeubungBarDropDownMenuStepTwo, _pegelList);

        // Sets the starting choice in each exclusive group; the click handlers keep exactly one
        // button checked from then on.
        HvButton.IsChecked = true;
        LeftEarButton.IsChecked = true;

       
        WordGroupCustomControl.DotsListControl.InitializeDotsListGrid(_wordGroupList);
        WordGroupCustomControl.WordsList.InitializeWordsListControl(_wordGroupList); // Provide the actual word list
       
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // Any state other than Visible, including Hidden, switches the bar to Visible.
        LeftSideBar.Visibility = LeftSideBar.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// Adds raw strings with a black-styled separator after every entry not equal to the last. For
    /// _pegelList the order is 60, sep, 80, sep, 100, sep, 800, so entries sit at indexes 0, 2, 4
    /// and 6. An empty array throws from Last(). A missing resource key throws from FindResource.
    /// </summary>
    private void FillWhiteDropDownMenu(ComboBox comboBox, string[] items)
    {
        var separatorStyle = Application.Current.FindResource("blackSeparatorStyle") as Style;

        var lastItem = items.Last();

        foreach (var item in items)
        {
            comboBox.Items.Add(item);
            if (!item.Equals(lastItem))
            {
                var separator = new ComboBoxItem { Style = separatorStyle };
                comboBox.Items.Add(separator);
            }
        }

        // Index 0 is always an entry, since a separator only ever follows one.
        comboBox.SelectedIndex = 0;
    }

    /// <summary>
    /// Works the same way as FillWhiteDropDownMenu except that it uses the whiteSeparatorStyle
    /// resource.
    /// </summary>
    private void FillBlueDropDownMenu(ComboBox comboBox, string[] items)
    {
        var separatorStyle = Application.Current.FindResource("whiteSeparatorStyle") as Style;

        var lastItem = items.Last();

        foreach (var item in items)
        {
            comboBox.Items.Add(item);
            if (!item.Equals(lastItem))
            {
                var separator = new ComboBoxItem { Style = separatorStyle };
                comboBox.Items.Add(separator);
            }
        }

        comboBox.SelectedIndex = 0;
    }

    /// <summary>
    /// Each button clears the other three and then checks itself. This keeps one checked even when
    /// the click has just unchecked an already checked button.
    /// </summary>
    private void HVButton_OnClick(object sender, RoutedEventArgs e)
    {
        ClButton.IsChecked = false;
        UclButton.IsChecked = false;
        DvButton.IsChecked = false;
        HvButton.IsChecked = true;
    }

    private void CLButton_OnClick(object sender, RoutedEventArgs e)
    {
        HvButton.IsChecked = false;
        UclButton.IsChecked = false;
        DvButton.IsChecked = false;
        ClButton.IsChecked = true;
    }

    private void UCLButton_OnClick(object sender, RoutedEventArgs e)
    {
        HvButton.IsChecked = false;
        DvButton.IsChecked = false;
        ClButton.IsChecked = false;
        UclButton.IsChecked = true;
    }

    private void DVButton_OnClick(object sender, RoutedEventArgs e)
    {
        HvButton.IsChecked = false;
        UclButton.IsChecked = false;
        ClButton.IsChecked = false;
        DvButton.IsChecked = true;
    }



    /// <summary>
    /// The ear buttons follow the same rule: clear the other two, then check the clicked one.
    /// </summary>
    private void LeftEarButton_OnClick(object sender, RoutedEventArgs e)
    {
        RightEarButton.IsChecked = false;
        BothEarsButton.IsChecked = false;
        LeftEarButton.IsChecked = true;
    }

    private void RightEarButton_OnClick(object sender, RoutedEventArgs e)
    {
        LeftEarButton.IsChecked = false;
        BothEarsButton.IsChecked = false;
        RightEarButton.IsChecked = true;
    }

    private void BothEarsButton_OnClick(object sender, RoutedEventArgs e)
    {
        LeftEarButton.IsChecked = false;
        RightEarButton.IsChecked = false;
        BothEarsButton.IsChecked = true;
    }

    /// <summary>
    /// Copies step one selections by index; this works because both steps are filled from the
    /// same lists in the same layout.
    /// </summary>
    private void StartButton_Click(object sender, RoutedEventArgs e)
    {
        SpracheDropDownMenuStepTwo.SelectedIndex = SpracheDropDownMenuStepOne.SelectedIndex;
        StoergeraeuschDropDownMenuStepTwo.SelectedIndex = StoergeraeuschDropDownMenuStepOne.SelectedIndex;
        VertaeubungBarDropDownMenuStepTwo.SelectedIndex = VertaeubungBarDropDownMenuStepOne.SelectedIndex;

        // Shows the active-measurement label and swaps the step one grid for the step two grid.
        MessungAktivLabel.Visibility = Visibility.Visible;
        SprachaudiometrieStepOneGrid.Visibility = Visibility.Collapsed;
        SprachaudiometrieStepTwoGrid.Visibility = Visibility.Visible;

    }

    /// <summary>
    /// Reverses StartButton_Click's visibility changes but leaves the copied step two selections in
    /// place.
    /// </summary>
    private void StopButton_OnClick(object sender, RoutedEventArgs e)
    {
        SprachaudiometrieStepOneGrid.Visibility = Visibility.Visible;
        SprachaudiometrieStepTwoGrid.Visibility = Visibility.Collapsed;
        MessungAktivLabel.Visibility = Visibility.Collapsed;
    }
}
