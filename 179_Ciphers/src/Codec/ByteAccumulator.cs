/*
 * A growable byte buffer that keeps its bytes in entry.Data and counts the used prefix in length.
 * The append methods write through EnsureCapacity, which enlarges the array by a quarter over the
 * need, while AppendRange instead overwrites from index zero. The static helpers compare arrays
 * and search forward or backward for byte patterns, and the instance finders run them over the
 * used bytes only. ToArray, Extract and ToText copy or decode that prefix.
 */
using System;
using System.Text;

namespace Codec
{
	internal sealed class ByteAccumulator
	{
		/// <summary>
		/// Number of valid bytes at the start of entry.Data; the array itself may be longer.
		/// </summary>
		private int length;

		/// <summary>
		/// When true, EnsureCapacity calls CipherEncryptor2.CollectGarbage after each growth.
		/// </summary>
		private bool readOnly;

		private ResourceSelector.EntryData entry;

		internal sealed class KeyState
		{
			internal uint[] Words;
			internal uint[] Table;
		}

		internal ByteAccumulator()
		{
			entry = new ResourceSelector.EntryData();
			entry.Label = CertificateFilter.GetEncodingName<Encoding>(DataConverter.GetDefaultEncoding(), 327, 367) as string;
			readOnly = false;
			entry.Data = new byte[256];
			// With Count at -1, Reset keeps whatever array is present.
			entry.Count = -1;
		}

		internal void Reset()
		{
			length = 0;
			// The array is only reallocated when Count is set and differs from the current array
			// length.
			if (!((entry.Count != -1) ? (entry.Data.Length == entry.Count) : true))
			{
				entry.Data = new byte[entry.Count];
			}
		}

		/// <summary>
		/// Replaces the content rather than adding to it, so length becomes count. A source range
		/// at least as long as the current array is taken from DataConverter.ReadRange as the new
		/// buffer.
		/// </summary>
		internal ByteAccumulator AppendRange(byte[] source, int offset, int count)
		{
			if (entry.Data.Length <= count)
			{
				entry.Data = DataConverter.ReadRange(source, offset, count) as byte[];
			}
			else
			{
				Array.Copy(source, offset, entry.Data, 0, count);
			}
			length = count;
			return this;
		}

		internal ByteAccumulator Append(byte[] source, int count)
		{
			return AppendRange(source, 0, count);
		}

		internal ByteAccumulator AppendBuffer(byte[] source)
		{
			return Append(source, source.Length);
		}

		internal ByteAccumulator AppendString(string text)
		{
			return AppendBytes(DataConverter.EncodeString(text, entry.Label));
		}

		internal ByteAccumulator AppendBytes(byte[] source)
		{
			return PushRange(source, 0, source.Length);
		}

		/// <summary>
		/// Here end is exclusive, so start 2 and end 5 add three bytes after the existing ones. A
		/// null source changes nothing.
		/// </summary>
		internal ByteAccumulator PushRange(byte[] source, int start, int end)
		{
			if (source != null)
			{
				int count = end - start;
				EnsureCapacity(count);
				Array.Copy(source, start, entry.Data, length, count);
				length += count;
			}
			return this;
		}

		internal ByteAccumulator AppendInt(int value)
		{
			return AppendBytes(DataConverter.Int32ToBytes(value));
		}

		internal ByteAccumulator AppendByte(byte value)
		{
			EnsureCapacity(1);
			entry.Data[length++] = value;
			return this;
		}

		private void EnsureCapacity(int extra)
		{
			int required = length + extra;
			if (entry.Data.Length < required)
			{
				// Grows to the requirement plus a quarter: length 256 and extra 10 give 266 + 66 =
				// 332 bytes. Only the used prefix is copied over.
				byte[] array = new byte[required + required / 4];
				Array.Copy(entry.Data, 0, array, 0, length);
				entry.Data = array;
				if (readOnly)
				{
					CipherEncryptor2.CollectGarbage(94, '&');
				}
			}
		}

