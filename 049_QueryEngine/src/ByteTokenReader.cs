/*
 * Splits a byte buffer into space-separated tokens. A token is a bare word, a double-quoted string
 * with backslash escapes, a balanced parenthesized group, or a literal written as "{n}\r\n"
 * followed by n bytes. ReadToken moves a cursor up to end and copies each token out through Slice,
 * while ReadQuotedString scans backward from end instead. Any exception during a read is caught
 * and gives ByteConstants.M.
 */
using System;

namespace QueryEngine
{
	internal sealed class ByteTokenReader
	{
		private byte[] buffer;
		/// <summary>
		/// Exclusive bound for forward scans; one less than data.Length when a trailing ')' was
		/// stripped.
		/// </summary>
		private int end;

		internal ByteTokenReader(byte[] data) : this(data, false)
		{}

		// The current position index.
		private int position = 0;

		/// <summary>
		/// A leading '(' and a trailing ')' are stripped independently, so "(a b" loses only its
		/// first byte.
		/// </summary>
		internal ByteTokenReader(byte[] data, bool stripParentheses)
		{
			this.buffer = data;
			this.end = data.Length;

			if (stripParentheses && end > 0)
			{
				if (this.buffer[0] == 40)
				{
					position++;
				}

				if (this.buffer[end - 1] == 41)
				{
					end--;
				}
			}
		}

		internal byte[] ReadValue()
		{
			byte[] result = ReadToken(true);
			return result;
		}

		internal byte[] ReadToken(bool flag)
		{
			if (!HasMore())
			{
				return ByteConstants.M;
			}

			try
			{
				int tokenEnd, start = position;
				byte first;
				// Skips leading spaces, but start still points at the first of them.
				while ((first = buffer[position++]) == 32)
				{
				}

				byte[] result;
				if (first == 123)
				{
					int closeIndex = FindForward(125, position);
					int literalLength = LengthDecoder.FO(AsciiBytes.rF(buffer, start + 1, closeIndex - start - 1));
					// Skips the closing brace, the CRLF and the literal body: "{3}\r\nabc x" gives
					// closeIndex 2, position 8 and the slice 5..8, "abc".
					position = closeIndex + 1 + "\r\n".Length + literalLength;
					tokenEnd = position;
					if (position < end && buffer[position] == 32)
					{
						position++;
					}

					result = Slice(closeIndex + 1 + "\r\n".Length, tokenEnd);
				}
				else if (first == 34)
				{
					ByteBuilder builder = new ByteBuilder();
					// ReadStringInto returns the closing quote's index; +2 steps over the quote
					// and the separator after it.
					position = ReadStringInto(buffer, position, builder) + 2;
					result = builder.C();
				}
				else if (first == 40)
				{
					int depth = 1;
					while (position < end)
					{
						switch ((char)buffer[position++])
						{
							case '"':
								position = FindForward(34, position);
								// An odd run of backslashes escapes the quote; an even run, such
								// as two, leaves it closing the string.
								while (buffer[position - 1] == 92)
								{
									int backslashes = 1;
									while (buffer[position - 1 - backslashes] == 92)
									{
										backslashes++;
									}

									if (backslashes % 2 == 0)
									{
										break;
									}

									position = FindForward(34, position + 1);
								}

								position++;
								break;
							case '{':
								int closeBrace = FindForward(125, position);
								int literalSize = LengthDecoder.FO(AsciiBytes.rF(buffer, position, closeBrace - position));
								position = closeBrace + 1 + "\r\n".Length + literalSize;
								break;
							case '(':
								depth++;
								break;
							case ')':
								depth--;
								break;
						}

						// The loop ends just past the balancing ')', so the slice keeps both outer
						// parentheses.
						if (depth == 0)
						{
							break;
						}
					}

					tokenEnd = position;
					if (position < end && buffer[position] == 32)
					{
						position++;
					}

					result = Slice(start, tokenEnd);
				}
				else
				{
					position = FindForward(32, position) + 1;
					// FindForward found no space and returned -1, so end + 1 makes the slice run
					// to end.
					if (position == 0)
					{
						position = end + 1;
					}

					result = Slice(start, position - 1);
				}

				return result;
			}
			catch (Exception)
			{
				// HasMore is now false, so later reads also return ByteConstants.M.
				position = end;
				return ByteConstants.M;
			}
		}

		internal byte[] ReadQuotedString()
		{
			if (!HasMore())
			{
				return ByteConstants.M;
			}

			try
			{
				// Ignores position: takes the last quote before end, then walks back past quotes
				// preceded by a backslash.
				int last = this.FindLast(34), first = FindBackward(34, last - 1);
				while (first != 0 && buffer[first - 1] == 92)
				{
					first = FindBackward(34, first - 1);
				}

				byte[] result = Slice(first + 1, last);
				return result;
			}
			catch (Exception)
			{
				return ByteConstants.M;
			}
		}

		/// <summary>
		/// Returns the index of the first unescaped quote, or data.Length. After a backslash, a
		/// quote or backslash goes to target alone and any other byte goes after the backslash, so
		/// a\"b gives a"b but a\nb keeps both bytes.
		/// </summary>
		internal static int ReadStringInto(byte[] data, int index, ByteBuilder target)
		{
			for (; index < data.Length; index++)
			{
				byte current = data[index];
				if (current == 34)
				{
					break;
				}

				if (current == 92 && index < data.Length - 1)
				{
					index++;
					byte next = data[index];
					if (next != 34 && next != 92)
					{
						target.p(current);
					}

					current = next;
				}

				target.p(current);
			}

			return index;
		}

		internal static string QuoteString(string value, bool skipOuterQuotes)
		{
			StringAccumulator builder = new StringAccumulator();
			for (int index = 0; index < value.Length; index++)
			{
				char current = value[index];
				if (current == '\\' || current == '"')
				{
					// With skipOuterQuotes, a quote or backslash at the first or last index is
					// dropped, so "x" comes out as "x".
					if (skipOuterQuotes && (index == 0 || index + 1 == value.Length))
					{
						continue;
					}

					builder.ly('\\');
				}

				builder.ly(current);
			}

			string result = '"' + builder.h() + '"';
			return result;
		}

		internal bool HasMore()
		{
			bool result = position < end;
			return result;
		}

		private int FindForward(byte value, int from)
		{
			for (int index = from; index < end; index++)
			{
				if (this.buffer[index] == value)
				{
					return index;
				}
			}

			return -1;
		}

		private int FindLast(byte value)
		{
			int result = this.FindBackward(value, end - 1);
			return result;
		}

		private int FindBackward(byte value, int from)
		{
			for (int index = from; index >= 0; index--)
			{
				if (this.buffer[index] == value)
				{
					return index;
				}
			}

			return -1;
		}

		private byte[] Slice(int from, int to)
		{
			byte[] result = new byte[to - from];
			SystemUtil.CopyArray(this.buffer, from, result, 0, to - from);
			return result;
		}
	}
}
