/*
 * Trims characters from one or both ends of a string. The first argument picks the mode: LEADING,
 * TRAILING or BOTH as matched by StringUtil.tA, and anything else throws. With two arguments the
 * second is the text and a space is trimmed. With three, the second is the set of characters and
 * the third is the text. TrimLeft, TrimRight and TrimBoth treat that set as single characters, in
 * any order, not as a substring.
 */
namespace DataProvider
{
  internal class TrimFunction : ScalarFunction
  {
    private static int Leading = 0;
    private static int Trailing = 1;
    private static int Both = 2;

    public TrimFunction() : base("TRIM", 0x10, 1, 3)
    {
    }

    public override object Evaluate(FormulaContext context, object[] args)
    {
      this.ValidateArguments(args);
      string text = null;
      string chars = " ";
      int mode = Both;
      string position = Functions.ReadString(args[0], null);
      if (StringUtil.tA("LEADING", position))
      {
        mode = Leading;
      }
      else if (StringUtil.tA("TRAILING", position))
      {
        mode = Trailing;
      }
      else
      {
        if (!StringUtil.tA("BOTH", position))
        {
          throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.", new object[0]), new object[0]);
        }
        mode = Both;
      }
      // A single argument leaves text null; two or three fill it as below.
      if (args.Length == 2)
      {
        text = Functions.ReadString(args[1], null);
      }
      else if (args.Length == 3)
      {
        chars = Functions.ReadString(args[1], null);
        text = Functions.ReadString(args[2], null);
      }
      if (StringUtil.vO(text))
      {
        return "";
      }
      if (mode == Leading)
      {
        // A null character set from a three-argument call falls back to a single space.
        return ((chars == null) ? TrimLeft(" ", text) : TrimLeft(chars, text));
      }
      if (mode == Trailing)
      {
        return ((chars == null) ? TrimRight(" ", text) : TrimRight(chars, text));
      }
      return ((chars == null) ? TrimBoth(" ", text) : TrimBoth(chars, text));
    }

    /// <summary>
    /// Scans forward while the char at startIndex is in the set, then backward while the char
    /// before length is, never crossing startIndex, so length acts as an exclusive end index, not a
    /// count. With set "xy" and text "xyxabcyx", startIndex stops at 3 and length at 6, leaving
    /// indices 3 to 5, "abc", for StringSlicer.g.
    /// </summary>
    private static string TrimBoth(string chars, string text)
    {
      char[] chArray = chars.ToCharArray();
      int startIndex = 0;
      int length = text.Length;
      bool flag = true;
      while ((startIndex < length) && flag)
      {
        flag = false;
        for (int i = 0; i < chArray.Length; i++)
        {
          if (text[startIndex] == chArray[i])
          {
            flag = true;
            startIndex++;
            break;
          }
        }
      }
      flag = true;
      while ((length > startIndex) && flag)
      {
        flag = false;
        for (int j = 0; j < chArray.Length; j++)
        {
          if (text[length - 1] == chArray[j])
          {
            flag = true;
            length--;
            break;
          }
        }
      }
      // If nothing matched, the same text instance is returned without slicing.
      if ((startIndex <= 0) && (length >= text.Length))
      {
        return text;
      }
      return StringSlicer.g(text, startIndex, length);
    }

    /// <summary>
    /// Same forward scan as TrimBoth; the end stays at text.Length.
    /// </summary>
    private static string TrimLeft(string chars, string text)
    {
      char[] chArray = chars.ToCharArray();
      int startIndex = 0;
      int length = text.Length;
      bool flag = true;
      while ((startIndex < length) && flag)
      {
        flag = false;
        for (int i = 0; i < chArray.Length; i++)
        {
          if (text[startIndex] == chArray[i])
          {
            flag = true;
            startIndex++;
            break;
          }
        }
      }
      if (startIndex > 0)
      {
        return StringSlicer.g(text, startIndex, length);
      }
      return text;
    }

    /// <summary>
    /// Same backward scan as TrimBoth with startIndex fixed at 0; an all-trimmable text ends with
    /// length 0.
    /// </summary>
    private static string TrimRight(string chars, string text)
    {
      char[] chArray = chars.ToCharArray();
      int startIndex = 0;
      int length = text.Length;
      bool flag = true;
      while ((length > startIndex) && flag)
      {
        flag = false;
        for (int i = 0; i < chArray.Length; i++)
        {
          if (text[length - 1] == chArray[i])
          {
            flag = true;
            length--;
            break;
          }
        }
      }
      if (length < text.Length)
      {
        return StringSlicer.g(text, startIndex, length);
      }
      return text;
    }
  }
}
