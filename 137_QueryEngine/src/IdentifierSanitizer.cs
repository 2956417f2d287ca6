using System;

namespace QueryEngine
{
	/// <summary>
	/// IdentifierSanitizer - a class capable of maintaining and testing a mapping for
	/// characters.
	/// </summary>
	/// <remarks>
	/// IdentifierSanitizer - a class capable of maintaining and testing a mapping for
	/// characters.
	/// 
	/// This class supports the primitives of character classification by a
	/// predefined set of rules. A character matching a blacklisted rule is
	/// rejected; a character matching an allowed rule is accepted.
	/// </remarks>
	internal sealed class IdentifierSanitizer
	{
		/// <summary>
		/// The minimum acceptable length for the target.
		/// </summary>
		private int minLength;

		/// <summary>
		/// The maximum acceptable length for the target.
		/// </summary>
		/// <remarks>
		/// The maximum acceptable length for the target. As the target string
		/// is built, it will not grow to be longer than this bound.
		/// </remarks>
		private int maxLength;

		/// <summary>
		/// The list of character maps that are valid for this decider.
		/// </summary>
		/// <remarks>
		/// The list of character maps that are valid for this decider. Any
		/// character for which any of the defined CharMaps return true is
		/// automatically accepted by this decider.
		/// </remarks>
		private ItemList<IdentifierSanitizer.CharRange> allowed;

