/*
 * Provides SQL-style scalar functions for math, strings and dates, each taking its arguments as an
 * array of strings and returning a string. In each function class, xM returns a fixed rsb:info XML
 * string that describes the call signature. The xN override checks the argument count, converts
 * the text arguments and computes the result, throwing what WX.c returns and naming the function
 * when input is rejected. The date functions share DatePartTable, which turns each accepted
 * date-part name or abbreviation into a row index that their switch statements act on. Several
 * classes hold one static helper instance that every call of that class reuses.
 */
using System.Configuration.Install;
using System.Windows.Forms;
using System.Data.Common;
using System.Data;
using System;
using System.ServiceProcess;
using System.Data.SqlTypes;
using System.Globalization;
using rjo150g;
namespace rjo150g
{
	/// <summary>
	/// Builds the lookup that DATEADD, DATEDIFF and DATENAME use to map a date-part name to the
	/// integer their switch statements test, so row order here must match those case numbers.
	/// </summary>
	internal static class DatePartTable
	{
		/// <summary>
		/// Row position is the part index: row 0 is year, row 12 nanosecond and row 13 tzoffset.
		/// Every alias across all rows is distinct, so no name can map to two indexes.
		/// </summary>
		private static readonly string[][] Names = new string[][]
		{
			new string[] { "year", "yy", "yyyy" },
			new string[] { "quarter", "qq", "q" },
			new string[] { "month", "mm", "m" },
			new string[] { "dayofyear", "dy", "y" },
			new string[] { "day", "dd", "d" },
			new string[] { "week", "wk", "ww" },
			new string[] { "weekday", "dw" },
			new string[] { "hour", "hh" },
			new string[] { "minute", "mi", "n" },
			new string[] { "second", "ss", "s" },
			new string[] { "millisecond", "ms" },
			new string[] { "microsecond", "mcs" },
			new string[] { "nanosecond", "ns" },
			new string[] { "tzoffset", "tz" }
		};

