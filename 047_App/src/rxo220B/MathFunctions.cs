using System;

namespace rxo220B {
	internal sealed class MathFunctions {

		///
		/// Determines whether the specified values are equal within a relative tolerance.
		///
		public static bool b(double x, double y) {
			if (x == y) {
				return true;
			} else {
				// Equal when the difference is below |x| / 2^48. When x is 0 only exact equality
				// passes.
				return Math.Abs(x - y) < Math.Abs(x) / (1L << 48);
			}
		}

		///
		/// Returns the smallest(closest to negative infinity) value that is not less than the argument
		/// and is equal to a mathematical integer.
		///
		public static double O(double value) {
			double d0 = Math.Ceiling(value);
			// A value a hair above an integer is treated as that integer, so 3.0000000000000004
			// gives 3 instead of 4.
			return b(value, d0 - 1.0 ) ? d0 - 1.0 : d0;
		}

		///
		/// Returns the largest(closest to positive infinity) value that is not greater than the argument
		/// and is equal to a mathematical integer.  
		///
		public static double W(double value) {
			double d0 = Math.Floor(value);
			// A value a hair below an integer rounds up to it, so 2.9999999999999996 gives 3.
			return b(value, d0 + 1.0) ? d0 + 1.0 : d0;
		}

		///
		/// 10.0^i
		///
		public static double A(int exponent) {
			// Exponents 0 to 15 come from the exact table. Other exponents fall back to Math.Pow.
			return (exponent < 0 || exponent >= hkg.Length) ? Math.Pow(10.0, exponent) : hkg[exponent];
		}

		///
		/// Greatest common divisor via Euclid's algorithm.
		///
		/// @param u first value
		/// @param v second value
		/// @return gcd(u, v)
		///
		public static int k(int u, int v) {
			// gcd(0, v) is v. With negative inputs the sign of the result follows the % operator.
			if (u == 0) {
				return v;
			} else {
				while (v != 0) {
					int t = v;
					v = u % v;
					u = t;
				}
				return u;
			}
		}

		///
		/// Returns the hyperbolic tangent of a value.
		///
		public static double h(double value) {
			// For large |value| both powers overflow or underflow, and the quotient may become NaN
			// instead of ±1.
			double d0 = Math.Pow(Math.E, value);
			double d1 = Math.Pow(Math.E, -value);
			return (d0 - d1) / (d0 + d1);
		}

		///
		/// Returns the standard error of the mean for the values in the specified array.
		///
		/// @param values the input array
		/// @return standard error of the mean
		///
		public static double D(double[] values) {
			double result = double.NaN;
			if (values != null && values.Length > 1) {
				int size = values.Length;
				// Sample variance divided by n, then square rooted.
				result = Math.Sqrt(Math.Max(0, P(values) / ((double)size * (size - 1)) / size));
			}
			return result;
		}

		///
		/// Returns the standard deviation of the values in the specified array.
		///
		/// @param values the input array
		/// @return standard deviation
		///
		public static double u(double[] values) {
			double result = double.NaN;
			if (values != null && values.Length > 1) {
				int n = values.Length;
				// Divides by n*n, which is the population standard deviation, yet it needs at
				// least two values.
				result = Math.Sqrt(Math.Max(0, P(values) / ((double)n * n)));
			}
			return result;
		}

		///
		/// Returns the square of the total deviation from the mean value.
		/// This value is needed to compute sample variance and Chi Square
		/// value, etc.
		///
		public static double P(double[] values) {
			double result = double.NaN;
			if (values != null && values.Length > 0) {
				int size = values.Length;
				double sum = 0;
				double sumsq = 0;
				for (int i = 0; i < size; i++) {
					sum += values[i];
					sumsq += values[i] * values[i];
				}
				// Returns n*Σx² − (Σx)², which is n times the sum of squared deviations. Example
				// {1,2,3}: 3*14 − 36 = 6.
				result = size * sumsq - sum * sum;
			}
			return result;
		}

		///
		/// Returns the sample variance of the values in the specified array.
		///
		/// @param values the input array
		/// @return sample variance
		///
		public static double M(double[] values) {
			double result = double.NaN;
			if (values != null && values.Length > 1) {
				int size = values.Length;
				// Clamping to 0 absorbs negative rounding error from the subtraction in P.
				result = Math.Max(0, P(values) / ((double)size * (size - 1)));
			}
			return result;
		}

		///
		/// Returns the population variance of the values in the specified array.
		///
		/// @param values the input array
		/// @return population variance
		///
		public static double e(double[] values) {
			double result = double.NaN;
			if (values != null && values.Length > 0) {
				int size = values.Length;
				result = Math.Max(0, P(values) / ((double)size * size));
			}
			return result;
		}

		static public double[] hkg = { 1.0, 10.0, 100.0, 1000.0, 10000.0, 100000.0, 1000000.0, 10000000.0, 100000000.0, 1000000000.0, 10000000000.0, 100000000000.0, 1000000000000.0, 10000000000000.0, 100000000000000.0, 1000000000000000.0 };
    }
}
