/*
 * Shows a marker made of two ellipses and a connecting line, all stroked with one brush, next to a
 * text label. Values can be applied directly through the constructor or SetItem, or through the
 * PegelText and DrawColor dependency properties, which OnPropertyChanged copies onto the same
 * elements. The direct calls do not set those properties, so property values and what is shown can
 * differ until the next property change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for HitAndRemLePegelItem.xaml
    /// </summary>
    public partial class HitAndRemLePegelItem
    {
        #region MemberVariables
        /// <summary>
        /// The default is the four-character string "null", not a null reference. Defaults do not
        /// raise OnPropertyChanged, so it never reaches the label.
        /// </summary>
        public static readonly DependencyProperty PegelTextProperty = DependencyProperty.Register("PegelText", typeof(string),
            typeof(HitAndRemLePegelItem), new PropertyMetadata("null"));

        public static readonly DependencyProperty DrawColorProperty = DependencyProperty.Register("DrawColor", typeof(Brush),
            typeof(HitAndRemLePegelItem), new PropertyMetadata(null));
        #endregion

        #region CustomElementSetup
        /// <summary>
        /// The text argument is applied directly to the label, as in SetItem.
        /// </summary>
        public HitAndRemLePegelItem(string text, Brush color)
        {
            // Named elements exist only after InitializeComponent, so the strokes and label are
            // set afterwards.
            InitializeComponent();
            FirstEllipse.Stroke = color;
            SecondEllipse.Stroke = color;
            Line.Stroke = color;
            PegelLabel.Content = text;
        }

        public void SetItem(string text, Brush color)
        {
            FirstEllipse.Stroke = color;
            SecondEllipse.Stroke = color;
            Line.Stroke = color;
            PegelLabel.Content = text;
        }


        /// <summary>
        /// Used from XAML; the elements keep their XAML defaults until a property is assigned.
        /// </summary>
        public HitAndRemLePegelItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This runs for every dependency property of the control, so each branch checks which
        /// property changed. The base call keeps WPF's own handling.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == PegelTextProperty)
            {
                PegelLabel.Content = this.PegelText;
            }

            if (e.Property == DrawColorProperty)
            {
                FirstEllipse.Stroke = this.DrawColor;
                SecondEllipse.Stroke = this.DrawColor;
                Line.Stroke = this.DrawColor;
            }
        }

        /// <summary>
        /// XAML and bindings can call SetValue without this wrapper, so the display update sits in
        /// OnPropertyChanged rather than in the setter.
        /// </summary>
        public string PegelText
        {
            set => this.SetValue(PegelTextProperty, value);
            get => (string)this.GetValue(PegelTextProperty);
        }

        public Brush DrawColor
        {
            set => this.SetValue(DrawColorProperty, value);
            get => (Brush)this.GetValue(DrawColorProperty);
        }
        #endregion
    }
}
