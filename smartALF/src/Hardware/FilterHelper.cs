// Filter coefficients of the narrow-band noises. The program's own table is not in the repository;
// the coefficients are computed here from what the caller (Calculator.CreateData*) does with them:
// a 6th-order IIR filter run over white noise at the output sample rate (44.1 kHz),
//   y[n] = b0 x[n] + ... + b6 x[n-6] - sign * (a1 y[n-1] + ... + a6 y[n-6]),
// with a0 = 1 and the 14th value the sign (+1 here). The filter is a Butterworth band-pass one third
// of an octave wide (band edges f / 2^(1/6) and f * 2^(1/6)), the band of the narrow-band noises of
// audiometry: a 3rd-order Butterworth low-pass prototype, transformed to a band-pass and into the
// digital domain by the bilinear transform with prewarped band edges, with 0 dB gain at the centre.
using System;
using System.Numerics;

namespace smartALF.Hardware
{
    public static class FilterHelper
    {
        private const int PROTOTYPE_ORDER = 3;
        private static readonly double HALF_BAND = Math.Pow(2, 1.0 / 6.0);

        public static void GetCoefficients(int frequency,
            out double b0, out double b1, out double b2, out double b3, out double b4, out double b5, out double b6,
            out double a1, out double a2, out double a3, out double a4, out double a5, out double a6, out double sign)
        {
            double fs = Calculator.SampelRateDouble;
            if (frequency <= 0 || frequency * HALF_BAND >= fs / 2)
            {
                throw new ArgumentOutOfRangeException(nameof(frequency), $"FilterHelper.GetCoefficients: No band-pass for {frequency} Hz at {fs} Hz sample rate.");
            }

            // Prewarped band edges (rad/s) of the analog band-pass
            double edgeLow = 2 * fs * Math.Tan(Math.PI * frequency / HALF_BAND / fs);
            double edgeHigh = 2 * fs * Math.Tan(Math.PI * frequency * HALF_BAND / fs);
            double centreSquared = edgeLow * edgeHigh;
            double bandwidth = edgeHigh - edgeLow;

            // Each pole of the low-pass prototype gives two band-pass poles; the bilinear transform
            // maps them into the z-plane. The zeros lie at z = 1 and z = -1, three each.
            Complex[] poles = new Complex[2 * PROTOTYPE_ORDER];
            for (int k = 0; k < PROTOTYPE_ORDER; k++)
            {
                Complex prototypePole = Complex.FromPolarCoordinates(1, Math.PI * (2 * k + PROTOTYPE_ORDER + 1) / (2 * PROTOTYPE_ORDER));
                Complex half = prototypePole * bandwidth / 2;
                Complex root = Complex.Sqrt(half * half - centreSquared);
                poles[2 * k] = (2 * fs + half + root) / (2 * fs - half - root);
                poles[2 * k + 1] = (2 * fs + half - root) / (2 * fs - half + root);
            }
            double[] a = Expand(poles);
            double[] b = Expand(new Complex[] { 1, 1, 1, -1, -1, -1 });

            // Gain 1 at the centre frequency
            Complex z = Complex.FromPolarCoordinates(1, -2 * Math.PI * frequency / fs);
            Complex numerator = 0, denominator = 0, power = 1;
            for (int i = 0; i <= 2 * PROTOTYPE_ORDER; i++)
            {
                numerator += b[i] * power;
                denominator += a[i] * power;
                power *= z;
            }
            double gain = 1 / (numerator / denominator).Magnitude;

            b0 = b[0] * gain; b1 = b[1] * gain; b2 = b[2] * gain; b3 = b[3] * gain; b4 = b[4] * gain; b5 = b[5] * gain; b6 = b[6] * gain;
            a1 = a[1]; a2 = a[2]; a3 = a[3]; a4 = a[4]; a5 = a[5]; a6 = a[6];
            sign = 1;
        }

        /// <summary>Coefficients of the product of (1 - root z^-1) over all roots (real for conjugate pairs).</summary>
        private static double[] Expand(Complex[] roots)
        {
            Complex[] polynomial = new Complex[roots.Length + 1];
            polynomial[0] = 1;
            foreach (Complex root in roots)
            {
                for (int i = roots.Length; i > 0; i--)
                {
                    polynomial[i] -= root * polynomial[i - 1];
                }
            }
            double[] result = new double[polynomial.Length];
            for (int i = 0; i < polynomial.Length; i++)
            {
                result[i] = polynomial[i].Real;
            }
            return result;
        }
    }
}
