/*
 * A button-like control whose label, overlay and background come from five dependency properties.
 * ElementText fills the label and IsDisabled toggles an overlay. IsAdjusted, IsReference and
 * IsActive together pick the background brush. Every update happens in OnPropertyChanged, which
 * pushes the changed value into the named XAML elements. Brushes are looked up by key with
 * FindResource, which throws if a key cannot be resolved from this control or its ancestors.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace smartALF.CustomUserControl.ALFCustomControls
{
    public partial class AlfCustomButton : UserControl
    {
        #region DependencyProperties

        public static readonly DependencyProperty ElementTextProperty = DependencyProperty.Register("ElementText", typeof(string), typeof(AlfCustomButton), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defines if the current button has to be rendered as the current active button
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(AlfCustomButton), new PropertyMetadata(false));

        public static readonly DependencyProperty IsReferenceProperty = DependencyProperty.Register("IsReference", typeof(bool), typeof(AlfCustomButton), new PropertyMetadata(false));

        /// <summary>
        /// Whenever this flag changes, it alone decides green versus red. When IsActive changes, it
        /// also overrides IsActive's dark blue.
        /// </summary>
        public static readonly DependencyProperty IsAdjustedProperty = DependencyProperty.Register("IsAdjusted", typeof(bool), typeof(AlfCustomButton), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDisabledProperty = DependencyProperty.Register("IsDisabled", typeof(bool), typeof(AlfCustomButton), new PropertyMetadata(false));

        #endregion

        public AlfCustomButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Background reacts only to the property that just changed, so the last of IsAdjusted,
        /// IsReference or IsActive to change decides the colour; clearing IsAdjusted or IsActive can
        /// paint red even when another flag is still set.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The base call runs first so the framework's own change handling completes before the
            // visuals are updated.
            base.OnPropertyChanged(e);

            if (e.Property == ElementTextProperty)
            {
                LabelText.Content = ElementText;
            }

            if (e.Property == IsAdjustedProperty)
            {
                MainContent.Background = IsAdjusted ? (Brush)FindResource("CustomGreenColor") : (Brush)FindResource("CustomRedColor");
            }

            if (e.Property == IsReferenceProperty)
            {
                // When IsReference changes, the priority is reference blue, then adjusted green,
                // then active dark blue, then red. For example, IsReference false, IsAdjusted
                // false and IsActive true gives UiDarkBlue; turning IsReference on with all three
                // set gives UiBlue.
                MainContent.Background = IsReference ? (Brush)FindResource("UiBlue")
                    : IsAdjusted ? (Brush)FindResource("CustomGreenColor")
                    : IsActive ? (Brush)FindResource("UiDarkBlue")
                    : (Brush)FindResource("CustomRedColor");
            }

            if (e.Property == IsActiveProperty)
            {
                MainContent.Background = IsActive ? (Brush)FindResource("UiDarkBlue") : (Brush)FindResource("CustomRedColor");

                // Adjusted green wins over active dark blue, so IsActive true with IsAdjusted true
                // ends green. IsReference is not consulted here, so a reference button that
                // becomes active loses its blue.
                if (IsAdjusted)
                {
                    MainContent.Background = (Brush)FindResource("CustomGreenColor");
                }
            }

            if (e.Property == IsDisabledProperty)
            {
                // Hidden keeps the overlay's layout space, so showing or hiding it never changes
                // the control's size.
                DisabledOverlay.Visibility = IsDisabled ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Sets the Content Text of the current UserControl
        /// </summary>
        public string ElementText
        {
            get => (string)GetValue(ElementTextProperty);
            set => SetValue(ElementTextProperty, value);
        }

        /// <summary>
        /// Sets the current button to active
        /// </summary>
        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public bool IsReference
        {
            get => (bool)GetValue(IsReferenceProperty);
            set => SetValue(IsReferenceProperty, value);
        }

        public bool IsAdjusted
        {
            get => (bool)GetValue(IsAdjustedProperty);
            set => SetValue(IsAdjustedProperty, value);
        }

        public bool IsDisabled
        {
            get => (bool)GetValue(IsDisabledProperty);
            set => SetValue(IsDisabledProperty, value);
        }
    }
}
