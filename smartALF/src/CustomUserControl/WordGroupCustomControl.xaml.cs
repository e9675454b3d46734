/*
 * Each answer button first marks the current dot as understood or not, then moves the word list
 * one step forward.
 */
using System.Windows;
using System.Windows.Controls;

namespace smartALF.CustomUserControl;

public partial class WordGroupCustomControl : UserControl
{
    public WordGroupCustomControl()
    {
        InitializeComponent();
    }
    
    private void UnderstoodButton_OnClick(object sender, RoutedEventArgs e)
    {
        DotsListControl.UpdateCurrentDot(true);
        WordsList.WordListForwardUpdate();
    }

    private void NotUnderstoodButton_OnClick(object sender, RoutedEventArgs e)
    {
        DotsListControl.UpdateCurrentDot(false);
        WordsList.WordListForwardUpdate();
    }
}
