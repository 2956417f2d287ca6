/*
 * Converts between numeric type codes, type names and values in text and binary form.
 * ToSqlTypeName and ToSqlTypeNameWithSize map one set of codes to type names, while
 * GetFieldTypeCode, ParseValue, WriteValue and ReadValue share another; the sets overlap with
 * different meanings, as 5 is date in the first and double in the second. The Parse helpers never
 * throw and fall back to the caller's default, which is DefaultDateTime for dates.
 */
using System;
using System.Text;

namespace App.Keyed
{
	internal sealed class SqlTypeConverter {
		/// <summary>
		/// Code 16 becomes TEXT only when allowText is set and size exceeds 512: (16, 600, true)
		/// gives "TEXT", (16, 600, false) gives "varchar(600)" and (16, 512, true) gives
		/// "varchar(512)". Codes 11, 12 and 10 share "int(11)", and any unlisted code gives "TEXT".
		/// </summary>
		public static String ToSqlTypeName(int typeCode, int size, Boolean allowText) {
			string varchar;
			
			if (typeCode == 16) {
				if (allowText && size > 512)
					varchar = "TEXT";
				else {
					string varcharFormat = "varchar({0})";
					varchar = string.Format(varcharFormat, size);
				}
			}
			else if (typeCode == 8)
				varchar = "double(10, 5)";
			else if (typeCode == 7)
				varchar = "decimal(10,5)";
			else if (typeCode == 11 || typeCode == 12 || typeCode == 10)
				varchar = "int(11)";
			else if (typeCode == 5)
				varchar = "date";
			else if (typeCode == 6)
				varchar = "datetime";
			else if (typeCode == 3)
				varchar = "TINYINT(1)";
			else
				varchar = "TEXT";

			return varchar;
		}
		
		/// <summary>
		/// Returns the bare name and writes the two size values into sizes[0] and sizes[1], with -1
		/// for none; sizes needs at least two elements unless the code reaches the TEXT branch,
		/// which leaves it untouched. Code 8 gives "double" with 10 and 5, and code 16 carries no
		/// length here.
		/// </summary>
		public static string ToSqlTypeNameWithSize(int typeCode, int[] sizes) {
			string type;
			
			if (typeCode == 16) {
				sizes[0] = -1;
				sizes[1] = -1;
				type = "varchar";
			}
			else if (typeCode == 8) {
				sizes[0] = 10;
				sizes[1] = 5;
				type = "double";
			}
			else if (typeCode == 7) {
				sizes[0] = 10;
				sizes[1] = 5;
				type = "decimal";
			}
			else if (typeCode == 11 || typeCode == 10 || typeCode == 12) {
				sizes[0] = 10;
				sizes[1] = 0;
				type = "int";
			}
			else if (typeCode == 5) {
				sizes[0] = -1;
				sizes[1] = -1;
				type = "date";
			}
			else if (typeCode == 6) {
				sizes[0] = -1;
				sizes[1] = -1;
				type = "datetime";
			}
			else if (typeCode == 3) {
				sizes[0] = 1;
				sizes[1] = -1;
				type = "TINYINT";
			}
			else
				type = "TEXT";

			return type;
		}
		
		/// <summary>
		/// typeName must not be null, since ToUpper is called on it. A "SYSTEM." prefix, seven
		/// characters, is passed through TextComparer.I with that length before matching; "int",
		/// "Int32" and "INTEGER" all give 3, while "STRING" and unknown names such as "Decimal"
		/// give 253.
		/// </summary>
		public static int GetFieldTypeCode(string typeName) {
			string text = typeName.ToUpper();
			
			if (text.StartsWith("SYSTEM.")) {
				text = TextComparer.I(text, 7);
			}
			int num;
			if (text.Equals("STRING")) {
				num = 253;
			}
			else if (text.Equals("DOUBLE")) {
				num = 5;
			}
			else if (text.Equals("INT") || text.Equals("INT32") || text.Equals("INTEGER")) {
				num = 3;
			}
			else if (text.Equals("LONG")) {
				num = 8;
			}
			else if (text.Equals("DATE")) {
				num = 10;
			}
			else if (text.Equals("DATETIME")) {
				num = 12;
			}
			else if (text.Equals("BOOLEAN")) {
				num = 1;
			}
			else {
				num = 253;
			}
			
			return num;
		}
		
