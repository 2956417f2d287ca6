using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;


namespace DataProvider
{
	internal class TypeDetector
	{
		public TypeDetector(string column) : this(column, new Options())
		{
		}

		private bool isBoolean = false;
		private bool isCurrency = false;
		private bool isTime = false;
		private bool isDate = false;
		private bool isDateTime = false;
		private bool isDouble = false;
		private bool isInteger = false;
		private bool isLong = false;
		private bool allowDecimal = false;
		private bool isDecimal = false;
		private bool isUnknown = true;
		private bool allowPercent = false;
		private bool trackLength = false;
		private int maxLength = -1;
		private bool firstDateCheck = false;
		private char minusSign = '-';
		private char plusSign = '+';
		private char[] dateSeparators = new char[] { '/', '-', ':', ' ', '.' };
		private char[] timeSeparators = new char[] { ':', ' ', '.' };
		private CultureInfo culture = null;
		private char percentSign = '%';
		private string[] dateFormats = new string[0];
		private string[] timeFormats = new string[0];
		private bool hasKnownDateFormat = false;
		private bool hasKnownTimeFormat = false;

		private readonly string columnName = null;
		private char decimalSeparator;
		private char groupSeparator;
		private readonly bool validateDates;

		// column is the column name and options holds the detection settings
		public TypeDetector(string column, Options options)
		{
			this.columnName = column;

			// candidate types
			this.isBoolean = options.LogEnabled;
			this.isCurrency = options.ShowTimes;
			this.isTime = options.DebugMode;
			this.isDate = options.UseIndex;
			this.isDateTime = options.AllowNulls;
			this.isDouble = options.Binary;
			this.isInteger = options.IncludeHeaders;
			this.isLong = options.Trace;
			this.allowDecimal = options.Verbose;
			this.trackLength = options.Compress;
			this.allowPercent = options.Strict;

			// custom formats
			this.dateFormats = options.ExcludedNames;
			// This is computed once here, because CheckDate and CheckTime consult it for every
			// value.
			this.hasKnownDateFormat = this.ContainsKnownFormat(this.dateFormats);
			this.timeFormats = options.IncludedNames;
			this.hasKnownTimeFormat = this.ContainsKnownFormat(this.timeFormats);

			this.validateDates = options.Validate;

			// The first-value comma check in CheckDate runs only when a date type is a candidate.
			if (this.isDate || this.isDateTime)
			{
				this.firstDateCheck = true;
			}

			// set culture
			this.SetCulture(options.Separator);
		}

		public void SetCulture(string culture)
		{
			try
			{
				// An empty culture name falls back to the invariant culture. "Current" and
				// "invariant" select those cultures, and anything else is looked up by name.
				this.culture = ResolveCulture(culture, System.Globalization.CultureInfo.InvariantCulture);
				// decimal separator of the culture
				this.decimalSeparator = Convert.ToChar(this.culture.NumberFormat.NumberDecimalSeparator);
				// group separator of the culture
				this.groupSeparator = Convert.ToChar(this.culture.NumberFormat.NumberGroupSeparator);
			}
			catch (DetailedException)
			{
			}
		}

