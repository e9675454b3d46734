/*
 * A MenuItem that adds three dependency properties for a connection badge: a device count
 * defaulting to 0, the badge brush, and the badge visibility defaulting to Hidden. Templates can
 * bind to them, and nothing in this class updates one property from another.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace smartALF.Helpers
{
    public class ConnectMenuItem : MenuItem
    {
        public static readonly DependencyProperty ConnectedDevicesProperty = DependencyProperty.Register("ConnectedDevices", typeof(int), typeof(ConnectMenuItem), new PropertyMetadata(0));

        /// <summary>
        /// The default brush is parsed once, when the class is initialized, and shared by all
        /// instances.
        /// </summary>
        public static readonly DependencyProperty ConnectBadgeBackgroundProperty = DependencyProperty.Register("ConnectBadgeBackground", typeof(Brush), typeof(ConnectMenuItem), new PropertyMetadata(new BrushConverter().ConvertFromString("#FF7168")));

        public static readonly DependencyProperty ConnectBadgeVisibilityProperty = DependencyProperty.Register("ConnectBadgeVisibility", typeof(Visibility), typeof(ConnectMenuItem), new PropertyMetadata(Visibility.Hidden));

        public int ConnectedDevices
        {
            get
            {
                return (int)GetValue(ConnectedDevicesProperty);
            }
            set
            {
                SetValue(ConnectedDevicesProperty, value);
            }
        }

        public Brush ConnectBadgeBackground
        {
            get
            {
                return (Brush)GetValue(ConnectBadgeBackgroundProperty);
            }
            set
            {
                SetValue(ConnectBadgeBackgroundProperty, value);
            }
        }

        public Visibility ConnectBadgeVisibility
        {
            get
            {
                return (Visibility)GetValue(ConnectBadgeVisibilityProperty);
            }
            set
            {
                // Only this setter goes through the application dispatcher. Invoke blocks until
                // the value is set, so the property can be set from a worker thread.
                Application.Current.Dispatcher.Invoke(() => SetValue(ConnectBadgeVisibilityProperty, value));
            }
        }
    }
}
