/*
 * Parses an Oracle-style parameter string of KEY=value pairs into named entries.
 * ParameterTokenizer splits the text into words and the single-character tokens =, (, ) and ".
 * Parse reads the pairs, and GetValue decides each value's shape: a quoted string, a list of
 * (NAME=value) tuples read by ParseArray, or a single word. Keys are upper-cased and looked up
 * with GetEntry. Any token mismatch throws through Error, with the whole input in the message.
 */
using System;

namespace QueryEngine
{
  internal sealed class OracleParameterParser
  {
    private string str;

    private ItemList<string> keyList;
    private SyncHashtable<string, NamedValue> keyValues;

    /// <summary>
    /// Each call replaces the previous keys and entries. "SERVICE=(HOST=a)(PORT=1)" stores SERVICE
    /// with a list of two NamedValues, HOST=a and PORT=1.
    /// </summary>
    public void Parse(string connString)
    {
      str = connString;

			// initialize key value store
			keyList = new ItemList<string>();
			keyValues = new SyncHashtable<string, NamedValue>();

			ParameterTokenizer tknz = new ParameterTokenizer(connString);

			string key;
			object value;

			// Stops at end of input (null) or at an empty token, which the tokenizer returns when
			// only whitespace is left.
			while ((key = tknz.NextToken()) != null &&
      key.Length > 0)
			{
				Match("=", tknz);
				value = GetValue(tknz);
				// A key with no value after = ends the parse without being stored.
				if (value == null)
					break;
				NamedValue parm = new NamedValue(key.ToUpper(), value);
				keyList.Add(parm.GetName());
				keyValues.Put(parm.GetName(), parm);
			}
    }

    public NamedValue GetEntry(string key)
    {
			return keyValues.Get(key);
		}

    /// <summary>
    /// Reads (NAME=value) groups while the next token is "(". Values may themselves be lists, since
    /// GetValue recurses.
    /// </summary>
    private JsonArray ParseArray(ParameterTokenizer tknz)
    {
      JsonArray list = new JsonArray();
      for (; ; )
      {
        Match("(", tknz);

        string name = tknz.NextToken();

        Match("=", tknz);

        object value = GetValue(tknz);

        Match(")", tknz);

        NamedValue parm = new NamedValue(name.ToUpper(), value);

				list.Add(parm);

        string sep = tknz.PeekToken();
        if (sep == null || !sep.Equals("("))
          break;
      }
      return list;
    }

    private object GetValue(ParameterTokenizer tknz)
    {
      string type = tknz.PeekToken();
      if (StringUtil.wF(type))
        return null;

      if (type.Equals("\""))
        return GetArrayAsString(tknz);

      if (type.Equals("("))
        return ParseArray(tknz);

      return tknz.NextToken();
    }

    /// <summary>
    /// Consumes the opening quote and joins tokens until the closing one. The tokenizer drops
    /// whitespace, so "a b" becomes "ab". Input that ends before a closing quote reaches Match,
    /// which throws.
    /// </summary>
    private string GetArrayAsString(ParameterTokenizer tknz)
    {
			SqlBuilder sb = new SqlBuilder();
      tknz.NextToken();
      string type;
      while (true)
      {
        type = tknz.PeekToken();
        if (StringUtil.wF(type))
          Match("\"", tknz);

        if (type.Equals("\""))
        {
          tknz.NextToken();
          return sb.ToString();
        }
        tknz.NextToken();
        sb.Py(type);
      }
    }

    /// <summary>
    /// Consumes one token and throws a message naming the expected token, the found token and the
    /// position after the read.
    /// </summary>
    private void Match(string s, ParameterTokenizer tknz)
    {
      string tok = tknz.NextToken();
      if (tok == null || !tok.Equals(s))
      {
        string[] items = new string[3] { s, tok, string.Concat(tknz.GetPosition()) };
				this.Error(StringUtil.wn("Expected {0} but found {1} instead at position {2}.", items));
			}
    }

    private void Error(string msg)
    {
      throw new Exception("Malformed Oracle Parameters: " + str + "\r\n " + msg);
    }

    internal sealed class ParameterTokenizer
    {
      private string str;
      private int position;
      private SqlBuilder sb;

      public ParameterTokenizer(string s)
      {
        this.str = s;
        this.position = 0;
        this.sb = new SqlBuilder();
      }

      /// <summary>
      /// Restores the position after reading, so the next NextToken returns the same token.
      /// </summary>
      public string PeekToken()
      {
        int pos = position;
        string next = NextToken();
        position = pos;
        return next;
      }

      /// <summary>
      /// Returns null at end of input. Leading whitespace is skipped and whitespace after a word
      /// ends it. The characters =, (, ) and " are tokens on their own; when one is met after a
      /// word it ends the word without being consumed, so "HOST=a" yields HOST, = and a.
      /// </summary>
      public string NextToken()
      {
        if (position >= str.Length)
          return null;

        char currentChar;
        while (position < str.Length)
        {
          currentChar = str[position];
          if (currentChar == ' ' ||
              currentChar == '\r' ||
              currentChar == '\n' ||
              currentChar == '\t')
          {
            // whitespace ends the current word; otherwise walk past it
            if (sb.C() > 0)
              break;
            position++;
          }
					else if (currentChar == '=' ||
              currentChar == '(' ||
              currentChar == ')' ||
              currentChar == '"')
					{
						if (sb.C() == 0)
						{
							sb.Py(currentChar);
							position++;
						}
						break;
					}
					else
					{
						#region default
						sb.Py(currentChar);
            position++;
            #endregion

          }
        }

        string result = sb.ToString();
        sb.W(0);
        return result;
      }

      public int GetPosition()
      {
        return position;
      }
    }
  }

  internal sealed class NamedValue
  {
    private string key;
    private object value;

    public NamedValue(string k, object v)
    {
      key = k;
      value = v;
    }

    public string GetName()
    {
      return key;
    }

    public bool IsString()
    {
      return value is string;
    }

    public int GetTupleCount()
    {
      if (value is JsonArray)
        return ((JsonArray)value).Y();
      return 0;
    }

    public NamedValue GetTupleItem(int i)
    {
      return (NamedValue)((JsonArray)value).Q(i);
    }

    public string GetStringValue()
    {
      if (value is string)
        return (string)value;
      return null;
    }
  }
}
