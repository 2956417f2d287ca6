/*
 * Pairs a digit count with a RoundingMode. The constructor validates both, and the two getters
 * only read them back. The static fields are prebuilt presets: an unlimited context and contexts
 * of 7, 16 and 34 digits using half-even rounding.
 */
using System;

namespace ConnectionProperties
{
	internal class DecimalContext
	{
		private int _digits;
		private RoundingMode _roundingMode;
		public static readonly int MinDigits = 0;
		public static readonly int DefaultDigits = 9;
		public static readonly RoundingMode DefaultRoundingMode = RoundingMode.HalfUp;
		public static readonly DecimalContext Unlimited = new DecimalContext(MinDigits, RoundingMode.HalfUp);
		public static readonly DecimalContext Decimal32 = new DecimalContext(7, RoundingMode.HalfEven);
		public static readonly DecimalContext Decimal64 = new DecimalContext(16, RoundingMode.HalfEven);
		public static readonly DecimalContext Decimal128 = new DecimalContext(34, RoundingMode.HalfEven);

		/// <summary>
		/// Throws a plain Exception for a negative digit count or a null mode, so every instance
		/// holds digits of 0 or more and a non-null mode.
		/// </summary>
		public DecimalContext(int pDigits, RoundingMode pMyRoundingMode)
		{
			bool flag = pDigits >= MinDigits;
			if (!flag)
				throw new Exception("Digits < 0");
			flag = !(pMyRoundingMode == null);
			if (!flag)
				throw new Exception("MyRoundingMode is null");
			_digits = pDigits;
			_roundingMode = pMyRoundingMode;
		}

		public int GetDigits()
		{
			return _digits;
		}

		public RoundingMode GetRoundingMode()
		{
			return _roundingMode;
		}
	}
}
