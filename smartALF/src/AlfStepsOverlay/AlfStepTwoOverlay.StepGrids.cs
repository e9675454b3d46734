/*
 * Shows only the second of the five step grids. The overlay start button plays a click sound and
 * then advances the step through ALFPage.Instance. The parameterless constructor only builds the
 * component.
 */
using System.Media;
using System.Windows;
using System.Windows.Controls;

namespace smartALF.AlfStepsOverlay;

public partial class AlfStepTwoOverlay : Page
{
    private readonly SoundPlayer _buttonClick = new();

    public AlfStepTwoOverlay()
    {
        InitializeComponent();
    }

    public void UpdatePage()
    {
        
        Step1Grid.Visibility = Visibility.Hidden;
        Step2Grid.Visibility = Visibility.Visible;
        Step3Grid.Visibility = Visibility.Hidden;
        Step4Grid.Visibility = Visibility.Hidden;
        Step5Grid.Visibility = Visibility.Hidden;

        
    }

    private void StartButton_ClickOverlay(object sender, RoutedEventArgs routedEventArgs)
    {
        _buttonClick.Play();

        ALFPage.Instance.NextButtonClick();
    }
}
