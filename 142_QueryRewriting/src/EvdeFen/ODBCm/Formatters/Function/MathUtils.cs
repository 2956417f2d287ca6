/*
 * Static helpers shared by the math formatters: number parsing, seeded random values, rounding and
 * truncation to a digit count, angle conversion, and throwers that raise FormatterException with
 * uniform messages. The Check* methods report success as a bool and write the parsed value into
 * slot 0 of a caller's one-element array, so callers test the result and then call a matching
 * Throw* method on failure.
 */
using System;
using EvdeFen.ODBCm.Formatters;

namespace EvdeFen.ODBCm.Formatters.Function {
  class MathUtils {
    /// <summary>
    /// Any parse failure, including null input, is swallowed; it returns false and leaves
    /// retdouble[0] unchanged.
    /// </summary>
    public static bool CheckNumber(string input, Double[] retdouble) {
      bool retval = false;
      try {
        retdouble[0] = Double.Parse(input);
        retval = true;
      } catch (Exception) { }
      return retval;
    }
    public static bool CheckInt(string input, Int32[] retint) {
      bool retval = false;
      try {
        retint[0] = Int32.Parse(input);
        retval = true;
      } catch (Exception) { }
      return retval;
    }
    public static bool CheckSingle(string input, Single[] retsingle) {
      bool retval = false;
      try {
        retsingle[0] = Single.Parse(input);
        retval = true;
      } catch (Exception) { }
      return retval;
    }

    public static double Rand() {
      return Rand(DateTime.Now.Ticks);
    }
    public static double Rand(long seed) {
      // The long seed is cast to int, so only its low 32 bits count; equal seeds give equal
      // values.
      Random r = new Random((int)seed);
      double rand = r.NextDouble();
      return rand;
    }

    /// <summary>
    /// A positive count scales up before rounding: (1, 1.25) gives 12.5, then 13, then 1.3. A
    /// negative count scales down: (-2, 1250) gives 12.5, then 13, then 1300.
    /// </summary>
    public static double Round(int decimals, double number) {
      double retval;
      if (decimals == 0) {
        retval = Round(number);
      } else if (decimals > 0) {
        double expDec = Math.Pow(10, decimals);
        retval = Round(number * expDec) / expDec;
      } else {
        double expDec = Math.Pow(10, Math.Abs(decimals));
        retval = (Round(number / expDec) * expDec);
      }
      return retval;
    }
    public static double Round(double number) {
      // Rounds halves away from zero: -2.5 becomes 2.5, then Floor(3.0) = 3, then -3.
      int calc = number < 0 ? -1 : 1;
      number = Math.Abs(number);
      double retval = calc * Math.Floor(number + 0.5);
      return retval;
    }

    public static double Ceiling(double number) {
      double retval = Math.Ceiling(number);
      return retval;
    }

    /// <summary>
    /// Uses the same scaling as Round, but cuts toward zero: (1, -1.29) gives -1.2.
    /// </summary>
    public static double Truncate(int decimals, double number) {
      double retval;
      if (decimals == 0) {
        // Truncate goes toward zero, so -1.5 becomes -1.
        retval = Math.Truncate(number);
      } else if (decimals > 0) {
        double expDec = Math.Pow(10, decimals);
        retval = Math.Truncate(number * expDec) / expDec;
      } else {
        double expDec = Math.Pow(10, Math.Abs(decimals));
        retval = (Math.Truncate(number / expDec) * expDec);
      }
      return retval;
    }

    public static double ToDegrees(double radians) {
      double result = radians * (180.0 / Math.PI);
      return result;
    }

    public static double ToRadians(double degrees) {
      double result = degrees * (Math.PI / 180.0);
      return result;
    }

    public static void ThrowFloatError(string functionName, string arg) {
      throw new FormatterException(functionName, "Unable to cast [" + arg + "] to a float.");
    }

    public static void ThrowIntError(string functionName, string arg) {
      throw new FormatterException(functionName, "Unable to cast [" + arg + "] to an integer.");
    }

    public static void ThrowNumberError(string functionName, string arg) {
      throw new FormatterException(functionName, "Unable to cast [" + arg + "] to number.");
    }

    public static void ThrowPositiveError(string functionName, string arg) {
      throw new FormatterException(functionName, "This argument requires a positive number. Provided: [" + arg + "].");
    }

    public static long DoubleToLong(double d) {
      // The cast drops the fraction toward zero, so -1.9 becomes -1.
      long trim = (long)d;
      return trim;
    }

  }
}
