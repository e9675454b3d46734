using NAudio.Wave;
using RevoloudWrapper;
using smartALF.CustomUiControls;
using smartALF.Hardware;
using smartALF.Helpers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace smartALF.Revoloud
{
    /// <summary>
    /// Interaktionslogik für RevoloudMainPage.xaml: the Revoloud loudness test. It asks the native
    /// library for the next signal, plays it, waits for the customer's answer on the scale (in the
    /// page, in the scale window or in the browser) and shows the evaluated 4 x 3 grid.
    /// </summary>
    public partial class RevoloudMainPage : Page
    {
        public static RevoloudMainPage Instance;

        /// <summary>
        /// True while a measurement runs; MainScreen and Calibration stop it then.
        /// </summary>
        public bool _RevoloudHasStarted;

        /// <summary>
        /// Set by RevoloudPreSettings: band flags {low, middle, high, wideband}, and whether its
        /// start button was pressed.
        /// </summary>
        public int[] range;
        public bool shallStart;

        private static bool _activationTried;
        private static bool _isActivated;

        private readonly RevoloudViewModel _viewModel = new RevoloudViewModel();
        private RevoloudMeasurement _measurement;
        private int[] _colors;
        private CancellationTokenSource _cancellation;
        private ScaleWindow _scaleWindow;
        private bool _startWhenLoaded;

        public RevoloudMainPage()
        {
            InitializeComponent();
            Instance = this;
            BindCells();
            LocalizeStrings();
            UpdateSettings();
        }

        private void LocalizeStrings()
        {
            TitleText.Text = RevoloudLanguage.loudnessPerceptionComparison.GetText();
            WaitingText.Text = RevoloudLanguage.waitingForCustomerResponse.GetText();
            ShowScaleButton.Content = RevoloudLanguage.showIntegratedScale.GetText();
        }

        /// <summary>
        /// Binds the twelve cells of the grid control to the view model; cell i is signal id i
        /// (level * 4 + band), the same order as the borders in RevoloudUserControl.xaml.
        /// </summary>
        private void BindCells()
        {
            Border[] borders =
            {
                ResultGrid.LoudLow, ResultGrid.LoudMiddle, ResultGrid.LoudHigh, ResultGrid.LoudWideband,
                ResultGrid.MiddleLow, ResultGrid.MiddelMiddle, ResultGrid.MiddleHigh, ResultGrid.MiddelWideband,
                ResultGrid.QuietLow, ResultGrid.QuietMiddle, ResultGrid.QuietHigh, ResultGrid.QuietWideband
            };
            var visible = new BooleanToVisibilityConverter();
            for (int i = 0; i < borders.Length; i++)
            {
                RevoloudCell cell = _viewModel.Cells[i];
                borders[i].SetBinding(Border.BackgroundProperty, new Binding(nameof(RevoloudCell.CellBackground)) { Source = cell });

                var symbol = new Image { Margin = new Thickness(5) };
                symbol.SetBinding(Image.SourceProperty, new Binding(nameof(RevoloudCell.SymbolPath)) { Source = cell });
                symbol.SetBinding(VisibilityProperty, new Binding(nameof(RevoloudCell.ShowSymbols)) { Source = cell, Converter = visible });

                // Rahmen um die Zelle, deren Signal gerade abgefragt wird
                var frame = new Rectangle { Stroke = Brushes.Orange, StrokeThickness = 3 };
                frame.SetBinding(VisibilityProperty, new Binding(nameof(RevoloudCell.IsInProgress)) { Source = cell, Converter = visible });

                borders[i].Child = new Grid { Children = { symbol, frame } };
            }
        }

        /// <summary>
        /// Activates the native library once per run with the stored keys. A refusal or an
        /// exception leaves Revoloud unactivated, and no measurement starts.
        /// </summary>
        public static void ActivateRevoloudOnce()
        {
            if (_activationTried)
            {
                return;
            }
            _activationTried = true;
            _isActivated = RevoloudMeasurement.TryActivate(out string reason);
            ALFLogger.Log($"RevoloudMainPage.ActivateRevoloudOnce: activated {_isActivated} ({reason})");
        }

        /// <summary>
        /// Shows the page and starts the measurement once the page is on screen; at program start
        /// the main window is not shown yet.
        /// </summary>
        public void StartRevoloudApplication()
        {
            MainScreen.Instance.MainContent.Content = this;
            if (IsLoaded)
            {
                BeginMeasurement();
            }
            else
            {
                _startWhenLoaded = true;
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (_startWhenLoaded)
            {
                _startWhenLoaded = false;
                BeginMeasurement();
            }
        }

        /// <summary>
        /// Continues an unfinished measurement or, after the pre-settings, starts a new one.
        /// </summary>
        private async void BeginMeasurement()
        {
            try
            {
                if (_RevoloudHasStarted)
                {
                    return;
                }
                if (!_isActivated)
                {
                    TouchMessageBox.Show(CustomMenuLanguage.revoloudLicenseInfo.GetText(), TouchMessageBoxButton.OK, "revoloud");
                    return;
                }

                if (_measurement != null && _measurement.Ids.Count > 0)
                {
                    if (!_measurement.IsDone &&
                        TouchMessageBox.Show(RevoloudLanguage.resumeQuestion.GetText(), TouchMessageBoxButton.YesNo, "revoloud",
                            RevoloudLanguage.resume.GetText(), AlfMainStepLanguage.restartButton.GetText()) == TouchMessageBoxResult.Yes)
                    {
                        await RunMeasurement();
                        return;
                    }
                    // Die bisherigen Daten bleiben, wenn der Neustart nicht bestätigt wird.
                    if (TouchMessageBox.Show(RevoloudLanguage.restartQuestion.GetText(), TouchMessageBoxButton.YesNo, "revoloud") != TouchMessageBoxResult.Yes)
                    {
                        return;
                    }
                }

                shallStart = false;
                new RevoloudPreSettings().ShowDialog();
                if (!shallStart)
                {
                    return;
                }

                _measurement = new RevoloudMeasurement(range, Environment.TickCount);
                ShowResult(new int[RevoloudMeasurement.CELLS]);
                await RunMeasurement();
            }
            catch (Exception ex)
            {
                await this.HandleLocalError(ex, "while running the Revoloud measurement");
            }
        }

        private async Task RunMeasurement()
        {
            _RevoloudHasStarted = true;
            _cancellation = new CancellationTokenSource();
            CancellationToken token = _cancellation.Token;
            try
            {
                await ALFPage.Instance._signalRClient.SendTemplate("Revoloud");

                int[] colors = await _measurement.Run(PlayNext, WaitForAnswer, ShowNext, token);
                if (colors != null)
                {
                    ShowResult(colors);
                    HasDataRevoloudObserver.Set_HasData();
                    await ALFPage.Instance._signalRClient.SendRevoloudData(_colors, Properties.Settings.Default.RevoloudShowSymbols);
                    // Nach StopRevoloud zeigt der Aufrufer schon eine andere Vorlage.
                    if (!token.IsCancellationRequested)
                    {
                        await ALFPage.Instance._signalRClient.SendTemplate("Revoloud");
                    }
                }
            }
            finally
            {
                foreach (RevoloudCell cell in _viewModel.Cells)
                {
                    cell.IsInProgress = false;
                }
                _RevoloudHasStarted = false;
                _scaleWindow?.Close();
                _scaleWindow = null;
            }
        }

        /// <summary>
        /// Ends a running measurement: the playback stops, the wait for an answer ends, and the
        /// answers given so far are evaluated. They are marked as unreported at once, because the
        /// evaluation comes later and a closing program asks for the report now.
        /// </summary>
        public void StopRevoloud()
        {
            ALFLogger.Log("RevoloudMainPage.StopRevoloud");
            _cancellation?.Cancel();
            if (_measurement?.Answers.Count > 0)
            {
                HasDataRevoloudObserver.Set_HasData();
            }
        }

        /// <summary>
        /// Applies the Revoloud settings: symbols in the cells, the scale in the page or the
        /// customer view in the browser.
        /// </summary>
        public void UpdateSettings()
        {
            foreach (RevoloudCell cell in _viewModel.Cells)
            {
                cell.ShowSymbols = Properties.Settings.Default.RevoloudShowSymbols;
            }
            bool integrated = Properties.Settings.Default.ShowIntegratedScaleWindow;
            IntegratedScale.Visibility = integrated ? Visibility.Visible : Visibility.Collapsed;
            ShowScaleButton.Visibility = integrated ? Visibility.Collapsed : Visibility.Visible;
            if (_colors != null)
            {
                _ = ALFPage.Instance._signalRClient.SendRevoloudData(_colors, Properties.Settings.Default.RevoloudShowSymbols);
            }
        }

        public RevoloudReportResult GetResult()
        {
            return RevoloudMeasurement.ToReportResult(_colors ?? new int[RevoloudMeasurement.CELLS]);
        }

        private void ShowScaleButton_Click(object sender, RoutedEventArgs e)
        {
            _scaleWindow?.Close();
            _scaleWindow = new ScaleWindow();
            _scaleWindow.Show();
        }

        private void ShowResult(int[] colors)
        {
            _colors = colors;
            for (int i = 0; i < colors.Length; i++)
            {
                // Farbe und Symbol wie im Revoloud-Bericht
                (string color, string symbol) = ALFPrinter.GetColorCodeString(colors[i]);
                _viewModel.Cells[i].CellBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
                _viewModel.Cells[i].SymbolPath = "/" + symbol;
            }
        }

        private void ShowNext(int id, double progress)
        {
            ResultGrid.CustomProgressBar.Value = progress * 100;
            for (int i = 0; i < _viewModel.Cells.Count; i++)
            {
                _viewModel.Cells[i].IsInProgress = i == id;
            }
        }

        private IEnumerable<ConcurrentQueue<(int level, int side)>> AnswerQueues()
        {
            yield return IntegratedScale._scaleClicks;
            yield return ALFPage.Instance._scaleClicks;
            if (_scaleWindow != null)
            {
                yield return _scaleWindow._scaleClicks;
            }
        }

        private IEnumerable<ConcurrentQueue<int>> RepeatQueues()
        {
            yield return IntegratedScale._repeatButtonClicks;
            yield return ALFPage.Instance._repeatButtonClicks;
            if (_scaleWindow != null)
            {
                yield return _scaleWindow._repeatButtonClicks;
            }
        }

        /// <summary>
        /// Answers tapped before the signal are dropped; answers during the signal count.
        /// </summary>
        private async Task PlayNext(int id, CancellationToken token)
        {
            foreach (var clicks in AnswerQueues())
            {
                while (clicks.TryDequeue(out _)) { }
            }
            foreach (var repeats in RepeatQueues())
            {
                while (repeats.TryDequeue(out _)) { }
            }
            await PlaySignal(id, token);
        }

        /// <summary>
        /// Returns the answer (0..50), or null when a repeat was asked for or the measurement
        /// was stopped.
        /// </summary>
        private async Task<int?> WaitForAnswer(CancellationToken token)
        {
            WaitingText.Visibility = Properties.Settings.Default.ShowIntegratedScaleWindow ? Visibility.Collapsed : Visibility.Visible;
            try
            {
                while (!token.IsCancellationRequested)
                {
                    foreach (var clicks in AnswerQueues())
                    {
                        if (clicks.TryDequeue(out var click))
                        {
                            ALFLogger.Log($"RevoloudMainPage: answer {click.level}, side {click.side}");
                            return click.level;
                        }
                    }
                    foreach (var repeats in RepeatQueues())
                    {
                        if (repeats.TryDequeue(out _))
                        {
                            return null;
                        }
                    }
                    await Task.Delay(50);
                }
                return null;
            }
            finally
            {
                WaitingText.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Plays the Revoloud signal (Calibration/00.wav) on both ears at the level of the cell,
        /// on the device's sound card under the play lock, like Player's own playback.
        /// </summary>
        private async Task PlaySignal(int id, CancellationToken token)
        {
            string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Calibration", SoundfileMap.Map[Soundfile.RevoLoud]);
            int level = RevoloudMeasurement.LevelDbOf(id);
            ALFLogger.Log($"RevoloudMainPage.PlaySignal: signal {id} at {level} dB");

            if (!Properties.Settings.Default.useHardware)
            {
                // Demo: nothing is played, only the length of the signal is waited for.
                TimeSpan duration;
                using (var audiofile = new AudioFileReader(path))
                {
                    duration = audiofile.TotalTime;
                }
                try
                {
                    await Task.Delay(duration, token);
                }
                catch (TaskCanceledException)
                {
                }
                return;
            }

            BytesGainStreamAndDuration prepared = Player.PreparePlayingFromFile_Revoloud(path, level);
            int lockNo = await Task.Run(() => PlayLock.Lock());
            try
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }
                FTDIHelper.BitMaskHelper.SetGain(prepared.Gain);
                using (WaveOutEvent waveDevice = Player.GetWaveDevice())
                {
                    waveDevice.Init(prepared.Stream);
                    waveDevice.Play();
                    try
                    {
                        await Task.Delay(prepared.Duration, token);
                        await Task.Run(() => Player.WaitForEndOfPlaying(waveDevice));
                    }
                    catch (TaskCanceledException)
                    {
                    }
                    waveDevice.Stop();
                }
            }
            finally
            {
                PlayLock.Unlock(lockNo);
                prepared.Stream.Dispose();
            }
        }
    }

    /// <summary>
    /// One Revoloud measurement without WPF objects: the answer history the native library reads
    /// (ids and answers, oldest first, sizes {1, N}), the test loop, the evaluation into colour
    /// codes and the report result. Conventions as at the top of stubs/revoloud/revoloud.c.
    /// </summary>
    public class RevoloudMeasurement
    {
        public const int CELLS = 12;
        public const int BANDS = 4;
        /// <summary>
        /// Result codes of the library: next signal given, all selected cells finished, licence
        /// accepted / evaluation done.
        /// </summary>
        public const int CONTINUE = 0;
        public const int DONE = 1;
        public const int OK = 0;

        /// <summary>
        /// Level of the signal per level row: loud G80, medium G65, quiet G50.
        /// </summary>
        private static readonly int[] LevelsDb = { 80, 65, 50 };

        public readonly List<int> Ids = new List<int>();
        public readonly List<int> Answers = new List<int>();
        public readonly int[] Range;
        public readonly int Seed;
        public bool IsDone { get; private set; }

        public RevoloudMeasurement(int[] range, int seed)
        {
            Range = range;
            Seed = seed;
        }

        public static bool TryActivate(out string reason)
        {
            try
            {
                int code = RevoLoud.Activate(RevoloudActivation.Id, RevoloudActivation.Key1, RevoloudActivation.Key2);
                reason = $"result code {code}";
                return code == OK;
            }
            catch (Exception ex)
            {
                reason = ex.GetType().Name + ": " + ex.Message;
                return false;
            }
        }

        public static int LevelDbOf(int id) => LevelsDb[id / BANDS];

        public static RevoloudReportResult ToReportResult(int[] colors) => new RevoloudReportResult((int[])colors.Clone());

        public (int nextTestsignalID, double progress, int resultCode) GetNextSignal()
        {
            return RevoLoud.GetNextSignal(Ids.ToArray(), new[] { 1, Ids.Count }, Answers.ToArray(), new[] { 1, Answers.Count }, Seed, Range);
        }

        public int[] Evaluate()
        {
            int[] colors = new int[CELLS], finished = new int[CELLS], scores = new int[CELLS];
            int code = RevoLoud.Evaluate_LVM(Ids.ToArray(), new[] { 1, Ids.Count }, Answers.ToArray(), new[] { 1, Answers.Count }, Range, colors, finished, scores);
            if (code != OK)
            {
                throw new Exception($"RevoLoud.Evaluate_LVM error: result code {code}");
            }
            return colors;
        }

        /// <summary>
        /// Asks for signals until the library says done or the token is cancelled; each signal is
        /// played and played again while the answer is null (repeat) and the token is not
        /// cancelled. Returns the colour codes, or null when no answer was given at all.
        /// </summary>
        public async Task<int[]> Run(Func<int, CancellationToken, Task> playSignal, Func<CancellationToken, Task<int?>> waitForAnswer,
            Action<int, double> showNext, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                var next = GetNextSignal();
                if (next.resultCode == DONE)
                {
                    IsDone = true;
                    showNext(-1, next.progress);
                    break;
                }
                if (next.resultCode != CONTINUE)
                {
                    throw new Exception($"RevoLoud.GetNextSignal error: result code {next.resultCode}");
                }
                showNext(next.nextTestsignalID, next.progress);

                int? answer = null;
                while (answer == null && !token.IsCancellationRequested)
                {
                    await playSignal(next.nextTestsignalID, token);
                    answer = await waitForAnswer(token);
                }
                if (answer != null)
                {
                    Ids.Add(next.nextTestsignalID);
                    Answers.Add(answer.Value);
                }
            }
            return Ids.Count > 0 ? Evaluate() : null;
        }
    }
}
