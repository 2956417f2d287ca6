/*
 * Matches text against a wildcard pattern. In the pattern, * stands for any run of characters, ?
 * for one character, and <...> for one character from a set that may contain ranges such as a-z.
 * IsMatch lower-cases both sides and calls MatchCore. MatchCore walks both strings left to right
 * and recurses on the rest whenever it meets a *.
 */
using System;

namespace DataProvider
{
  internal class WildcardMatcher
  {
    internal static char NegateMarker = '^';
    internal static char RangeStart = '<';
    internal static char RangeEnd = '>';

    public static bool IsMatch(string text, string pattern)
    {
      return MatchCore(text.ToLower(), pattern.ToLower());
    }

    public static bool MatchCore(string text, string pattern)
    {
      char rangeLast;
      int patternIndex = 0;
      int textIndex = 0;
      while (true)
      {
        bool flag = !(pattern.Length == patternIndex);
        if (!flag)
        {
          // Once the pattern is used up, a match needs the text to be used up too.
          return text.Length == textIndex;
        }

        // Once the text is exhausted, only a * can still match, as an empty run.
        flag = text.Length != textIndex || pattern[patternIndex] == '*';
        if (!flag)
        {
          return false;
        }

        flag = !(pattern[patternIndex] == '*');
        if (!flag)
        {
          patternIndex++;
          flag = !(pattern.Length == patternIndex);
          if (!flag)
          {
            // A trailing * matches whatever text is left.
            return true;
          }

          // Tries the rest of the pattern against each suffix of the text, skipping one more
          // character each time and ending with the empty suffix. For "a*c" against "abc", the
          // suffix "bc" fails and "c" succeeds.
          while (true)
          {
            flag = !MatchCore(text.Substring(textIndex), pattern.Substring(patternIndex));
            if (!flag)
            {
              return true;
            }

            flag = !(text.Length == textIndex);
            if (!flag)
            {
              return false;
            }

            textIndex++;
          }
        }

        flag = !(pattern[patternIndex] == '?');
        if (!flag)
        {
          patternIndex++;
          textIndex++;
        }
        else
        {
          flag = !(pattern[patternIndex] == RangeStart);
          if (!flag)
          {
            patternIndex++;
            while (true)
            {
              // Reaching > or the end of the pattern without a hit means the character is not in
              // the set.
              flag = !(pattern.Length == patternIndex) && pattern[patternIndex] != RangeEnd;
              if (!flag)
              {
                return false;
              }

              flag = !(pattern[patternIndex] == text[textIndex]);
              if (!flag)
              {
                break;
              }

              // A - after a set member makes that member the start of a range. The first check
              // accepts first <= c <= last, so "<a-c>" accepts "b"; the second check accepts a
              // reversed range such as "c-a".
              flag = !(patternIndex + 1 < pattern.Length && pattern[patternIndex + 1] == '-');
              if (!flag)
              {
                flag = pattern.Length > patternIndex + 2;
                if (!flag)
                {
                  // A - with nothing after it fails the match.
                  return false;
                }

                rangeLast = pattern[patternIndex + 2];
                flag = pattern[patternIndex] > text[textIndex] || rangeLast < text[textIndex];
                if (!flag)
                {
                  break;
                }

                flag = pattern[patternIndex] < text[textIndex] || rangeLast > text[textIndex];
                if (!flag)
                {
                  break;
                }

                patternIndex += 2;
              }

              patternIndex++;
            }

            // After a hit, skips to the closing >. If there is none, patternIndex ends at the end
            // of the pattern, so an unclosed set matches one character and ends the pattern.
            while (pattern.Length == patternIndex || pattern[patternIndex] != RangeEnd)
            {
              flag = !(pattern.Length == patternIndex);
              if (!flag)
              {
                patternIndex--;
                break;
              }

              patternIndex++;
            }

            patternIndex++;
            textIndex++;
          }
          else
          {
            flag = pattern[patternIndex] == text[textIndex];
            if (!flag)
            {
              return false;
            }

            patternIndex++;
            textIndex++;
          }
        }
      }
    }
  }
}
