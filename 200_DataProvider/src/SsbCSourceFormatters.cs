/*
 * A set of formatters: each turns one attribute value plus a string array of arguments into a
 * string, and each has a GetRootName that returns an rsb:info markup block describing its call
 * form, parameters and output. Most do their work in Format; the hash formatters override Apply
 * and hand an algorithm name to the inherited ComputeHash, and PrintFormatter works on every value
 * of a repeating attribute through ResolvePath. Missing required arguments raise
 * DetailedException, while optional ones fall back to defaults written into each method. Parsing,
 * slicing and numeric work go through the StringUtil, StringSlicer and DecimalHelper helpers. The
 * only instance field declared here is SqlEscapeFormatter's dbType, which Format sets before
 * EncodeChar reads it.
 */
namespace DataProvider {
	using System;
	using System.Collections.Generic;
	using Regex = System.Text.RegularExpressions.Regex;
	using CultureInfo = System.Globalization.CultureInfo;
	using RegexOptions = System.Text.RegularExpressions.RegexOptions;
	/// \brief MD5 hash formatter.
		internal class Md5HashFormatter : HashFormatter, IPathResolver   {
		/// <summary>
		/// Returns the descriptive rsb:info block. The title shows the call syntax, each input
		/// element names a parameter with its default, and the output element describes the result;
		/// nothing in it is computed.
		/// </summary>
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | md5hash([converttobase64])]' desc='Computes the MD5 hash of the attribute value.'>" +
					"<input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' />" +
					"<ns prefix=Miscellaneous    name=http://www.provider.example/formatters/misc />" +
					"<output desc='The base 64 encoded MD5 hash.'/>" +
					"</rsb:info>";
					
