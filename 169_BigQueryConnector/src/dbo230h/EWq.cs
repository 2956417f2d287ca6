/*
 * Rewrites a query by replacing '@name' and '?' markers with literal values from the parameter
 * collection, so the text can be sent with no separate parameter binding. T scans the query one
 * character at a time and hands each special character to a Read method, which consumes one
 * construct (string, backtick identifier, comment or marker), appends it to the shared output
 * builder and leaves the shared position just past it. Strings, quoted identifiers and comments
 * are copied verbatim, so markers inside them are not bound. BindParameter renders each bound
 * value according to its type code.
 */
using System;
namespace dbo230h
{
internal class EWq {

  private string query;
  /// <summary>
  /// Index of the next unread character in query; every Read method advances it past what it
  /// consumed.
  /// </summary>
  private int position;
  /// <summary>
  /// One-based count of '?' markers, so the third '?' binds the third parameter.
  /// </summary>
  private int parameterIndex;
  private KKl output;
  private hqa parameters;
  /// <summary>
  /// When set, parameters with type code 16 are written exactly as given, with no quoting or
  /// escaping.
  /// </summary>
  private bool passRawValues;

  public EWq(string query, hqa parameters, bool passRawValues)
  {
    this.query = query;
    position = 0;
    parameterIndex = 1;
    this.output = new KKl();
    this.parameters = parameters;
    this.passRawValues = passRawValues;
  }

