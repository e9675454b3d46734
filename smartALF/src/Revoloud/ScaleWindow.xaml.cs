/*
 * Lets the user choose a score on a funnel-shaped scale shown in its own window, passing each
 * short click on through a queue. Decorations are redrawn from the grid's size; the bands are
 * filled from a resource brush and the lines are dashed. Press handling matches the scale control:
 * a press held for 500 ms clears the marker and its release is ignored. A short click draws a
 * crosshair and maps the vertical position to a score through fixed percentage thresholds, not
 * equal rows. The window also exposes a status dot whose showing clears the marker.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using smartALF.Properties;

namespace smartALF.Revoloud
{
    /// <summary>Revoloud-Skala als Fenster (trichterförmiges Layout mit Punktgrenzen).</summary>
    public partial class ScaleWindow : Window
    {
        private bool _isDragging;
        private System.Windows.Threading.DispatcherTimer _pressTimer;

        // Horizontal-Linien: bei 8, 20, 30, 38, 47, 55, 64, 72, 81 und 93 %
        private static readonly double[] LineFractions = { 0.08, 0.20, 0.30, 0.38, 0.47, 0.55, 0.64, 0.72, 0.81, 0.93 };

        // Band-Fenster: Balken im Band = 0 bis 20 %, 30–38 %, 47–55 %, 64–72 %, 81–100 % → Hintergrundfarbe
        private static readonly (double Bottom, double Top)[] BarBands = {
            (0.00, 0.20),
            (0.30, 0.38),
            (0.47, 0.55),
            (0.64, 0.72),
            (0.81, 1.00),
        };

        // Punkt-Grenzen:
        // Punkt 50: 92–100, Punkt 45: 80–92, Punkt 40: 70–80, Punkt 35: 62–70,
        // Punkt 30: 53–62, Punkt 25: 45–53, Punkt 20: 36–45, Punkt 15: 28–36,
        // Punkt 10: 19–28, Punkt 5: 7–19, Punkt 0: 0–7
        private static readonly double[] ScoreBoundaries = { 92.0, 80.0, 70.0, 62.0, 53.0, 45.0, 36.0, 28.0, 19.0, 7.0 };
        /// <summary>
        /// Scores[i] belongs to ScoreBoundaries[i]; the extra final 0 is never indexed, since a
        /// click below every boundary keeps the default score of 0.
        /// </summary>
        private static readonly int[] Scores = { 50, 45, 40, 35, 30, 25, 20, 15, 10, 5, 0 };

        /// <summary>
        /// One (score, side) pair per accepted click; filled here and never read here.
        /// </summary>
        public readonly ConcurrentQueue<(int, int)> _scaleClicks = new ConcurrentQueue<(int, int)>();
        public readonly ConcurrentQueue<int> _repeatButtonClicks = new ConcurrentQueue<int>();

        public ScaleWindow()
        {
            InitializeComponent();
            ScaleContainer.SizeChanged += (s, e) => RedrawDecorations();
            Loaded += (s, e) => RedrawDecorations();

            // A one-shot, 500 ms hold detector, reset on each mouse-down.
            _pressTimer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            _pressTimer.Tick += (s, e) =>
            {
                _pressTimer.Stop();
                _isDragging = true;
                ClearMarker();
            };
        }

        /// <summary>
        /// Rebuilds the funnel, bands and dashed lines from the current size, clearing each canvas
        /// first so nothing accumulates.
        /// </summary>
        private void RedrawDecorations()
        {
            double w = ScaleGrid.ActualWidth;
            double h = ScaleGrid.ActualHeight;
            if (w <= 0 || h <= 0)
                return;

            // Funnel-Polygon: oben volle Breite, Spitze unten in der Mitte
            FunnelPolygon.Points = new PointCollection(new[]
            {
                new Point(0, 0),
                new Point(w, 0),
                new Point(w / 2, h),
            });
            // The funnel's points are in grid pixels, so its canvas is resized to match them.
            FunnelCanvas.Width = w;
            FunnelCanvas.Height = h;

            // --- Band-Rechtecke (Hintergrundfarbe) ---
            BarsCanvas.Children.Clear();
            BarsCanvas.Width = w;
            BarsCanvas.Height = h;
            // Each band is a full-width strip painted with the MainScreenBackgroundColor resource,
            // so it covers the funnel over that span.
            foreach (var (bottom, top) in BarBands)
            {
                var rect = new Rectangle
                {
                    Width = w,
                    Height = Math.Max(0, (top - bottom) * h),
                    Fill = (Brush)FindResource("MainScreenBackgroundColor"),
                    IsHitTestVisible = false,
                };
                Canvas.SetLeft(rect, 0);
                // The first value of each pair is used as the offset from the top edge. For
                // example, (0.30, 0.38) with h=500 gives a strip from y=150 to y=190.
                Canvas.SetTop(rect, bottom * h);
                BarsCanvas.Children.Add(rect);
            }

            // --- Zeilen-Linien (Dashed) ---
            LinesCanvas.Children.Clear();
            LinesCanvas.Width = w;
            LinesCanvas.Height = h;
            foreach (double frac in LineFractions)
            {
                // These fractions are measured from the top, unlike the score percentages, which
                // are measured from the bottom.
                double lineY = frac * h;
                var line = new Line
                {
                    X1 = 0, Y1 = lineY, X2 = w, Y2 = lineY,
                    Stroke = Brushes.Black, StrokeThickness = 1.0,
                    StrokeDashArray = new DoubleCollection { 6, 3 },
                    IsHitTestVisible = false,
                };
                LinesCanvas.Children.Add(line);
            }
        }

        private void ClearMarker()
        {
            MarkerCanvas.Children.Clear();
        }

        private void PlaceMarker(double x, double y, double containerWidth, double containerHeight)
        {
            ClearMarker();
            // Same sizing as the scale control: the radius is capped at 30 and the ticks are at
            // least 9 long.
            double radius = Math.Min(30, containerHeight * 0.025);
            double crossLen = Math.Max(9, containerHeight * 0.015);

            var circle = new Ellipse
            {
                Width = radius * 2, Height = radius * 2,
                Stroke = Brushes.Orange, StrokeThickness = 2,
                Fill = Brushes.Transparent,
                IsHitTestVisible = false,
            };
            Canvas.SetLeft(circle, x - radius);
            Canvas.SetTop(circle, y - radius);
            MarkerCanvas.Children.Add(circle);

            void AddLine(double x1, double y1, double x2, double y2)
            {
                var line = new Line
                {
                    X1 = x1, Y1 = y1, X2 = x2, Y2 = y2,
                    Stroke = Brushes.Orange, StrokeThickness = 2,
                    IsHitTestVisible = false,
                };
                MarkerCanvas.Children.Add(line);
            }
            AddLine(x - radius - crossLen, y, x - radius * 0.3, y);
            AddLine(x + radius * 0.3, y, x + radius + crossLen, y);
            AddLine(x, y - radius - crossLen, x, y - radius * 0.3);
            AddLine(x, y + radius * 0.3, x, y + radius + crossLen);
        }

        private void ScaleContainer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _isDragging = false;
            _pressTimer.Stop();
            // Stop, then Start, so each press gets a fresh 500 ms.
            _pressTimer.Start();
        }

        private void ScaleContainer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _pressTimer.Stop();
            // The release of a held press is dropped; the timer has already cleared the marker.
            if (_isDragging)
                return;

            Point click = e.GetPosition(ScaleGrid);
            double containerWidth = ScaleGrid.ActualWidth;
            double containerHeight = ScaleGrid.ActualHeight;

            // Measured from the bottom, so the top edge is 100 and the bottom edge is 0.
            double yPercentage = (1 - click.Y / containerHeight) * 100;
            double xPercentage = (1 - click.X / containerWidth) * 100;

            MarkerCanvas.Width = containerWidth;
            MarkerCanvas.Height = containerHeight;
            PlaceMarker(click.X, click.Y, containerWidth, containerHeight);

            // Punktrating via abgestufte Grenzen:
            // ≥92→50  ≥80→45  ≥70→40  ≥62→35  ≥53→30  ≥45→25  ≥36→20  ≥28→15  ≥19→10  ≥7→5  sonst 0
            int roundLevel = 0;
            // Thresholds are checked from highest to lowest and the first match wins. For example,
            // a click at y=0.5h gives 50%, whose first match is 45 at index 5, scoring 25; y=0.05h
            // gives 95%, scoring 50.
            for (int i = 0; i < ScoreBoundaries.Length; i++)
            {
                if (yPercentage >= ScoreBoundaries[i])
                {
                    roundLevel = Scores[i];
                    break;
                }
            }

            // Uses the same thirds as the scale control: right 2, middle 3, left 1.
            int side = 0;
            if (xPercentage < 33.33)
                side = 2;
            else if (xPercentage >= 33.33 && xPercentage < 66.66)
                side = 3;
            else
                side = 1;

            // With the setting off, side is always sent as 0.
            if (Settings.Default.RevoloudUseSideInformation)
                OnScaleClick(roundLevel, side);
            else
                OnScaleClick(roundLevel, 0);
        }

        private void RepeatButton_Click(object sender, RoutedEventArgs e)
        {
            System.Console.WriteLine("Wiederholen gedrückt");
            OnRepeatButtonClick();
        }

        private void OnScaleClick(int roundLevel, int side)
        {
            _scaleClicks.Enqueue((roundLevel, side));
        }

        private void OnRepeatButtonClick()
        {
            _repeatButtonClicks.Enqueue(1);
        }

        public void SetRepeatButtonVisible(bool visible)
        {
            // Hidden, not Collapsed, so the button keeps its layout space and the grid does not
            // shift.
            RepeatButton.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Zeigt oder versteckt den Statuspunkt; beim Zeigen wird die Markierung entfernt.
        /// </summary>
        public void SetStatusDotVisible(bool visible)
        {
            StatusDot.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
            if (visible)
                ClearMarker();
        }

        /// <summary>Setzt die Füllfarbe des Statuspunkts.</summary>
        public void SetStatusDotColor(System.Windows.Media.Color color)
        {
            StatusDot.Fill = new SolidColorBrush(color);
        }
    }
}
