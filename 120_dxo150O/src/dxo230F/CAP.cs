using System;

namespace dxo230F {
///<summary>
///A helper class containing all Math functions.
///</summary>
internal class CAP {
	#region Helper Methods
	///<summary>
	///Parses a string into a double.
	///</summary>
	public static bool v(string text, double[] x) {
		bool result;
		 bool parsed = false;
		 try {
			 // Parsing follows the current culture. Any exception, including null input or
			 // overflow, becomes a false return and leaves x[0] as it was.
			 x[0] = double.Parse(text);
			 parsed = true;
		 }
		 catch (Exception) {
		 }
			 result = parsed;
		 return result;
	}

	///<summary>
	///Parses a string into an int.
	///</summary>
	public static bool y(string text, int[] x) {
		bool result;
		 bool parsed = false;
		 try {
			 // Text with a fraction or a value outside the int range fails and returns false.
			 x[0] = int.Parse(text);
			 parsed = true;
		 }
		 catch (Exception) {
		 }
			 result = parsed;
		 return result;
	}

	///<summary>
	///Parses a string into a float.
	///</summary>
	public static bool K(string text, float[] x) {
		bool result;
		 bool parsed = false;
		 try {
			 x[0] = float.Parse(text);
			 parsed = true;
		 }
		 catch (Exception) {
		 }
			 result = parsed;
		 return result;
	}

	///<summary>
	///Generates a random double.
	///</summary>
	public static double x() {
		double result;
		 // Without a seed, the seed comes from kCw.t().
		 result = dxo230F.CAP.v(dxo230F.kCw.t());
		 return result;
	}

	///<summary>
	///Generates a random double using the provided seed.
	///</summary>
	public static double v(long seed) {
		double result;
		 // The long seed is narrowed to int, so only its low 32 bits select the sequence.
		 // NextDouble lies in [0, 1).
		 Random r = new Random((int)seed);
		 result = r.NextDouble();
		 return result;
	}

	///<summary>
	///Rounds to the given number of decimal places, halves away from zero.
	///</summary>
	public static double O(int precision, double n) {
		double d;
		double result;
		 bool flag = 0 == precision;
		 if (flag) {
			 result = dxo230F.CAP.y(n);
		 }
		 else {
			 flag = precision > 0;
		 if (flag) {
			 d = Math.Pow(10, precision);
			 // For example, O(1, 1.25) gives y(12.5) / 10 = 13 / 10 = 1.3.
			 result = dxo230F.CAP.y(n * d) / d;
		 }
		 else {
			 d = Math.Pow(10, System.Math.Abs(precision));
			 // A negative precision rounds to tens, hundreds and so on. For example, O(-2, 1250)
			 // gives y(12.5) * 100 = 1300.
			 result = dxo230F.CAP.y(n / d) * d;
		 }
		 }
		 return result;
	}

	///<summary>
	///Rounds an number to round up or down depending on the
	///fractional component.
	///</summary>
	public static double y(double x) {
		int sign = x < 0 ? -1 : 1;
		 x = Math.Abs(x);
		 // Halves move away from zero, so 2.5 becomes 3 and -2.5 becomes -3, unlike the default
		 // banker's rounding of Math.Round.
		 double result = sign * Math.Floor(x + 0.5);
		 return result;
	}

	///<summary>
	///Rounds a number up to the next integer number.
	///</summary>
	public static double K(double x) {
		double result;
		 result = Math.Ceiling(x);
		 return result;
	}

	///<summary>
	///Truncates towards zero, regardless of precision.
	///</summary>
	public static double D(int precision, double n) {
		double d;
		double result;
		 bool flag = 0 == precision;
		 if (flag) {
			 result = Math.Truncate(n);
		 }
		 else {
			 flag = precision > 0;
		 if (flag) {
			 d = Math.Pow(10, precision);
			 // Truncation toward zero. For example, D(1, -1.25) gives Truncate(-12.5) / 10 = -1.2.
			 result = Math.Truncate(n * d) / d;
		 }
		 else {
			 d = Math.Pow(10, System.Math.Abs(precision));
			 // For example, D(-1, 57) gives Truncate(5.7) * 10 = 50.
			 result = Math.Truncate(n / d) * d;
		 }
		 }
		 return result;
	}

	///<summary>
	///Returns the degrees of the given number measured in radians.
	///</summary>
	public static double O(double n) {
		double result;
		 result = n * (180 / Math.PI);
		 return result;
	}

	///<summary>
	///Returns the radians of the given number measured in degrees.
	///</summary>
	public static double D(double n) {
		double result;
		 result = n * (Math.PI / 180);
		 return result;
	}

	///<summary>
	///Throws a formatted error.
	///</summary>
	public static void M(string functionName, string x) {
		 // These helpers always throw. Callers use them only for the exception, and control never
		 // returns.
		 throw Cei.q(functionName, "Unable to cast [{0}] to a float.", x);
	}

	///<summary>
	///Throws a formatted error.
	///</summary>
	public static void q(string functionName, string x) {
		 throw Cei.q(functionName, "Unable to cast [{0}] to an integer.", x);
	}

	///<summary>
	///Throws a formatted error.
	///</summary>
	public static void t(string functionName, string x) {
		 throw Cei.q(functionName, "Unable to cast [{0}] to number.", x);
	}

	///<summary>
	///Throws a formatted error.
	///</summary>
	public static void c(string functionName, string x) {
		 throw Cei.q(functionName, "This argument requires a positive number. Provided: [{0}].", x);
	}

	///<summary>
	///Returns the long value of the given double.
	///</summary>
	public static long M(double n) {
		long result;
		 // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
		 result = (long)n;
		 return result;
	}
	#endregion
}
}
