/*
 * Splits a connection string into one key/value pair per call with a character state machine,
 * keeping position between calls. ReadNextPair reads key characters up to '=', then reads the
 * value in one of four forms: unquoted, single-quoted, double-quoted, or brace-delimited when
 * braces are enabled. It stops at the separator and leaves position just past it, so the next call
 * resumes at the next entry. The setters change the separator, key-only and brace rules for later
 * calls. Name gets the trimmed key, Value gets StringUtil.ck of that key, and Description gets the
 * value text.
 */
using System;

namespace QueryEngine
{
  internal class ConnectionStringParser
  {
    string connectionString;
    /// <summary>
    /// Index of the next character to scan; it persists across ReadNextPair calls.
    /// </summary>
    int position;
    /// <summary>
    /// Shared scratch buffer: it holds the key, is cleared once the key is taken, then holds the
    /// value.
    /// </summary>
    TextBuilder buffer;
    bool allowKeyWithoutValue = false;
    char separator = ';';
    bool allowBraces = false;

    public ConnectionStringParser(string str)
    {
      if(str == null)
      {
        throw ErrorFactory.q("ConnectionStringException", "The connection string is invalid.", new object[0]);
      }
      this.connectionString = str;
      position = 0;
      buffer = new TextBuilder();
    }

    public void SetAllowBraces(bool allow)
    {
      allowBraces = allow;
    }

    /// <summary>
    /// Passing true lets a key end at a separator or at end of input with no '=', giving a null
    /// Description; the parameter sets allowKeyWithoutValue.
    /// </summary>
    public void SetRequireValue(bool keyOnly) 
    {
      allowKeyWithoutValue = keyOnly;
    }

    public void SetSeparator(char delimiter) 
    {
      separator = delimiter;
    }

