/*
 * Splits a byte buffer into tokens by advancing a position through it. ReadValue returns the next
 * token, which is a {n} length-prefixed literal, a double-quoted string, a parenthesized group or
 * a space-delimited word, and consumes one trailing space. HasMore tells callers when to stop, and
 * a malformed token ends reading with an empty result. The quoting helpers handle backslash
 * escapes of quotes and backslashes.
 */
namespace ConnectionProperties
{
    internal sealed class TokenReader
    {
		internal TokenReader(byte[] data) : this(data, false)
		{
		}

		/// <summary>
		/// With stripParentheses, a leading "(" is skipped by starting at 1 and a trailing ")" is
		/// cut by shortening length, so "(a b)" reads as "a b".
		/// </summary>
		internal TokenReader(byte[] data, bool stripParentheses)
		{
			this.data = data;
			this.length = data.Length;
			bool flag = !stripParentheses;
			if (!flag)
			{
				bool flag2 = this.length > 0;
				if (flag2)
				{
					flag2 = (this.data[0] == 40);
					if (flag2)
					{
						this.position++;
					}
					flag2 = (this.data[this.length - 1] == 41);
					if (flag2)
					{
						this.length--;
					}
				}
            }
        }

		internal byte[] ReadValue()
		{
			byte[] a = this.ReadValue(true);
			return a;
		}

		internal byte[] ReadValue(bool strict)
		{
			bool flag = this.HasMore();
			byte[] result;
			if (!flag)
			{
				result = ConfigurableBase.EmptyBytes;
			}
			else
			{
				try
				{
					int num = this.position;
					byte b = this.data[this.position++];
					while (b == 32)
					{
						b = this.data[this.position++];
					}
					bool flag2 = (b == 123);
					byte[] array;
					if (flag2)
					{
						int num2 = this.IndexOf(125, this.position);
						// The digits between the braces give the literal's byte count, and the
						// data starts after "}" and a two-byte line break. For "{3}\r\nabc d" the
						// count is 3 and position becomes 8, so bytes 5 to 8, "abc", are returned.
						int num3 = ImapConnection.ParseIntOrZero(StringUtil.wM(this.data, num + 1, num2 - num - 1));
						this.position = num2 + 1 + "\r\n".Length + num3;
						int num4 = this.position;
						flag2 = (this.position >= this.length || this.data[this.position] != 32);
						if (!flag2)
						{
							this.position++;
						}
						array = this.Copy(num2 + 1 + "\r\n".Length, num4);
					}
					else
					{
						flag2 = (b == 34);
						if (flag2)
						{
							ByteBuffer buffer = new ByteBuffer();
							// ReadQuotedString stops on the closing quote; adding 2 steps over it
							// and the separating space.
							this.position = TokenReader.ReadQuotedString(this.data, this.position, buffer) + 2;
							array = buffer.ToArray();
						}
						else
						{
							flag2 = (b == 40);
							if (flag2)
							{
								// Nesting depth for parentheses. Quoted strings and literals
								// inside are skipped whole so their brackets don't change it, and
								// the returned bytes keep the outer parentheses.
								int num5 = 1;
								while (this.position < this.length)
								{
									byte b2 = this.data[this.position++];
									switch (b2)
									{
									case 34:
									{
										this.position = this.IndexOf(34, this.position);
										while (this.data[this.position - 1] == 92)
										{
											int num6 = 1;
											while (this.data[this.position - 1 - num6] == 92)
											{
												num6++;
											}
											// An even run of backslashes before a quote means they
											// escape each other and the quote closes the string.
											// An odd run means the quote is escaped, so the search
											// moves on.
											bool flag3 = num6 % 2 == 0;
											if (flag3)
											{
												break;
											}
											this.position = this.IndexOf(34, this.position + 1);
										}
										this.position++;
										break;
									}
									case 123:
									{
										int num7 = this.IndexOf(125, this.position);
										int num8 = ImapConnection.ParseIntOrZero(StringUtil.wM(this.data, this.position, num7 - this.position));
										this.position = num7 + 1 + "\r\n".Length + num8;
										break;
									}
									case 40:
										num5++;
										break;
									case 41:
										num5--;
										break;
									}
									if (num5 == 0)
									{
										break;
									}
								}
								int num9 = this.position;
								flag2 = (this.position >= this.length || this.data[this.position] != 32);
								if (!flag2)
								{
									this.position++;
								}
								array = this.Copy(num, num9);
							}
							else
							{
								this.position = this.IndexOf(32, this.position) + 1;
								// With no space left, IndexOf gives -1 and position 0. Setting
								// position to length + 1 makes the copy end at length, so "abc"
								// yields all three bytes.
								flag2 = (this.position == 0);
								if (flag2)
								{
									this.position = this.length + 1;
								}
								array = this.Copy(num, this.position - 1);
							}
						}
					}
					result = array;
				}
				catch (System.Exception)
				{
					// Any exception moves to the end, so HasMore becomes false and later reads
					// return empty.
					this.position = this.length;
					result = ConfigurableBase.EmptyBytes;
				}
			}
			return result;
		}

