/*
 * Draws a funnel-shaped loudness scale that the user taps to rate a sound, and turns each short
 * tap into a score and a horizontal zone, queued for other code to dequeue. The funnel outline,
 * colour bands and dashed lines are rebuilt from fractions of the grid size on load and on every
 * resize. A mouse-down starts a 500 ms timer; if it fires before mouse-up, the press counts as a
 * drag, the marker is cleared and the release is ignored. Otherwise mouse-up draws an orange
 * crosshair at the tap point and enqueues the result, while the repeat button feeds a second
 * queue.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Panel = System.Windows.Shapes.Rectangle;
using PointF = System.Windows.Point;
using smartALF.Helpers;

namespace smartALF.Revoloud
{
    public partial class ScaleControl : UserControl
    {
        /// <summary>
        /// Each entry is (score, zone), with zone 0 when the side setting is off. ConcurrentQueue
        /// lets entries be dequeued on a thread other than the UI thread that enqueues them here.
        /// </summary>
        public readonly ConcurrentQueue<(int roundLevel, int side)> _scaleClicks = new ConcurrentQueue<(int roundLevel, int side)>();
        /// <summary>
        /// Gets one entry with value 1 per repeat-button press, so only the number of entries
        /// carries information.
        /// </summary>
        public readonly ConcurrentQueue<int> _repeatButtonClicks = new ConcurrentQueue<int>();

        // --- Drag / Press detection state ---
        private bool _isDragging;
        /// <summary>
        /// Ticks once, 500 ms after a mouse-down, unless the mouse-up stops it first.
        /// </summary>
        private DispatcherTimer _pressTimer;

        // --- Decoration constants ---
        private static readonly double[] LineFractions = { 0.08, 0.20, 0.30, 0.38, 0.47, 0.55, 0.64, 0.72, 0.81, 0.93 };
        /// <summary>
        /// Top and bottom of each filled band as fractions of the grid height, measured from the
        /// top; e.g. (0.30, 0.38) on a 500 px grid becomes a 40 px rectangle at y 150.
        /// </summary>
        private static readonly (double top, double bottom)[] BarBands =
        {
            (0.00, 0.20), (0.30, 0.38), (0.47, 0.55), (0.64, 0.72), (0.81, 1.00)
        };

        // Scores und Grenzen (in Prozent, absteigend sortiert)
        private static readonly double[] ScoreBoundaries = { 92, 80, 70, 62, 53, 45, 36, 28, 19, 7 };
        /// <summary>
        /// Scores[i] applies when ScoreBoundaries[i] is the first boundary the level reaches; the
        /// loop reads only the first ten entries, and a level below 7 keeps the default 0.
        /// </summary>
        private static readonly int[] Scores = { 50, 45, 40, 35, 30, 25, 20, 15, 10, 5, 0 };

        public ScaleControl()
        {
            
            InitializeComponent();
            LocalizeStrings();

            // Redraw decorations whenever Scale actual size changes
            ScaleContainer.SizeChanged += (s, e) => RedrawDecorations();
            // Both hooks call RedrawDecorations, which returns early while the grid has no size
            // yet.
            this.Loaded += (s, e) => RedrawDecorations();

            _pressTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            // Firing means the press has lasted 500 ms: stopping makes the timer one-shot, the
            // drag flag makes the coming mouse-up do nothing, and any marker is removed.
            _pressTimer.Tick += (s, e) =>
            {
                _pressTimer.Stop();
                _isDragging = true;
                ClearMarker();
            };
        }

        private void LocalizeStrings()
        {
           
            extremelyLoudText.Text = CommonLangauge.extremelyLoud.GetText();
            veryLoudText.Text = ScaleControlLanguage.veryLoud.GetText();
            LoudText.Text = CommonLangauge.loud.GetText();
            mediumText.Text = CommonLangauge.medium.GetText();
            quietText.Text = CommonLangauge.quiet.GetText();
            veryQuietText.Text = ScaleControlLanguage.veryQuiet.GetText();
            nothingHeardText.Text = ScaleControlLanguage.nothingHeard.GetText();
            RepeatButton.Content = ScaleControlLanguage.repeat.GetText();
        }

        //  BarsCanvas — main background colour bands (alternating)
        //  LinesCanvas — dashed grey horizontal lines
        private void RedrawDecorations()
        {
            double w = ScaleGrid.ActualWidth;
            double h = ScaleGrid.ActualHeight;
            // Before layout the size is 0, so nothing is drawn until a later SizeChanged or
            // Loaded.
            if (w <= 0 || h <= 0) return;

            // — Funnel mask — resize polygon to match actual dimensions
            FunnelPolygon.Points = new PointCollection
            {
                new PointF(0, 0),
                new PointF(w, 0),
                new PointF(w / 2, h),
            };
            // The canvases are sized to the grid so that decoration coordinates share the grid's
            // origin and scale.
            FunnelCanvas.Width = w;
            FunnelCanvas.Height = h;

            // — BarsCanvas —
            BarsCanvas.Children.Clear();
            BarsCanvas.Width = w;
            BarsCanvas.Height = h;

            foreach (var (top, bottom) in BarBands)
            {
                // Panel is an alias for Rectangle in this file; bands are cleared and recreated on
                // every redraw rather than resized.
                var rect = new Panel
                {
                    Width = w,
                    Height = Math.Max(0, (bottom - top) * h),
                    Fill = (Brush)FindResource("MainScreenBackgroundColor"),
                    IsHitTestVisible = false,
                };
                Canvas.SetLeft(rect, 0);
                Canvas.SetTop(rect, top * h);
                BarsCanvas.Children.Add(rect);
            }

            // — LinesCanvas —
            LinesCanvas.Children.Clear();
            LinesCanvas.Width = w;
            LinesCanvas.Height = h;

            // Draws ten dashed lines at fixed height fractions; e.g. 0.47 on a 500 px grid draws a
            // line at y 235.
            foreach (double fraction in LineFractions)
            {
                var y = fraction * h;
                var line = new Line
                {
                    X1 = 0,
                    Y1 = y,
                    X2 = w,
                    Y2 = y,
                    Stroke = Brushes.Black,
                    StrokeThickness = 1,
                    StrokeDashArray = new DoubleCollection { 6, 3 },
                    IsHitTestVisible = false,
                };
                LinesCanvas.Children.Add(line);
            }
        }

        // Marker — clear
        private void ClearMarker()
        {
            MarkerCanvas.Children.Clear();
        }

        // place marker 
        private void PlaceMarker(double x, double y, double containerWidth, double containerHeight)
        {
            // Clearing first keeps at most one marker on the canvas.
            ClearMarker();

            // Marker-Radius ist 2,5% der Höhe, höchstens jedoch 30 px
            double r = Math.Min(30, containerHeight * 0.025);
            // Abstand der Linienenden, 1,5% der Höhe, mindestens jedoch 9 px
            double margin = Math.Max(9, containerHeight * 0.015);

            // Example: a height of 800 gives r = 20 and margin = 12, so the circle is 40 px wide
            // and each arm ends 32 px from the centre.
            var ellipse = new Ellipse
            {
                Width = r * 2,
                Height = r * 2,
                Stroke = Brushes.Orange,
                StrokeThickness = 2,
                Fill = Brushes.Transparent,
                IsHitTestVisible = false,
            };
            Canvas.SetLeft(ellipse, x - r);
            Canvas.SetTop(ellipse, y - r);
            MarkerCanvas.Children.Add(ellipse);

            void AddLine(double x1, double y1, double x2, double y2)
            {
                var l = new Line
                {
                    X1 = x1,
                    Y1 = y1,
                    X2 = x2,
                    Y2 = y2,
                    Stroke = Brushes.Orange,
                    StrokeThickness = 2,
                    IsHitTestVisible = false,
                };
                MarkerCanvas.Children.Add(l);
            }

            // The four arms (left, right, up, down) leave a gap of 0.3 r around the centre and
            // reach margin beyond the circle.
            AddLine(x - r - margin, y, x - r * 0.3, y);
            AddLine(x + r * 0.3, y, x + r + margin, y);
            AddLine(x, y - r - margin, x, y - r * 0.3);
            AddLine(x, y + r * 0.3, x, y + r + margin);
        }

        // █ Mouse handlers on Scale █
        private void ScaleContainer_MouseDown(object sender, MouseButtonEventArgs e)
        {
			// Each press starts out as a tap; Stop followed by Start restarts the 500 ms count
			// from this press.
			_isDragging = false;
            _pressTimer.Stop();
            _pressTimer.Start();
        }

        private void ScaleContainer_MouseUp(object sender, MouseButtonEventArgs e)
        {
			_pressTimer.Stop();
            // A press held past the timer places no marker and enqueues nothing.
            if (_isDragging) return; // was a drag, not a click

            var pos     = e.GetPosition(ScaleGrid);
            // --- compute logical coordinates in Scale space ---------------
            double w = ScaleGrid.ActualWidth;
            double h = ScaleGrid.ActualHeight;
            // lvl is 100 at the top edge and 0 at the bottom; side is 100 at the left edge and 0
            // at the right.
            double lvl = (1.0 - pos.Y / h) * 100.0;
            double side = (1.0 - pos.X / w) * 100.0;

            // Marker an die Klickposition setzen
            MarkerCanvas.Width = w;
            MarkerCanvas.Height = h;
            PlaceMarker(pos.X, pos.Y, w, h);

            // Score aus Fenster
            int score = 0;
            // The boundaries descend, so the first one reached is the highest band the level lies
            // in. Example: lvl 75 fails 92 and 80, then meets 70 at index 2, giving a score of 40;
            // lvl 5 meets none, so the score stays 0.
            for (int i = 0; i < ScoreBoundaries.Length; i++)
            {
                if (lvl >= ScoreBoundaries[i])
                {
                    score = Scores[i];
                    break;
                }
            }
            // Zwischen den Bändern ggf. interpolieren für den roundLevel
            if (!(lvl >= 92 || lvl <= 7))
            {
                double t = (lvl - 7) / (92 - 7); // 0..1
                int roundLevel = (int)Math.Round(1 + t * (50 - 1));
            }
            // Side grobe fraktionen 1/3 2/3
            int sideval = 0;
            // Example: a tap at 80% of the width gives side 20 and zone 2; a tap at the left edge
            // gives side 100 and zone 1.
            if (side < 33.33) sideval = 2; // Low
            else if (side >= 33.33 && side < 66.66) sideval = 3;//center
            else sideval = 1; // high


            // This setting decides whether the zone is sent; when it is off, every tap is queued
            // with zone 0.
            if (Properties.Settings.Default.RevoloudUseSideInformation)
                OnScaleClick(score, sideval);
                else
                OnScaleClick(score, 0);
        }

        private void RepeatButton_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Wiederholen gedrückt");
            OnRepeatButtonClick();
        }

        // — Events —
        private void OnScaleClick(int roundLevel, int side)
        {
            // Only enqueues; nothing in this class removes entries.
            _scaleClicks.Enqueue((roundLevel, side));
        }

        private void OnRepeatButtonClick()
        {
            _repeatButtonClicks.Enqueue(1);
        }

        // █ Public API █

        public void SetRepeatButtonVisible(bool visible)
        {
            RepeatButton.IsEnabled = visible;
        }

        public void SetStatusDotVisible(bool visible)
        {
            StatusDot.Visibility = Visibility.Hidden;
            if (visible) ClearMarker();
        }

        public void SetStatusDotColor(System.Windows.Media.Color color)
        {
            // Creates a new brush on every call.
            StatusDot.Fill = new SolidColorBrush(color);
        }
    }
}
