/*
 * Prescreens whether text starts like a time of day with a small state machine over its
 * characters: leading whitespace, then one or two digits followed by a colon and a digit or by a
 * known suffix, or else a keyword. Empty or all-space text returns false.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Archiving {
internal class TimeOnlyMatcher: Er {
  private ItemList2<string> suffixes;
  private string[] keywords;

  public bool IsTimeOnly(string text) {
    unchecked {
      int length = text.Length;
      int state = 0;
      int index = 0;
      while(index < length) {
        char ch = text[index];
        switch(state) {
          // State 0 skips spaces; a keyword from keywords at the first non-space character accepts
          // at once.
          case 0:
          {
            if(Char.IsWhiteSpace(ch)) {
              index++;
            } else if (Char.IsDigit(ch)) {
              index++;
              state = 1;
            } else if (this.MatchesKeyword(text, index)) {
              return true;
            } else {
              return false;
            }
            break;
          }

          case 1:
          {
            if(Char.IsDigit(ch)) {
              index++;
              state = 2;
            } else if(ch == ':') {
              index++;
              state = 3;
            } else if(MatchesSuffix(text, index)) {
              return true;
            } else {
              return false;
            }
            break;
          }

          // After two digits a third digit is rejected, so 123 fails unless a suffix matches at
          // the third character.
          case 2:
          {
            if(ch == ':') {
              index++;
              state = 3;
            } else if(MatchesSuffix(text, index)) {
              return true;
            } else {
              return false;
            }
            break;
          }

          // A colon is accepted only when a digit follows it: 9:30 passes, while 9: and 9:x fail.
          case 3:
          {
            return Char.IsDigit(ch);
          }
        }
      }
      return false;
    }
  }

  private bool MatchesSuffix(string text, int index) {
    foreach(var suffix in suffixes) {
      if (StringUtil.lS(suffix)) continue;
      if(StringUtil.dm(text, index, suffix, 0, suffix.Length)) {
        return true;
      }
    }
    return false;
  }

  private bool MatchesKeyword(string text, int index) {
    foreach(var keyword in keywords) {
      if (StringUtil.lS(keyword)) continue;
      if(StringUtil.dm(text, index, keyword, 0, keyword.Length)) {
        return true;
      }
    }
    return false;
  }
}}
