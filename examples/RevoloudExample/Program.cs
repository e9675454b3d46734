using System;
using System.Collections.Generic;
using RevoloudWrapper;

namespace RevoloudExample
{
    /// <summary>
    /// Asks for the licence activation (the stand-in refuses), then runs a short loudness session
    /// on the low and high bands with scripted answers and prints the colour grid.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            int activation = RevoLoud.Activate("noHardware", "integrator", "customer");
            Console.WriteLine("Activation: " + activation + (activation < 0 ? " (refused)" : ""));

            int[] range = { 1, 0, 1, 0 };
            // Scripted answers per level (loud, medium, quiet): loud sounds too loud, quiet ones too soft.
            int[] answerOfLevel = { 45, 30, 5 };
            var ids = new List<int>();
            var answers = new List<int>();
            while (true)
            {
                var next = RevoLoud.GetNextSignal(ids.ToArray(), new[] { 1, ids.Count }, answers.ToArray(), new[] { 1, answers.Count }, 42, range);
                Console.WriteLine($"progress {next.progress:0.00}  code {next.resultCode}  next {next.nextTestsignalID}");
                if (next.resultCode != 0)
                    break;
                ids.Add(next.nextTestsignalID);
                answers.Add(answerOfLevel[next.nextTestsignalID / 4]);
            }

            int[] colors = new int[12], finished = new int[12], scores = new int[12];
            int code = RevoLoud.Evaluate_LVM(ids.ToArray(), new[] { 1, ids.Count }, answers.ToArray(), new[] { 1, answers.Count }, range, colors, finished, scores);
            Console.WriteLine("Evaluate_LVM: " + code + "\n         low  middle  high  wide");
            string[] levels = { "loud", "medium", "quiet" };
            for (int level = 0; level < 3; level++)
            {
                Console.Write(levels[level].PadRight(8));
                for (int band = 0; band < 4; band++)
                    Console.Write(colors[level * 4 + band].ToString().PadLeft(band == 0 ? 4 : 6));
                Console.WriteLine();
            }
        }
    }
}
