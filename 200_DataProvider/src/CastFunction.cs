/*
 * Implements SQL CAST. A type name plus optional precision and scale are resolved into a numeric
 * type code, which picks a conversion branch in Evaluate or, in BuildAggregate, the shape of the
 * result column. ResolveTargetType, ResolvePrecision and ResolveScale read the same argument
 * layout (value, type name, then numbers), so Evaluate, BuildAggregate and GetCastParameters agree
 * on positions. Most conversions go through the connection's text form and ReadObject. Time values
 * are truncated to the requested fractional digits by ScaleTime, which treats the sub-second part
 * of DateTimeParser.s() as 100-nanosecond units.
 */
using System;

namespace DataProvider
{
	
	
	internal class CastFunction:ScalarFunction
	{
		/// <summary>
		/// Built lazily by GetTimeParseOptions and then reused for every later string check on this
		/// instance.
		/// </summary>
		private TimeOfDay.ParseOptions timeParseOptions;
		private bool isAggregate;
		
		public CastFunction():this(false)
		{
		}
		
		public CastFunction(bool aggregate):base("CAST", - 99, 2, 255)
		{
			isAggregate = aggregate;
		}
		
		public override System.Object Evaluate(FormulaContext context, System.Object[] values)
		{
			IValueReader stage = context.GetConnectionInfo();
			int targetType, scale;
			
			// With fewer than two values (no type name) the cast returns null, as it also does for
			// a null source value below.
			if (values != null && values.Length > 1)
			{
				targetType = ResolveTargetType(values);
				scale = ResolveScale(values);
				
				System.Object fromValue = values[0];
				
				if (fromValue == null)
				{
					return null;
				}
				// Code 5 branch: a value that is not a DateTimeParser is rendered as text and
				// reread as code 6, and only its p(), l() and d() parts go into the new date.
				if (targetType == 5)
				{
					if (!(fromValue is DateTimeParser))
					{
						String strval = stage.ToText(fromValue);
						fromValue = stage.ReadObject(strval, 6, 0);
					}
					DateTimeParser v = ((DateTimeParser) fromValue);
					return ValueConverter3.CreateDate(v.p(), v.l(), v.d());
				}
				else if (targetType == 17)
				{
					// The TimeAsTimeOfDay connection option, read with false as fallback, decides
					// whether ScaleTime returns a TimeOfDay or a DateTimeParser.
					bool useTimeOfDay = EvaluateBool(context.GetDataSource(), ConnectionOption.TimeAsTimeOfDay, false);
					
					if (fromValue is TimeOfDay || fromValue is DateTimeParser)
					{
						return ScaleTime(fromValue, scale, useTimeOfDay);
					}
					else
					{
						String strval = stage.ToText(fromValue);
						// Text is first parsed directly as code 17 at the requested scale; if that
						// throws for any reason, it is reread as a code 6 timestamp and its time
						// part is scaled instead.
						try
						{
							System.Object parsedTime = context.GetValueAccessor().eV(strval, 17, scale, null);
							return ScaleTime(parsedTime, scale, useTimeOfDay);
						}
						catch (System.Exception)
						{
						}
						DateTimeParser timestamp = ((DateTimeParser) stage.ReadObject(strval, 6, scale));
						return ScaleTime(timestamp, scale, useTimeOfDay);
					}
				}
				else if (targetType == 6)
				{
					if (fromValue is DateTimeParser)
					{
						DateTimeParser v = ((DateTimeParser) fromValue);
						// A DateTimeParser whose Eb() is 2, like a TimeOfDay value, is moved onto
						// 1900-01-01 keeping hours, minutes, seconds and EX(), so a time-only
						// value becomes a full timestamp.
						if (v.Eb() == 2)
						{
							fromValue = new DateTimeParser(1900, 1, 1, v.Ew(), v.Eg(), v.EQ(), v.EX());
						}
					}
					else if (fromValue is TimeOfDay)
					{
						TimeOfDay atval = (TimeOfDay) fromValue;
						fromValue = new DateTimeParser(1900, 1, 1, atval.GetHours(), atval.GetMinutes(), atval.GetSeconds(), atval.GetMilliseconds());
					}
					else
					{
						// A string that parses as a time under the lenient options (colons not
						// checked) is still converted by wb, but its date is then replaced with
						// 1900-01-01 so only the time survives.
						bool parsedSpecialTimestamp = false;
						if (fromValue is String)
						{
							try
							{
								TimeOfDay.ParseWithOptions((String) fromValue, GetTimeParseOptions());
								parsedSpecialTimestamp = true;
							}
							catch (System.Exception)
							{
							}
						}
						
						fromValue = context.GetValueAccessor().wb(fromValue, null);
						if (parsedSpecialTimestamp)
						{
							DateTimeParser v = ((DateTimeParser) fromValue);
							fromValue = new DateTimeParser(1900, 1, 1, v.Ew(), v.Eg(), v.EQ(), v.EX());
						}
					}
					
					// This branch reads its fractional-digit count again from the third argument,
					// matching ResolveScale for code 6; -1 means none was given.
					scale = - 1;
					if (values.Length >= 3)
					{
						scale = Functions.Vi(values[2], - 1);
					}
					
					// Scales above 7 leave the value untouched, and so does -1. Scales 0 to 7
					// truncate s() to that many digits: scale 3 gives divideUp 10000, so 123456789
					// becomes 123450000. Anything below -1 is rejected.
					if (scale > 7)
					{
						return fromValue;
					}
					else if (scale > - 1)
					{
						long ticks = ((DateTimeParser) fromValue).s();
						int divideUp = (int) System.Math.Pow(10, 7 - scale);
						return new DateTimeParser(ticks / divideUp * divideUp);
					}
					else if (scale == - 1)
					{
						return fromValue;
					}
					else
					{
						String tmp0 = "CAST";
						String tmp1 = "The scale value '{0}' is invalid in CAST function.";
						System.Object[] tmp2 = new System.Object[]{scale};
						throw ErrorFactory5.d(tmp0, tmp1, tmp2);
						
					}
				}
				else if (targetType == 7)
				{
					// Code 7 branch returns a decimal. Precision comes from the third argument and
					// scale from the fourth, and a scale above the precision is rejected before
					// any parsing.
					int precision = ResolvePrecision(values);
					
					if (scale > precision)
					{
						throw ErrorFactory5.d("CAST", "The scale should be less than or equal to the precision.", new System.Object[0]);
					}
					
					if (precision > - 1)
					{
						String strval = stage.ToText(fromValue);
						
						// Null or empty text converts to decimal zero without any precision check.
						if (strval == null || strval.Equals(""))
						{
							return new decimal(0);
						}
						
						bool nonNegative = true;
						if (strval[0] == '-')
						{
							nonNegative = false;
						}
						
						// Counts integer digits, meaning characters before the '.', skipping a
						// leading '-'. An integer part of exactly "0" counts as none, so "-0.25"
						// gives 0 and "-123.45" gives 3.
						int len = System.Convert.ToInt32(strval.Length);
						int digitPlace = 0;
						bool pastDecimal = true;
						for (int i = nonNegative?0:1; i < len; i++)
						{
							char x = strval[i];
							if (x == '.')
							{
								if (digitPlace == 1 && i - 1 >= 0 && strval[i - 1] == '0')
								{
									digitPlace = 0;
								}
								
								pastDecimal = false;
							}
							else if (pastDecimal)
							{
								digitPlace++;
							}
						}
						// The integer digits must fit the precision, and a scale of -1 becomes 0
						// after parsing. The scale must then fit what remains: with "123.45" and
						// precision 5, scale 2 passes and scale 3 raises an error.
						if (precision >= digitPlace)
						{
							decimal number = ((decimal) context.GetValueConverter().eV(strval, targetType, scale, null));
							
							if (scale == - 1)
							{
								scale = 0;
							}
							if (scale > (precision - digitPlace))
							{
								String tmp3 = "CAST";
								String tmp4 = "The scale '{0}' specified in the CAST function is invalid.";
								System.Object[] tmp5 = new System.Object[]{scale};
								throw ErrorFactory5.d(tmp3, tmp4, tmp5);
							}
							
							// When StringUtil.tX accepts the AppendZeroSuffixToDecimal setting
							// (true passed), the number is rounded to the scale by Math.Round,
							// which on decimal rounds midpoints to even; otherwise the parsed
							// number is returned as is.
							if (StringUtil.tX(context.GetDataSource().VV("AppendZeroSuffixToDecimal"), true))
							{
								return System.Math.Round(number, scale);
							}
							else
							{
								return number;
							}
						}
						else
						{
							String tmp6 = "CAST";
							String tmp7 = "The precision '{0}' specified in the CAST function is invalid.";
							System.Object[] tmp8 = new System.Object[]{precision};
							throw ErrorFactory5.d(tmp6, tmp7, tmp8);
							
						}
					}
					else
					{
						// Without a precision the text goes to ReadObject with the code and scale
						// unchanged.
						String strval = stage.ToText(fromValue);
						return stage.ReadObject(strval, targetType, scale);
					}
				}
				else if (targetType == 12)
				{
					// The integer branches floor through double, so -2.5 becomes -3 rather than
					// -2; codes 11 and 10 map booleans to 1 and 0 before that.
					double dV = System.Convert.ToDouble(fromValue);
					return System.Convert.ToInt64(System.Math.Floor(dV));
				}
				else if (targetType == 11)
				{
					if (fromValue is bool)
					{
						return ((bool) fromValue)?1:0;
					}
					else
					{
						String strVal = stage.ToText(fromValue);
						double dV = System.Convert.ToDouble(fromValue);
						return System.Convert.ToInt32(System.Math.Floor(dV));
					}
				}
				else if (targetType == 10)
				{
					if (fromValue is bool)
					{
						return ((short) (((bool) fromValue)?1:0));
					}
					else
					{
						String strVal = stage.ToText(fromValue);
						double dV = System.Convert.ToDouble(fromValue);
						return System.Convert.ToInt16(System.Math.Floor(dV));
					}
				}
				else if (targetType == 16)
				{
					// Code 16 produces text. Eb() of 1 formats as a date, and Eb() of 2 as a time
					// that shows milliseconds only when EX() is nonzero. Other timestamps use the
					// connection's text form, and byte arrays are decoded with code page 1252.
					if (fromValue is DateTimeParser)
					{
						DateTimeParser dv = ((DateTimeParser) fromValue);
						if (1 == dv.Eb())
						{
							return dv.eJ("yyyy-MM-dd");
						}
						else if (2 == dv.Eb())
						{
							if (dv.EX() != 0)
							{
								return dv.eJ("HH:mm:ss.fff");
							}
							else
							{
								return dv.eJ("HH:mm:ss");
							}
						}
						else
						{
							return stage.ToText(dv);
						}
					}
					else if (fromValue is System.Byte[])
					{
						return System.Text.Encoding.GetEncoding(1252).GetString(((System.Byte[]) fromValue));
					}
					else
					{
						return stage.ToText(fromValue);
					}
				}
                else if (targetType == 9) // guid
                {
                    String rv = stage.ToText(fromValue).Trim();
                    // Exactly 32 trimmed characters are regrouped 8-4-4-4-12 with hyphens; any
                    // other length is returned trimmed but otherwise unchanged.
                    if (rv.Length == 32)
                    {
                        String part1 = StringSlicer.g(rv, 0, 8);
                        String part2 = StringSlicer.g(rv, 8, 12);
                        String part3 = StringSlicer.g(rv, 12, 16);
                        String part4 = StringSlicer.g(rv, 16, 20);
                        String part5 = StringSlicer.j(rv, 20); // to end
                        rv = part1 + "-" + part2 + "-" + part3 + "-" + part4 + "-" + part5;
                    }
                    return rv;
                }
				else if (targetType == 1)
				{
					// Code 1 conversion is left entirely to the value accessor's DO.
					return context.GetValueAccessor().DO(fromValue, null, null);
				}
				else
				{
					// Every other code is rebuilt from the value's text by ReadObject with the
					// resolved scale.
					String strVal = stage.ToText(fromValue);
					return stage.ReadObject(strVal, targetType, scale);
				}
				
			}
			
			return null;
		}
		
