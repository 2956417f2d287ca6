/*
 * Turns a plain value into a key{content} form and reverses that again. TryParseValue transforms
 * the input according to a key, which defaults to EncryptedPrefix when it is empty, and then wraps
 * the result under that key. TryParseSegment splits a key{content} or key(content) string and
 * applies the matching reverse call. SplitTag is the shared parser, and WrapValue also uses it to
 * strip any existing tag before re-wrapping. Any exception from the transforms becomes a false
 * return with output left empty.
 */
using System;

namespace DataProvider
{
  /// <summary>
  /// Wraps values in a format tag and encodes or encrypts them,
  /// and unwraps and decodes such tagged values again.
  /// </summary>
  internal sealed class ValueParser
  {
    #region Public Segment

    /// <summary>
    /// DefaultTag is the tagPrefix given to Cipher by the two default entry points. EncryptedPrefix
    /// doubles as the key used when none is given.
    /// </summary>
    private static string DefaultTag = "_melmetro_";
    private static string EncryptedPrefix = "encrypted-dp";
    private static string EncodedPrefix = "encoded-b64";

    public static bool TryParseWithDefaults(string input, string userKey, out string output)
    {
      return TryParseValue(input, DefaultTag, userKey, out output);
    }
    public static bool TryParseValue(string input, string tagPrefix, string userKey, out string output)
    {
      output = String.Empty;

      // Because the key is filled in here, WrapValue below always receives a non-empty key from
      // this path.
      if (String.IsNullOrEmpty(userKey))
      {
        userKey = EncryptedPrefix;
      }

      try
      {
        string i;

        if (String.Equals(EncodedPrefix, userKey, StringComparison.InvariantCultureIgnoreCase))
        {
          i = StringUtil.IO(input);
        }
        else if (String.Equals(EncryptedPrefix, userKey, StringComparison.InvariantCultureIgnoreCase))
        {
          i = Cipher.B(input, tagPrefix, true);
        }
        else
        {
          // For an unrecognised key the input passes through untransformed. Example: key "k" and
          // input "abc" give "k{abc}".
          i = input;
        }

        output = WrapValue(i, userKey);
        return true;
      }
      catch (System.Exception)
      {
        return false;
      }

    }

    public static bool TryExtractName(string input, out string output)
    {
      return TryParseSegment(input, DefaultTag, out output);
    }
    public static bool TryParseSegment(string input, string tagPrefix, out string output)
    {
      output = String.Empty;

      string userKey;
      string content = SplitTag(input, out userKey);

      // Untagged input yields no key, so it is treated as encrypted by default.
      if (String.IsNullOrEmpty(userKey))
      {
        userKey = EncryptedPrefix;
      }

      try
      {
        if (String.Equals(EncodedPrefix, userKey, System.StringComparison.InvariantCultureIgnoreCase))
        {
          output = StringUtil.Ij(content);
        }
        else if (String.Equals(EncryptedPrefix, userKey, System.StringComparison.InvariantCultureIgnoreCase))
        {
          output = Cipher.j(content, tagPrefix, true);
        }
        else
        {
          // For any other key the full input, tag included, is returned rather than the split
          // content.
          output = input;
        }

        return true;
      }
      catch (System.Exception)
      {
        return false;
      }

    }
    public static bool IsPersisted(ConnectionContext context, string name)
    {
      if (name == null)
      {
        return false;
      }
      // A "_persist_" prefix, matched in any case, is enough. Otherwise spaces are removed before
      // the context checks, so "Pass word" is checked as "Password".
      if (name.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase))
      {
        return true;
      }
      name = name.Replace(" ", "");
      return context.IsReservedProperty(name) || context.IsRequiredConnectionProperty(name);
    }
    public static bool HasName(string input)
    {
      string userKey;
      SplitTag(input, out userKey);
      // True only when SplitTag found non-empty text before the opening bracket.
      return !String.IsNullOrEmpty(userKey);
    }
    #endregion

    #region Private Segment

    private static string WrapValue(string input, string userKey)
    {
      if (String.IsNullOrEmpty(userKey))
      {
        return input;
      }

      string existingKey;
      // Any existing tag is dropped first, so "old{abc}" with key "k" becomes "k{abc}".
      string content = SplitTag(input, out existingKey);
      return userKey + "{" + content + "}";
    }
    private static string SplitTag(string toDecompose_startsWithUserKey, out string userKeyToUse)
    {
      userKeyToUse = null;

      if (!String.IsNullOrEmpty(toDecompose_startsWithUserKey))
      {
        string trimmed = toDecompose_startsWithUserKey.Trim();
        string lead33char_1 = null;
        string tail33char_2 = null;

        // Only a trailing ")" or "}" selects the bracket pair, and the input can end in just one
        // of them.
        if (trimmed.EndsWith(")"))
        {
          lead33char_1 = "(";
          tail33char_2 = ")";
        }
        if (trimmed.EndsWith("}"))
        {
          lead33char_1 = "{";
          tail33char_2 = "}";
        }

        if (!String.IsNullOrEmpty(lead33char_1) && !String.IsNullOrEmpty(tail33char_2))
        {
          int locFirst = trimmed.IndexOf(lead33char_1);
          // A bracket at index 0 means there is no key, so the input comes back unchanged.
          if (locFirst > 0)
          {
            userKeyToUse = trimmed.Substring(0, locFirst).Trim();
            // TrimStart and TrimEnd remove repeated brackets, so "k((a))" yields "a".
            string f = trimmed.Substring(locFirst, trimmed.Length - locFirst).TrimStart(lead33char_1.ToCharArray()).TrimEnd(tail33char_2.ToCharArray()).Trim();
            if (String.IsNullOrEmpty(f))
            {
              return null;
            }
            else if (f.Length > 2 && f[0] == '"' && f[f.Length - 1] == '"')
            {
              return f.Substring(1, f.Length - 2);
            }
            else
            {
              return f;
            }
          }
        }
      }

      return toDecompose_startsWithUserKey;
    }
    #endregion

    #region Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    public ValueParser() { }

    #endregion
  }
}
