using EvdeFen.Sql;
using System.Data.SqlTypes;
using System.Text;

namespace QueryRewriting
{
	/// <summary>Converts values to the expected types, returning a default value where no value can be converted. </summary>
	internal class ValueConverter3 : IValueConverter2
	{
		/// <summary>
		/// This is created lazily by GetConverter, so each instance ends up with its own converter.
		/// </summary>
		private ValueConverter2 converter;

		/// <summary>Initializes a new instance which uses a copy of the default converter. </summary>
		public ValueConverter3() : this(null)
		{
		}

		/// <summary>Initializes a new instance of the class. </summary>
		/// 
		///  <param name="converter">The converter used for the conversions; a copy of the default converter is used when null.</param>
		public ValueConverter3(ValueConverter2 converter)
		{
			this.converter = converter;
		}

		/// <summary>Converts the object to a decimal number. </summary>
		/// 
		///  <param name="input">The object to be converted.</param>
		/// 
		///  <param name="defaultVal">The default return object is no expected value converted.</param>
		/// 
		///  <returns>The converted decimal object.</returns>
		public decimal ConvertToDecimal(object input, decimal defaultVal)
		{
			if (input == null)
			{
				return defaultVal;
			}
			// The same pattern repeats in the methods below. Null gives the default, text goes
			// through ConvertString with a type id, and unconvertible text gives the default.
			if (input is string)
			{
				object converted = this.GetConverter().ConvertString(input.ToString(), 7, -1);
				if (converted != null)
				{
					// The unboxing cast needs ConvertString to return exactly a decimal for this
					// type id, or it throws InvalidCastException.
					return (decimal)converted;
				}
				return defaultVal;
			}
			return this.GetConverter().ToDecimal(input, -1);
		}

		/// <summary>Converts the object to a double number. </summary>
		/// 
		///  <param name="input">The object to be converted.</param>
		/// 
		///  <param name="defaultVal">The default return object is no expected value converted.</param>
		/// 
		///  <returns>The converted double object.</returns>
		public double ConvertToDouble(object input, double defaultVal)
		{
			if (input == null)
			{
				return defaultVal;
			}
			if (input is string)
			{
				object converted = this.GetConverter().ConvertString(input.ToString(), 8, 0);
				if (converted != null)
				{
					return (double)converted;
				}
				return defaultVal;
			}
			return this.GetConverter().ToDouble(input, 0);
		}

		/// <summary>Converts the object to float number. </summary>
		/// 
		///  <param name="input">The object to be converted.</param>
		/// 
		///  <param name="defaultVal">The default return object is no expected value converted.</param>
		/// 
		///  <returns>The converted float object.</returns>
		public float ConvertToFloat(object input, float defaultVal)
		{
			if (input == null)
			{
				return defaultVal;
			}
			if (input is string)
			{
				object converted = this.GetConverter().ConvertString(input.ToString(), 15, 0);
				if (converted != null)
				{
					return (float)converted;
				}
				return defaultVal;
			}
            return this.GetConverter().ToFloat(input, 0);
        }

		/// <summary>Converts the object to int number. </summary>
		/// 
		///  <param name="input">The object to be converted.</param>
		/// 
		///  <param name="defaultVal">The default return object is no expected value converted.</param>
		/// 
		///  <returns>The converted int object.</returns>
		public int ConvertToInt(object input, int defaultVal)
		{
			if (input == null)
			{
				return defaultVal;
			}
			if (input is string)
			{
				object converted = this.GetConverter().ConvertString(input.ToString(), 11, 0);
				if (converted != null)
				{
					return (int)converted;
				}
				return defaultVal;
			}
			// A value that is already the target type is returned as is, without passing through
			// the converter.
			if (input is int)
			{
				return (int)input;
			}
			return this.GetConverter().ToInt(input);
		}

		/// <summary>Converts the object to long number. </summary>
		/// 
		///  <param name="input">The object to be converted.</param>
		/// 
		///  <param name="defaultVal">The default return object is no expected value converted.</param>
		/// 
		///  <returns>The converted long object.</returns>
		public long ConvertToLong(object input, long defaultVal)
		{
			if (input == null)
			{
				return defaultVal;
			}
			if (input is string)
			{
				object converted = this.GetConverter().ConvertString(input.ToString(), 12, 0);
				if (converted != null)
				{
					return (long)converted;
				}
				return defaultVal;
			}
			if (input is long)
			{
				return (long)input;
			}
			return this.GetConverter().ToLong(input);
		}

		/// <summary>Converts the object to short number. </summary>
		/// 
		///  <param name="input">The object to be converted.</param>
		/// 
		///  <param name="defaultVal">The default return object is no expected value converted.</param>
		/// 
		///  <returns>The converted short object.</returns>
		public short ConvertToShort(object input, short defaultVal)
		{
			if (input == null)
			{
				return defaultVal;
			}
			if (input is string)
			{
				object converted = this.GetConverter().ConvertString((string)input, 10, 0);
				if (converted != null)
				{
					return (short)converted;
				}
				return defaultVal;
			}
			if (input is short)
			{
				return (short)input;
			}
			return this.GetConverter().ToShort(input);
		}