  public string T()
  {
    char current;
    string result;
    // With no parameters the query is returned as is, so none of the scanning checks (such as the
    // unterminated-string error) run.
    if (parameters == null || parameters.B() == 0)
    {
      result = query;
    }
    else
    {
      while (!AtEnd())
      {
        current = query[position];
        if (current == '@')
        {
          this.ReadNamedParameter();
        }
        else
        {
          if (current == '?')
          {
            ReadPositionalParameter();
          }
          else
          {
            if (current == '`')
            {
              ReadQuotedIdentifier();
            }
            else
            {
              if (current == '"')
              {
                this.ReadString('"');
              }
              else
              {
                if (current == '\'')
                {
                  this.ReadString('\'');
                }
                else
                {
                  if (current == '/')
                  {
                    ReadSlash();
                  }
                  else
                  {
                    if (current == '-')
                    {
                      ReadDash();
                    }
                    else
                    {
                      if (current == '#')
                      {
                        ReadHashComment();
                      }
                      else
                      {
                        // Any other character is copied unchanged and scanning moves on.
                        position++;
                        this.output.at(current);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

      result = this.output.ToString();
    }

    return result;
  }

  /// <summary>
  /// Walks the parameters in order with a one-based index and writes the first match into the
  /// output, then returns; if nothing matches it throws, so an unknown marker fails the whole
  /// rewrite.
  /// </summary>
  private void BindParameter(string name, int ordinal)
  {
    int index = 1;
    using (var enumerator = parameters.P())
    {
      while (enumerator.MoveNext())
      {
        hqN parameter = enumerator.Current;
        // Named markers pass ordinal -1 and so match by name only; positional markers match by
        // name or position, e.g. the second '?' looks for name "2" or index 2, whichever comes
        // first.
        bool matches = aa.PV(name, parameter.d()) || ordinal > 0 && index == ordinal;
        index++;

        if (matches)
        {
          // A parameter with no value becomes the bare keyword null.
          if (parameter.J() == null)
          {
            this.output.at("null");
          }
          else
          {
            string value;
            value = parameter.B();
            if (this.passRawValues && parameter.c() == 16)
            {
              this.output.at(value);
            }
            else
            {
              // Codes listed first are written unquoted; the three date codes parse the value with
              // Pa.N and write it in single quotes; anything else becomes a quoted, escaped
              // string.
              switch (parameter.c())
              {
                case 2:
                case 3:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                  {
                    this.output.at(value);
                    break;
                  }

                case 6:
                  {
                    Pa date;
                    date = Pa.N(value, "UNIX");
                    this.output.at("'");
                    this.output.at(date.F("", true));
                    this.output.at("'");
                    break;
                  }

                case 5:
                  {
                    Pa date;
                    date = Pa.N(value, "UNIX");
                    this.output.at("'");
                    this.output.at(date.yj("yyyy-MM-dd"));
                    this.output.at("'");
                    break;
                  }

                case 17:
                  {
                    Pa date;
                    date = Pa.N(value, "UNIX");
                    this.output.at("'");
                    this.output.at(date.yj(""));
                    this.output.at("'");
                    break;
                  }

                default:
                  {
                    this.output.at("'");
                    // Backslashes are doubled before quotes are escaped, so the backslash added
                    // before a quote is not doubled again: it's becomes 'it\'s'.
                    this.output.at(value.Replace("\\", "\\\\").Replace("'", "\\'"));
                    this.output.at("'");
                    break;
                  }
              }
            }
          }

          return;
        }
      }
    }

    throw new PP("BigQuery", "Could not bind parameter " + name + " in passthrough query");
  }

  private void ReadNamedParameter()
  {
    position++;
    if (AtEnd())
    {
      this.output.at('@');
    }
    else
    {
      char current = ' ';
      KKl nameBuilder;
      nameBuilder = new KKl();
      // A name is the run of letters and digits after '@', so "@user_id" binds "user" and leaves
      // "_id" as plain text.
      while (!AtEnd())
      {
        current = query[position];
        if (!char.IsLetterOrDigit(current))
        {
          break;
        }

        nameBuilder.at(current);
        position++;
      }

      string name;
      name = nameBuilder.ToString();
      if (aa.SZ(name))
      {
        this.output.at("@");
        this.output.at(current);
      }
      else
      {
        BindParameter(name, -1);
      }
    }
  }

  private void ReadPositionalParameter()
  {
    position++;
    // The counter is used both as the name, in string form, and as the ordinal.
    BindParameter(parameterIndex + "", parameterIndex);
    parameterIndex++;
  }

  private void ReadString(char quote)
  {
    position++;
    this.output.at(quote);
    // After the opening quote, two more of the same quote mean a triple-quoted string, which ends
    // only at three quotes in a row; otherwise a single quote ends it.
    string doubled = quote + "" + quote;
    string tripled = quote + "" + quote + quote;
    bool triple = false;
    bool escaped;
    if (this.TryConsume(doubled))
    {
      triple = true;
      this.output.at(doubled);
    }

    escaped = false;
    while (!AtEnd())
    {
      // A backslash escapes the next character, which is copied without being checked as a closing
      // quote.
      if (escaped)
      {
        escaped = false;
        CopyChar();
      }
      else
      {
        if (triple && this.TryConsume(tripled))
        {
          this.output.at(tripled);
          return;
        }

        if (!triple && TryConsume(quote))
        {
          this.output.at(quote);
          return;
        }

        if (TryConsume('\\'))
        {
          this.output.at("\\");
          escaped = true;
        }
        else
        {
          CopyChar();
        }
      }
    }

    // Reaching the end of the query inside a string is an error rather than an implicit close.
    throw new PP("BigQuery", "Could not process passthrough query: string was not terminated before query ended");
  }

  private void ReadQuotedIdentifier()
  {
    position++;
    this.output.at('`');
    // Everything up to the next backtick is copied; there is no escape form inside identifiers.
    while (!AtEnd())
    {
      if (TryConsume('`'))
      {
        this.output.at('`');
        return;
      }

      CopyChar();
    }

    throw new PP("BigQuery", "Could not process passthrough query: quoted identifier was not terminated before query ended");
  }

  private void ReadDash()
  {
    position++;
    this.output.at("-");
    // A lone '-' is copied as an operator; only "--" starts a comment.
    if (!TryConsume('-'))
    {
      return;
    }

    this.output.at("-");
    // The comment runs to and includes the first '\r' or '\n'; at the end of the query it simply
    // stops, with no error.
    while (!AtEnd())
    {
      if (TryConsume('\r'))
      {
        this.output.at('\r');
        return;
      }

      if (TryConsume('\n'))
      {
        this.output.at('\n');
        return;
      }

      CopyChar();
    }
  }

  private void ReadHashComment()
  {
    position++;
    this.output.at("#");
    // Same line-comment rule as "--": copy through the first line break, or stop quietly at the
    // end of the query.
    while (!AtEnd())
    {
      if (TryConsume('\r'))
      {
        this.output.at('\r');
        return;
      }

      if (TryConsume('\n'))
      {
        this.output.at('\n');
        return;
      }

      CopyChar();
    }
  }

  private void ReadSlash()
  {
    position++;
    this.output.at('/');
    if (!TryConsume('*'))
    {
      return;
    }

    this.output.at("*");
    while (!AtEnd())
    {
      if (this.TryConsume("*/"))
      {
        this.output.at("*/");
        return;
      }

      CopyChar();
    }

    throw new PP("BigQuery", "Could not process passthrough query: block comment was not terminated before end of query");
  }

  private void CopyChar()
  {
    char current = query[position];
    this.output.at(current);
    position++;
  }

  private bool AtEnd()
  {
    bool atEnd = position == query.Length;
    return atEnd;
  }

  private bool TryConsume(char expected)
  {
    bool consumed;
    if (!AtEnd() && query[position] == expected)
    {
      position++;
      consumed = true;
    }
    else
    {
      consumed = false;
    }

    return consumed;
  }

  private bool TryConsume(string expected)
  {
    // Compares on a scratch index and moves position only on a full match, so a partial match such
    // as "*" without "/" consumes nothing.
    int index = position;
    for (int i = 0; i < expected.Length; i++)
    {
      if (index >= query.Length)
      {
        return false;
      }

      if (expected[i] != query[index])
      {
        return false;
      }

      index++;
    }

    position = index;
    return true;
  }
}

}
