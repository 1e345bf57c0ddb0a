/*
 * Model contract for LMA: the y value at x for parameters a, and its derivative with respect to
 * one parameter.
 */
namespace Net.Sellato.LMA
{
    public abstract class LMAFunction
    {
        public abstract double GetY(double x, double[] a);

        public abstract double GetPartialDerivative(double x, double[] a, int parameterIndex);
    }
}