		/// <summary>Converts the object to byte number. </summary>
		/// 
		///  <param name="input">The object to be converted.</param>
		/// 
		///  <param name="defaultVal">The default return object is no expected value converted.</param>
		/// 
		///  <returns>The converted byte object.</returns>
		public byte ConvertToByte(object input, byte defaultVal)
		{
			if (input == null)
			{
				return defaultVal;
			}
			if (input is string)
			{
				object converted = this.GetConverter().ConvertString(input.ToString(), 14, 0);
				if (converted != null)
				{
					return (byte)converted;
				}
				return defaultVal;
			}
			if (input is byte)
			{
				return (byte)input;
			}
			return this.GetConverter().ToByte(input);
		}

		/// <summary>
		/// Unlike the other methods, null is not handled here. It goes to ConvertBytes together
		/// with defaultVal.
		/// </summary>
		public byte[] ConvertToBytes(object input, System.Text.Encoding encoding, byte[] defaultVal)
        {
			byte[] output = GetConverter().ConvertBytes(input, encoding, defaultVal);
			return output;
		}

		/// <summary>Converts the object to bool object. </summary>
		/// 
		///  <param name="input">The object to be converted.</param>
		/// 
		///  <param name="defaultVal">The default return object is no expected value converted.</param>
		/// 
		///  <returns>The converted bool object.</returns>
		public bool ConvertToBool(object input, bool defaultVal)
		{
			if (input == null)
			{
				return defaultVal;
			}
			if (input is string)
			{
				object converted = this.GetConverter().ConvertString(input.ToString(), 3, 0);
				if (converted != null)
				{
					return (bool)converted;
				}
				return defaultVal;
			}
			if (input is bool)
			{
				return (bool)input;
			}
			return this.GetConverter().ToBool(input);
		}

		/// <summary>Converts the object to a date value. </summary>
		/// 
		///  <param name="input">The object to be converted.</param>
		/// 
		///  <param name="defaultVal">The default return object is no expected value converted.</param>
		/// 
		///  <returns>The converted date value.</returns>
		public DateValue ConvertToEnumValue(object input, DateValue defaultVal)
		{
			// Null input is passed through to ConvertDate, and a null result from it falls back to
			// defaultVal.
			object converted = this.GetConverter().ConvertDate(input, defaultVal);
			if (converted == null)
			{
				return defaultVal;
			}
			return (DateValue)converted;
		}

		/// <summary>Converts the object to a date value holding only year, month and day. </summary>
		/// 
		///  <param name="input">The object to be converted.</param>
		/// 
		///  <param name="defaultVal">The default return object is no expected value converted.</param>
		/// 
		///  <returns>The converted date value.</returns>
		public DateValue ToDateTimeValue(object input, DateValue defaultVal)
		{
			if (input == null)
			{
				return defaultVal;
			}
			if (!(input is DateValue))
			{
				return this.GetConverter().ParseDateLenient(input.ToString());
			}
			DateValue ef = (DateValue)input;
			return new DateValue(ef.t(), ef.U(), ef.p());
		}

		/// <summary>Converts the object to string object. </summary>
		/// 
		///  <param name="input">The object to be converted.</param>
		/// 
		///  <param name="defaultVal">The default return object is no expected value converted.</param>
		/// 
		///  <returns>The converted string object.</returns>
		public string ConvertToText(object input, string defaultVal)
		{
			if (input == null)
			{
				return defaultVal;
			}
			if (input is string)
			{
				return (string)input;
			}
			return this.GetConverter().ToText(input);
		}

		/// <summary>Converts a value to the specified column type. </summary>
		/// 
		///  <param name="value">The value to be converted.</param>
		/// <param name="sourceType">Column type id to convert to.</param>
		/// <param name="sourceTimestamp">Scale of the column type.</param>
		/// <param name="defaultValue">The value returned when the value is null.</param>
		/// 
		///  <returns>The converted object.</returns>
		public object ConvertWithDefault(object value, int sourceType, int sourceTimestamp, object defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			switch (sourceType)
			{
				// These type ids are formatted with sourceTimestamp as the scale.
				case 2:
				case 18:
				case 19:
				case 20:
					return this.GetConverter().Format(value, sourceType, sourceTimestamp);
				case 16:
					return this.ConvertToText(value, null);
				case 12:
					return this.GetConverter().ConvertLong(value, 0L);
				case 10:
					return this.GetConverter().ConvertShort(value, 0);
				case 11:
					return this.GetConverter().ConvertInt(value, 0);
				case 14:
					return this.GetConverter().ConvertByte(value, 0);
				case 3:
					return this.GetConverter().ConvertBool(value, false);
				case 8:
					return this.GetConverter().ConvertDouble(value, 0.0);
				case 15:
					return this.GetConverter().ConvertFloat(value, 0.0f);
				case 1:
					return this.GetConverter().ConvertBinary(value, null);
				case 6:
					return this.GetConverter().ConvertDate(value, null);
				case 17:
					return this.GetConverter().ConvertToDateValue(value, null);
				// Unlisted types go through text first, then are formatted for the requested type
				// and scale.
				default:
					ValueConverter2 helper = this.GetConverter();
					string stringification = helper.ToText(value);
					return helper.Format(stringification, sourceType, sourceTimestamp);
			}
		}

		/// <summary>
		/// The first call clones ValueConverter2.Default, so changing this instance's converter
		/// never touches the shared default.
		/// </summary>
		private ValueConverter2 GetConverter()
		{
			if (this.converter == null)
			{
				this.converter = ValueConverter2.Default.Clone();
			}
			return this.converter;
		}
	}
}