		/// <summary>
		/// Describes the CAST result column at planning time. Only literal arguments (those with a
		/// value source) in positions 1 to 3 are collected. Position 0 stays null, because for the
		/// first argument only its expression's AllowBatch() is read, as the buffering flag.
		/// </summary>
		public override IBinding BuildAggregate(IBinding[] arguments)
		{
			int count = arguments.Length;
			System.Object[] args = new System.Object[arguments.Length];
			
			bool bufferingRequired = false;
			
			
			if (count >= 1)
			{
				if (arguments[0].GetExpression() != null)
				{
					bufferingRequired = arguments[0].GetExpression().AllowBatch();
				}
			}
			
			if (count >= 2)
			{
				if (arguments[1].GetValueSource() != null)
				{
					args[1] = arguments[1].GetValueSource().GetRawValue();
				}
			}
			
			
			if (count >= 3)
			{
				if (arguments[2].GetValueSource() != null)
				{
					args[2] = arguments[2].GetValueSource().GetRawValue();
				}
			}
			
			
			if (count >= 4)
			{
				if (arguments[3].GetValueSource() != null)
				{
					args[3] = arguments[3].GetValueSource().GetRawValue();
				}
			}
			
			// Missing (negative) length and scale fall back to ReaderDefaults for the type, and
			// the settings' precision is derived from the type and that length.
			int type = ResolveTargetType(args);
			int length = ResolvePrecision(args);
			
			if (length < 0)
			{
				length = ReaderDefaults.m(type);
			}
			
			int scale = ResolveScale(args);
			if (scale < 0)
			{
				scale = ReaderDefaults.W(type);
			}
			
			int precision = ReaderDefaults.B(type, length);
			
			IBinding retValue = new FunctionNode(new ExtendedSettings(- 1, "", "", "", "", "CAST", "CAST", type, 0, length, precision, scale, false, false, false, true, true, bufferingRequired, false, null, null, null), null);
			return retValue;
		}
		