		public string Detect(string value)
		{
			// Empty values do not change the candidates, so a column that only ever sees empty
			// values stays unknown.
			if (!StringUtil.vO(value))
			{
				// Only with trackLength set does the longest value seen feed GetMaxLength.
				if (this.trackLength && (value.Length > this.maxLength))
				{
					this.maxLength = value.Length;
				}

				this.isUnknown = false;
				bool hasCurrency = false;
				bool hasDecimal = false;
				bool hasDigits = false;
				bool hasMantissa = false;
				bool hasExponent = false;
				bool hasExponentSign = false;
				bool hasExponentDigits = false;
				int spaceCount = 0;
				int digitCount = 0;
				if (this.isInteger || this.isLong || this.isDouble || this.isBoolean || this.isCurrency || this.isDecimal)
				{
					for (int index = 0; index < value.Length; index++)
					{
						char ch = value[index];
						// Letters
						if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z'))
						{
							if (this.isBoolean)
							{
								if (ch == 't' || ch == 'T' || ch == 'f' || ch == 'F')
								{
									// A t or f keeps the boolean candidate only when the value is
									// a single letter or equals "true" or "false" under
									// StringSlicer.I.
									if (!(value.Length <= 1 || StringSlicer.I(value, "true") || StringSlicer.I(value, "false")))
									{
										this.isBoolean = false;
									}
								}
								else
								{
									this.isBoolean = false;
								}
							}
							// An E or e counts as an exponent only after mantissa digits, and only
							// once. Any other letter, or a second E, rules out every numeric type
							// and stops the scan.
							if (hasMantissa && (ch == 'E' || ch == 'e') && !hasExponent)
							{
								hasExponent = true;
								// An exponent makes the value non-integral, which the digit check
								// at 286 uses like a decimal separator.
								hasDecimal = true;
								this.isInteger = false;
								this.isLong = false;
							}
							else
							{
								this.isInteger = false;
								this.isLong = false;
								this.isDouble = false;
								this.isCurrency = false;
								this.isDecimal = false;

								if (hasExponentDigits)
								{
									hasExponentDigits = false;
								}
								break;
							}
						}
						else
						{
							this.isBoolean = false;
							if ((this.isCurrency || this.isInteger || this.isLong || this.isDouble || this.isDecimal))
							{
								if (!(ch >= '0' && ch <= '9'))
								{
									if ((ch == this.decimalSeparator))
									{
										this.isInteger = false;
										this.isLong = false;
										if (hasDecimal)
										{
											this.isCurrency = false;

											this.isDouble = false;
										}
										else
										{
											hasDecimal = true;
										}
									}
									else if ((char.GetUnicodeCategory(ch) == UnicodeCategory.CurrencySymbol))
									{
										this.isInteger = false;
										this.isLong = false;
										this.isDouble = false;

										if (hasCurrency)
										{
											this.isCurrency = false;
										}
										else
										{
											// Spaces counted before the currency symbol are
											// forgotten, so a symbol followed by one space, such
											// as "$ 12", can still be currency.
											hasCurrency = true;
											spaceCount = 0;
										}
									}
									else if ((ch == this.minusSign || ch == this.plusSign)
											&& hasExponent && !hasExponentSign && !hasExponentDigits)
									{
										hasExponentSign = true;

									}
									else if ((ch == this.groupSeparator))
									{
										// group separators are skipped
										continue;
									}
									// any other character except a leading sign
									else if (!((ch == this.minusSign || ch == this.plusSign) && index == 0))
									{
										this.isInteger = false;
										this.isLong = false;
										this.isDouble = false;

										if ((ch == ' '))
										{
											spaceCount += 1;
										}
										if (hasCurrency && spaceCount > 1)
										{
											this.isCurrency = false;
										}
										else if (!((ch == ' ' || (ch == this.percentSign && this.allowPercent && index != 0 && index == (value.Length - 1)))))
										{
											this.isCurrency = false;

										}

										// A value that has a space but no currency symbol, and
										// ends here, cannot be currency.
										if (!hasCurrency && spaceCount >= 1 && (index == value.Length - 1))
										{
											this.isCurrency = false;
										}
									}
								}
								else
								{
									digitCount++;
									hasDigits = true;
									if (!hasMantissa && !hasExponent)
									{
										hasMantissa = true;
									}
									else if (hasExponent && !hasExponentDigits)
									{
										hasExponentDigits = true;
									}
								}
								// The length limits are checked by character position, sign and
								// separators included. Past position 11 a value can no longer be
								// an integer.
								if (index > 11)
								{
									this.isInteger = false;
								}
								else if (index > 20)
								{
									this.isLong = false;
								}
								else if (index > 309)
								{
									this.isDouble = false;
								}
							}
						}

					}


				}

				// A mantissa with an E but no exponent digits, such as "12e", rules out all
				// numeric types.
				if ((this.isInteger || this.isLong || this.isDouble || this.isCurrency) && hasMantissa && hasExponent)
				{
					if (!hasExponentDigits)
					{
						this.isInteger = false;
						this.isLong = false;
						this.isDouble = false;
						this.isCurrency = false;
					}
				}
				// With allowDecimal set, scientific notation is reported as decimal instead of any
				// other numeric type.
				if (this.allowDecimal && hasExponent && hasMantissa && hasExponentDigits)
				{
					this.isDecimal = true;
					this.isInteger = this.isLong = this.isDouble = this.isCurrency = false;
				}
				// A value needs digits. A value with more than one digit and an embedded space is
				// numeric only when it also has a decimal separator.
				if (!(hasDigits && (digitCount <= 1 || hasDecimal || spaceCount < 1)))
				{
					this.isInteger = false;
					this.isDouble = false;
					this.isLong = false;
					this.isCurrency = false;
				}
				if (this.isInteger)
				{
					// Only a value with exactly the maximum digit count is parsed to test the
					// range. Fewer digits always fit, and more digits are rejected without
					// parsing.
					int posOrNeg = 10;
					if (digitCount == posOrNeg)
					{
						this.isInteger = int.TryParse(value, NumberStyles.Any, this.culture.NumberFormat, out _);
					}
					else if (digitCount > posOrNeg)
					{
						this.isInteger = false;
					}
				}
				if (!this.isInteger)
				{
					if (this.isLong)
					{
						int posOrNeg = value[0] == this.minusSign ? 20 : 19;
						// Here the whole string length is compared, not the digit count. That
						// covers 19 characters for positive values and 20 with a leading minus
						// sign.
						if (value.Length == posOrNeg)
						{
							this.isLong = long.TryParse(value, NumberStyles.Any, this.culture.NumberFormat, out _);
						}
						else if (value.Length > posOrNeg)
						{
							this.isLong = false;
						}
					}
					if (!this.isLong)
					{
						if (this.isDouble)
						{
							int posOrNeg = value[0] == this.minusSign ? 309 : 308;
							// Only values of 308 characters or more are parsed to check that they
							// fit in a double. Shorter numeric text is accepted as it stands.
							if (value.Length >= posOrNeg)
							{
								this.isDouble = double.TryParse(value, NumberStyles.Any, this.culture.NumberFormat, out _);
							}
						}
						else
						{
							// Boolean or currency values are never also tried as dates or times.
							if (this.isBoolean || this.isCurrency)
							{
								this.isTime = false;

								this.isDate = false;

								this.isDateTime = false;
							}
							else
							{
								// Date OR Time OR DateTime
								if (this.isTime || this.isDate || this.isDateTime)
								{
									if (this.isTime)
									{
										this.CheckTime(value, this.timeFormats);
									}
									if (this.isDate || this.isDateTime)
									{
										this.CheckDate(value, this.dateFormats);
									}

								}
							}
						}
					}
				}

			}
			string typeName = this.GetTypeName();
			return typeName;

		}

		private bool IsTimePattern(string value)
		{
			bool result = TypeDetector.TimePattern.IsMatch(value);
			return result;
		}

		/// <summary>Checks whether the value can hold a date or a date and time.</summary>
		private void CheckDate(string value, string[] formats)
		{
			bool isNumeric = StringUtil.St(value.Trim());
			// Plain numbers are treated as dates only when one of the numeric date formats such as
			// UNIX or TICKS is configured.
			if (isNumeric && !this.hasKnownDateFormat)
			{
				this.isDate = false;
				this.isDateTime = false;
				return;
			}
			try
			{
				DateTimeParser parsed = DateTimeParser.q(value, formats, false, true, true, this.culture, true, true, this.validateDates);
				if (this.firstDateCheck)
				{
					// This is done on the first value only. A value whose text before the first
					// comma passes StringUtil.xR is ruled out as a date and datetime.
					if (value.IndexOf(',') > 0 && StringUtil.xR(value.Substring(0, value.IndexOf(','))))
					{
						this.isDate = false;
						this.isDateTime = false;
					}
					this.firstDateCheck = false;
				}
				// A parsed value with a non-zero result from any of these three accessors cannot
				// be a plain date, but may still be a datetime.
				if (parsed.Ew() != 0 || parsed.Eg() != 0 || parsed.EQ() != 0)
				{
					this.isDate = false;
				}
			}
			catch (Exception)
			{
				this.isDate = false;
				this.isDateTime = false;
			}
		}