		internal static bool EndsWith(byte[] source, byte[] suffix)
		{
			if (source.Length < suffix.Length)
			{
				return false;
			}
			// Compares from the last byte backward, so an empty suffix matches any source.
			for (int i = 1; i <= suffix.Length; i++)
			{
				if (source[source.Length - i] != suffix[suffix.Length - i])
				{
					return false;
				}
			}
			return true;
		}

		internal static int FindSequence(byte[] source, byte[] pattern, int start, int end)
		{
			// The last start at which the whole pattern still fits before end: end 10 and a
			// three-byte pattern give limit 8, so position 7 is the last one tried.
			int limit = end - pattern.Length + 1;
			if (pattern.Length == 0)
			{
				return -1;
			}
			if (limit < 0)
			{
				return -1;
			}
			if (start >= limit)
			{
				return -1;
			}
			byte first = pattern[0];
			int position = start;
			while (true)
			{
				// The first byte is checked before the remaining pattern bytes are compared.
				if (source[position] == first)
				{
					int matched = 1;
					while (true)
					{
						if (matched < pattern.Length)
						{
							if (source[position + matched] != pattern[matched])
							{
								break;
							}
							matched++;
							continue;
						}
						if (matched == pattern.Length)
						{
							return position;
						}
						break;
					}
				}
				position++;
				if (position >= limit)
				{
					break;
				}
			}
			return -1;
		}

		internal int FindFrom(byte[] pattern, int start)
		{
			return FindSequence(entry.Data, pattern, start, length);
		}

		internal int FindFirst(byte[] pattern)
		{
			return FindSequence(entry.Data, pattern, 0, length);
		}

		internal static int FindLastRange(byte[] source, byte[] pattern, int from, int stop)
		{
			// The scan begins at the last position where the pattern still ends at or before from.
			// With a ten-byte source and a three-byte pattern, FindLast begins at 7.
			int start = from - pattern.Length + 1;
			if (start < 0)
			{
				return -1;
			}
			byte first = pattern[0];
			int position = start;
			while (true)
			{
				if (source[position] == first)
				{
					int matched = 1;
					while (true)
					{
						if (matched < pattern.Length)
						{
							if (source[position + matched] != pattern[matched])
							{
								break;
							}
							matched++;
							continue;
						}
						if (matched == pattern.Length)
						{
							return position;
						}
						break;
					}
				}
				// Moves backward while position stays above stop, so stop itself is never tested.
				// The -1 passed by FindLast lets index 0 be checked.
				if (--position > stop)
				{
					continue;
				}
				break;
			}
			return -1;
		}

		internal static int FindLast(byte[] source, byte[] pattern)
		{
			return FindLastRange(source, pattern, source.Length - 1, -1);
		}

		internal byte[] ToArray()
		{
			byte[] array = new byte[length];
			Array.Copy(entry.Data, 0, array, 0, length);
			return array;
		}

		internal byte[] Extract(int start, int end)
		{
			byte[] array = new byte[end - start];
			Array.Copy(entry.Data, start, array, 0, end - start);
			return array;
		}

		internal int GetLength()
		{
			int result = length;
			return result;
		}

		internal static bool ContentEquals(byte[] first, byte[] second)
		{
			// A null first array gives false, even when second is null too.
			if (first != null)
			{
				if (second == null)
				{
					return false;
				}
				if (first.Length != second.Length)
				{
					return false;
				}
				for (int i = 0; i < first.Length; i++)
				{
					if (first[i] != second[i])
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}

		internal static bool RegionMatches(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
		{
			if (first != null)
			{
				if (second == null)
				{
					return false;
				}
				// Negative offsets are clamped to zero, and a region shorter than count gives
				// false.
				if (firstOffset < 0)
				{
					firstOffset = 0;
				}
				if (secondOffset < 0)
				{
					secondOffset = 0;
				}
				if (first.Length - firstOffset < count)
				{
					return false;
				}
				if (second.Length - secondOffset < count)
				{
					return false;
				}
				for (int j = 0; j < count; j++)
				{
					if (first[firstOffset + j] != second[secondOffset + j])
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}

		public string ToText()
		{
			return DataConverter.DecodeUtf8String(entry.Data, 0, length) as string;
		}
	}
}
