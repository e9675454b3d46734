using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using smartALF.Helpers;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for AnpassungDeviceTestResultItem.xaml
    /// </summary>
    public partial class AnpassungDeviceTestResultItem
    {
        #region MemberVariables
        /// <summary>
        /// Resolved once per instance from application resources (Resources/AppResources.xaml).
        /// </summary>
        private readonly Style _measurementMissingButton = Application.Current.FindResource("MessungFehltCustomButton") as Style;
        #endregion

        #region CustomElementSetup
        /// <summary>
        /// Generates new AnpassungDeviceTestResultItem
        /// </summary>
        /// <param name="elementCount"></param>
        /// <param name="firstResultsItem"></param>
        public AnpassungDeviceTestResultItem(int elementCount, UIElement firstResultsItem = null)
        {
            InitializeComponent();
            SetUpElement(elementCount, firstResultsItem);
        }

        /// <summary>
        /// Setup AnpassungDeviceTestResultItem
        /// </summary>
        /// <param name="count"></param>
        /// <param name="firstResultsItem"></param>
        private void SetUpElement(int count,UIElement firstResultsItem)
        {
            //Create a measurement missing button for each element
            for (var i = 0; i < count; i++)
            {
                // The first item supplies the layout: slot i here is visible only where that item
                // holds a results bar at the same index, so columns line up.
                var createdResultsItem = firstResultsItem as AnpassungDeviceTestResultItem;

                // Without a first item every slot is visible; otherwise it must have at least count
                // children, or this throws.
                var messungFehltButton = new ToggleButton
                {
                    Margin = new Thickness(23, 15, 48, 15),
                    Style = _measurementMissingButton,
                    Visibility = createdResultsItem == null ? Visibility.Visible : createdResultsItem.ResultsSP.Children[i] is AnpassungResultsItem ? Visibility.Visible :Visibility.Hidden
                };
                // Copy of the loop variable so each handler reports its own column rather than the
                // final value of i.
                var elementIndex = i;
                messungFehltButton.Checked += (sender2, args) => MeasurementMissingButton_Checked(elementIndex);
                // Inserting at i keeps the missing buttons ahead of anything already in ResultsSP,
                // in column order.
                ResultsSP.Children.Insert(i, messungFehltButton);
            }
        }

        /// <summary>
        /// HandleEvent measurmentMissingButton checked
        /// </summary>
        /// <param name="buttonIndex"></param>
        private void MeasurementMissingButton_Checked(int buttonIndex)
        {
            // Static state: only the most recently checked button across all items is remembered.
            AnpassungPage.SelectedButtonIndex = buttonIndex; //update button index 
            AnpassungPage.ItemOfSelectedButtonIndex = this; //store item of interaction
        }

        /// <summary>
        /// replaces the measurment results Button with measurment missing button on requested index
        /// </summary>
        /// <param name="buttonIndex"></param>
        /// <param name="uiElement"></param>
        public void ResultsItemDeleteButton_Click(int buttonIndex, AnpassungDeviceTestResultItem uiElement)
        {
            var measurmentMissingButton = new ToggleButton
            {
                Margin = new Thickness(23, 15, 48, 15),
                Style = _measurementMissingButton
            };

            // This replacement reacts to Click, not Checked like the other missing buttons, so it
            // fires on uncheck too.
            measurmentMissingButton.Click += (sender2, args) => MeasurementMissingButton_Checked(buttonIndex);
            // Remove then insert at the same index keeps every other column in place; buttonIndex
            // must be within the children range.
            uiElement.ResultsSP.Children.RemoveAt(buttonIndex);
            uiElement.ResultsSP.Children.Insert(buttonIndex, measurmentMissingButton);
        }

        /// <summary>
        /// adds the measurment missing button if no results item exists on current index
        /// </summary>
        /// <param name="uiElement"></param>
        public void UpdateAnpassungDeviceTestResultItem(AnpassungDeviceTestResultItem uiElement)
        {
            // The new button goes at the end, so its index equals the current child count, e.g. 3
            // children gives index 3.
            var oldElementCount = ResultsSP.Children.Count;
            var measurmentMissingButton = new ToggleButton
            {
                Style = _measurementMissingButton,
                Margin = new Thickness(23, 15, 48, 15),
                Visibility = uiElement == null ? Visibility.Visible : uiElement.ResultsSP.Children[oldElementCount] is AnpassungResultsItem ? Visibility.Visible : Visibility.Hidden
            };
            // The index is captured now; later removals before it make it stale.
            measurmentMissingButton.Checked += (sender2, args) => MeasurementMissingButton_Checked(oldElementCount);
            ResultsSP.Children.Insert(oldElementCount, measurmentMissingButton);
        }

        public void RemoveCurrentItem(int index)
        {
            ResultsSP.Children.RemoveAt(index);
        }
        #endregion
    }
}
