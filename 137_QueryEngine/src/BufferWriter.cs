/*
 * Holds one growable ByteBuffer and exposes set, append, slice, pad and compare operations over
 * it, so every method here works on the same content. The int-returning mutators always return 0,
 * so callers cannot detect failure from them. Reads copy bytes out, except GetRawBytes, which
 * returns the backing array itself.
 */
namespace QueryEngine
{
	using System;
	using System.Text;

	internal sealed class BufferWriter 
	{
		private ByteBuffer content;

		public BufferWriter()
		{
			content = new ByteBuffer();
		}

		public int AppendBytes(byte[] source) 
		{
			int e;

			if (source != null)
			{
				content.AppendBytes(source);
			}

			e = 0;
			return e;
		}

		/// <summary>
		/// A count of zero or less skips the append. Because AppendRange takes an exclusive end
		/// index, passing start 0 and end count copies exactly count bytes.
		/// </summary>
		public int AppendBytesLimited(byte[] source, int count)
		{
			int D;

			if (count > 0)
			{
				content.AppendRange(source, 0, count);
			}

			D = 0;
			return D;
		}

		public int SetBytes(byte[] source) 
		{
			int l;

			// A null source clears the content instead of throwing.
			if (source == null)
			{
				l = Clear();
			} 
			else 
			{
				content.SetAll(source);
				l = 0;
			}

			return l;
		}

		public int WriteBytes(byte[] source, int s) 
		{
			int l = WriteRange(source, 0, (s));
			return l;
		}

		public int WriteRange(byte[] source, int offset, int count)
		{
			int D;

			// A null source clears the content. A negative count leaves the content unchanged but
			// still returns 0.
			if (source == null) 
			{
				D = Clear();
			} 
			else 
			{ 
				if (count >= 0) 
				{
					content.SetContent(source, offset, count);
				}
				D = 0;
			}

			return D; 
		}

		public int AppendChar(char value)
		{
			content.AppendByte((byte)value);
			int iOK = 0;
			return iOK;
		}

		public int AppendOneByte(byte value)
		{
			content.AppendByte(value);
			int iOK = 0;
			return iOK;
		}

		public int SetSlice(int start, int end)
		{
			// The slice [start, end) is copied out first, and then it replaces the whole content.
			content.SetAll(content.Slice(start, end));
			int iOK = 0;
			return iOK;
		}

		public bool EqualsString(string text)
		{
			bool b;

			// A null text compares as the empty string.
			if (text == null)
			{
				text = "";
			}

			b = this.GetString().Equals(text);
			return b;
		}

		
		/**
	  	 * Returns the buffer content as a string.
	  	 */
		public string GetString()
		{
			string arrResponse = ByteStringHelper.Ag(content.ToArray());
			return arrResponse;
		}
		
		/**
	  	 * Returns a copy of the buffer content.
	  	 */
		public byte[] GetBytes()
		{
			byte[] arrResponse = content.ToArray();
			return arrResponse;
		}

		public byte[] GetRawBytes()
		{
			// The returned array may be longer than Length(), and bytes past Length() are
			// leftovers from earlier content.
			byte[] arrays = content.GetRawBuffer();
			return arrays;
		}

		public int Clear()
		{
			content.Clear();
			int iOK = 0;
			return iOK;
		}

		public int Length()
		{
			int alength = content.Length();
			return alength;
		}

		public byte[] GetBytesFrom(int start)
		{
			byte [] bResult;

			// Returns null, not an empty array, when start is out of range, and start equal to
			// Length() also counts as out of range.
			if (start < 0 || start >= this.Length())
			{
				bResult = null;
			}
			else
			{
				bResult = content.SliceFrom(start);
			}

			return bResult;
		}

		public char CharAt(int index)
		{
			char cResult;

			// An index at or past the end yields '\0'.
			if (index < content.Length())
			{
				cResult = (char)content.ByteAt(index);
			}
			else
			{
				cResult = (char)0;
			}

			return cResult;
		}

		/// <summary>
		/// Pads with spaces or truncates to size. For example, "ab" padded to 4 becomes "ab  ", and
		/// "abcdef" padded to 4 becomes "abcd".
		/// </summary>
		public int PadTo(int size)
		{
			if (content.Length() == size) 
			{
				return 0;
			} 
			else if (content.Length() > size) 
				{
					return this.SetSlice(0, size);
				} 
				else 
				{
					for (int i = content.Length(); i < size; i++) 
					{
						this.AppendChar(' ');
					}
					return 0;
				}
		}

		/// <summary>
		/// Unlike PadTo, this grows the content with zero bytes rather than spaces.
		/// </summary>
		public void SetLength(int size)
		{
			if (content.Length() == size) return;
			if (content.Length() > size) 
			{
				content.RemoveFrom(size);
			} 
			else 
			{
				content.AppendBytes(new byte[size - content.Length()]);
			}
		}

		public int Truncate(int start)
		{
			// A start beyond the end is clamped, so the remaining content becomes empty.
			if (start > content.Length())
			{
				start = content.Length();
			}
			content.SetAll(content.SliceFrom(start));
			return 0;
		}

		/// <summary>
		/// When given a string, this compares the decoded text; any other argument falls back to
		/// reference equality, matching the reference-based GetHashCode below.
		/// </summary>
		public override bool Equals(Object a) 
		{
			bool bResult;
			if (a is string)
			{
				bResult = this.EqualsString((string) a);
			}
			else
			{
				bResult = base.Equals(a);
			}
			return bResult;
		}

		public override int GetHashCode() 
		{
			int iResult = base.GetHashCode();
			return iResult;
		}
	}
}
