/*
 * Implements a family of attribute formatters that each turn an attribute's string value, plus
 * optional string arguments, into one output string. Each also returns a fixed description block
 * from GetDescription listing its inputs, defaults and output. Most derive from
 * AttributeFormatterBase or SingleAttributeFormatterBase and override Format(value, args), while
 * PrintFormatter implements IFormatter directly and receives the whole values array through
 * Evaluate. Bad or missing arguments are mostly reported by throwing CacheException, with
 * StringUtil.TD(this) or a fixed word as its first argument. Several classes only add an empty
 * constructor over another formatter type.
 */
using System;

namespace CodeMessages
{
  /// <summary>
  /// Joins every value of a multi-valued attribute into one string; unlike the other formatters
  /// here it works on the full values array through Evaluate rather than on a single value.
  /// </summary>
  internal class PrintFormatter : IFormatter
  {
    public PrintFormatter ()
    {
    }
    
    /// <summary>
    /// The title embeds the literal name print rather than the result of StringUtil.TD, so it stays
    /// the same for any instance.
    /// </summary>
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | print([delim])]' desc='Returns a string with all the values of the attribute concatenated using the specified delimiter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='delim' desc='The optional delimiter to separate values with. Default is a comma.' default=','/><output desc='The concatenated values.'/></rsb:info>";
      return info;
    }
    
    public string Evaluate (string[] values, string[] args)
    {
      // A null or empty values array is rejected, so an attribute with no values never yields an
      // empty string from this formatter.
      if (values == null || values.Length < 1) throw new CacheException (StringUtil.TD (this), "Attribute value is required.");
      string delim = ",";
      // Only the first argument is used as the delimiter and extra arguments are ignored; an
      // empty-string argument joins the values with nothing between them.
      if (args != null && args.Length > 0) delim = args[0];
      string result = "";
      // The delimiter goes after every value except the last; values {"a","b","c"} with delimiter
      // ";" give "a;b;c", a single value comes back alone, and a null element adds nothing because
      // C# string concatenation treats null as empty.
      for (int i = 0; i < values.Length; i++) result += values[i] + (i == (values.Length - 1) ? "" : delim);
      return result;
    }
  }
  
  /// <summary>
  /// Ignores the attribute value entirely and returns a random integer whose upper bound comes from
  /// the first argument.
  /// </summary>
  internal class RandomIntFormatter : SingleAttributeFormatterBase, IFormatter
  {
    public RandomIntFormatter ()
    {
    }
    
    public override string Format (string value, string[] args)
    {
      int max = 100;
      // The first argument, run through StringUtil.H with 100 as its second argument, replaces the
      // default bound; with no arguments the bound stays 100.
      if (args != null && args.Length > 0) { max = StringUtil.H (args [0], 100); }
      // Random.Next(0, max) treats max as exclusive, so a bound of 100 yields 0 through 99 and a
      // bound of 0 always yields 0; a negative bound makes Next throw ArgumentOutOfRangeException.
      var result =  StringUtil.SE (random.Next (0,max));
      return result;
    }
    
    /// <summary>
    /// One static generator, seeded once, serves every instance of this class and of its alias
    /// subclass, so back-to-back calls draw from one sequence instead of reseeding each time.
    /// </summary>
    static System.Random random = new System.Random ();

    public string GetDescription()
    {
      // The title text comes from StringUtil.TD(this), so it depends on the runtime instance,
      // including the alias subclass below.
      var info = "<rsb:info title='[rss:attr | " + StringUtil.TD (this) + "([integer_value])]' desc='Returns a random integer between 0 and the parameter value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional value that limits the highest possible random integer. Default is 100.' default='100' /><output desc='A random integer between 0 and the specified value.'/></rsb:info>";
      return info;
    }
  }
  
  /// <summary>
  /// Adds nothing of its own; Format, GetDescription and the static generator are all inherited
  /// from RandomIntFormatter.
  /// </summary>
  internal class RandomIntFormatterAlias : RandomIntFormatter
  {
    public RandomIntFormatterAlias ()
    {
    }
  }
  
  /// <summary>
  /// Ignores the attribute value and builds a string of pseudo-random digits and letters of the
  /// requested length.
  /// </summary>
  internal class RandomTextFormatter : SingleAttributeFormatterBase, IFormatter
  {
    public RandomTextFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[ rss:attr | randomtext([integer_count])]' desc='Returns random text for the specified amount of characters.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name='count' desc='The optional number of characters to return. The default is 8.' default='8'/><output desc='The random text.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      int count = 8;
      // Only exactly one argument is considered; with two or more arguments the count stays 8, and
      // any exception from StringUtil.H is swallowed by the empty catch, which also leaves the
      // count at 8.
      if (args.Length == 1)
        {
          // see if it parses to int.
          try
            {
              count = StringUtil.H (args [0], 8);
            }
          catch (Exception)
            {
            }
        }
      var text = "";
      // The character class depends only on position: even indexes get a digit, odd indexes
      // divisible by 3 (3, 9, 15) get an uppercase letter and the other odd ones (1, 5, 7) get
      // lowercase, so a count of 6 gives digit, lower, digit, upper, digit, lower. A count of 0 or
      // less returns an empty string.
      for (var i = 0; i < count; i++)
        {
          if (0 == (i % 2))
            text += (char) ('0' + random.Next (10));
          else if (0 == (i % 3))
            text += (char) ('A' + random.Next (26));
          else
            text += (char) ('a' + random.Next (26));
        }
      return text;
    }
    /// <summary>
    /// A separate static generator from RandomIntFormatter's, shared by all instances of this
    /// class.
    /// </summary>
    static System.Random random = new System.Random ();
  }
  
  /// <summary>
  /// Converts a byte count given as the attribute value into a readable size in 1024-based units.
  /// </summary>
  internal class FileSizeFormatter2 : AttributeFormatterBase, IFormatter
  {
    public FileSizeFormatter2 ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | " + StringUtil.TD (this) + "([bytes])]' desc='Returns a readable, formatted size.'>  <input name='bytes' desc='The optional size in bytes.'/>  <output desc='The formatted size.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      var result = "";
      try
        {
          // double.Parse reads the value using the current culture; a null or non-numeric value
          // throws, and the catch below turns that into a CacheException.
          var bytes = double.Parse (value);
          // Thresholds are checked from largest to smallest, so each size lands in the biggest
          // unit it reaches; the "##.##" pattern keeps at most two decimals and drops trailing
          // zeros, so 1536 gives "1.5 KB", 1048576 gives "1 MB" and 500 gives "500 Bytes".
          if (bytes >= 1024 * 1024 * 1024)
            result = string.Format ("{0:##.##}", bytes / (1024 * 1024 * 1024)) + " GB";
          else if (bytes >= 1024 * 1024)
            result = string.Format ("{0:##.##}", bytes / (1024 * 1024)) + " MB";
          else if (bytes >= 1024)
            result = string.Format ("{0:##.##}", bytes / 1024) + " KB";
          else
            result = string.Format ("{0:##}", bytes) + " Bytes";
        }
      catch (Exception ex)
        {
          // Every failure is reported under the fixed code "GetFileSize" with only the caught
          // exception's message; the exception object itself is not passed on.
          throw new CacheException ("GetFileSize", ex.Message);
        }
      return result;
    }
  }
  
  /// <summary>
  /// Adds only a constructor; all behaviour comes from NoParamFormatter.
  /// </summary>
  internal class DefaultFormatter : NoParamFormatter
  {
    public DefaultFormatter ()
    {
    }
  }
  
  /// <summary>
  /// Adds only a constructor; all behaviour comes from NoParamFormatter.
  /// </summary>
  internal class FallbackFormatter : NoParamFormatter
  {
    public FallbackFormatter ()
    {
    }
  }
  
  /// <summary>
  /// Runs a regular-expression replace over the attribute value, optionally leaving a leading part
  /// of the value untouched.
  /// </summary>
  internal class RegexReplaceFormatter : AttributeFormatterBase, IFormatter
  {
    public RegexReplaceFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | regexreplace(search, replacewith[, integer_startat])]' desc='Replaces all occurrences of the regular expression pattern found in the attribute value with replacewith.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='search'        desc='The regular expression to search with.'   required=true /><input name='replacewith'   desc='The text to replace the match with.'      required=true /><input name='startat'       desc='The optional character index at which to start replacement. Default is 0.' default='0' /><output                     desc='The regex replaced string.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      // Both the pattern and the replacement are required, and this check runs before the value is
      // looked at, so missing arguments throw even when the value would have been returned as is.
      if (args.Length < 2) throw new CacheException (StringUtil.TD (this), "You must provide both the search string and the replacement text to regexreplace.");
      // When StringUtil.SB is true for the value, it is returned untouched before any regex work
      // happens.
      if (StringUtil.SB (value)) return value;
      var startAt = 0;
      // The optional third argument, run through StringUtil.H with 0 as its second argument, gives
      // the start position passed to the head/tail split.
      if (args.Length > 2) startAt = StringUtil.H (args[2],0);
      // An empty pattern returns the replacement text alone and drops the value, so
      // regexreplace("", "x") on "abc" gives "x".
      if (args[0] == "") return args[1];
      // The value is cut around startAt with JsonUtil.t and JsonUtil.l; only the tail goes through
      // the regex, and the head is put back in front unchanged.
      var head = JsonUtil.t (value, 0, startAt);
      var tail = JsonUtil.l (value, startAt);
      // Multiline makes ^ and $ match at every line break, not just at the ends of the tail; a new
      // Regex is built on each call, and an invalid pattern throws ArgumentException out of this
      // method.
      var regex = new System.Text.RegularExpressions.Regex (args[0], System.Text.RegularExpressions.RegexOptions.Multiline);
      // Regex.Replace honours substitutions such as $1 in the replacement text, so a literal
      // dollar sign in the second argument must be written as $$.
      tail = regex.Replace (tail, args[1]);
      return head + tail;
    }
  }
  
  /// <summary>
  /// Deletes a run of characters from the attribute value, starting at a zero-based index.
  /// </summary>
  internal class RemoveFormatter : AttributeFormatterBase, IFormatter
  {
    public RemoveFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | remove(integer_index[, integer_count])]' desc='Deletes characters from the attribute value; begins at the zero-based index specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The position to begin deleting the characters.' required='true' /><input name='count' desc='The optional number of characters to delete. If not provided all characters starting from the specified index will be deleted.'  /><output desc='The string that represents the attribute value after the specified number of characters has been deleted.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      // The start index is required; the count is optional.
      if (args.Length < 1) throw new CacheException (StringUtil.TD (this), "You must set at least one parameter.");
      // When StringUtil.SB is true for the value, an empty string is returned rather than the
      // value itself.
      if (StringUtil.SB (value)) return "";
      // A negative index is clamped to 0, so remove(-3) deletes from the first character.
      var index = Math.Max (StringUtil.H (args [0], 0), 0);
      // An index at or past the end means there is nothing to delete, so the value comes back
      // unchanged.
      if (index >= value.Length)
        return value;
      // Without a second argument the count is the whole value length, which, after the clamp
      // below, removes everything from the index onward.
      var count = args.Length > 1 ? StringUtil.H (args [1], value.Length) : value.Length;
      // A zero or negative count leaves the value unchanged instead of letting String.Remove
      // throw.
      if (count <= 0) return value;
      // The Math.Min clamp keeps Remove inside the string: for "abcdef" with index 2, count 10
      // becomes 4 and the result is "ab", while count 2 gives "abef".
      return value.Remove (index, Math.Min(count, value.Length - index));
    }
  }
  
  /// <summary>
  /// Replaces every occurrence of one substring in the attribute value, optionally naming the
  /// searched character by its hexadecimal code.
  /// </summary>
  internal class ReplaceFormatter : AttributeFormatterBase, IFormatter
  {
    public ReplaceFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | replace(oldvalue, newvalue[, ishex])]' desc='Replaces all occurrences of the first parameter in the string represented by the attribute value with the value of the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='oldvalue' desc='The string to be replaced.' required='true' /><input name='newvalue' desc='The string to replace all occurrences of the first parameter.' required='true' /><input name='ishex' desc='The optional boolean value specifying whether the first parameter is a hex representation of a character to replace. Default is false.' default='false' /><output desc='The attribute value with all occurrences of the first parameter replaced with the value of the second parameter.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      // Both the old and the new value are required, even though the message asks for only one
      // parameter.
      if (args.Length < 2) throw new CacheException (StringUtil.TD (this), "You must set at least one parameter.");
      if (StringUtil.SB (value))
        return value;
      // The ishex flag is matched case-insensitively through ToLower; the converted character is
      // written back into args[0], which changes the array the caller passed in.
      if (args.Length > 2 && "true".Equals (args [2].ToLower ()))
        args [0] = HexToChar (args [0]);
      // An empty search string returns the replacement text alone and drops the value, the same
      // rule regexreplace follows.
      if (args [0] == "")
        return args [1];
      value = StringUtil.j (value, args [0], args [1]);
      return value;
    }
    /// <summary>
    /// Reads the text as a base-16 number and returns the single character with that code, so "41"
    /// gives 65 and then "A"; Convert.ToInt32 throws FormatException on non-hex text and
    /// Convert.ToChar throws OverflowException above 0xFFFF.
    /// </summary>
    string HexToChar (string hex)
    {
      int code = Convert.ToInt32 (hex, 16);
      string text = Convert.ToChar (code).ToString ();
      return text;
    }
  }
  
  /// <summary>
  /// Finds the last position of a substring in the attribute value, searching backward from an
  /// optional start index.
  /// </summary>
  internal class ReverseFindFormatter : AttributeFormatterBase, IFormatter
  {
    public ReverseFindFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | rfind(substring[, integer_startindex]) ]' desc='Returns the highest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string to search for in the original value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      if (args.Length < 1) throw new CacheException (StringUtil.TD (this), "You must set at least one parameter.");
      // Without a second argument the search starts at the last character; with one, StringUtil.H
      // gets value.Length - 1 as its second argument.
      var startIndex = args.Length > 1 ? StringUtil.H (args [1], value.Length-1) : value.Length - 1;
      // The two clamps pin the start into 0 through value.Length - 1, so an oversized start index
      // searches the whole value and a negative one searches only from position 0.
      startIndex = Math.Min (startIndex, value.Length - 1);
      startIndex = Math.Max (startIndex, 0);
      // LastIndexOf searches backward from startIndex, and a match must lie entirely within the
      // first startIndex + 1 characters: in "abcabc", "bc" with start 5 gives 4 and with start 3
      // gives 1, while no match gives -1.
      return StringUtil.SE (value.LastIndexOf (args [0], startIndex));
    }
  }
  
  /// <summary>
  /// Pads the attribute value on the left up to a given total width.
  /// </summary>
  internal class RightJustifyFormatter : AttributeFormatterBase, IFormatter
  {
    public RightJustifyFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | rjust(integer_width[, character])]' desc='Returns the right-justified attribute value in a string of length specified by the second parameter. Padding is done using the fillchar specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding, if not specified this defaults to a space.' default=' ' /><output desc='The string right justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      if (args.Length < 1) throw new CacheException (StringUtil.TD (this), "You must set at least one parameter.");
      var fill = ' ';
      // Only the first character of the second argument is used as the fill, so "xy" pads with
      // 'x'.
      if (args.Length > 1) fill = args[1][0];
      // The width comes from StringUtil.H with 0 as its second argument.
      var width = StringUtil.H (args [0],0);
      // A value already at least as wide as the target is returned as is and never truncated.
      if (value.Length >= width) return value;
      var padCount = width - value.Length;
      var padding = "";
      // One fill character is added per missing position, so "42" with width 5 and fill '0'
      // becomes "00042".
      for (var i = 0; i < padCount; i++) padding += fill;
      return padding + value;
    }
  }
  
  /// <summary>
  /// Adds only a constructor; all behaviour comes from RootDirectoryFormatter.
  /// </summary>
  internal class SpecialFormatter : RootDirectoryFormatter
  {
    public SpecialFormatter ()
    {
    }
  }
  
  /// <summary>
  /// Splits the attribute value on a delimiter and returns one token, with positive indexes
  /// counting from the right.
  /// </summary>
  internal class ReverseSplitFormatter : AttributeFormatterBase, IFormatter
  {
    public ReverseSplitFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | rsplit(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited with the first parameter and returns the token at the index specified by the second parameter; counts from the right.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' /><input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' /><output desc='The requested token.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      if (args.Length < 2) throw new CacheException (StringUtil.TD (this), "You must set two paramters.");
      // The 1-based index comes from StringUtil.H with 1 as its second argument.
      var index = StringUtil.H (args [1], 1);
      // Index 0 selects nothing, and neither does a value for which StringUtil.SB is true; both
      // give an empty string.
      if (index == 0 || StringUtil.SB(value)) return "";
      // A delimiter argument for which StringUtil.SB is true is replaced by a single space.
      var delimiter = StringUtil.SB (args [0]) ? " " : args [0];
      var tokens = StringUtil.P (value, false,delimiter);
      var count = tokens.Length;
      // The index is mapped onto the token array: with 4 tokens, index 1 becomes 3 (the last
      // token) and index 4 becomes 0. A negative index counts from the left instead, so -1 becomes
      // 0 and -4 becomes 3. Anything out of range, such as 5 or -5, returns an empty string.
      if (index >= 1 && index <= count)
        index = count - index;
      else if (index < 0 && count + index >= 0)
        index = -1 - index;
      else
        return "";
      return tokens [index];
    }
  }
  
  /// <summary>
  /// Takes a substring measured from the right-hand end of the attribute value.
  /// </summary>
  internal class SubstringFromEndFormatter : AttributeFormatterBase, IFormatter
  {
    public SubstringFromEndFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter and counts to the right.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The zero-based index at which the substring starts from the right.' required='true' /><input name='length' desc='The optional length of characters from the start index. The substring to the end is returned if length is not specified.'/><output desc='The substring.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      if (args.Length < 1) throw new CacheException (StringUtil.TD (this), "You must set one parameter.");
      // The index counts from the right, and a missing or negative length, defaulted to -1, means
      // "to the start of the value".
      var index = StringUtil.H (args [0], 0);
      var length = args.Length > 1 ? StringUtil.H (args [1], -1) : -1;
      // An index that is negative or not inside the value leaves the value unchanged.
      if (index >= 0 && value.Length > index) {
          // With no length the arguments passed are 0 and value.Length - index; for "abcdef" with
          // index 2 that is 0 and 4.
          if (length < 0)
            value = JsonUtil.t (value, 0, value.Length - index);
          else {
            // length is reused as a right-hand offset capped at the value length: for "abcdef"
            // with index 1 and length 2 it becomes 3, so the arguments passed are 6 - 3 = 3 and 6
            // - 1 = 5.
            length = Math.Min (value.Length, index + length);
            value = JsonUtil.t (value, value.Length - length, value.Length - index);
          }
        }
      return value;
    }
  }
  
  internal class S3LinkFormatter : SingleAttributeFormatterBase, IFormatter
  {
    public S3LinkFormatter ()
    {
    }
    
    public override string Format (string value, string[] args)
    {
      // All four arguments are required: shared key, access key, bucket and path, in that order.
      if (args.Length < 4) throw new CacheException ("missingparameters", "You must provide at least a sharedkey, accesskey, bucket, and path in order to retrieve a link");
      // Arguments are concatenated as given, with no encoding; the bucket goes into the host part,
      // the path after the slash, and the two keys into the query string.
      string url = "s3://" + args[2] + ".s3.amazonaws.com/" + args[3] + "?SharedKey=" + args[0] + "&AccessKey=" + args[1];
      return url;
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[ rss:attr | s3link(sharedkey, accesskey, bucket, path) ]' desc='Retrieves the link required for S3.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name=sharedkey   desc='The shared key used to access Amazon.' required=true /><input name=accesskey   desc='The access key used to access Amazon.' required=true /><input name=bucket      desc='The bucket used to access Amazon.' required=true /><input name=path        desc='The path within the bucket for your Amazon account.' required=true /><output desc='The link required for S3.'/></rsb:info>";
      return info;
    }
  }
  
  /// <summary>
  /// Computes the SHA-1 hash of the attribute value and returns it as base64 text or in another
  /// text form.
  /// </summary>
  internal class Sha1HashFormatter : AttributeFormatterBase, IFormatter
  {
    public Sha1HashFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | sha1hash([converttobase64])]' desc='Computes the SHA-1 hash of the attribute value.'><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><output desc='The base 64 encoded SHA1 hash.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      var text = value;
      System.Security.Cryptography.HashAlgorithm sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider ();
      // The value is hashed as its UTF-8 bytes, so the same text always gives the same 20-byte
      // hash.
      byte[] hash = sha1.ComputeHash (System.Text.Encoding.UTF8.GetBytes (text));
      // With no arguments the base64 branch is taken; otherwise the first argument, run through
      // StringUtil.Cx with true as its second argument, chooses between the StringUtil.Cv/So path
      // and base64.
      if (args.Length > 0 && !StringUtil.Cx(args[0],true)) {
        return StringUtil.So(StringUtil.Cv(hash,true));
      } else {
        // A 20-byte SHA-1 hash always encodes to 28 base64 characters, ending in one '=' of
        // padding.
        return Convert.ToBase64String (hash);
      }
    }
  }
  
  /// <summary>
  /// Adds only a constructor; all behaviour comes from MiscBaseFormatter.
  /// </summary>
  internal class MiscFormatter : MiscBaseFormatter
  {
    public MiscFormatter ()
    {
    }
  }
  
  /// <summary>
  /// Rewrites the attribute value as a single-line SQL expression in which tabs, line breaks,
  /// quotes and semicolons are emitted as character-code expressions joined to quoted literal runs.
  /// </summary>
  internal class SqlEscapeFormatter : AttributeFormatterBase, IFormatter
  {
    /// <summary>
    /// 0 selects SQL Server-style output and 1 selects SQLite; it is set at the start of each
    /// Format call and then read by Encode, so Encode depends on Format running first on the same
    /// instance.
    /// </summary>
    int dbType = 0;
    public SqlEscapeFormatter ()
    {
    }
    
    /// <summary>
    /// Turns one special character into an SQL expression: dbType 0 gives CHAR with the decimal
    /// code, so a quote becomes CHAR(39); dbType 1 gives a hex blob literal, so a line feed becomes
    /// x'0A'; any other dbType gives an empty string.
    /// </summary>
    string Encode (char c)
    {
      switch (dbType) {
      case 0:
        return "CHAR(" + (int) c + ")";
      case 1:
        // Only tab, line feed, carriage return, quote and semicolon reach Encode, all below 0x80,
        // so the byte cast keeps their full code and ';' gives x'3B'.
        byte b = (byte) c;
        return new System.Text.StringBuilder ().Append ("x'").Append (HexDigits [b >> 4 & 0xf]).Append (HexDigits [b & 0xf]).Append ("'").ToString ();
      default:
        return "";
      }
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | sqlescape()]' desc='Converts the attribute value to an SQL-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='dbtype' desc='The database type to encode. The allowed values are SQL or SQLite. Default is SQL.' default='SQL' values='SQL,SQLite' /><output desc='An SQL-escaped version of the attribute value.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      // Reset on every call so that an earlier SQLite call on the same instance does not carry
      // over.
      dbType = 0;
      if (args != null && args.Length > 0) {
        // Only "sqlite", in any letter case, selects SQLite; any other first argument leaves the
        // SQL default.
        if (args[0].ToLower().Equals("sqlite")) {
          dbType = 1;
        }
      }

      var quote = true;
      if (args != null && args.Length > 1) {
        // A second argument of "false", in any case, turns off the single quotes around literal
        // runs.
        if (args[1].ToLower().Equals("false")) {
          quote = false;
        }
      }
    
      // An empty value becomes an empty quoted literal, or nothing when quoting is off.
      if (value.Length == 0) return quote ? "''" : "";

      var concat = "";
      // The join operator matches the target: + for SQL and || for SQLite.
      switch (dbType) {
      case 0:
        concat = "+";
        break;
      case 1:
        concat = "||";
      break;
      }

      var result = "";
      var inQuote = false;
      // Ordinary characters are gathered into quoted runs, and each special character closes the
      // open run and is emitted encoded, with the join operator between pieces; "it's" in SQL mode
      // becomes 'it' + CHAR(39) + 's'.
      for (var i = 0; i < value.Length; i++) {
        var ch = value[i];
        switch (ch) {
        case '\t':
        case '\n':
        case '\r':
        case '\'':
        case ';':
          // Closing a run adds the quote and a space, or only a space when quoting is off, and
          // resets inQuote so the next ordinary character opens a new run.
          if (inQuote) { result += quote ? "' " : " "; inQuote = false; }
          // The join operator is added only when something is already in the result, so a value
          // that starts with a special character has no leading operator.
          if (result.Length > 0) { result += concat + " "; }
          result += (Encode (ch) + " ");
          break;
        default:
          if (!inQuote) {
           if (result.Length > 0) { result += concat + " "; }
           if (quote) { result += "'"; }
           inQuote = true;
          }
          result += ch;
          break;
        }
      }
      // Closes a literal run still open at the end; a value ending in a special character instead
      // ends with the space added after the encoded piece.
      if (inQuote && quote) { result += "'"; }

      return result;
    }
    /// <summary>
    /// Uppercase hexadecimal digits indexed by nibble value, used by Encode for the SQLite form.
    /// </summary>
    static char[] HexDigits = {'0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F'};
  }
  
  /// <summary>
  /// Returns the square root of the numeric attribute value.
  /// </summary>
  internal class SquareRootFormatter : AttributeFormatterBase, IFormatter
  {
    public SquareRootFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | " + StringUtil.TD (this) + "()]' desc='Returns the square root of the numeric attribute value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><output desc='The square root of the attribute value.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      // StringUtil.j gets the value with 0d as its second argument, and its result goes to
      // Math.Sqrt; a negative input makes Math.Sqrt return NaN rather than throw, and the double
      // result is turned into text by StringUtil.SM.
      var result = StringUtil.SM (Math.Sqrt (StringUtil.j (value, 0d)));
      return result;
    }
  }
  
  /// <summary>
  /// Tests whether the attribute value starts with the first argument and returns caller-chosen
  /// text for each outcome.
  /// </summary>
  internal class StartsWithFormatter : AttributeFormatterBase, IFormatter
  {
    public StartsWithFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | startswith(substring[, iftrue][, iffalse])]' desc='Returns true (or iftrue) if the attribute value starts with the specified parameter, false (or iffalse) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string expected at the begining.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value starts with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not start with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      if (args.Length < 1) throw new CacheException (StringUtil.TD (this), "You must set one parameter.");
      // Without a second or third argument the outcomes are the literal strings "true" and
      // "false".
      var ifTrue = args != null && args.Length > 1 ? args[1] : "true";
      var ifFalse = args != null && args.Length > 2 ? args[2] : "false";

      // String.StartsWith(string) compares using the current culture and is case-sensitive, and an
      // empty first argument always counts as a match.
      var result = value.StartsWith (args [0]) ? ifTrue : ifFalse;

      return result;
    }
  }
  
  /// <summary>
  /// Removes tag-like spans from '&lt;' to the next '&gt;' out of the attribute value.
  /// </summary>
  internal class StripHtmlFormatter : AttributeFormatterBase, IFormatter
  {
    public StripHtmlFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | " + StringUtil.TD (this) + "()]' desc='Returns the string with any HTML markup removed.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='Returns the original string with any HTML markup removed.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      string result = value;
      if (value.Length > 0) {
        result = value.Trim();
        int open = result.IndexOf('<'), close = open >= 0 ? result.IndexOf('>', open) : -1;
        // Trim runs only on non-empty values. The loop runs only while a '>' follows the first
        // '<', and it stops once either is missing.
        while (open >= 0 && close > 0 && close > open) {
          // Each pass keeps the text before '<' and after the matching '>' using JsonUtil.t and
          // JsonUtil.l; for "<b>Hi</b>" the first pass uses open 0 and close 2. Searching then
          // starts over from the beginning of the shortened string.
          result = JsonUtil.t(result,0,open) + JsonUtil.l(result,close+1);
          open = result.IndexOf('<');
          close = open >= 0 ? result.IndexOf('>', open) : -1;
        }
      }
      return result;
    }
  }
  
  /// <summary>
  /// Takes a substring starting at a zero-based index, with an optional length.
  /// </summary>
  internal class SubstringFormatter : AttributeFormatterBase, IFormatter
  {
    public SubstringFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The zero-based index at which the substring starts.' required='true' /><input name='length' desc='The optional length of characters from the start index. A substring to the end of the string is returned if length is not specified.'/><output desc='The substring.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      if (args.Length < 1) throw new CacheException (StringUtil.TD (this), "You must set one parameter.");
      var index = StringUtil.H (args [0], 0);
      // A missing length is represented by -1, which means "to the end of the value".
      var length = args.Length > 1 ? StringUtil.H (args [1], -1) : -1;
      // An index that is negative or not inside the value leaves the value unchanged.
      if (index >= 0 && value.Length > index) {
          if (length < 0)
            value = JsonUtil.l (value, index);
          else {
            // length is reused as an exclusive end position capped at the value length: for
            // "abcdef" with index 2 and length 10 it becomes 6, so JsonUtil.t gets 2 and 6.
            length = Math.Min (value.Length, index + length);
            value = JsonUtil.t (value, index, length);
          }
        }
      return value;
    }
  }
  
  /// <summary>
  /// Keeps only ASCII letters from the attribute value.
  /// </summary>
  internal class LettersOnlyFormatter : AttributeFormatterBase, IFormatter
  {
    public LettersOnlyFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | " + StringUtil.TD (this) + "()]' desc='Returns only the letters in a string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A string of letters.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      string result = "";
      char[] chars = value.ToCharArray ();
      for (int i = 0; i < chars.Length; i++) {
          char ch = chars [i];
          // The test covers only a to z and A to Z, so accented or other non-ASCII letters are
          // dropped along with digits and punctuation.
          if ((ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z')) result += ch;
        }
      return result;
    }
  }
  
  /// <summary>
  /// Keeps only ASCII letters and digits from the attribute value.
  /// </summary>
  internal class AlphanumericFormatter : AttributeFormatterBase, IFormatter
  {
    public AlphanumericFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | " + StringUtil.TD (this) + "()]' desc='Returns only the alphanumeric characters in a string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='An alphanumeric string.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      string result = "";
      char[] chars = value.ToCharArray ();
      for (int i = 0; i < chars.Length; i++) {
          char ch = chars [i];
          // Only the ASCII ranges count, so "Ñ-9 x" becomes "9x".
          if ((ch >= 'a' && ch <= 'z') ||
              (ch >= 'A' && ch <= 'Z') ||
              (ch >= '0' && ch <= '9')) result += ch;
        }
      return result;
    }
  }
  
  /// <summary>
  /// Wraps the attribute value in an HTML named anchor.
  /// </summary>
  internal class AnchorFormatter : AttributeFormatterBase, IFormatter
  {
    public AnchorFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | " + StringUtil.TD (this) + "(url)]' desc='Creates a named anchor.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='url' desc='The location of the resource.' required='true' /> <output desc='The named anchor.' /></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      if (args.Length < 1) throw new CacheException (StringUtil.TD (this), "You must set one parameter.");
      // Both the argument and the value are concatenated as given, with no HTML escaping.
      return "<a name=\"" + args [0] + "\">" + value + "</a>";
    }
  }
  
  /// <summary>
  /// Wraps the attribute value in HTML bold tags, inserted as given.
  /// </summary>
  internal class BoldFormatter : AttributeFormatterBase, IFormatter
  {
    public BoldFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | " + StringUtil.TD (this) + "()]' desc='Renders the text represented by the attribute value in bold typeface.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The text rendered in bold typeface.' /></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      return "<b>" + value + "</b>";
    }
  }
  
  /// <summary>
  /// Parses the attribute value as a date and renders it in a requested format.
  /// </summary>
  internal class ToDateFormatter : AttributeFormatterBase, IFormatter
  {
    public ToDateFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | todate([outputformat][,inputformat])]' desc='Returns the date specified by the attribute value formatted as specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The current system date formatted as specified.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      try {
        string outputFormat = null, inputFormat = null;
        if (args != null) {
          if (args.Length > 0)
            outputFormat = args [0];
          if (args.Length > 1)
            inputFormat = args [1];
          // When StringUtil.SB is true for the output format, the input format is used for output
          // too, so a date is written back in the form it was read.
          if (StringUtil.SB (outputFormat))
            outputFormat = inputFormat;
        }
        // With no second argument inputFormat stays null and is passed to StringUtil.a as is; with
        // a null args array both formats are null.
        var date = StringUtil.a (value, DateParser.M (), inputFormat);
        return date.z (outputFormat);
      } catch (System.Exception ex) {
        // Any failure while parsing or formatting is rethrown as CacheException, with the text
        // from StringUtil.Th for the caught exception.
        throw new CacheException (StringUtil.TD (this), StringUtil.Th (ex));
      }
    }
  }
  
  /// <summary>
  /// Turns the attribute value into a lowercase file name with reserved path characters replaced by
  /// underscores.
  /// </summary>
  internal class ToFileNameFormatter : AttributeFormatterBase, IFormatter
  {
    public ToFileNameFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | tofilename()]' desc='Converts the attribute value to a valid file name. Replaces invalid characters with an underscore (_).'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='A valid file name.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      var name = value;
      char[] invalid = {
                     '"',
                     ':',
                     '/',
                     '*',
                     '<',
                     '>',
                     '?',
                     '\\',
                     '|'
                   };
      // A null value is passed straight through as null.
      if (name == null) {
          return null;
        } else if (name.Replace (".","") == "") {
          var underscores = "";
          for (var i = 0; i < name.Length; i++) underscores += '_';
          return underscores;
        } else {
          // Longer values are passed to JsonUtil.t with 0 and 255 before any characters are
          // replaced.
          if (name.Length > 255)
            name = JsonUtil.t (name,0,255);
          var result = "";
          var j = 0;
          // The inner loop leaves j equal to invalid.Length only when the character matches none
          // of the nine invalid characters, and that test decides between copying the character
          // and writing '_'.
          for (var i = 0; i < name.Length; i++) {
              for (j = 0; j < invalid.Length; j++) {
                  if (name [i] == invalid [j])
                    break;
                }

              if (j != invalid.Length)
                result += "_";
              else
                result += name [i];
            }

          // The whole result is lowercased after replacement, so "A:B" becomes "a_b".
          return result.ToLower ();
        }
    }
  }
  
  /// <summary>
  /// Parses the attribute value as a date and renders it in the "file" output form.
  /// </summary>
  internal class ToFileTimeFormatter : AttributeFormatterBase, IFormatter
  {
    public ToFileTimeFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | tofiletime([inputformat])]' desc='Converts a valid datetime to a valid file time value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The datetime string converted to a valid file-time string.'/></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      try {
        string inputFormat = null;
        // The only argument read is the input format; without it StringUtil.a receives null.
        if (args != null && args.Length > 0) {
          inputFormat = args [0];
        }
        var date = StringUtil.a (value, DateParser.M (), inputFormat);
        // Follows the same parsing path as ToDateFormatter, but the output format is fixed to
        // "file".
        return date.z ("file");
      } catch (System.Exception ex) {
        throw new CacheException (StringUtil.TD (this), StringUtil.Th (ex));
      }
    }
  }
  
  /// <summary>
  /// Wraps the attribute value in HTML italic tags, inserted as given.
  /// </summary>
  internal class ItalicFormatter : AttributeFormatterBase, IFormatter
  {
    public ItalicFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | " + StringUtil.TD (this) + "()]' desc='Renders the text represented by the attribute value in italics.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The text rendered in italic typeface.' /></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      return "<i>" + value + "</i>";
    }
  }
  
  /// <summary>
  /// Wraps the attribute value in an HTML link to the URL given as the first argument.
  /// </summary>
  internal class HyperlinkFormatter : AttributeFormatterBase, IFormatter
  {
    public HyperlinkFormatter ()
    {
    }
    
    public string GetDescription()
    {
      var info = "<rsb:info title='[rss:attr | " + StringUtil.TD (this) + "(url)]' desc='Creates a link to the resource specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='url' desc='The location of the resource.' required='true' /> <output desc='The text represented by the attribute value displayed as a hyperlink.' /></rsb:info>";
      return info;
    }
    
    public override string Format (string value, string[] args)
    {
      if (args.Length < 1) throw new CacheException (StringUtil.TD (this), "You must set one parameter.");
      // The URL and the value are concatenated as given, with no HTML escaping.
      return "<a href=\"" + args [0] + "\">" + value + "</a>";
    }
  }
}
