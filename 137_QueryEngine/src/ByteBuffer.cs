/*
 * Keeps a byte array whose first length bytes are the content, with set, append, remove, replace
 * and search operations over that range. The array can be larger than length: EnsureCapacity grows
 * it by a quarter over the required size, and Clear shrinks it back to initialCapacity. charset is
 * used only by the string conversion methods. Static search and compare helpers work on plain
 * arrays, and the instance search methods call them over buffer[0..length).
 */
namespace QueryEngine
{
	using System;

	internal sealed class ByteBuffer
	{
		/// <summary>
		/// Backing storage; only indices below length hold content.
		/// </summary>
		private byte [] buffer;

		private int length;

		/// <summary>
		/// The size that Clear restores buffer to; SetCapacity changes it.
		/// </summary>
		private int initialCapacity;

		internal ByteBuffer() : this(256)
		{

		}

		internal ByteBuffer(byte[] source) : this(source, 0, source.Length)
		{

		}

		internal ByteBuffer(byte[] source, int offset, int count) : this(256)
		{
			this.SetContent(source, offset, count);
		}
		
		internal ByteBuffer(int capacity)
		{
			buffer = new byte[capacity];
			initialCapacity = capacity;
		}

		/// <summary>
		/// Used by SetString, AppendString and GetEncodedString; SetEncoding replaces it.
		/// </summary>
		private string charset = ByteStringHelper.A().WebName;

		private bool collectAfterGrow = false;

		public ByteBuffer SetEncoding(string encodingName)
		{
			charset = encodingName;
			ByteBuffer result = this;
			return result;
		}

		public void Clear()
		{
			length = 0;
			// Reallocates only when the array size differs from initialCapacity, so an unchanged
			// array is reused.
			if (buffer.Length != initialCapacity)
			{
				buffer = new byte[initialCapacity];
			}
		}

		public void Rewind()
		{
			// Unlike Clear, this keeps the current array at whatever size it has grown to.
			length = 0;
		}

		public void SetCapacity(int capacity)
		{
			initialCapacity = capacity;
			this.Clear();
		}

		public ByteBuffer SetContent(byte[] source, int offset, int count)
		{
			ByteBuffer result;
			// The comparison is strict, so a count equal to the array size takes the else branch
			// and replaces buffer.
			if (buffer.Length > count)
			{
				ArrayCopy.r(source, offset, buffer, 0, count);

			}
			else
			{
				buffer = ByteStringHelper.p(source, offset, count);
			}
			length = count;
			result = this;
			return result;
		}

		public ByteBuffer SetBytes(byte[] source, int count)
		{
			ByteBuffer result = this.SetContent(source, 0, count);
			return result;
		}

		public ByteBuffer SetAll(byte[] source)
		{
			ByteBuffer result = SetBytes(source, source.Length);
			return result;
		}

		public ByteBuffer SetString(string text)
		{
			ByteBuffer result = SetAll(ByteStringHelper.CB(text, charset));
			return result;
		}

		public ByteBuffer SetOrAppend(byte[] source)
		{
			ByteBuffer result = length == 0 ? SetAll(source) : AppendBytes(source);
			return result;
		}

		/// <summary>
		/// end is an exclusive end index whether the buffer is empty or appended to.
		/// </summary>
		public ByteBuffer SetOrAppendRange(byte[] source, int start, int end)
		{
			ByteBuffer result;
			// AppendRange also treats end as exclusive, so both branches take end - start bytes;
			// start 2 with end 5 gives 3 bytes.
			if (length == 0)
			{
				result = this.SetContent(source, start, end - start);
			}
			else
			{
				result = AppendRange(source, start, end);
			}
			return result;
		}

		public ByteBuffer AppendString(string text)
		{
			ByteBuffer result = AppendBytes(ByteStringHelper.CB(text, charset));
			return result;
		}

		public ByteBuffer AppendBytes(byte[] source)
		{
			ByteBuffer result = AppendRange(source, 0, source.Length);
			return result;
		}

		public ByteBuffer AppendRange(byte[] source, int start, int end)
		{
			int count;
			ByteBuffer result;
			// A null source leaves the buffer unchanged.
			if (source != null)
			{
				count = end - start; 
				this.EnsureCapacity(count);
				ArrayCopy.r(source, start, buffer, length, count);
				length += count;
			}
			result = this;
			return result;
		}

