/*
 * Shows five labels over a word list, with the current word in the middle label. Each forward call
 * shifts the words one label to the left.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace smartALF.CustomUserControl;

public partial class WordsListControl : UserControl
{
    private List<string> _wordGroupList;
    private int _currentIndex;
    
    public WordsListControl()
    {
        InitializeComponent();
    }

    public void InitializeWordsListControl(List<string> wordsList)
    {
        _wordGroupList = wordsList;
        
        FirstLabel.Content = null;
        SecondLabel.Content = null;
        ThirdLabel.Content = wordsList.ElementAtOrDefault(0);
        FourthLabel.Content = wordsList.ElementAtOrDefault(1);
        FifthLabel.Content = wordsList.ElementAtOrDefault(2);

        // Index of the word in the fifth label. For [a,b,c,d] the labels read (-,-,a,b,c).
        _currentIndex = 2;
    }
    
    public void WordListForwardUpdate()
    {
        // Stops once nothing lies beyond the middle label, so the last word stays current.
        if (FourthLabel.Content == null && FifthLabel.Content == null)
        {
            return;
        }
        
        FirstLabel.Content = SecondLabel.Content;
        SecondLabel.Content = ThirdLabel.Content;
        ThirdLabel.Content = FourthLabel.Content;
        FourthLabel.Content = FifthLabel.Content;
        if (FifthLabel.Content != null)
        {
            _currentIndex++;
            // For [a,b,c,d], the next calls show (-,a,b,c,d), then (a,b,c,d,-).
            FifthLabel.Content = _currentIndex < _wordGroupList.Count ? _wordGroupList[_currentIndex] : null;
        }
    }
}
