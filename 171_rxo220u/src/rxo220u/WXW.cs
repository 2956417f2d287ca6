/*
 * Splits a string into tokens, one per i call, after h loads it; i returns null once only
 * characters that WJO.i accepts remain. position and length persist between calls. i first steps
 * past the previous token, K zeroes length so the next i returns the same token again, and G
 * reports where the current token starts. A token is one of: a single delimiter, a symbol found by
 * WJO.Y or WJO.q, a run starting with '.' or a WJO.b character, a double-quoted string, a
 * single-quoted name, or otherwise a name run.
 */
namespace rxo220u {
  using rxo220u;

  internal sealed class WXW
  {
    private string source;
    private int position;
    private int length;
    private char current;

    public WXW() : this("")
    {
    }

    public WXW(string text)
    {
      this.h(text);
    }

    public void h(string text)
    {
      source = text;

      position = 0;
      length = 0;
    }

    public void K()
    {
      length = 0;
    }

    public int G()
    {
      int result = position;
      return result;
    }

    public string i()
    {
      current = '\x0000';

      // Adds the length of the token returned last time, so scanning resumes right after it; h and
      // K both leave length at 0.
      position += length;

      while (position < source.Length && WJO.i(source[position]))
      {
        position++;
      }

      string symbol, token, result;

      if (position >= source.Length)
      {
        result = null;
      }
      else
      {
        length = 0;

        if (this.IsDelimiter(source[position]))
        {
          length = 1;
        }
        else if ((symbol = WJO.Y(cuZ.l(source, position))).Length > 0 || (symbol = WJO.q(cuZ.l(source, position))).Length > 0)
        {
          length = symbol.Length;
        }
        else if ((current = source[position]) == '.' || WJO.b(current))
        {
          // After the first character the run takes more WJO.b characters and one '.'. It can then
          // take ':' with a name part, more WJO.b characters, and an 'E' with an optional sign and
          // further WJO.b characters.
          length++;

          while (position + length < source.Length && WJO.b(source[position + length]))
          {
            length++;
          }

          if (position + length < source.Length && source[position + length] == '.')
          {
            length++;
          }

          if (position + length < source.Length && source[position + length] == ':')
          {
            length++;

            while (position + length < source.Length && WJO.Y(cuZ.l(source, position + length)).Length <= 0 && !this.IsDelimiter(source[position + length]))
            {
              length++;

              // A '[' and a directly following '+' or '-' are taken in one step, so the sign is
              // consumed without the WJO.Y symbol check.
              if (position + length < source.Length && source[position + length] == '[')
              {
                length++;

                if (position + length < source.Length && ((current = source[position + length]) == '+' || current == '-'))
                {
                  length++;
                }
              }
            }
          }

          while (position + length < source.Length && WJO.b(source[position + length]))
          {
            length++;
          }

          if (position + length < source.Length && source[position + length] == 'E')
          {
            length++;

            if (position + length < source.Length && (source[position + length] == '+' || source[position + length] == '-'))
            {
              length++;
            }
          }

          while (position + length < source.Length && WJO.b(source[position + length]))
          {
            length++;
          }
        }
        else if ((current = source[position]) == '"')
        {
          length++;

          // For "a""b", the doubled quote is stepped over as a pair because a character still
          // follows it, so the token runs to the final quote and spans all six characters.
          while (position + length < source.Length && (source[position + length] != '\"' || (position + length + 2 < source.Length && source[position + length + 1] == '\"')))
          {
            length += source[position + length] == '"' ? 2 : 1;
          }

          if (position + length < source.Length && source[position + length] == '\"')
          {
            length++;
          }
        }
        else if ((current = source[position]) == '\x0027')
        {
          length++;

          while (position + length < source.Length && (source[position + length] != '\x0027' || (position + length + 2 < source.Length && source[position + length + 1] == '\x0027')))
          {
            length += source[position + length] == '\x0027' ? 2 : 1;
          }

          if (position + length < source.Length && source[position + length] == '\x0027')
          {
            length++;
          }

          // After the closing quote the token keeps taking characters that WJO.K accepts, stopping
          // at a symbol or a delimiter.
          while (position + length < source.Length && WJO.Y(cuZ.l(source, position + length)).Length <= 0 && WJO.K(source[position + length]) && !this.IsDelimiter(source[position + length]))
          {
            length++;

            if (position + length < source.Length && source[position + length] == '[')
            {
              length++;

              if (position + length < source.Length && ((current = source[position + length]) == '+' || current == '-'))
              {
                length++;
              }
            }
          }

          // A following '!' lets ScanName extend the token over what comes next.
          if (position + length < source.Length && source[position + length] == '!')
          {
            ScanName();
          }
        }
        else
        {
          ScanName();
        }

        // cuZ.m cuts out the token between position and position + length; position itself moves
        // only on the next call.
        token = cuZ.m(source, position, position + length);
        result = token;
      }
      return result;
    }

    /// <summary>
    /// Extends length until the end of the text, a WJO.Y symbol or a delimiter; it is also the
    /// fallback for any character that no other branch claims.
    /// </summary>
    private void ScanName()
    {
      while (position + length < source.Length && WJO.Y(cuZ.l(source, position + length)).Length <= 0 && !this.IsDelimiter(source[position + length]))
      {
        length++;

        if (position + length < source.Length && source[position + length] == '[')
        {
          length++;

          if (position + length < source.Length && ((current = source[position + length]) == '+' || current == '-'))
          {
            length++;
          }
        }
      }
    }

    /// <summary>
    /// Space counts as a delimiter, so it ends a name and comes back as its own token unless WJO.i
    /// skips it.
    /// </summary>
    private bool IsDelimiter(char ch)
    {
      bool result;
      if (ch == '(' || ch == ')' || ch == '{' || ch == '}' || ch == ';' || ch == ',' || ch == ' ')
      {
        result = true;
      }
      else
      {
        result = false;
      }
      return result;
    }
  }
}
