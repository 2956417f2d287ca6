/*
 * Holds raw column values from a database row reader and turns them into .NET values, and also
 * sets up OAuth token requests. The WYJ holders take a column's bytes through CK, where a negative
 * length means NULL. Most of them also have a one-argument bool setter that picks binary or text
 * decoding. dz later returns a value for a requested type code, either directly or by passing a
 * string to an mg converter with settings.o(). ez clears the per-row state, so a reused holder
 * must be reset before its next CK. WYz and Wal fill an hNY property set from connection settings
 * and then hand it to a WJd client.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Sockets;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using System.Security.Principal;
using System.Text;
using Microsoft.CSharp;
using Microsoft.VisualBasic.CompilerServices;
#pragma warning disable
namespace dmp220p
{
	/// <summary>
	/// Holds a 32-bit integer column. In binary mode CK reads a 1-, 2- or 4-byte field straight
	/// into value. In text mode the bytes go to a BJ built around this holder, and m is the digit
	/// accumulator for that text.
	/// </summary>
	internal sealed class WYI : WYJ, gF
	{
		private readonly mg converter;
		private readonly lNK settings;
		private readonly BJ textParser;
		/// <summary>
		/// m adds digits onto value rather than overwriting it, so ez must zero it before a new
		/// text value arrives.
		/// </summary>
		private int value;
		/// <summary>
		/// CK can set isNull but never clears it; only ez does. A NULL row therefore stays NULL
		/// until the holder is reset.
		/// </summary>
		private bool isNull;
		private bool isBinary;
		private bool isUnsigned;

		public WYI(string name, lNK settings, mg converter, bool isUnsigned)
		{
			textParser = new BJ (name, this);
			this.settings = settings;
			this.converter = converter;
			this.isUnsigned = isUnsigned;
		}

		/// <summary>
		/// NULL gives null. For type codes 11, 13 and -99 the boxed int is returned as is. Any
		/// other code formats value with Bd.Qg and sends that text through converter.y.
		/// </summary>
		public object dz(int type)
		{
			bool flag = isNull;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				bool flag2;
				flag2 = (type == 11 || type == 13 || type == -99);
				flag = flag2;
				if (flag)
				{
					result = value;
				}
				else
				{
					string text;
					text = Bd.Qg (value);
					result = converter.y (text, type, settings.o ());
				}
			}
			return result;
		}

		public void ez()
		{
			value = 0;
			isNull = false;
		}

		/// <summary>
		/// A negative length is the NULL marker in both modes. In binary mode a zero-length field
		/// is also NULL, and any length other than 1, 2 or 4 leaves value unchanged.
		/// </summary>
		public void CK(byte[] buffer, int offset, int length)
		{
			bool flag = length < 0;
			if (flag)
			{
				isNull = true;
			}
			else
			{
				flag = isBinary;
				if (flag)
				{
					flag = length == 0;
					if (flag)
					{
						isNull = true;
					}
					else
					{
						flag = length == 1;
						if (flag)
						{
							value = (int)WBp.E (buffer, offset);
						}
						else
						{
							flag = length == 2;
							if (flag)
							{
								value = (int)WBp.R (buffer, offset);
							}
							else
							{
								flag = length == 4;
								if (flag)
								{
									value = (int)WBp.P (buffer, offset);
								}
							}
						}
					}
				}
				else
				{
					// Text mode hands the raw bytes to the BJ parser bound to this holder in the
					// constructor.
					textParser.R (buffer, offset, length);
				}
			}
		}

		public void i(bool binary)
		{
			isBinary = binary;
		}

		/// <summary>
		/// Parses a signed decimal run in chars[offset .. offset+length). Only the first character
		/// is checked for a sign: '-' flips the final sign and '+' is skipped. Every other
		/// character adds c - '0' onto value * 10. For "-42": sign becomes -1, value goes 4, then
		/// 42, then -42 after the multiply.
		/// </summary>
		public void m(char[] chars, int offset, int length)
		{
			int sign = 1;
			for (int index = 0; index < length; index++)
			{
				char c = chars [offset + index];
				if (index == 0)
				{
					if (c == '-')
					{
						sign = -1;
						continue;
					}
					if (c == '+')
					{
						continue;
					}
				}
				value = value * 10 + (c - 48);
			}
			value *= sign;
		}
	}
	/// <summary>
	/// The 16-bit version of the integer holder. Binary CK accepts 1- or 2-byte fields, and dz
	/// returns the boxed short directly for type codes 10, 13 and -99.
	/// </summary>
	internal sealed class WYd : WYJ, gF
	{
		private readonly mg converter;
		private readonly lNK settings;
		private readonly BJ textParser;
		private short value;
		private bool isNull;
		private bool isBinary;

		public WYd(string name, lNK settings, mg converter)
		{
			textParser = new BJ (name, this);
			this.settings = settings;
			this.converter = converter;
		}

		public object dz(int type)
		{
			bool flag = isNull;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				bool flag2;
				flag2 = (type == 10 || type == 13 || type == -99);
				flag = flag2;
				if (flag)
				{
					result = value;
				}
				else
				{
					result = converter.y (Bd.Qg (value), type, settings.o ());
				}
			}
			return result;
		}

		public void ez()
		{
			value = 0;
			isNull = false;
		}

		public void CK(byte[] buffer, int offset, int length)
		{
			bool flag = length < 0;
			if (flag)
			{
				isNull = true;
			}
			else
			{
				flag = isBinary;
				if (flag)
				{
					flag = length == 0;
					if (flag)
					{
						isNull = true;
					}
					else
					{
						flag = length == 1;
						if (flag)
						{
							value = (short)WBp.E (buffer, offset);
						}
						else
						{
							flag = length == 2;
							if (flag)
							{
								value = (short)WBp.R (buffer, offset);
							}
						}
					}
				}
				else
				{
					textParser.R (buffer, offset, length);
				}
			}
		}

		public void v(bool binary)
		{
			isBinary = binary;
		}

		public void m(char[] chars, int offset, int length)
		{
			short sign = 1;
			for (int index = 0; index < length; index++)
			{
				char c = chars [offset + index];
				if (index == 0)
				{
					if (c == '-')
					{
						sign = -1;
						continue;
					}
					if (c == '+')
					{
						continue;
					}
				}
				// Short arithmetic is done in int, so each step is cast back to short.
				value = (short)(value * 10 + (c - 48));
			}
			value *= sign;
		}
	}
	/// <summary>
	/// The 64-bit version of the integer holder. Binary CK accepts 1-, 2-, 4- and 8-byte fields,
	/// with the 4-byte case going through ReadUnsignedInt32. dz returns the boxed long for type
	/// codes 12, 13 and -99, and otherwise formats with Bd.QX before calling converter.y.
	/// </summary>
	internal sealed class WYx : WYJ, gF
	{
		private readonly mg converter;
		private readonly lNK settings;
		private readonly BJ textParser;
		private long value;
		private bool isNull;
		private bool isBinary;
		private bool isUnsigned;

		public WYx(string name, lNK settings, mg converter, bool isUnsigned)
		{
			textParser = new BJ (name, this);
			this.settings = settings;
			this.converter = converter;
			this.isUnsigned = isUnsigned;
		}

		public object dz(int type)
		{
			bool flag = isNull;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				bool flag2;
				flag2 = (type == 12 || type == 13 || type == -99);
				flag = flag2;
				if (flag)
				{
					result = value;
				}
				else
				{
					string text;
					text = Bd.QX (value);
					result = converter.y (text, type, settings.o ());
				}
			}
			return result;
		}

		public void ez()
		{
			value = 0L;
			isNull = false;
		}

		public void CK(byte[] buffer, int offset, int length)
		{
			bool flag = length < 0;
			if (flag)
			{
				isNull = true;
			}
			else
			{
				flag = isBinary;
				if (flag)
				{
					flag = length == 0;
					if (flag)
					{
						isNull = true;
					}
					else
					{
						flag = length == 1;
						if (flag)
						{
							value = WBp.E (buffer, offset);
						}
						else
						{
							flag = length == 2;
							if (flag)
							{
								value = WBp.R (buffer, offset);
							}
							else
							{
								flag = length == 4;
								if (flag)
								{
									// A 4-byte field is widened without sign extension, so it
									// always yields a non-negative long.
									value = ReadUnsignedInt32 (buffer, offset);
								}
								else
								{
									flag = length == 8;
									if (flag)
									{
										value = WBp.L (buffer, offset);
									}
								}
							}
						}
					}
				}
				else
				{
					textParser.R (buffer, offset, length);
				}
			}
		}

		public void v(bool binary)
		{
			isBinary = binary;
		}

		public void m(char[] chars, int offset, int length)
		{
			int sign = 1;
			for (int index = 0; index < length; index++)
			{
				char c = chars [offset + index];
				if (index == 0)
				{
					if (c == '-')
					{
						sign = -1;
						continue;
					}
					if (c == '+')
					{
						continue;
					}
				}
				value = value * 10L + (c - 48);
			}
			value *= sign;
		}

		/// <summary>
		/// Builds a little-endian value with buffer[offset] as the lowest byte. The top byte is
		/// shifted as a long and masked, so the result lies in 0..4294967295. Four 0xFF bytes give
		/// 4294967295 rather than -1.
		/// </summary>
		private long ReadUnsignedInt32(byte[] buffer, int offset)
		{
			return (4278190080L & ((long)buffer [3 + offset] << 24)) | (16711680 & (buffer [2 + offset] << 16)) | (65280 & (buffer [1 + offset] << 8)) | (255 & buffer [offset]);
		}
	}
	/// <summary>
	/// Holds a string column. Binary mode keeps the text form of WBp.s at offset and ignores
	/// length; text mode decodes the bytes with encoding. In dz, type codes 13 and -99 are replaced
	/// by 8, and the mode chosen at CK time picks binaryConverter or textConverter.
	/// </summary>
	internal sealed class WYe : WYJ
	{
		private readonly mg textConverter;
		private readonly mg binaryConverter;
		private readonly lNK settings;
		private readonly Encoding encoding;
		private string value;
		private bool isNull;
		private bool isBinary;

		public WYe(Encoding encoding, lNK settings, mg textConverter, mg binaryConverter)
		{
			this.encoding = encoding;
			this.settings = settings;
			this.textConverter = textConverter;
			this.binaryConverter = binaryConverter;
		}

		public object dz(int type)
		{
			bool flag = isNull;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				bool flag2;
				flag2 = (type == 13 || type == -99);
				flag = flag2;
				if (flag)
				{
					// Type codes 13 and -99 are mapped to 8 before conversion.
					type = 8;
				}
				flag = isBinary;
				if (flag)
				{
					result = binaryConverter.y (value, type, settings.o ());
				}
				else
				{
					result = textConverter.y (value, type, settings.o ());
				}
			}
			return result;
		}

		public void ez()
		{
			value = null;
			isNull = false;
		}

		public void CK(byte[] buffer, int offset, int length)
		{
			bool flag = length < 0;
			if (flag)
			{
				isNull = true;
			}
			else
			{
				flag = isBinary;
				if (flag)
				{
					// The "" + concatenation turns the WBp.s result into a string.
					value = "" + WBp.s (buffer, offset);
				}
				else
				{
					value = encoding.GetString (buffer, offset, length);
				}
			}
		}

		public void D(bool binary)
		{
			isBinary = binary;
		}
	}
	/// <summary>
	/// Same shape as WYe, but binary CK keeps the text of WBp.j, and dz replaces type codes 13 and
	/// -99 with 15.
	/// </summary>
	internal sealed class WYO : WYJ
	{
		private readonly mg textConverter;
		private readonly mg binaryConverter;
		private readonly lNK settings;
		private readonly Encoding encoding;
		private string value;
		private bool isNull;
		private bool isBinary;

		public WYO(Encoding encoding, lNK settings, mg textConverter, mg binaryConverter)
		{
			this.encoding = encoding;
			this.settings = settings;
			this.textConverter = textConverter;
			this.binaryConverter = binaryConverter;
		}

		public object dz(int type)
		{
			bool flag = isNull;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				bool flag2;
				flag2 = (type == 13 || type == -99);
				flag = flag2;
				if (flag)
				{
					type = 15;
				}
				flag = isBinary;
				if (flag)
				{
					result = binaryConverter.y (value, type, settings.o ());
				}
				else
				{
					result = textConverter.y (value, type, settings.o ());
				}
			}
			return result;
		}

		public void ez()
		{
			value = null;
			isNull = false;
		}

		public void CK(byte[] buffer, int offset, int length)
		{
			bool flag = length < 0;
			if (flag)
			{
				isNull = true;
			}
			else
			{
				flag = isBinary;
				if (flag)
				{
					value = "" + WBp.j (buffer, offset);
				}
				else
				{
					value = encoding.GetString (buffer, offset, length);
				}
			}
		}

		public void M(bool binary)
		{
			isBinary = binary;
		}
	}
	/// <summary>
	/// Text-only string holder with a single converter. Bytes are always decoded with encoding, and
	/// type codes 13 and -99 become 7 in dz.
	/// </summary>
	internal sealed class WYp : WYJ
	{
		private readonly mg converter;
		private readonly lNK settings;
		private readonly Encoding encoding;
		private string value;
		private bool isNull;

		public WYp(Encoding encoding, lNK settings, mg converter)
		{
			this.encoding = encoding;
			this.settings = settings;
			this.converter = converter;
		}

		public object dz(int type)
		{
			bool flag = isNull;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				bool flag2;
				flag2 = (type == 13 || type == -99);
				flag = flag2;
				if (flag)
				{
					type = 7;
				}
				result = converter.y (value, type, settings.o ());
			}
			return result;
		}

		public void ez()
		{
			value = null;
			isNull = false;
		}

		public void CK(byte[] buffer, int offset, int length)
		{
			bool flag = length < 0;
			if (flag)
			{
				isNull = true;
			}
			else
			{
				value = encoding.GetString (buffer, offset, length);
			}
		}
	}
	/// <summary>
	/// Holds a datetime column. CK only records where the bytes are; decoding happens in dz,
	/// through either the binary or the text reader. Both readers convert the parsed value from
	/// serverTimeZone into local time or UTC.
	/// </summary>
	internal sealed class WYN : WYJ
	{
		private readonly mg converter;
		private readonly lNK settings;
		private readonly bool zeroDateAsNull;
		private readonly TimeZoneInfo serverTimeZone;
		private readonly Encoding encoding;
		private readonly bool convertToUtc;
		/// <summary>
		/// buffer, offset and length point into the caller's array, which is not copied. Its
		/// contents must stay unchanged until dz has run.
		/// </summary>
		private byte[] buffer;
		private int offset;
		private int length;
		private bool isNull;
		private bool isBinary;

		public WYN(Encoding encoding, lNK settings, mg converter, bool convertToUtc, bool zeroDateAsNull, TimeZoneInfo serverTimeZone)
		{
			this.settings = settings;
			this.converter = converter;
			this.convertToUtc = convertToUtc;
			this.zeroDateAsNull = zeroDateAsNull;
			this.serverTimeZone = serverTimeZone;
			this.encoding = encoding;
		}

		/// <summary>
		/// Type code 17 gives null. Codes -99, 5, 6 and 13 return the DateTime converted to local
		/// time, ignoring convertToUtc. Every other code applies convertToUtc, renders the result
		/// with converter.cb and passes that text to converter.y.
		/// </summary>
		public object dz(int type)
		{
			bool flag = isNull;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				object dateTime;
				if (type == 17)
				{
					result = null;
				}
				else if (type == -99 || type == 5 || type == 6 || type == 13)
				{
					flag = isBinary;
					if (flag)
					{
						// For a zero-length field this call can also set isNull when
						// zeroDateAsNull is on.
						dateTime = ReadBinaryDateTime (serverTimeZone, buffer, offset, length, false);
					}
					else
					{
						dateTime = ParseTextDateTime (serverTimeZone, buffer, offset, length, encoding, false);
					}
					result = dateTime;
				}
				else
				{
					flag = isBinary;
					if (flag)
					{
						dateTime = ReadBinaryDateTime (serverTimeZone, buffer, offset, length, convertToUtc);
					}
					else
					{
						dateTime = ParseTextDateTime (serverTimeZone, buffer, offset, length, encoding, convertToUtc);
					}
					string text = converter.cb (dateTime);
					result = converter.y (text, type, settings.o ());
				}
			}
			return result;
		}

		public void ez()
		{
			buffer = null;
			offset = 0;
			length = 0;
			isNull = false;
		}

		public void CK(byte[] data, int start, int count)
		{
			bool flag = count < 0;
			if (flag)
			{
				isNull = true;
			}
			else
			{
				buffer = data;
				offset = start;
				length = count;
			}
		}

		/// <summary>
		/// Decodes the text and returns null for a zero date when zeroDateAsNull is set. Otherwise
		/// it reads the first 19 characters in a fixed date-time layout and adds any fractional
		/// seconds before converting time zones.
		/// </summary>
		private object ParseTextDateTime(TimeZoneInfo timeZone, byte[] data, int start, int count, Encoding textEncoding, bool toUtc)
		{
			string @string = textEncoding.GetString (data, start, count);
			// The zero-date test is WYK.Fe, given the text and the MySQLProviderType setting read
			// through Bd.Z with -1 as the second argument.
			bool flag = zeroDateAsNull && WYK.Fe (@string, Bd.Z (settings.Yr ("MySQLProviderType"), -1));
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				DateTime dateTime = DateTime.ParseExact (@string.Substring (0, 19), "yyyy-MM-dd HH:mm:ss", null);
				flag = @string.Length > 19;
				if (flag)
				{
					// Character 19 is the separator and is skipped. The fraction is scaled to 100
					// ns ticks: "25" gives 25 * 10^5 = 2,500,000 ticks (0.25 s), and "123456"
					// gives 1,234,560 ticks.
					string fraction = @string.Substring (20);
					dateTime = dateTime.AddTicks ((long)(int.Parse (fraction) * (int)Math.Pow (10.0, 7 - fraction.Length)));
				}
				TimeZoneInfo sourceTimeZone = timeZone;
				flag = toUtc;
				if (flag)
				{
					// ConvertTime treats the parsed value as time in timeZone and shifts it to the
					// chosen target zone.
					result = TimeZoneInfo.ConvertTime (dateTime, sourceTimeZone, TimeZoneInfo.Utc);
				}
				else
				{
					result = TimeZoneInfo.ConvertTime (dateTime, sourceTimeZone, TimeZoneInfo.Local);
				}
			}
			return result;
		}

		/// <summary>
		/// The byte count decides which parts are present: 4 bytes are date only, 7 add the time,
		/// and 11 add microseconds. Parts that are absent stay 0.
		/// </summary>
		private object ReadBinaryDateTime(TimeZoneInfo timeZone, byte[] data, int start, int count, bool toUtc)
		{
			bool hasDate = false;
			bool hasTime = false;
			bool hasFraction = false;
			object result;
			// A zero-length field is returned as null. When zeroDateAsNull is set the holder is
			// also marked NULL, so later dz calls return null straight away.
			if (count == 0)
			{
				bool flag = zeroDateAsNull;
				if (flag)
				{
					isNull = true;
				}
				result = null;
			}
			else
			{
				if (count == 4)
				{
					hasDate = true;
				}
				else if (count == 7)
				{
					hasDate = true;
					hasTime = true;
				}
				else if (count == 11)
				{
					hasDate = true;
					hasTime = true;
					hasFraction = true;
				}
				int year = 0;
				int month = 0;
				int day = 0;
				int hour = 0;
				int minute = 0;
				int second = 0;
				int microseconds = 0;
				if (hasDate)
				{
					// Year comes from WBp.R at offset 0, then month and day from WBp.E at offsets
					// 2 and 3. Hour, minute and second follow at offsets 4 to 6.
					year = WBp.R (data, start);
					month = WBp.E (data, start + 2);
					day = WBp.E (data, start + 3);
				}
				if (hasTime)
				{
					hour = WBp.E (data, start + 4);
					minute = WBp.E (data, start + 5);
					second = WBp.E (data, start + 6);
				}
				if (hasFraction)
				{
					microseconds = WBp.P (data, start + 7);
				}
				DateTime dateTime = new DateTime (year, month, day, hour, minute, second);
				if (microseconds > 0)
				{
					// After PadLeft to six characters the text is never shorter than 6, so the
					// factor is 10 for any value up to six digits. For example, 250000
					// microseconds becomes 2,500,000 ticks.
					string text = microseconds.ToString ().PadLeft (6, '0');
					dateTime = dateTime.AddTicks ((long)(microseconds * (int)Math.Pow (10.0, 7 - text.Length)));
				}
				TimeZoneInfo sourceTimeZone = timeZone;
				if (toUtc)
				{
					result = TimeZoneInfo.ConvertTime (dateTime, sourceTimeZone, TimeZoneInfo.Utc);
				}
				else
				{
					result = TimeZoneInfo.ConvertTime (dateTime, sourceTimeZone, TimeZoneInfo.Local);
				}
			}
			return result;
		}

		public void v(bool binary)
		{
			isBinary = binary;
		}
	}
	/// <summary>
	/// Holds a date column, or a year column depending on the provider setting. CK records the byte
	/// range, and dz turns it into a ux date, a year-only ux, or converted text.
	/// </summary>
	internal sealed class WYm : WYJ
	{
		private readonly mg converter;
		private readonly lNK settings;
		private readonly Encoding encoding;
		private readonly bool zeroDateAsNull;
		private byte[] buffer;
		private int offset;
		private int length;
		private bool isNull;
		private bool isBinary;

		public WYm(Encoding encoding, lNK settings, mg converter, bool zeroDateAsNull)
		{
			this.encoding = encoding;
			this.settings = settings;
			this.converter = converter;
			this.zeroDateAsNull = zeroDateAsNull;
		}

		public object dz(int type)
		{
			bool flag = isNull;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				// isYear is Bd.hy applied to "13" and the MySQLProviderType setting. It selects
				// the year-only path and the year-only formatting.
				bool isYear = Bd.hy ("13", settings.Yr ("MySQLProviderType"));
				flag = (type == 5 || type == 6 || type == 17 || type == 13 || type == -99);
				if (flag)
				{
					flag = isYear;
					if (flag)
					{
						// On the year path the bytes are formatted as a bare year and handed to
						// ux.j with the pattern "yyyy".
						string text = FormatDate (buffer, offset, length, encoding, true);
						result = ux.j (text, "yyyy");
					}
					else
					{
						result = ReadDate (buffer, offset, encoding);
					}
				}
				else
				{
					string text = FormatDate (buffer, offset, length, encoding, isYear);
					result = converter.y (text, type, settings.o ());
				}
			}
			return result;
		}

		public void ez()
		{
			buffer = null;
			isNull = false;
		}

		public void CK(byte[] data, int start, int count)
		{
			bool flag = count < 0;
			if (flag)
			{
				isNull = true;
			}
			else
			{
				buffer = data;
				offset = start;
				length = count;
			}
		}

		/// <summary>
		/// Reads year, month and day either from binary offsets 0, 2 and 3 or from fixed text
		/// positions. A zero date becomes null when zeroDateAsNull is set, and any other
		/// out-of-range part throws.
		/// </summary>
		private ux ReadDate(byte[] data, int start, Encoding textEncoding)
		{
			int year;
			int month;
			int day;
			if (isBinary)
			{
				year = WBp.R (data, start);
				month = WBp.E (data, start + 2);
				day = WBp.E (data, start + 3);
			}
			else
			{
				// Text is read as a fixed layout: year from characters 0-3, month from 5-6 and day
				// from 8-9.
				year = int.Parse (textEncoding.GetString (data, start, 4));
				month = int.Parse (textEncoding.GetString (data, start + 5, 2));
				day = int.Parse (textEncoding.GetString (data, start + 8, 2));
			}
			bool flag = zeroDateAsNull && year == 0 && month == 0 && day == 0;
			ux result;
			if (flag)
			{
				result = null;
			}
			else
			{
				// The checks are coarse ranges only: year and month must be non-zero, month at
				// most 12, and day from 1 to 31.
				flag = (year == 0 || month == 0 || month > 12 || day == 0 || day > 31);
				if (flag)
				{
					throw new Exception ("Date value is invalid.");
				}
				result = new ux (year, month, day);
			}
			return result;
		}

		/// <summary>
		/// Binary input becomes "0000-00-00" when empty, a bare unpadded year when yearOnly is set,
		/// or zero-padded parts otherwise. Text input is returned as decoded.
		/// </summary>
		private string FormatDate(byte[] data, int start, int count, Encoding textEncoding, bool yearOnly)
		{
			htg builder = new htg ();
			bool flag = isBinary;
			string result;
			if (flag)
			{
				flag = count == 0;
				if (flag)
				{
					result = "0000-00-00";
				}
				else
				{
					flag = yearOnly;
					if (flag)
					{
						builder.It ((object)WBp.R (data, start));
					}
					else
					{
						// The padding gives fixed widths: year 5, month 3, day 7 become
						// "0005-03-07".
						builder.It (PadNumber (WBp.R (data, start), 4)).It ("-");
						builder.It (PadNumber (WBp.E (data, start + 2), 2)).It ("-");
						builder.It (PadNumber (WBp.E (data, start + 3), 2));
					}
					result = builder.ToString ();
				}
			}
			else
			{
				builder.It (encoding.GetString (data, start, count));
				result = builder.ToString ();
			}
			return result;
		}

		public void f(bool binary)
		{
			isBinary = binary;
		}

		private string PadNumber(int number, int width)
		{
			return number.ToString ().PadLeft (width, '0');
		}
	}
	/// <summary>
	/// Holds a time column. dz always formats the bytes to text first, then parses that text into a
	/// TimeSpan for type codes 5, 6, 17, 13 and -99. Any other code sends the text through
	/// converter.y.
	/// </summary>
	internal sealed class WYQ : WYJ
	{
		private readonly mg converter;
		private readonly lNK settings;
		private readonly Encoding encoding;
		private byte[] buffer;
		private int offset;
		private int length;
		private bool isNull;
		private bool isBinary;

		public WYQ(Encoding encoding, lNK settings, mg converter)
		{
			this.encoding = encoding;
			this.settings = settings;
			this.converter = converter;
		}

		public object dz(int type)
		{
			bool flag = isNull;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				string text = FormatTime (buffer, offset, length, encoding);
				flag = (type == 5 || type == 6 || type == 17 || type == 13 || type == -99);
				if (flag)
				{
					result = ParseTimeSpan (text);
				}
				else
				{
					result = converter.y (text, type, settings.o ());
				}
			}
			return result;
		}

		public void ez()
		{
			buffer = null;
			isNull = false;
		}

		public void CK(byte[] data, int start, int count)
		{
			bool flag = count < 0;
			if (flag)
			{
				isNull = true;
			}
			else
			{
				buffer = data;
				offset = start;
				length = count;
			}
		}

		/// <summary>
		/// Splits h:mm:ss[.fff] text by positions counted from the last dot, or from the end of the
		/// text when there is no usable dot. A negative hour makes every part negative. Any parse
		/// failure is rethrown as a Wam.M format error naming the value.
		/// </summary>
		private object ParseTimeSpan(string text)
		{
			int hours = 0;
			int minutes = 0;
			int seconds = 0;
			int milliseconds = 0;
			int dotIndex = -1;
			int textLength = 0;
			object result;
			bool flag = text == null;
			if (flag)
			{
				result = null;
			}
			else
			{
				try
				{
					textLength = text.Length;
					dotIndex = text.LastIndexOf ('.');
					// The dot must come after the first character and before the last. Text ending
					// in "." therefore takes the no-fraction branch.
					flag = dotIndex > 0 & dotIndex < textLength - 1;
					if (flag)
					{
						// The fraction is suffixed with "00" and cut to three characters, so a
						// fraction of "5" becomes 500 ms.
						milliseconds = int.Parse ((hth.L (text, dotIndex + 1) + "00").Substring (0, 3));
						// For "12:30:45.5", dotIndex is 8, so the index pairs passed are (6,8),
						// (3,5) and (0,2).
						seconds = int.Parse (hth.H (text, dotIndex - 2, dotIndex));
						minutes = int.Parse (hth.H (text, dotIndex - 5, dotIndex - 3));
						hours = int.Parse (hth.H (text, 0, dotIndex - 6));
					}
					else
					{
						seconds = int.Parse (hth.L (text, textLength - 2));
						minutes = int.Parse (hth.H (text, textLength - 5, textLength - 3));
						hours = int.Parse (hth.H (text, 0, textLength - 6));
					}
					// Parts after the hour carry no sign of their own. For "-01:30:00", hours is
					// -1 and minutes becomes -30, giving -1:30:00.
					flag = hours >= 0;
					if (!flag)
					{
						minutes = -minutes;
						seconds = -seconds;
						milliseconds = -milliseconds;
					}
					result = new TimeSpan (0, hours, minutes, seconds, milliseconds);
				}
				catch (Exception)
				{
					throw Wam.M ("Parse", "The data format of the value '{0}' is invalid for type '{1}'.", new object[] {
						text,
						"Time"
					});
				}
			}
			return result;
		}

		/// <summary>
		/// The binary layout is a sign byte, a day count at offset 1, hour, minute and second bytes
		/// at offsets 5 to 7, and a fraction at offset 8. An 8-byte field has no fraction, a
		/// 12-byte field has one, and an empty field becomes "00:00:00".
		/// </summary>
		private string FormatTime(byte[] data, int start, int count, Encoding textEncoding)
		{
			htg builder = new htg ();
			bool flag = isBinary;
			string result;
			if (flag)
			{
				bool hasDays = false;
				bool hasTime = false;
				bool hasFraction = false;
				flag = count == 0;
				if (flag)
				{
					result = "00:00:00";
				}
				else
				{
					flag = count == 8;
					if (flag)
					{
						hasDays = true;
						hasTime = true;
					}
					else if (count == 12)
					{
						hasDays = true;
						hasTime = true;
						hasFraction = true;
					}
					int negative = WBp.E (data, start);
					flag = negative > 0;
					if (flag)
					{
						builder.It ("-");
					}
					int days = 0;
					flag = hasDays;
					if (flag)
					{
						days = WBp.P (data, start + 1);
					}
					flag = hasTime;
					if (flag)
					{
						// Days are folded into hours: 1 day with an hour byte of 2 gives "26".
						builder.It (PadNumber (days * 24 + WBp.E (data, start + 5), 2)).It (":");
						builder.It (PadNumber (WBp.E (data, start + 6), 2)).It (":");
						builder.It (PadNumber (WBp.E (data, start + 7), 2));
					}
					flag = hasFraction;
					if (flag)
					{
						builder.It (".");
						// The fraction is appended without padding, so its digits follow the
						// number exactly as read.
						builder.It ((object)WBp.P (data, start + 8));
					}
					result = builder.ToString ();
				}
			}
			else
			{
				builder.It (encoding.GetString (data, start, count));
				result = builder.ToString ();
			}
			return result;
		}

		public void b(bool binary)
		{
			isBinary = binary;
		}

		private string PadNumber(int number, int width)
		{
			return number.ToString ().PadLeft (width, '0');
		}
	}
	/// <summary>
	/// Holds a raw byte column. CK copies the bytes into a private array, and dz returns that array
	/// or its text form.
	/// </summary>
	internal sealed class WYt : WYJ
	{
		private readonly mg converter;
		private readonly lNK settings;
		private readonly Encoding encoding;
		private byte[] data;
		private bool isNull;

		public WYt(Encoding encoding, lNK settings, mg converter)
		{
			this.settings = settings;
			this.converter = converter;
			this.encoding = encoding;
		}

		public object dz(int type)
		{
			bool flag = isNull;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				bool flag2;
				// Type codes 1, 13 and -99 return the stored array itself, not a further copy.
				flag2 = (type == 1 || type == 13 || type == -99);
				flag = flag2;
				if (flag)
				{
					result = data;
				}
				else
				{
					string text = "";
					// When Bd.hy matches "16" with the provider setting, the text comes from WBp.f
					// over the whole array. Otherwise the bytes are decoded with encoding.
					flag = Bd.hy ("16", settings.Yr ("MySQLProviderType"));
					if (flag)
					{
						text = "" + WBp.f (data, 0, data.Length);
					}
					else
					{
						text = encoding.GetString (data, 0, data.Length);
					}
					result = converter.y (text, type, settings.o ());
				}
			}
			return result;
		}

		public void ez()
		{
			data = null;
			isNull = false;
		}

		public void CK(byte[] buffer, int offset, int length)
		{
			bool flag = length < 0;
			if (flag)
			{
				isNull = true;
			}
			else
			{
				// A fresh array is allocated so the value no longer depends on the caller's buffer
				// after CK returns.
				data = new byte[length];
				hQF.X (buffer, offset, data, 0, length);
			}
		}
	}
	/// <summary>
	/// Prepares OAuth properties for a WJd client. The data goes from provider.xS(context) and the
	/// connection settings into the hNY set, and then to WJd.T. w supplies the resource.
	/// </summary>
	internal class WYz : pI
	{
		/// <summary>
		/// Reads the connection from the context entry "connection" and the scheme from
		/// connection.Wr(""). The MSI scheme exits early. Every other scheme validates the tenant,
		/// defaults the prompt and grant type, adds credentials, optionally adds a SAML assertion
		/// or JWT settings, and finally calls client.T.
		/// </summary>
		public void R(het context, WaW provider)
		{
			hNY properties = provider.xS (context);
			Jr connection = (Jr)context.rz ("connection");
			string resource = this.w (connection, provider);
			string authScheme = connection.Wr ("");
			// The "AzureMSI" scheme skips the OAuth client entirely: it only records the resource
			// and passes the properties to a new WJV through context.Ba.
			bool flag = Bd.hy (authScheme, "AzureMSI");
			if (flag)
			{
				properties.Fu ("Resource", resource);
				context.Ba (new WJV (), properties);
			}
			else
			{
				// The service-principal scheme needs the connection property named by WJd.k.
				flag = (Bd.hy ("AzureServicePrincipal", authScheme) && Bd.Qf (connection.Wr (WJd.k)));
				if (flag)
				{
					throw new uI ("500", "When connecting with AzureServicePrincipal Authentication, the " + WJd.k + " must be specified!");
				}
				string grantType = properties.Ig ("GrantType");
				string prompt = properties.Ig ("prompt");
				flag = Bd.Qf (prompt);
				if (flag)
				{
					// An empty prompt defaults to "select_account" and is stored lowercased under
					// "param:prompt".
					prompt = "select_account";
				}
				properties.Fu ("param:prompt", prompt.ToLower ());
				flag = Bd.Qf (grantType);
				if (flag)
				{
					// The grant type in the properties wins. The connection's OAuthGrantType is
					// only the fallback.
					grantType = connection.Wr ("OAuthGrantType");
				}
				flag = (Bd.hy (grantType, "CLIENT") && Bd.Qf (connection.Wr (WJd.k)));
				if (flag)
				{
					throw new uI ("", "When using CLIENT OAuthGrantType, the " + WJd.k + " must be specified!");
				}
				WJd client = new WJd (resource, properties);
				// When the grant type is empty or is none of "CLIENT", "SAML_1" and "password",
				// client.K and client.b come from provider.Ol() and provider.Oh().
				flag = (Bd.Qf (grantType) || !(Bd.hy (grantType, "CLIENT") || Bd.hy (grantType, "SAML_1") || Bd.hy (grantType, "password")));
				if (flag)
				{
					client.K = provider.Ol ();
					client.b = provider.Oh ();
				}
				else
				{
					// For "SAML_1" or "password", provider.OW() is used as the client id only when
					// neither the properties nor the connection supply one.
					flag = ((Bd.hy (grantType, "SAML_1") || Bd.hy (grantType, "password")) && Bd.Qf (properties.Ig ("oauthclientid")) && Bd.Qf (connection.Wr ("oauthclientid")));
					if (flag)
					{
						properties.Fu ("oauthclientid", provider.OW ());
					}
				}
				// dcf is computed by Bd.hW from iscdataapp, with the UseEvdeFenCallback lookup,
				// itself defaulting to false, as the second argument.
				client.dcf = Bd.hW (properties.Ig ("iscdataapp"), Bd.hW (properties.Ig ("UseEvdeFenCallback"), false));
				flag = Bd.hy (grantType, "SAML_1");
				if (flag)
				{
					// User and password are copied from the connection only when the properties
					// lack them, so values already in the properties take precedence.
					flag = (Bd.Qf (properties.Ig ("user")) && !Bd.Qf (connection.Wr ("user")));
					if (flag)
					{
						properties.Fu ("user", connection.Wr ("user"));
					}
					flag = (Bd.Qf (properties.Ig ("password")) && !Bd.Qf (connection.Wr ("password")));
					if (flag)
					{
						properties.Fu ("password", connection.Wr ("password"));
					}
					// The assertion is built by WJJ.D from the properties and connection. An empty
					// result aborts with a uI error; otherwise Bd.vH of it is stored as
					// "verifier".
					string assertion = WJJ.D (properties, properties, connection);
					flag = Bd.Qf (assertion);
					if (flag)
					{
						throw new uI ("WSTrustAuth", "Failed to get ws-trust assertion.");
					}
					properties.Fu ("verifier", Bd.vH (assertion));
				}
				// JWT settings are added when authScheme matches "OAUTHJWT". They are also added
				// when Bd.hC finds the scheme in the five-name list and Bd.Qf on connection.Wr("")
				// is false.
				flag = !Bd.hy (authScheme, "OAUTHJWT");
				if (flag)
				{
					flag = (!Bd.hC (new string[] {
						"AzureServicePrincipal",
						"AzureAd",
						"oauth",
						"auto",
						"AzureADOpenID"
					}, authScheme) || Bd.Qf (connection.Wr ("")));
				}
				else
				{
					flag = false;
				}
				if (!flag)
				{
					ConfigureJwtAssertion (connection, properties);
				}
				client.T (context, properties);
			}
		}

		/// <summary>
		/// Fills the properties for a client-assertion JWT. It sets the signing algorithm, the x5t
		/// header, three indexed extra claims, the issuer and client id, the grant-type parameters
		/// and the tenant-based audience. The last step throws when the tenant is missing.
		/// </summary>
		private static void ConfigureJwtAssertion(Jr connection, hNY properties)
		{
			// The issuer is OAuthJWTIssuer, falling back to oauthclientid. It is used as
			// jwt_issuer, as the sub claim and as param:client_id.
			string issuer = Bd.hq (connection.Wr ("OAuthJWTIssuer"), connection.Wr ("oauthclientid"));
			string authScheme = connection.Wr ("");
			properties.Fu ("jwt_signature_algorithm", "RS256");
			properties.Fu ("jwt_extraHeaderParams", "x5t");
			properties.Fu ("jwt_extraHeaderParamsValue", WaW.v (connection));
			// Claim names and values are paired by index: 0 is nbf with ux.v().Jq(), 1 is jti with
			// Bd.P(), and 2 is sub with the issuer.
			properties.CB ("jwt_extraClaimParams", "nbf", 0);
			properties.CB ("jwt_extraClaimParamsValue", ("" + ux.v ().Jq ()), 0);
			properties.CB ("jwt_extraClaimParams", "jti", 1);
			properties.CB ("jwt_extraClaimParamsValue", Bd.P (), 1);
			properties.CB ("jwt_extraClaimParams", "sub", 2);
			properties.CB ("jwt_extraClaimParamsValue", issuer, 2);
			properties.Fu ("jwt_assertion_name", "client_assertion");
			properties.Fu ("jwt_cert_subject", Bd.hq (connection.Wr ("OAuthJWTSubject"), "*"));
			properties.Fu ("jwt_issuer", issuer);
			properties.Fu ("param:client_id", issuer);
			properties.Fu ("param:client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
			string grantType = Bd.hq (properties.Ig ("GrantType"), connection.Wr ("oauthgranttype"));
			// "CLIENT", or one of the two listed schemes, selects client_credentials. Otherwise a
			// "code" grant type needs CallbackUrl as the redirect URI.
			bool flag = Bd.hy (grantType, "CLIENT") || Bd.hC (new string[] {
				"AzureServicePrincipal",
				"OAuthJWT"
			}, authScheme);
			if (flag)
			{
				properties.Fu ("param:grant_type", "client_credentials");
			}
			else
			{
				flag = Bd.hy (grantType, "code");
				if (flag)
				{
					string callbackUrl = connection.Wr ("CallbackUrl");
					flag = Bd.Qf (callbackUrl);
					if (flag)
					{
						throw new uI ("300", "When connecting with Azure AD Certificate Authentication and CODE grant type, the Callback Url must be specified!");
					}
					properties.Fu ("param:redirect_uri", connection.Wr ("CallbackUrl"));
					properties.Fu ("param:grant_type", "authorization_code ");
				}
			}
			// The tenant is the connection property named by WJd.k and is built into the token
			// audience URL.
			string tenant = connection.Wr (WJd.k);
			flag = Bd.Qf (tenant);
			if (flag)
			{
				throw new uI ("300", "When connecting with Azure AD Certificate Authentication, the AzureTenant must be specified!");
			}
			properties.Fu ("jwt_audience", "https://login.microsoftonline.com/" + tenant + "/oauth2/token");
		}

		/// <summary>
		/// The resource passed to WJd and the MSI path. Subclasses may override it; by default it
		/// is provider.OS().
		/// </summary>
		public virtual string w(Jr connection, WaW provider)
		{
			return provider.OS ();
		}

		public virtual void up(het context)
		{
		}

		public string gQ()
		{
			return "";
		}
	}
	/// <summary>
	/// Entry point that runs R with a new WaC as the provider.
	/// </summary>
	internal class WaS : WYz, pI
	{
		public void up(het context)
		{
			this.R (context, new WaC ());
		}
	}
	/// <summary>
	/// A simpler OAuth setup than WYz. It has no scheme branches, tenant checks, SAML or JWT steps,
	/// and finishes through WJd.j instead of T.
	/// </summary>
	internal class Wal : pI
	{
		/// <summary>
		/// Builds the WJd from T's resource and the provider properties. It adds provider
		/// credentials unless the connection's OAuthGrantType is "CLIENT", sets dcf and the
		/// lowercased prompt (default "select_account"), then calls client.j.
		/// </summary>
		public void D(het context, WaW provider)
		{
			hNY properties = provider.xS (context);
			Jr connectionSettings = (Jr)context.rz ("connection");
			WJd client = new WJd (this.T (connectionSettings, provider), properties);
			bool flag = Bd.Qf (connectionSettings.Wr ("OAuthGrantType")) || !Bd.hy (connectionSettings.Wr ("OAuthGrantType"), "CLIENT");
			if (flag)
			{
				client.K = provider.Ol ();
				client.b = provider.Oh ();
			}
			client.dcf = Bd.hW (properties.Ig ("iscdataapp"), Bd.hW (properties.Ig ("UseEvdeFenCallback"), false));
			string prompt = properties.Ig ("prompt");
			flag = Bd.Qf (prompt);
			if (flag)
			{
				prompt = "select_account";
			}
			properties.Fu ("param:prompt", prompt.ToLower ());
			client.j (context, properties);
		}

		/// <summary>
		/// The resource for D. By default it is provider.OS(), and subclasses may override it.
		/// </summary>
		public virtual string T(Jr connection, WaW provider)
		{
			return provider.OS ();
		}

		public virtual void up(het context)
		{
		}

		public string gQ()
		{
			return "";
		}
	}
	/// <summary>
	/// Entry point that runs D with a new WaC as the provider.
	/// </summary>
	internal class Wah : Wal, pI
	{
		public void up(het context)
		{
			this.D (context, new WaC ());
		}
	}
}
