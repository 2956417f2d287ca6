/*
 * Parses a small pattern of bracketed character sets and a brace length limit, then rewrites names
 * so they hold only allowed characters. A set like [a-z0-9_] adds include ranges, a set starting
 * with ^ adds exclude ranges, and {n} or {min,max} sets length limits. Normalize keeps allowed
 * characters, swaps others for an underscore when the underscore itself is allowed, drops them
 * otherwise, and stops at maxLength. Other characters in the pattern are ignored.
 */
using System;

namespace QueryEngine
{
	internal sealed class NamePattern
	{
		private int minLength;
		private int maxLength;
		private TypedList<NamePattern.CharRange> includeRanges;
		private TypedList<NamePattern.CharRange> excludeRanges;

		public NamePattern(string pattern)
		{
			minLength = -1;
			maxLength = -1;
			for (int pos = 0; pos < pattern.Length; pos++)
			{
				char ch = pattern[pos];
				if (ch == '[')
				{
					pos++;
					ch = pattern[pos];
					// A leading ^ makes every range in this set an exclusion.
					bool negated = false;
					if (ch == '^')
					{
						negated = true;
						pos++;
					}
					NamePattern.CharRange range = null;
					bool pendingRange = false;
					for (; pos < pattern.Length; pos++)
					{
						ch = pattern[pos];
						if (ch == ']')
						{
							break;
						}
						// A hyphen marks that the next character closes the open range: in "a-z",
						// a opens a range, the hyphen sets pendingRange and z becomes High. A
						// character after a hyphen with no open range is dropped; a lone character
						// stays a range with High '\0'.
						if (ch == '-')
						{
							pendingRange = true;
						}
						else
						{
							if (pendingRange)
							{
								if (range != null)
								{
									range.High = ch;
									range = null;
								}
							}
							else
							{
								range = AddRange(negated);
								range.Low = ch;
							}
							pendingRange = false;
						}
					}
				}
				else if (ch == '{')
				{
					int end = pattern.IndexOf('}', pos + 1);
					if (end > pos)
					{
						// The text between braces is split on commas: "{8}" sets both limits to 8,
						// "{2,}" only the minimum, "{,30}" only the maximum; -1 is the parse
						// fallback and means no limit.
						string[] parts = StringUtil.Split(StringUtil2.Substring(pattern, pos + 1, end), false, ',');
						if (parts.Length == 1)
						{
							if (!StringUtil.IsEmpty(parts[0]))
							{
								minLength = StringUtil.ToInt(parts[0], -1);
								maxLength = minLength;
							}
						}
						else if (parts.Length == 2)
						{
							if (!StringUtil.IsEmpty(parts[0]))
							{
								minLength = StringUtil.ToInt(parts[0], -1);
							}
							if (!StringUtil.IsEmpty(parts[1]))
							{
								maxLength = StringUtil.ToInt(parts[1], -1);
							}
						}
					}
				}
			}
		}

		public string Normalize(string name)
		{
			TextBuilder result = new TextBuilder();
			// '\0' means no replacement, so disallowed characters are dropped when the underscore
			// is not allowed.
			char replacement = '\0';
			if (IsAllowed('_'))
			{
				replacement = '_';
			}
			int length = name.Length;
			for (int i = 0; i < length; i++)
			{
				char ch = name[i];
				if (IsAllowed(ch))
				{
					result.Append(ch);
				}
				else if (replacement != '\0')
				{
					result.Append(replacement);
				}
				// Checked after each appended character, so with maxLength 3 the name "abcdef"
				// yields "abc".
				if (maxLength > -1 && result.GetLength() >= maxLength)
				{
					break;
				}
			}
			return result.ToString();
		}

		private bool IsAllowed(char ch)
		{
			// Exclusions are checked first and win; then any matching include range allows the
			// character. With no include sets everything not excluded is allowed; with [a-z] only,
			// Q is rejected.
			bool allowedByDefault = includeRanges == null;
			Cursor2<NamePattern.CharRange> cursor;
			if (excludeRanges != null)
			{
				cursor = excludeRanges.CreateEnumerator();
				try
				{
					while (cursor.MoveNext())
					{
						if (cursor.Current.Matches(ch))
						{
							return false;
						}
					}
				}
				finally
				{
					if (cursor != null)
					{
						((IDisposable)cursor).Dispose();
					}
				}
			}
			if (includeRanges != null)
			{
				cursor = includeRanges.CreateEnumerator();
				try
				{
					while (cursor.MoveNext())
					{
						if (cursor.Current.Matches(ch))
						{
							return true;
						}
					}
				}
				finally
				{
					if (cursor != null)
					{
						((IDisposable)cursor).Dispose();
					}
				}
			}
			return allowedByDefault;
		}

		/// <summary>
		/// Lists are created on first use, so null means no set of that kind was given.
		/// </summary>
		private NamePattern.CharRange AddRange(bool negated)
		{
			NamePattern.CharRange range = new NamePattern.CharRange();
			if (negated)
			{
				if (excludeRanges == null)
				{
					excludeRanges = new TypedList<NamePattern.CharRange>();
				}
				excludeRanges.Add(range);
			}
			else
			{
				if (includeRanges == null)
				{
					includeRanges = new TypedList<NamePattern.CharRange>();
				}
				includeRanges.Add(range);
			}
			return range;
		}

		internal sealed class CharRange
		{
			public char Low;
			public char High;

			public CharRange()
			{
				Low = '\0';
				High = '\0';
			}

			/// <summary>
			/// High of '\0' marks a single character; otherwise the range is inclusive at both
			/// ends.
			/// </summary>
			public bool Matches(char ch)
			{
				bool result;
				if (High == '\0')
				{
					result = ch == Low;
				}
				else
				{
					result = ch >= Low && ch <= High;
				}
				return result;
			}
		}
	}
}