		/// <summary>Checks whether the value can hold a time.  The formats are optional and can be empty
		/// if the value is not formatted.</summary>
		private void CheckTime(string value, string[] formats)
		{
			// A value matching hh:mm:ss with optional fraction is a time, so it is ruled out as a
			// plain date straight away.
			if (this.IsTimePattern(value))
			{
				this.isDate = false;
				return;
			}

			bool isNumeric = StringUtil.St(value.Trim());
			if (formats.Length > 0)
			{
				if (isNumeric && !this.hasKnownTimeFormat)
				{
					this.isTime = false;
					return;
				}
				try
				{
					TimeOfDay time = TimeOfDay.ParseWithFormats(value, formats, true, true, this.culture);
					if (time != null)
					{
						this.isDate = false;
						return;
					}
				}
				catch (Exception)
				{
				}
			}
			else if (!isNumeric)
			{
				try
				{
					bool hasSeparator = false;
					// Without configured formats, a non-numeric value is tried as a time only if a
					// time separator appears after its first character.
					for (int index = 0; index < this.timeSeparators.Length; index++)
					{
						if (value.IndexOf(this.timeSeparators[index]) > 0)
						{
							hasSeparator = true;

						}
					}
					if (hasSeparator)
					{
						TimeOfDay.ParseWithFormats(value, formats, true, true, this.culture);
						this.isDate = false;
						return;
					}

				}

				catch (DetailedException)
				{
				}
			}
			this.isTime = false;

		}


		/// <summary>Generate the string that represents the DataType.</summary>
		/// <returns>the String representation of the DataType</returns>
		public string GetTypeName()
		{
			// Types are reported in this order of precedence. For example, a value that is still
			// both integer and double reports integer.
			if (this.isUnknown)
			{
				return "unknown";
			}
			if (this.isInteger)
			{
				return "integer";
			}
			if (this.isLong)
			{
				return "long";
			}
			if (this.isDouble)
			{
				return "double";
			}
			if (this.isCurrency)
			{
				return "currency";
			}
			if (this.isBoolean)
			{
				return "boolean";
			}
			if (this.isDate)
			{
				return "date";
			}
			if (this.isTime)
			{
				return "time";
			}
			if (this.isDateTime)
			{
				return "datetime";
			}
			if (this.isDecimal)
			{
				return "decimal";
			}

			return "string";
		}

		/// <summary>Given a string type, set the DataType.  This method is for the client
		/// as well as internal processing logic.</summary>
		/// <param name="typeName">The string type of the DataType</param>
		public void SetTypeByName(string typeName)
		{  // default, string
			// Every flag is cleared first, so exactly one type is set afterwards. An unrecognised
			// name leaves only isUnknown set.
			isUnknown = false;
			isCurrency = false;
			isInteger = false;
			isLong = false;
			isDouble = false;
			isTime = false;
			isDate = false;
			isDateTime = false;
			isBoolean = false;
			isDecimal = false;
			string type = typeName.ToLower();

			if ((type.Equals("string")))
			{
				return;
			}
			else if ((type.Equals("int") || type.Equals("integer") || type.Equals("int32")))
			{
				isInteger = true;
			}
			else if ((type.Equals("long") || type.Equals("int64") || type.Equals("bigint")))
			{
				isLong = true;
			}
			else if ((type.Equals("bool") || type.Equals("boolean")))
			{
				isBoolean = true;
			}
			else if ((type.Equals("double")))
			{
				isDouble = true;
			}
			else if ((type.Equals("datetime") || type.Equals("timestamp")))
			{
				isDateTime = true;
			}
			else if ((type.Equals("date")))
			{
				isDate = true;
			}
			else if ((type.Equals("time")))
			{
				isTime = true;
			}
			else if ((type.Equals("currency")))
			{
				isCurrency = true;
			}
			else if ((type.Equals("decimal") || type.Equals("numeric")))
			{
				isDecimal = true;
			}
			else
			{
				isUnknown = true;
			}
		}

		/// <summary>Compares one data type to another.</summary>
		public override bool Equals(object s)
		{
			// Two detectors are equal when they describe the same column name, regardless of the
			// detected type.
			bool result = (s != null) && ((TypeDetector)s).GetSourceText().Equals(this.columnName);
			return result;
		}

		/// <summary>Gets the name of the column.</summary>
		public string GetSourceText()
		{
			string result = this.columnName;
			return result;
		}

		public int GetMaxLength()
		{
			int size = -1;
			if (this.isInteger)
			{
				size = 11;
			}
			else if (this.isLong)
			{
				size = 20;
			}
			else if (this.isDouble)
			{
				size = 22;
			}
			else if (this.isCurrency)
			{
				size = 38;
			}
			else if (this.isBoolean)
			{
				// Boolean and date types return a fixed width even if longer values were seen.
				return 1;
			}
			else if (this.isDate)
			{
				return 10;
			}
			else if (this.isDateTime)
			{
				return 16;
			}
			else
			{
				size = 2000;
			}
			// Text widths are rounded up to the next whole thousand, so a longest value of 2345
			// gives 3000. Fixed-width numeric types return the longest value seen when it exceeds
			// their default.
			if (this.maxLength > size)
			{
				if (size == 2000)
				{
					return (this.maxLength / 1000 + 1) * 1000;
				}
				else
				{
					return this.maxLength;
				}
			}
			return size;
		}

		static private CultureInfo ResolveCulture(string culture, CultureInfo fallback)
		{
			if (!StringUtil.vO(culture))
			{
				if (StringSlicer.I(culture, "Current"))
				{
					return System.Globalization.CultureInfo.CurrentCulture;
				}
				else if (culture.ToLowerInvariant().Equals("invariant"))
				{
					return System.Globalization.CultureInfo.InvariantCulture;
				}
				else
				{
					return System.Globalization.CultureInfo.GetCultureInfo(culture);
				}

			}
			else
			{
				return fallback;
			}

		}