		/// <summary>
		/// The blacklist of character maps that are invalid for this decider.
		/// </summary>
		/// <remarks>
		/// The blacklist of character maps that are invalid for this decider.
		/// Any character for which any of the defined CharMaps return true is
		/// automatically rejected by this decider.
		/// </remarks>
		private ItemList<IdentifierSanitizer.CharRange> blocked;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <remarks>
		/// Constructor.
		/// 
		/// This method allows for constructing a decider with its predefined
		/// character transformation map and blacklist. The map and the blacklist
		/// are in standard regular expression set notation.
		/// </remarks>
		/// <param name="pattern">
		/// the description of the valid characters as specified in
		/// regular expression set notation.
		/// </param>
		public IdentifierSanitizer(string pattern)
		{
			// Both bounds start at -1, meaning "no limit"; a "{n}" or "{min,max}" part of the
			// pattern overwrites them.
			minLength = -1;
			maxLength = -1;
			for (int pos = 0; pos < pattern.Length; pos++)
			{
				char ch = pattern[pos];
				if ('[' == ch)
				{
					// The character after '[' is read without a bounds check, so a pattern ending
					// in '[' throws.
					pos++;
					ch = pattern[pos];
					bool negate = false;
					// A leading '^' sends every range in this bracket to the blocked list instead
					// of the allowed list.
					if (ch == '^')
					{
						negate = true;
						pos++;
					}
					IdentifierSanitizer.CharRange range = null;
					bool inRange = false;
					for (; pos < pattern.Length; pos++)
					{
						ch = pattern[pos];
						if (ch == ']')
						{
							break;
						}
						// A '-' only marks the next character as the upper end of the range just
						// opened. For "[a-z]" this gives one range with Low 'a' and High 'z'.
						if (ch == '-')
						{
							inRange = true;
						}
						else
						{
							if (inRange)
							{
								// If a '-' comes first in the bracket there is no open range, so
								// the character after it is dropped.
								if (range != null)
								{
									range.High = ch;
									range = null;
								}
							}
							else
							{
								range = AddRange(negate);
								range.Low = ch;
							}
							inRange = false;
						}
					}
				}
				else
				{
					if (ch == '{')
					{
						// A '{' with no matching '}' is ignored and leaves the length bounds as
						// they were.
						int end = pattern.IndexOf('}', pos + 1);
						if (end > pos)
						{
							string[] bounds = StringUtil.TA(LikeMatcher.R(pattern, pos + 1, end), false, ',');
							// "{5}" sets both min and max to 5. "{,8}" sets only max to 8, because
							// the empty first part is skipped.
							if (bounds.Length == 1)
							{
								if (!StringUtil.wF(bounds[0]))
								{
									minLength = StringUtil.Aq(bounds[0], -1);
									maxLength = minLength;
								}
							}
							else
							{
								if (bounds.Length == 2)
								{
									if (!StringUtil.wF(bounds[0]))
									{
										minLength = StringUtil.Aq(bounds[0], -1);
									}
									if (!StringUtil.wF(bounds[1]))
									{
										maxLength = StringUtil.Aq(bounds[1], -1);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Provides the transformation for the incoming source string.
		/// </summary>
		/// <remarks>
		/// Provides the transformation for the incoming source string.
		/// 
		/// This method will only perform the resulting transformation if there
		/// is a character map in the list of character maps matching the
		/// character they are passed.
		/// </remarks>
		/// <param name="source">the String to perform the transformation on, i.e. the source String. May not be null</param>
		/// <returns>the String transformation for the source String</returns>
		public string Sanitize(string source)
		{
			SqlBuilder builder = new SqlBuilder();
			char replacement = '\0';
			// Disallowed characters become '_' only when '_' itself passes the rules; otherwise
			// they are dropped.
			if (IsAllowed('_'))
			{
				replacement = '_';
			}
			int length = source.Length;
			for (int index = 0; index < length; index++)
			{
				char ch = source[index];
				if (IsAllowed(ch))
				{
					builder.Py(ch);
				}
				else
				{
					if (replacement != '\0')
					{
						builder.Py(replacement);
					}
				}
				// The check runs after each append, so with maxLength 3 the input "abcdef" stops
				// at "abc". A bound of 0 still lets one character through.
				if (maxLength > -1 && builder.C() >= maxLength)
				{
					break;
				}
			}
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Returns true if the character passed is a valid target character.
		/// </summary>
		/// <remarks>
		/// Returns true if the character passed is a valid target character.
		/// </remarks>
		/// <param name="ch">the single character that has to be evaluated.</param>
		/// <returns>
		/// true if the character has an appropriate mapping, false
		/// otherwise.
		/// </returns>
		private bool IsAllowed(char ch)
		{
			// With no allowed ranges at all, every character not blocked is accepted.
			bool defaultResult;
			if (allowed != null)
			{
				defaultResult = false;
			}
			else
			{
				defaultResult = true;
			}
			// Blocked ranges are checked first, so a character that is both allowed and blocked is
			// rejected.
			if (blocked != null)
			{
				using (ColumnEnumerator<IdentifierSanitizer.CharRange> ranges = blocked.CreateEnumerator())
				{
					while (ranges.MoveNext())
					{
						if (ranges.Current.Matches(ch))
						{
							return false;
						}
					}
				}
			}
			if (allowed != null)
			{
				using (ColumnEnumerator<IdentifierSanitizer.CharRange> ranges = allowed.CreateEnumerator())
				{
					while (ranges.MoveNext())
					{
						if (ranges.Current.Matches(ch))
						{
							return true;
						}
					}
				}
			}
			return defaultResult;
		}

		/// <summary>
		/// Generates a CharMap and adds it to the end of the list of CharMaps
		/// managed by the class.
		/// </summary>
		/// <remarks>
		/// Generates a CharMap and adds it to the end of the list of CharMaps
		/// managed by the class.
		/// </remarks>
		/// <param name="negate">true if the characters are in the blacklist.</param>
		/// <returns>the generated CharMap.</returns>
		private IdentifierSanitizer.CharRange AddRange(bool negate)
		{
			IdentifierSanitizer.CharRange range = new IdentifierSanitizer.CharRange();
			IdentifierSanitizer.CharRange result;
			if (negate)
			{
				if (blocked == null)
				{
					blocked = new ItemList<IdentifierSanitizer.CharRange>();
				}
				blocked.Add(range);
			}
			else
			{
				if (allowed == null)
				{
					allowed = new ItemList<IdentifierSanitizer.CharRange>();
				}
				allowed.Add(range);
			}
			result = range;
			return result;
		}

		/// <summary>
		/// CharRange - maintain the mapping, be it a range or a character, of a
		/// single mapping.
		/// </summary>
		/// <remarks>
		/// CharRange - maintain the mapping, be it a range or a character, of a
		/// single mapping.
		/// </remarks>
		internal sealed class CharRange
		{
			/// <summary>
			/// min - the minimum character which can be successfully mapped.
			/// </summary>
			public char Low;

			/// <summary>
			/// max - the maximum character which can be successfully mapped.
			/// </summary>
			public char High;

			/// <summary>
			/// Constructor for a range-based mapping.
			/// </summary>
			/// <remarks>
			/// Constructor for a range-based mapping.
			/// </remarks>
			public CharRange()
			{
				this.Low = '\0';
				High = '\0';
			}

			/// <summary>
			/// Returns true if the character passed is valid with respect to
			/// this mapping.
			/// </summary>
			/// <remarks>
			/// Returns true if the character passed is valid with respect to
			/// this mapping.
			/// </remarks>
			/// <param name="ch">
			/// the character to test the validity of with respect to
			/// this rule.
			/// </param>
			/// <returns>true if the character is matched by this rule.</returns>
			public bool Matches(char ch)
			{
				bool result;
				// A High of '\0' means the range was never closed with '-', so it matches Low
				// alone.
				if (High == '\0')
				{
					result = ch == this.Low;
				}
				else
				{
					result = ch >= this.Low && ch <= High;
				}
				return result;
			}
		}
	}
}
