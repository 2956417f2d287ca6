        /*
         * Formatter classes that each turn an attribute value string into another string, grouped
         * by their descriptions into string, date, math and path formatters. Nearly every class
         * pairs fz(), which returns a fixed rsb:info XML block describing its title, inputs and
         * output, with Jh(val, parms), which reads its options from the positional parms array,
         * falls back to built-in defaults, and computes the result. Most derive from Ank and
         * override Jh. Aom and Aon derive from AnQ, and Aox implements only gU with a Jh that
         * takes a string array of values. The date formatters wrap any failure in Amy. The classes
         * with empty bodies reuse their base class's behaviour unchanged.
         */
        using System;
		using System.Globalization;
		using System.IO;
		using System.Security.Cryptography;
		using System.Windows.Forms;

		using valritec;

		namespace valritec {
			/// <summary>
			/// Centers val in a field of the requested width, and puts any odd leftover pad
			/// character on the left.
			/// </summary>
			internal class Ang : Ank, gU {
				internal static char[] f;

				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | center(integer_width[, character])]' desc='Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'>" + 
		        "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" + 
		        "<input name='width'     desc='The total width of the output string.' required='true'/>" + 
		        "<input name='character' desc='The optional character used for padding. If not specified this defaults to a space.' default=' ' />" + 
		        "<output desc='The centered string.'/>" + 		
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
					if (parms.Length < 1) {
				    throw new Amy(Any.Ql(this), "You must set one parameter.");
				  }

					// Only the first character of the second parameter is used, so when that
					// parameter is given it must be non-empty.
					char pad = ' ';
					if (parms.Length > 1) {
						pad = parms[1][0];
					}

					// The first parameter is the target width, read through Any.kw with 0 as the
					// fallback. Widths that are 0 or smaller never pass the length test below, so
					// val comes back unchanged.
					long len = Any.kw(parms[0], 0);

					// When val is already as long as the width or longer, it is returned as is and
					// never truncated.
					if (val.Length < len) {
						string tmp = "";
						long d = len - val.Length;
						for (int x = 0; x < d/2; x++) {
							tmp += pad;
						}

						// tmp holds d/2 pads. The expression d-((d/2)*2) is d modulo 2, so one
						// extra pad goes on the left when d is odd. Example: val "ab", width 7,
						// pad '*' gives d=5, tmp "**", remainder 1, result "***ab**".
						val = tmp + (((d-((d/2)*2)) == 0) ? "" : "" + pad) + val + tmp;
					}

					return val;
				}
			}

			internal class AnZ : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([value][, inputformat])]' desc='Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.'>" + 
		        "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />" + 
		        "<input name='value' desc='The optional string representation of the date that will be compared with the attribute value. Default is now.'/>" + 
		        "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" + 
		        "<output desc='A signed number that will be less than 0 if date represented by attribute value is after the date represented by parameter value, 0 if they are they same, greater than 0 if  if date represented by attribute value is before the date represented by parameter value.'/>" + 
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
					try {
						// other defaults to the AnB from AnB.a(), and is replaced only when a
						// first parameter is present and Any.Rx is false for it. The result is
						// other.G(dt), converted by Any.RT.
						AnB other = AnB.a();
						string dFormat = null;

						if (parms != null) {
							if (parms.Length > 1) {
								dFormat = parms[1];
							}
							// The format comes from the second parameter but must be read first,
							// because it is also used to parse the first parameter and val.
							if (parms.Length > 0 && !Any.Rx(parms[0])) {
								other = AnB.R(parms[0], dFormat);
							}
						}

						AnB dt = Any.B(val, AnB.a(), dFormat);
						return Any.RT(other.G(dt));
					} catch (System.Exception ex) {
						// Any exception raised while parsing or comparing leaves this method only
						// as an Amy, built from Any.Ql(this) and Any.Qa(ex).
						throw new Amy(Any.Ql(this), Any.Qa(ex));
					}
				}
			}

			internal class AoB : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "(value[, ifcontains][, ifnotcontains])]' desc='Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.'>" + 
		        "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" + 
		        "<input name='value' desc='The string to find from the attribute value.' required='true' />" + 
		        "<input name='ifcontains'    desc='The optional value returned if the attribute value contain the parameter value.' default='true'  />" + 
		        "<input name='ifnotcontains' desc='The optional value returned if the attribute value does not contains the parameter value.' default='false' />" + 
		        "<output desc='The string true/false or ifcontains/ifnotcontains as described.'/>" + 
					"</rsb:info>";
				}

				/// <summary>
				/// The first parameter is required. The optional second and third parameters
				/// replace the strings "true" and "false".
				/// </summary>
				public override string Jh(string val, string [] parms) {
					string ifContains = "true";
					string ifNotContains = "false";

					if (parms.Length < 1) {
				    throw new Amy(Any.Ql(this), "You must set at least one parameter.");
					}

					if (parms.Length > 1) {
						ifContains = parms[1];
					}

					if (parms.Length > 2) {
						ifNotContains = parms[2];
					}

					// The string overload of IndexOf compares using the current culture. An empty
					// search string is found at index 0, so an empty first parameter always yields
					// ifContains.
					return val.IndexOf(parms[0]) >= 0 ? ifContains : ifNotContains;
				}
			}

			internal class AoA {
			}

			internal class Aoj : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | count(substring)]' desc='Returns the number of occurrences in the attribute value of a substring specified by the first parameter.'>" + 
		        "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" + 
		        "<input name='substring' desc='The substring to search for in the attribute value.' required='true' />" + 
		        "<output desc='The number of occurrences of the substring.'/>" + 
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
					if (parms.Length < 1) {
				    throw new Amy(Any.Ql(this), "You must set at least one parameter.");
					}

					string sub = parms[0];
					int count = 0;
					int index = 0;

					// Matches never overlap, because index jumps past each match by sub.Length.
					// For example, "aaaa" with "aa" counts 2, not 3. The loop runs only while
					// Any.Rx(sub) is false. An empty sub would add 0 to index and never move on.
					while (!Any.Rx(sub) && (index = val.IndexOf(sub, index)) != -1) {
						index += sub.Length;
						count++;
					}

					return Any.RT(count);
				}
			}

			internal class Aoi : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | currency([integer_count])]' desc='Returns the numeric value formatted as currency.'>" + 
		        "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" + 
		        "<input name='count' desc='The optional number specifying how many places to the right of the decimal are displayed. The default is 2.' default='2'/>" + 
		        "<output desc='The original value, formatted as currency.'/>" + 						
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {

					// A count of 2 is used when no parameter is given. A first parameter goes
					// through Any.kw with 2 as the fallback.
					int count = 2;
					if (parms!=null && parms.Length>0) {
					  count = (int) Any.kw(parms[0], 2);
					}

					double number = Any.s(val, 0);
					
					// A new en-US CultureInfo with user overrides turned off gives the same
					// symbols on every machine. Because this instance is built here rather than
					// shared, its NumberFormat can be changed without affecting other code.
					CultureInfo c = new CultureInfo("en-US", false);
          
					NumberFormatInfo numf = c.NumberFormat;

					// A negative count leaves the culture's own currency digits in place instead
					// of raising an error. For example, 1234.5 with count 2 formats as
					// "$1,234.50".
					if (count>=0) {
					  numf.CurrencyDecimalDigits = count;
					}

					return number.ToString("C", numf);
				}
			}

      internal class Aom : AnQ, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | " + Any.Ql(this).ToLower() + "([outputformat])]' desc='Returns the current system date and time in the format specified by the parameter if one was provided.'>" + 
		        "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />" + 
		        "<input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' />" + 
		        "<output desc=\"The current system date formatted as specified.\"/>" + 
					"</rsb:info>";
				}

        /// <summary>
        /// val is ignored. The result depends only on AnB.a() and the optional format in the first
        /// parameter, which is passed on as null when it is absent.
        /// </summary>
        public override string Jh(string val, string[] parm) {
					string format = ((parm!=null && parm.Length>0)?parm[0]:null);

					return AnB.a().d(format);
				}
      }

      /// <summary>
      /// Adds nothing to Aom, so it describes and formats exactly as Aom does, with this instance
      /// handed to Any.Ql in fz.
      /// </summary>
      internal class AoD : Aom {
      }

			internal class Aoy : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([interval][, integer_value][, outputformat][, inputformat])]' desc='Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.'>" + 
		        "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />" + 
		        "<input name='interval' desc='The optional interval you want to add.  Specify year, month, day, hour, minute, second, or millisecond.' default='Minute' values='Year,Month,Day,Hour,Minute,Second,Millisecond'/>" + 
		        "<input name='value' desc='The optional number of intervals you want to add. Can either be positive for dates in the future or negative for dates in the past.' default='1'/>" + 
		        "<input name='outputformat' desc='The optional output format specifier. Valid specifiers include d(short date pattern), D(long date pattern), f(long date/short time pattern), F(long date/time pattern), g(general short date/time pattern), G(general short date/long time pattern), r or R(RFC1123 pattern), s(sortable date/time pattern), t(short time pattern), T(long time pattern), file(Windows file time), MM/dd/yy, etc.' />" + 
		        "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" + 
		        "<output desc='String representation of the modified date and time.'/>" +
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
					try {
					// The defaults are to add 1 minute to the date. The interval name is matched
					// without regard to case, after the ToLower call below.
					string dIntervalName = "Minute";
					int dIntervalValue = 1;
					string dInputFormat = null;
					string dOutputFormat = null;

					if (parms != null) {
						if (parms.Length > 0) {
							dIntervalName = Any.kP(parms[0], "Minute");
						}
						if (parms.Length > 1) {
							dIntervalValue = Any.kw(parms[1], 1);
						}
						if (parms.Length > 2) {
							// The parameter names here are reversed from their use. The third
							// parameter, stored in dInputFormat, formats the result, and the
							// fourth, stored in dOutputFormat, parses val. This matches the
							// documented order: outputformat, then inputformat.
							dInputFormat = parms[2];
						}
						if (parms.Length > 3) {
							dOutputFormat = parms[3];
						}
						// When the third parameter is absent or Any.Rx is true for it, the result
						// is rendered with the same format that parses val.
						if (Any.Rx(dInputFormat)) {
						  dInputFormat = dOutputFormat;
						}
					}
					
					AnB dt = AnB.a();
					// val is parsed through Any.B, with the AnB from AnB.a() as the fallback
					// value, before the interval is applied to it.
					dt = Any.B(val, dt, dOutputFormat);

					// Lowercasing here lets "Year", "YEAR" and "year" all reach the same branch
					// below.
					dIntervalName = dIntervalName.ToLower();

					if (dIntervalName.Equals("year")) {
						dt.v(dIntervalValue);
					} else if (dIntervalName.Equals("month")) {
						dt.x(dIntervalValue);
					} else if (dIntervalName.Equals("day")) {
						dt.j(dIntervalValue);
					} else if (dIntervalName.Equals("hour")) {
						dt.Y(dIntervalValue);
					} else if (dIntervalName.Equals("minute")) {
						dt.e(dIntervalValue);
					} else if (dIntervalName.Equals("second")) {
						dt.n(dIntervalValue);
					} else if (dIntervalName.Equals("millisecond")) {
						dt.B(dIntervalValue);
					} else {
						// This Amy is raised inside the try block. The catch below therefore wraps
						// it in a second Amy, so callers see it nested.
						throw new Amy(Any.Ql(this), "Wrong interval specified.");
					}

					return dt.d(dInputFormat);
					} catch (System.Exception ex) {
						// Every failure, including bad dates and bad formats, reaches callers as
						// Amy.
						throw new Amy(Any.Ql(this), Any.Qa(ex));
					}
				}
			}

			internal class Aop : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([interval][, value][, inputformat])]' desc='Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.'>" +
		        "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />" + 
		        "<input name='interval' desc='The optional interval you want the result in. Specify day, hour, minute, second, or millisecond.' default='Minute' values='Day,Hour,Minute,Second,Millisecond'/>" + 
		        "<input name='value' desc='The optional string representation of the date to compare with attribute value. Default is now.'/>" + 
		        "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" + 
		        "<output desc=\"The difference between the two dates.\"/>" + 
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
					try {
					// d, the date to compare against, defaults to the AnB from AnB.a(). A second
					// parameter replaces it only when Any.Rx is false for that parameter.
					string dUnitName = "Minute";
					string dFormat = null;
					AnB d = AnB.a();
					if (parms != null) {
						if (parms.Length > 0) {
							dUnitName = Any.kP(parms[0], "Minute");
						}
						if (parms.Length > 2) {
							dFormat = parms[2];
						}
						// The format in the third parameter is read before the second parameter is
						// parsed, because the same format is applied to both that parameter and
						// val.
						if (parms.Length > 1 && !Any.Rx(parms[1])) {
							d = AnB.R(parms[1], dFormat);
						}
					}

					dUnitName = dUnitName.ToLower();

					// Each unit name maps to a code from 0 to 4, in the order day, hour, minute,
					// second, millisecond. A name outside that list, including "year" and "month",
					// leaves v at -1, and that value is passed on to dt.c as is.
					int v = -1;

					if (dUnitName.Equals("day")) {
						v = 0;
					} else if (dUnitName.Equals("hour")) {
						v = 1;
					} else if (dUnitName.Equals("minute")) {
						v = 2;
					} else if (dUnitName.Equals("second")) {
						v = 3;
					} else if (dUnitName.Equals("millisecond")) {
						v = 4;
					}

					AnB dt = AnB.a();
					dt = Any.B(val, dt, dFormat);
					// The difference is computed from dt, parsed from val, against d, and then
					// converted by Any.Rd.
					return Any.Rd(dt.c(d, v));
					} catch (System.Exception ex) {
						throw new Amy(Any.Ql(this), Any.Qa(ex));
					}
				}
			}

			internal class Aoh : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([inputformat])]' desc='Returns the day component, expressed as a value between 1 and 31, of the date represented by the attribute value.'>" + 
		        "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />" + 
		        "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" + 
		        "<output desc=\"The number representation of the day of the month.\"/>" + 
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
					try {
					string dFormat = null;

					if (parms!=null && parms.Length>0) {
						dFormat = parms[0];
					}

					// The same steps are used by the day, weekday and day-of-year formatters. The
					// optional first parameter is the parse format, and val is parsed through
					// Any.B with the AnB from AnB.a() as the fallback.
					AnB d = AnB.a();
					d = Any.B(val, d, dFormat);

					return Any.RT(d.k());
					} catch (System.Exception ex) {
						throw new Amy(Any.Ql(this), Any.Qa(ex));
					}
				}
			}

			internal class AoU : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([inputformat])]' desc='Returns the day of week for the date represented by the attribute value.'>" +
		        "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />" +
		        "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" + 
		        "<output desc=\"The day of the week.\" />" + 
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
					try {
					string dFormat = null;

					if (parms!=null && parms.Length>0) {
						dFormat = parms[0];
					}
					AnB d = AnB.a();
					d = Any.B(val, d, dFormat);

					// Shifts d.I() down by one and wraps -1 to 6, so I() values 1 through 6 map to
					// Monday through Saturday, and both 0 and 7 map to Sunday. For example, I() =
					// 3 gives dV = 2, "Wednesday".
					int dV = (d.I()-1);
					if (dV<0) {
						dV=6;
					}

					switch (dV) {
						case 0:
							return "Monday";
						case 1:
							return "Tuesday";
						case 2:
							return "Wednesday";
						case 3:
							return "Thursday";
						case 4:
							return "Friday";
						case 5:
							return "Saturday";
						case 6:
							return "Sunday";
						// Only an I() value below 0 or above 7 reaches this branch. The Amy raised
						// here is caught and wrapped again by the catch below.
						default:
							throw new Amy(Any.Ql(this), "Unknown day of week.");
					}
					} catch (System.Exception ex) {
						throw new Amy(Any.Ql(this), Any.Qa(ex));
					}
				}
				
			}

			internal class Aok : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([inputformat])]' desc='Returns the day of year expressed as a value between 1 and 366 for the date represented by the attribute value.'>" + 
		        "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />" + 
		        "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" + 
		        "<output desc=\"The number representation of the day of the year.\" />" + 
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
					try {
					string dFormat = null;

					if (parms!=null && parms.Length>0) {
						dFormat = parms[0];
					}

					AnB d = AnB.a();
					d = Any.B(val, d, dFormat);

					// Returns d.G() converted by Any.RT, with parse failures reported as Amy just
					// as in the other date formatters.
					return Any.RT(d.G());
					} catch (System.Exception ex) {
						throw new Amy(Any.Ql(this), Any.Qa(ex));
					}
				}
			}

			internal class Aoc : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | decimal([integer_count])]' desc='Returns the numeric value formatted as a decimal number.'>" + 
		        "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" + 
		        "<input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed. Default is 2.' default='2'/>" + 
		        "<output desc=\"The original value formated as decimal.\"/>" + 						
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {

					int count = 2;
					if (parms!=null && parms.Length>0) {
					  count = (int) Any.kw(parms[0], 2);
					}

					double number = Any.s(val, 0);
					
					// This uses the same fixed en-US culture as the currency formatter, but
					// changes NumberDecimalDigits and formats with "N". That gives group
					// separators and no currency symbol, so 1234.567 with count 2 becomes
					// "1,234.57".
					CultureInfo c = new CultureInfo("en-US", false);
          
					NumberFormatInfo numf = c.NumberFormat;

					// A negative count leaves the culture's default number of digits in place.
					if (count>=0) {
					numf.NumberDecimalDigits = count;
					}

					return number.ToString("N", numf);
				}
			}	

			internal class Aon : AnQ, gU {

				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | def([notexists][, exists])]' desc='Checks for the existence of an attribute and returns the specified parameter value if it does not.'>" + 
		        "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" + 
		        "<input name='notexists'    desc='The optional value to return if the attribute value does not exist.' default=''/>" + 
		        "<input name='exists' desc='The optional value to return if the original attribute exists. If not specified, the original value of the attribute is returned.'/>" + 
		        "<output desc='Returns the first parameter if the attribute does not exist, the second parameter if it does.'/>" + 
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
				  // Only a null val counts as missing. An empty string counts as present and
				  // returns the second parameter, or val itself when there is no second parameter.
				  // parms must not be null here.
				  string exists = parms.Length < 2 ? val : parms[1];
				  // Example: with val null and no parameters the result is "". With val "x" and
				  // parms ("none", "set") the result is "set".
				  return (val == null) ? (parms.Length < 1 ? "" : parms[0]) : exists;
				}

			}

			internal class Aoo : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "()]' desc='Returns the directory name from the path represented by the attribute value.'>" + 
		        "<ns prefix='Path'           name='http://www.melmetro.com/formatters/path' />" + 
		        "<output desc=\"The directory name.\"/>" + 						
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
					if (Any.Rx(val)) {
						return "";
					}
							
					// Any.l(val) is tried first. Any exception it throws switches to the manual
					// split below instead of being passed on.
					try {
						return Any.l(val);
					} catch (System.Exception) {
						// Splits at whichever of '\' or '/' occurs last, so mixed separators work.
						// For example, "a\b/c.txt" gives "a\b". A value with no separator is
						// returned whole.
						int n = Math.Max(val.LastIndexOf("\\"), val.LastIndexOf("/"));
						string s = val;
						if (n >=0 ) {
							s = val.Substring(0, n);
						}
						// A directory part that is only "." or ".." comes back as an empty string.
						if (s.Equals("..") || s.Equals(".")) {
							return "";
						}
						return s;
					}
				}
			}

			/// <summary>
			/// Adds nothing to Aoo, so it describes and extracts the directory part exactly as Aoo
			/// does.
			/// </summary>
			internal class AoR : Aoo {
			}

			internal class Aol : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | direxists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the directory exists, false (or ifnotexist) otherwise.'>" +
		        "<ns prefix='Path'           name='http://www.melmetro.com/formatters/path' />" + 
		        "<input name='ifexist' desc='The optional value returned if the directory exists.' default= 'true' />" + 
		        "<input name='ifnotexist' desc='The optional value returned if the directory does not exist.' default= 'false' />" + 
		        "<output desc='The string true/false or ifexist/ifnotexist as described.'/>" + 						
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
				  // The two optional parameters replace "true" and "false", and parms may be null
				  // here.
				  string ifexist = ((parms != null && (parms.Length>0))?parms[0]:"true");
				  string ifnotexist = ((parms != null && (parms.Length>1))?parms[1]:"false");

				  // The checks short-circuit from left to right, so Any.RQ and Any.H are not
				  // called once Any.Rx is true. ifexist is returned only when Any.Rx is false and
				  // both other checks are true.
				  if (Any.Rx(val) || !Any.RQ(val) || !Any.H(val)) {
				    return ifnotexist;
				  } else {
				    return ifexist;
				  }
				}
			}

			internal class AoQ : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([value])]' desc='Returns the result of dividing the numeric attribute value by the specified value of the parameter.'>" + 
		        "<ns prefix=Math             name=http://www.melmetro.com/formatters/math />" + 
		        "<input name='value' desc='The optional numeric value to divide the numeric attribute value by. Default is 2.' default='2'/>" + 
		        "<output desc='The results of dividing the numeric attribute value with the specified parameter value.'/>" + 
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
					// The numerator comes from Any.s with 0 as the fallback.
					double valD = Any.s(val, 0);

					// Make sure we have a divisor and if we don't just use 2.
					double divisor = 2.0;
					if (parms!=null && parms.Length>0) {
					  // The parameter goes through Any.s with 2 as the fallback, so 7 with no
					  // parameter gives 3.5.
					  divisor = Any.s(parms[0], 2);
					}
					// Division is done in double, so a divisor of 0 produces an infinity or NaN
					// rather than an exception, and that value is what is passed to Any.Rb.
					return Any.Rb(valD/divisor);
				}
			}

			internal class AoV : AoQ {
			}

			internal class AoT : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | empty(value)]' desc='Returns the specified value if the attribute value is empty, otherwise the original attribute value.'>" + 
		        "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" + 
		        "<input name='value'      desc='The value that will be used if the attribute is empty.' required='true' />" + 
		        "<output desc=\"The result of the empty comparison.\"/>" + 
		        "</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
				  if (parms.Length < 1) {
				    throw new Amy(Any.Ql(this), "You must set one parameter.");
				  }

				  // Only a zero-length val is replaced, and val must not be null here. A string of
				  // spaces counts as not empty.
				  if (val.Length <= 0) {
				    return parms[0];
				  } else {
				    return val;
				  }
				}
			}
			
			internal class Aoe : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | endswith(substring[, iftrue][, iffalse])]' desc='Determines whether the attribute value ends with the specified parameter. Returns true (or iftrue) if the attribute ends with the value and false (or iffalse) if not.'>" + 
		        "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" + 
		        "<input name='substring' desc='The string expected at the end.' required='true' />" + 
		        "<input name='iftrue' desc='The optional value returned if the attribute value ends with the parameter value.' default= 'true' />" + 
		        "<input name='iffalse' desc='The optional value returned if the attribute value does not end with the parameter value.' default= 'false' />" + 
		        "<output desc='The string true/false or iftrue/iffalse as described.'/>" + 
		        "</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
					if (parms.Length < 1) {
				    throw new Amy(Any.Ql(this), "You must set at least one parameter.");
					}

					string ifTrue = (((parms != null && parms.Length > 1))?parms[1]:"true");
					string ifFalse = (((parms != null && parms.Length > 2))?parms[2]:"false");

          // EndsWith with a string argument compares using the current culture. An empty first
          // parameter always matches, so the result is then ifTrue.
          return val.EndsWith(parms[0]) ? ifTrue : ifFalse;
				}
			}

			internal class AoF : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "(value[, ifequals][, ifnotequals])]' desc='Compares the attribute value with the first parameter value and returns true (or ifequals) if they are equal and false (or ifnotequals) if they are not.'>" + 
		        "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" + 
		        "<input name='value' desc='The string to compare with the attribute value.' required='true' />" + 
		        "<input name='ifequals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'true' />" + 
		        "<input name='ifnotequals' desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'false' />" + 
		        "<output desc='The string true/false or equals/notequals as described.'/>" + 
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
					if (parms.Length < 1) {
				    throw new Amy(Any.Ql(this), "You must set at least one parameter.");
					}

					string ifEquals = "true";
					if (parms.Length > 1) {
						ifEquals = parms[1];
					}

					string ifNotEquals = "false";
					if (parms.Length > 2) {
						ifNotEquals = parms[2];
					}

					// Equals on string is an ordinal, case-sensitive comparison, so "Abc" and
					// "abc" yield ifNotEquals.
					return val.Equals(parms[0]) ? ifEquals : ifNotEquals;
				}
			}

			internal class AoW : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | escapecharacter(toescape, escapewith)]' desc='Escapes toescape with escapewith.'>" + 
		        "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />" + 
		        "<input name='toescape' desc='The character to escape.' required='true' />" + 
		        "<input name='escapewith' desc='The character to escape the character.' required='true' />" + 
		        "<output desc=\"The escaped string.\"/>" + 
					"</rsb:info>";
				}
				
				public override string Jh(string val, string [] parms) {
				  if (parms.Length < 2) {
					throw new Amy(Any.Ql(this), "You passed an incorrect number of arguments to " + Any.Ql(this));
				  }
					
					// Both parameters must be non-empty, because only the first character of each
					// is used below.
					if (parms[0].Length <= 0 || parms[1].Length <= 0) {
					  throw new Amy(Any.Ql(this), "You passed incorrect arguments to " + Any.Ql(this));
					}
					
					string newStr    = "";
					char   toescape  = parms[0][0];
					char   escapewith= parms[1][0];
					
					for(int i=0; i < val.Length; i++) {
					  // Two escape characters in a row count as already escaped. The first one is
					  // copied, the second is skipped (or copied too when escapewith is toescape) and
					  // nothing is inserted. Example: toescape '"', escapewith '\', a"b"" gives a\"b".
					  if (val[i] == toescape) {
					    if (i+1 < val.Length) {
					      if (val[i+1] != toescape) {
					        newStr    = newStr + escapewith;
					        newStr    = newStr + val[i];
						  }
						  else {
					        newStr    = newStr + val[i];
						    if (escapewith == toescape) {
						      newStr    = newStr + val[i+1];
						    }
						    // Stepping i past the second character of the pair keeps that
						    // character from being treated as the start of another escape.
						    i++;
						  }
					    }
						else {
							// A toescape character in the last position has nothing to pair with,
							// so it is always escaped. For example, toescape '"' and escapewith
							// '\' turn x" into x\".
							newStr    = newStr + escapewith;
						    newStr    = newStr + val[i];
						}
					  }
					  else {
					    newStr    = newStr + val[i];
					  }
					}
					
					return newStr;
				}
			}

			internal class PelbeDor : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | extendtabs([integer_width])]' desc='Replaces all tab characters found in the attribute value with spaces. If the tab size specified by the parameter is not given, a default tab size of 8 characters is used.'>" + 
		        "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" + 
		        "<input name='width' desc='The optional tab width, defaults to 8 if not specified.' default='8' />" + 
		        "<output desc=\"The original string value with tabs replaced by space characters.\"/>" + 	
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
				  int tabWidth = 8;

					if (parms != null && parms.Length>0) {
					  // The width comes from the first parameter through Any.kw, with 8 as the
					  // fallback.
					  tabWidth = (int) Any.kw(parms[0], 8);
					}

					string space = "";
				  // A width of 0 or below leaves space empty, so tabs are then removed rather than
				  // expanded.
				  for (int i=0; i<tabWidth; i++) {
						space += " ";
				  }

				  // Each tab becomes exactly tabWidth spaces, without regard to its column. For
				  // example, "a\tb" with width 4 becomes "a" followed by four spaces and "b".
				  return val.Replace("\t", space);
				}	
			}

			internal class Aox : gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | expr(expression)]' desc='Evaluates the mathematical expression.'>" + 
		        "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" + 
		        "<input name='expression' desc='The expression.'/>" + 
		        "<output desc=\"The value of the expression.\"/>" + 												
					"</rsb:info>";
				}

				/// <summary>
				/// This Jh does not override a base method and never reads vals. The whole
				/// expression comes from the first parameter, which is required.
				/// </summary>
				public string Jh(string[] vals, string [] parms) {
					if (parms.Length < 1) {
				    throw new Amy(Any.Ql(this), "You must set one parameter.");
				  }

				  string exp = parms[0];

				  // When Any.Rx is true for the expression, it is returned unchanged without being
				  // evaluated.
				  if (Any.Rx(exp)) {
				    return exp;
				  }

				  try {
				    // Only AcT failures from Acn.o or U are converted below. Any other exception
				    // passes through unchanged.
				    return Acn.o(exp).U(null);
				  } catch (AcT ex) {
				    string msgI = "Invalid expression syntax.";
					// When ex.t() is positive, the message adds the expression between two Any.cfj
					// strings, followed by t()-1 spaces and a caret. For example, with t() = 3 the
					// caret follows two spaces.
					if (ex.t() > 0) {
						msgI = msgI + Any.cfj + exp + Any.cfj;
					    for (int i = 0; i < ex.t() - 1; i++) {
							msgI += " ";
						}
						msgI += "^";
					}
					// Syntax errors are raised as Anj rather than the Amy used elsewhere in these
					// classes.
					throw new Anj(msgI);
				  }
				}
			}

			internal class Aog : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "()]' desc='Returns the creation time of the file represented by the attribute value.'>" + 
		        "<ns prefix='Path'           name='http://www.melmetro.com/formatters/path' />" + 
		        "<output desc=\"The creation time of a file.\"/>" + 					
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
					// An empty result is returned, with no exception, when Any.Rx is true for val
					// or Any.H is false.
					if (Any.Rx(val) || !Any.H(val)) {
						return "";
					}
					
					FileInfo file = new FileInfo(val);
					// FileInfo.CreationTime is in local time. It is wrapped in AnB and rendered
					// with the "s" format.
					AnB dte = new AnB(file.CreationTime);

					return dte.d("s");
				}

			}

			/// <summary>
			/// Adds nothing to Aog, so it describes and reports creation times exactly as Aog does.
			/// </summary>
			internal class AoZ : Aog {
			}

			internal class ARB : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | fileexists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the file exists, false (or ifnotexist) otherwise.'>" + 
		        "<ns prefix='Path'           name='http://www.melmetro.com/formatters/path' />" + 
		        "<input name='ifexist' desc='The optional value returned if the file exists.' default= 'true' />" + 
		        "<input name='ifnotexist' desc='The optional value returned if the file does not exist.' default= 'false' />" + 
		        "<output desc='The string true/false or ifexist/ifnotexist as described.'/>" + 						
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
				  // The optional parameters replace "true" and "false". Unlike Aol, this check has
				  // no Any.RQ step.
				  string ifexist = ((parms != null && (parms.Length>0))?parms[0]:"true");
				  string ifnotexist = ((parms != null && (parms.Length>1))?parms[1]:"false");

				  if (Any.Rx(val) || !Any.H(val)) {
				    return ifnotexist;
				  } else {
				    return ifexist;
				  }
				}
			}

			internal class ARA : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "()]' desc='Returns the file extension from the path represented by the attribute value.'>" + 
		        "<ns prefix='Path'           name='http://www.melmetro.com/formatters/path' />" + 
		        "<output desc=\"\"The extension of the file; i.e., '.htm'.\"\"/>" + 
		        "</rsb:info>";
				}
				
				public override string Jh(string val, string [] parms) {
					if (Any.Rx(val)) {
						return "";
					}
					
					// Path.GetExtension keeps the leading period and takes only the last
					// extension, so "archive.tar.gz" gives ".gz" and "readme" gives "".
					return System.IO.Path.GetExtension(val);
				}
			}

			/// <summary>
			/// Adds nothing to ARA, so it describes and extracts the extension exactly as ARA does.
			/// </summary>
			internal class ARj : ARA {
			}

			internal class ARi : Ank, gU  {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "()]' desc='Returns the last modification time of the file represented by the attribute value.'>" + 
		        "<ns prefix='Path'           name='http://www.melmetro.com/formatters/path' />" + 
		        "<output desc=\"The last modification time of a file.\"/>" + 						
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
					// The same gate as Aog applies: an empty string is returned when Any.Rx is
					// true or Any.H is false.
					if (Any.Rx(val) || !Any.H(val)) {
						return "";
					}
					
					FileInfo file = new FileInfo(val);
					// FileInfo.LastWriteTime, in local time, is rendered with the "s" format, just
					// as the creation time is in Aog.
					AnB dte = new AnB(file.LastWriteTime);

					return dte.d("s");
				}	
			}

			/// <summary>
			/// Adds nothing to ARi, so it describes and reports modification times exactly as ARi
			/// does.
			/// </summary>
			internal class ARm : ARi {
			}

			internal class ARD : Ank, gU {
				// This method is called to retrieve information within the css attr()
				// tag. It should return a RSS schema describing the xsl:function.
				public string fz() {
				  return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "()]' desc='Returns the file name from the path represented by the attribute value.'>" + 
		        "<ns prefix='Path'           name='http://www.melmetro.com/formatters/path' />" + 
		        "<output desc=\"The name of the file including the file extension.\"/>" + 												
					"</rsb:info>";
				}

				public override string Jh(string val, string [] parms) {
					// An empty string is returned when Any.RQ is true. That is the same check Aol
					// requires to be true before it reports ifexist.
					if (Any.Rx(val) || Any.RQ(val)) {
						return "";
					}
					
					// Path.GetFileName returns the text after the last separator, so "a/b/c.txt"
					// gives "c.txt" and "a/b/" gives "".
					return System.IO.Path.GetFileName(val);
				}			
			}

			/// <summary>
			/// Adds nothing to ARD, so it describes and extracts the file name exactly as ARD does.
			/// </summary>
			internal class ARy : ARD {
			}
		}
