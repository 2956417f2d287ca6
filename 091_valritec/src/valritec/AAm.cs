using System;
namespace valritec
{
	/// <summary>
	/// This primitve is an implementation of the STR( float_expression [ , integer_length [ , integer_decimal ] ] ) primitive
	/// <para />It provides the implementation for:
	/// <para />&lt;rsb:info title='STR ( float_expression [ , integer_length [ , integer_decimal ] ] )' desc='Returns the character data converted from the numeric data. For example, STR(123.45, 6, 1) returns 123.5.'&gt;
	/// &lt;ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='float_expression' desc='The float expression.' req='true' /&gt;
	/// &lt;input name='length' desc='The optional total length to return. This includes decimal point, sign, digits, and spaces. The default is 10.'/&gt;
	/// &lt;input name='decimal' desc='The optional number of places to the right of the decimal point. The decimal must be less than or equal to 16.'/&gt;
	/// &lt;output desc='The string.'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class AAm : gh, gU
	{
		/// <summary>
		/// Descriptor text for STR, including the default length of 10.
		/// </summary>
		public string fz()
		{
			string result = "<rsb:info title='STR ( float_expression [ , integer_length [ , integer_decimal ] ] )' desc='Returns the character data converted from the numeric data. For example, STR(123.45, 6, 1) returns 123.5.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression.' req='true' /><input name='length' desc='The optional total length to return. This includes decimal point, sign, digits, and spaces. The default is 10.'/><input name='decimal' desc='The optional number of places to the right of the decimal point. The decimal must be less than or equal to 16.'/><output desc='The string.'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			if (args.Length < 1)
			{
				throw Fj.o("STR", "You must set one parameter.");
			}
			if (args.Length > 3)
			{
				throw Fj.o("STR", "You can set at most three parameters.");
			}
			double number = 0.0;
			try
			{
				number = double.Parse(args[0]);
			}
			catch (Exception)
			{
				throw Fj.o("STR", "You must provide a number to convert.");
			}
			// The default length is 10 when only the number is given.
			int length = 10;
			if (args.Length > 1)
			{
				// -1 marks a length that could not be parsed, so both bad text and negative values
				// cause the error below.
				length = -1;
				try
				{
					length = int.Parse(args[1]);
				}
				catch (Exception)
				{
				}
				if (length < 0)
				{
					throw Fj.o("STR", "You must specify a positive number for the length.");
				}
			}
			// A length of zero returns null, not an empty string.
			if (length == 0)
			{
				return null;
			}
			// -1 means no decimals were asked for, so only the rounded integer part is returned.
			int decimals = -1;
			if (args.Length > 2)
			{
				try
				{
					decimals = int.Parse(args[2]);
				}
				catch (Exception)
				{
				}
				if (decimals < 0)
				{
					throw Fj.o("STR", "You must provide a positive number for the decimal parameter.");
				}
				// Requests for more than 16 decimals are silently lowered to 16.
				if (decimals > 16)
				{
					decimals = 16;
				}
			}
			string sign = string.Empty;
			if (number < 0.0)
			{
				sign = "-";
				number = Math.Abs(number);
				// The minus sign takes up one place of the length.
				length--;
			}
			// A fraction that rounds up to 1 at the shown decimals (the requested count, or fewer when
			// the length leaves less room) carries into the integer part; with no or zero decimals, a
			// fraction of .5 or more does. Only the fraction is rounded: Math.Round on the whole
			// number misrounds values such as 123.45 at one place.
			int shown = Math.Min(decimals, length - Format(Truncate(Math.Floor(number))).Length - 1);
			if (decimals <= 0 ? number % 1.0 >= 0.5 : shown > 0 && RoundFraction(shown, number % 1.0) >= 1.0)
			{
				number = Math.Floor(number) + 1.0;
			}
			long integerPart = Truncate(Math.Floor(number));
			string text = string.Empty;
			// When the integer digits do not fit, the result is filled with '*' for the remaining
			// length. For example, STR(12345, 3) gives "***".
			if (Format(integerPart).Length > length)
			{
				while (length-- > 0)
				{
					text += "*";
				}
				return text;
			}
			text = Format(integerPart);
			length -= text.Length;
			if (decimals <= 0)
			{
				return sign + text;
			}
			// The decimal point and the fraction are added only when at least two places remain.
			if (length <= 1)
			{
				return sign + text;
			}
			length--;
			text += ".";
			double fraction = number % 1.0;
			fraction = RoundFraction(Math.Min(length, decimals), fraction);
			// Adding 1.0 keeps leading zeros in the fraction: 0.05 at 2 digits becomes 105, and
			// removing the first digit gives "05".
			fraction += 1.0;
			int digits = Math.Min(length, decimals);
			// A carry was added to the integer part above, so 9.999 at 2 digits gives "10.00".
			// The fraction is rounded to the digits shown, not cut, so no unit is lost in the last digit.
			string fractionText = Format(Truncate(Math.Round(fraction * Math.Pow(10.0, digits)))).Substring(1, digits);
			return sign + text + fractionText;
		}

		private static long Truncate(double value)
		{
			return (long)value;
		}

		private static string Format(long value)
		{
			return value.ToString();
		}

		private static double RoundFraction(int decimals, double value)
		{
			// Math.Round accepts at most 15 digits, so a request for 16 is capped here.
			return Math.Round(value, Math.Min(decimals, 15));
		}
	}
}