		public override bool IsAggregate()
		{
			return isAggregate;
		}
		
		public override bool RequiresRow()
		{
			bool result = true;
			return result;
		}
		
		/// <summary>
		/// Resolves [type code, precision, scale] from a parsed call without evaluating it. The
		/// second argument is read as text, and the third and fourth as integers defaulting to -1,
		/// matching the layout Evaluate uses.
		/// </summary>
		public static int[] GetCastParameters(FunctionCall call)
		{
			ItemList2<Expression> arguments = call.GP();
			object[] args = new object[arguments.GetCount()];
			
			if (arguments.GetCount() >= 2)
			{
				args[1] = arguments.GetAt(1).GM().FormatOrDefault((string) null);
			}
			
			if (arguments.GetCount() >= 3)
			{
				args[2] = arguments.GetAt(2).GM().ToInt(- 1);
			}
			
			if (arguments.GetCount() >= 4)
			{
				args[3] = arguments.GetAt(3).GM().ToInt(- 1);
			}
			
			int[] result = new int[3];
			result[0] = ResolveTargetType(args);
			result[1] = ResolvePrecision(args);
			result[2] = ResolveScale(args);
			return result;
		}
		
		/// <summary>
		/// Maps a type name from args[1], after StringUtil.vS, to its code. Names must match
		/// exactly, except that any name starting with "datetime" is a datetime and any other
		/// starting with "date" is a date; the datetime test comes first, so "datetime2" is not
		/// taken as a date. "real" maps to float while "float" maps to double. longvarbinary and
		/// unknown names throw.
		/// </summary>
		public static int ResolveTargetType(System.Object[] args)
		{
			String name = StringUtil.vS((String) args[1]);
			
			String typestr;
			
			if (name.Equals("varchar") || name.Equals("string") || name.Equals("nvarchar") || name.Equals("nchar") || name.Equals("char") || name.Equals("text") || name.Equals("ntext"))
			{
				typestr = "string";
			}
			else if (name.Equals("tinyint"))
			{
				typestr = "tinyint";
			}
			else if (name.Equals("short") || name.Equals("smallint") || name.Equals("int16"))
			{
				typestr = "short";
			}
			else if (name.Equals("int") || name.Equals("integer") || name.Equals("int32"))
			{
				typestr = "int";
			}
			else if (name.Equals("long") || name.Equals("bigint") || name.Equals("int64"))
			{
				typestr = "long";
			}
			else if (name.Equals("real"))
			{
				typestr = "float";
			}
			else if (name.Equals("double") || name.Equals("float"))
			{
				typestr = "double";
			}
			else if (name.Equals("decimal") || name.Equals("numeric") || name.Equals("number"))
			{
				typestr = "decimal";
			}
			else if (name.Equals("bool") || name.Equals("boolean") || name.Equals("bit"))
			{
				typestr = "boolean";
			}
			else if (name.StartsWith("datetime") || name.Equals("timestamp"))
			{
				typestr = "datetime";
			}
			else if (name.StartsWith("date"))
			{
				typestr = "date";
			}
			else if (name.Equals("time"))
			{
				typestr = "time";
			}
		    else if (name.Equals("guid") || name.Equals("uuid"))
			{
				typestr = "uuid";
			}
			else if (name.Equals("binary"))
			{
				typestr = "binary";
			}
			else if (name.Equals("varbinary"))
			{
				typestr = "varbinary";
			}
			else if (name.Equals("longvarbinary"))
			{
				String tmp0 = "sql:function";
				String tmp1 = "{0} is not supported as a target type for CAST.";
				System.Object[] tmp2 = new System.Object[]{name};
				throw ErrorFactory5.d(tmp0, tmp1, tmp2);
				
			}
			else
			{
				String tmp3 = "sql:function";
				String tmp4 = "Unknown datatype: {0}.";
				System.Object[] tmp5 = new System.Object[]{name};
				throw ErrorFactory5.d(tmp3, tmp4, tmp5);
			}
			return DataTypeNames.K(typestr);
		}
		
