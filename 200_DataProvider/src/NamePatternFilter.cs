/*
 * Parses a small pattern language once and then filters names with it. Square brackets list
 * allowed characters or ranges, or excluded ones when a caret leads, and braces give a length as
 * {n} or {min,max}. Filter walks a name, keeping allowed characters, replacing others with an
 * underscore when the underscore itself is allowed, and stopping at the maximum length.
 */
using System;
using System.Collections.Generic;

namespace DataProvider
{
    internal sealed class NamePatternFilter
    {
        /// <summary>
        /// One character or an inclusive range; a high of '\0' means a single character, so a range
        /// cannot end at '\0'.
        /// </summary>
        internal sealed class CharRange
        {
            public char low;
            public char high;

            public CharRange()
            {
                low = '\0';
                this.high = '\0';
            }

            public bool Matches(char ch)
            {
                bool result;
                if (this.high == '\0')
                {
                    result = ch == low;
                }
                else
                {
                    result = ch >= low && ch <= this.high;
                }

                return result;
            }
        }

        /// <summary>
        /// Both default to -1, meaning no bound.
        /// </summary>
        private int minLength;
        private int maxLength;
        /// <summary>
        /// Null until the pattern adds a range of that kind; a null include list means everything
        /// not excluded is allowed.
        /// </summary>
        private RecordList2<NamePatternFilter.CharRange> includeRanges;
        private RecordList2<NamePatternFilter.CharRange> excludeRanges;

        public NamePatternFilter(string pattern)
        {
            minLength = -1;
            maxLength = -1;

            for (int index = 0; index < pattern.Length; index++)
            {
                char ch = pattern[index];
                if ('[' == ch)
                {
                    // The character after '[' must exist; a caret there sends every range in the
                    // group to the exclude list.
                    index++; ch = pattern[index];
                    bool exclude = false;
                    if (ch == '^') { exclude = true; index++; }
                    NamePatternFilter.CharRange range = null;
                    bool inRange = false;
                    // For "[a-z_]" this adds a range from 'a' to 'z' and a single '_'; a '-' with
                    // no preceding character, as in "[-z]", drops the character after it.
                    for (; index < pattern.Length; index++)
                    {
                        ch = pattern[index];
                        if (ch == ']') { break; }
                        else if (ch == '-') { inRange = true; }
                        else
                        {
                            if (inRange)
                            {
                                if (range != null) { range.high = ch; range = null; }
                            }
                            else { range = this.AddRange(exclude); range.low = ch; }

                            inRange = false;
                        }
                    }
                }
                else if (ch == '{')
                {
                    // Characters outside brackets and braces are ignored, and a '{' with no later
                    // '}' is skipped.
                    int end = pattern.IndexOf('}', index + 1);
                    if (end > index)
                    {
                        string[] parts = StringUtil.tQ(StringSlicer.g(pattern, index + 1, end), false, ',');
                        // A single value sets both bounds, two comma-separated values set them
                        // separately, and an empty part leaves its bound unchanged.
                        if (parts.Length == 1)
                        {
                            if (!StringUtil.vO(parts[0]))
                            {
                                minLength = StringUtil.tk(parts[0], -1);
                                maxLength = minLength;
                            }
                        }
                        else if (parts.Length == 2)
                        {
                            if (!StringUtil.vO(parts[0])) { minLength = StringUtil.tk(parts[0], -1); }
                            if (!StringUtil.vO(parts[1])) { maxLength = StringUtil.tk(parts[1], -1); }
                        }
                    }
                }
            }
        }

        public string Filter(string name)
        {

            SqlBuilder builder = new SqlBuilder();

            // The underscore substitute is used only if the pattern itself allows '_'; otherwise
            // disallowed characters are dropped.
            char replacement = '\0';
            if (this.IsAllowed('_'))
            {
                replacement = '_';
            }

            int length = name.Length;
            for (int i = 0; i < length; i++)
            {
                char ch = name[i];
                if (this.IsAllowed(ch))
                {
                    builder.NM(ch);
                }
                else if (replacement != '\0')
                {
                    builder.NM(replacement);
                }

                // The length test runs after every character, including dropped ones, and only
                // maxLength is consulted here.
                if (maxLength >= 0 && builder.I() >= maxLength) { break; }
            }

            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Exclusions win over inclusions: a character matching any exclude range is rejected, one
        /// matching an include range is accepted, and anything else is accepted only when no
        /// include list exists.
        /// </summary>
        private bool IsAllowed(char ch)
        {
            bool result;
            if (includeRanges != null)
            {
                result = false;
            }
            else
            {
                result = true;
            }

            if (excludeRanges != null)
            {
                ItemEnumerator<NamePatternFilter.CharRange> enumerator = excludeRanges.CreateEnumerator();
                try
                {

                    for (; enumerator.MoveNext();)
                    {
                        CharRange range = enumerator.Current;
                        if (range.Matches(ch)) { return false; }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
            }

            if (includeRanges != null)
            {
                ItemEnumerator<NamePatternFilter.CharRange> enumerator = includeRanges.CreateEnumerator();
                try
                {

                    for (; enumerator.MoveNext();)
                    {
                        CharRange range = enumerator.Current;
                        if (range.Matches(ch)) { return true; }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the list of the requested kind on first use and returns the new range so the
        /// parser can fill in its bounds.
        /// </summary>
        private NamePatternFilter.CharRange AddRange(bool exclude)
        {
            NamePatternFilter.CharRange range = new NamePatternFilter.CharRange();

            if (exclude)
            {
                if (excludeRanges == null) { excludeRanges = new RecordList2<NamePatternFilter.CharRange>(); }

                excludeRanges.Add(range);
            }
            else
            {
                if (includeRanges == null) { includeRanges = new RecordList2<NamePatternFilter.CharRange>(); }

                includeRanges.Add(range);
            }

            NamePatternFilter.CharRange result = range;
            return result;
        }
    }
}
