/*
 * Defines SQL-style scalar functions, each pairing aV, which returns an XML metadata string, with
 * qJ, which checks the string arguments, converts them and returns a string result. Errors surface
 * through AM.B, Srj or ScM. The JSON aggregates for average, count, maximum, minimum and sum all
 * call Sen.S. That method splits a JSONPath-like argument into a prefix path, a bracketed index
 * selector and a suffix path, reads the document with SFr and collects the selected values. EXPR
 * and JSON_EXTRACT cache work keyed by their argument text: EXPR per instance, JSON_EXTRACT in a
 * static map.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace dyo150f {
	class SeS: YZ , Ze {
		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='EXP ( float_expression )' desc='Returns the exponential value of the specified float expression. For example, EXP(LOG(20)) is 20.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression.' req=true /><output desc='The exponent of the float expression.' xs:type='float''/></rsb:info>";
						return params_xml;
		}

		/// <summary>Executes the function and returns the result.</summary>
		/// <param name='args'>The function's arguments.</param>
		/// <returns>The function's return value.</returns>
		public override string qJ(string[] args) {
			if(args.Length!=1) {
				throw AM.B("EXP", "You must set one parameter.", new object[0]);
			}
			// A one-element array serves as an output slot for SeY.n; it starts at 0f.
			float[] num=new float[1];
			// If SeY.n reports failure, SeY.G receives the function name and the raw text.
			// Execution reaches the power only if that call returns.
			if(!SeY.n(args[0], num)) {
				SeY.G("EXP", args[0]);
			}
			// The float argument is widened to double before Math.Pow with Euler's number, so an
			// argument of 1 yields about 2.718281828459045. string.Concat formats the double with
			// its default ToString.
			string result=string.Concat(Math.Pow(2.718281828459045, num[0]));
			return result;
		}
	}
	/// <summary>
	/// Caches each parsed ScK in a per-instance map keyed by the exact expression text, so repeated
	/// calls with the same text skip parsing.
	/// </summary>
	class Set: YZ , Ze {
		private Sur<string, ScK> expressionCache=new Sur<string, ScK>();

		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='EXPR ( expression )' desc='Evaluates the expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='expression' desc='The expression. Operators allowed are +, -, *, /, ==, !=, >, <, >=, and <=.' required='true' /><output desc='The value of the expression.' xs:type='string'/></rsb:info>";
						return params_xml;
		}

		/// <summary>Executes the function and returns the result.</summary>
		/// <param name='args'>The function's arguments.</param>
		/// <returns>The function's return value.</returns>
		public override string qJ(string[] args) {
			if(args.Length<1) {
				throw AM.B("EXPR", "You must set one parameter.", new object[0]);
			}
			string text=args[0];
			ScK expression;
			// A text is added to the cache only after ScK.x succeeds. Text that fails to parse is
			// parsed again on every call, and each failure is wrapped in Srj.
			if(expressionCache.ContainsKey(text)) {
				expression=expressionCache.H(text);
			}
			else {
				try {
					expression=ScK.x(text);
					expressionCache.D(text, expression);
				}
				catch(Exception ex) {
					throw new Srj("EXPR", Scj.Hn(ex));
				}
			}
			// Arguments after the expression are handed to Y as its own array. For example,
			// ["a+b", "1", "2"] gives ["1", "2"], and a single argument gives an empty array.
			string[] array=new string[args.Length-1];
			Array.Copy(args, 1, array, 0, args.Length - 1);
			string result;
			try {
				result=expression.Y(array);
			}
			catch(Scu ex) {
				throw new Srj("EXPR", Scj.Hn(ex));
			}
			return result;
		}
	}
	class SeK: YZ , Ze {
		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='FLOOR ( numeric_expression )' desc='Returns the largest integer less than or equal to the numeric expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The largest integer less than or equal to the specified number.' xs:type='int'/></rsb:info>";
						return params_xml;
		}

		/// <summary>Executes the function and returns the result.</summary>
		/// <param name='args'>The function's arguments.</param>
		/// <returns>The function's return value.</returns>
		public override string qJ(string[] args) {
			if(args.Length!=1) {
				throw AM.B("FLOOR", "You must set one parameter.", new object[0]);
			}
			// SeY.S fills this one-element slot, which starts at 0.0. On failure, SeY.M is called
			// with the function name and the raw text.
			double[] num=new double[1];
			if(!SeY.S(args[0], num)) {
				SeY.M("FLOOR", args[0]);
			}
			// Math.Floor rounds toward negative infinity, so -2.5 becomes -3 and 2.9 becomes 2
			// before SeY.T is applied.
			string result=string.Concat(SeY.T(Math.Floor(num[0])));
			return result;
		}
	}
	/// <summary>
	/// Tries the value as a date first, then as a decimal, and otherwise returns it unchanged, so
	/// the format only affects values that one of the two readings accepts.
	/// </summary>
	class Ser: YZ , Ze {
		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='FORMAT(value, format)' desc='Returns the value formatted with the specified format.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='value' desc='The string to format.' req='true' /><input name='format' desc='The string specifying the syntax of the date or numeric format.' req='true'/><output desc='The formatted string.'/></rsb:info>";
						return params_xml;
		}

		/// <summary>Executes the function and returns the result.</summary>
		/// <param name='args'>The function's arguments.</param>
		/// <returns>The function's return value.</returns>
		public override string qJ(string[] args) {
			if(args==null || args.Length!=2) {
				throw AM.B(Scj.HE(this), "Two parameters are required.", new object[0]);
			}
			string text=args[0];
			string text2=args[1];
			string result;
			// Any exception from reading the date or applying the format is swallowed. A value
			// that Scn.A accepts but whose format fails therefore falls through to the numeric
			// attempt.
			try {
				Scn time=Scn.A(text);
				return time.AS(text2);
			}
			catch(Exception) {
			}
			decimal d;
			// NumberStyles.Any with the invariant culture accepts group separators and exponents,
			// so "1,234.5" parses as 1234.5. The decimal is then formatted with the current
			// culture, and an invalid format string is not caught here.
			if(decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out d)) {
				result=d.ToString(text2);
			}
			else {
				// Text that is neither a date nor a number comes back unchanged, and the format is
				// ignored.
				result=text;
			}
			return result;
		}
	}
	class SeP: YZ , Ze {
		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='FROM_UNIXTIME(time, format, issecond)' desc='Returns a representation of the unix_timestamp argument as a value in 'YYYY-MM-DD HH:MM:SS' or YYYYMMDDHHMMSS format.  The default format value is expressed in the current time zone'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='time' desc='The time stamp value from epoch time, milliseconds is accepted.' required='true'/><input name='format' desc='The format of output.'/><input name='issecond' desc='Indicate the time stamp value is milliseconds to epoch time.'/><output desc='Returns a representation of the unix_timestamp argument as a value in 'YYYY-MM-DD HH:MM:SS' or YYYYMMDDHHMMSS format.' xsi:type='string'/></rsb:info>";
						return params_xml;
		}
		public override string qJ(string[] args) {
			if(args.Length < 1) {
				throw AM.B("FROM_UNIXTIME", "You must set at least one parameter.", new object[0]);
			}
			// The first argument is converted through Scj.w with -1L as the second argument.
			long num = Scj.w(args[0], -1L);
			string text = "";
			if(args.Length > 1) {
				text = args[1];
			}
			// By default the timestamp is treated as seconds and scaled to milliseconds. For
			// example, 1500000000 becomes 1500000000000. Only a third argument that Scj.G turns
			// into false keeps the value as milliseconds.
			bool flag = true;
			if(args.Length > 2) {
				flag = Scj.G(args[2], true);
			}
			if(flag) {
				num *= 1000;
			}
			Scn time = K(num);
			string result;
			// Scj.Qk on the format text chooses between the fixed pattern yyyy-MM-dd HH:mm:ss and
			// the caller's format.
			if(Scj.Qk(text)) {
				result = time.AS("yyyy-MM-dd HH:mm:ss");
			} else {
				result = time.AS(text);
			}
			return result;
		}
		/// <summary>
		/// Adds the milliseconds to the Unix epoch in UTC. For example, 86400000 gives 1970-01-02
		/// 00:00:00 UTC. Results outside the DateTime range make AddMilliseconds throw, and that
		/// exception is wrapped in ScM.
		/// </summary>
		public Scn K(long milliseconds) {
			try {
				DateTime dt = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );
				return new Scn( dt.AddMilliseconds( milliseconds ) );
			}
			catch(Exception ex) {
				throw new ScM(ex);
			}
		}
	}
	/// <summary>
	/// Supplies only the GETDATE metadata; its call behaviour comes from ZL.
	/// </summary>
	class Sei: ZL , Ze {
		///<summary>Metadata about this function's usage.</summary>
		public override  string aV() {
			string params_xml = "<rsb:info title='GETDATE()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to CURRENT_TIMESTAMP and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><output desc='Returns current time stamp of the database system.' xs:type='datetime'/></rsb:info>";
						return params_xml;
		}
	}
	class SeH: YZ , Ze {
		///<summary>Metadata about this function's usage.</summary>
		virtual public  string aV() {
			string params_xml = "<rsb:info title='SYSUTCDATETIME()' desc='Returns the current system date and time as a UTC datetime value. It is equal to GETUTCDATE.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><output desc='The current system date formatted as specified.' xs:type='datetime'/></rsb:info>";
						return params_xml;
		}

		/// <summary>Executes the function and returns the result.</summary>
		/// <param name='args'>The function's arguments.</param>
		/// <returns>The function's return value.</returns>
		public override string qJ(string[] args) {
			if(args.Length!=0) {
				throw AM.B(Scj.HE(this), "No parameters are accepted.", new object[0]);
			}
			// DateTime.UtcNow.ToString() uses the current culture's general date pattern, so the
			// text layout depends on the culture of the running thread.
			string result=DateTime.UtcNow.ToString();
			return result;
		}
	}
	/// <summary>
	/// Reuses SeH.qJ unchanged and overrides aV only, so GETUTCDATE and SYSUTCDATETIME return the
	/// same result.
	/// </summary>
	class Seb: SeH , Ze {
		///<summary>Metadata about this function's usage.</summary>
		public override  string aV() {
			string params_xml = "<rsb:info title='GETUTCDATE()' desc='Returns the current time stamp of the database system formatted as a UTC datetime value. This value is equal to SYSUTCDATETIME.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><output desc='The current time stamp of the database system formatted as a UTC datetime value.' xs:type='datetime'/></rsb:info>";
						return params_xml;
		}
	}
	class Seu: YZ , Ze {
		/// <summary>
		/// One static SLS instance is shared by every Seu and across all calls.
		/// </summary>
		private static SLS indexOfFunction=new SLS();

		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='INDEXOF(expressionToSearch, expressionToFind [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></rsb:info>";
						return params_xml;
		}

		/// <summary>Executes the function and returns the result.</summary>
		/// <param name='args'>The function's arguments.</param>
		/// <returns>The function's return value.</returns>
		public override string qJ(string[] args) {
			if(args.Length<2) {
				throw AM.B(Scj.HE(this), "You must set at least two parameters.", new object[0]);
			}
			if(args.Length>3) {
				throw AM.B(Scj.HE(this), "You can set at most three parameters.", new object[0]);
			}
			string result;
			// The search text goes first, and the remaining one or two arguments are packed into
			// the array for XI, keeping their order.
			if(args.Length==2) {
				result=indexOfFunction.XI(args[0], new string[] { args[1] });
			}
			else {
				result=indexOfFunction.XI(args[0], new string[] { args[1], args[2] });
			}
			return result;
		}
	}
	class Seq: YZ , Ze {
		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='ISDATE(date, [date_format])' desc='Returns 1 if the value is a valid date, time, or datetime value; otherwise, 0.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='date' desc='The datetime string.' req='true'/><input name='date_format' desc='The optional datetime format.' /><output desc='Returns 1 if the value is a valid date. Otherwise, 0.' xs:type='int'/></rsb:info>";
						return params_xml;
		}

		/// <summary>Executes the function and returns the result.</summary>
		/// <param name='args'>The function's arguments.</param>
		/// <returns>The function's return value.</returns>
		public override string qJ(string[] args) {
			if(args.Length<1) {
				throw AM.B(Scj.HE(this), "At least one parameter is required.", new object[0]);
			}
			if(args.Length>2) {
				throw AM.B(Scj.HE(this), "You must set two parameters.", new object[0]);
			}
			string text=args[0];
			string format="";
			if(args.Length>1) {
				format=args[1];
			}
			// Null or empty input is answered with "0" without any parse attempt.
			if(text==null || text.Length<=0) {
				return "0";
			}
			string result="0";
			// The answer is "1" only when the parse call returns normally. With a non-empty
			// format, Scn.o(text, format) is used; otherwise Scn.A(text) is used. Any exception
			// yields "0".
			try {
				if(format!=null && format.Length>0) {
					Scn.o(text, format);
				}
				else {
					Scn.A(text);
				}
				result="1";
			}
			catch(Exception) {
				result="0";
			}
			return result;
		}
	}
	class SeF: YZ , Ze {
		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='ISNULL ( check_expression , replacement_value )' desc='Replaces null with the specified replacement value.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='check_expression' desc='The expression to be checked for null.' required='true' /><input name='replacement_value' desc='The expression to be returned if check_expression is null.' required='true' /><output desc='Returns the value of check_expression if it is not null; otherwise, replacement_value is returned.'/></rsb:info>";
						return params_xml;
		}

		/// <summary>Executes the function and returns the result.</summary>
		/// <param name='args'>The function's arguments.</param>
		/// <returns>The function's return value.</returns>
		public override string qJ(string[] args) {
			if(args.Length != 2) {
				throw AM.B("isnull", "Two parameters are required.", new object[0]);
			}
			string result;
			// An empty string counts as null here, so ("", "x") returns "x". The replacement
			// itself is returned as given, even if it is null or empty.
			if(args[0]!=null && args[0].Length>0) {
				result=args[0];
			}
			else {
				result=args[1];
			}
			return result;
		}
	}
	class Sec: YZ , Ze {
		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='JSON_AVG(json, jsonpath)' desc='Computes the average value of a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8] or [1..12] are accepted. [x] selects all nodes.'/><output desc='Computes the average value of a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.' xsi:type='string'/></rsb:info>";
						return params_xml;
		}
		public override string qJ(string[] args) {
			if(args.Length < 1) {
				throw AM.B("JSON_AVG", "You must set at least one parameter.", new object[0]);
			}
			string result;
			// A null document returns null without calling Sen.S.
			if(args[0]==null) {
				result=null;
			} else {
				SbO values = Sen.S(args);
				double num = 0.0;
				int num2 = 0;
				// Sen.S stores null for a selected index whose item node is absent, so nulls are
				// skipped and not counted. With ["2", null, "4"], num2 ends at 2, and the sum of
				// the two converted values is divided by 2.
				foreach(var obj in values) {
					if(obj!=null) {
						num2++;
						string text = (string)obj;
						try {
							num=num+Scj.n(text, 0.0);
						}
						catch(Exception) {
							throw new ScM("The value " + obj + " is not a numeric.");
						}
					}
				}
				// With no non-null values, the division is skipped and the zero sum is returned,
				// avoiding a 0/0 NaN.
				if(num2==0) {
					result=Scj.Qa(num);
				} else {
					result=Scj.Qa(num/(double)num2);
				}
			}
			return result;
		}
	}
	class SeD: YZ , Ze {
		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='JSON_COUNT(json, jsonpath)' desc='Returns the number of elements in a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8] or [1..12] are accepted. [x] selects all nodes.'/><output desc='Returns the number of elements in a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.' xsi:type='string'/></rsb:info>";
						return params_xml;
		}
		public override string qJ(string[] args) {
			if(args.Length < 1) {
				throw AM.B("JSON_COUNT", "You must set at least one parameter.", new object[0]);
			}
			string result;
			if(args[0]==null) {
				result=null;
			} else {
				SbO values = Sen.S(args);
				int num = 0;
				// Only non-null entries are counted, so indices whose item path is absent from the
				// document do not add to the total.
				foreach(var obj in values) {
					if(obj!=null) {
						num++;
					}
				}
				result=Scj.Qu(num);
			}
			return result;
		}
	}
	class SeX: YZ , Ze {
		/// <summary>
		/// Static map from the caller's path text to its translated /json path, shared across all
		/// instances and calls.
		/// </summary>
		private static Sur<string, string> pathCache=new Sur<string, string>();

		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='JSON_EXTRACT(json, jsonpath)' desc='Selects any value in a JSON array or object. The path to the array is specified in the jsonpath argument.  Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to extract.' required='true'/><input name='jsonpath' desc='The XPath used to select the nodes. The JSONPath must be a string constant. The values of the nodes selected will be returned in a token-separated list.' required='true'/><output desc='Selects any value in a JSON array or object. Return value is numeric or null.' xsi:type='string'/></rsb:info>";
						return params_xml;
		}
		public override string qJ(string[] args) {
			if(args.Length < 2) {
				throw AM.B("JSON_EXTRACT", "You must set at least two parameters.", new object[0]);
			}
			string result;
			if(args[0]==null) {
				result=null;
			} else {
				string jsonContent = args[0];
				string jsonpath = args[1];
				// A path not starting with / sets the flag later passed to reader.n. The flag is
				// worked out from the original path on every call, not from the cache.
				bool recursive = false;
				if(!jsonpath.StartsWith("/")) {
					recursive = true;
				}
				// The key is checked again inside the lock, so two callers racing on a new path
				// translate and store it only once.
				if(!pathCache.ContainsKey(jsonpath)) {
					lock("") {
						if(!pathCache.Contains(jsonpath)) {
							string text = jsonpath;
							string text2 = text;
							if(text.StartsWith("$")) {
								text2 = Sun.E(jsonpath, 1);
							} else {
								if(text.StartsWith("x.")) {
									text2 = Sun.E(jsonpath, 1);
								}
							}
							if(text2.StartsWith(".[")) {
								text2 = Sun.E(text2, 1);
							}
							// The replacements turn segments and brackets into path steps. If
							// text2 is .a.b[0] at this point, it becomes /a/b[0], then /a/b/[0],
							// and finally /json/a/b/[0].
							text2=text2.Replace('.', '/');
							text2=text2.Replace("[", "/[");
							text2="/json"+text2;
							pathCache.D(text, text2);
						}
					}
				}
				jsonpath=pathCache.H(jsonpath);
				SFr reader=new SFr(null, new object());
				reader.S(true);
				reader.R(jsonContent);
				reader.n(recursive);
				SFK node=reader.G(jsonpath);
				if(node==null) {
					result=null;
				} else {
					// A node with D() above zero is written out through w and Q on the same path.
					// A node without D() above zero is returned from its v text.
					if(node.D() > 0) {
						reader.w(jsonpath);
						result=reader.Q();
					} else {
						string text3 = node.v();
						// Text that starts and ends with a double quote goes through Sun.n with
						// bounds 1 and Length - 1 before Scj.QE. Any other text, including null,
						// goes straight to Scj.QE.
						if(text3==null || !text3.StartsWith("\"") || !text3.EndsWith("\"")) {
							result=Scj.QE(text3);
						} else {
							result=Scj.QE(Sun.n(text3, 1, text3.Length - 1));
						}
					}
				}
			}
			return result;
		}
	}
	class SeL: YZ , Ze {
		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='JSON_MAX(json, jsonpath)' desc='Gets the maximum value in a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8] or [1..12] are accepted. [x] selects all nodes.'/><output desc='Gets the maximum value in a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.' xsi:type='string'/></rsb:info>";
						return params_xml;
		}
		public override string qJ(string[] args) {
			if(args.Length < 1) {
				throw AM.B("JSON_MAX", "You must set at least one parameter.", new object[0]);
			}
			string result;
			if(args[0]==null) {
				result=null;
			} else {
				SbO values = Sen.S(args);
				// Starts at double.MinValue, the most negative finite double. If every value is
				// skipped by Scj.Qk, that value is what gets returned.
				double num = double.MinValue;
				foreach(var obj in values) {
					string text = (string)obj;
					if(!Scj.Qk(text)) {
						try {
							double num2 = Scj.n(text, 0.0);
							if(num2 > num) {
								num = num2;
							}
						}
						catch(Exception) {
							throw new ScM("The value " + obj + " is not a numeric.");
						}
					}
				}
				result=Scj.Qa(num);
			}
			return result;
		}
	}
	class Seg: YZ , Ze {
		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='JSON_MIN(json, jsonpath)' desc='Gets the minimum value in a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8] or [1..12] are accepted. [x] selects all nodes.'/><output desc='Gets the minimum value in a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.' xsi:type='string'/></rsb:info>";
						return params_xml;
		}
		public override string qJ(string[] args) {
			if(args.Length < 1) {
				throw AM.B("JSON_MIN", "You must set at least one parameter.", new object[0]);
			}
			string result;
			if(args[0]==null) {
				result=null;
			} else {
				SbO values = Sen.S(args);
				// This literal is double.MaxValue. If every value is skipped by Scj.Qk, it is
				// returned as the minimum.
				double num = 1.7976931348623157E+308;
				foreach(var obj in values) {
					string text = (string)obj;
					if(!Scj.Qk(text)) {
						try {
							double num2 = Scj.n(text, 0.0);
							if(num2 < num) {
								num = num2;
							}
						}
						catch(Exception) {
							throw new ScM("The value " + obj + " is not a numeric.");
						}
					}
				}
				result=Scj.Qa(num);
			}
			return result;
		}
	}
	class Sen: YZ , Ze {
		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='JSON_SUM(json, jsonpath)' desc='Computes the summary value in JSON according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8] or [1..12] are accepted. [x] selects all nodes.'/><output desc='Computes the summary value in JSON according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></rsb:info>";
						return params_xml;
		}
		public override string qJ(string[] args) {
			if(args.Length < 1) {
				throw AM.B("JSON_SUM", "You must set at least one parameter.", new object[0]);
			}
			string result;
			if(args[0]==null) {
				result=null;
			} else {
				SbO values = S(args);
				double num = 0.0;
				// Every collected entry is converted and added, including the nulls that Sen.S
				// stores for absent item nodes.
				foreach(var obj in values) {
					string text = (string)obj;
					try {
						num += Scj.n(text, 0.0);
					}
					catch(Exception) {
						throw new ScM("The value " + obj + " is not a numeric.");
					}
				}
				result=Scj.Qa(num);
			}
			return result;
		}
		/// <summary>
		/// Shared by the JSON aggregates. It builds prefixPath from /json/ plus the text before the
		/// first '[' and suffixPath from the text after the first ']', with dots turned into
		/// slashes. The bracket content becomes the selector. It then returns the v text of each
		/// selected child as a list, with null for children whose item path is missing.
		/// </summary>
		public static SbO S(string[] args) {
			try {
				string jsonContent = args[0];
				string text = "";
				// With only the document given, the path is empty. An empty path counts as
				// recursive and has no brackets, so it selects every child of /json/.
				if(args.Length >= 2) {
					text = args[1];
				}
				bool recursive = false;
				if(!text.StartsWith("/")) {
					recursive = true;
				}
				if(text.StartsWith("$")) {
					text=Sun.E(text, 1);
				}
				Suv prefixPath = new Suv();
				Suv suffixPath = new Suv();
				string text2 = "";
				prefixPath.Nt("/json/");
				int num = text.IndexOf("[");
				int num2 = text.IndexOf("]");
				// Both a '[' and a ']' must be present. Without them, the path text is not added
				// to the prefix and text2 stays empty, which selects all children.
				if(num!=-1 && num2!=-1) {
					string text3=Sun.n(text, 0, num).Replace('.', '/');
					prefixPath.Nt(text3);
					// A separator is added only when the prefix part is non-empty and lacks one,
					// so "a.b[x]" gives "/json/a/b/" and "[x]" gives just "/json/".
					if(!text3.EndsWith("/") && text3.Length>0) {
						prefixPath.Nt("/");
					}
					string text4=Sun.E(text, num2 + 1).Replace('.', '/');
					if(!text4.StartsWith("/") && text4.Length>0) {
						suffixPath.Nt("/");
					}
					suffixPath.Nt(text4);
					text2=Sun.n(text, num + 1, num2);
				}
				bool flag = false;
				bool flag2 = false;
				int num3 = -1;
				int num4 = -1;
				try {
					// ".." marks a range whose bounds come from Scj.S with -1 as the fallback, and
					// a -1 upper bound leaves the range open. Text that Sun.R matches against "x"
					// selects all. Any other text is taken as a single index.
					if(text2.Length > 0) {
						int num5 = text2.IndexOf("..");
						if(num5 > -1) {
							flag2 = true;
							string p22 = Sun.n(text2, 0, num5);
							num3=Scj.S(p22, -1);
							string p23 = Sun.E(text2, num5 + 2);
							num4=Scj.S(p23, -1);
						} else if(Sun.R(text2, "x")) {
							flag = true;
						} else {
							num3=Scj.S(text2, -1);
						}
					} else {
						flag = true;
					}
				}
				catch(Srj ex) {
					throw new ScM("Invalid path : " + text + ", " + SFD.o(ex));
				}
				SFr reader = new SFr(null, new object());
				reader.S(true);
				reader.R(jsonContent);
				reader.n(recursive);
				SbO values = new SbO();
				SFK node = reader.G(prefixPath.ToString());
				if(node!=null) {
					int num5 = node.D();
					for(int i = 0; i < num5; i++) {
						// A recursive path, meaning one not starting with /, uses zero-based
						// indices, and any other path uses one-based indices. For example, with a
						// non-recursive path, three children, num3 = 2 and num4 = -1, num6 runs 1,
						// 2, 3 and picks 2 and 3.
						int num6 = (recursive ? i : (i+1));
						bool flag3 = false;
						if(flag2) {
							if(num6 >= num3 && (num6 <= num4 || num4==-1)) {
								flag3 = true;
							}
						} else if(flag) {
							flag3 = true;
						} else if(num6==num3) {
							flag3 = true;
						}
						if(flag3) {
							string text5 = null;
							// Each selected child is looked up again by index with the suffix
							// appended. A missing node still adds a null, so the list keeps one
							// entry per selected index.
							SFK itemNode = reader.G(prefixPath.ToString() + "[" + num6 + "]" + suffixPath.ToString());
							if(itemNode != null) {
								text5=itemNode.v();
							}
							values.Add(text5);
						}
					}
				}
				return values;
			}
			catch(Exception ex) {
				throw new ScM(SFD.o(ex));
			}
		}
	}
	class Sew: YZ , Ze {
		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='LEFT ( character_expression , integer_expression )' desc='Returns the specified number of characters counting from the left of the specified string.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><input name='integer_expression' desc='The positive integer that specifies how many characters will be returned counting from the left of character_expression.' required='true' /><output desc='The substring.'/></rsb:info>";
						return params_xml;
		}

		/// <summary>Executes the function and returns the result.</summary>
		/// <param name='args'>The function's arguments.</param>
		/// <returns>The function's return value.</returns>
		public override string qJ(string[] args) {
			if(args.Length!=2) {
				throw AM.B("left", "Two parameters are required.", new object[0]);
			}
			string result;
			// A null string returns null before the count is even parsed.
			if(args[0]==null) {
				result=null;
			}
			else {
				string text=args[0];
				int num=-1;
				// A count that fails int.Parse leaves num at -1, so it produces the same error as
				// a negative count.
				try {
					num=int.Parse(args[1]);
				}
				catch(Exception) {
				}
				// Zero passes this check, so a count of 0 is accepted.
				if(num<0) {
					throw AM.B("left", "The count value requires a positive number.", new object[0]);
				}
				// The count is clamped to the string length. For example, "abc" with 5 uses
				// Math.Min(3, 5) = 3, and with 2 uses 2.
				result=Sun.n(text, 0, Math.Min(text.Length, num));
			}
			return result;
		}
	}
	class SeM: YZ , Ze {
		/// <summary>
		/// One static SLu instance is shared by every SeM and across all calls.
		/// </summary>
		private static SLu lengthFunction=new SLu();

		///<summary>Metadata about this function's usage.</summary>
		public  string aV() {
			string params_xml = "<rsb:info title='LEN(string_expression)' desc='Returns the number of characters of the specified string expression.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='string_expression' desc='The string expression.' req='true'/><output desc='The number of characters of the specified string expression.' xs:type='int'/></rsb:info>";
						return params_xml;
		}

		/// <summary>Executes the function and returns the result.</summary>
		/// <param name='args'>The function's arguments.</param>
		/// <returns>The function's return value.</returns>
		public override string qJ(string[] args){
			if(args.Length!=1) {
				throw AM.B(Scj.HE(this), "You must set one parameter.", new object[0]);
			}
			// The string goes to XI with an empty array, since LEN takes no further arguments.
			string result=lengthFunction.XI(args[0], new string[0]);
			return result;
		}
	}
}
