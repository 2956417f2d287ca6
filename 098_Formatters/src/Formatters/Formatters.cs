using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Drawing2D;
using System.IO.IsolatedStorage;
using Microsoft.VisualBasic;
using System.Data.Common;
namespace Formatters {
	/*<summary>RTRIM returns the character string after it removes trailing blanks.</summary>*/
	class RightTrim:IFunction,IFormatter {
		public string GetInfo() { return "<rsb:info title='RTRIM(character_expression)' desc='Returns the character expression after it removes trailing blanks.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with no trailing blanks.'/></rsb:info>"; }
		/// <summary>
		/// A single formatter instance is shared by all RightTrim instances.
		/// </summary>
		static private TrimTrailingFormatter formatter = new TrimTrailingFormatter();
		/*<summary>Removes trailing white space</summary>*/
		public override string Evaluate(string[] args) { if(!(args.Length == 1)){throw ErrorFactory.L((HttpUtil.pL(this)),"You must set one parameter.");} return formatter.Apply(args[0], new string[0]);}
	}
	/*<summary>Returns the positive (+1), zero (0), or negative (-1) sign of the specified expression.</summary>*/
	class Sign:IFunction,IFormatter {
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo() { return "<rsb:info title='SIGN ( numeric_expression )' desc='Returns the positive sign (1), 0, or negative sign (-1) of the specified expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate data type except for the bit data type.' required='true' /><output desc='The positive sign (1) , 0, or negative sign (-1).' xs:type='int'/></rsb:info>"; }
		/// <summary>
		/// Only the sign of the parsed double is tested. The result is always one of "0", "-1" or
		/// "1".
		/// </summary>
		public override string Evaluate(string[] args) { if(!(args.Length == 1)){throw ErrorFactory.L("SIGN","You must set one parameter.");} double[] value  = new double[1]; if(!NumericConverter.U(args[0],value)){NumericConverter.Y("SIGN",args[0]);} if(value[0]==0) return "0"; else if(value[0]<0) return "-1"; else return "1";}
	}
	/*<summary>Returns the trigonometric sine of the given angle (in radians) and in an approximate numeric expression.</summary>*/
	class Sine:IFunction,IFormatter {
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo() { return "<rsb:info title='SIN ( float_expression )' desc='Returns the trigonometric sine of the angle in radians.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression specifying the angle in radians.' required='true' /><output desc='The trigonometric sine.' xs:type='double'/></rsb:info>"; }
		public override string Evaluate(string[] args) { if(!(args.Length == 1)){throw ErrorFactory.L("SIN","You must set one parameter.");} double[] value  = new double[1]; if(!NumericConverter.U(args[0],value)){NumericConverter.Y("SIN",args[0]);} return System.Math.Sin(value[0])+"";}
	}
	/*<summary>Returns a datetime value for the specified date and time.</summary>*/
	class SmallDateTimeFromParts:IFunction,IFormatter {
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo() { return "<rsb:info title='SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)' desc='Returns the datetime value for the specified date and time.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><output desc='The datetime value for the specified date and time.' xs:type='datetime'/></rsb:info>"; }
		public override string Evaluate(string[] args) { if(!(args.Length == 5)){throw ErrorFactory.L((HttpUtil.pL(this)),"You must set five parameters.");} int year = 0; try { year = int.Parse(args[0]); } catch(System.Exception ){ throw ErrorFactory.L(HttpUtil.pL(this), "Year is not a valid value."); } int month = 0; try { month = int.Parse(args[1]); } catch(System.Exception ){ throw ErrorFactory.L(HttpUtil.pL(this), "Month is not a valid value."); } int day = 0; try { day = int.Parse(args[2]); } catch(System.Exception ){ throw ErrorFactory.L(HttpUtil.pL(this), "Day is not a valid value."); } int hour = 0; try { hour = int.Parse(args[3]); } catch(System.Exception ){ throw ErrorFactory.L(HttpUtil.pL(this), "Hour is not a valid value."); } int minute = 0; try { minute = int.Parse(args[4]); } catch(System.Exception ){ throw ErrorFactory.L(HttpUtil.pL(this), "Minutes is not a valid value."); } 
// The five parts are passed to ValueNormalizer with seconds fixed at 0. The result is always
// formatted as "yyyy-MM-dd HH:mm:ss".
return new ValueNormalizer(year, month, day, hour, minute, 0).sT("yyyy-MM-dd HH:mm:ss");
		}
	}
	/*<summary>Returns a four-character (SOUNDEX) code to evaluate the similarity of two strings.</summary>*/
	class Soundex:IFunction,IFormatter {
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo() { return "<rsb:info title='SOUNDEX(character_expression)' desc='Returns the four-character Soundex code, based on how the string sounds when spoken.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The alphanumeric expression of character data.' req=true /><output desc='The four-character Soundex code.'/></rsb:info>"; }
		/// <summary>
		/// Keeps the first letter unchanged and maps only the later letters to digits. Vowels, H,
		/// W, Y and other characters are skipped because no case matches them. Adjacent equal digits
		/// are merged (H and W do not separate them) and the first letter's own digit is dropped,
		/// so "BBB" gives "B". Stops once four characters are built and pads with
		/// zeros to four, so "A" gives "A000". A null or empty input returns "0000".
		/// </summary>
		public override string Evaluate(string[] args) { if(!(args.Length == 1)){throw ErrorFactory.L((HttpUtil.pL(this)),"You must set one parameter.");} if(args[0]==null||args[0].Length==0) return "0000"; args[0] = args[0].ToUpper(); string code = ""+args[0][0]; string prev = ""; for(int i = 0;i<args[0].Length;i++) { if(code.Length>=4) break; int len = code.Length; switch(args[0][i]) {
			case 'B':
			case 'F':
			case 'P':
			case 'V':
			code = code + "1"; break;
			case 'C':
			case 'G':
			case 'J':
			case 'K':
			case 'Q':
			case 'S':
			case 'X':
			case 'Z':
			code = code + "2"; break;
			case 'D':
			case 'T':
			code = code + "3"; break;
			case 'L':
			code = code + "4"; break;
			case 'M':
			case 'N':
			code = code + "5"; break;
			case 'R':
			code = code + "6"; break;
			} string digit = code.Substring(len); if(digit.Length>0 && (i==0 || digit==prev)) code = code.Substring(0, len); if(args[0][i]!='H' && args[0][i]!='W') prev = digit; } while(code.Length<4) code = code + "0"; 
return code;
		}
	}
	/*<summary>Returns a string that consists of repeated spaces.</summary>*/
	class Space:IFunction,IFormatter {
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo() { return "<rsb:info title='SPACE(repeatcount)' desc='Returns the string that consists of repeated spaces.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='repeatcount' desc='The number of spaces.' required='true' /><output desc='The string of spaces.'/></rsb:info>"; }
		/// <summary>
		/// An unparsable or negative count gives an empty string rather than an error. A null
		/// argument returns "" before parsing.
		/// </summary>
		public override string Evaluate(string[] args) { if(!(args.Length == 1)){throw ErrorFactory.L((HttpUtil.pL(this)),"You must set one parameter.");} if(args[0]==null) return ""; int count = 0; try { count = int.Parse(args[0]); } catch(System.Exception ){} string result = "";
while(count-- >0) result += " "; return result;
		}
	}
	/*<summary>Returns the square root of the specified expression.</summary>*/
	class SquareRoot:IFunction,IFormatter {
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo() { return "<rsb:info title='SQRT ( float_expression )' desc='Returns the square root of the specified float value.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square root of the specified float expression.' xs:type='double'/></rsb:info>"; }
		/// <summary>
		/// Only the first argument is read, and any extra arguments are ignored. A negative input
		/// passes through to Math.Sqrt unchecked.
		/// </summary>
		public override string Evaluate(string[] args) { if(!(args.Length >= 1)){throw ErrorFactory.L("SQRT","You must set one parameter.");} double[] value  = new double[1]; if(!NumericConverter.U(args[0],value)){NumericConverter.Y("SQRT",args[0]);} return System.Math.Sqrt(value[0])+"";}
	}
	/*<summary>Returns the square of the specified float value</summary>*/
	class Square:IFunction,IFormatter {
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo() { return "<rsb:info title='SQUARE ( float_expression )' desc='Returns the square of the specified float value.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square of the specified float value.' xs:type='double'/></rsb:info>"; }
		/// <summary>
		/// Only the first argument is read, and any extra arguments are ignored.
		/// </summary>
		public override string Evaluate(string[] args) { if(!(args.Length >= 1)){throw ErrorFactory.L("SQUARE","You must set one parameter.");} double[] value  = new double[1]; if(!NumericConverter.U(args[0],value)){NumericConverter.Y("SQUARE",args[0]);} return (value[0]*value[0])+"";}
	}
	/*<summary>STARTSWITH returns whether expression starts with another expression.</summary>*/
	class StartsWith:IFunction,IFormatter {
		static private StartsWithFormatter formatter = new StartsWithFormatter();
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo()
		{ return "<rsb:info title='STARTSWITH(character_expression, character_prefix)' desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='character_prefix' desc='The character prefix to search for.' req='true'/><output desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.' xs:type='int'/></rsb:info>"; }
		/// <summary>
		/// The prefix and the two result strings are passed as formatter arguments, so the outcome
		/// is the text "1" or "0" and not a boolean.
		/// </summary>
		public override string Evaluate(string[] args) { if(!(args.Length == 2)){throw ErrorFactory.L((HttpUtil.pL(this)),"Two parameters are required.");} var result = formatter.Evaluate(args[0], new string[] { args[1], "1", "0" }); return result;}
	}
	/*<summary>Returns character data, converted from numeric or approximate numeric data. </summary>*/
	class Str:IFunction,IFormatter {

		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo() { return "<rsb:info title='STR ( float_expression [ , integer_length [ , integer_decimal ] ] )' desc='Returns the character data converted from the numeric data. For example, STR(123.45, 6, 1) returns 123.5.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression.' req='true' /><input name='length' desc='The optional total length to return. This includes decimal point, sign, digits, and spaces. The default is 10.'/><input name='decimal' desc='The optional number of places to the right of the decimal point. The decimal must be less than or equal to 16.'/><output desc='The string.'/></rsb:info>"; }
		/// <summary>
		/// Builds the text right to left in budget order: sign, whole digits, point, then decimals,
		/// each taking from length. Example: STR(-12.345, 7, 2) takes one for the sign (6 left),
		/// two for "12" (4 left), one for the point (3 left), and then min(3, 2) = 2 places, giving
		/// "-12.35". When the whole part has more digits than length allows, the result is length
		/// asterisks instead of a truncated number. A length of zero returns null. Decimals above
		/// 16 are clamped to 16. With no third argument, or with decimals of 0, only the sign and
		/// whole digits are returned. A fraction that rounds up to 1 at the places shown (or, with
		/// no or zero decimals, one of .5 or more) raises the whole part by one first, so the carry
		/// reaches it. Then the fraction is rounded to places
		/// and 1 is added, so that when it is scaled to places digits its leading zeros survive as
		/// text. Substring(1, places) cuts off the added "1". For example, a fraction of 0.05
		/// with two places gives 105, which becomes "05".
		/// </summary>
		public override string Evaluate(string[] args) { if(!(args.Length >= 1)){throw ErrorFactory.L("STR","You must set one parameter.");} if(!(args.Length <= 3)){throw ErrorFactory.L("STR","You can set at most three parameters.");} var number  = 0.0d; try { number = double.Parse(args[0]); } catch(System.Exception) { throw ErrorFactory.L("STR","You must provide a number to convert."); } var length  = 10; if(args.Length > 1) { length = -1; try { length = int.Parse(args[1]); } catch(System.Exception){} if(length < 0) throw ErrorFactory.L("STR","You must specify a positive number for the length.");} if(length == 0) return null; var decimals  = -1; if(args.Length > 2) { try { decimals = int.Parse(args[2]); } catch(System.Exception){} if(decimals < 0) throw ErrorFactory.L("STR","You must provide a positive number for the decimal parameter."); if(decimals > 16) decimals = 16; } var sign  = ""; if(number < 0) { sign = "-"; number = System.Math.Abs(number); length -= 1; } var shown  = System.Math.Min(decimals, length - (((long)System.Math.Floor(number)) + "").Length - 1); if(decimals <= 0 ? number % 1.0d >= 0.5d : shown > 0 && System.Math.Round(number % 1.0d, System.Math.Min(shown, 15)) >= 1.0d) number = System.Math.Floor(number) + 1.0d; var whole  = (long)System.Math.Floor(number); var digits  = ""; if((whole + "").Length > length) { while(length-- > 0) { digits += "*"; } return digits; } digits = whole + ""; length -= digits.Length; if(decimals <= 0) return sign + digits; if(length <= 1) return sign + digits; length -= 1; digits += "."; var fraction  = number % 1.0d; var places  = System.Math.Min(length, decimals); fraction = System.Math.Round(fraction, places); return sign + digits + ((long)System.Math.Round((fraction + 1) * System.Math.Pow(10, places))).ToString().Substring(1, places);}
	}
	/*<summary>STUFF() deletes a number of characters at a start position and inserts another string at the same place.</summary>*/
	class Stuff:IFunction,IFormatter {
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo() { return "<rsb:info title='STUFF(character_expression , integer_start , integer_length , replaceWith_expression)' desc='Inserts a string into another string. It deletes the specified length of characters in the first string at the start position and then inserts the second string into the first string at the start position.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The string expression.' req='true' /><input name='start' desc='The integer value that specifies the location to start deletion and insertion. If start or length is negative, null is returned. If start is longer than the string to be modified, character_expression, null is returned.' req='true' /><input name='length' desc='The integer that specifies the number of characters to delete. If length is longer than character_expression, deletion occurs up to the last character in replaceWith_expression.' req='true' /><input name='replaceWith_expression' desc='The expression of character data that will replace length characters of character_expression beginning at the start value.' req='true' /><output desc='The new string.'/></rsb:info>"; }
		/// <summary>
		/// Start is one-based and is moved to zero-based before it is checked. A start that is
		/// below 1 or past the last character, or a negative length, returns null rather than
		/// throwing. The deleted span is clamped to the end of the text, so STUFF("abc", 2, 10,
		/// "X") gives "aX". A null text returns null before the numbers are parsed.
		/// </summary>
		public override string Evaluate(string[] args) { if(args == null || !(args.Length == 4)){throw ErrorFactory.L((HttpUtil.pL(this)),"You must set four parameters.");} if(args[0]==null) return null; var text  = args[0]; var replacement  = args[3]; int start = 0; try { start = int.Parse(args[1]) - 1; } catch(System.Exception ){ throw ErrorFactory.L(HttpUtil.pL(this), "You must specify an integer for the start position."); } int length = 0; try { length = int.Parse(args[2]); } catch(System.Exception ){ throw ErrorFactory.L(HttpUtil.pL(this), "You must specify an integer for the length."); } if(start < 0 || start >= text.Length || length < 0) return null; return StringUtil.Q(text,0,start)+replacement+StringUtil.N(text, System.Math.Min(text.Length, start + length));}
	}
	/*<summary>SUBSTRING returns part of a character string.</summary>*/
	class Substring:IFunction,IFormatter {
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo() { return "<rsb:info title='SUBSTRING(expression,integer_start,integer_length)' desc='Returns the part of the string with the specified length; starts at the specified index.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expression' desc='The character string.' req='true' /><input name='start' desc='The positive integer that specifies the start index of characters to return.' req='true'/><input name='length' desc='The positive integer that specifies how many characters will be returned.' req='true'/><output desc='The part of the string.'/></rsb:info>"; }
		/// <summary>
		/// Start is one-based. An unparsable or non-positive start is treated as 1, and a start
		/// past the end returns an empty string. The end is clamped to the text length, so
		/// SUBSTRING("abc", 2, 10) gives "bc". An unparsable length becomes -1 and is reported as
		/// not positive. Order matters here: a start past the end returns "" before length is ever
		/// checked.
		/// </summary>
		public override string Evaluate(string[] args) { if(args == null || !(args.Length == 3)){throw ErrorFactory.L((HttpUtil.pL(this)),"You must set three parameters.");} if(args[0]==null) return null; var text  = args[0]; int start = -1; try { start = int.Parse(args[1]) - 1; } catch(System.Exception ){}if(start < 0) start = 0; if(start >= text.Length) return ""; var length  = -1; try { length = int.Parse(args[2]); } catch(System.Exception ){} if(length < 0) throw ErrorFactory.L((HttpUtil.pL(this)),"You must specify a positive number for the length."); return StringUtil.Q(text, start, System.Math.Min(text.Length, start + length)); }
	}
	/*<summary>SYSDATETIME() returns the current time stamp of the database</summary>*/
	class SysDateTime:CurrentTimestampFunction,IFormatter {
		/*<summary>Gets the sql part information string.</summary>*/
		public override string Describe()
		{ return "<rsb:info title='SYSDATETIME()' desc='Returns the current time stamp as a datetime value of the database system. It is equal to GETDATE and CURRENT_TIMESTAMP.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='Returns the current time stamp of the database system.' xs:type='datetime'/></rsb:info>"; }
	}
	/*<summary>Returns the tangent of the input expression.</summary>*/
	class Tangent:IFunction,IFormatter {
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo() { return "<rsb:info title='TAN ( float_expression )' desc='Returns the tangent of the input expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The tangent of the input expression.' xs:type='double'/></rsb:info>"; }
		/// <summary>
		/// Only the first argument is read, and any extra arguments are ignored.
		/// </summary>
		public override string Evaluate(string[] args) { if(!(args.Length >= 1)){throw ErrorFactory.L("TAN","You must set one parameter.");} double[] value  = new double[1]; if(!NumericConverter.U(args[0],value)){NumericConverter.Y("TAN",args[0]);} return System.Math.Tan(value[0])+"";}
	}
	/*<summary>	Returns a time value with the specified precision.</summary>*/
	class TimeFromParts:IFunction,IFormatter {
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo() { return "<rsb:info title='TIMEFROMPARTS(integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the time value for the specified time and with the specified precision.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><input name='seconds' desc='The integer expression specifying the seconds.' req='true'/><input name='fractions' desc='The integer expression specifying the fractions of the second.' req='true'/><input name='precision ' desc='The integer expression specifying the precision of the fraction.' req='true'/><output desc='The datetime value for the specified time and with the specified precision.' xs:type='datetime'/></rsb:info>"; }
		/// <summary>
		/// Checks the range of hour, minute, second and precision (0 to 7), but not of fraction.
		/// The parts are joined without zero padding, so 9, 5 and 3 give "9:5:3". The fraction text
		/// is padded on the right with zeros up to precision, or cut to its first precision digits.
		/// Examples: fraction 5 with precision 3 gives ".500", and fraction 12345 with precision 2
		/// gives ".12". A precision of 0 drops the fraction and its point entirely.
		/// </summary>
		public override string Evaluate(string[] args) { if(!(args.Length == 5)){throw ErrorFactory.L((HttpUtil.pL(this)),"You must set five parameters.");} int hour = 0; try { hour = int.Parse(args[0]); } catch(System.Exception ){ throw ErrorFactory.L(HttpUtil.pL(this), "Hour is not a valid value."); } int minute = 0; try { minute = int.Parse(args[1]); } catch(System.Exception ){ throw ErrorFactory.L(HttpUtil.pL(this), "Minutes is not a valid value."); } int second = 0; try { second = int.Parse(args[2]); } catch(System.Exception ){ throw ErrorFactory.L(HttpUtil.pL(this), "Seconds is not a valid value."); } int fraction = 0; try { fraction = int.Parse(args[3]); } catch(System.Exception ){ throw ErrorFactory.L(HttpUtil.pL(this), "Fraction is not valid."); } int precision = 0; try { precision = int.Parse(args[4]); } catch(System.Exception ){ throw ErrorFactory.L(HttpUtil.pL(this), "Precision parameter is not valid."); } if( !(hour >= 0 && hour <= 23)){throw new ConfigException(HttpUtil.pL(this), "Value of hour does not fall into the valid range.");} if( !(minute >= 0 && minute <= 59)){throw new ConfigException(HttpUtil.pL(this), "Value of minute does not fall into the valid range.");} if( !(second >= 0 && second <= 59)){throw new ConfigException(HttpUtil.pL(this), "Value of seconds does not fall into the valid range.");} if( !(precision >= 0 && precision <= 7)){throw new ConfigException(HttpUtil.pL(this), "Value of precision does not fall into the valid range.");} var result  = "" + hour + ":" + minute + ":" + second; var fractionText  = "" + fraction; if(precision > fractionText.Length) { for(var pad = precision - fractionText.Length;pad > 0; pad--) { fractionText = fractionText + "0"; } } else { if(precision <= 0) { fractionText = ""; } else { fractionText = StringUtil.Q(fractionText, 0, precision); } } if(fractionText.Length > 0) { result = result + "." + fractionText; } return result;}
	}
	/*<summary>Converts the value of this instance to its equivalent string representation.</summary>*/
	class ToStringValue:IFunction,IFormatter {
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo() { return "<rsb:info title='TOSTRING(string_value1)' desc='Converts the value of this instance to its equivalent string representation.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_value1' desc='The string to be converted.' req=true/><output desc='The string value.' /></rsb:info>"; }
		/// <summary>
		/// Never throws. A null or empty argument list gives an empty string, and any arguments
		/// after the first are ignored.
		/// </summary>
		public override string Evaluate(string[] args) { if(args != null && args.Length > 0) return args[0]; return "";}
	}
	/*<summary>Returns a character expression after removing leading and trailing blanks.</summary>*/
	class Trim:IFunction,IFormatter {
		static private TrimFormatter formatter = new TrimFormatter();
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo()
		{ return "<rsb:info title='TRIM(character_expression)' desc='Returns the character expression with leading and trailing blanks removed.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with leading and trailing blanks removed.'/></rsb:info>"; }
		/*<summary>Removes leading and trailing white spaces from an string.</summary>*/
		public override string Evaluate(string[] args) { if(!(args.Length == 1)){throw ErrorFactory.L((HttpUtil.pL(this)),"You must set one parameter.");} return formatter.Apply(args[0], new string[0]);}
	}
	/*<summary>Returns the integer value, as defined by the Unicode standard, for the first character of the input expression.</summary>*/
	class Unicode:IFunction,IFormatter {
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo() { return "<rsb:info title='UNICODE(ncharacter_expression)' desc='Returns the integer value defined by the Unicode standard of the first character of the input expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='ncharacter_expression' desc='The Unicode character expression.' req=true/><output desc='The integer code as defined by the Unicode standard of the first character.' xs:type='int'/></rsb:info>"; }
		/// <summary>
		/// Reads a single UTF-16 code unit, so a character outside the basic plane yields its high
		/// surrogate. A null argument or an empty string gives "0".
		/// </summary>
		public override string Evaluate(string[] args) { if(!(args.Length == 1)){throw ErrorFactory.L((HttpUtil.pL(this)),"You must set one parameter.");} if(args[0]==null || args[0].Length == 0) return "" + 0; return "" + ((int)args[0][0]);}
	}
	/*<summary>Returns a character expression after converting lowercase character data to uppercase.</summary>*/
	class Upper:IFunction,IFormatter {
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo() { return "<rsb:info title='UPPER ( character_expression )' desc='Returns the character expression with lowercase character data converted to uppercase.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><output desc='The string in uppercase.'/></rsb:info>"; }
		/// <summary>
		/// A null argument is passed through as null.
		/// </summary>
		public override string Evaluate(string[] args) { if(!(args.Length == 1)){throw ErrorFactory.L("upper","You must set one parameter.");} if(args[0]==null) return null; return args[0].ToUpper();}
	}
	/*<summary>Extracts values from an XML document with an XPath and joins them with a separator.</summary>*/
	class XmlExtract:IFunction,IFormatter {
		static private XPathFlattenFormatter formatter = new XPathFlattenFormatter();
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo()
		{ return "<rsb:info title='XML_EXTRACT(xml, xpath [, separator])' desc='Extracts an XML document using the specified XPath to flatten the XML. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='xml' desc='The XML document to extract.' required='true'/><input name='xpath' desc='The XPath used to select the nodes. The nodes selected will be returned in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. If this is not specified, the separator will be a comma.' default=','/><output desc='The result of adding the specified parameter value to the attribute value.' xsi:type='string'/></rsb:info>"; }
		/// <summary>
		/// Drops the XML argument and passes the XPath and the optional separator on to the
		/// formatter in their original order.
		/// </summary>
		public override string Evaluate(string[] args) { if(!(args.Length >= 2)){throw ErrorFactory.L("FLATTENXML","You must set at least two parameters.");} var rest  = new string[args.Length - 1]; for(var i = 1;i < args.Length; i++) { rest[i - 1] = args[i]; } var result  = formatter.Evaluate(args[0], rest); return result;}
	}
	/*<summary>YEAR () returns the year part of the specified date.</summary>*/
	class Year:IFunction,IFormatter {
		static private YearFormatter formatter = new YearFormatter();
		/*<summary>Gets the sql part information string.</summary>*/
		public string GetInfo()
		{ return "<rsb:info title='YEAR(date)' desc='Returns the integer that specifies the year of the specified date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that specifies the year of the specified date.' xs:type='int'/></rsb:info>"; }
		public override string Evaluate(string[] args) { if(!(args.Length == 1)){throw ErrorFactory.L("YEAR","You must set one parameter.");} return formatter.Apply(args[0], new string[0]);}
	}
    /*<summary>Execute a stored procedure.</summary>*/
	class ExecuteProcedure:ProcedureBase,ICommand {
		public string GetInfo()
		{ return "<rsb:info desc='Execute a stored procedure.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/><input name='procedure' desc='The name of the procedure to be executed.' req='true'/><output name='*' desc='The results returned by the stored procedure.'/></rsb:info>"; }
		/// <summary>
		/// The connection string is read from the "connection" input that the info string marks as
		/// required.
		/// </summary>
		public void Run(ConnectionHandle context) {StoredProcedureRunner.h(this, context, context.bV("connection")); }
	}
    /*<summary>Gets deleted rows for a table.</summary>*/
	class DeletedRows:ProcedureBase,ICommand {
		public string GetInfo()
		{ return "<rsb:info desc='Gets deleted rows for a table.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/><output name='*' desc='The results returned by the stored procedure.'/></rsb:info>"; }
		public void Run(ConnectionHandle context) {DeletedRowsReader.h(this, context, context.bV("connection")); }
	}
    /*<summary>Gets the column definition for a given entity.</summary>*/
	class TableColumns:ProcedureBase,ICommand {
		public string GetInfo()
		{ return "<rsb:info desc='Gets the column descriptor for the table specified. Uses the internal cache if applicable.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name=table desc='The table for which to list the columns.' req='true'/><input name=listpseudocolumns desc='Should be listing pseudo column?' value='TRUE, FALSE' def='FALSE'/><output name='*:*' desc='The column listing.'/></rsb:info>"; }
		public void Run(ConnectionHandle context) {ColumnLister.O(this, context, context.bV("connection")); }
	}
    /*<summary>Gets the available tables and views.</summary>*/
	class TableList:ProcedureBase,ICommand {
		public string GetInfo()
		{ return "<rsb:info desc='Gets the tables available in the provider.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='tableorview' desc='The types (tables or views) that should be listed.' def='ALL' values='ALL, TABLES, VIEWS'/><output name='*:*' desc='The table listing.'/></rsb:info>"; }
		public void Run(ConnectionHandle context) {TableLister.P(this, context, context.bV("connection")); }
	}
    /*<summary>Tests the connection string by attempting to establish a connection with the specified connection string.</summary>*/
	class TestConnection:ProcedureBase,ICommand {
		public string GetInfo()
		{ return "<rsb:info desc='Tests the connection string parameter by attempting to establish a connection.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name=failwitherror desc='Whether or not the operation should throw an exception if attempt to connect fails.' def='true'/><output name='result' desc='True or False to indicate if the connection attempt succeded or failed.'/></rsb:info>"; }
		public void Run(ConnectionHandle context) {ConnectionTester.P(this, context, context.bV("connection")); }
	}
	/// <summary>
	/// Position starts at -1 and TimeoutSeconds at 60. Every string field starts as null.
	/// </summary>
	class ConnectionSettings {
		public int Position = -1;
		public string Text = null;
		public string Label = null;
		public string Name = null;
		public string Owner = null;
		public string Origin = null;
		public string Source = null;
		public int TimeoutSeconds = 60;
		public string Prefix = null;
		public string Detail = null;
		public string Title = null;
		public string Extra = null;
		public string Info = null;
		public string Extent = null;
		public string Part = null;
		public string Holder = null;
		/// <summary>
		/// The three mode values are 0, 1 and 2.
		/// </summary>
		static public int ModeNone = 0;
		static public int ModeFirst = 1;
		static public int ModeLast = 2;
	}
	sealed class ExportOptions {
		public bool Flagged = false;
		public bool Buffered = false;

		/// <summary>
		/// Filter alone defaults to null. Pattern defaults to "*" and the other strings to empty.
		/// </summary>
		public string Filter  = null;
		public string Separator  = "";
		public string Wrapper  = "";
		public string Pattern  = "*";
		public string Marker  = "";
		public bool Enabled  = false;
		public string Quote  = "";
		public string Escape  = "";
		public string Delimiter  = "";
		public string Terminator  = "";
		public string Header  = "";
		public string Footer  = "";
		public string Format  = "";
		public string Culture  = "";
		public string Heading  = "";

		public ObjectList Options  = new ObjectList();
		/// <summary>
		/// Strict and Trimmed default to true, while the other flags default to false.
		/// </summary>
		public bool Strict  = true;
		public bool Trimmed  = true;
		public NameMap Catalog = new NameMap();
	}
}