					return info;

				
		}
		
		/// <summary>
		/// Passes "MD5" as the algorithm name to the inherited ComputeHash. The args array goes
		/// through unchanged, so the optional base64 flag reaches ComputeHash as given.
		/// </summary>
		public  override  string       Apply(string   value, string      [] args)
		{
			string result;
				result = ComputeHash(value, args, "MD5");
	       return  result;
		}
		
		
	}

	/// \brief Date month formatter.
		internal class MonthFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					// The title is built from StringUtil.xf(this) rather than written as fixed
					// text, so it follows whatever that call returns for this instance.
					string info = "<rsb:info title='[rss:attr | " +  StringUtil.xf(this) + "([inputformat])]' desc='Returns the month component expressed as a value between 1 and 12 of the date represented by the attribute value.'>" +
					"<ns prefix='Date'           name=http://www.provider.example/formatters/date />" +
					"<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" +
					"<output desc='The number representation of the month of the year.'/>" +
					"</rsb:info>";
					
					return info;

				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			string   inputFormat;
			      DateTimeParser date;
				  string   result;
				try   {
					// inputFormat stays null when no argument is given, and null is what
					// StringUtil.tt receives as its third argument in that case.
					inputFormat = null;
					if (args != null && args.Length > 0)  {
						inputFormat = args[0];
					}
					date = StringUtil.tt(value, DateTimeParser.E(), inputFormat);
					result = StringUtil.vx(date.l());
				}
				catch   (Exception   ex) {
					// Any exception from parsing or formatting is rethrown as a DetailedException
					// built from StringUtil.xf(this) and StringUtil.xB(ex). Callers therefore see
					// a single exception type whatever failed inside.
					throw   new   DetailedException(StringUtil.xf(this), StringUtil.xB(ex));
				}
	       return  result;
		}
		
		
	}

	/// \brief Math multiply formatter.
		internal class MultiplyFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | " +  StringUtil.xf(this) + "([value])]' desc='Returns the result of multiplying the numeric attribute value with the specified value of the parameter.'>" +
					"<ns prefix=Math             name=http://www.provider.example/formatters/math />" +
					"<input name='value' desc='The optional numeric value to multiply the numeric attribute value by. Default is 2.' default='2'/>" +
					"<output desc='The results of multiplying the numeric attribute value with the specified parameter value.'/>" +
					"</rsb:info>";
					
					return info;

				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			NumericValue   number;
			NumericValue   multiplier;
			  string   result;
				// The attribute value is parsed with NumericValue.Q as the second argument to
				// ParseDecimal.
				number = DecimalHelper.ParseDecimal(value, NumericValue.Q);
				// The multiplier defaults to 2 when there are no arguments. When args[0] exists,
				// it is parsed with that 2 passed as the second argument, so a value of "5" with
				// no arguments goes through number.Y with 2.
				multiplier = NumericValue.Dg(2L);
				
				if (args != null && args.Length > 0) 
				    {
				    	multiplier = DecimalHelper.ParseDecimal(args[0], multiplier);
				    }
				result = DecimalHelper.FormatDecimal(number.Y(multiplier));
		       return  result;
		}
		
		
	}

	/// \brief NotEquals formatter.
		internal class NotEqualsFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | notequals(value[, notequals][, equals])]' desc='Compares the attribute value with the first parameter value. Returns true (or notequals) if they are not equal and false (or equals) if they are.'>" +
					"<ns prefix=String         name=http://www.provider.example/formatters/string />" +
					"<input name='value' desc='The string to compare with the attribute value.' required='true' />" +
					"<input name='notequals'    desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'true' />" +
					"<input name='equals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'false' />" +
					"<output desc='The string true/false or equals/notequals as described.'/>" +
					"</rsb:info>";
					
					return info;

				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			string notEqualsValue;
		      string equalsValue;
		      string   result;
				// At least one argument is required. This check reads args.Length before the null
				// tests on the lines that follow.
				if (!(args.Length >= 1))   {
					throw   new   DetailedException(StringUtil.xf(this), "You must set at least one parameter.");
				}
				
				// Optional return words default to "true" and "false". For value "x" with args
				// ["y"] the result is "true"; with args ["x", "diff", "same"] it is "same".
				notEqualsValue = args != null && args.Length > 1 ? args[1] : "true";
				equalsValue = args != null && args.Length > 2 ? args[2] : "false";
				// string.Equals(string) compares ordinally, so the match is case-sensitive: "ABC"
				// against "abc" takes the notequals branch.
				result = value.Equals(args[0]) ? equalsValue : notEqualsValue;
		       return  result;
		}
		
		
	}

	/// \brief No white space string manipulation formatter.
		internal class NoWhitespaceFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | nowhitespace() ]' desc='Removes the white space from the string represented by the atttribute value.'>" +
					"<ns prefix=String         name=http://www.provider.example/formatters/string />" +
					"<output desc='The string without the space.'/>" +
					"</rsb:info>";
					
					return info;

				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			  string   result;
				// The pattern removes every run of whitespace, line breaks included, so "a b\tc\n"
				// becomes "abc".
				result = Regex.Replace(value, "\\s+", "", RegexOptions.IgnoreCase | RegexOptions.Multiline);
		       return  result;
		}
		
		
	}

	/// \brief OR formatter.
		internal class OrFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | or(value)]' desc='Returns the OR of two values.  The values provided on each side must be 1/0, yes/no or true/false.'>" +
					"<ns prefix=Math             name=http://www.provider.example/formatters/math />" +
					"<input name='value' desc='The boolean value to compare by.' required='true' />" +
					"<output desc='The binary OR of the two inputs.'/>" +
					"</rsb:info>";
					
					return info;

				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			Exception   lastError;
				// One argument is required: the attribute value is one operand of the OR and
				// args[0] is the other.
				if (!(args.Length >= 1))   {
					throw   new   DetailedException(StringUtil.xf(this), "You must provide at least one parameter.");
				}
				
				try  {
					// The attribute value is tested first, and "true" is returned at once without
					// looking at args[0]. An exception here is caught, so args[0] can still decide
					// the result.
					if (StringUtil.tX(value, false))  {
					    return  "true";
					}
				}
				catch   (Exception   ex) {
					lastError = ex;
				}
				
				try   {
					if (StringUtil.tX(args[0], false)) {
						return   "true";
					}
				}
				catch   (Exception   ex) {
					lastError = ex;
				}
				
				// Reached when neither operand passed the test, including when both tests threw.
				return   "false";
			
		}
		
		
	}

	/// \brief Path combine formatter.
		internal class PathCombineFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | pathcombine(path)]' desc='Combines two path strings.'>" +
					"<ns prefix='Path'           name='http://www.provider.example/formatters/path' />" +					
					"<input name='path' desc='The path to be combined with the path represented by the attribute value.' required='true'/>" +
					"<output desc='The combined path.' />" +
					"</rsb:info>";
					
					return info;

				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			string basePath, path;
		      string   []   segments;
		      int   i;
		      string   result;
				if (!(args.Length >= 1))   {
				    throw   new   DetailedException(StringUtil.xf(this), "You must set one parameter.");
				}
				
				basePath = value;
				path = args[0];
				
				// A path beginning with '/' is returned as it is, and the base value is ignored.
				if (path.StartsWith("/"))   {
					result = path;
				}
				else   {
					// A base beginning with '~' is combined by string operations alone and never
					// goes through GetFullPath.
					if (basePath.StartsWith("~")) {
						// Trailing '/' characters are trimmed so that appending "/" plus a segment
						// never produces "//"; "~/a/b/" becomes "~/a/b".
						basePath = TrimTrailing(basePath, '/');
						segments = StringSlicer.U(path, "/");
						for (i = 0; i < segments.Length; i++) {
							// A ".." segment passes basePath to StringSlicer.g with bounds 0 and
							// the index of its last '/'. For "~/a/b" that index is 4; other
							// segments are appended after a '/'.
							if (segments[i].Equals("..")) {
								basePath = StringSlicer.g(basePath, 0, basePath.LastIndexOf('/'));
							}
						else   {
							basePath = basePath + "/" + segments[i];
						}
					}
					// A trailing '/' on the given path is carried over to the result when the walk
					// leaves none.
					if (path.EndsWith("/") && !basePath.EndsWith("/"))	{
							basePath += "/";
						}
					} else   {
						// Other bases are merged by StringUtil.F and then passed to
						// Path.GetFullPath, which resolves a relative result against the current
						// working directory and collapses "." and ".." segments.
						basePath = StringUtil.F(basePath, path);
						basePath = System.IO.Path.GetFullPath(basePath);
					}
					result = basePath;
				}
				
		       return  result;
		}
		
		/// <summary>
		/// Walks backward from the end and shortens the result by one character for each trailing
		/// trimChar, stopping at the first other character. "~/a//" with '/' takes two steps and
		/// yields "~/a".
		/// </summary>
		private string TrimTrailing(string value, char trimChar) {

			string result = value;
			for (int i=value.Length-1; i>=0; i--) {
				if (value[i]==trimChar) {
					result = StringSlicer.g(result, 0, result.Length-1);
            
				  } 
				else   {
				  break;
				}
          }
          return result;
		}
	}

	/// \brief Percentage formatter.
		internal class PercentageFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | percentage([integer_count])]' desc='Returns the numeric value formatted as a percentage.'>" +
					"<ns prefix=String         name=http://www.provider.example/formatters/string />" +
					"<input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed.' default='2'/>" +
					"<output desc='The original value formated as a percentage.'/>" +
					"</rsb:info>";
					
					return info;

				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			int decimalPlaces;
		      NumericValue   number;
		      CurrencyFormat   format;
		      string   result;
				// Two decimal places is the default. A negative parsed count skips the two
				// format.F and format.H calls, so the format keeps whatever settings
				// CurrencyFormat.C gave it.
				decimalPlaces = 2;
				if (args != null && args.Length > 0) {
				    decimalPlaces = StringUtil.tk(args[0], 2);
				}
				
				number = DecimalHelper.ParseDecimal(value, NumericValue.Q);
				// A fixed en-US culture, created with user overrides turned off, keeps the output
				// independent of the machine's regional settings.
				format = CurrencyFormat.C(new CultureInfo("en-US", false));
				if (decimalPlaces >= 0)    {
					format.F(decimalPlaces);
					format.H(decimalPlaces);
				}
				result = format.g(number);
		       return  result;
		}
		
		
	}

	/// \brief Platform miscellaneous formatter.
		internal class PlatformFormatter : BooleanFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='platform([detail])' desc='Returns various aspects of the current runtime.'>" +
					"<input name='detail' desc='The optional information sought about the platform. If detail is not specified, Java or .NET is returned. The allowed values are osname, osversion, version, username.' values='osname, osversion, version, username'/>" +
					"<output desc='The platform information.'/>" +
					"</rsb:info>";
					
					return info;

				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			string result = "";
		      string   detail;
				// With no arguments, or when StringUtil.vO(detail) holds, the result is ".net".
				if (!(args.Length >= 1))   {
					result = ".net";
					return   result;
				}
				
				detail = args[0];
				if (StringUtil.vO(detail))  {
					result = ".net";
					return   result;
				}
				
				// Lower-casing makes the detail names case-insensitive. "majorversion" is also
				// accepted here even though the info block does not list it, and any unrecognised
				// name falls through to ".net".
				detail = detail.ToLower();
				if (detail.Equals("version")) {
				   result = Environment.Version.ToString();
				   
				}
				else   {
					if (detail.Equals("osversion")) {
						result = Environment.OSVersion.Version.ToString();
					} 
		      	   else   {
						if (detail.Equals("osname")) {
							// OSVersion.Platform is an enum, so its name is returned, for example
							// "Win32NT" or "Unix".
							result = Environment.OSVersion.Platform.ToString();   
						}
			      	   else   {
						if (detail.Equals("username")) {
							result = Environment.UserName;   
						}
						
				      	   else   {
						if (detail.Equals("majorversion")) {
							result = Environment.Version.Major.ToString(); 
						}
			      	   else   {
							result = ".net";
						}
					}
					}
					}
				}
		       return  result;
		}
		
		
	}

	/// \brief Print repeating values formatter.
		internal class PrintFormatter : IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | print([delim])]' desc='Returns a string with all the values of the attribute concatenated using the specified delimiter.'>" +
					"<ns prefix=String         name=http://www.provider.example/formatters/string />" +
					"<input name='delim' desc='The optional delimiter to separate values with. Default is a comma.' default=','/>" +
					"<output desc='The concatenated values.'/>" +
					"</rsb:info>";
					
					return info;

				
		}
		
		/// <summary>
		/// Receives all values of a repeating attribute at once, not a single value, and so
		/// implements IPathResolver directly rather than deriving from a formatter base.
		/// </summary>
		public   string       ResolvePath(string   [] values, string      [] args)
		{
			string delimiter, result = "";
		      int   i;
				// A null or empty value array throws rather than returning an empty string.
				if (values == null || values.Length < 1) {
					throw   new   DetailedException(StringUtil.xf(this), "Attribute value is required.");
				}
								
						delimiter = ",";
				if (args != null && args.Length > 0) {
				    delimiter = args[0];
				}
				
				result = "";
				for (i = 0; i < values.Length; i++)  {
					// The delimiter goes only between items: ["a", "b", "c"] with ";" gives
					// "a;b;c", and a single value comes back without a delimiter.
					result += values[i] + (i == values.Length-1 ? "" : delimiter);
				}
				
		       return  result;
		}
	}

	/// \brief PSV escape formatter.
		internal class PsvEscapeFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | psvescape()]' desc='Converts the attribute value to a PSV-escaped, single-line string.'>" +
					"<ns prefix=String         name=http://www.provider.example/formatters/string />" +
					"<output desc='A PSV-escaped version of the attribute value.'/>" +
					"</rsb:info>";
					
					return info;

				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			string result;
				result = StringUtil.xn(value);
		       return  result;
		}
		
		
	}

	/// \brief Random number miscellaneous formatter.
		internal class RandomIntegerFormatter : BooleanFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | " +  StringUtil.xf(this) + "([integer_value])]' desc='Returns a random integer between 0 and the parameter value.'>" +
					"<ns prefix=Math             name=http://www.provider.example/formatters/math />" +
					"<input name='value' desc='The optional value that limits the highest possible random integer. Default is 100.' default='100' />" +
					"<output desc='A random integer between 0 and the specified value.'/>" +
					"</rsb:info>";
					
					return info;

				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			// The upper limit defaults to 100. When args[0] is given it is parsed with 100 passed
			// as the second argument, and the result is handed to StringUtil.xw.
			int maxValue = 100;
		      string   result;
				if (args != null && args.Length > 0)  {
					maxValue = StringUtil.tk(args[0], 100);
				}
				result = StringUtil.vx(StringUtil.xw(maxValue));
		       return  result;
		}
		
		
	}

	/// \brief Random number variant formatter.
		internal class RandomIntegerVariantFormatter : RandomIntegerFormatter   {

	}

	/// \brief Random text miscellaneous formatter.
		internal class RandomTextFormatter : BooleanFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[ rss:attr | randomtext([integer_count])]' desc='Returns random text for the specified amount of characters.'>" +
					"<ns prefix=Miscellaneous    name=http://www.provider.example/formatters/misc />" +
					"<input name='count' desc='The optional number of characters to return. The default is 8.' default='8'/>" +
					"<output desc='The random text.'/>" +
					"</rsb:info>";
					
					return info;

				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			int   count = 8;
		      string   result;
		      int   i;
				
				// The count changes only when exactly one argument is given. An exception while
				// parsing it is swallowed, which leaves the default of 8.
				if (args.Length == 1) {
					try   {
						count = StringUtil.tk(args[0], 8);
					}
				catch   (Exception) {
				}
				}
				result = "";
				// The character base depends on the position: even positions add StringUtil.xw(10)
				// to 48 ('0'), odd positions divisible by 3 add xw(26) to 65 ('A'), and other odd
				// positions add it to 97 ('a'). For 8 characters the bases run digit, lower,
				// digit, upper, digit, lower, digit, lower.
				for (i=0; i<count; i++) {
					if (i % 2 == 0) {
						result += "" + ((char)(48 + StringUtil.xw(10)));
		      }
			else   {
						if (i % 3 == 0) {
							result += "" + ((char)(65 + StringUtil.xw(26)));
						}
			else   {
							result += "" + ((char)(97 + StringUtil.xw(26)));
						}
					}
				}
		       return  result;
		}
		
		
	}

	/// \brief Size formatter.
		internal class FileSizeFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | " + StringUtil.xf(this) + "([bytes])]' desc='Returns a readable, formatted size.'>  " +
			  "<input name='bytes' desc='The optional size in bytes.'/>  " +
			  "<output desc='The formatted size.'/></rsb:info>";
		return  info;
				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			string   result = "";
		      double   size;
			try  {
				size = double.Parse(value);
				// The thresholds are 1024 cubed, 1024 squared and 1024. For 1536 the value becomes
				// 1536/1024 = 1.5, formatted as "1.5 KB"; 5000000/1048576 ≈ 4.768 is formatted as
				// "4.77 MB".
				if (size >= 1073741824d)  {
					result = string.Format("{0:##.##}", (size / 1073741824d)) + " GB";
				}
				else   {
					if (size >= 1048576d)  {
						result = string.Format("{0:##.##}", (size / 1048576d)) + " MB";
					}
			      	   else   {
						if (size >= 1024d)  {
							result = string.Format("{0:##.##}", (size / 1024d)) + " KB";
						}
			      	   else   {
							// Values below 1024 use "{0:##}", which shows no decimal places.
							result = string.Format("{0:##}", size) + " Bytes";
						}
					}
				}
			}
			catch   (Exception   ex) {
				// Parse and format failures are rethrown as a DetailedException carrying the fixed
				// name "GetFileSize" and the original message.
				throw   new   DetailedException("GetFileSize", ex.Message);
			}
	       return  result;
		}
		
		
	}

		/// <summary>
		/// Declares no members of its own and inherits all of its behaviour from
		/// RegexMatchFormatter.
		/// </summary>
		internal class NoOpFormatterA : RegexMatchFormatter   {

	}

		/// <summary>
		/// Declares no members of its own and inherits all of its behaviour from
		/// RegexMatchFormatter.
		/// </summary>
		internal class NoOpFormatterB : RegexMatchFormatter   {

	}

	/// \brief Regex replace formatter.
		internal class RegexReplaceFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | regexreplace(search, replacewith[, integer_startat])]' desc='Replaces all occurrences of the regular expression pattern found in the attribute value with replacewith.'>" +
					"<ns prefix=String         name=http://www.provider.example/formatters/string />" +
					"<input name='search'        desc='The regular expression to search with.'   required=true />" +
					"<input name='replacewith'   desc='The text to replace the match with.'      required=true />" +
					"<input name='startat'       desc='The optional character index at which to start replacement. Default is 0.' default='0' />" +
					"<output                     desc='The regex replaced string.'/>" +
					"</rsb:info>";
					
					return info;
				
				
				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			int   startAt = 0;
		      string   head, tail;
		      Regex   regex;
		      string   result;
				// Both the pattern and the replacement are required; the start index is optional.
				if  (!(args.Length >= 2))  {
					throw   new   DetailedException(StringUtil.xf(this), "You must provide both the search string and the replacement text to regexreplace.");
				}
				
				// When StringUtil.vO(value) holds, the value is returned unchanged and the pattern
				// is never compiled.
				if (StringUtil.vO(value))  {
					result = value;
				}
				else {
				if (args.Length >= 3) {
					startAt = StringUtil.tk(args[2], 0);
				}
				// When StringUtil.vO(args[0]) holds, the replacement text itself becomes the
				// result, not the value.
				if (StringUtil.vO(args[0]))  {
					result = args[1];
				}
				else   {

					// The regex runs only on tail, and head is put back in front of it unchanged,
					// so matches inside head are kept.
					head = StringSlicer.g(value, 0, startAt);
					tail = StringSlicer.j(value, startAt);
					// A new Regex is built on each call. Multiline makes ^ and $ match at line
					// breaks inside tail as well as at its ends.
					regex = new Regex (args[0], RegexOptions.Multiline);
					tail = regex.Replace(tail, args[1]);
					result = head + tail;
				}
				}
		       return  result;
		}
		
		
	}

	/// \brief Remove formatter.
		internal class RemoveFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | remove(integer_index[, integer_count])]' desc='Deletes characters from the attribute value; begins at the zero-based index specified by the first parameter.'>" +
					"<ns prefix=String         name=http://www.provider.example/formatters/string />" +
					"<input name='index' desc='The position to begin deleting the characters.' required='true' />" +
					"<input name='count' desc='The optional number of characters to delete. If not provided all characters starting from the specified index will be deleted.' required='false' />" +
					"<output desc='The string that represents the attribute value after the specified number of characters has been deleted.'/>" +
					"</rsb:info>";
					
					return info;
				
				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			int index;
		      int   count;
		      string   result;
				// Index is required; count is optional.
				if (!(args.Length >= 1))  {
					throw   new   DetailedException(StringUtil.xf(this), "You must set at least one parameter.");
				}
				if (StringUtil.vO(value))  {
					result = "";
				}
				else   {
					// A negative index is raised to 0. An index at or past the end returns the
					// value untouched.
					index = System.Math.Max(StringUtil.tk(args[0], 0), 0);
					if (index >= value.Length)  {
						 result = value;
					}
			      	else   {
						// The count defaults to the full length, and the Min on the next lines
						// keeps it inside the string. For "abcdef" with index 2 and count 10,
						// Min(10, 4) = 4 characters are removed, giving "ab".
						count = args.Length > 1 ? StringUtil.tk(args[1], value.Length) : value.Length;
						if (count <= 0)  {
							result = value;
						}
						else   {
							result = value.Remove(index, System.Math.Min(count, value.Length - index));
						}
					}
				}
		       return  result;
		}
		
		
	}

	/// \brief Replace formatter.
		internal class ReplaceFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | replace(oldvalue, newvalue[, ishex])]' desc='Replaces all occurrences of the first parameter in the string represented by the attribute value with the value of the second parameter.'>" +
					"<ns prefix=String         name=http://www.provider.example/formatters/string />" +
					"<input name='oldvalue' desc='The string to be replaced.' required='true' />" +
					"<input name='newvalue' desc='The string to replace all occurrences of the first parameter.' required='true' />" +
					"<input name='ishex' desc='The optional boolean value specifying whether the first parameter is a hex representation of a character to replace. Default is false.' default='false' />" +
					"<output desc='The attribute value with all occurrences of the first parameter replaced with the value of the second parameter.'/>" +
					"</rsb:info>";
					
					return info;
				
				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			  string   result;
				// Both the old and the new value are required.
				if  (!(args.Length >= 2))  {
					throw   new   DetailedException(StringUtil.xf(this), "You must set at least one parameter.");
				}
				if (StringUtil.vO(value))  {
					result = value;
				}
				else {
				// When the third argument is "true" in any case, args[0] is read as a hex
				// character code and overwritten in the caller's array. "41" becomes code 65, the
				// character 'A'.
				if (args.Length > 2 && "true".Equals(args[2].ToLower()))  {
					args[0] = DecodeHexChar(args[0]);
				}
				if (StringUtil.vO(args[0]))  {
					result = args[1];
				}
				else   {
					value = StringUtil.ty(value, args[0], args[1]);
					result = value;
				}
				}
		       return  result;
		}
		
		private string DecodeHexChar(string value) {

			// Convert.ToInt32 with base 16 throws FormatException on non-hex text, and
			// Convert.ToChar throws OverflowException for codes above 0xFFFF.
			int code = System.Convert.ToInt32(value, 16);
			string result = System.Convert.ToChar(code).ToString();
			return result;
		}
	}

	/// \brief RFind formatter.
		internal class RFindFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | rfind(substring[, integer_startindex]) ]' desc='Returns the highest zero-based index at which the substring is found in the attribute value.'>" +
					"<ns prefix=String         name=http://www.provider.example/formatters/string />" +
					"<input name='substring' desc='The string to search for in the original value.' required='true' />" +
					"<input name='startindex' desc='The optional index at which to start the search.' />" +
					"<output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/>" +
					"</rsb:info>";
					
					return info;
				
				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			int   startIndex;
		      string   result;
				if  (!(args.Length >= 1))  {
					throw   new   DetailedException(StringUtil.xf(this), "You must set at least one parameter.");
				}
				// The start index defaults to the last position and is clamped into the range 0 to
				// Length-1. For "abcabc", a requested 99 becomes 5.
				startIndex = args.Length > 1 ? StringUtil.tk(args[1], value.Length - 1) : value.Length - 1;
				startIndex = System.Math.Min(startIndex, value.Length - 1);
				startIndex = System.Math.Max(startIndex, 0);
				// LastIndexOf searches backward from startIndex. For "abcabc" with "bc" from 5 the
				// result is "4", and -1 is returned when nothing is found.
				result = StringUtil.vx(value.LastIndexOf(args[0], startIndex));
		       return  result;
		}
		
		
	}

	/// \brief RJust formatter.
		internal class RJustFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | rjust(integer_width[, character])]' desc='Returns the right-justified attribute value in a string of length specified by the second parameter. Padding is done using the fillchar specified by the first parameter.'>" +
					"<ns prefix=String         name=http://www.provider.example/formatters/string />" +
					"<input name='width'     desc='The total width of the output string.' required='true'/>" +
					"<input name='character' desc='The optional character used for padding, if not specified this defaults to a space.' default=' ' />" +
					"<output desc='The string right justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/>" +
					"</rsb:info>";
					
					return info;
				
				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			char   padChar = ' ';
		      int   width, absWidth, padCount;
		      string   padding;
		      int   i;
		      string   result;
				if  (!(args.Length >= 1))  {
					throw   new   DetailedException(StringUtil.xf(this), "You must set at least one parameter.");
				}
				if  (args.Length > 1)  {
					// Only the first character of the second argument is used as the pad
					// character.
					padChar = args[1][0];
				}
				// The sign of the width picks the side: "ab" with width 5 and '*' gives "***ab",
				// while width -5 gives "ab***". A value already as wide as the width comes back
				// unchanged.
				width = StringUtil.tk(args[0], 0);
				absWidth = System.Math.Abs(width);
				if  (value.Length < absWidth)  {
					padCount = absWidth - value.Length;
					padding = "";
					for (i = 0; i < padCount; i++) {
						padding += padChar;
					}
					result = width >= 0 ? padding + value : value + padding;
				}
				else   {
					result = value;
				}
		       return  result;
		}
		
		
	}

		/// <summary>
		/// Declares no members of its own and inherits all of its behaviour from
		/// GetRootPathFormatter.
		/// </summary>
		internal class NoOpFormatterC : GetRootPathFormatter   {

	}

	/// \brief RSplit formatter.
		internal class RSplitFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | rsplit(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited with the first parameter and returns the token at the index specified by the second parameter; counts from the right.'>" +
					"<ns prefix=String         name=http://www.provider.example/formatters/string />" +
					"<input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' />" +
					"<input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' />" +
					"<output desc='The requested token.'/>" +
					"</rsb:info>";
					
					return info;
				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			int index;
		      string   delimiter;
		      string   []   tokens;
		      int   count;
		      string   result;
				if (!(args.Length >= 2))   {
					throw   new   DetailedException(StringUtil.xf(this), "You must set two paramters.");
				}
				
				// The index defaults to 1 when args[1] cannot be parsed. Index 0, or a value for
				// which StringUtil.vO holds, gives an empty string.
				index = StringUtil.tk(args[1], 1);					
				if (index == 0 || StringUtil.vO(value))  {
					result = "";
				}
				else   {
					// When StringUtil.vO(args[0]) holds, a single space is used as the delimiter.
					delimiter = StringUtil.vO(args[0]) ? " " : args[0];					
					tokens = StringUtil.ti(value, false, delimiter);
					count = tokens.Length;
					// A positive index counts from the right and a negative one from the left.
					// With tokens [a, b, c], index 1 maps to 3-1 = 2, giving "c", and index -1
					// maps to -1-(-1) = 0, giving "a".
					if (index >= 1 && index <= count)  {
						index = count - index;
            }
            else   {
            if (index <= -1 && count + index >= 0)  {
					index = -1 - index;
            }
            else   {
					// An index outside the token count in either direction gives an empty string.
					result = "";
					return   result;
            }	
            }
					result = tokens[index];
				}
		       return  result;
		}
		
		
	}

	/// \brief Substring formatter.
		internal class SubstringFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter and counts to the right.'>" +
					"<ns prefix=String         name=http://www.provider.example/formatters/string />" +
					"<input name='index' desc='The zero-based index at which the substring starts from the right.' required='true' />" +
					"<input name='length' desc='The optional length of characters from the start index. The substring to the end is returned if length is not specified.'/>" +
					"<output desc='The substring.'/>" +
					"</rsb:info>";
					
					return info;
				
				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			int index, length;
		      string   result;
				if  (!(args.Length >= 1))  {
					throw   new   DetailedException(StringUtil.xf(this), "You must set one parameter.");
				}
				// The index defaults to 0. A length of -1 means "to the start of the string".
				index = StringUtil.tk(args[0], 0);
				length = args.Length > 1 ? StringUtil.tk(args[1], -1) : -1;
				// The index counts from the right end. For a 6-character value, index 1 with no
				// length slices with bounds 0 and 5, and index 1 with length 2 sets length to
				// Min(6, 3) = 3 and slices with bounds 3 and 5. An index out of range returns the
				// value unchanged.
				if (index >= 0 && value.Length > index)  {
					if (length < 0)  {
						value = StringSlicer.g(value, 0, value.Length - index);
					}
					else   {
						length = System.Math.Min(value.Length, index + length);
						value = StringSlicer.g(value, value.Length - length, value.Length - index);
					}
				}
				result = value;
		       return  result;
		}
		
		
	}

	/// \brief S3 link miscellaneous formatter.
		internal class S3LinkFormatter : BooleanFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[ rss:attr | s3link(sharedkey, accesskey, bucket, path) ]' desc='Retrieves the link required for S3.'>" +
					"<ns prefix=Miscellaneous    name=http://www.provider.example/formatters/misc />" +
					"<input name=sharedkey   desc='The shared key used to access Amazon.' required=true />" +
					"<input name=accesskey   desc='The access key used to access Amazon.' required=true />" +
					"<input name=bucket      desc='The bucket used to access Amazon.' required=true />" +
					"<input name=path        desc='The path within the bucket for your Amazon account.' required=true />" +
					"<output desc='The link required for S3.'/>" +
					"</rsb:info>";
					
					return info;
				
				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			string   link;
			
				// All four arguments are required, in the order sharedkey, accesskey, bucket,
				// path.
				if (args.Length < 4) {
					throw   new   DetailedException("missingparameters", "You must provide at least a sharedkey, accesskey, bucket, and path in order to retrieve a link");
				}
				
				// The bucket goes into the host name and the path after it, and both keys are
				// appended as query parameters exactly as given, with no encoding.
				link = "s3://" + args[2] + ".s3.amazonaws.com/" + args[3] + "?SharedKey=" + args[0] + "&AccessKey=" + args[1];
		       return  link;
		}
		
		
	}

	/// \brief SHA-1 hash string manipulation formatter.
		internal class Sha1HashFormatter : HashFormatter, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | sha1hash([converttobase64])]' desc='Computes the SHA-1 hash of the attribute value.'>" +
					"<input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' />" +
					"<ns prefix=Miscellaneous    name=http://www.provider.example/formatters/misc />" +
					"<output desc='The base 64 encoded SHA1 hash.'/>" +
					"</rsb:info>";
					
					return info;
				
				
		}
		
		/// <summary>
		/// Passes "SHA-1" as the algorithm name to the inherited ComputeHash, with args unchanged.
		/// </summary>
		public  override  string       Apply(string   value, string      [] args)
		{
			string result;
				result = ComputeHash(value, args, "SHA-1");
		       return  result;
		}
		
		
	}

	/// \brief SHA-2 hash string manipulation formatter.
		internal class Sha2HashFormatter : HashFormatter , IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | sha2hash([algorithm][,encodetobase64])]' desc='Computes the SHA-2 hash of the attribute value.'>" +
					"<ns prefix=Miscellaneous    name=http://www.provider.example/formatters/misc />" +
					"<input name='algorithm' desc='The algorithm name of the sha2 function. Default is SHA-256.' values='SHA-256, SHA-384, SHA-512' def='SHA-256' />" +
					"<input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' />" +
					"<output desc='The base 64 encoded SHA2 hash.'/>" +
					"</rsb:info>";
					
					return info;
				
				
		}
		
		public  override  string       Apply(string   value, string      [] args)
		{
			string algorithm = null;
		      string   result;
				try   {
					// With two or more arguments and a first argument for which vO does not hold,
					// args[0] names the algorithm and StringUtil.UH(args, 1) supplies the options.
					// With a single argument it names the algorithm with no options. With none,
					// SHA-256 is used.
					if (args.Length > 1 && !StringUtil.vO(args[0]) ) {
					algorithm = args[0];
		       result = ComputeHash(value, StringUtil.UH(args, 1), args[0]);
				}
		          else   {
				if (args.Length > 0) {
					algorithm = args[0];
					result = ComputeHash(value, new string[0], args[0]);
				}
		          else   {
					algorithm = "SHA-256";
					result = ComputeHash(value, new string[0], "SHA-256");
		          }
				}
				} catch   (Exception) {
				// Any exception from ComputeHash is reported as an unsupported algorithm, naming
				// whatever algorithm string was chosen.
				throw   new   DetailedException(StringUtil.xf(this), "The algorithm [" + algorithm + "] is not supported.");
			}
		       return  result;
		}
		
		
	}

	/// \brief Snowflake miscellaneous formatter.
		internal class SnowflakeFormatter : BooleanFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | snowflake([dataCenterId][,workerId])]' desc='Get next Snowflake unique Id.'>" +
					"<ns prefix=HTML             name=http://www.provider.example/formatters/html />" +
					"<input name='dataCenterId' desc='The Data Center Id.' def='0' />" +
					"<input name='workerId' desc='The Worker Id.' def='0' />" +
					"<output desc='The next Snowflake unique Id.'/>" +
					"</rsb:info>";
					
					return info;
				
				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			  // Both ids default to 0. A null args array is accepted and keeps both defaults.
			  int   dataCenterId = 0;
		      int   workerId = 0;
		      string   result;
				if  (args != null)  {
					if (args.Length > 0) {
						dataCenterId = StringUtil.tk(args[0], dataCenterId);
				     }
					if (args.Length > 1) {
						workerId = StringUtil.tk(args[1], workerId);
					}
				}
				result = StringUtil.vk(StringUtil.Cr(dataCenterId, workerId));
		       return  result;
		}
		
		
	}

		/// <summary>
		/// Declares no members of its own and inherits all of its behaviour from Set.
		/// </summary>
		internal class SetFormatter : Set   {

	}

	/// \brief SQL-escape string manipulation formatter.
		internal class SqlEscapeFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | sqlescape()]' desc='Converts the attribute value to an SQL-escaped, single-line string.'>" +
					"<ns prefix=String         name=http://www.provider.example/formatters/string />" +
			  "<input name='dbtype' desc='The database type to encode. The allowed values are SQL or SQLite. Default is SQL.' default='SQL' values='SQL,SQLite' />" +
			  "<output desc='An SQL-escaped version of the attribute value.'/></rsb:info>";
		return  info;
				
				
		}
		
		/// <summary>
		/// 0 selects SQL ("+" and CHAR(n)), 1 selects SQLite ("||" and x'hh'). This is instance
		/// state set by Format on each call.
		/// </summary>
		private int dbType = 0;
		
		/// <summary>
		/// Alternates quoted literal runs with encoded special characters, joined by the
		/// concatenation operator. For SQL, "ab'c" becomes "'ab' + CHAR(39) + 'c'".
		/// </summary>
		public override string Format(string   value, string          [] args)
		{
			bool   quote = true;
		      string   concatOperator;
		      string   escaped;
		      bool   inLiteral;
		      int   i;
		      char ch;
		      string   result;
				// dbType is reset on every call, so an earlier "sqlite" argument does not carry
				// over. The argument matches "sqlite" in any case.
				dbType = 0;
				if (args != null && args.Length > 0) {
					if (args[0].ToLower().Equals("sqlite")) {
						dbType = 1;
					}
				}
				
				// A second argument of "false" leaves out the quote marks around literal runs.
				if (args != null && args.Length > 1) {
					if (args[1].ToLower().Equals("false")) {
				        quote = false;
				     }
				}
				
				// An empty value yields an empty quoted literal, or an empty string when quoting
				// is off.
				if (value.Length == 0) {
					result = quote ? "''" : "";
					return result;
				}
				concatOperator = "";
				switch (dbType) {
				case 0 :
					concatOperator = "+";
					break;
				case 1 :
					concatOperator = "||";
					break;
				}
				escaped = "";
				inLiteral = false;
				for (i=0; i<value.Length; i++) 
				{
					ch = value[i];
					switch (ch)
					{
						// Tab, carriage return, line feed, quote and semicolon never appear inside
						// a literal and are always emitted through EncodeChar.
						case '\t':
						case '\r':
						case '\n':
						case '\'':
						case ';':
						
					// The open literal is closed first, so an encoded character never sits inside
					// quotes.
					if (inLiteral) {
              escaped += (quote ? "' " : " ");
						inLiteral = false;
					}
					
					if (escaped.Length > 0) {
						escaped += concatOperator + " ";
					}
					escaped += EncodeChar(ch) + " ";
					break;
					
					// Every other character joins a literal run, and a new run is opened, after
					// the operator when needed, only if none is open.
					default:
					if (!inLiteral) {
						if (escaped.Length > 0) {
							escaped += concatOperator + " ";
				     }
				     if (quote) {
							escaped += "'";
				        }
						inLiteral = true;
            }
            escaped += ch;
            break;
				}
            }
				// The final run is closed only if one is still open and quoting is on.
				if (inLiteral && quote) {
					escaped += "'";
            }
				result = escaped;
				return   result;
		}
		
		/// <summary>
		/// Indexed by a 4-bit value to produce one uppercase hexadecimal digit.
		/// </summary>
		private static char[] HexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
														
		/// <summary>
		/// SQL output is CHAR followed by the decimal code, so a quote becomes CHAR(39). SQLite
		/// output casts the character to a byte, keeping its low 8 bits, and writes two hex digits,
		/// so a quote becomes x'27'. Any other dbType yields an empty string.
		/// </summary>
		private string EncodeChar(char ch) {
			byte b;
			string result;
				switch (dbType) {
				case 0 :
					result ="CHAR(" + (int)ch + ")";
			        break;
			   case 1 :
					b = (byte)ch;
			        result ="x'" + HexDigits[(b >> 4) & 0xF] + HexDigits[b & 0xF] + "'";
			        break;
			   default :
					result = "";
					break;
				}
			return result;
		}
	}

	/// \brief Sqrt formatter.
		internal class SquareRootFormatter : AttributeFormatterBase, IPathResolver   {
		public  string   GetRootName() {
				
					string info = "<rsb:info title='[rss:attr | " + StringUtil.xf(this) + "()]' desc='Returns the square root of the numeric attribute value.'>" +
					"<ns prefix=Math             name=http://www.provider.example/formatters/math />" +
					"<output desc='The square root of the attribute value.'/>" +
					"</rsb:info>";
					
					return info;
				
				
		}
		
		public  override  string       Format(string   value, string      [] args)
		{
			  // The value is parsed by StringUtil.tr with 0.0 as the second argument. Math.Sqrt
			  // returns NaN for a negative number, and that result is what StringUtil.vG receives.
			  string   result = StringUtil.vG(System.Math.Sqrt(StringUtil.tr(value, 0.0)));
		       return  result;
		}
		
		
	}

}