		public ByteBuffer AppendInt(int nLength)
		{
			ByteBuffer aMoreDataStream = AppendBytes(ByteStringHelper.O(nLength));
			return aMoreDataStream;
		}

		public ByteBuffer AppendByte(byte value)
		{
			this.EnsureCapacity(1);
			byte[] target = buffer;
			ByteBuffer result;
			result = this;
			int position;
			// Writes at the old length and then increments it.
			target[position = length++] = value;
			return result;
		}

		public ByteBuffer RemoveRange(int start, int end)
		{
			ByteBuffer result;
			// Empty, reversed or out-of-range spans are ignored. Otherwise the tail beyond end is
			// shifted left over the removed span.
			if (0 <= start && start < end && end <= length)
			{
				ArrayCopy.r(buffer, end, buffer, start, length - end);
				length -= (end - start);
			}
			result = this;
			return result;
		}

		public ByteBuffer RemoveFrom(int start)
		{
			ByteBuffer result = RemoveRange(start, length);
			return result;
		}

		public ByteBuffer ReplaceAllFrom(byte[] search, byte[] replacement, int start)
		{
			int found, oldEnd, newEnd, delta;
			ByteBuffer result;
			while (start >= 0 && start < length) 
			{
				found = IndexOfFrom(search, start);
				if (found == -1)
					break;
				// Example: length 10, search "ab" found at 3, replacement "xyz" gives oldEnd 5,
				// newEnd 6, delta 1. Bytes 5..9 move to 6..10, "xyz" is written at 3, and length
				// becomes 11. A negative delta makes EnsureCapacity a no-op.
				oldEnd = found + search.Length;
				newEnd = found + replacement.Length;
				delta = newEnd - oldEnd;
				this.EnsureCapacity(delta);
				// The tail must move before the replacement is written, or a longer replacement
				// would overwrite bytes not yet shifted.
				ArrayCopy.r(buffer, oldEnd, buffer, newEnd, length - oldEnd);
				ArrayCopy.r(replacement, 0, buffer, found, replacement.Length);
				// Scanning resumes after the inserted bytes, so a replacement that contains search
				// is not matched again. An empty search makes IndexOfFrom return -1, which ends
				// the loop.
				start = found + replacement.Length;
				length += delta;
			}

			result = this;
			return result;
		}

		public ByteBuffer ReplaceAll(byte[] search, byte[] replacement)
		{
			ByteBuffer result = ReplaceAllFrom(search, replacement, 0);
			return result;
		}

		private void EnsureCapacity(int extra)
		{
			int required = length + extra;
			byte[] grown;
			if (buffer.Length < required)
			{
				// Example: length 250 plus extra 10 gives required 260, so the new array holds 325
				// bytes.
				grown = new byte[required + (required / 4)];
				ArrayCopy.r(buffer, 0, grown, 0, length);
				buffer = grown;
				if (collectAfterGrow) 
				{
					System.GC.Collect(); //It allows eat less memory
				}
			}
		}

		/**
		 * Returns true if b1 begins with the bytes of b2
		 */
		public static bool StartsWithBytes(byte[] b1, byte[] b2)
		{
			int i;
			bool l;
			if (b1.Length < b2.Length)
			{
				l = false;
			}
			else
			{
				l = true;
				for (i = 0; i < b2.Length; i++) 
				{
					if (b1[i] != b2[i])
					{
						l = false;
						break;
					}
				}
			}
			return l;
		}

		/**
		 * Returns true if b1 ends with the bytes of b2
		 */
		public static bool EndsWithBytes(byte[] b1, byte[] b2) 
		{
			int i;
			bool l;

			if (b1.Length < b2.Length)
			{
				l = false;
			}
			else
			{
				l = true;
				for (i = 1; i <= b2.Length; i++)
				{
					if (b1[b1.Length - i] != b2[b2.Length - i])
					{
						l = false;
						break;
					}
				}
			}
			return l;
		}

