/*
 * Represents one key=value fact and parses a fact string such as size=10;perm="r;w" into a list of
 * facts. ParseFactsDelimited scans the text with a two-state machine. When any key looks like a
 * numbered piece (ending in "*" or containing "*0"), MergeSplitFacts groups the pieces by base
 * name, orders them with SortByKey, and joins and decodes their values with DecodeExtendedValue.
 * HasFact and FindFactValue look keys up through StringHelper.sj.
 */
using System;
using DataProvider;

namespace DataProvider
{
  internal sealed class MlstFact
  {

    public MlstFact(String key, String value)
    {
      this.key = key;
      this.value = value;
    }

    public String GetKey()
    {
      return this.key;
    }

    public String GetValue()
    {
      return this.value;
    }

    public bool KeyMatches(String name)
    {
      return StringHelper.sj(name, this.key);
    }

    /// <summary>
    /// Returns chars from start up to end. Whitespace is optionally trimmed first, and then at most
    /// one leading and one trailing double quote are removed, each independently; a value of "a b"
    /// with spaces around it becomes a b.
    /// </summary>
    private static String Slice(char[] chars, 
        int start, 
        int end, 
        bool trim, 
        bool unquote)
    {
      if (trim)
      {
        for (;(start < chars.Length && char.IsWhiteSpace(chars[start]));)
        {
          start++;
        }

        for (;(end > start && char.IsWhiteSpace(chars[end - 1]));)
        {
          end--;
        }

      }

      if (unquote)
      {
        if ((start < end && chars[start] == '"'))
        {
          start++;
        }

        if ((start < end && chars[end - 1] == '"'))
        {
          end--;
        }

      }

      return new String(chars, start, end - start);
    }

    public static ItemList ParseFacts(String text)
    {
      ItemList facts = ParseFactsDelimited(text, ';');
      return facts;
    }

    /// <summary>
    /// State 0 collects a key up to '=' and starts over after any ';'. State 1 collects the value
    /// up to the separator, ignoring separators inside double quotes. A value still open at the end
    /// of the text is added, so a trailing separator is optional, and a key with no '=' is dropped.
    /// Null or empty text gives an empty list.
    /// </summary>
    public static ItemList ParseFactsDelimited(String text, char separator)
    {
      ItemList facts = new ItemList();
      bool hasSplitKeys = false;
      int state = 0;
      int tokenStart = 0;
      int pos = 0;
      String key = "";
      String value = "";
      bool inQuotes = false;
      char[] chars = new char[0];
      if (text != null && text.Length > 0)
      {
        chars = text.ToCharArray();
      }

      tokenStart = pos = 0;
      for (;(pos < chars.Length);)
      {
        char ch = chars[pos];
        switch (state)
        {
          case 0:
            if (ch == ';')
            {
              tokenStart = pos + 1;
            }
            else
            {
              if (ch == '=')
              {
                key = Slice(chars, tokenStart, pos, true, false);
                tokenStart = pos + 1;
                state = 1;
                if (key.EndsWith("*", StringComparison.Ordinal) || key.Contains("*0"))
                {
                  hasSplitKeys = true;
                }

              }

            }

            break;
          case 1:
            if (ch == '"')
            {
              inQuotes = !inQuotes;
            }
            else
            {
              if ((ch == separator && !inQuotes))
              {
                value = Slice(chars, tokenStart, pos, true, true);
                facts.Add(new MlstFact(key, value));
                tokenStart = pos + 1;
                state = 0;
              }

            }

            break;
        }

        pos++;
      }

      if (state == 1)
      {
        value = Slice(chars, tokenStart, pos, true, true);
        facts.Add(new MlstFact(key, value));
      }

      if (hasSplitKeys)
      {
        facts = MergeSplitFacts(facts);
      }

      return facts;
    }

