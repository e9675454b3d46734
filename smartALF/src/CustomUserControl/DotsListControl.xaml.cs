/*
 * Lays out one dot per word in one or two grid rows, then moves a cursor through the dots in word
 * order. InitializeDotsListGrid fills _dotList and marks the first dot, and each later
 * UpdateCurrentDot call settles the current dot and marks the next one.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for DotsListControl.xaml
    /// </summary>
    public partial class DotsListControl : UserControl
    {
        private readonly List<DotControl> _dotList = new List<DotControl>();
        private bool _isLastDotInTheList;
        private bool _isFirstDotInTheList;
        private int _currentIndex;
        public DotsListControl()
        {
            InitializeComponent();
        }

        public void InitializeDotsListGrid(List<string> wordsList)
        {
            var rowColumnIndex = 0;
            for (var i = 0; i < wordsList.Count; i++)
            {
                var widthTest = new GridLength(1, GridUnitType.Star);
                var columnDefinition = new ColumnDefinition {Width = widthTest};
                var dotControl = new DotControl {ToolTip = wordsList[i]};
                // More than 20 words splits the dots over two rows. With 21 words, Count / 2 is
                // 10, so indices 0 to 9 go to the first row and 10 to 20 to the second, whose
                // columns restart at 0 through rowColumnIndex.
                if (wordsList.Count > 20 && i + 1 > wordsList.Count / 2)
                {
                    SecondRowDotsListGrid.ColumnDefinitions.Add(columnDefinition);
                    SecondRowDotsListGrid.Children.Add(dotControl);
                    Grid.SetColumn(dotControl, rowColumnIndex);
                    rowColumnIndex++;
                }
                else
                {
                    FirstRowDotsListGrid.ColumnDefinitions.Add(columnDefinition);
                    FirstRowDotsListGrid.Children.Add(dotControl);
                    Grid.SetColumn(dotControl, i);
                }
                _dotList.Add(dotControl);
            }
            // This yields 0, and it needs at least one word, because reading the first dot of an
            // empty list throws.
            _currentIndex = _dotList.IndexOf(_dotList[0]);
            UpdateCurrentDot();
        }

        public void UpdateCurrentDot(bool isUnderstood = false)
        {
            // The first call after setup only outlines dot 0 and returns without advancing. Later
            // calls record the result for the current dot and move on. With 3 dots, setup outlines
            // dot 0, the next three calls settle dots 0, 1 and 2, and any further call does
            // nothing.
            if (_currentIndex == 0 && !_isFirstDotInTheList)
            {
                _dotList[_currentIndex].OuterBorder.Visibility = Visibility.Visible;
                _isFirstDotInTheList = true;
                return;
            }

            if (_currentIndex >= _dotList.Count)
                return;

            _dotList[_currentIndex].UpdateDotStatus(isUnderstood);
            _currentIndex++;

            if (!_isLastDotInTheList && _currentIndex != _dotList.Count)
            {
                _dotList[_currentIndex].OuterBorder.Visibility = Visibility.Visible;
            }

            if (_currentIndex == _dotList.Count - 1)
            {
                _isLastDotInTheList = true;
            }
        }
    }
}
