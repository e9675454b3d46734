/*
 * Builds a row of radio buttons, one for each requested page and in the order given. Each button
 * gets its own auto-width grid column and a display text taken from a fixed page-to-text table.
 * The buttons are returned so the caller can wire them up.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using smartALF.CustomUiControls;
using smartALF.Model;
using Page = smartALF.Model.Page;

namespace smartALF.CustomUserControl;

public partial class NavigationBar : UserControl
{
    /// <summary>
    /// Every page passed to InitializeNavigationBar needs an entry here, or the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<Page, string> _mapping = new()
    {
        { Page.Übersicht, "Übersicht" },
        { Page.Tonaudiometrie, "Tonaudiometrie" },
        { Page.Sprachaudiometrie, "Sprachaudiometrie" },
        { Page.ANL, "ANL" },
        { Page.SNR, "SNR" },
        { Page.Anpassung, "Anpassung" },
        { Page.HIT_REM, "HIT & REM" },
        { Page.LautheitsSkalierung, "Lautheits-Skalierung" },
        { Page.Player, "Player" },
        { Page.Kundendaten, "Kundendaten" },
        { Page.ALF, "ALF" }
    };

    public NavigationBar()
    {
        InitializeComponent();
    }

    public List<NavigationBarRadioButton> InitializeNavigationBar(List<Page> itemsList)
    {
        var radioButtonsList = new List<NavigationBarRadioButton>();
        
        // The style comes from the application resources (Resources/AppResources.xaml).
        var navigationBarItemStyle = Application.Current.FindResource("NavigationBarItem") as Style;
        // Columns and buttons are appended to whatever the grid already holds. Column i lines up
        // with item i only when the grid starts with no columns.
        for (int i = 0; i < itemsList.Count; i++)
        {
            var columnDefinition = new ColumnDefinition() { Width = GridLength.Auto };
            NavigationBarGrid.ColumnDefinitions.Add(columnDefinition);
            var item = new NavigationBarRadioButton()
            {
                Style = navigationBarItemStyle,
                Content = _mapping[itemsList[i]],
                Page = itemsList[i]
            };
            radioButtonsList.Add(item);
            
            // Item i goes into column i, so the buttons keep the order of itemsList.
            Grid.SetColumn(item, i);
            NavigationBarGrid.Children.Add(item);
        }

        return radioButtonsList;
    }
}
