/*
 * Records an answer for the current word. Either button marks the current dot as understood or not
 * understood, then moves the word list forward.
 */
using smartALF.Helpers;
using System.Windows;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for HorizontalWordGroupCustomControl.xaml
    /// </summary>
    public partial class HorizontalWordGroupCustomControl
    {
        ///METHODS
        #region CustomElementImplementation
        public HorizontalWordGroupCustomControl()
        {
            InitializeComponent();
        }

        private void UnderstoodButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The dot is marked before the list advances; the two handlers differ only in the flag
            // passed here.
            this.DotsListControl.UpdateCurrentDot(true);
            WordsList.WordListForwardUpdate();
        }

        private void NotUnderstoodButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.DotsListControl.UpdateCurrentDot(false);
            WordsList.WordListForwardUpdate();
        }
        #endregion
    }
}
