/*
 * Shows only the first of the five step grids. The overlay start button plays a click sound and
 * then hands the step change to the shared ALFPage instance.
 */
using System.Media;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace smartALF.AlfStepsOverlay;

public partial class AlfStepOneOverlay : Page
{
    private readonly SoundPlayer _buttonClick = new();

    public AlfStepOneOverlay()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Leaves exactly one grid visible. Hidden keeps each other grid's layout space reserved,
    /// unlike Collapsed.
    /// </summary>
    public void UpdatePage()
    {
        
        Step1Grid.Visibility = Visibility.Visible;
        Step2Grid.Visibility = Visibility.Hidden;
        Step3Grid.Visibility = Visibility.Hidden;
        Step4Grid.Visibility = Visibility.Hidden;
        Step5Grid.Visibility = Visibility.Hidden;

    }
    
    
    
    private void StartButton_ClickOverlay(object sender, RoutedEventArgs routedEventArgs)
    {
        _buttonClick.Play();

        // ALFPage.Instance must already be set when the button is clicked.
        ALFPage.Instance.NextButtonClick();
    }
}