		/// <summary>
		/// ParseValue supplies the boxed type each case casts to, so a date that fails to parse is
		/// written as DefaultDateTime and a bad number as zero; any exception is caught and ends
		/// the write silently. Codes 6, 9, 13, 14 and unlisted codes write nothing.
		/// </summary>
		public static void WriteValue(int typeCode, BinaryWriterBase writer, Encoding encoding, string value) {
			try
			{
				object parsedValue = SqlTypeConverter.ParseValue(typeCode, value);

				switch (typeCode) {
					case 1:
						writer.WriteByte((Byte)parsedValue);
						break;
					case 2:
						writer.WriteInt16LE((Int16)parsedValue);
						break;
					case 4:
						writer.WriteSingleLE((Single)parsedValue);
						break;
					case 5:
						writer.WriteDoubleLE((Double)parsedValue);
						break;
					case 6:
						break;
					case 3:
						writer.WriteInt32LE((Int32)parsedValue);
						break;
					case 8:
						writer.WriteInt64LE((Int64)parsedValue);
						break;
					case 15:
					case 253:
					case 254:
						PacketFactory.WriteLengthEncodedString(writer, (string)parsedValue, encoding);
						break;
					case 10:
						// In each date form the leading byte counts the bytes after it: 2 + 1 + 1
						// = 4 here, 5 + 3 + 4 = 12 for code 11, and 2 + 5 + 4 = 11 for codes 12
						// and 7.
						MySqlDateTime dateTime = (MySqlDateTime)parsedValue;
						writer.WriteByte(4);
						writer.WriteInt16LE(dateTime.GetYear());
						writer.WriteByte(dateTime.GetMonth());
						writer.WriteByte(dateTime.GetDay());
						break;
					case 11:
						dateTime = (MySqlDateTime)parsedValue;
						writer.WriteByte(12);
						writer.WriteBytes(new byte[5]);
						writer.WriteByte(dateTime.GetHour());
						writer.WriteByte(dateTime.GetMinute());
						writer.WriteByte(dateTime.GetSecond());
						writer.WriteInt32LE(dateTime.GetMillisecond());
						break;
					case 12:
					case 7:
						dateTime = (MySqlDateTime)parsedValue;
						writer.WriteByte(11);
						writer.WriteInt16LE(dateTime.GetYear());
						writer.WriteByte(dateTime.GetMonth());
						writer.WriteByte(dateTime.GetDay());
						writer.WriteByte(dateTime.GetHour());
						writer.WriteByte(dateTime.GetMinute());
						writer.WriteByte(dateTime.GetSecond());
						writer.WriteInt32LE(dateTime.GetMillisecond());
						break;
					case 9:
						break;
					case 13:
						break;
					case 14:
						break;
				}
			}
			catch (Exception ex)
			{
			}
		}
		
		/// <summary>
		/// Reads back the layouts WriteValue produces, plus code 252 as a string; the leading
		/// length byte of each date form is read but not checked, and an unlisted code or any
		/// exception gives null.
		/// </summary>
		public static object ReadValue(int typeCode, MemoryByteReader reader, Encoding encoding) {
			object result;
			
			try
			{
				switch (typeCode) {
					case 1:
						result = reader.ReadByte();
						return result;
					case 2:
						result = reader.ReadInt16LE();
						return result;
					case 4:
						result = BinaryReaderBase.BytesToSingle(reader.ReadRawBytes(4));
						return result;
					case 5:
						result = BinaryReaderBase.BytesToDouble(reader.ReadRawBytes(8));
						return result;
					case 6:
						result = null;
						return result;
					case 3:
						result = reader.ReadInt32LE();
						return result;
					case 8:
						result = reader.ReadInt64LE();
						return result;
					case 15:
					case 252:
					case 253:
					case 254:
						result = PacketFactory.ReadNullableString(reader, encoding);
						return result;
					case 10: {
						int length = reader.ReadByte();
						int year = reader.ReadInt16LE();
						int month = reader.ReadByte();
						int day = reader.ReadByte();
						result = new MySqlDateTime(year, month, day);
						return result;
					}
					case 11: {
						int length = reader.ReadByte();
						byte[] bytes = reader.ReadRawBytes(5);
						int hour = reader.ReadByte();
						int minute = reader.ReadByte();
						int second = reader.ReadByte();
						int fraction = reader.ReadInt32LE();
						// The five skipped bytes and the fraction are discarded, and the date
						// parts are fixed to those of DefaultDateTime.
						result = new MySqlDateTime(1970, 1, 1, hour, minute, second);
						return result;
					}
					case 7:
					case 12: {
						int length = reader.ReadByte();
						int year = reader.ReadInt16LE();
						int month = reader.ReadByte();
						int day = reader.ReadByte();
						int hour = reader.ReadByte();
						int minute = reader.ReadByte();
						int second = reader.ReadByte();
						int fraction = reader.ReadInt32LE();
						result = new MySqlDateTime(year, month, day, hour, minute, second);
						return result;
					}
				}
			}
			catch (Exception ex)
			{
			}
			
