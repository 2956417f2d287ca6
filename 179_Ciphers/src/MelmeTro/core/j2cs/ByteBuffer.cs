/*
 * Wraps a StringBuilder as a mutable text buffer. Every editing method changes the same instance
 * and returns it, so calls can be chained. Text can come from strings, chars or bytes. A single
 * byte maps straight to a char, while a byte array is decoded through Converter's default
 * encoding. GetBytes hands the whole current text to Converter.GetUtf8Bytes. Range methods take a
 * start and an exclusive end index and turn them into StringBuilder's start-plus-count form.
 */
using System;
using System.Text;

namespace MelmeTro.core.j2cs
{
	public class ByteBuffer
	{

		/// <summary>
		/// Holds the only copy of the content, and every member reads or writes it.
		/// </summary>
		private StringBuilder sb;

		public int Length
		{
			get { return sb.Length; }
			// Setting a shorter length truncates the text. Setting a longer one pads it with '\0'
			// characters.
			set { sb.Length = value; }
		}

		public char this[int index]
		{
			get { return sb[index]; }
		}

		public ByteBuffer(Byte[] buf) : this()
		{
			this.Append(buf);
		}

		public ByteBuffer(string str) : this()
		{
			Append(str);
		}

		public ByteBuffer()
		{
			this.sb = new StringBuilder();
		}

		public ByteBuffer(int size)
		{
			this.sb = new StringBuilder(size);
		}

		public void SetLength(int length)
		{
			this.Length = length;
		}

		public virtual ByteBuffer Append(byte b)
		{
			// Each byte 0–255 becomes the char with the same code point, with no decoding, so 0xE9
			// becomes U+00E9.
			sb.Append ((char)b);
			return this;
		}

		public virtual ByteBuffer Append(object obj)
		{
			return (ByteBuffer) this.Append(obj.ToString());
		}

		public virtual ByteBuffer Append(ByteBuffer obj)
		{
			return this.Append(obj.ToString()) as ByteBuffer;
		}

		public virtual ByteBuffer Append(byte[] bytes)
		{
			return (ByteBuffer) this.Append(bytes, 0, bytes.Length);
		}

		public virtual ByteBuffer Append(byte[] bytes, int offset, int length)
		{
			// Unlike Append(byte), the number of chars added depends on what Converter's default
			// encoding produces for these bytes.
			sb.Append (Converter.GetDefaultEncoding().GetString(bytes, offset, length));
			return this;
		}

		public virtual ByteBuffer Append(String s, int startIndex, int endIndex)
		{
			// The end index is exclusive, so Append("abcdef", 1, 4) adds "bcd".
			sb.Append(s, startIndex, endIndex - startIndex);
			return this;
		}

		public virtual ByteBuffer Append(String s)
		{
			sb.Append(s);
			return this;
		}

		public virtual ByteBuffer Append(char c)
		{
			sb.Append(c);
			return this;
		}

		public virtual ByteBuffer Insert(int index, String s)
		{
			sb.Insert(index, s);
			return this;
		}

		public virtual ByteBuffer Insert(int index, char c)
		{
			sb.Insert(index, c);
			return this;
		}

		public virtual ByteBuffer Delete(int lidx, int ridx)
		{
			// The range is start-inclusive and end-exclusive, so Delete(2, 5) on "abcdefg" removes
			// "cde" and leaves "abfg".
			sb.Remove(lidx, ridx - lidx);
			return this;
		}

		public virtual ByteBuffer Append(char[] chars, int offset, int length)
		{
			sb.Append(chars, offset, length);
			return this;
		}

		public char CharAt(int index)
		{
			return this [index];
		}

		public void SetCharAt(int index, char c)
		{
			sb[index] = c;
		}

		public virtual byte[] GetBytes()
		{
			// The bytes are produced from the current text on each call, not kept from any byte
			// input.
			return Converter.GetUtf8Bytes (ToString ()) as byte[];
		}

		public override string ToString()
		{
			return sb.ToString() as string;
		}

		public ByteBuffer Reverse()
		{
			string str = sb.ToString ();
			char[] charArray = str.ToCharArray ();
			System.Array.Reverse (charArray);
			// Builds a new buffer and leaves this one unchanged.
			return (ByteBuffer) new ByteBuffer (new string (charArray));
		}

		public string Substring(int start, int length)
		{
			// Here the second argument is a count, not an end index as in Delete and Replace.
			return sb.ToString(start, length) as string;
		}

		public int IndexOf(String str)
		{
			return sb.ToString().IndexOf(str);
		}

		public int LastIndexOf(String str)
		{
			return sb.ToString().LastIndexOf(str);
		}

		public int IndexOf(String str, int fromIndex)
		{
			return sb.ToString().IndexOf(str, fromIndex);
		}

		public ByteBuffer Replace(int start, int end, String str)
		{
			// Acts only when 0 <= start < end <= Length. Replace(1, 3, "XY") on "abcd" gives
			// "aXYd". Any other range, including start == end, returns the buffer unchanged
			// without an exception.
			if (start >= 0 && start <= (int) sb.Length
				&& start < end && end <= (int) sb.Length) {
				sb.Remove (start, end - start);
				sb.Insert (start, str);
				return this;
			}

			return this;
		}
	}
}