		private bool ContainsKnownFormat(string[] formats)
		{
			foreach (string s in formats)
			{
				if (StringUtil.tg(TypeDetector.KnownFormats, s, true))
				{
					return true;
				}
			}
			return false;
		}

		// Pattern for times
		private static RegexMatcher TimePattern = new RegexMatcher("^(2[0-3]|[01]?[0-9]):([0-5]?[0-9]):([0-5]?[0-9])(\\.[0-9]{1,8})?$", 1);
		// Known numeric date formats
		private static string[] KnownFormats =
		{
			"UNIX",
			"UNIXMILIS",
			"UNIX_17",
			"TICKS",
			"FILETICKS"
		};
	}

	/// <summary>
	/// Byte Array wrapper
	/// </summary>
	internal class ByteBuilder
	{
		/// <summary>
		/// Internal byte array
		/// </summary>
		private byte[] buffer;
		/// <summary>
		/// Current data length in byte array
		/// </summary>
		private int length;
		/// <summary>
		/// Initial capacity restored on reset, or -1
		/// </summary>
		private int initialSize;

		/// <summary>Constructor with no data, defines an array of size 256.</summary>
		public ByteBuilder()
		{
			this.buffer = new byte[256];
			this.initialSize = -1;
		}

		/// <summary>Constructor with UTF-8 data.</summary>
		/// <param name="text">data as string</param>
		public ByteBuilder(string text) : this(StringUtil.xI(text))
		{
		}

		/// <summary>Constructor with existing data.</summary>
		/// <param name="data">data as byte[]</param>
		public ByteBuilder(byte[] data): this(data, 0, data.Length)
		{

		}

		/// <summary>Constructor with existing data.</summary>
		/// <param name="data">data as byte[]</param>
		/// <param name="start">start</param>
		/// <param name="count">length</param>
		public ByteBuilder(byte[] data, int start, int count)
		{
			this.buffer = new byte[256];
			this.initialSize = -1;

			this.Write(data, start, count);
		}


		/// <summary>Constructor with inital size</summary>
		/// <param name="size">initial buffer size </param>
		public ByteBuilder(int size)
		{
			this.buffer = new byte[size];
			this.initialSize = size;
		}

		/// <summary>
		/// Change default encoding
		/// </summary>
		/// <param name="encoding">new encoding</param>
		/// <returns></returns>
		public ByteBuilder SetEncoding(string encoding)
		{
			this.encoding = encoding;
			ByteBuilder result = this;
			return result;
		}

		/// <summary>Reset the wrap for continuous use.</summary>
		public void Reset()
		{
			this.length = 0;
			// Only a builder created with an explicit size shrinks back to it. The other builders
			// keep whatever capacity they grew to.
			if (this.initialSize != -1 && this.buffer.Length != this.initialSize)
			{
				this.buffer = new byte[this.initialSize];
			}
		}

		/// <summary>Wrap the passed byte array in this array.</summary>
		/// <param name="source">byte array to wrap in this array</param>
		/// <param name="start">beginning index to wrap</param>
		/// <param name="count">the length of the array to wrap in this one</param>
		public ByteBuilder Write(byte[] source, int start, int count)
		{
			// Data that fits is copied into the existing array. Otherwise the buffer is replaced
			// by a copy exactly count bytes long, which later appends grow again.
			if (this.buffer.Length > count)
			{
				Clock.U(source, start, this.buffer, 0, count);
			}
			else
			{
				this.buffer = ByteBuilder.Slice(source, start, count);
			}
			this.length = count;
			ByteBuilder result = this;
			return result;
		}

		/// <summary>Add string data to the current data in the array.</summary>
		///<param name="text">string</param>
		public ByteBuilder AppendString(string text)
		{
			ByteBuilder result = this.Append(StringUtil.rk(text, this.encoding));
			return result;
		}

		/// <summary>Add data to the current data in the array.</summary>
		/// <param name="data">byte array of data to add</param>
		public ByteBuilder Append(byte[] data)
		{
			ByteBuilder result = this.AppendBytes(data, 0, data.Length);
			return result;
		}

		/// <summary>Add data to the current data in the array.</summary>
		///<param name="source">byte array of data to add</param>
		/// <param name="start">start index</param>
		/// <param name="end">ending index</param>
		public ByteBuilder AppendBytes(byte[] source, int start, int end)
		{
			if (source != null)
			{
				int count = end - start;
				this.EnsureCapacity(count);
				Clock.U(source, start, this.buffer, this.length, count);
				this.length += count;
			}
			ByteBuilder result = this;
			return result;
		}

		/// <summary>Add data to the current data in the array.</summary>
		/// <param name="value">byte to add</param>
		public ByteBuilder AppendByte(byte value)
		{
			this.EnsureCapacity(1);
			byte[] array = this.buffer;
			int num;
			this.length = (num = this.length) + 1;
			array[num] = value;
			ByteBuilder result = this;
			return result;
		}

		/// <summary>Remove data from the array.</summary>
		/// <param name="start">begin removal index</param>
		/// <param name="end">ending removal index</param>
		public ByteBuilder Remove(int start, int end)
		{
			// Removes the half-open range [start, end) by shifting the tail down. An out-of-range
			// or empty range leaves the data unchanged.
			if (0 <= start && start < end && end <= this.length)
			{
				Clock.U(this.buffer, end, this.buffer, start, this.length - end);
				this.length -= end - start;
			}
			ByteBuilder result = this;
			return result;
		}

		/// <summary>Grow the data array if extra size is needed.</summary>
		/// <param name="count">bytes to add</param>
		private void EnsureCapacity(int count)
		{
			int num = this.length + count;
			if (this.buffer.Length < num)
			{
				// Grows by a quarter beyond what is needed. For example, 256 bytes used plus 10
				// more gives 266 + 66 = 332.
				byte[] array = new byte[num + num / 4];
				Clock.U(this.buffer, 0, array, 0, this.length);
				this.buffer = array;
				if (this.collectOnGrow)
				{
					GC.Collect();
				}
			}
		}