    public ConnectionSettings ReadNextPair() 
    {
      // Returns null only once all input is consumed; trailing separators or whitespace instead
      // yield a pair whose Name is never set.
      if(position >= this.connectionString.Length)
      {
        return null;
      }
      ConnectionSettings pair = new ConnectionSettings();
      this.buffer.f(0);
      // States: 1 before key, 2 in key, 3 just after '=', 4 value start, 5 unquoted value, 6/7 in
      // and after double quotes, 8/9 the same for single quotes, 13/14 in and after braces, 15
      // after a leading '}', 10 after a closed value, 11 after a null character, 12 after a
      // key-only entry.
      int state = 1;
      int length = this.connectionString.Length;
      char ch = '\0';
      while(position < length)
      {
        ch = this.connectionString[position];
        switch(state)
        {
          case 1:
            // Leading separators and whitespace are skipped, so empty entries such as ';;' produce
            // nothing.
            if(separator != ch && !char.IsWhiteSpace(ch))
            {
              if('\0' == ch)
              {
                state = 11;
              }
              else if('=' == ch)
              {
                state = 3;
              }
              else
              {
                state = 2;
                this.buffer.NV(ch);
              }
            }
            break;
          case 2:
            if('=' == ch)
            {
              state = 3;
            }
            else if(allowKeyWithoutValue && separator == ch)
            {
              state = 12;
              pair.Name = TrimKey(this.buffer);
              pair.Value = StringUtil.ck(pair.Name);
            }
            else
            {
              this.buffer.NV(ch);
            }
            break;
          case 3:
            // A doubled '=' in a key stands for one '='; e.g. 'a==b=c' yields key 'a=b' and value
            // 'c'.
            if('=' == ch)
            {
              state = 2;
              this.buffer.NV('=');
            }
            else
            {
              // The current character is not consumed here; it falls through to the state-4 check
              // below in the same iteration and starts the value.
              pair.Name = TrimKey(this.buffer);
              pair.Value = StringUtil.ck(pair.Name);
              if(pair.Value == null || pair.Value.Length == 0)
              {
                throw SyntaxError();
              }
              if(!IsValidKey(pair.Value, separator))
              {
                throw ErrorFactory.q("ConnectionStringException", "Invalid connection string key name [{0}]", new object[] { pair.Value });
              }
              this.buffer.f(0);
              state = 4;
            }
            break;
          case 4:
          case 5:
          case 10:
            break;
          case 6:
            if('"' == ch)
            {
              state = 7;
            }
            else
            {
              if('\0' == ch)
              {
                throw SyntaxError();
              }
              this.buffer.NV(ch);
            }
            break;
          case 7:
            if('"' == ch)
            {
              state = 6;
              this.buffer.NV(ch);
            }
            else
            {
              // Quoted values stay untrimmed; state 10 then allows only whitespace before the
              // separator.
              pair.Description = GetValue(this.buffer, false);
              state = 10;
            }
            break;
          case 8:
            if('\'' == ch)
            {
              state = 9;
            }
            else
            {
              if('\0' == ch)
              {
                throw SyntaxError();
              }
              this.buffer.NV(ch);
            }
            break;
          case 9:
            if('\'' == ch)
            {
              state = 8;
              this.buffer.NV(ch);
            }
            else
            {
              pair.Description = GetValue(this.buffer, false);
              state = 10;
            }
            break;
          case 13:
            if('}' == ch)
            {
              state = 14;
            }
            else
            {
              if('\0' == ch)
              {
                throw SyntaxError();
              }
              this.buffer.NV(ch);
            }
            break;
          case 15:
            if('}' == ch)
            {
              state = 13;
            }
            else
            {
              this.buffer.NV('}');
              // A lone leading '}' becomes the first character of an unquoted value, and the
              // state-5 step below appends the current character.
              state = 5;
            }
            break;
          case 14:
            if('}' == ch)
            {
              state = 13;
              this.buffer.NV(ch);
            }
            else
            {
              pair.Description = GetValue(this.buffer, false);
              state = 10;
            }
            break;
          case 11:
            if(ch != '\0' && !char.IsWhiteSpace(ch))
            {
              throw SyntaxError();
            }
            break;
          default:
            throw SyntaxError();
        }

        if(state == 5)
        {
          if(separator == ch)
          {
            // This break leaves position on the separator, which the step at the end of the method
            // skips.
            break;
          }
          this.buffer.NV(ch);
        }
        else if(state == 4)
        {
          if('\'' == ch)
          {
            state = 8;
          }
          else if('"' == ch)
          {
            state = 6;
          }
          else if(allowBraces && '{' == ch)
          {
            state = 13;
          }
          else if(allowBraces && '}' == ch)
          {
            state = 15;
          }
          else if(separator != ch && '\0' != ch)
          {
            if(!char.IsWhiteSpace(ch))
            {
              state = 5;
              this.buffer.NV(ch);
            }
            else
            {
              // 'a= ;' gives an empty Description, while 'a=;' leaves it null.
              pair.Description = ""; // a blank value gives ""; a value that follows replaces it
            }
          }
          else
          {
            break;
          }
        }
        else if(state == 10 || state == 12)
        {
          if(!char.IsWhiteSpace(ch))
          {
            if(separator == ch)
            {
              break;
            }
            if('\0' != ch)
            {
              // Text after a closed quote, as in 'a="x"y', is a syntax error.
              throw SyntaxError();
            }
            state = 11;
          }
        }
        position++;
      }

      switch(state)
      {
        case 1:
        case 4:
        case 11:
          break;
        // A key with no '=' at end of input is accepted only in key-only mode.
        case 2:
          if(!allowKeyWithoutValue)
          {
            throw SyntaxError();
          }
          pair.Name = TrimKey(this.buffer);
          pair.Value = StringUtil.ck(pair.Name);
          pair.Description = null;
          break;
        case 6:
        case 8:
        case 13:
          throw SyntaxError();
        case 3:
          pair.Name = TrimKey(this.buffer);
          pair.Value = StringUtil.ck(pair.Name);
          if(pair.Value == null || pair.Value.Length <= 0)
          {
            throw SyntaxError();
          }
          break;
        case 5:
          // Unquoted values are trimmed on both sides, and one ending in a quote, such as a=b', is
          // rejected.
          pair.Description = GetValue(this.buffer, true);
          char last = pair.Description.Length > 0 ? pair.Description[pair.Description.Length - 1] : '\0';
          if('\'' == last || '"' == last)
          {
            throw SyntaxError();
          }
          break;
        case 7:
        case 9:
        case 10:
        case 14:
          pair.Description = GetValue(this.buffer, false);
          break;
        case 12:
          pair.Description = null;
          break;
        default:
          throw SyntaxError();
      }
      // Skips the separator the loop stopped on so the next call starts at the following entry.
      if(separator == ch && position < this.connectionString.Length)
      {
        position++;
      }
      return pair;
    }

    private Exception SyntaxError()
    {
      // The reported index is position when the error is raised: the offending character, or the
      // string length when input ran out.
      return ErrorFactory.q("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
    }

    static string TrimKey(TextBuilder text)
    {
      int end = text.k();
      while(0 < end && char.IsWhiteSpace(text.B(end - 1)))
      {
        end--;
      }
      return StringUtil2.t(text, 0, end);
    }

    static string GetValue(TextBuilder text, bool trim) 
    {
      int end = text.k();
      int start = 0;
      if(trim)
      {
        while(start < end && char.IsWhiteSpace(text.B(start)))
        {
          start++;
        }
        while(start < end && char.IsWhiteSpace(text.B(end - 1)))
        {
          end--;
        }
      }
      return StringUtil2.t(text, start, end);
    }

    /// <summary>
    /// Rejects null or empty keys, keys starting with the separator or whitespace, and keys
    /// containing a null character anywhere.
    /// </summary>
    static bool IsValidKey(string key, char c) 
    {
      return key != null && 0 < key.Length && c != key[0] && !char.IsWhiteSpace(key[0]) && -1 == key.IndexOf('\0');
    }
  }
}
