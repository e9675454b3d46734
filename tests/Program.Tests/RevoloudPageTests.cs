using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using smartALF.Revoloud;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The non-WPF part of smartALF's Revoloud page (RevoloudMeasurement) on the revoloud stand-in:
    /// the test loop with scripted answers, repeat, stop and resume, the report result, activation.
    /// </summary>
    public class RevoloudPageTests
    {
        // The normal answer of each level row of the stand-in (loud, medium, quiet) gives colour 3.
        private static int NormalAnswer(int id) => 35 - 10 * (id / 4);

        private static Task<int[]> Run(RevoloudMeasurement measurement, List<int> played, Func<int, int?> answerOf, CancellationToken token = default)
        {
            return measurement.Run(
                (id, t) => { played.Add(id); return Task.CompletedTask; },
                t => Task.FromResult(answerOf(played.Last())),
                (id, progress) => { },
                token);
        }

        [Fact]
        public async Task A_scripted_session_runs_to_the_end_and_gives_the_report_colours()
        {
            var measurement = new RevoloudMeasurement(new[] { 1, 0, 0, 1 }, 7);
            var played = new List<int>();
            int[] colors = await Run(measurement, played, id => NormalAnswer(id));

            Assert.True(measurement.IsDone);
            Assert.Equal(new[] { 0, 3, 4, 7, 8, 11 }, played.Distinct().OrderBy(id => id));
            Assert.All(played.GroupBy(id => id), cell => Assert.Equal(3, cell.Count()));
            Assert.Equal(new[] { 80, 65, 50 }, played.Select(RevoloudMeasurement.LevelDbOf).Distinct().OrderByDescending(l => l));
            Assert.Equal(new[] { 3, 0, 0, 3, 3, 0, 0, 3, 3, 0, 0, 3 }, RevoloudMeasurement.ToReportResult(colors).Colors);
        }

        [Fact]
        public async Task A_repeat_plays_the_same_signal_again_and_records_one_answer()
        {
            var measurement = new RevoloudMeasurement(new[] { 0, 1, 0, 0 }, 3);
            var played = new List<int>();
            int calls = 0;
            await Run(measurement, played, id => ++calls == 1 ? (int?)null : 25);

            Assert.Equal(played[0], played[1]);
            Assert.Equal(measurement.Ids, played.Skip(1));
        }

        [Fact]
        public async Task Stopping_keeps_the_answers_and_the_next_start_resumes_to_the_end()
        {
            var measurement = new RevoloudMeasurement(new[] { 0, 0, 1, 0 }, 11);
            var played = new List<int>();
            var stop = new CancellationTokenSource();
            int[] partial = await Run(measurement, played, id => { if (played.Count == 2) stop.Cancel(); return 50; }, stop.Token);

            Assert.False(measurement.IsDone);
            Assert.Equal(2, measurement.Ids.Count);
            Assert.Contains(6, partial);

            await Run(measurement, played, id => 15);
            Assert.True(measurement.IsDone);
            Assert.Equal(9, measurement.Ids.Count);

            var stopAtOnce = new CancellationTokenSource();
            Assert.Null(await Run(new RevoloudMeasurement(new[] { 1, 1, 1, 1 }, 1), new List<int>(), id => { stopAtOnce.Cancel(); return null; }, stopAtOnce.Token));
        }

        [Fact]
        public void Activation_with_the_stored_placeholder_keys_is_refused()
        {
            Assert.False(RevoloudMeasurement.TryActivate(out string reason));
            Assert.False(string.IsNullOrEmpty(reason));
        }
    }
}
