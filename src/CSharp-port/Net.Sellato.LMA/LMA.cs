/*
 * Fits an LMAFunction's parameters to x/y data by Levenberg–Marquardt least squares. Each
 * iteration solves a damped normal-equation system and keeps the step only if it lowers the
 * unweighted sum of squared residuals.
 */
using System;
using MathNet.Numerics.LinearAlgebra;

namespace Net.Sellato.LMA
{
    public class LMA
    {
        private readonly LMAFunction function;
        /// <summary>
        /// Row 0 holds the x values and row 1 the matching y values; the length of row 0 sets the
        /// point count.
        /// </summary>
        private readonly double[][] dataPoints;

        public LMA(LMAFunction function, double[] parameters, double[][] dataPoints)
        {
            this.function = function;
            this.dataPoints = dataPoints;
            // The array is kept by reference, so Fit overwrites the caller's starting guess in
            // place.
            Parameters = parameters;
        }

        public double[] Parameters { get; }

        public double Chi2 { get; private set; }

        public void Fit()
        {
            // Divided by 10 after each accepted step and multiplied by 10 after each rejected one,
            // so 0.001 becomes 0.0001 after a success or 0.01 after a failure.
            double lambda = 0.001;
            Chi2 = CalculateChi2(Parameters);
            var (alpha, beta) = CalculateAlphaAndBeta();
            for (int iteration = 0; iteration < 100; iteration++)
            {
                var damped = alpha.Clone();
                for (int k = 0; k < damped.RowCount; k++)
                {
                    // Damping only the diagonal shifts the step from Gauss–Newton (small lambda)
                    // toward a short gradient-like step (large lambda); alpha itself stays
                    // undamped.
                    damped[k, k] *= 1 + lambda;
                }

                double[] incremented = (Vector<double>.Build.Dense(Parameters) + damped.Solve(beta)).ToArray();
                double incrementedChi2 = CalculateChi2(incremented);
                double previousChi2 = Chi2;
                if (incrementedChi2 < Chi2)
                {
                    Array.Copy(incremented, Parameters, Parameters.Length);
                    Chi2 = incrementedChi2;
                    // alpha and beta depend on Parameters, so they are rebuilt only after an
                    // accepted step; a rejected step retries the same system with more damping.
                    lambda /= 10;
                    (alpha, beta) = CalculateAlphaAndBeta();
                }
                else
                {
                    lambda *= 10;
                }
                // Stops once the candidate's sum nearly equals the previous one, or else after 100
                // iterations.
                if (Math.Abs(previousChi2 - incrementedChi2) < 1e-30)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Sums over all points beta = J^T r and alpha = J^T J, the Gauss–Newton approximation of
        /// the Hessian; only the lower triangle is computed, then mirrored.
        /// </summary>
        private (Matrix<double> Alpha, Vector<double> Beta) CalculateAlphaAndBeta()
        {
            int m = Parameters.Length;
            var alpha = Matrix<double>.Build.Dense(m, m);
            var beta = Vector<double>.Build.Dense(m);
            var partials = new double[m];
            for (int i = 0; i < dataPoints[0].Length; i++)
            {
                double x = dataPoints[0][i];
                double residual = dataPoints[1][i] - function.GetY(x, Parameters);
                for (int k = 0; k < m; k++)
                {
                    partials[k] = function.GetPartialDerivative(x, Parameters, k);
                    beta[k] += residual * partials[k];
                    for (int l = 0; l <= k; l++)
                    {
                        alpha[k, l] += partials[k] * partials[l];
                        alpha[l, k] = alpha[k, l];
                    }
                }
            }
            return (alpha, beta);
        }

        private double CalculateChi2(double[] a)
        {
            double chi2 = 0;
            for (int i = 0; i < dataPoints[0].Length; i++)
            {
                double residual = dataPoints[1][i] - function.GetY(dataPoints[0][i], a);
                chi2 += residual * residual;
            }
            return chi2;
        }
    }
}