		/*
		 *
		 *
                 *      CONVERSION METHODS
                 *
                 */


		/// <summary>Return the contents of this as normal array.</summary>
		public byte[] ToArray()
		{
			byte[] array = new byte[this.length];
			Clock.U(this.buffer, 0, array, 0, this.length);
			byte[] result = array;
			return result;
		}

		/// <summary>Return the length of the data.</summary>
		public int Length()
		{
			int result = this.length;
			return result;
		}




		/// <summary>Return part of a byte array as a new array.</summary>
		/// <param name="source">the byte array to perform operation</param>
		/// <param name="start">begin index</param>
		/// <param name="count">length</param>
		public static byte[] Slice(byte[] source, int start, int count)
		{
			byte[] result;
			if (source == null)
			{
				result = ByteBuilder.EmptyBytes;
			}
			else
			{
				// Out-of-range arguments are clamped instead of throwing. For example, start 8 and
				// count 5 on a 10-byte array give the last 2 bytes, and a null array gives the
				// shared empty array.
				if (start < 0)
				{
					start = 0;
				}
				else if (start > source.Length)
				{
					start = source.Length;
				}
				if (count < 0)
				{
					count = 0;
				}
				if (start + count > source.Length)
				{
					count = source.Length - start;
				}
				result = ByteBuilder.CopyRange(source, start, count);
			}
			return result;
		}

		/// <summary>Return part of a byte array as a new array.</summary>
		/// <param name="source">the byte array to perform operation</param>
		/// <param name="start">begin index</param>
		/// <param name="count">length</param>
		private static byte[] CopyRange(byte[] source, int start, int count)
		{
			byte[] array = new byte[count];
			Clock.U(source, start, array, 0, count);
			byte[] result = array;
			return result;
		}

		/// <summary>Return the data as a UTF-8 encoded String and remove it; an incomplete multi-byte character at the end is kept.</summary>
		public string TakeCompleteUtf8Tail()
		{
			// Walks back from the end to find where a trailing multi-byte UTF-8 sequence starts,
			// so that only whole characters are decoded. num counts the bytes stepped over and
			// num2 becomes the number of bytes held back in the buffer.
			int num = 0;
			int num2 = 0;
			if (this.length == 0)
			{
				return "";
			}

			do
			{
				byte b = this.buffer[this.length - 1 - num];
				// A byte with the high bit clear is ASCII and ends a character, so nothing after
				// it can be incomplete and nothing is held back.
				if ((b & 128) == 0)
				{
					break;
				}
				bool flag = false;
				// The masks are tried longest first, because a lead byte such as 11110xxx also
				// matches the shorter masks 110 and 1110. Continuation bytes (10xxxxxx) match no
				// mask, so the scan steps past them.
				for (int i = ByteBuilder.Utf8LeadMasks.Length; i > 0; i--)
				{
					if ((b & ByteBuilder.Utf8LeadMasks[i - 1]) == ByteBuilder.Utf8LeadMasks[i - 1])
					{
						// i is the sequence length the lead byte announces. For example, if the
						// buffer ends with E2 82, then 82 matches no mask and E2 matches 224 with
						// i = 3 and num = 1, so num2 = 2 and those two bytes stay for the next
						// call.
						num2 = ((i - num == 0) ? 0 : (num + 1));
						flag = true;
						break;
					}
				}
				if (flag)
				{
					break;
				}
			}
			while (++num < this.length);
			// Only the leading length - num2 bytes are decoded and removed. Any held-back bytes
			// move to the front, so data appended later completes the character.
			string result = StringUtil.N(this.buffer, 0, this.length - num2, "utf-8");
			this.Remove(0, this.length - num2);
			return result;
		}

		/// <summary>Return the data as a String using the global character encoding.</summary>
		public string GetDefaultString()
		{
			string @string = Encoding.Default.GetString(this.buffer, 0, this.length);
			return @string;
		}

		/// <summary>Return the data as a String in the current encoding.</summary>
		public string GetString()
		{
			string @string = StringUtil.N(this.buffer, 0, this.length, this.encoding);
			return @string;
		}

		/// <summary>
		/// Encoding
		/// </summary>
		private string encoding = "utf-8";

		/// <summary>
		/// Empty Array
		/// </summary>
		public static byte[] EmptyBytes = new byte[0];
		private static byte[] Utf8LeadMasks = new byte[]
		{
			192,
			224,
			240,
			248,
			252
		};
		private bool collectOnGrow = false;
	}

	internal class DateValue
	{
		/// <summary>
		/// Sole Constructor for this object.
		/// </summary>
		/// <param name="day">The date this object is to represent.</param>
		private DateValue(DateTime day)
		{
			this.value = day;
		}

		/// <summary>
		/// Retrieve an instance of this object given a string.
		/// </summary>
		/// <param name="text">the string from which the date object will be created.</param>
		public static DateValue Parse(string text)
		{
			return DateValue.ParseWithFormats(text, null, null, null, DateValue.DefaultFormats);
		}

		/// <summary>
		/// Retrieve an instance of this object given a Date.
		/// </summary>
		/// <param name="date">Date object representing the date</param>
		public static DateValue FromDateTime(DateTime date)
		{
			DateValue result = new DateValue(date);
			return result;
		}

		/// <summary>
		/// Parse a date.  This is a convenience method for the internal engine to parse a date from a string.
		/// </summary>
		/// <param name="text">the string from which the date object will be created.</param>
		/// <param name="format">the expected format</param>
		/// <param name="formats">formats for which the engine will search</param>
		/// <param name="culture">the expected culture of this date</param>
		/// <param name="cache">formats that parsed earlier values</param>
		internal static DateValue ParseWithFormats(string text, string format, string[] formats, CultureInfo culture, DateFormatCache cache)
		{
			if (culture == null)
			{
				culture = CultureInfo.CurrentCulture;
			}
			if (!StringUtil.vO(format))
			{
				DateValue exact = DateValue.ParseExactFormat(text, format, culture);
				if (exact != null)
				{
					return exact;
				}
			}
			DateValue result;
			// Formats that parsed earlier values are tried before the full lists. The most
			// recently successful one comes first, because PushFormat adds at the head.
			if ((result = DateValue.ParseWithCached(text, cache, culture)) != null)
			{
				return result;
			}
			if (formats != null && formats.Length > 0)
			{
				if ((result = DateValue.ParseWithList(text, formats, cache, culture)) != null)
				{
					return result;
				}
			}
			string[] array = cache.GetFormats();
			if (array != null && array.Length > 0)
			{
				if ((result = DateValue.ParseWithList(text, array, cache, culture)) != null)
				{
					return result;
				}
			}
			// This is reached only when no explicit, cached, passed or default format parsed the
			// text.
			throw new DetailedException("", "Error parsing Date value [" + text + "].");
		}

