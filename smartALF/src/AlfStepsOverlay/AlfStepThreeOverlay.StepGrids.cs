/*
 * Shows only the third of the five step grids and loads the three ear sliders from the volume
 * state held by MainScreen.Instance's AlfStepThreeLogic.
 */
using System.Media;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using NAudio.CoreAudioApi;

namespace smartALF.AlfStepsOverlay;

public partial class AlfStepThreeOverlay : Page
{
    public AlfStepThreeOverlay()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Needs MainScreen.Instance and its AlfStepThreeLogic set, or the slider reads throw
    /// NullReferenceException.
    /// </summary>
    public void UpdatePage()
    {
        
        // Hidden keeps each grid's layout space, unlike Collapsed.
        Step1Grid.Visibility = Visibility.Hidden;
        Step2Grid.Visibility = Visibility.Hidden;
        Step3Grid.Visibility = Visibility.Visible;
        Step4Grid.Visibility = Visibility.Hidden;
        Step5Grid.Visibility = Visibility.Hidden;
        
        
        // Each slider is set from its own stored ear percentage.
        _rightEarSlider.Value = MainScreen.Instance.AlfStepThreeLogic.VolumeLogic.RightEarPercentage;
        _leftEarSlider.Value = MainScreen.Instance.AlfStepThreeLogic.VolumeLogic.LeftEarPercentage;
        _bothEarSlider.Value = MainScreen.Instance.AlfStepThreeLogic.VolumeLogic.BothEarPercentage;
    }
}
