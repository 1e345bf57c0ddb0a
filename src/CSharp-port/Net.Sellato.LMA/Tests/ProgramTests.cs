/*
 * Defines four curve models for a Levenberg-Marquardt fitter, each overriding the two members of
 * LMAFunction. GetY evaluates the curve at x for the parameter array a. GetPartialDerivative
 * returns the derivative of that same value with respect to a[parameterIndex], so the two formulas
 * must change together. The classes share no state, and only TwoParamLogistic holds a fixed
 * constant.
 */
using System;

namespace Net.Sellato.LMA.Tests
{
    /// <summary>
    /// Cubic polynomial plus the inverse powers 1/x^3, 1/x^2 and 1/x, which needs at least seven
    /// parameters; at x = 0 the inverse terms become infinite or NaN.
    /// </summary>
    public class Poly7Fitcs : LMAFunction 
    {
        public override double GetY(double x, double[] a)
        {
            return a[0] * x * x * x + a[1] * x * x + a[2] * x + a[3] + a[4] / (x * x * x) + a[5] / (x * x) + a[6] / x;
        }

        public override double GetPartialDerivative(double x, double[] a, int parameterIndex)
        {
            double d;

            // The model is linear in every parameter, so each case is just that parameter's basis
            // function; for example x = 2 with index 4 gives 1/8.
            switch (parameterIndex) {
                case 0:
                    d = x * x * x;
                    break;
                case 1:
                    d = x * x;
                    break;
                case 2:
                    d = x;
                    break;
                case 3:
                    d = 1;
                    break;
                case 4:
                    d = 1/(x*x*x);
                    break;
                case 5:
                    d = 1 / (x * x);
                    break;
                case 6:
                    d = 1/x;
                    break;
                default:
                    throw new ArgumentException("No such parameter index: "+parameterIndex);
            }
            return d;
        }
    }

    public class SixParamInvLogistic : LMAFunction 
    {
        public override double GetY(double x, double[] a)
        {
            // Any multiple of six passes, so an array of 12 is accepted and entries past a[5] are
            // ignored.
            if (a.Length % 6 != 0)
            {
                throw new ArgumentException("Invalid number of parameters for 6IPL Curve");
            }
            // Skipping the first term when its coefficient is zero avoids 0 times infinity giving
            // NaN when x equals a[2].
            if (a[0] == 0)
            {
                return a[3] * Math.Pow((1.0 / (x - a[4])), a[5]);
            }

            double term1 = a[0] * Math.Pow((1.0 / (x - a[2])), a[1]);
            double term2 = a[3] * Math.Pow((1.0 / (x - a[4])), a[5]);
            return term1 + term2;
        }

        public override double GetPartialDerivative(double x, double[] a, int parameterIndex)
        {
            double d = 0;

            // If x is below a[2] or a[4], the base is negative and Math.Pow with a non-integer
            // exponent returns NaN.
            double term1 = 1.0 / (x - a[2]);
            double term2 = 1.0 / (x - a[4]);
            double term1Power = Math.Pow(term1, a[1]);
            double term2Power = Math.Pow(term2, a[5]);
            // An index outside 0..5 falls through and returns 0 instead of throwing.
            switch (parameterIndex) {
                case 0:
                    // with respect to a(0)
                    d = term1Power;
                    break;
                case 1:
                    // with respect to a(1)
                    d = a[0] * term1Power * Math.Log(term1);
                    break;
                case 2:
                    // with respect to a(2)
                    d = a[0] * a[1] * Math.Pow(term1, (a[1] + 1));
                    break;
                case 3:
                    // with respect to a(3)
                    d = term2Power;
                    break;
                case 4:
                    // with respect to a(4)
                    d = a[3] * a[5] * Math.Pow(term2, (a[5] + 1));
                    break;
                case 5:
                    // with respect to a(5)
                    d = a[3] * term2Power * Math.Log(term2);
                    break;
            }

            return d;
        }
    }

    public class SixPLIQuadratic : LMAFunction 
    {
        /// <summary>
        /// Quadratic a[5] + a[3]x + a[4]x^2 plus the same power term used by SixParamInvLogistic.
        /// </summary>
        public override double GetY(double x, double[] a)
        {
            if (a.Length % 6 != 0)
            {
                throw new ArgumentException("Invalid number of parameters for 6IPL Curve");
            }
            if (a[0] == 0)
            {
                return a[5] + a[4] * x * x + a[3] * x;
            }

            return a[5] + a[4] * x * x + a[3] * x + a[0] * Math.Pow((1.0 / (x - a[2])), a[1]);
        }

        public override double GetPartialDerivative(double x, double[] a, int parameterIndex)
        {
            double d = 0;

            double term1 = 1.0 / (x - a[2]);
            double term1Power = Math.Pow(term1, a[1]);
            switch (parameterIndex) {
                case 0:
                    // with respect to a(0)
                    d = term1Power;
                    break;
                case 1:
                    // with respect to a(1)
                    d = a[0] * term1Power * Math.Log(term1);
                    break;
                case 2:
                    // with respect to a(2)
                    d = a[0] * a[1] * Math.Pow(term1, (a[1] + 1));
                    break;
                case 3:
                    // with respect to a(3)
                    d = x;
                    break;
                case 4:
                    // with respect to a(4)
                    d = x * x;
                    break;
                case 5:
                    // with respect to a(5)
                    d = 1;
                    break;
            }

            return d;
        }
    }

    public class TwoParamLogistic : LMAFunction 
    {
        /// <summary>
        /// Upper asymptote of the curve: for positive a[1], GetY approaches 3000 as x grows.
        /// </summary>
        private readonly double MAXRu = 3000.0;
        public override double GetY(double x, double[] a)
        {
            if (a.Length % 2 != 0)
            {
                throw new ArgumentException("Invalid number of parameters for 2PL Curve");
            }
            // A zero a[0] would divide x by zero, so the asymptote is returned instead.
            if (a[0] == 0)
            {
                return MAXRu;
            }
            // Example: a = {10, 1}, x = 10 gives 3000*(1 - 1/2) = 1500.
            return MAXRu * (1 - 1 / (Math.Pow((1 + x/a[0]), a[1])));
        }

        public override double GetPartialDerivative(double x, double[] a, int parameterIndex)
        {
            double d = 0;
            // Unlike GetY, nothing here guards against a[0] being zero.
            double term1 = x / a[0];
            double term3 = 1 + term1;
            switch (parameterIndex) {
                case 0:
                    // with respect to a(0)
                    d = -(a[1] * x * MAXRu / (a[0] * a[0])) / (Math.Pow(term3, a[1] + 1));
                    break;
                case 1:
                    // with respect to a(1)
				    if (x == 0)
                    {
                        // At x = 0, term3 is 1 and log 1 is 0, so the general formula would also
                        // give zero.
                        d = 0.0;
                    }
                    else
                    {
                        // Differentiating -MAXRu*term3^-a[1] by the exponent gives
                        // MAXRu*ln(term3)/term3^a[1].
                        d = MAXRu * Math.Log(term3) / Math.Pow(term3, a[1]);
                    }
                    break;
            }
            return d;
        }
    }
}