		/// <summary>
		/// Returns the third argument as an integer, or -1 when it is absent; any failure is
		/// rethrown as a plain Exception carrying ExceptionFormatter's text.
		/// </summary>
		public static int ResolvePrecision(System.Object[] args)
		{
			try
			{
				if (args.Length >= 3)
				{
					return Functions.Vi(args[2], - 1);
				}
				return - 1;
			}
			catch (System.Exception ex)
			{
				throw new System.Exception(ExceptionFormatter.T(ex));
			}
		}
		
		/// <summary>
		/// Re-resolves the type because codes 17 and 6 take their scale from the third argument,
		/// while every other type takes it from the fourth; an absent argument means -1.
		/// </summary>
		public static int ResolveScale(System.Object[] args)
		{
			try
			{
				int type = ResolveTargetType(args);
                if (type == 17 || type == 6)
                {
                    if (args.Length >= 3)
                    {
                        return Functions.Vi(args[2], -1);
                    }
                }
                else
                {
                    if (args.Length >= 4)
                    {
                        return Functions.Vi(args[3], -1);
                    }
                }
				return - 1;
			}
			catch (System.Exception ex)
			{
				throw new System.Exception(ExceptionFormatter.T(ex));
			}
		}
		
		/// <summary>
		/// Truncates a time to the requested fractional digits. For a DateTimeParser the sub-second
		/// part is s() mod 10^7. With asTimeOfDay it is multiplied by 100 into nanoseconds:
		/// remainder 1234567 is 123456700 ns, and scale 3 keeps 123000000. Scale -1 keeps
		/// everything, and anything below -1 throws.
		/// </summary>
		private System.Object ScaleTime(System.Object value, int scale, bool asTimeOfDay)
		{
			System.Object result;
			if (value is DateTimeParser)
			{
				DateTimeParser timestamp = ((DateTimeParser) value);
				if (asTimeOfDay)
				{
					if (scale == - 1)
					{
						result = TimeOfDay.FromHmsNanoseconds(timestamp.Ew(), timestamp.Eg(), timestamp.EQ(), ((int) (timestamp.s() % 10000000)) * 100);
					}
					else if (scale > - 1)
					{
						int nanos = ((int) (timestamp.s() % 10000000)) * 100;
						if (scale <= 9)
						{
							int divisor = (int) System.Math.Pow(10, 9 - scale);
							nanos = nanos / divisor * divisor;
						}
						result = TimeOfDay.FromHmsNanoseconds(timestamp.Ew(), timestamp.Eg(), timestamp.EQ(), nanos);
					}
					else
					{
						String tmp0 = "CAST";
						String tmp1 = "The scale value '{0}' is invalid in CAST function.";
						System.Object[] tmp2 = new System.Object[]{scale};
						throw ErrorFactory5.d(tmp0, tmp1, tmp2);
						
					}
				}
				else
				{
					// Timestamp results are rebuilt from hours, minutes, seconds and milliseconds,
					// and the sub-millisecond rest (mod 10000) is reapplied through o() only when
					// it is nonzero. For example, 1234567 at scale 5 becomes 1234500, giving 123
					// ms plus 4500.
					if (scale == - 1)
					{
						value = ValueConverter3.FromEpochOffset(timestamp.Ew(), timestamp.Eg(), timestamp.EQ(), timestamp.EX());
						
						long NS = timestamp.s() % 10000;
						
						if (NS != 0)
						{
							((DateTimeParser) value).o(NS);
						}
						
						result = value;
					}
					else if (scale > - 1)
					{
						int micros = ((int) (timestamp.s() % 10000000));
						
						// Scales above 7 here, or above 9 for nanoseconds, skip truncation,
						// because 10 to a negative power cast to int would be a zero divisor.
						if (scale <= 7)
						{
							int divisor = (int) System.Math.Pow(10, 7 - scale);
							micros = micros / divisor * divisor;
						}
						value = ValueConverter3.FromEpochOffset(timestamp.Ew(), timestamp.Eg(), timestamp.EQ(), micros / 10000);
						
						if (micros % 10000 > 0)
						{
							((DateTimeParser) value).o((long) (micros % 10000));
						}
						
						result = value;
					}
					else
					{
						String tmp3 = "CAST";
						String tmp4 = "The scale value '{0}' is invalid in CAST function.";
						System.Object[] tmp5 = new System.Object[]{scale};
						throw ErrorFactory5.d(tmp3, tmp4, tmp5);
						
					}
				}
			}
			else
			{
				// A value that is not a DateTimeParser is treated as a TimeOfDay: for scale -1 it
				// is returned as is, otherwise its nanoseconds are truncated the same way.
				if (scale == - 1)
				{
					result = value;
				}
				else if (scale > - 1)
				{
					TimeOfDay atv = (TimeOfDay) value;
					int micros = (int) atv.GetNanoseconds();
					if (scale <= 9)
					{
						int divisor = (int) System.Math.Pow(10, 9 - scale);
						micros = micros / divisor * divisor;
					}
					result = TimeOfDay.FromHmsNanoseconds(atv.GetHours(), atv.GetMinutes(), atv.GetSeconds(), micros);
				}
				else
				{
					String tmp6 = "CAST";
					String tmp7 = "The scale value '{0}' is invalid in CAST function.";
					System.Object[] tmp8 = new System.Object[]{scale};
					throw ErrorFactory5.d(tmp6, tmp7, tmp8);
					
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Caches options with colon checking turned off, so the code 6 branch of Evaluate can test
		/// strings leniently for a time-only form.
		/// </summary>
		private TimeOfDay.ParseOptions GetTimeParseOptions()
		{
			TimeOfDay.ParseOptions dp;
			if (timeParseOptions == null)
			{
				timeParseOptions = TimeOfDay.CreateOptions();
				timeParseOptions.CheckColons = false;
			}
			dp = timeParseOptions;
			return dp;
		}
	}
}
