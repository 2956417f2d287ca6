/*
 * Prescreens whether text begins like a date or timestamp. After leading whitespace it accepts a
 * month or day name outright, or classifies the first run of digits by length and checks the
 * character after it; text that ends before a decision returns false.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Archiving {
internal class TimestampMatcher: Er {
  private string[] monthNames;
  private string[] shortMonthNames;
  private string[] dayNames;
  private string[] shortDayNames;
  private ItemList2<string> dateSuffixes;

  public  bool IsTimestamp(string text) {
    unchecked {
      int length = text.Length;
      int state = 0;
      int index = 0;
      while(index < length) {
        char ch = text[index];
        switch(state) {
          case 0:
          {
            if(Char.IsWhiteSpace(ch)) {
              index++;
            } else if(MatchesMonthName(text, index)) {
              return true;
            } else if(this.MatchesDayName(text, index)) {
              return true;
            } else if(HasDigits(text, index, 8)) {
              index += 8;
              state = 2;
            } else if(HasDigits(text, index, 4)) {
              index += 4;
              state = 3;
            } else if(HasDigits(text, index, 2)) {
              index += 2;
              state = 4;
            } else if(Char.IsDigit(ch)) {
              index++;
              state = 5;
            } else {
              return false;
            }
            break;
          }
          case 2:
          {
            return (ch == 'T');
          }
          case 3:
          {
            return ch == '-' || ch == '/' || this.MatchesDateSuffix(text, index);
          }
          case 4:
          {
            if(ch == '-' || ch == '/' || ch == ':' || ch == '.') {
              return true;
            }
            // Spaces after two digits are skipped, so 12 then spaces then a name from monthNames
            // or shortMonthNames passes.
            if (ch == ' ') {
              index++;
            } else {
              return MatchesMonthName(text, index) || this.MatchesDateSuffix(text, index);
            }
            break;
          }
          case 5:
          {
            return ch == '-' || ch == '/' || this.MatchesDateSuffix(text, index);
          }
        }
      }
      // Text that ends in any state, such as 1234 alone, is not a timestamp.
      return false;
    }
  }

  private bool MatchesMonthName(string text, int index) {
    foreach(var name in monthNames) {
      if (StringUtil.lS(name)) continue;
      if(StringUtil.dm(text, index, name, 0, name.Length)) {
        return true;
      }
    }
    foreach(var name in shortMonthNames) {
      if (StringUtil.lS(name)) continue;
      if(StringUtil.dm(text, index, name, 0, name.Length)) {
        return true;
      }
    }
    return false;
  }

  private bool MatchesDayName(string text, int index) {
    foreach(var name in dayNames) {
      if (StringUtil.lS(name)) continue;
      if(StringUtil.dm(text, index, name, 0, name.Length)) {
        return true;
      }
    }
    foreach(var name in shortDayNames) {
      if (StringUtil.lS(name)) continue;
      if(StringUtil.dm(text, index, name, 0, name.Length)) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Returns false when fewer than count characters remain from index, so no index passes the end
  /// of text.
  /// </summary>
  private bool HasDigits(string text, int index, int count) {
    unchecked {
      int end = index + count;

      if(text.Length < end) {
        return false;
      }

      for(int i = index; i < end; i++) {
        if(!Char.IsDigit(text[i])) {
          return false;
        }
      }

      return true;
    }
  }

  private bool MatchesDateSuffix(string text, int index) {
    foreach(var suffix in dateSuffixes) {
      if (StringUtil.lS(suffix)) continue;
      if(StringUtil.dm(text, index, suffix, 0, suffix.Length)) {
        return true;
      }
    }
    return false;
  }
}

}
