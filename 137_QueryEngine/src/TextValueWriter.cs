/*
 * Copies column values into caller-supplied native buffers and converts values to text or bytes
 * for that purpose. CopyToBuffer truncates the source to fit and adds a terminator sized by the
 * target type code and encoding. When it cannot copy, it stores a diagnostic in the error field,
 * which GetError returns, and gives back the NullLength sentinel. The static helpers format dates,
 * encode strings with a code page and map boolean values to numeric targets, and CharBuffer is a
 * growable char array.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Windows.Forms;
using EvdeFen.Raldebex;

namespace QueryEngine
{
	internal sealed class TextValueWriter
	{
		private Encoding sourceEncoding;

		private Encoding targetEncoding;

		private IFormatProvider formatProvider;

		private DiagnosticResult error;

		private StringBuilder builder;

		private TextValueWriter.CharBuffer charBuffer;

		private ulong offset;

		private ulong limit;

		/// <summary>
		/// Returns the number of data bytes written, not counting the terminator. Returns 0 when
		/// the buffer has no room beyond the terminator, and NullLength with a stored error when
		/// target is null, the type code is not handled or an exception is thrown.
		/// </summary>
		public unsafe int CopyToBuffer(byte* source, int sourceLength, int targetType, byte* target, long targetLength)
		{
			int result;
			if (target == null)
			{
				this.error = ErrorCatalog.p;
				result = TextValueWriter.NullLength;
			}
			else
			{
				try
				{
					if (targetType == -8)
					{
						// The terminator width follows the target encoding: 2 bytes for UTF-16, 4
						// for UTF-32 and 1 otherwise. For example, with targetLength 10, UTF-16
						// and 20 source bytes, 8 bytes are copied and a 2-byte zero is written at
						// offset 8.
						int terminatorSize = 1;
						if (Encoding.Unicode.Equals(this.targetEncoding))
						{
							terminatorSize = 2;
						}
						else if (Encoding.UTF32.Equals(this.targetEncoding))
						{
							terminatorSize = 4;
						}
						else if (Encoding.UTF8.Equals(this.targetEncoding))
						{
							terminatorSize = 1;
						}
						if (targetLength <= (long)terminatorSize)
						{
							result = 0;
						}
						else
						{
							int available = (int)targetLength - terminatorSize;
							int count = sourceLength;
							if (count >= available)
							{
								count = available;
							}
							MemoryCopy.M(target, source, count);
							if (terminatorSize == 2)
							{
								*(short*)(target + count) = 0;
							}
							else if (terminatorSize == 4)
							{
								*(int*)(target + count) = 0;
							}
							else
							{
								target[count] = 0;
							}
							result = count;
						}
					}
					else if (targetType == -2)
					{
						// Copies min(sourceLength, targetLength) bytes and writes no terminator.
						int count = sourceLength;
						if ((long)count >= targetLength)
						{
							count = (int)targetLength;
						}
						MemoryCopy.M(target, source, count);
						result = count;
					}
					else if (targetType == 1)
					{
						// Reserves one byte for a single zero terminator. With targetLength 5 and
						// 9 source bytes, 4 bytes are copied and target[4] is set to 0.
						if (targetLength <= 1L)
						{
							result = 0;
						}
						else
						{
							int available = (int)targetLength - 1;
							int count = sourceLength;
							if (count >= available)
							{
								count = available;
							}
							MemoryCopy.M(target, source, count);
							target[count] = 0;
							result = count;
						}
					}
					else
					{
						this.error = ErrorCatalog.q;
						result = TextValueWriter.NullLength;
					}
				}
				catch (Exception ex)
				{
					this.error = ErrorCatalog.k.M(ex.Message);
					result = TextValueWriter.NullLength;
				}
			}
			return result;
		}

		public DiagnosticResult GetError()
		{
			return this.error;
		}

		/// <summary>
		/// The constructor starts with an empty 1024-char buffer, no StringBuilder and offset and
		/// limit set to 0.
		/// </summary>
		public TextValueWriter(Encoding sourceEncoding, Encoding targetEncoding, int sourceType, int targetType, IFormatProvider formatProvider)
		{
			this.sourceEncoding = sourceEncoding;
			this.targetEncoding = targetEncoding;
			this.formatProvider = formatProvider;
			this.builder = null;
			this.charBuffer = new TextValueWriter.CharBuffer(1024);
			this.offset = 0uL;
			this.limit = 0uL;
		}

		public void SetBuilder(StringBuilder value)
		{
			this.builder = value;
		}

		public void SetOffset(ulong value)
		{
			this.offset = value;
		}

		public void SetLimit(ulong value)
		{
			this.limit = value;
		}

		/// <summary>
		/// Copies at most targetLength bytes and puts any excess into a new remainder array. With
		/// 10 source bytes and targetLength 4, it copies 4 bytes and remainder holds the other 6.
		/// With targetLength 0 or less, nothing is copied and remainder stays null.
		/// </summary>
		private unsafe int SplitCopy(byte* source, int sourceLength, byte* target, int targetLength, out byte[] remainder)
		{
			remainder = null;
			int copied = 0;
			if (targetLength > 0)
			{
				int rest = sourceLength - targetLength;
				if (rest > 0)
				{
					copied = targetLength;
					MemoryCopy.M(target, source, targetLength);
					remainder = new byte[rest];
					fixed (byte* ptr = remainder)
					{
						MemoryCopy.M(ptr, source + targetLength, rest);
					}
				}
				else
				{
					copied = sourceLength;
					MemoryCopy.M(target, source, sourceLength);
				}
			}
			return copied;
		}

		/// <summary>
		/// Strings are returned unchanged, and a TimeValueBox is unwrapped first. DateTime text
		/// depends on sqlType: 5 gives the date only, 17 the time only, and anything else both.
		/// Milliseconds are added only when nonzero, and FFF drops trailing zeros, so 120 ms prints
		/// as ".12". Any formatting exception yields false with null text.
		/// </summary>
		private static bool TryFormat(object value, int sqlType, IFormatProvider provider, out string text)
		{
			bool result;
			if (value is string)
			{
				text = (string)value;
				result = true;
			}
			else
			{
				if (value is TimeValueBox)
				{
					value = ((TimeValueBox)value).JE();
				}
				try
				{
					if (value is DateTime)
					{
						DateTime dateTime = (DateTime)value;
						if (sqlType == 5)
						{
							text = dateTime.ToString("yyyy-MM-dd", provider);
						}
						else if (sqlType == 17)
						{
							if (dateTime.Millisecond > 0)
							{
								text = dateTime.ToString("HH:mm:ss.FFF", provider);
							}
							else
							{
								text = dateTime.ToString("HH:mm:ss", provider);
							}
						}
						else if (dateTime.Millisecond > 0)
						{
							text = dateTime.ToString("yyyy-MM-dd HH:mm:ss.FFF", provider);
						}
						else
						{
							text = dateTime.ToString("yyyy-MM-dd HH:mm:ss", provider);
						}
					}
					else
					{
						text = Convert.ToString(value, provider);
					}
					result = true;
				}
				catch
				{
					text = null;
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// A byte[] value is returned as the same array. DateTime and TimeSpan values are first
		/// turned into text through TryFormat, and strings are encoded with the encoding
		/// MemoryCopy.T gives for codePage. Any other type, or an exception, yields false with null
		/// bytes.
		/// </summary>
		private static bool TryGetBytes(object value, int sqlType, IFormatProvider provider, int codePage, out byte[] bytes)
		{
			bool result;
			if (value is byte[])
			{
				bytes = (byte[])value;
				result = true;
			}
			else
			{
				try
				{
					if (value is DateTime || value is TimeSpan)
					{
						string text;
						if (TextValueWriter.TryFormat(value, sqlType, provider, out text))
						{
							value = text;
						}
					}
					if (value is string)
					{
						Encoding encoding = MemoryCopy.T(codePage);
						bytes = encoding.GetBytes(value as string);
						result = true;
					}
					else
					{
						bytes = null;
						result = false;
					}
				}
				catch
				{
					bytes = null;
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// When mm() of the column is 3, a boolean value is mapped to 1 or 0 of the requested
		/// width; for example, true with targetType 10 gives (short)1. A null first read returns
		/// null. Non-boolean values and unlisted target types fall through to a second
		/// GetMappedValue call with the requested target type.
		/// </summary>
		private static object GetConvertedValue(DataReader reader, int ordinal, int targetType, IColumnInfo column)
		{
			if (3 == column.mm())
			{
				object value = reader.GetMappedValue(ordinal, 3);
				if (value == null)
				{
					return null;
				}
				if (value is bool)
				{
					bool flag = (bool)value;
					switch (targetType)
					{
					case 3:
						return flag;
					case 2:
						return flag ? (byte)1 : (byte)0;
					case 10:
						return flag ? (short)1 : (short)0;
					case 11:
						return flag ? 1 : 0;
					case 12:
						return flag ? 1L : 0L;
					case 15:
						return flag ? 1f : 0f;
					case 7:
					case 8:
					case 21:
						return flag ? 1d : 0d;
					}
				}
			}
			return reader.GetMappedValue(ordinal, targetType);
		}

		/// <summary>
		/// Sentinel length returned by CopyToBuffer on failure; a caller must check for it before
		/// treating the result as a byte count.
		/// </summary>
		public static readonly int NullLength = -10000;

		/// <summary>
		/// length counts the chars in use and capacity is the size of Chars. Reset clears only
		/// length and keeps the allocated array.
		/// </summary>
		private sealed class CharBuffer
		{
			public CharBuffer(int initialCapacity)
			{
				this.length = 0;
				this.capacity = initialCapacity;
				this.Chars = new char[initialCapacity];
			}

			public void Reset()
			{
				this.length = 0;
			}

			/// <summary>
			/// Doubles the capacity and copies the old content: capacity * 2 is the byte size of
			/// the old array, so 1024 chars means 2048 bytes copied into a 2048-char array. length
			/// is left unchanged.
			/// </summary>
			public unsafe void Grow()
			{
				char[] oldChars = this.Chars;
				int newCapacity = this.capacity * 2;
				this.Chars = new char[newCapacity];
				fixed (char* source = oldChars)
				{
					fixed (char* target = this.Chars)
					{
						MemoryCopy.M((byte*)target, (byte*)source, this.capacity * 2);
					}
				}
				this.capacity = newCapacity;
			}

			public char[] Chars;

			public int capacity;

			public int length;
		}
	}
}