		/// <summary>
		/// Scans back from the buffer's end, not from position, and returns the bytes between the
		/// last quote and the nearest earlier quote not preceded by a backslash. It leaves position
		/// unchanged, and fewer than two quotes reach the catch and give empty.
		/// </summary>
		internal byte[] ReadQuotedValue()
		{
			bool flag = this.HasMore();
			byte[] result;
			if (!flag)
			{
				result = ConfigurableBase.EmptyBytes;
			}
			else
			{
				try
				{
					int num = this.LastIndexOf(34);
					int num2 = this.LastIndexOf(34, num - 1);
					while (num2 != 0 && this.data[num2 - 1] == 92)
					{
						num2 = this.LastIndexOf(34, num2 - 1);
					}
					result = this.Copy(num2 + 1, num);
				}
				catch (System.Exception)
				{
					result = ConfigurableBase.EmptyBytes;
				}
			}
			return result;
		}

		/// <summary>
		/// Copies bytes until the first unescaped quote and returns that quote's index, or
		/// source.Length if there is none. A backslash before a quote or backslash yields just that
		/// byte, and before any other byte both are kept, so a\"b gives a"b.
		/// </summary>
		internal static int ReadQuotedString(byte[] source, int offset, ByteBuffer output)
		{
			while (offset < source.Length)
			{
				byte b2 = source[offset];
				bool flag = b2 == 34;
				if (flag)
				{
					break;
				}
				flag = (b2 == 92 && offset < source.Length - 1);
				if (flag)
				{
					offset++;
					byte b3 = source[offset];
					flag = (b3 != 34 && b3 != 92);
					if (!flag)
					{
						b2 = b3;
					}
					else
					{
						output.AppendByte(b2);
						b2 = b3;
					}
				}
				output.AppendByte(b2);
				offset++;
			}
			int result = offset;
			return result;
		}

		/// <summary>
		/// Wraps value in quotes and puts a backslash before each quote or backslash. With
		/// skipOuterQuotes, such a character at the first or last index is dropped, so "hi" stays
		/// "hi" rather than "\"hi\"".
		/// </summary>
		internal static string QuoteString(string value, bool skipOuterQuotes)
		{
			TextBuilder builder = new TextBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				bool flag = c == '\\' || c == '"';
				if (flag)
				{
					bool flag2 = !skipOuterQuotes || (i != 0 && i + 1 != value.Length);
					if (!flag2)
					{
						continue;
					}
					builder.YIA('\\');
				}
				builder.YIA(c);
			}
			string result = '"' + builder.g() + '"';
			return result;
		}

		internal bool HasMore()
		{
			return this.position < this.length;
		}

		private int IndexOf(byte value, int start)
		{
			for (int i = start; i < this.length; i++)
			{
				bool flag = this.data[i] == value;
				if (flag)
				{
					return i;
				}
			}
			return -1;
		}

		private int LastIndexOf(byte value)
		{
			int result = this.LastIndexOf(value, this.length - 1);
			return result;
		}

		private int LastIndexOf(byte value, int start)
		{
			for (int i = start; i >= 0; i--)
			{
				bool flag = this.data[i] == value;
				if (flag)
				{
					return i;
				}
			}
			return -1;
		}

		private byte[] Copy(int start, int end)
		{
			byte[] array = new byte[end - start];
			IoUtil.CopyArray(this.data, start, array, 0, end - start);
			byte[] result = array;
			return result;
		}

		private byte[] data;

		/// <summary>
		/// End of readable data; one less than data.Length when the constructor trimmed a closing
		/// parenthesis.
		/// </summary>
		private int length;

		private int position = 0;
	}
}
