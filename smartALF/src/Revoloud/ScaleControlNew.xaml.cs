/*
 * Draws a scale of eleven stacked rows and turns each short click on it into a queued (score,
 * side) pair. Decorations are rebuilt from the grid's actual size whenever it loads or resizes. A
 * mouse press starts a 500 ms timer. If the timer fires before release, the press counts as held:
 * the marker is cleared and the release is ignored. Otherwise the release draws an orange
 * crosshair, takes the score from the row and the side from the horizontal third, and enqueues
 * them. Presses of the Repeat button go into a second queue, and nothing in this control reads
 * either queue.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using smartALF.Helpers;
using smartALF.Properties;
using Settings = smartALF.Properties.Settings;

namespace smartALF.Revoloud
{
    /// <summary>
    /// Revoloud-Skalenansicht.
    /// </summary>
    public partial class ScaleControlNew : UserControl
    {
        /// <summary>
        /// Holds one (score, side) pair for each accepted click. Side is 0 whenever the
        /// side-information setting is off. The concurrent type lets another thread drain what the
        /// UI thread enqueues.
        /// </summary>
        public readonly ConcurrentQueue<(int, int)> _scaleClicks = new ConcurrentQueue<(int, int)>();
        /// <summary>
        /// Gets one entry per Repeat press, and the value is always 1, so only the number of
        /// entries carries information.
        /// </summary>
        public readonly ConcurrentQueue<int> _repeatButtonClicks = new ConcurrentQueue<int>();

        /// <summary>
        /// Set only by the press timer and cleared on each mouse-down, so a release after a 500 ms
        /// hold is ignored.
        /// </summary>
        private bool _isDragging;
        private DispatcherTimer _pressTimer;

        /// <summary>
        /// Width of the trapezoid in rows 0 to 9 as a fraction of the grid width, shrinking by
        /// 0.035 per row; row 10 gets the plain band instead.
        /// </summary>
        private static readonly double[] TrapezoidWidths = { 0.86, 0.825, 0.79, 0.755, 0.72, 0.685, 0.65, 0.615, 0.58, 0.545 };
        /// <summary>
        /// Rows 2, 4, 6 and 8 get the chevron glyph; the array is indexed like the trapezoid
        /// widths.
        /// </summary>
        private static readonly bool[] IsStepRow = { false, false, true, false, true, false, true, false, true, false };
        /// <summary>
        /// Score per row, top to bottom: row 0 scores 50, row 10 scores 0, in steps of 5.
        /// </summary>
        private static readonly int[] Scores = { 50, 45, 40, 35, 30, 25, 20, 15, 10, 5, 0 };
        private const int RowCount = 11;

        public ScaleControlNew()
        {
            InitializeComponent();
            LocalizeStrings();

            // All geometry comes from ActualWidth/ActualHeight, so it must be redrawn after layout
            // and on every size change.
            ScaleContainer.SizeChanged += (s, e) => RedrawDecorations();
            Loaded += (s, e) => RedrawDecorations();

            _pressTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            // Fires only if the button is still down 500 ms after mouse-down; stopping itself
            // makes it one-shot per press.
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


        /// <summary>
        /// Clears and refills the band, line and trapezoid canvases, so calling it repeatedly never
        /// stacks duplicates.
        /// </summary>
        private void RedrawDecorations()
        {
            double w = ScaleGrid.ActualWidth;
            double h = ScaleGrid.ActualHeight;
            // Before the first layout pass the size is 0, and row heights would be 0 or divisions
            // by 0.
            if (w <= 0 || h <= 0)
                return;

            double rowH = h / RowCount;

            // Schriftgröße an die Höhe der Skala anpassen
            double mainLabelSize = Math.Min(Math.Max(8.0, h * 0.05), 32.0);
            // Label size is 5% of the height, clamped to 8–32; for example, h=400 gives 20, h=100
            // gives 8 and h=800 gives 32. The "nothing heard" label is further capped at 24.
            double nothingHeardSize = Math.Min(mainLabelSize, 24.0);

            // --- Band (Hintergrund-Rechteck, Reihe 10, weiss) ---
            BarsCanvas.Children.Clear();
            BarsCanvas.Width = w;
            BarsCanvas.Height = h;
            var band = new Rectangle
            {
                Width = w,
                Height = rowH,
                Fill = Brushes.White,
                IsHitTestVisible = false
            };
            Canvas.SetLeft(band, 0);
            // Row 10 is the bottom row, the one scoring 0, which has no trapezoid.
            Canvas.SetTop(band, 10 * rowH);
            BarsCanvas.Children.Add(band);

            var labels = new[]
            {
                extremelyLoudText, veryLoudText, LoudText, mediumText, quietText, veryQuietText
            };
            foreach (var lbl in labels)
                lbl.FontSize = mainLabelSize;
            nothingHeardText.FontSize = nothingHeardSize;

            // --- Zeilen-Linien ---
            LinesCanvas.Children.Clear();
            LinesCanvas.Width = w;
            LinesCanvas.Height = h;
            for (int i = 1; i < RowCount; i++)
            {
                double lineY = Math.Round(i * rowH) + 0.5;
                var line = new Line
                {
                    X1 = 0, Y1 = lineY, X2 = w, Y2 = lineY,
                    Stroke = Brushes.Black, StrokeThickness = 1.0,
                    IsHitTestVisible = false
                };
                LinesCanvas.Children.Add(line);
            }

            // --- Trapeze ---
            TrapezoidCanvas.Children.Clear();
            TrapezoidCanvas.Width = w;
            TrapezoidCanvas.Height = h;
            double cx = w / 2.0;
            for (int i = 0; i < TrapezoidWidths.Length; i++)
            {
                double trapWidth = TrapezoidWidths[i] * w;
                double blockH = rowH * 0.84;
                // The block is 84% of the row height and centred in it, leaving 8% of the row free
                // above and below.
                double top = i * rowH + (rowH - blockH) / 2.0;
                // The bottom corners are inset by 2.5% of the width. For example, w=400 in row 0
                // gives a 344-wide top edge and a bottom edge 8.6 narrower on each side.
                double bevelX = trapWidth * 0.025;

                var points = new PointCollection(new[]
                {
                        new Point(cx - trapWidth / 2, top),
                        new Point(cx + trapWidth / 2, top),
                        new Point(cx + trapWidth / 2 - bevelX, top + blockH),
                        new Point(cx - trapWidth / 2 + bevelX, top + blockH),
                    });
                var poly = new Polygon
                {
                    Points = points,
                    Fill = Brushes.White,
                    Stroke = Brushes.Black,
                    StrokeThickness = 1.0,
                    StrokeLineJoin = PenLineJoin.Miter,
                    IsHitTestVisible = false,
                };
                TrapezoidCanvas.Children.Add(poly);

                // Schritt-Zeichen in der Mitte der markierten Reihen
                if (IsStepRow[i])
                {
                    // Two chevrons in a 24×24 box, one pointing up and one pointing down.
                    var step = new Path
                    {
                        Data = Geometry.Parse("M6,8 L12,2 L18,8 M6,16 L12,22 L18,16"),
                        Stroke = Brushes.Black,
                        StrokeThickness = 3,
                        StrokeStartLineCap = PenLineCap.Round,
                        StrokeEndLineCap = PenLineCap.Round,
                        StrokeLineJoin = PenLineJoin.Round,
                        Width = 24, Height = 24,
                        IsHitTestVisible = false,
                    };
                    // Offsets by half the 24-pixel box so the glyph's centre lands on the row's
                    // centre line.
                    Canvas.SetLeft(step, cx - 12);
                    Canvas.SetTop(step, i * rowH + rowH / 2 - 12);
                    TrapezoidCanvas.Children.Add(step);
                }
            }

        }

        public void ClearMarker()
        {
            MarkerCanvas.Children.Clear();
        }

        /// <summary>
        /// Replaces any earlier marker, so at most one crosshair is shown at a time.
        /// </summary>
        private void PlaceMarker(double x, double y, double containerWidth, double containerHeight)
        {
            ClearMarker();
            // The radius grows with height up to 30, and the tick length is at least 9. For
            // example, h=800 gives radius 20 and ticks of 12.
            double radius = Math.Min(30, containerHeight * 0.025);
            double crossLen = Math.Max(9, containerHeight * 0.015);

            var circle = new Ellipse
            {
                Width = radius * 2,
                Height = radius * 2,
                Stroke = System.Windows.Media.Brushes.Orange,
                StrokeThickness = 2,
                Fill = System.Windows.Media.Brushes.Transparent,
                IsHitTestVisible = false
            };
            Canvas.SetLeft(circle, x - radius);
            Canvas.SetTop(circle, y - radius);
            MarkerCanvas.Children.Add(circle);

            void AddLine(double x1, double y1, double x2, double y2)
            {
                var line = new Line
                {
                    X1 = x1,
                    Y1 = y1,
                    X2 = x2,
                    Y2 = y2,
                    Stroke = System.Windows.Media.Brushes.Orange,
                    StrokeThickness = 2,
                    IsHitTestVisible = false
                };
                MarkerCanvas.Children.Add(line);
            }

            // Each tick runs from 0.3 × radius off the centre to crossLen beyond the circle,
            // leaving the click point itself uncovered; with radius 20 and ticks of 12 the left
            // tick spans x-32 to x-6.
            AddLine(x - radius - crossLen, y, x - radius * 0.3, y);
            AddLine(x + radius * 0.3, y, x + radius + crossLen, y);
            AddLine(x, y - radius - crossLen, x, y - radius * 0.3);
            AddLine(x, y + radius * 0.3, x, y + radius + crossLen);
        }

        private void ScaleContainer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _isDragging = false;
            _pressTimer.Stop();
            // Stopping before starting restarts the full 500 ms for each new press.
            _pressTimer.Start();
        }

        private void ScaleContainer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _pressTimer.Stop();
            // A held press already cleared the marker in the timer, so its release produces no
            // score.
            if (_isDragging)
                return;

            Point click = e.GetPosition(ScaleGrid);
            double containerWidth = ScaleGrid.ActualWidth;
            double containerHeight = ScaleGrid.ActualHeight;

            // Guards the divisions below against a grid that has not been laid out.
            if (containerWidth <= 0 || containerHeight <= 0)
                return;

            // Measured from the right edge: a click at the far left gives 100, one at the far
            // right gives 0.
            double xPercentage = (1 - click.X / containerWidth) * 100;

            // Matches the marker canvas to the grid so crosshair coordinates line up with the
            // click.
            MarkerCanvas.Width = containerWidth;
            MarkerCanvas.Height = containerHeight;
            PlaceMarker(click.X, click.Y, containerWidth, containerHeight);

            // Reihenindex anhand der vertikalen Position
            int rowIndex = (int)(click.Y / (containerHeight / RowCount));
            // A click exactly on the bottom edge gives index 11, so it is clamped to row 10. With
            // h=550, y=120 falls in row 2, which scores 40.
            rowIndex = Math.Max(0, Math.Min(RowCount - 1, rowIndex));
            int roundLevel = Scores[rowIndex];

            // The right third (below 33.33) gives 2, the middle third gives 3, and the left third
            // gives 1.
            int side = 0;
            if (xPercentage < 33.33)
                side = 2;
            else if (xPercentage >= 33.33 && xPercentage < 66.66)
                side = 3;
            else
                side = 1;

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
            // Toggles only whether the button is enabled; it stays on screen either way.
            RepeatButton.IsEnabled = visible;
        }
    }
}