		/// <summary>
		/// Attempt to parse the date.
		/// </summary>
		/// <param name="text">date string</param>
		/// <param name="format">format to use in parsing</param>
		/// <param name="culture">culture to use in parsing</param>
		/// <returns>Date object</returns>
		private static DateValue ParseExactFormat(string text, string format, CultureInfo culture)
		{
			DateTime dt;

			// When an explicit format is given and fails, this throws. The cached and listed
			// formats are then not tried for that call.
			if (!DateValue.TryParseExact(text, format, culture, out dt))
			{
				throw new DetailedException("", "Error parsing Date value [" + text + "].");
			}

			DateValue date = new DateValue(dt);
			return date;
		}

		/// <summary>
		/// Attempt to parse the date with the formats that parsed earlier values.
		/// </summary>
		/// <param name="text">date string</param>
		/// <param name="cache">formats that parsed earlier values</param>
		/// <param name="culture">culture to use in parsing</param>
		/// <returns>Date object</returns>
		private static DateValue ParseWithCached(string text, DateFormatCache cache, CultureInfo culture)
		{
			for (DateFormatCache.Node node = cache.GetHead(); node != null; node = node.next)
			{
				string format = node.format;
				DateTime dt;
				if (DateValue.TryParseExact(text, format, culture, out dt))
				{
					return new DateValue(dt);
				}
			}
			return null;
		}

		/// <summary>
		/// Attempt to parse the date with a list of formats; a matching format is remembered.
		/// </summary>
		/// <param name="text">date string</param>
		/// <param name="formats">array of formats to use in parsing</param>
		/// <param name="cache">formats that parsed earlier values</param>
		/// <param name="culture">culture to use in parsing</param>
		/// <returns>Date object</returns>
		private static DateValue ParseWithList(string text, string[] formats, DateFormatCache cache, CultureInfo culture)
		{
			string format = null;
			int index = 0;
			DateTime dt;
			while (formats != null && index < formats.Length)
			{
				format = formats[index];
				if (DateValue.TryParseExact(text, format, culture, out dt))
				{
					// Remembers the matching format so the next value is tried with it first. A
					// format that matches repeatedly is pushed again each time it comes from a
					// list.
					cache.PushFormat(format);
					return new DateValue(dt);
				}
				index++;
			}
			return null;
		}

		private static bool TryParseExact(string input, string format, CultureInfo culture, out DateTime dt)
		{
			// Parsed values carry DateTimeKind.Local when the text has no zone information.
			bool flag = DateTime.TryParseExact(input, format, culture, DateTimeStyles.AssumeLocal, out dt);
			if (flag)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Get the current year.
		/// </summary>
		public int Year()
		{
			return this.value.Year;
		}

		/// <summary>
		/// Get the current month.
		/// </summary>
		public int Month()
		{
			return this.value.Month;
		}

		/// <summary>
		/// Get the current day.
		/// </summary>
		public int Day()
		{
			return this.value.Day;
		}

		/// <summary>
		/// Get the date that this object represents.
		/// </summary>
		public virtual DateTime ToDateTime()
		{
			DateTime result = this.value;
			return result;
		}

		/// <summary>
		/// Compare a date instance to this one.
		/// </summary>
		/// <param name="other">Date to compare to this one</param>
		public int CompareTo(DateValue other)
		{
			int result;
			// Only year, month and day are compared, so two values on the same day compare as 0
			// whatever their time of day.
			if (this.Year() != other.Year())
			{
				result = ((this.Year() < other.Year()) ? -1 : 1);
			}
			else if (this.Month() != other.Month())
			{
				result = ((this.Month() < other.Month()) ? -1 : 1);
			}
			else
			{
				result = ((this.Day() < other.Day()) ? -1 : ((this.Day() == other.Day()) ? 0 : 1));
			}
			return result;
		}

		/// <summary>
		/// The date in a string format
		/// </summary>
		public override string ToString()
		{
			string result = this.value.ToString();
			return result;
		}


		/// <summary>
		/// The date in a user defined format
		/// </summary>
		public string ToFormattedString(string format)
		{
			string result = this.value.ToString(format);
			return result;
		}


		/// <summary>
		/// Holds the known date formats.
		/// </summary>
		private static DateFormatCache DefaultFormats = new DateFormatCache();

		/// <summary>
		/// Date to hold.
		/// </summary>
		private DateTime value;
	}

	internal sealed class DateFormatCache
	{

		/// <summary>
		/// Handle returning the different date formats.
		/// </summary>
		/// <returns></returns>
		public string[] GetFormats()
		{
			string[] stringarray;
			if (this.formats != null)
			{
				stringarray = this.formats;
			}
			else
			{
				// Double-checked creation. A second thread that waited on the lock finds the array
				// already set and returns it, not a new one.
				lock (this)
				{
					if (this.formats != null)
					{
						return this.formats;
					}
					else
						this.formats = new string[]
						{
								"yyyy-MM-dd",
								"yyyyMMdd",
								"MM/dd/yy",
								"MM/dd/yyyy",
								"MMM dd, yyyy",
								"MMM dd yyyy",
								"yyyy-MM-dd z",
								"yyyy/MM/dd",
								"yyyy/MM/dd z",
								"MM-dd-yy",
								"MM-dd-yyyy",
								"d-MMM-yy",
								"EEE, dd MMM yyyy",
								"EEE, dd MMM yy",
								"EEE, d MMM yyyy",
								"EEE, d MMM yy",
								"EEE dd MMM yyyy",
								"EEE, dd MMM yy",
								"EEE, dd MMM yyyy",
								"dd MMM yy",
								"dd MMM yyyy",
								"EEE MMM d"
								,"dd.MM.yyyy"
						};
				}
				stringarray = this.formats;
			}
			return stringarray;
		}

