using System;

namespace bs160q
{
	//     <rsb:info title='SQUARE ( float_expression )' desc='Returns the square of the specified float value.'>
	//        <ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />
	//        <input name='float_expression' desc='The expression of type float.' required='true' />
	//        <output desc='The square of the specified float value.' xs:type='double'/>
	//      </rsb:info>
	internal class LLk : XZ, Ze
	{
		public string fx()
		{
			string xml = "<rsb:info title='SQUARE ( float_expression )' desc='Returns the square of the specified float value.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square of the specified float value.' xs:type='double'/></rsb:info>";
			return xml;
		}
		/// <summary>
		/// Only the first argument is used, so extra arguments are ignored.
		/// </summary>
		public override string fE(string[] args)
		{
			bool flag = args.Length >= 1;
			if (!flag)
			{
				throw gH.F("SQUARE", "You must set one parameter.");
			}
			double[] values = new double[1];
			// LeX.N fills values[0] with the parsed number. On failure LeX.A reports the bad
			// argument for SQUARE.
			flag = LeX.N(args[0], values);
			if (!flag)
			{
				LeX.A("SQUARE", args[0]);
			}
			// The result uses the current culture's default double formatting.
			string result = (values[0] * values[0]).ToString();
			return result;
		}
	}
	//   <rsb:info title='STARTSWITH(character_expression, character_prefix)' desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.'>
	//     <ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />
	//     <input name='character_expression' desc='The character expression.' req='true'/>
	//     <input name='character_prefix' desc='The character prefix to search for.' req='true'/>
	//     <output desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.' xs:type='int'/>
	//   </rsb:info>
	internal class LLg : XZ, Ze
	{
		public string fx()
		{
			string xml = "<rsb:info title='STARTSWITH(character_expression, character_prefix)' desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='character_prefix' desc='The character prefix to search for.' req='true'/><output desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.' xs:type='int'/></rsb:info>";
			return xml;
		}
		public override string fE(string[] args)
		{
			// The prefix test is delegated to the formatter with the output values "1" for a match
			// and "0" otherwise.
			bool flag = args.Length == 2;
			if (!flag)
			{
				throw gH.F(LBL.gV(this), "Two parameters are required.");
			}
			string result = startsWithFormatter.sQ(args[0], new string[]
			{
				args[1],
				"1",
				"0"
			});
			return result;
		}
		private static Lim startsWithFormatter = new Lim();
	}
	//      <rsb:info title='STR ( float_expression [ , integer_length [ , integer_decimal ] ] )' desc='Returns the character data converted from the numeric data. For example, STR(123.45, 6, 1) returns 123.5.'>
	//        <ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />
	//        <input name='float_expression' desc='The float expression.' req='true' />
	//        <input name='length' desc='The optional total length to return. This includes decimal point, sign, digits, and spaces. The default is 10.'/>
	//        <input name='decimal' desc='The optional number of places to the right of the decimal point. The decimal must be less than or equal to 16.'/>
	//        <output desc='The string.'/>
	//      </rsb:info>
	internal class LLt : XZ, Ze
	{
		public string fx()
		{
			string xml = "<rsb:info title='STR ( float_expression [ , integer_length [ , integer_decimal ] ] )' desc='Returns the character data converted from the numeric data. For example, STR(123.45, 6, 1) returns 123.5.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression.' req='true' /><input name='length' desc='The optional total length to return. This includes decimal point, sign, digits, and spaces. The default is 10.'/><input name='decimal' desc='The optional number of places to the right of the decimal point. The decimal must be less than or equal to 16.'/><output desc='The string.'/></rsb:info>";
			return xml;
		}
		/// <summary>
		/// Mimics SQL STR. Example: STR(123.45, 6, 1) gives integer part 123 and 3 places left. One
		/// goes to the '.', the fraction .45 rounds to .5 at 1 place, and the result is "123.5".
		/// </summary>
		public override string fE(string[] args)
		{
			bool flag = args.Length >= 1;
			if (!flag)
			{
				throw gH.F("STR", "You must set one parameter.");
			}
			flag = (args.Length <= 3);
			if (!flag)
			{
				throw gH.F("STR", "You can set at most three parameters.");
			}
			double value = 0.0;
			try
			{
				value = double.Parse(args[0]);
			}
			catch (Exception)
			{
				throw gH.F("STR", "You must provide a number to convert.");
			}
			// Length defaults to 10 when it is not given, as the metadata states.
			int length = 10;
			flag = (args.Length > 1);
			if (flag)
			{
				// An unparseable length stays -1 and so is reported as not positive, rather than
				// by the parse error.
				length = -1;
				try
				{
					length = int.Parse(args[1]);
				}
				catch (Exception)
				{
				}
				flag = (length < 0);
				if (flag)
				{
					throw gH.F("STR", "You must specify a positive number for the length.");
				}
			}
			// A length of 0 returns null instead of an empty string.
			flag = (length == 0);
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				// -1 means decimals were not given, and the result then has no fractional part.
				// Values above 16 are capped to 16 rather than rejected.
				int decimals = -1;
				flag = (args.Length > 2);
				if (flag)
				{
					try
					{
						decimals = int.Parse(args[2]);
					}
					catch (Exception)
					{
					}
					flag = (decimals < 0);
					if (flag)
					{
						throw gH.F("STR", "You must provide a positive number for the decimal parameter.");
					}
					flag = (decimals > 16);
					if (flag)
					{
						decimals = 16;
					}
				}
				string sign = "";
				// The minus sign takes up one position of the requested length, so the digits get
				// one less.
				flag = (value < 0.0);
				if (flag)
				{
					sign = "-";
					value = Math.Abs(value);
					length--;
				}
				// A fraction that rounds up to 1 at the shown decimals (the requested count, or fewer
				// when the length leaves less room) carries into the integer part. Only the fraction is
				// rounded: Math.Round on the whole number misrounds values such as 123.45 at one
				// place.
				int shown = Math.Min(decimals, length - LLt.LongToString(LLt.ToLong(Math.Floor(value))).Length - 1);
				if (shown > 0 && LLt.RoundTo(Math.Min(shown, 15), value % 1.0) >= 1.0)
				{
					value = Math.Floor(value) + 1.0;
				}
				long integerPart = LLt.ToLong(Math.Floor(value));
				string digits = "";
				// When the integer digits alone do not fit, the result is that many '*'
				// characters. This uses the length left after the sign, and the sign itself is
				// dropped.
				flag = (LLt.LongToString(integerPart).Length > length);
				if (flag)
				{
					while (length-- > 0)
					{
						digits += "*";
					}
					result = digits;
				}
				else
				{
					digits = LLt.LongToString(integerPart);
					length -= digits.Length;
					// Without decimals, or with room for at most the '.', the result is only the
					// integer part. Any padding to the requested length is never added.
					flag = (decimals <= 0);
					if (flag)
					{
						result = sign + digits;
					}
					else
					{
						flag = (length <= 1);
						if (flag)
						{
							result = sign + digits;
						}
						else
						{
							length--;
							digits += ".";
							// value is already non-negative here, so value % 1.0 is the fraction
							// in [0, 1).
							double fraction = value % 1.0;
							int places = Math.Min(length, decimals);
							fraction = LLt.RoundTo(places, fraction);
							// Adding 1.0 before scaling keeps leading zeros, and Substring(1)
							// drops the added '1'. Example: fraction 0.05 at 2 places gives 105,
							// which becomes "05". places is also capped by the remaining length.
							result = sign + digits + LLt.LongToString(LLt.ToLong(Math.Round((fraction + 1.0) * Math.Pow(10.0, (double)places)))).Substring(1, places);
						}
					}
				}
			}
			return result;
		}
		private static long ToLong(double value)
		{
			return (long)value;
		}
		private static string LongToString(long value)
		{
			return value.ToString();
		}
		private static double RoundTo(int digits, double value)
		{
			return Math.Round(value, digits);
		}
	}
	//      <rsb:info title='STUFF(character_expression , integer_start , integer_length , replaceWith_expression)' desc='Inserts a string into another string. It deletes the specified length of characters in the first string at the start position and then inserts the second string into the first string at the start position.'>
	//        <ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />
	//        <input name='character_expression' desc='The string expression.' req='true' />
	//        <input name='start' desc='The integer value that specifies the location to start deletion and insertion. If start or length is negative, null is returned. If start is longer than the string to be modified, character_expression, null is returned.' req='true' />
	//        <input name='length' desc='The integer that specifies the number of characters to delete. If length is longer than character_expression, deletion occurs up to the last character in replaceWith_expression.' req='true' />
	//        <input name='replaceWith_expression' desc='The expression of character data that will replace length characters of character_expression beginning at the start value.' req='true' />
	//        <output desc='The new string.'/>
	//      </rsb:info>
	internal class LLw : XZ, Ze
	{
		public string fx()
		{
			string xml = "<rsb:info title='STUFF(character_expression , integer_start , integer_length , replaceWith_expression)' desc='Inserts a string into another string. It deletes the specified length of characters in the first string at the start position and then inserts the second string into the first string at the start position.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The string expression.' req='true' /><input name='start' desc='The integer value that specifies the location to start deletion and insertion. If start or length is negative, null is returned. If start is longer than the string to be modified, character_expression, null is returned.' req='true' /><input name='length' desc='The integer that specifies the number of characters to delete. If length is longer than character_expression, deletion occurs up to the last character in replaceWith_expression.' req='true' /><input name='replaceWith_expression' desc='The expression of character data that will replace length characters of character_expression beginning at the start value.' req='true' /><output desc='The new string.'/></rsb:info>";
			return xml;
		}
		/// <summary>
		/// STUFF takes exactly four arguments; a null source string gives null rather than an
		/// error.
		/// </summary>
		public override string fE(string[] args)
		{
			bool flag = args != null && args.Length == 4;
			if (!flag)
			{
				throw gH.F(LBL.gV(this), "You must set four parameters.");
			}
			flag = (args[0] == null);
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				string source = args[0];
				string value = args[3];
				int start;
				try
				{
					// The SQL start position is 1-based, so it is turned into a 0-based index
					// here. STUFF('abcdef', 2, 3, 'xyz') gives start 1.
					start = int.Parse(args[1]) - 1;
				}
				catch (Exception)
				{
					throw gH.F(LBL.gV(this), "You must specify an integer for the start position.");
				}
				int length;
				try
				{
					length = int.Parse(args[2]);
				}
				catch (Exception)
				{
					throw gH.F(LBL.gV(this), "You must specify an integer for the length.");
				}
				// A start before the first character or past the last one, or a negative length,
				// gives null rather than an error. A length that runs past the end is allowed and
				// is clamped on the next line.
				flag = (start < 0 || start >= source.Length || length < 0);
				if (flag)
				{
					result = null;
				}
				else
				{
					// Keeps the text before start, then the replacement, then whatever follows
					// start + length. The end is capped at source.Length, so a long length removes
					// everything from start onward.
					result = Lja.O(source, 0, start) + value + Lja.O(source, Math.Min(source.Length, start + length));
				}
			}
			return result;
		}
	}
	//  <rsb:info title='SUBSTRING(expression,integer_start,integer_length)' desc='Returns the part of the string with the specified length; starts at the specified index.'>
	//    <ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />
	//    <input name='expression' desc='The character string.' req='true' />
	//    <input name='start' desc='The positive integer that specifies the start index of characters to return.' req='true'/>
	//    <input name='length' desc='The positive integer that specifies how many characters will be returned.' req='true'/>
	//    <output desc='The part of the string.'/>
	// </rsb:info>
	internal class LLa : XZ, Ze
	{
		public string fx()
		{
			string xml = "<rsb:info title='SUBSTRING(expression,integer_start,integer_length)' desc='Returns the part of the string with the specified length; starts at the specified index.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expression' desc='The character string.' req='true' /><input name='start' desc='The positive integer that specifies the start index of characters to return.' req='true'/><input name='length' desc='The positive integer that specifies how many characters will be returned.' req='true'/><output desc='The part of the string.'/></rsb:info>";
			return xml;
		}
		public override string fE(string[] args)
		{
			bool flag = args != null && args.Length == 3;
			if (!flag)
			{
				throw gH.F(LBL.gV(this), "You must set three parameters.");
			}
			flag = (args[0] == null);
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				string source = args[0];
				// An unparseable or non-positive start is clamped to the first character instead
				// of raising an error. A start past the end returns an empty string.
				int start = -1;
				try
				{
					start = int.Parse(args[1]) - 1;
				}
				catch (Exception)
				{
				}
				flag = (start < 0);
				if (flag)
				{
					start = 0;
				}
				flag = (start >= source.Length);
				if (flag)
				{
					result = "";
				}
				else
				{
					// An unparseable length stays -1 and is reported as not positive.
					int length = -1;
					try
					{
						length = int.Parse(args[2]);
					}
					catch (Exception)
					{
					}
					flag = (length < 0);
					if (flag)
					{
						throw gH.F(LBL.gV(this), "You must specify a positive number for the length.");
					}
					// The end index is capped at source.Length, so a length that runs past the end
					// returns the rest of the string.
					result = Lja.O(source, start, Math.Min(source.Length, start + length));
				}
			}
			return result;
		}
	}
	// <rsb:info title='SYSDATETIME()' desc='Returns the current time stamp as a datetime value of the database system. It is equal to GETDATE and CURRENT_TIMESTAMP.'>
	//        <ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string />
	//        <output desc='Returns the current time stamp of the database system.' xs:type='datetime'/>
	//      </rsb:info>
	internal class LLX : ZF, Ze
	{
		public override string fx()
		{
			string xml = "<rsb:info title='SYSDATETIME()' desc='Returns the current time stamp as a datetime value of the database system. It is equal to GETDATE and CURRENT_TIMESTAMP.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='Returns the current time stamp of the database system.' xs:type='datetime'/></rsb:info>";
			return xml;
		}
	}
	// <rsb:info title='TAN ( float_expression )' desc='Returns the tangent of the input expression.'>
	//        <ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />
	//        <input name='float_expression' desc='The expression of type float.' required='true' />
	//        <output desc='The tangent of the input expression.' xs:type='double'/>
	//      </rsb:info>
	internal class LLZ : XZ, Ze
	{
		public string fx()
		{
			string xml = "<rsb:info title='TAN ( float_expression )' desc='Returns the tangent of the input expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The tangent of the input expression.' xs:type='double'/></rsb:info>";
			return xml;
		}
		public override string fE(string[] args)
		{
			// Only the first argument is used; the argument is taken in radians, as Math.Tan
			// requires.
			bool flag = args.Length >= 1;
			if (!flag)
			{
				throw gH.F("TAN", "You must set one parameter.");
			}
			double[] values = new double[1];
			flag = LeX.N(args[0], values);
			if (!flag)
			{
				LeX.A("TAN", args[0]);
			}
			string result = Math.Tan(values[0]).ToString();
			return result;
		}
	}
	// <rsb:info title='TIMEFROMPARTS(integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the time value for the specified time and with the specified precision.'>
	//        <ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string />
	//        <input name='hour' desc='The integer expression specifying the hour.' req='true'/>
	//        <input name='minute' desc='The integer expression specifying the minute.' req='true'/>
	//        <input name='seconds' desc='The integer expression specifying the seconds.' req='true'/>
	//        <input name='fractions' desc='The integer expression specifying the fractions of the second.' req='true'/>
	//        <input name='precision ' desc='The integer expression specifying the precision of the fraction.' req='true'/>
	//        <output desc='The datetime value for the specified time and with the specified precision.' xs:type='datetime'/>
	//      </rsb:info>
	internal class LQe : XZ, Ze
	{
		public string fx()
		{
			string xml = "<rsb:info title='TIMEFROMPARTS(integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the time value for the specified time and with the specified precision.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><input name='seconds' desc='The integer expression specifying the seconds.' req='true'/><input name='fractions' desc='The integer expression specifying the fractions of the second.' req='true'/><input name='precision ' desc='The integer expression specifying the precision of the fraction.' req='true'/><output desc='The datetime value for the specified time and with the specified precision.' xs:type='datetime'/></rsb:info>";
			return xml;
		}
		/// <summary>
		/// Builds the time as text. The parts are not zero-padded: 9, 5, 3 with fraction 0 and
		/// precision 0 gives "9:5:3".
		/// </summary>
		public override string fE(string[] args)
		{
			bool flag = args.Length == 5;
			if (!flag)
			{
				throw gH.F(LBL.gV(this), "You must set five parameters.");
			}
			int hour;
			try
			{
				hour = int.Parse(args[0]);
			}
			catch (Exception)
			{
				throw gH.F(LBL.gV(this), "Hour is not a valid value.");
			}
			int minute;
			try
			{
				minute = int.Parse(args[1]);
			}
			catch (Exception)
			{
				throw gH.F(LBL.gV(this), "Minutes is not a valid value.");
			}
			int second;
			try
			{
				second = int.Parse(args[2]);
			}
			catch (Exception)
			{
				throw gH.F(LBL.gV(this), "Seconds is not a valid value.");
			}
			int fraction;
			try
			{
				fraction = int.Parse(args[3]);
			}
			catch (Exception)
			{
				throw gH.F(LBL.gV(this), "Fraction is not valid.");
			}
			int precision;
			try
			{
				precision = int.Parse(args[4]);
			}
			catch (Exception)
			{
				throw gH.F(LBL.gV(this), "Precision parameter is not valid.");
			}
			// Range checks run only after all five values have parsed, so a parse failure is
			// always reported first. The fraction has no range check.
			flag = (hour < 0 || hour > 23);
			if (flag)
			{
				throw new Lva(LBL.gV(this), "Value of hour does not fall into the valid range.");
			}
			flag = (minute < 0 || minute > 59);
			if (flag)
			{
				throw new Lva(LBL.gV(this), "Value of minute does not fall into the valid range.");
			}
			flag = (second < 0 || second > 59);
			if (flag)
			{
				throw new Lva(LBL.gV(this), "Value of seconds does not fall into the valid range.");
			}
			flag = (precision < 0 || precision > 7);
			if (flag)
			{
				throw new Lva(LBL.gV(this), "Value of precision does not fall into the valid range.");
			}
			// The fraction is treated as digits after the point. It is right-padded with zeros up
			// to precision, or cut down to precision. Example: fraction 5 at precision 3 gives
			// "500", and 12345 at precision 2 gives "12".
			string time = hour + ":" + minute + ":" + second;
			string fractionText = fraction.ToString();
			flag = (precision > fractionText.Length);
			if (flag)
			{
				int padding = precision - fractionText.Length;
				while (padding-- > 0)
				{
					fractionText += "0";
				}
			}
			else
			{
				flag = (precision <= 0);
				if (flag)
				{
					fractionText = "";
				}
				else
				{
					fractionText = Lja.O(fractionText, 0, precision);
				}
			}
			// With precision 0 the '.' is left out entirely.
			flag = (fractionText.Length > 0);
			if (flag)
			{
				time = time + "." + fractionText;
			}
			return time;
		}
	}
	//  <rsb:info title='TOSTRING(string_value1)' desc='Converts the value of this instance to its equivalent string representation.'>
	//        <ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />
	//        <input name='string_value1' desc='The string to be converted.' req=true/>
	//        <output desc='The string value.' />
	//      </rsb:info>
	internal class LQL : XZ, Ze
	{
		public string fx()
		{
			string xml = "<rsb:info title='TOSTRING(string_value1)' desc='Converts the value of this instance to its equivalent string representation.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_value1' desc='The string to be converted.' req=true/><output desc='The string value.' /></rsb:info>";
			return xml;
		}
		/// <summary>
		/// With no arguments the result is an empty string. Otherwise the first argument is
		/// returned unchanged, including null.
		/// </summary>
		public override string fE(string[] args)
		{
			string result;
			bool flag = args == null || !(args.Length > 0);
			if (flag)
			{
				result = "";
			}
			else
			{
				result = args[0];
			}
			return result;
		}
	}
	// <rsb:info title='TRIM(character_expression)' desc='Returns the character expression with leading and trailing blanks removed.'>
	//        <ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />
	//        <input name='character_expression' desc='The character expression.' req='true'/>
	//        <output desc='The character expression with leading and trailing blanks removed.'/>
	//      </rsb:info>
	internal class LQQ : XZ, Ze
	{
		public string fx()
		{
			string xml = "<rsb:info title='TRIM(character_expression)' desc='Returns the character expression with leading and trailing blanks removed.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with leading and trailing blanks removed.'/></rsb:info>";
			return xml;
		}
		public override string fE(string[] args)
		{
			bool flag = args.Length == 1;
			if (!flag)
			{
				throw gH.F(LBL.gV(this), "You must set one parameter.");
			}
			string result = LQQ.trimFormatter.sQ(args[0], new string[0]);
			return result;
		}
		private static LkL trimFormatter = new LkL();
	}
	//      <rsb:info title='UNICODE(ncharacter_expression)' desc='Returns the integer value defined by the Unicode standard of the first character of the input expression.'>
	//        <ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />
	//        <input name='ncharacter_expression' desc='The Unicode character expression.' req=true/>
	//        <output desc='The integer code as defined by the Unicode standard of the first character.' xs:type='int'/>
	//      </rsb:info>
	internal class LQO : XZ, Ze
	{
		public string fx()
		{
			string xml = "<rsb:info title='UNICODE(ncharacter_expression)' desc='Returns the integer value defined by the Unicode standard of the first character of the input expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='ncharacter_expression' desc='The Unicode character expression.' req=true/><output desc='The integer code as defined by the Unicode standard of the first character.' xs:type='int'/></rsb:info>";
			return xml;
		}
		public override string fE(string[] args)
		{
			bool flag = args.Length == 1;
			if (!flag)
			{
				throw gH.F(LBL.gV(this), "You must set one parameter.");
			}
			// A null or empty argument gives "0" instead of an error.
			flag = (args[0] == null || args[0].Length == 0);
			string result;
			if (flag)
			{
				result = 0.ToString();
			}
			else
			{
				// This is the first UTF-16 code unit, so a character outside the Basic
				// Multilingual Plane yields its high surrogate.
				result = ((int)args[0][0]).ToString();
			}
			return result;
		}
	}
	//  <rsb:info title='UPPER ( character_expression )' desc='Returns the character expression with lowercase character data converted to uppercase.'>
	//        <ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />
	//        <input name='character_expression' desc='The character expression.' required='true' />
	//        <output desc='The string in uppercase.'/>
	//      </rsb:info>
	internal class LQv : XZ, Ze
	{
		public string fx()
		{
			string xml = "<rsb:info title='UPPER ( character_expression )' desc='Returns the character expression with lowercase character data converted to uppercase.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><output desc='The string in uppercase.'/></rsb:info>";
			return xml;
		}
		public override string fE(string[] args)
		{
			bool flag = args.Length == 1;
			if (!flag)
			{
				throw gH.F("upper", "You must set one parameter.");
			}
			// Null passes through as null. ToUpper uses the current culture.
			flag = (args[0] == null);
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = args[0].ToUpper();
			}
			return result;
		}
	}
	//   <rsb:info title='XML_EXTRACT(xml, xpath [, separator])' desc='Extracts an XML document using the specified XPath to flatten the XML. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'>
	//    <ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />
	//    <input name='xml' desc='The XML document to extract.' required='true'/>
	//    <input name='xpath' desc='The XPath used to select the nodes. The nodes selected will be returned in a token-separated list.' required='true'/>
	//    <input name='separator' desc='The optional token used to separate the items in the flattened response. If this is not specified, the separator will be a comma.' default=','/>
	//    <output desc='The result of adding the specified parameter value to the attribute value.' xsi:type='string'/>
	// </rsb:info>
	internal class LQc : XZ, Ze
	{
		public string fx()
		{
			string xml = "<rsb:info title='XML_EXTRACT(xml, xpath [, separator])' desc='Extracts an XML document using the specified XPath to flatten the XML. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='xml' desc='The XML document to extract.' required='true'/><input name='xpath' desc='The XPath used to select the nodes. The nodes selected will be returned in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. If this is not specified, the separator will be a comma.' default=','/><output desc='The result of adding the specified parameter value to the attribute value.' xsi:type='string'/></rsb:info>";
			return xml;
		}
		public override string fE(string[] args)
		{
			// Errors are reported under the name FLATTENXML. Every argument after the XML, meaning
			// the XPath and the optional separator, is passed to the formatter in order.
			bool flag = args.Length >= 2;
			if (!flag)
			{
				throw gH.F("FLATTENXML", "You must set at least two parameters.");
			}
			string[] options = new string[args.Length - 1];
			for (int i = 1; i < args.Length; i++)
			{
				options[i - 1] = args[i];
			}
			string result = LQc.xmlExtractFormatter.sQ(args[0], options);
			return result;
		}
		private static LFn xmlExtractFormatter = new LFn();
	}
	// <rsb:info title='YEAR(date)' desc='Returns the integer that specifies the year of the specified date.'>
	//        <ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string />
	//        <input name='date' desc='The datetime string.' req=true/>
	//        <output desc='The integer that specifies the year of the specified date.' xs:type='int'/>
	//      </rsb:info>
	internal class LQd : XZ, Ze
	{
		public string fx()
		{
			string xml = "<rsb:info title='YEAR(date)' desc='Returns the integer that specifies the year of the specified date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that specifies the year of the specified date.' xs:type='int'/></rsb:info>";
			return xml;
		}
		public override string fE(string[] args)
		{
			// The date text is handed to the formatter as is; exactly one argument is required.
			bool flag = args.Length == 1;
			if (!flag)
			{
				throw gH.F("YEAR", "You must set one parameter.");
			}
			string result = LQd.yearFormatter.sQ(args[0], new string[0]);
			return result;
		}
		private static Lkj yearFormatter = new Lkj();
	}
}