			result = null;
		return result;
		}
		
		/// <summary>
		/// Null gives null, and empty text gives null unless the code is 254, 253 or 15, which keep
		/// it. Codes 12 and 10 reformat through ParseDateTime, so unparsable text yields the
		/// formatted DefaultDateTime; code 16 yields "1" when TextComparer.T matches "true" or "1",
		/// else "0".
		/// </summary>
		public static string FormatValue(int typeCode, string value) {
			string result;
			
			if (value == null) {
				result = null;
				return result;
			}
			if (value.Length <= 0 && typeCode != 254 && typeCode != 253 && typeCode != 15) {
				result = null;
				return result;
			}
			
			switch (typeCode) {
				case 12:
					result = SqlTypeConverter.ParseDateTime(value, null, SqlTypeConverter.DefaultDateTime).ToDateTimeString();
					break;
				case 10:
					result = SqlTypeConverter.ParseDateTime(value, null, SqlTypeConverter.DefaultDateTime).ToDateString();
					break;
				case 16:
					result = (TextComparer.T(value, "true") || TextComparer.T(value, "1")) ? "1" : "0";
					break;
				default:
					result = value;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Numeric codes fall back to zero: ParseValue(3, "abc") gives 0, and ParseValue(1, "300")
		/// gives 0 because 300 overflows a byte. Codes 7, 10, 11 and 12 give DefaultDateTime when
		/// parsing fails, and 6 or unlisted codes give null.
		/// </summary>
		public static object ParseValue(int typeCode, string value) {
			object result;
			
			switch (typeCode) {
				case 1:
					result = SqlTypeConverter.ParseByte(value, (Byte)0);
					break;
				case 2:
					result = SqlTypeConverter.ParseShort(value, (Int16)0);
					break;
				case 4:
					result = SqlTypeConverter.ParseFloat(value, 0f);
					break;
				case 5:
					result = SqlTypeConverter.ParseDouble(value, 0.0);
					break;
				case 6:
					result = null;
					break;
				case 3:
					result = SqlTypeConverter.ParseInt(value, 0);
					break;
				case 8:
					result = SqlTypeConverter.ParseLong(value, 0L);
					break;
				case 15:
				case 253:
				case 254:
					result = value;
					break;
				case 7:
				case 10:
				case 11:
				case 12:
					result = SqlTypeConverter.ParseDateTime(value, null, DefaultDateTime);
					break;
				default:
					result = null;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// These number parsers catch every exception, so null, malformed or out-of-range text
		/// returns defaultValue; Parse reads the text with the current culture.
		/// </summary>
		public static Byte ParseByte(string value, Byte defaultValue) {
			Byte result;
			try {
				result = Byte.Parse(value);
			} catch (Exception exception) {
				result = defaultValue;
			}

			return result;
		}
		
		public static Int16 ParseShort(string value, Int16 defaultValue) {
			Int16 result;
			try {
				result = Int16.Parse(value);
			} catch (Exception exception) {
				result = defaultValue;
			}

			return result;
		}
		
		public static Double ParseDouble(string value, Double defaultValue) {
			Double result;
			try {
				result = Double.Parse(value);
			} catch (Exception exception) {
				result = defaultValue;
			}

			return result;
		}
		
		public static Single ParseFloat(string value, Single defaultValue) {
			Single result;
			try {
				result = Single.Parse(value);
			} catch (Exception exception) {
				result = defaultValue;
			}

			return result;
		}
		
		public static Int32 ParseInt(string value, Int32 defaultValue) {
			Int32 result;
			try {
				result = Int32.Parse(value);
			} catch (Exception exception) {
				result = defaultValue;
			}

			return result;
		}
		
		public static Int64 ParseLong(string value, Int64 defaultValue) {
			Int64 result;
			try {
				result = Int64.Parse(value);
			} catch (Exception exception) {
				result = defaultValue;
			}

			return result;
		}
		
		/// <summary>
		/// A failed parse returns defaultValue, so callers cannot tell it from text that parses to
		/// the same value.
		/// </summary>
		public static MySqlDateTime ParseDateTime(string value, string format, MySqlDateTime defaultValue) {
			MySqlDateTime result;
			try {
				if (format != null && format.Length > 0) {
					result = MySqlDateTime.ParseExact(value, format);
				} else {
					result = MySqlDateTime.Parse(value);
				}
			} catch (Exception exception) {
				result = defaultValue;
			}

			return result;
		}
		
		/// <summary>
		/// Fallback for the date codes; as a public non-readonly static, replacing it changes every
		/// later fallback.
		/// </summary>
		public static MySqlDateTime DefaultDateTime = new MySqlDateTime(1970, 1, 1, 0, 0, 0);
	}
}
