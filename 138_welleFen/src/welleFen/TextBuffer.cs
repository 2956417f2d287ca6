/*
 * A mutable character buffer over StringBuilder whose Append and Insert calls can be chained. Byte
 * arrays are decoded with the system default encoding on the way in, and GetBytes encodes with
 * that same encoding on the way out.
 */
using System;
using System.Windows.Forms;

namespace welleFen
{
	internal class TextBuffer
	{
		private System.Text.StringBuilder builder;

		public int Length
		{
			get
			{
				int b = builder.Length;
				return b;
			}
			set
			{
				builder.Length = value;
			}
		}

		public char this[int b]
		{
			get
			{
				char c = builder[b];
				return c;
			}
		}

		internal TextBuffer(string b) : this()
		{
			Append(b);
		}

		internal TextBuffer() : base()
		{
			builder = new System.Text.StringBuilder();
		}

		internal TextBuffer(int b) : base()
		{
			builder = new System.Text.StringBuilder(b);
		}

		internal void Resize(int b)
		{
			// Shrinking drops trailing characters, and growing pads with null characters.
			Length = b;
		}

		/// <summary>
		/// Appends the number's decimal text, not a character, so appending the byte 65 adds "65".
		/// </summary>
		public virtual TextBuffer Append(byte b)
		{
			builder.Append(b);
			TextBuffer c = this;
			return c;
		}

		public virtual TextBuffer Append(object b)
		{
			// A null b throws NullReferenceException from the ToString call.
			TextBuffer c = Append(b.ToString());
			return c;
		}

		public virtual TextBuffer Append(TextBuffer b)
		{
			TextBuffer c = Append(b.ToString());
			return c;
		}

		public virtual TextBuffer Append(byte[] b)
		{
			TextBuffer c = Append(b, 0, b.Length);
			return c;
		}

		public virtual TextBuffer Append(byte[] b, int c, int e)
		{
			builder.Append(TextUtil.DefaultEncoding().GetChars(b, c, e));
			TextBuffer f = this;
			return f;
		}

		public virtual TextBuffer Append(string b)
		{
			builder.Append(b);
			TextBuffer c = this;
			return c;
		}

		public virtual TextBuffer Append(char b)
		{
			builder.Append(b);
			TextBuffer c = this;
			return c;
		}

		public virtual TextBuffer Insert(int b, string c)
		{
			builder.Insert(b, c);
			TextBuffer e = this;
			return e;
		}

		public virtual TextBuffer RemoveRange(int b, int c)
		{
			// Takes a start and an exclusive end, not a length. RemoveRange(2, 5) on "abcdefg"
			// leaves "abfg".
			builder.Remove(b, c - b);
			TextBuffer e = this;
			return e;
		}

		public virtual TextBuffer Append(char[] b, int c, int e)
		{
			builder.Append(b, c, e);
			TextBuffer f = this;
			return f;
		}

		public char CharAt(int b)
		{
			char c = builder[b];
			return c;
		}

		public virtual byte[] GetBytes()
		{
			byte[] b = TextUtil.GetBytes(ToString());
			return b;
		}

		public override string ToString()
		{
			string b = builder.ToString();
			return b;
		}

		/// <summary>
		/// Returns a new buffer and leaves this one unchanged.
		/// </summary>
		public TextBuffer Reverse()
		{
			char[] b = builder.ToString().ToCharArray();
			System.Array.Reverse(b);
			TextBuffer c = new TextBuffer(new string(b));
			return c;
		}

		/// <summary>
		/// Here the second argument is a length, unlike in RemoveRange.
		/// </summary>
		public string Substring(int b, int c)
		{
			string e = builder.ToString(b, c);
			return e;
		}

		public int LastIndexOf(string b)
		{
			int c = builder.ToString().LastIndexOf(b);
			return c;
		}
	}
}