		/**
		 * Returns the index within this string of the first occurrence of the specified substring.
		 */
		public static int IndexOfRange(byte[] source, byte[] search, int start, int end)
		{
			// limit is one past the last position where search still fits. For example, end 10
			// with a 3-byte search gives limit 8, so positions 0..7 are tried.
			int limit = end - search.Length + 1;
			byte first;
			int i, j, k;

			if ((search.Length == 0) || (limit < 0))
			{
				k = -1;
			}
			else 
			{
				k = -1;
				first = search[0];
				for (i = start; i < limit; i++) 
				{
					if (source[i] == first) 
					{
						// The empty body only advances j while bytes match; j reaching
						// search.Length means a full match.
						for (j = 1; (j < search.Length) && (source[i + j] == search[j]); j++)
						{
						}
						if (j == search.Length) {
							k = i;
							break;
						}
					}
				}
			}
			return k;
		}

		public static int IndexOfBytes(byte[] source, byte[] search)
		{
			int r = IndexOfRange(source, search, 0, (source.Length));
			return r;
		}

		public int IndexOfFrom(byte[] search, int start)
		{
			int r = IndexOfRange(buffer, search, start, length);
			return r;
		}

		public int IndexOfInContent(byte[] search)
		{
			int r = IndexOfRange(buffer, search, 0, length);
			return r;
		}

		public static int LastIndexOfRange(byte[] source, byte[] search, int start, int stop) {
			// Moves start back so that a match beginning there fits before it. stop is an
			// exclusive lower bound, and LastIndexOfBytes passes -1 so that index 0 is checked.
			start -= (search.Length - 1);
			byte first;
			int i, j, k;
			if (start < 0) 
			{
				k = -1;
			} 
			else 
			{
				k = -1;
				first = search[0];
				for (i = start; i > stop; i--) 
				{
					if (source[i] == first) 
					{
						for (j = 1; (j < search.Length) && (source[i + j] == search[j]); j++)
						{
						}
						if (j == search.Length) 
						{
							k = i;
							break;
						}
					}
				}
			}
			return k;
		}

		public static int LastIndexOfBytes(byte[] source, byte[] search)
		{
			int r = LastIndexOfRange(source, search, source.Length - 1, -1);
			return r;
		}

		public byte ByteAt(int index)
		{
			// Indexes the backing array directly, so only the array bounds are checked, not
			// length.
			byte value = buffer[index];
			return value;
		}

		public byte[] ToArray()
		{
			// Returns a copy of exactly length bytes.
			byte[] arr = new byte[length];
			ArrayCopy.r(buffer, 0, arr, 0, length);
			byte[] by = arr;
			return by;
		}

		public byte[] Slice(int s, int e)
		{
			byte[] arr = new byte[e - s];
			ArrayCopy.r(buffer, s, arr, 0, e - s);
			byte[] by = arr;
			return by;
		}

		public byte[] SliceFrom(int s)
		{
			byte[] by = this.Slice(s, length);
			return by;
		}

		public int Length()
		{
			int r = length;
			return r;
		}

		public byte[] GetRawBuffer()
		{
			byte[] by = buffer;
			return by;
		}

		public static bool ContentEquals(byte[] first, byte[] second)
		{
			int i;
			bool l;
			// Returns false if either array is null, including when both are null.
			if (first == null || second == null || first.Length != second.Length)
			{
				l = false;
			}
			else
			{
				l = true;
				for (i = 0; i < first.Length; i++) 
				{
					if (first[i] != second[i]) 
					{
						l = false;
						break;
					}
				}
			}
			return l;
		}

		public static bool RangeEquals(byte[] first, int firstOffset, byte[] second, int secondOffset, int count) 
		{
			int i;
			bool equal;

			if (first == null || second == null) 
			{
				equal = false;
			} 
			else 
			{
				// Negative offsets are treated as 0 before the length check.
				if (firstOffset < 0) 
				{
					firstOffset = 0;
				}
				if (secondOffset < 0)
				{
					secondOffset = 0;
				}
				if (first.Length - firstOffset < count || second.Length - secondOffset < count) 
				{
					equal = false;
				} 
				else 
				{
					equal = true;
					for (i = 0; i < count; i++) {
						if (first[firstOffset + i] != second[secondOffset + i]) {
							equal = false;
							break;
						}
					}
				}
			}
			return equal;
		}

		public string GetString()
		{
			// Converts without charset, unlike GetEncodedString below.
			string l = ByteStringHelper.C(buffer, 0, length);
			return l;
		}

		public string GetEncodedString()
		{
			string l = ByteStringHelper.V(buffer, 0, length, charset);
			return l;
		}
	}
}