		/// <summary>
		/// Add a format to the front of the list.
		/// </summary>
		/// <param name="format"></param>
		public void PushFormat(string format)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this, ref lockTaken);
				if (this.head == null)
				{
					// The node is published with Interlocked.Exchange, so a reader calling GetHead
					// without the lock sees either the old head or a fully built new node. Nodes
					// are immutable, which keeps the list safe to walk while formats are pushed.
					Interlocked.Exchange<DateFormatCache.Node>(ref this.head, new DateFormatCache.Node(format, null));
				}
				else
				{
					Interlocked.Exchange<DateFormatCache.Node>(ref this.head, new DateFormatCache.Node(format, this.head));
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this);
				}
			}
		}

		/// <summary>
		/// Get the current list.
		/// </summary>
		public DateFormatCache.Node GetHead()
		{
			return this.head;
		}

		/// <summary>
		/// Array of default date formats.
		/// </summary>
		private string[] formats;
		private Node head;

		public sealed class Node
		{
			public Node(string format, Node next)
			{
				this.format = format;
				this.next = next;
			}
			public readonly string format;
			public readonly DateFormatCache.Node next;
		}
	}

	internal class Messages
	{
		/// <summary>
		/// Set the language.
		/// </summary>
		/// <param name="language"></param>
		public static void SetLanguage(string language)
		{
			bool lockTaken = false;
			string lockObject = Messages.currentLanguage;
			try
			{
				Monitor.Enter(lockObject, ref lockTaken);
				Messages.currentLanguage = language;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		/// <summary>
		/// Applies the format arguments to a message
		/// </summary>
		/// <param name="message"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		static private string Format(string message, object[] args)
		{
			string result = "";
			if (!StringUtil.vO(message))
			{
				// apply arguments
				result = String.Format(message, args);
			}
			return result;
		}

		/// <summary>
		/// Locate the corresponding message for the message key and language in the resource file.
		/// </summary>
		/// <param name="catalog">The message source</param>
		/// <param name="message">The message</param>
		/// <param name="args">The messages format arguments</param>
		/// <returns>A formatted message</returns>
		public static string GetMessage(SettingsBase catalog, string message, object[] args)
		{
			string text = message;
			// Messages in the default language are used as given. Other languages are looked up in
			// the catalog with the message itself as the key.
			if (catalog != null && !Messages.currentLanguage.Equals(Messages.DefaultLanguage))
			{
				text = catalog.u(Messages.currentLanguage, text);
			}
			// Without arguments the text is not passed through String.Format, so braces in it are
			// kept as written.
			if (args.Length > 0)
			{
				text = Messages.Format(text, args);
			}
			return text;
		}


		/// <summary>
		/// Create a DetailedException associated with a user readable message.
		/// </summary>
		/// <param name="catalog">The message source</param>
		/// <param name="state">The process state</param>
		/// <param name="message">The message</param>
		/// <param name="args">The messages format arguments</param>
		/// <returns>The exception</returns>
		public static DetailedException CreateException(SettingsBase catalog, string state, string message, object[] args)
		{
			DetailedException result = Messages.CreateExceptionWithInner(catalog, state, message, null, args);
			return result;
		}

		/// <summary>
		/// Create a DetailedException associated with a user readable message.
		/// </summary>
		/// <param name="catalog">The message source</param>
		/// <param name="state">The process state</param>
		/// <param name="message">The message</param>
		/// <param name="inner">The underlying exception</param>
		/// <param name="args">The messages format arguments</param>
		/// <returns>The exception</returns>
		public static DetailedException CreateExceptionWithInner(SettingsBase catalog, string state, string message, System.Exception inner, object[] args)
		{
			string text = Messages.GetMessage(catalog, message, args);
			DetailedException exception = new DetailedException(state, text, inner);
			if (inner != null)
			{
				// The inner exception's details are attached, so the caller sees the underlying
				// cause with the translated message.
				exception.SetDetails(StringUtil.xH(inner));
			}
			return exception;
		}

		/// <summary>default language constant</summary>
		public static string DefaultLanguage = "en";
		/// <summary>japanese language constant</summary>
		public static string SupportedLanguage = "jp";
		/// <summary>The current language</summary>
		private static string currentLanguage = Messages.DefaultLanguage;
	}
	
	/// <summary>
	/// a simple helper class to iterate over matches in the string.
	/// </summary>
	internal class MatchEnumerator
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="text">String to parse.</param>
		/// <param name="matches">matches found in the string.</param>
		public MatchEnumerator(string text, System.Text.RegularExpressions.MatchCollection matches)
		{
			this.text = text;
			this.matches = matches;
			this.Reset();
		}

		/// <summary>
		/// Is there any matching data left?
		/// </summary>
		/// <returns>boolean</returns>
		public bool HasCurrentMatch()
		{
			bool result = this.hasMatch;
			return result;
		}

		/// <summary>
		/// Continue through the parsed data string.
		/// </summary>
		/// <returns></returns>
		public bool MoveNext()
		{
			bool result = false;
			if (this.matches != null)
			{
				result = (this.index < this.matches.Count);
				if (result)
				{
					this.current = this.matches[this.index++];
					// lastEnd keeps the end of the previous match, so the text between two matches
					// runs from lastEnd to start.
					this.lastEnd = this.end;
					this.start = this.current.Index;
					this.end = this.start + this.current.Length;
				}
				else
				{
					this.current = null;
				}
			}
			bool result2 = result;
			return result2;
		}

		/// <summary>
		/// More matching regular expression groups exist.
		/// </summary>
		/// <returns></returns>
		public bool IsAtMatch()
		{
			bool result = this.hasMatch;
			return result;
		}

		/// <summary>
		/// Return the group based on index starting with 1.
		/// </summary>
		/// <param name="groupIndex">index.</param>
		/// <returns>group.</returns>
		public string GetGroupByIndex(int groupIndex)
		{
			string result = this.current.Groups[groupIndex].Value;
			return result;
		}

		/// <summary>
		/// Return the group based on group key.
		/// </summary>
		/// <param name="name">group key.</param>
		/// <returns>group</returns>
		public string GetGroupByName(string name)
		{
			string result = this.current.Groups[name].Value;
			return result;
		}

		/// <summary>
		/// Reinitialize the matches.
		/// </summary>
		public void Reset()
		{
			this.index = 0;
			this.current = null;
			this.start = 0;
			this.end = 0;
			this.lastEnd = 0;
			// Reset moves to the first match at once, so HasCurrentMatch reports whether the text
			// had any match at all.
			this.hasMatch = this.MoveNext();
		}

		/// <summary>
		/// Count of matched objects
		/// </summary>
		private int index = 0;

		/// <summary>
		/// String data being parsed.
		/// </summary>
		private string text = "";

		/// <summary>
		/// Data from the parse.
		/// </summary>
		private System.Text.RegularExpressions.MatchCollection matches = null;

		/// <summary>
		/// Current match
		/// </summary>
		private System.Text.RegularExpressions.Match current = null;

		/// <summary>
		/// Current Start.
		/// </summary>
		private int start = 0;

		/// <summary>
		/// Current ending.
		/// </summary>
		private int end = 0;

		/// <summary>
		/// Last end.
		/// </summary>
		private int lastEnd = 0;

		/// <summary>
		/// Does the expression have more data.
		/// </summary>
		private bool hasMatch = false;
	}

	internal class ParseException : DetailedException
	{
		public ParseException(string message) : base("", message)
		{
		}

		public ParseException(System.Exception inner) : base("", inner.Message, inner)
		{
		}
	}


	internal class SyncLock
	{
		/// <summary>
		/// Constructor using the framework's reader-writer lock.
		/// </summary>
		public SyncLock() : this(0, null)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="mode"> specifies the mode of locking (0 = framework lock, 1 = named lock)</param>
		/// <param name="name"> name of the lock (used in mode 1)</param>
		public SyncLock(int mode, string name)
		{
			this.mode = mode;
			if (this.mode == 1)
			{
				this.namedLock = new NamedReaderWriterLock(name);
				return;
			}

			// If the slim lock cannot be created, the older ReaderWriterLock is used. Exactly one
			// of slimLock and legacyLock is then set.
			try
			{
				this.CreateSlimLock();
			}
			catch
			{
				this.legacyLock = new ReaderWriterLock();
			}
		}

		/// <summary>
		/// Acquires the lock for shared reading, timing out at 1 second.
		/// </summary>
		/// <returns></returns>
		public void EnterRead()
		{
			this.EnterReadWithTimeout(1000);
		}

		/// <summary>
		/// Acquires the lock for shared reading, timing out after timeout milliseconds.
		/// </summary>
		/// <param name="timeout">the number of milliseconds to wait before timing out.</param>
		/// <returns></returns>
		public void EnterReadWithTimeout(int timeout)
		{
			if (this.mode == 1)
			{
				this.namedLock.AcquireWriterLock(timeout);
				return;
			}
			if (this.slimLock != null)
			{
				// The slim lock waits without the timeout. Only the named lock and the older lock
				// honour it.
				this.slimLock.EnterReadLock();
				return;
			}
			this.legacyLock.AcquireReaderLock(timeout);
		}


		/// <summary>
		/// Releases the shared reading lock.
		/// </summary>
		/// <returns></returns>
		public void ExitRead()
		{
			if (this.mode == 1)
			{
				this.namedLock.ReleaseReaderLock();
				return;
			}
			if (this.slimLock != null)
			{
				this.slimLock.ExitReadLock();
				return;
			}
			this.legacyLock.ReleaseReaderLock();
		}

		/// <summary>
		/// Acquires the lock for exclusive writing, timing out at 1 second.
		/// </summary>
		/// <returns></returns>
		public void EnterWrite()
		{
			this.EnterWriteWithTimeout(1000);
		}

		/// <summary>
		/// Acquires the lock for exclusive writing, timing out after timeout milliseconds.
		/// </summary>
		/// <param name="timeout">the number of milliseconds to wait before timing out.</param>
		/// <returns></returns>
		public void EnterWriteWithTimeout(int timeout)
		{
			if (this.mode == 1)
			{
				this.namedLock.AcquireReaderLock(timeout);
				return;
			}
			if (this.slimLock != null)
			{
				this.slimLock.EnterWriteLock();
				return;
			}
			this.legacyLock.AcquireWriterLock(timeout);
		}


		/// <summary>
		///Releases the exclusive writing lock.
		/// </summary>
		/// <returns></returns>
		public void ExitWrite()
		{
			if (this.mode == 1)
			{
				this.namedLock.ReleaseWriterLock();
				return;
			}
			if (this.slimLock != null)
			{
				this.slimLock.ExitWriteLock();
				return;
			}
			this.legacyLock.ReleaseWriterLock();
		}

		/// <summary>
		/// Return an exception from an aborted interrupt or timeout
		/// </summary>
		/// <returns>exception instance</returns>
		public DetailedException GetError()
		{
			DetailedException result = null;
			return result;
		}


		/// <summary>
		/// Creates the reader writer lock.
		/// </summary>
		/// <returns></returns>
		private void CreateSlimLock()
		{
			// Recursion is allowed, so a thread holding the lock may enter it again, as the older
			// ReaderWriterLock permits.
			this.slimLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
		}

		private int mode;

		/// <summary>
		/// Named lock used in mode 1.
		/// </summary>
		private NamedReaderWriterLock namedLock;

		/// <summary>
		/// Older style reader writer lock implementation.
		/// </summary>
		private ReaderWriterLock legacyLock;

		/// <summary>
		/// Reader writer lock implementation.
		/// </summary>
		private ReaderWriterLockSlim slimLock;
	}
}
