/*
 * xUnit tests that generate exact data from chosen parameters, fit from a different guess, and
 * check that the known parameters come back. They also check single evaluations, and that wrong
 * parameter counts or a wrong index throw.
 */
using System;
using System.Linq;
using Xunit;

namespace Net.Sellato.LMA.Tests
{
    public class LMATests
    {
        /// <summary>
        /// Because the ys come from the model itself, a correct fit reaches a near-zero residual:
        /// each parameter must match within 1e-4, and Chi2 must fall below 1e-8.
        /// </summary>
        private static void AssertFitRecovers(LMAFunction function, double[] known, double[] guess, double[] xs)
        {
            double[] ys = xs.Select(x => function.GetY(x, known)).ToArray();
            var lma = new LMA(function, guess, new[] { xs, ys });
            lma.Fit();
            for (int k = 0; k < known.Length; k++)
            {
                Assert.Equal(known[k], lma.Parameters[k], 1e-4);
            }
            Assert.True(lma.Chi2 < 1e-8);
        }

        [Fact]
        public void FitsPoly7Fitcs()
        {
            // Starts from an all-zero guess, with ten points for seven parameters.
            AssertFitRecovers(new Poly7Fitcs(), new[] { 1, -2, 3, 0.5, 0.2, -0.3, 0.4 },
                new double[] { 0, 0, 0, 0, 0, 0, 0 }, new[] { 0.5, 1, 1.5, 2, 2.5, 3, 3.5, 4, 4.5, 5 });
        }

        [Fact]
        public void FitsSixParamInvLogistic()
        {
            AssertFitRecovers(new SixParamInvLogistic(), new[] { 1, 0.5, 0, 4, -1, 2 },
                new[] { 0.7, 0.35, -0.2, 2.8, -1.2, 1.4 }, new[] { 0.05, 0.1, 0.2, 0.4, 0.6, 0.8, 1, 1.5, 2, 3, 4, 6 });
            // Checks one direct evaluation against a fixed value to 12 decimal places, independent
            // of the fit.
            Assert.Equal(4 / 9.0, new SixParamInvLogistic().GetY(2, new[] { 0, 0.5, 0, 4, -1, 2 }), 12);
        }

        [Fact]
        public void FitsSixPLIQuadratic()
        {
            AssertFitRecovers(new SixPLIQuadratic(), new[] { 2, 1.5, 0, 0.5, 0.1, 3 },
                new[] { 1, 1, -0.5, 0, 0, 1 }, new[] { 0.1, 0.2, 0.5, 1, 1.5, 2, 3, 4, 6, 8 });
            Assert.Equal(3 + 0.4 + 1, new SixPLIQuadratic().GetY(2, new[] { 0, 1.5, 0, 0.5, 0.1, 3 }), 12);
        }

        [Fact]
        public void FitsTwoParamLogistic()
        {
            AssertFitRecovers(new TwoParamLogistic(), new[] { 5, 1.5 },
                new double[] { 2, 1 }, new double[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 });
        }

        [Fact]
        public void RejectsWrongParameterCountsAndIndex()
        {
            double[][] data = { new double[] { 1, 2, 3 }, new double[] { 1, 2, 3 } };
            // Expects an ArgumentException from Fit when the parameter array length does not suit
            // the function, and also from an out-of-range derivative index of 7.
            Assert.Throws<ArgumentException>(() => new LMA(new TwoParamLogistic(), new double[] { 1, 1, 1 }, data).Fit());
            Assert.Throws<ArgumentException>(() => new LMA(new SixParamInvLogistic(), new double[] { 1, 1, -1, 1, -1 }, data).Fit());
            Assert.Throws<ArgumentException>(() => new Poly7Fitcs().GetPartialDerivative(1, new double[7], 7));
        }
    }
}
