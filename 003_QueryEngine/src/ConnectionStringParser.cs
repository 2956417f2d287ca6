/*
 * Splits a connection string into entries, one per NextEntry call, by walking the text character
 * by character through a numbered state machine. The position field persists between calls, so
 * repeated calls move forward until null marks the end of the text. Each call collects key or
 * value characters in the shared buffer and resolves the key through MetadataHelper.Hy. Malformed
 * syntax raises a ConnectionStringException that carries the index.
 */
using System;

namespace QueryEngine
{
	internal class ConnectionStringParser
	{
		private string text;

		private int position;

		private SqlBuilder buffer;

		public ConnectionStringParser(string connectionString)
		{
			if (connectionString == null)
			{
				// A null string is rejected here, so later code can assume text is never null.
				throw ErrorFactory.w("ConnectionStringException", "The connection string is invalid.", new object[0]);
			}
			text = connectionString;
			position = 0;
			buffer = new SqlBuilder();
		}

		public ConnectionStringEntry NextEntry()
		{
			if (position >= text.Length)
			{
				return null;
			}
			ConnectionStringEntry entry = new ConnectionStringEntry();
			buffer.f(0);
			// States: 1 is before a key, 2 is in a key and 3 is just after '='. State 4 is the
			// start of a value and 5 an unquoted value. States 6 and 7 are a double-quoted value
			// and a possible closing quote, and 8 and 9 are the same for single quotes. State 10
			// follows a closing quote, and state 11 is trailing '\0' padding, where only '\0' or
			// whitespace may follow.
			int state = 1;
			int length = text.Length;
			char ch = '\0';
			for (; position < length; position++)
			{
				ch = text[position];
				switch (state)
				{
				case 1:
					if (';' != ch && !char.IsWhiteSpace(ch))
					{
						if (ch == '\0')
						{
							state = 11;
						}
						else if ('=' == ch)
						{
							state = 3;
						}
						else
						{
							state = 2;
							buffer.eW(ch);
						}
					}
					break;
				case 2:
					if ('=' == ch)
					{
						state = 3;
					}
					else
					{
						buffer.eW(ch);
					}
					break;
				case 3:
					// A second '=' right after the first is an escaped literal '=' in the key, so
					// a==b=1 gives the key a=b. Any other character ends the key and moves to
					// state 4, and the block below then handles that same character as the first
					// value character.
					if ('=' == ch)
					{
						state = 2;
						buffer.eW('=');
					}
					else
					{
						entry.RawKey = TrimEnd(buffer);
						entry.Keyword = MetadataHelper.Hy(entry.RawKey);
						if (entry.Keyword == null || entry.Keyword.Length == 0)
						{
							throw ErrorFactory.w("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
						}
						if (!IsValidKey(entry.Keyword))
						{
							throw ErrorFactory.w("ConnectionStringException", "Invalid connection string key name [{0}]", new object[] { entry.Keyword });
						}
						buffer.f(0);
						state = 4;
					}
					break;
				case 4:
					break;
				case 5:
					break;
				case 6:
					if ('"' == ch)
					{
						state = 7;
					}
					else
					{
						if ('\0' == ch)
						{
							throw ErrorFactory.w("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
						}
						buffer.eW(ch);
					}
					break;
				case 7:
					// A doubled quote stands for one literal quote; any other character closes the
					// value and is checked again by the state 10 block below.
					if ('"' == ch)
					{
						state = 6;
						buffer.eW(ch);
					}
					else
					{
						entry.Value = Extract(buffer, false);
						state = 10;
					}
					break;
				case 8:
					if ('\'' == ch)
					{
						state = 9;
					}
					else
					{
						if ('\0' == ch)
						{
							throw ErrorFactory.w("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
						}
						buffer.eW(ch);
					}
					break;
				case 9:
					if ('\'' == ch)
					{
						state = 8;
						buffer.eW(ch);
					}
					else
					{
						entry.Value = Extract(buffer, false);
						state = 10;
					}
					break;
				case 10:
					break;
				case 11:
					if (ch != '\0' && !char.IsWhiteSpace(ch))
					{
						throw ErrorFactory.w("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
					}
					break;
				default:
					throw ErrorFactory.w("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
				}

				// A break inside these blocks leaves the for loop itself, not the switch, and
				// position stays on the ';', which the end of the method steps over.
				if (state == 5)
				{
					if (';' == ch)
					{
						break;
					}
					buffer.eW(ch);
				}
				else if (state == 4)
				{
					if ('\'' == ch)
					{
						state = 8;
					}
					else if ('"' == ch)
					{
						state = 6;
					}
					else
					{
						if (';' == ch || ch == '\0')
						{
							break;
						}
						if (char.IsWhiteSpace(ch))
						{
							entry.Value = ""; // a blank value gives ""; a value that follows replaces it
							continue;
						}
						state = 5;
						buffer.eW(ch);
					}
				}
				else if (state == 10)
				{
					if (char.IsWhiteSpace(ch))
					{
						continue;
					}
					if (';' == ch)
					{
						break;
					}
					if (ch == '\0')
					{
						state = 11;
					}
					else
					{
						throw ErrorFactory.w("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
					}
				}
			}

			switch (state)
			{
			// Ending before any key returns an entry whose fields are all null rather than null
			// itself; callers see null only once the text is used up.
			case 1:
			case 4:
			case 11:
				break;
			case 3:
				entry.RawKey = TrimEnd(buffer);
				entry.Keyword = MetadataHelper.Hy(entry.RawKey);
				if (entry.Keyword == null || entry.Keyword.Length == 0)
				{
					throw ErrorFactory.w("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
				}
				break;
			case 5:
				// Unquoted values are trimmed at both ends, while quoted ones keep their spaces; a
				// trimmed value that ends in a quote, as in x=ab', is rejected.
				entry.Value = Extract(buffer, true);
				char last = entry.Value.Length > 0 ? entry.Value[entry.Value.Length - 1] : '\0';
				if ('\'' == last || '"' == last)
				{
					throw ErrorFactory.w("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
				}
				break;
			case 7:
			case 9:
			case 10:
				entry.Value = Extract(buffer, false);
				break;
			case 2:
			case 6:
			case 8:
			default:
				throw ErrorFactory.w("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
			}
			if (';' == ch && position < text.Length)
			{
				position++;
			}
			return entry;
		}

		private static string TrimEnd(SqlBuilder source)
		{
			int end = source.B();
			while (0 < end && char.IsWhiteSpace(source.T(end - 1)))
			{
				end--;
			}
			return StringUtil2.E(source, 0, end);
		}

		private static string Extract(SqlBuilder source, bool trim)
		{
			int end = source.B();
			int start = 0;
			if (trim)
			{
				while (start < end && char.IsWhiteSpace(source.T(start)))
				{
					start++;
				}
				while (start < end && char.IsWhiteSpace(source.T(end - 1)))
				{
					end--;
				}
			}
			return StringUtil2.E(source, start, end);
		}

		private static bool IsValidKey(string key)
		{
			bool valid = key != null && 0 < key.Length && ';' != key[0] && !char.IsWhiteSpace(key[0]) && -1 == key.IndexOf('\0');
			return valid;
		}
	}
}
