using System;
using System.Collections.Generic;
using System.Linq;
using RevoloudWrapper;
using Xunit;

namespace Program.Tests
{
    public class RevoloudTests
    {
        private static (List<int> ids, List<int> answers, List<double> progress, (int nextTestsignalID, double progress, int resultCode) last)
            RunSession(int seed, int[] range, Func<int, int> answerOf)
        {
            var ids = new List<int>();
            var answers = new List<int>();
            var progress = new List<double>();
            while (true)
            {
                var next = RevoLoud.GetNextSignal(ids.ToArray(), new[] { 1, ids.Count }, answers.ToArray(), new[] { 1, answers.Count }, seed, range);
                progress.Add(next.progress);
                if (next.resultCode != 0 || ids.Count > 100)
                    return (ids, answers, progress, next);
                ids.Add(next.nextTestsignalID);
                answers.Add(answerOf(next.nextTestsignalID));
            }
        }

        private static int[] Colors(int[] ids, int[] answers, int[] range, out int[] finished)
        {
            int[] colors = new int[12], scores = new int[12];
            finished = new int[12];
            Assert.Equal(0, RevoLoud.Evaluate_LVM(ids, new[] { 1, ids.Length }, answers, new[] { 1, answers.Length }, range, colors, finished, scores));
            return colors;
        }

        [Fact]
        public void Activate_refuses_every_input_with_one_code()
        {
            Assert.Equal(-1, RevoLoud.Activate("FT123456", "integrator", "customer"));
            Assert.Equal(-1, RevoLoud.Activate("", "", ""));
            Assert.Equal(-1, RevoLoud.Activate(null, null, null));
        }

        [Fact]
        public void A_session_on_one_band_finishes_its_three_cells_with_progress_one()
        {
            int[] range = { 0, 1, 0, 0 };
            var session = RunSession(5, range, id => 25);
            Assert.Equal((-1, 1.0, 1), session.last);
            Assert.Equal(new[] { 1, 5, 9 }, session.ids.Distinct().OrderBy(x => x));
            Assert.Equal(session.progress.OrderBy(p => p), session.progress);
            Colors(session.ids.ToArray(), session.answers.ToArray(), range, out int[] finished);
            Assert.Equal(new[] { 0, 1, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0 }, finished);
        }

        [Fact]
        public void The_same_seed_gives_the_same_sequence()
        {
            int[] range = { 1, 1, 1, 1 };
            var first = RunSession(42, range, id => 5 * (id % 11));
            Assert.Equal(first.ids, RunSession(42, range, id => 5 * (id % 11)).ids);
            Assert.NotEqual(first.ids, RunSession(43, range, id => 5 * (id % 11)).ids);
        }

        [Fact]
        public void Invalid_input_gives_the_error_code()
        {
            int[] all = { 1, 1, 1, 1 };
            Assert.Equal(-2, RevoLoud.GetNextSignal(new[] { 3 }, new[] { 1, 1 }, new[] { 7 }, new[] { 1, 1 }, 1, all).resultCode);
            Assert.Equal(-2, RevoLoud.GetNextSignal(new[] { 12 }, new[] { 1, 1 }, new[] { 5 }, new[] { 1, 1 }, 1, all).resultCode);
            Assert.Equal(-2, RevoLoud.GetNextSignal(new[] { 3 }, new[] { 1, 1 }, new int[0], new[] { 1, 0 }, 1, all).resultCode);
            Assert.Equal((-1, 0.0, -2), RevoLoud.GetNextSignal(new int[0], new[] { 0, 0 }, new int[0], new[] { 0, 0 }, 1, new[] { 0, 0, 0, 0 }));
            int[] colors = Enumerable.Repeat(9, 12).ToArray();
            Assert.Equal(-2, RevoLoud.Evaluate_LVM(new[] { 3 }, new[] { 1, 1 }, new[] { 55 }, new[] { 1, 1 }, all, colors, new int[12], new int[12]));
            Assert.All(colors, c => Assert.Equal(0, c));
        }

        [Fact]
        public void Louder_answers_give_higher_colour_codes()
        {
            int[] range = { 0, 0, 0, 1 };
            var codes = Enumerable.Range(0, 11).Select(i => Colors(new[] { 7, 7, 7 }, new[] { 5 * i, 5 * i, 5 * i }, range, out _)[7]).ToList();
            Assert.Equal(codes.OrderBy(c => c), codes);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, codes.Distinct());
            Assert.Equal(6, Colors(new[] { 3, 3 }, new[] { 20, 50 }, range, out _)[3]);
            Assert.Equal(0, Colors(new[] { 3 }, new[] { 20 }, new[] { 1, 1, 1, 0 }, out _)[3]);
        }
    }
}
