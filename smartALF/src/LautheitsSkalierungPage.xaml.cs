/*
 * Drives a loudness-scaling page in two steps. The constructor fills three drop-down menus and
 * builds a row of 54 numbered radio buttons followed by a chevron marker. Clicking a number writes
 * it into KUTextBox, and typing a number selects the matching button. The start and stop handlers
 * switch between the two step panels and lock or restore the side bar.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using smartALF.CustomUserControl;

namespace smartALF
{
    /// <summary>
    /// Interaction logic for LautheitsSkalierungPage.xaml
    /// </summary>
    public partial class LautheitsSkalierungPage
    {
        private readonly string[] _signaldauerList = { "0,5s", "1s", "2s", "4s", "8s", "16s" };
        private readonly string[] _anzahlMesspunkteList = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" };
        private readonly string[] _pegelbegrenzungList = { "aus", "an" };
        /// <summary>
        /// Numbers whose radio buttons get extra right margin, spacing the row into groups of ten.
        /// </summary>
        private readonly int[] _loudnessScalingNumberRadioWithMarginsList = { 10, 20, 30, 40, 50 };

        public LautheitsSkalierungPage()
        {
            // Must precede the fills, which use the named combo boxes that it creates.
            InitializeComponent();
            FillWhiteDropDownMenu(SignaldauerComboBox, _signaldauerList);
            FillWhiteDropDownMenu(AnzahlMesspunkteComboBox, _anzahlMesspunkteList);
            FillWhiteDropDownMenu(PegelbegrenzungComboBox, _pegelbegrenzungList);
            InitializeLoudnessScalingControl();

            // Subscribed after the radio buttons exist, because the handler indexes into their
            // panel.
            KUTextBox.TextChanged += KUTextBoxOnTextChanged;
        }

        private void SideBarButton_OnClick(object sender, RoutedEventArgs e)
        {
            LeftSideBar.Visibility = LeftSideBar.Visibility == Visibility.Visible
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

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

        /// <summary>
        /// Adds a separator item of the "blackSeparatorStyle" resource after every entry except
        /// ones equal to the last; six durations give 11 items. It throws on an empty array through
        /// Last().
        /// </summary>
        private void FillWhiteDropDownMenu(ComboBox comboBox, string[] items)
        {
            
            var whiteSeparatorStyle = Application.Current.FindResource("blackSeparatorStyle") as Style;
            var lastItemOfList = items.Last();
         
            foreach (var item in items)
            {
                comboBox.Items.Add(item);
                if (!item.Equals(lastItemOfList))
                {
                    var currentComboBoxItem = new ComboBoxItem { Style = whiteSeparatorStyle };
                    comboBox.Items.Add(currentComboBoxItem);
                }
            }

            comboBox.SelectedIndex = 0;
        }

        private void InitializeLoudnessScalingControl()
        {
            var radioButtonStyle = Application.Current.FindResource("LoudnessScalingNumberRadioButton") as Style;
            // Children are added in order, so the child index equals the button's number;
            // KUTextBoxOnTextChanged relies on this.
            for (var i = 0; i < 54; i++)
            {
                var radioButton = new RadioButton
                {
                    Style = radioButtonStyle,
                    Content = i
                };
                // A for-loop variable is shared by all iterations, so without this copy every
                // handler would read its final value 54.
                var currentIndexOfRadio = i;
                radioButton.Click += (sender, args) =>
                {
                    KUTextBox.Text = currentIndexOfRadio.ToString();
                };

                switch (i)
                {
                    case 0:
                        var currentThickness = radioButton.Margin;
                        // Only button 0 gets padding on both sides.
                        currentThickness.Right = 6.0;
                        currentThickness.Left = 6.0;
                        radioButton.Margin = currentThickness;
                        break;
                }
                if(_loudnessScalingNumberRadioWithMarginsList.Contains(i))
                { 
                    var currentThickness = radioButton.Margin;
                    currentThickness.Right = 8.0;
                    radioButton.Margin = currentThickness;
                }


                CustomLoudnessScalingControl.LoudnessScalingNumberStackPanel.Children.Add(radioButton);
            }
            // Appended after all buttons, at child index 54, so it never shifts a button's index.
            var contentPresenter = new ContentPresenter() { ContentTemplate = FindResource("ScalingbarRightChevrons") as DataTemplate };
            var currentMargin = contentPresenter.Margin;
            currentMargin.Left = 20.0;
            contentPresenter.Margin = currentMargin;
            CustomLoudnessScalingControl.LoudnessScalingNumberStackPanel.Children.Add(contentPresenter);
        }


        private void StopButton_OnClick(object sender, RoutedEventArgs e)
        {
            LoudnessFittingStepOne.Visibility = Visibility.Visible;
            LoudnessFittingStepTwo.Visibility = Visibility.Hidden;
            LeftSideBar.Visibility = Visibility.Visible;
            // Re-enabled here because StartButton_OnClick disables it during step two.
            SideBarButton.IsEnabled = true;
        }

        private void KUTextBoxOnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (KUTextBox.Text == string.Empty) return;
            if (!int.TryParse(KUTextBox.Text, out var currentNumber)) return;
            // Numbers outside the accepted range and text that is not an integer are ignored,
            // leaving the current selection unchanged.
            if (currentNumber >= 0 && currentNumber < 53)
            {
                var currentRadioButton = CustomLoudnessScalingControl.LoudnessScalingNumberStackPanel.Children[currentNumber] as RadioButton;
                if (currentRadioButton != null)
                {
                    // Setting IsChecked from code does not raise Click, so this does not write
                    // back into KUTextBox.
                    currentRadioButton.IsChecked = true;
                }
            }
        }

        private void StartButton_OnClick(object sender, RoutedEventArgs e)
        {
            LoudnessFittingStepTwo.Visibility = Visibility.Visible;
            LoudnessFittingStepOne.Visibility = Visibility.Hidden;
            // The side bar is collapsed and its button disabled, so it cannot be reopened until
            // StopButton_OnClick runs.
            LeftSideBar.Visibility = Visibility.Collapsed;
            SideBarButton.IsEnabled = false;
        }
    }
}