		/// <summary>
		/// Registers every alias of the first partCount rows against its row index, so "yyyy", "yy"
		/// and "year" all lead to 0. Create(13) leaves out the tzoffset row, while Create(14)
		/// includes it. A partCount above 14 makes Names[index] throw IndexOutOfRangeException.
		/// </summary>
		public static Xmn Create(int partCount)
		{
			Xmn table = new Xmn();
			for (int index = 0; index < partCount; index++)
			{
				foreach (string name in Names[index])
				{
					table.g(name, index);
				}
			}
			return table;
		}
	}
	internal class AtanFunction : jm, jr
	{
		public string xM()
		{
			string info = "<rsb:info title=\'ATAN ( float_expression )\' desc=\'Returns the arc tangent, the angle in radians whose tangent is the specified float expression.\'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name=\'float_expression\' desc=\'The float expression that specifies the tangent of the angle to be returned.\' required=\'true\' /><output desc=\'The angle in radians.\' xs:type=\'double\'/></rsb:info>";
			return info;
		}
		public override string xN(string[] parameters)
		{
			// Exactly one argument is accepted, so both zero and two arguments are rejected.
			bool flag = parameters.Length == 1;
			if (!flag)
			{
				throw WX.c("ATAN", "You must set one parameter.", new object[0]);
			}
			// A one-element buffer is handed to Xke.j, and its first slot is read back as the
			// numeric input.
			double[] array = new double[1];
			flag = Xke.j(parameters[0], array);
			if (!flag)
			{
				Xke.K("ATAN", parameters[0]);
			}
			// string.Concat on a double uses its ToString, so the text follows the current
			// culture; the angle lies between -π/2 and π/2.
			string text = string.Concat(Math.Atan(array[0]));
			return text;
		}
	}
	internal class Atn2Function : jm, jr
	{
		public string xM()
		{
			string info = "<rsb:info title=\'ATN2 ( float_expression1 , float_expression2 )\' desc=\'Returns the angle in radians between the positive x-axis and the ray from the origin to the point (y, x) where x and y are the values of the two specified float expressions.\'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name=\'float_expression1\' desc=\'The float expression that is the y-coordinate.\' required=\'true\' /><input name=\'float_expression2\' desc=\'The float expression that is the x-coordinate.\' required=\'true\' /><output desc=\'The angle in radians between the two coordinates.\' xs:type=\'double\'/></rsb:info>";
			return info;
		}
		public override string xN(string[] parameters)
		{
			bool flag = parameters.Length == 2;
			if (!flag)
			{
				throw WX.c("ATN2", "Two parameters are required.", new object[0]);
			}
			// One buffer is reused for both arguments, so the first value must be copied into y
			// before the second Xke.j call writes over array[0].
			double[] array = new double[1];
			flag = Xke.j(parameters[0], array);
			if (!flag)
			{
				Xke.K("ATN2", parameters[0]);
			}
			double y = array[0];
			flag = Xke.j(parameters[1], array);
			if (!flag)
			{
				Xke.K("ATN2", parameters[1]);
			}
			double x = array[0];
			// Math.Atan2 takes y first, matching the argument order. For example, y=1 and x=1 give
			// π/4, about 0.785, and y=1 with x=-1 gives 3π/4.
			string text = string.Concat(Math.Atan2(y, x));
			return text;
		}
	}
	internal class CeilingFunction : jm, jr
	{
		public string xM()
		{
			string info = "<rsb:info title=\'CEILING ( numeric_expression )\' desc=\'Returns the smallest integer greater than or equal to the specified numeric expression.\'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name=\'numeric_expression\' desc=\'The expression of an indeterminate numeric data type except for the bit data type.\' required=\'true\' /><output desc=\'The smallest integer greater than or equal to the specified numeric expression.\' xs:type=\'int\'/></rsb:info>";
			return info;
		}
		public override string xN(string[] parameters)
		{
			// Only a lower bound is checked, so any arguments after the first are ignored.
			bool flag = parameters.Length >= 1;
			if (!flag)
			{
				throw WX.c("CEILING", "At least one parameter is required.", new object[0]);
			}
			double[] array = new double[1];
			flag = Xke.j(parameters[0], array);
			if (!flag)
			{
				Xke.K("CEILING", parameters[0]);
			}
			string text = string.Concat(Xke.s(array[0]));
			return text;
		}
	}
	internal class CharFunction : jm, jr
	{
		public string xM()
		{
			string info = "<rsb:info title=\'CHAR(integer_expression)\' desc=\'Converts the integer ASCII code to the corresponding character.\'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name=\'integer_expression\' desc=\'The integer from 0 through 255.\' req=true /><output desc=\'The character corresponding to the specified ASCII code. A value of null is returned if the integer is not in the range from 0 to 255.\'/></rsb:info>";
			return info;
		}
		public override string xN(string[] parameters)
		{
			bool flag = parameters.Length == 1;
			if (!flag)
			{
				throw new XHa("CHAR", WX.O("You must set one parameter.", new object[0]));
			}
			// A null argument skips the range check entirely.
			flag = !(parameters[0] == null);
			string result;
			if (!flag)
			{
				// Concatenating default(char) yields a one-character string holding U+0000, not an
				// empty string or null.
				result = string.Concat(default(char));
			}
			else
			{
				// Starting at -1 means text that int.Parse rejects, including overflow, is
				// swallowed by the empty catch and then falls outside the 0–255 range, giving
				// null.
				int code = -1;
				try
				{
					code = int.Parse(parameters[0]);
				}
				catch (Exception)
				{
				}
				flag = (code < 0 || code > 255);
				if (!flag)
				{
					// The code becomes a single UTF-16 character, so "65" gives "A" and values
					// 128–255 give the Latin-1 characters at those code points.
					result = string.Concat((char)code);
				}
				else
				{
					result = null;
				}
			}
			return result;
		}
	}
	internal class CharIndexFunction : jm, jr
	{
		public string xM()
		{
			string info = "<rsb:info title=\'CHARINDEX(expressionToFind ,expressionToSearch [,start_location ])\' desc=\'Returns the starting position of the specified expression in the character string.\'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name=\'expressionToFind\' desc=\'The character expression to find.\' req=true/><input name=\'expressionToSearch\' desc=\'The character expression, typically a column, to search.\' req=true/><input name=\'start_location\' desc=\'The optional character position to start searching for expressionToFind in expressionToSearch.\'/><output desc=\'The starting position if found. Otherwise, returns -1.\' xs:type=\'int\'/></rsb:info>";
			return info;
		}
		public override string xN(string[] parameters)
		{
			// Two or three arguments are accepted: the text to find, the text to search and an
			// optional start position.
			bool flag = parameters.Length >= 2;
			if (!flag)
			{
				throw WX.c(Xor.EQ(this), "You must set at least two parameters.", new object[0]);
			}
			flag = (parameters.Length <= 3);
			if (!flag)
			{
				throw WX.c(Xor.EQ(this), "You can set at most three parameters.", new object[0]);
			}
			flag = (parameters.Length == 2);
			string text;
			if (!flag)
			{
				// The searched text (argument 1) becomes the target, and the text to find plus the
				// start position go in the options array in that order.
				Xnn formatter = CharIndexFunction.indexFormatter;
				string target = parameters[1];
				string[] options = new string[]
				{
					parameters[0],
					parameters[2]
				};
				text = formatter.Lh(target, options);
			}
			else
			{
				// Without a start position, only the text to find is passed as an option.
				Xnn formatter = CharIndexFunction.indexFormatter;
				string target = parameters[1];
				string[] options = new string[]
				{
					parameters[0]
				};
				text = formatter.Lh(target, options);
			}
			return text;
		}
		/// <summary>
		/// A single shared instance serves every CHARINDEX call.
		/// </summary>
		private static Xnn indexFormatter = new Xnn();
	}
	internal class ConcatFunction : jm, jr
	{
		public string xM()
		{
			string info = "<rsb:info title=\'CONCAT(string_value1, string_value2 [, string_valueN])\' desc=\'Returns the string that is the concatenation of two or more string values.\'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name=\'string_value1\' desc=\'The first string to be concatenated.\' req=true/><input name=\'string_value2\' desc=\'The second string to be concatenated.\' req=true/><input name=\'*\' desc=\'The optional additional strings to be concatenated.\' /><output desc=\'The concatenated string.\' /></rsb:info>";
			return info;
		}
		public override string xN(string[] parameters)
		{
			// No count check is made here, so any number of arguments, including none, reaches
			// Xor.Ac along with an empty string.
			string result = Xor.Ac("", parameters);
			return result;
		}
	}
	internal class ContainsFunction : jm, jr
	{
		public string xM()
		{
			string info = "<rsb:info title=\'CONTAINS(expressionToSearch, expressionToFind)\' desc=\'Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.\'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name=\'expressionToSearch\' desc=\'The character expression, typically a column, to search.\' req=\'true\'/><input name=\'expressionToFind\' desc=\'The character expression to find.\' req=\'true\'/><output desc=\'Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.\' xs:type=\'int\'/></rsb:info>";
			return info;
		}
		public override string xN(string[] parameters)
		{
			// The argument order is the reverse of CHARINDEX: the searched text comes first, the
			// text to find second.
			bool flag = parameters.Length == 2;
			if (!flag)
			{
				throw WX.c(Xor.EQ(this), "Two parameters are required.", new object[0]);
			}
			XCH formatter = ContainsFunction.containsFormatter;
			string target = parameters[0];
			// The "1" and "0" strings sent with the find expression are the same values the info
			// text gives as the found and not-found results.
			string[] options = new string[]
			{
				parameters[1],
				"1",
				"0"
			};
			string text = formatter.Lh(target, options);
			return text;
		}
		private static XCH containsFormatter = new XCH();
	}
	internal class CosFunction : jm, jr
	{
		public string xM()
		{
			string info = "<rsb:info title=\'COS ( float_expression )\' desc=\'Returns the trigonometric cosine of the specified angle in radians in the specified expression.\'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name=\'float_expression\' desc=\'The float expression of the specified angle in radians.\' required=\'true\' /><output desc=\'The trigonometric cosine of the angle.\' xs:type=\'double\'/></rsb:info>";
			return info;
		}
		public override string xN(string[] parameters)
		{
			// Only a minimum count is enforced, so extra arguments are ignored.
			bool flag = parameters.Length >= 1;
			if (!flag)
			{
				throw WX.c("COS", "You must set one parameter.", new object[0]);
			}
			double[] array = new double[1];
			flag = Xke.j(parameters[0], array);
			if (!flag)
			{
				Xke.K("COS", parameters[0]);
			}
			string text = string.Concat(Math.Cos(array[0]));
			return text;
		}
	}
	internal class CotFunction : jm, jr
	{
		public string xM()
		{
			string info = "<rsb:info title=\'COT ( float_expression )\' desc=\'Returns the trigonometric cotangent of the angle in radians specified by float_expression.\'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name=\'float_expression\' desc=\'The float expression of the angle in radians.\' required=\'true\' /><output desc=\'Returns the trigonometric cotangent of the angle in radians.\' xs:type=\'double\'/></rsb:info>";
			return info;
		}
		public override string xN(string[] parameters)
		{
			bool flag = parameters.Length >= 1;
			if (!flag)
			{
				throw WX.c("COT", "You must set one parameter.", new object[0]);
			}
			double[] array = new double[1];
			flag = Xke.j(parameters[0], array);
			if (!flag)
			{
				Xke.K("COT", parameters[0]);
			}
			// The cotangent is computed as cos/sin. At an angle of 0 the sine is 0, so double
			// division gives positive infinity rather than throwing.
			string text = string.Concat(Math.Cos(array[0]) / Math.Sin(array[0]));
			return text;
		}
	}
	internal class CurrentDateFunction : jm, jr
	{
		public string xM()
		{
			string info = "<rsb:info title=\'CURRENT_DATE([outputformat])\' desc=\'Returns the current datetime value.\'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name=\'outputformat\' desc=\'The optional format specifier. Valid specifiers: d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.\' /><output desc=\'Returns the current system time stamp.\' xs:type=\'datetime\'/></rsb:info>";
			return info;
		}
		public override string xN(string[] parameters)
		{
			// Zero or one argument is accepted.
			bool flag = parameters.Length <= 1;
			if (!flag)
			{
				throw WX.c("current_date", "You must set one parameter.", new object[0]);
			}
			// With no argument the "G" format is used, so CURRENT_DATE() and CURRENT_DATE('G')
			// give the same text.
			string result = XoH.g().ud((parameters != null && parameters.Length > 0) ? parameters[0] : "G");
			return result;
		}
	}
	internal class CurrentTimestampFunction : jm, jr
	{
		public virtual string xM()
		{
			string info = "<rsb:info title=\'CURRENT_TIMESTAMP()\' desc=\'Returns the current time stamp of the database system as a datetime value. This value is equal to GETDATE and SYSDATETIME.\'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><output desc=\'Returns the current system time stamp as a datetime value.\' xs:type=\'datetime\'/></rsb:info>";
			return info;
		}
		public override string xN(string[] parameters)
		{
			// Any argument at all is rejected.
			bool flag = parameters.Length <= 0;
			if (!flag)
			{
				throw WX.c(Xor.EQ(this), "No parameters are accepted.", new object[0]);
			}
			// The shared XCr instance is called with an empty target and no options on every call.
			string result = CurrentTimestampFunction.timestampFormatter.Lh("", new string[0]);
			return result;
		}
		/// <summary>
		/// This helper is static, so every CURRENT_TIMESTAMP call uses the same instance.
		/// </summary>
		private static XCr timestampFormatter = new XCr();
	}
	internal class DateAddFunction : jm, jr
	{
		public string xM()
		{
			string info = "<rsb:info title=\'DATEADD (datepart , integer_number , date [, dateformat])\' desc=\'Returns the datetime value that results from adding the specified number (a signed integer) to the specified date part of the date.\'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name=\'datepart\' desc=\'The part of the date to add the specified number to. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).\' req=true/><input name=\'number\' desc=\'The number to be added.\' req=true/><input name=\'date\' desc=\'The expression of the datetime data type.\' /><input name=\'dateformat\' desc=\'The optional output date format.\' /><output desc=\'The new date.\' xs:type=\'date\'/></rsb:info>";
			return info;
		}
		public override string xN(string[] parameters)
		{
			// Three or four arguments are accepted: date part, amount, date and an optional output
			// format. The message text does not reflect these bounds.
			bool flag = parameters.Length >= 3;
			if (!flag)
			{
				throw WX.c(Xor.EQ(this), "You must set one parameter.", new object[0]);
			}
			flag = (parameters.Length <= 4);
			if (!flag)
			{
				throw WX.c(Xor.EQ(this), "You must set one parameter.", new object[0]);
			}
			int amount = 0;
			try
			{
				// Both non-numeric text and values outside the int range make int.Parse throw, and
				// both are reported with the provided value.
				amount = int.Parse(parameters[1]);
			}
			catch (Exception ex)
			{
				throw WX.c(Xor.EQ(this), "You must provide an integer. Provided [{0}].", new object[]
				{
					parameters[1]
				});
			}
			XoH date;
			try
			{
				// Any exception from XoH.d is replaced by an error that quotes the provided date
				// text.
				date = XoH.d(parameters[2]);
			}
			catch (Exception ex2)
			{
				throw WX.c(Xor.EQ(this), "The value is not a valid datetime. Provided [{0}].", new object[]
				{
					parameters[2]
				});
			}
			string text = null;
			flag = (parameters.Length <= 3);
			if (!flag)
			{
				// The fourth argument, when present, is used as the output format; otherwise the
				// date's ToString is used.
				text = parameters[3];
			}
			// A null part name becomes an empty string, which the table lacks, so it reaches the
			// default case and the invalid-part error.
			string key = (parameters[0] == null) ? "" : parameters[0].ToLower();
			int partIndex = -1;
			// ContainsKey is checked before g is called, so an unknown name leaves partIndex at
			// -1.
			flag = !DateAddFunction.dateParts.ContainsKey(key);
			if (!flag)
			{
				partIndex = (int)DateAddFunction.dateParts.g(key);
			}
			int part = partIndex;
			string result;
			switch (part)
			{
			case 0:
				date.l(amount);
				break;
			case 1:
				// A quarter is handled as three of the month step: DATEADD(qq, 2, date) passes 6
				// to the same call the month case uses.
				date.v(amount * 3);
				break;
			case 2:
				date.v(amount);
				break;
			case 3:
				// dayofyear, day and weekday all pass the amount unchanged to the same call, so
				// the three behave the same here.
				date.m(amount);
				break;
			case 4:
				date.m(amount);
				break;
			case 5:
				// A week is seven of the day step, so 3 weeks pass 21.
				date.m(7 * amount);
				break;
			case 6:
				date.m(amount);
				break;
			case 7:
				date.O(amount);
				break;
			case 8:
				date.K(amount);
				break;
			case 9:
				date.w(amount);
				break;
			case 10:
				date.n(amount);
				break;
			case 11:
				// Microsecond and nanosecond are in the table but rejected here. tzoffset is not
				// registered by Create(13), so "tz" reaches the default case.
				throw WX.c("dateadd", "Microsecond is not yet supported.", new object[0]);
			case 12:
				throw WX.c("dateadd", "Nanosecond is not yet supported.", new object[0]);
			default:
				throw WX.c("dateadd", "Invalid date part string [{0}].", new object[]
				{
					key
				});
			}
			flag = (text != null);
			if (!flag)
			{
				result = date.ToString();
			}
			else
			{
				result = date.ud(text);
			}
			return result;
		}
		/// <summary>
		/// Built from 13 rows, so the valid indexes are 0 through 12, matching the cases above.
		/// </summary>
		private static Xmn dateParts = DatePartTable.Create(13);
	}
	internal class DateDiffFunction : jm, jr
	{
		public string xM()
		{
			string info = "<rsb:info title=\'DATEDIFF ( datepart , startdate , enddate )\' desc=\'Returns the difference (a signed integer) of the specified time interval between the specified start date and end date.\'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name=\'datepart\' desc=\'The part of the date that is the time interval of the difference between the start date and end date. The valid values and abbreviations are day (dd, d), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).\' req=true/><input name=\'startdate\' desc=\'The datetime expression of the start date.\' req=true/><input name=\'enddate\' desc=\'The datetime expression of the end date.\' req=true/><output desc=\'The difference (integer).\' xs:type=\'int\'/></rsb:info>";
			return info;
		}
		public override string xN(string[] parameters)
		{
			// Exactly three arguments are required: the part name, the start date and the end
			// date.
			bool flag = parameters.Length == 3;
			if (!flag)
			{
				throw WX.c(Xor.EQ(this), "You must set three parameters.", new object[0]);
			}
			XoH startDate;
			try
			{
				startDate = XoH.d(parameters[1]);
			}
			catch (Exception ex)
			{
				throw WX.c(Xor.EQ(this), "The value is not a valid datetime. Provided [{0}].", new object[]
				{
					parameters[1]
				});
			}
			XoH endDate;
			try
			{
				// The end date is converted separately so the error can quote whichever value
				// failed.
				endDate = XoH.d(parameters[2]);
			}
			catch (Exception ex2)
			{
				throw WX.c(Xor.EQ(this), "The value is not a valid datetime. Provided [{0}].", new object[]
				{
					parameters[2]
				});
			}
			// Lower-casing makes "DD" and "dd" equal; a null part name turns into an empty key and
			// reaches the default error.
			string key = (parameters[0] == null) ? "" : parameters[0].ToLower();
			int partIndex = -1;
			flag = !DateDiffFunction.dateParts.ContainsKey(key);
			if (!flag)
			{
				partIndex = (int)DateDiffFunction.dateParts.g(key);
			}
			int part = partIndex;
			string result;
			switch (part)
			{
			case 0:
				throw WX.c("datediff", "Year is not yet supported.", new object[0]);
			case 1:
				throw WX.c("datediff", "Quarter is not yet supported.", new object[0]);
			case 2:
				throw WX.c("datediff", "Month is not yet supported.", new object[0]);
			case 3:
				throw WX.c("datediff", "Dayofyear is not yet supported.", new object[0]);
			case 4:
				// Only day, hour, minute, second and millisecond produce a result. They call R on
				// the end date with the start date and unit codes 0 to 4 in that order.
				result = string.Concat(endDate.R(startDate, 0));
				break;
			case 5:
				throw WX.c("datediff", "Week is not yet supported.", new object[0]);
			case 6:
				throw WX.c("datediff", "Weekday is not yet supported.", new object[0]);
			case 7:
				result = string.Concat(endDate.R(startDate, 1));
				break;
			case 8:
				result = string.Concat(endDate.R(startDate, 2));
				break;
			case 9:
				result = string.Concat(endDate.R(startDate, 3));
				break;
			case 10:
				result = string.Concat(endDate.R(startDate, 4));
				break;
			case 11:
				throw WX.c("datediff", "Microsecond is not yet supported.", new object[0]);
			case 12:
				throw WX.c("datediff", "Nanosecond is not yet supported.", new object[0]);
			default:
				// An unknown part name is reported under the label "DataException", not "datediff"
				// as in the other cases.
				throw WX.c("DataException", "Invalid date part string [{0}].", new object[]
				{
					key
				});
			}
			return result;
		}
		private static Xmn dateParts = DatePartTable.Create(13);
	}
	internal class DateFromPartsFunction : jm, jr
	{
		public string xM()
		{
			string info = "<rsb:info title=\'DATEFROMPARTS(integer_year, integer_month, integer_day)\' desc=\'Returns the datetime value for the specified year, month, and day.\'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name=\'year\' desc=\'The integer expression specifying the year.\' req=\'true\'/><input name=\'month\' desc=\'The integer expression specifying the month.\' req=\'true\'/><input name=\'day\' desc=\'The integer expression specifying the day.\' req=\'true\'/><output desc=\'The datetime expression for the specified year, month, and day.\' xs:type=\'datetime\'/></rsb:info>";
			return info;
		}
		public override string xN(string[] parameters)
		{
			// The message says three arguments, but the check passes any count from one to three.
			bool flag = parameters.Length >= 1 && parameters.Length <= 3;
			if (!flag)
			{
				throw WX.c(Xor.EQ(this), "You must set three parameters.", new object[0]);
			}
			int year;
			try
			{
				// Each component is parsed in its own try block, so the error names the component
				// that failed.
				year = int.Parse(parameters[0]);
			}
			catch (Exception ex)
			{
				throw WX.c(Xor.EQ(this), "Year is not a valid value.", new object[0]);
			}
			int month;
			try
			{
				month = int.Parse(parameters[1]);
			}
			catch (Exception ex2)
			{
				throw WX.c(Xor.EQ(this), "Month is not a valid value.", new object[0]);
			}
			int day;
			try
			{
				day = int.Parse(parameters[2]);
			}
			catch (Exception ex3)
			{
				throw WX.c(Xor.EQ(this), "Day is not a valid value.", new object[0]);
			}
			// The three integers go straight to the XoH constructor; no range check on month or
			// day is made here.
			string result = new XoH(year, month, day).l();
			return result;
		}
	}
	internal class DateNameFunction : jm, jr
	{
		public string xM()
		{
			string info = "<rsb:info title=\'DATENAME(datepart , date)\' desc=\'Returns the character string that represents the specified date part of the specified date.\'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name=\'datepart\' desc=\'The part of the date to return. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), millisecond (ms), microsecond (mcs), nanosecond (ns), and TZoffset (tz).\' req=\'true\'/><input name=\'date\' desc=\'The datetime expression.\' req=\'true\'/><output desc=\'The string that represents the specified date part of the specified date.\' /></rsb:info>";
			return info;
		}
		public override string xN(string[] parameters)
		{
			bool flag = parameters.Length == 2;
			if (!flag)
			{
				throw WX.c(Xor.EQ(this), "Two parameters are required.", new object[0]);
			}
			// An empty part name is rejected along with null, so ToLower below always has a string
			// to work on.
			flag = (parameters[0] != null && parameters[0].Length > 0);
			if (!flag)
			{
				throw WX.c(Xor.EQ(this), "The date part cannot be null.", new object[0]);
			}
			string dt = parameters[1];
			XoH date;
			try
			{
				// The original exception is dropped, and the caller sees only a generic invalid
				// date-time error.
				date = XoH.d(dt);
			}
			catch (Exception ex)
			{
				throw WX.c(Xor.EQ(this), "Invalid date-time string.", new object[0]);
			}
			int partIndex = -1;
			// DateNameFunction.dateParts is built with 14 rows, so "tz" and "tzoffset" are found
			// and reach case 13.
			flag = !DateNameFunction.dateParts.ContainsKey(parameters[0].ToLower());
			if (!flag)
			{
				partIndex = (int)DateNameFunction.dateParts.g(parameters[0].ToLower());
			}
			int part = partIndex;
			string result;
			switch (part)
			{
			case 0:
				result = string.Concat(date.q());
				break;
			case 1:
				// Integer division groups the value in threes: 1 to 3 give 1, and 8 gives
				// (8-1)/3+1 = 3.
				result = string.Concat((date.X() - 1) / 3 + 1);
				break;
			case 2:
				result = date.ud("MMMM");
				break;
			case 3:
				result = string.Concat(date.s());
				break;
			case 4:
				result = string.Concat(date.O());
				break;
			case 5:
				// GetWeekOfYear needs a DateTime, which date.K() provides. With
				// CalendarWeekRule.FirstDay and Sunday, week 1 is the week that holds January 1,
				// and each new week starts on a Sunday.
				result = string.Concat(new GregorianCalendar().GetWeekOfYear(date.K(), CalendarWeekRule.FirstDay, DayOfWeek.Sunday));
				break;
			case 6:
				result = date.ud("dddd");
				break;
			case 7:
				result = string.Concat(date.I());
				break;
			case 8:
				result = string.Concat(date.C());
				break;
			case 9:
				result = string.Concat(date.y());
				break;
			case 10:
				result = string.Concat(date.U());
				break;
			case 11:
				// Microsecond and nanosecond both return the date formatted with an empty format
				// string, so they give the same text.
				result = date.ud("");
				break;
			case 12:
				result = date.ud("");
				break;
			case 13:
				throw WX.c(Xor.EQ(this), "TZoffset is not yet supported.", new object[0]);
			default:
				// An unknown part name throws Xoa rather than the WX.c error used for the other
				// rejections.
				throw new Xoa(WX.O("Invalid date-part string.", new object[0]));
			}
			return result;
		}
		/// <summary>
		/// Unlike DATEADD and DATEDIFF, this table includes row 13, so tzoffset is recognised and
		/// then explicitly rejected.
		/// </summary>
		private static Xmn dateParts = DatePartTable.Create(14);
	}
}
