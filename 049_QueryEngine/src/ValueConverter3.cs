/*
 * Turns loosely typed values into numeric, boolean, binary, text and date types. Each To method
 * returns the caller's default for null, sends strings to a DataValueConverter's ConvertValue with
 * a fixed type code, reads DateTimeValue through its g member, converts DateTime and TimeSpan by
 * their Ticks, and leaves other values to System.Convert. ConvertTo picks one of these methods by
 * type code and, for codes it does not list, formats the value to text and parses that text back
 * with the converter. Every conversion reaches the converter through GetConverter, so an instance
 * built without one uses DataValueConverter.Default.
 */
namespace QueryEngine
{
	internal class ValueConverter3 : ValueConverterBase
	{
		/// <summary>
		/// Set once by a constructor and may be null; it is read only through GetConverter, which
		/// substitutes the shared default.
		/// </summary>
		private DataValueConverter converter;
		/// <summary>
		/// Chains to the other constructor with null, so string conversions fall back to
		/// DataValueConverter.Default.
		/// </summary>
		public ValueConverter3() : this((DataValueConverter)null)
		{
		}
		public ValueConverter3(DataValueConverter valueConverter)
		{
			this.converter = valueConverter;
		}
		/// <summary>
		/// Example: a TimeSpan of one second becomes 10000000, its tick count, and a DateTime
		/// becomes its ticks since 0001-01-01; strings are parsed with type code 7, and the decimal
		/// unboxing cast throws InvalidCastException if the converter returns another type.
		/// </summary>
		public decimal ToDecimal(object value, decimal defaultValue)
		{
			decimal result;
			if (value == null)
			{
				result = defaultValue;
			}
			else
			{
				if (value is string)
				{
					result = (decimal)this.GetConverter().ConvertValue(value.ToString(), 7, 0);
				}
				else
				{
					if (value is DateTimeValue)
					{
						result = System.Convert.ToDecimal(((DateTimeValue)value).g());
					}
					else
					{
						if (value is System.DateTime)
						{
							result = System.Convert.ToDecimal(((System.DateTime)value).Ticks);
						}
						else
						{
							if (value is System.TimeSpan)
							{
								result = System.Convert.ToDecimal(((System.TimeSpan)value).Ticks);
							}
							else
							{
								result = System.Convert.ToDecimal(value);
							}
						}
					}
				}
			}
			return result;
		}
		public double ToDouble(object value, double defaultValue)
		{
			double result;
			if (value == null)
			{
				result = defaultValue;
			}
			else
			{
				if (value is string)
				{
					result = (double)this.GetConverter().ConvertValue(value.ToString(), 8, 0);
				}
				else
				{
					if (value is DateTimeValue)
					{
						result = ((DateTimeValue)value).g();
					}
					else
					{
						if (value is System.DateTime)
						{
							result = System.Convert.ToDouble(((System.DateTime)value).Ticks);
						}
						else
						{
							if (value is System.TimeSpan)
							{
								result = System.Convert.ToDouble(((System.TimeSpan)value).Ticks);
							}
							else
							{
								result = System.Convert.ToDouble(value);
							}
						}
					}
				}
			}
			return result;
		}
		public float ToSingle(object value, float defaultValue)
		{
			float result;
			if (value == null)
			{
				result = defaultValue;
			}
			else
			{
				if (value is string)
				{
					result = (float)this.GetConverter().ConvertValue(value.ToString(), 15, 0);
				}
				else
				{
					if (value is DateTimeValue)
					{
						result = ((DateTimeValue)value).g();
					}
					else
					{
						if (value is System.DateTime)
						{
							result = System.Convert.ToSingle(((System.DateTime)value).Ticks);
						}
						else
						{
							if (value is System.TimeSpan)
							{
								result = System.Convert.ToSingle(((System.TimeSpan)value).Ticks);
							}
							else
							{
								result = System.Convert.ToSingle(value);
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Strings use type code 11. Convert.ToInt32 rounds half to even, so a boxed 2.5 gives 2
		/// and 3.5 gives 4, and it throws OverflowException above Int32.MaxValue ticks, which is
		/// any DateTime or TimeSpan past about 214.7 seconds.
		/// </summary>
		public int ToInt32(object value, int defaultValue)
		{
			int result;
			if (value == null)
			{
				result = defaultValue;
			}
			else
			{
				if (value is string)
				{
					result = (int)this.GetConverter().ConvertValue(value.ToString(), 11, 0);
				}
				else
				{
					if (value is DateTimeValue)
					{
						result = (int)((DateTimeValue)value).g();
					}
					else
					{
						if (value is System.DateTime)
						{
							result = System.Convert.ToInt32(((System.DateTime)value).Ticks);
						}
						else
						{
							if (value is System.TimeSpan)
							{
								result = System.Convert.ToInt32(((System.TimeSpan)value).Ticks);
							}
							else
							{
								result = System.Convert.ToInt32(value);
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Uses type code 12; DateTime and TimeSpan ticks are already longs, so those branches
		/// cannot overflow.
		/// </summary>
		public long ToInt64(object value, long defaultValue)
		{
			long result;
			if (value == null)
			{
				result = defaultValue;
			}
			else
			{
				if (value is string)
				{
					result = (long)this.GetConverter().ConvertValue(value.ToString(), 12, 0);
				}
				else
				{
					if (value is DateTimeValue)
					{
						result = ((DateTimeValue)value).g();
					}
					else
					{
						if (value is System.DateTime)
						{
							result = System.Convert.ToInt64(((System.DateTime)value).Ticks);
						}
						else
						{
							if (value is System.TimeSpan)
							{
								result = System.Convert.ToInt64(((System.TimeSpan)value).Ticks);
							}
							else
							{
								result = System.Convert.ToInt64(value);
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Uses type code 10; Int16 holds at most 32767 ticks, about 3.3 milliseconds, before
		/// Convert.ToInt16 throws OverflowException.
		/// </summary>
		public short ToInt16(object value, short defaultValue)
		{
			short result;
			if (value == null)
			{
				result = defaultValue;
			}
			else
			{
				if (value is string)
				{
					result = (short)this.GetConverter().ConvertValue((string)value, 10, 0);
				}
				else
				{
					if (value is DateTimeValue)
					{
						result = (short)((DateTimeValue)value).g();
					}
					else
					{
						if (value is System.DateTime)
						{
							result = System.Convert.ToInt16(((System.DateTime)value).Ticks);
						}
						else
						{
							if (value is System.TimeSpan)
							{
								result = System.Convert.ToInt16(((System.TimeSpan)value).Ticks);
							}
							else
							{
								result = System.Convert.ToInt16(value);
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Uses type code 2; Convert.ToByte accepts only 0 to 255, so a TimeSpan over 255 ticks or
		/// a negative one throws OverflowException.
		/// </summary>
		public byte ToByte(object value, byte defaultValue)
		{
			byte result;
			if (value == null)
			{
				result = defaultValue;
			}
			else
			{
				if (value is string)
				{
					result = (byte)this.GetConverter().ConvertValue(value.ToString(), 2, 0);
				}
				else
				{
					if (value is DateTimeValue)
					{
						result = (byte)((DateTimeValue)value).g();
					}
					else
					{
						if (value is System.DateTime)
						{
							result = System.Convert.ToByte(((System.DateTime)value).Ticks);
						}
						else
						{
							if (value is System.TimeSpan)
							{
								result = System.Convert.ToByte(((System.TimeSpan)value).Ticks);
							}
							else
							{
								result = System.Convert.ToByte(value);
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Accepts fewer input kinds than the numeric methods. A byte[] is returned as the same
		/// array reference, a string goes through type code 1, and a single byte becomes a
		/// one-element array. Anything else, dates included, throws with the value's type name and
		/// BINARY.
		/// </summary>
		public byte[] ToBytes(object value, byte[] defaultValue)
		{
			byte[] result;
			if (value == null)
			{
				result = defaultValue;
			}
			else
			{
				if (value is byte[])
				{
					result = (byte[])value;
				}
				else
				{
					if (value is string)
					{
						result = (byte[])this.GetConverter().ConvertValue(value.ToString(), 1, 0);
					}
					else
					{
						if (value is byte)
						{
							byte[] array = new byte[1];
							array[0] = (byte)value;
							result = array;
						}
						else
						{
							string fst = "Function";
							string snd = "It doesn't support to convert the '{0}' to '{1}'.";
							object[] array2 = new object[2];
							array2[0] = value.GetType().ToString();
							array2[1] = "BINARY";
							throw ResourceMessages2.CreateException(fst, ResourceMessages2.FormatMessage(snd, array2), new object[0]);
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Strings use type code 3; the DateTimeValue, DateTime and TimeSpan branches give true
		/// exactly when the number is non-zero, so TimeSpan.Zero gives false.
		/// </summary>
		public bool ToBoolean(object value, bool defaultValue)
		{
			bool result;
			if (value == null)
			{
				result = defaultValue;
			}
			else
			{
				if (value is string)
				{
					result = (bool)this.GetConverter().ConvertValue(value.ToString(), 3, 0);
				}
				else
				{
					if (value is DateTimeValue)
					{
						long ticks = ((DateTimeValue)value).g();
						result = (ticks != 0);
					}
					else
					{
						if (value is System.DateTime)
						{
							result = System.Convert.ToBoolean(((System.DateTime)value).Ticks);
						}
						else
						{
							if (value is System.TimeSpan)
							{
								result = System.Convert.ToBoolean(((System.TimeSpan)value).Ticks);
							}
							else
							{
								result = System.Convert.ToBoolean(value);
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Order matters. Strings parse with type code 6, and an existing DateTimeValue passes
		/// through unchanged. A TimeValue keeps its hours, minutes, seconds and milliseconds on
		/// 1970-01-01 before QC(0) is applied. Primitive numbers go through ToInt64, so a double
		/// 1.5 becomes 2 before the DateTimeValue(long) constructor. Unlisted types, decimal among
		/// them, throw with the type name and Date.
		/// </summary>
		public DateTimeValue ToDateTimeValue(object value, DateTimeValue defaultValue)
		{
			DateTimeValue result;
			if (value == null)
			{
				result = defaultValue;
			}
			else
			{
				if (value is string)
				{
					result = (DateTimeValue)this.GetConverter().ConvertValue((string)value, 6, 0);
				}
				else
				{
					if (value is DateTimeValue)
					{
						result = (DateTimeValue)value;
					}
					else
					{
						if (value is TimeValue)
						{
							TimeValue time = (TimeValue)value;
							DateTimeValue date = new DateTimeValue(1970, 1, 1, time.GetHours(), time.GetMinutes(), time.GetSeconds(), time.GetMilliseconds());
							date.QC(0);
							result = date;
						}
						else
						{
							if (value is float || value is double || value is int || value is short || value is byte || value is long)
							{
								long ticks = this.ToInt64(value, 0L);
								result = new DateTimeValue(ticks);
							}
							else
							{
								if (value is System.TimeSpan)
								{
									result = new DateTimeValue(((System.TimeSpan)value).Ticks);
								}
								else
								{
									if (value is System.DateTime)
									{
										result = new DateTimeValue((System.DateTime)value);
									}
									else
									{
										string fst = "Function";
										string snd = "It doesn't support to convert the '{0}' to '{1}'.";
										object[] array = new object[2];
										array[0] = value.GetType().ToString();
										array[1] = "Date";
										throw ResourceMessages2.CreateException(fst, ResourceMessages2.FormatMessage(snd, array), new object[0]);
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Mirrors ToDateTimeValue, except that strings use type code 17 and the converter's result
		/// is returned as is, and a TimeValue is returned unchanged instead of being placed on a
		/// date.
		/// </summary>
		public object ToObjectValue(object value, DateTimeValue defaultValue)
		{
			object result;
			if (value == null)
			{
				result = defaultValue;
			}
			else
			{
				if (value is string)
				{
					result = this.GetConverter().ConvertValue((string)value, 17, 0);
				}
				else
				{
					if (value is DateTimeValue || value is TimeValue)
					{
						result = value;
					}
					else
					{
						if (value is float || value is double || value is int || value is short || value is byte || value is long)
						{
							long ticks = this.ToInt64(value, 0L);
							result = new DateTimeValue(ticks);
						}
						else
						{
							if (value is System.TimeSpan)
							{
								result = new DateTimeValue(((System.TimeSpan)value).Ticks);
							}
							else
							{
								if (value is System.DateTime)
								{
									result = new DateTimeValue((System.DateTime)value);
								}
								else
								{
									string fst = "Function";
									string snd = "It doesn't support to convert the '{0}' to '{1}'.";
									object[] array = new object[2];
									array[0] = value.GetType().ToString();
									array[1] = "Date";
									throw ResourceMessages2.CreateException(fst, ResourceMessages2.FormatMessage(snd, array), new object[0]);
								}
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Every non-null value, strings included, goes through the converter's FormatValue.
		/// </summary>
		public string ToText(object value, string defaultValue)
		{
			string result;
			if (value == null)
			{
				result = defaultValue;
			}
			else
			{
				result = this.GetConverter().FormatValue(value);
			}
			return result;
		}
		/// <summary>
		/// Null returns defaultValue before typeCode is examined. Each listed code calls its method
		/// and returns at once, ignoring scale, so code 11 with "42" goes to ToInt32. Any other
		/// code, such as 7, formats the value to text and converts that text with both typeCode and
		/// scale.
		/// </summary>
		public object ConvertTo(object value, int typeCode, int scale, object defaultValue)
		{
			object result;
			if (value == null)
			{
				result = defaultValue;
			}
			else
			{
				int code = typeCode;
				switch (code)
				{
				case 16:
					result = this.ToText(value, null);
					return result;
				case 12:
					result = this.ToInt64(value, 0L);
					return result;
				case 11:
					result = this.ToInt32(value, 0);
					return result;
				case 10:
					result = this.ToInt16(value, 0);
					return result;
				case 2:
					result = this.ToByte(value, 0);
					return result;
				case 3:
					result = this.ToBoolean(value, false);
					return result;
				case 8:
					result = this.ToDouble(value, 0.0);
					return result;
				case 15:
					result = this.ToSingle(value, 0f);
					return result;
				case 1:
					result = this.ToBytes(value, null);
					return result;
				case 6:
					result = this.ToDateTimeValue(value, null);
					return result;
				case 17:
					result = this.ToObjectValue(value, null);
					return result;
				}
				DataValueConverter valueConverter = this.GetConverter();
				string text = valueConverter.FormatValue(value);
				result = valueConverter.ConvertValue(text, typeCode, scale);
			}
			return result;
		}
		/// <summary>
		/// Chooses on each call, so the shared default is used whenever no converter was injected.
		/// </summary>
		private DataValueConverter GetConverter()
		{
			DataValueConverter result;
			if (this.converter != null)
			{
				result = this.converter;
			}
			else
			{
				result = DataValueConverter.Default;
			}
			return result;
		}
	}
}
