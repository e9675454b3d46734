/*
 * A step-list entry whose three dependency properties drive its visuals. The step name is copied
 * into the label, and the current-step and checked flags show or hide the yellow marker and the
 * check icon. OnPropertyChanged pushes each changed value directly into the named XAML elements,
 * so no bindings are involved.
 */
using System.Windows;
using System.Windows.Controls;

namespace smartALF.CustomUserControl.ALFCustomControls
{
    public partial class ALFStepsCustomElement : UserControl
    {
        #region DependencyProperties

        public static readonly DependencyProperty StepNameProperty = DependencyProperty.Register("StepName", typeof(string), typeof(ALFStepsCustomElement), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsCurrentStepProperty = DependencyProperty.Register("IsCurrentStep", typeof(bool), typeof(ALFStepsCustomElement), new PropertyMetadata(false));

        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(ALFStepsCustomElement), new PropertyMetadata(false));

        #endregion

        public ALFStepsCustomElement()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WPF calls this only when a property's effective value changes. With the defaults (empty
        /// name, both flags false), the label and both markers keep their XAML state until a
        /// different value is set.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == StepNameProperty)
            {
                StepLabel.Content = StepName;
            }

            if (e.Property == IsCurrentStepProperty)
            {
                // Hidden rather than Collapsed keeps the marker's layout space, so the row does
                // not shift when the current step moves.
                YellowMarker.Visibility = IsCurrentStep ? Visibility.Visible : Visibility.Hidden;
            }

            if (e.Property == IsCheckedProperty)
            {
                CheckIcon.Visibility = IsChecked ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Sets the step name of current ALf Step
        /// </summary>
        public string StepName
        {
            get => (string)GetValue(StepNameProperty);
            set => SetValue(StepNameProperty, value);
        }

        public bool IsCurrentStep
        {
            get => (bool)GetValue(IsCurrentStepProperty);
            set => SetValue(IsCurrentStepProperty, value);
        }


        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }
    }
}
