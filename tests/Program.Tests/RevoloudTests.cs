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

        [Fact]
        public void A_session_on_one_band_finishes_its_three_cells_with_progress_one()
        {
            int[] range = { 0, 1, 0, 0 };
            var session = RunSession(5, range, id => 25);
            Assert.Equal((-1, 1.0, 1), session.last);
            Assert.Equal(new[] { 1, 5, 9 }, session.ids.Distinct().OrderBy(x => x));
            Assert.Equal(session.progress.OrderBy(p => p), session.progress);
            int[] ids = session.ids.ToArray(), answers = session.answers.ToArray(), finished = new int[12];
            Assert.Equal(0, RevoLoud.Evaluate_LVM(ids, new[] { 1, ids.Length }, answers, new[] { 1, answers.Length }, range, new int[12], finished, new int[12]));
            Assert.Equal(new[] { 0, 1, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0 }, finished);
        }
    }
}