    /// <summary>
    /// Repeatedly takes the first remaining fact. A key without "*" passes straight through;
    /// otherwise every remaining fact with the same base name is pulled out, sorted by full key and
    /// replaced by one fact under the base name. Merged facts therefore appear where their first
    /// piece stood: name*1 and name*0 become one fact named name, decoded from name*0's value
    /// followed by name*1's.
    /// </summary>
    private static ItemList MergeSplitFacts(ItemList facts)
    {
      ItemList merged = new ItemList();
      for (;facts.Count > 0;)
      {
        MlstFact fact = (MlstFact)facts[0];
        if (!fact.key.Contains("*"))
        {
          merged.Add(fact);
          facts.RemoveAt(0);
          continue;
        }

        String baseKey = BaseName(fact.key);
        ItemList parts = new ItemList();
        int count = facts.Count;
        for (int i = 0; (i < count); i++)
        {
          String otherKey = ((MlstFact)facts[i]).key;
          if (baseKey.Equals(BaseName(otherKey)))
          {
            parts.Add(facts[i]);
            // Removing at i shifts the list left, so count and i step back and the same index is
            // checked again.
            facts.RemoveAt(i);
            count--;
            i--;
          }

        }

        SortByKey(parts);
        merged.Add(new MlstFact(baseKey, DecodeExtendedValue(parts)));
      }

      return merged;
    }

    /// <summary>
    /// Returns the text before the first "*"; a key that starts with "*" is returned whole, because
    /// the index must be above 0.
    /// </summary>
    private static String BaseName(String key)
    {
      int star = key.IndexOf('*');
      if (star > 0)
      {
        key = StringHelper.yN(key, 0, star);
      }

      return key;
    }

    /// <summary>
    /// Exchange sort, ascending by ordinal key comparison, done in place through SetAt.
    /// </summary>
    private static void SortByKey(ItemList facts)
    {
      for (int i = 0; (i < (facts.Count - 1)); i++)
      {
        int j = i + 1;
        for (;(j < facts.Count);)
        {
          String left = ((MlstFact)facts[i]).GetKey();
          String right = ((MlstFact)facts[j]).GetKey();
          if (String.Compare(left, right, StringComparison.Ordinal) > 0)
          {
            Object swap = facts[i];
            facts.SetAt(facts[j], i);
            facts.SetAt(swap, j);
          }

          j++;
        }

      }

    }

    /// <summary>
    /// Joins the piece values and, when the first single quote is past index 0 and a second one
    /// follows it, strips the charset'language' prefix and uses that charset for the output text.
    /// Each '%' followed by at least two bytes is replaced by the byte BerBuffer.W returns for
    /// those two bytes; every other byte is copied as is.
    /// </summary>
    private static String DecodeExtendedValue(ItemList facts)
    {
      String joined = "";
      String charset = "";
      String language = "";
      int i = 0;
      for (;i < facts.Count;)
      {
        joined += ((MlstFact)facts[i]).GetValue();
        i++;
      }

      int firstQuote = joined.IndexOf('\'', 0);
      int secondQuote = joined.IndexOf('\'', firstQuote + 1);
      if ((firstQuote > 0 && secondQuote > firstQuote))
      {
        charset = StringHelper.yN(joined, 0, firstQuote);
        language = StringHelper.yN(joined, firstQuote + 1, secondQuote);
        joined = StringHelper.ss(joined, secondQuote + 1);
      }

      byte[] bytes = StringHelper.wr(joined);
      ByteBuffer buffer = new ByteBuffer();
      buffer.WithEncoding(charset);
      int pos = 0;
      for (;pos < bytes.Length;)
      {
        byte current = bytes[pos++];
        if (current == '%' && pos + 1 < bytes.Length)
        {
          current = BerBuffer.W(bytes, pos);
          pos += 2;
        }

        buffer.AppendByte(current);
      }

      String result = buffer.GetText();
      return result;
    }

    public static bool HasFact(ItemList facts, String name)
    {
      for (int i = 0; (i < facts.Count); i++)
      {
        MlstFact fact = (MlstFact)facts[i];
        if (fact.KeyMatches(name))
        {
          return true;
        }

      }

      return false;
    }

    /// <summary>
    /// Returns the first matching fact's value, or "" when none matches, so a missing fact and an
    /// empty value look the same; HasFact tells them apart.
    /// </summary>
    public static String FindFactValue(ItemList facts, String name)
    {
      for (int i = 0; (i < facts.Count); i++)
      {
        MlstFact fact = (MlstFact)facts[i];
        if (fact.KeyMatches(name))
        {
          return fact.GetValue();
        }

      }

      return "";
    }



    /// <summary>
    /// The value is wrapped in double quotes without escaping any quotes it contains.
    /// </summary>
    public override String ToString()
    {
      return (this.key + ("=\"" + (this.value + "\"")));
    }

    private String key = "";
    private String value = "";
  }
}
