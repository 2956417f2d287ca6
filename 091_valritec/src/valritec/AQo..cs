using System;

namespace valritec
{

// <AQo> month($inputformat)
//  Returns the month component expressed as a value between 1 and 12 of the date represented by the attribute value.
internal class AQo : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([inputformat])]' desc='Returns the month component expressed as a value between 1 and 12 of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the month of the year.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        try
        {
            string format = null;
            if (b != null && b.Length > 0)
            {
                format = ((string)b[0]);
            }
            // With no format argument, the format passed here is null.
            AnB date = Any.B(a, AnB.a(), format);

            // The month is returned as a number from 1 to 12.
            return Any.RT(date.v());
        }
        catch (Exception ex)
        {
            // Any failure is rethrown under this formatter's name.
            throw new Amy(Any.Ql(this), Any.Qa(ex));
        }
    }

}

// <AQR> times($value)
//  Returns the result of multiplying the numeric attribute value with the specified value of the parameter.
internal class AQR : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([value])]' desc='Returns the result of multiplying the numeric attribute value with the specified value of the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to multiply the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of multiplying the numeric attribute value with the specified parameter value.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        double number = Any.s(a, 0);
        double times = 2;
        if (b != null && b.Length > 0)
        {
            // A multiplier that cannot be parsed falls back to 2, and a value that cannot be
            // parsed counts as 0.
            times = Any.s(b[0], 2);
        }
        string ret = Any.Rb(number * times);
        return ret;
    }

}

// <AQl> notequals($notequals)
//  Compares the attribute value with the first parameter value.  Returns true if they are not equal and false if they are.
internal class AQl : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | notequals(value[, notequals][, equals])]' desc='Compares the attribute value with the first parameter value. Returns true (or notequals) if they are not equal and false (or equals) if they are.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='notequals'    desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'true' /><input name='equals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        // The argument array is read before any null check, so a null array fails here.
        if (b.Length < 1)
        {
            throw new Amy(Any.Ql(this), "You must set at least one parameter.");
        }
        string notequals = (b != null && b.Length > 1) ? b[1] : "true";
        string equals = (b != null && b.Length > 2) ? b[2] : "false";

        // The comparison is ordinal and case-sensitive.
        string ret = a.Equals(b[0]) ? equals : notequals;
        return ret;
    }

}

// <AQQ> nowhitespace()
//  Removes the white space from the string represented by the atttribute value.
internal class AQQ : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | nowhitespace() ]' desc='Removes the white space from the string represented by the atttribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The string without the space.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        // \s+ also removes tabs and line breaks, not only spaces.
        String ret = System.Text.RegularExpressions.Regex.Replace(a, @"\s+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);
        return ret;
    }

}

// <AQV> or($value)
//  Returns the OR of two values.  The values provided on each side must be 1/0, yes/no or true/false.
internal class AQV : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | or(value)]' desc='Returns the OR of two values.  The values provided on each side must be 1/0, yes/no or true/false.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The boolean value to compare by.' required='true' /><output desc='The binary OR of the two inputs.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        if (b.Length < 1)
        {
          throw new Amy(Any.Ql(this), "You must provide at least one parameter.");
        }

        try 
        {
            // Any value that cannot be read as a boolean counts as false, because the failure is
            // ignored. Either side being true gives "true".
            if (Any.kg(a, false) == true) 
            { 
                return "true"; 
            } 
        }
        catch (Exception e) { }


        try 
        {
            if (Any.kg(b[0], false) == true) 
            { 
                return "true"; 
            } 
        }
        catch (Exception e) { }

        return "false";
    }

}

// <AQT> pathcombine($path)
//  Combines two path strings.
internal class AQT : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | pathcombine(path)]' desc='Combines two path strings.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><input name='path' desc='The path to be combined with the path represented by the attribute value.' required='true'/><output desc='The combined path.' /></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        if (b.Length < 1)
        {
            throw new Amy(Any.Ql(this), "You must set one parameter.");
        }

        string path = a;
        string child = b[0];

        // A child that begins with "/" is taken as absolute and replaces the base completely.
        if (child.StartsWith("/"))
        {
            return child;
        }

        // Paths that begin with "~" are combined by hand, segment by segment, with "/" separators.
        // They are not resolved against the file system.
        if (path.StartsWith("~"))
        {
            // Trailing slashes are trimmed first, so appending a segment never produces "//".
            path = Path(path, '/');
            string[] arr = AUB.I(child, "/");
            for (int i = 0; i < arr.Length; i++)
            {
                // A ".." segment drops the last segment of the path built so far.
                if (arr[i].Equals(".."))
                {
                    path = AUB.k(path, 0, path.LastIndexOf('/'));
                }
                else
                {
                    path = path + "/" + arr[i];
                }
            }

            // A trailing slash on the child is kept in the result.
            if (child.EndsWith("/") && !path.EndsWith("/"))
            {
                path += "/";
            }
        }
        else
        {
            path = Any.I(path, child);
            // GetFullPath resolves ".." and relative parts against the current directory of the
            // process.
            path = System.IO.Path.GetFullPath(path);
        }

        return path;
    }

    /// <summary>
    /// Returns s with every trailing character equal to i removed. For example, "~/a//" with '/'
    /// becomes "~/a".
    /// </summary>
    string Path(string s, char i)
    {
        string ret = s;
        for (int j = s.Length - 1; j >= 0; j--)
        {
            if (s[j] == i)
            {
                ret = AUB.k(ret, 0, ret.Length - 1);
            }
            else
            {
                break;
            }
        }

        return ret;
    }

}

// <AQe> percentage($integer_count)
//  Returns the numeric value formatted as a percentage.
internal class AQe : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | percentage([integer_count])]' desc='Returns the numeric value formatted as a percentage.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed.' default='2'/><output desc='The original value formated as a percentage.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        int integer_count = 2;
        if (b != null && b.Length > 0)
        {
            integer_count = Any.kw(b[0], 2);
        }

        double value = Any.s(a, 0);

        // A fresh en-US culture with user overrides turned off keeps the output the same on every
        // machine. The "P" format multiplies by 100, so 0.1234 becomes "12.34 %".
        var culture = new System.Globalization.CultureInfo("en-US", false);
        System.Globalization.NumberFormatInfo numberFormatInfo = culture.NumberFormat;
        // A negative count keeps the en-US default of two digits.
        if (integer_count >= 0)
        {
            numberFormatInfo.PercentDecimalDigits = integer_count;
        }

        string ret = value.ToString("P", numberFormatInfo);
        return ret;
    }

}

// <AQF> platform($detail)
//  Returns various aspects of the current runtime.
internal class AQF : AnQ, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='platform' desc='Returns various aspects of the current runtime.'><input name='detail' desc='The information sought about the platform. If detail is not specified, Java or .NET is returned.' values='osname, osversion, version, username'/><output desc='The platform information.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        string value = "";
        if (b.Length < 1)
        {
            value = ".net";
        }
        else
        {
            string detail = b[0];
            // An empty detail, like an unknown one, returns ".net". Matching is case-insensitive.
            if (Any.Rx(detail))
            {
                value = ".net";
            }
            else
            {
                detail = detail.ToLower();
                if (detail.Equals("version"))
                {
                    value = System.Environment.Version.ToString();
                }
                else if (detail.Equals("osversion"))
                {
                    value = System.Environment.OSVersion.Version.ToString();
                }
                else if (detail.Equals("osname"))
                {
                    value = ((string)System.Environment.OSVersion.Platform.ToString());
                }
                else if (detail.Equals("username"))
                {
                    value = System.Environment.UserName;
                }
                else if (detail.Equals("majorversion"))
                {
                    value = System.Environment.Version.Major.ToString();
                }
                else
                {
                    value = ".net";
                }
            }
        }

        return value;
    }

}

// <AQW> print($delim)
//  Returns a string with all the values of the attribute concatenated using the specified delimiter.
internal class AQW : gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | print([delim])]' desc='Returns a string with all the values of the attribute concatenated using the specified delimiter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='delim' desc='The optional delimiter to separate values with. Default is a comma.' default=','/><output desc='The concatenated values.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the values to format
    // b = the arguments to the formatter
    public string Jh(string[] a, string[] b)
    {
        // An empty value list is rejected rather than returning an empty string.
        if (a == null || a.Length < 1)
        {
          throw new Amy(Any.Ql(this), "Attribute value is required.");
        }

        string delim = ",";
        if (b != null && b.Length > 0)
        {
            delim = ((string)b[0]);
        }

        string strings = "";
        for (int j = 0; j < a.Length; j++)
        {
            // The delimiter goes between values only, never after the last one.
            strings = strings + a[j] + ((j == a.Length - 1) ? "" : delim);
        }

        return strings;
    }

}

// <AQS> rand($integer_value)
//  Returns a random integer between 0 and the parameter value.
internal class AQS : AnQ, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([integer_value])]' desc='Returns a random integer between 0 and the parameter value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional value that limits the highest possible random integer. Default is 100.' default='100' /><output desc='A random integer between 0 and the specified value.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        int value = 100;
        if (b != null && b.Length > 0)
        {
            value = Any.kw(b[0], 100);
        }

        // Random.Next uses an exclusive upper bound, so with the default of 100 the result is 0 to
        // 99. A negative bound makes Next throw.
        string ret = Any.RT(random.Next(0, value));
        return ret;
    }

    /// <summary>
    /// One shared generator is used, so calls made close together do not repeat the same sequence.
    /// </summary>
    static System.Random random = new System.Random();

}

// <AQx> random($integer_value)
//  Returns a random integer between 0 and the parameter value.
internal class AQx : AQS
{
}

// <AQg> randomtext($integer_count)
//  Returns random text for the specified amount of characters.
internal class AQg : AnQ, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[ rss:attr | randomtext([integer_count])]' desc='Returns random text for the specified amount of characters.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name='count' desc='The optional number of characters to return. The default is 8.' default='8'/><output desc='The random text.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        int count = 8;
        // The count argument is read only when exactly one argument is given.
        if (b.Length == 1)
        {
            try
            {
                count = Any.kw(b[0], 8);
            }
            catch (Exception ex) { }
        }
 
        string val = "";
        for (int i = 0; i < count; i++)
        {
            // Even positions get a digit. Odd positions that are multiples of 3 get an upper-case
            // letter, and the other odd positions get a lower-case letter. For eight characters,
            // the pattern is digit, lower, digit, upper, digit, lower, digit, lower.
            if ((i % 2) == 0)
            {
                val += (char)('0' + random.Next(10));
            }
            else if ((i % 3) == 0)
            {
                val += (char)('A' + random.Next(26));
            }
            else
            {
                val += (char)('a' + random.Next(26));
            }
        }
        return val;
    }

    static System.Random random = new System.Random();

}

// <AQZ> size()
//  Retrieves a readable size.
internal class AQZ : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "()]' desc='Returns a readable, formatted size.'>  <input name='bytes' desc='The optional size in bytes.'/>  <output desc='The formatted size.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the size in bytes
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {

        string returnValue = "";
        double size;

        try
        {
            // This uses the current culture. Text that cannot be parsed is reported under the name
            // GetFileSize.
            size = double.Parse(a);

            // Each unit step is a factor of 1024. For example, 1536 becomes "1.5 KB". The "##.##"
            // format prints nothing before the decimal point when the value is below 1.
            if (size >= 1024*1024*1024)
            {
                returnValue = (String.Format("{0:##.##}", size / (1024.0 * 1024.0 * 1024.0))) + " GB";
            }
            else
            if (size >= 1024 * 1024)
            {
                returnValue = (String.Format("{0:##.##}", size / (1024.0 * 1024.0))) + " MB";
            }
            else if (size >= 1024)
            {
                returnValue = (String.Format("{0:##.##}", size / 1024.0)) + " KB";
            }
            else
            {
                returnValue = (String.Format("{0:0}", size)) + " Bytes";
            }

        }
        catch (Exception e)
        {
            throw new Amy("GetFileSize", e.Message);
        }

        return returnValue;
    }
}

// <AVB> sha256hash($converttobase64)
//  Calculates the SHA-256 hash of the attribute value.
internal class AVB : AQj
{
}

// <AVA> sha512hash($converttobase64)
//  Calculates the SHA-512 hash of the attribute value.
internal class AVA : AQj
{
}

// <AVj> regexreplace($search, $replacewith, $integer_startat)
//  Replaces all occurrences of the regular expression pattern found in the attribute value with replacewith.
internal class AVj : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | regexreplace(search, replacewith[, integer_startat])]' desc='Replaces all occurrences of the regular expression pattern found in the attribute value with replacewith.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='search'        desc='The regular expression to search with.'   required=true /><input name='replacewith'   desc='The text to replace the match with.'      required=true /><input name='startat'       desc='The optional character index at which to start replacement. Default is 0.' default='0' /><output                     desc='The regex replaced string.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        if (b.Length < 2)
        {
          throw new Amy(Any.Ql(this), "You must provide both the search string and the replacement text to regexreplace.");
        }
        if (Any.Rx(a))
        {
            return a;
        }

        int startat = 0;
        if (b.Length > 2)
        {
            startat = Any.kw(b[2], 0);
        }

        // An empty pattern returns only the replacement text and does not run the regular
        // expression.
        if (b[0] == "")
        {
            return b[1];
        }

        // Text before startat is kept as it is, and only the rest is passed through the regular
        // expression.
        string left = AUB.k(a, 0, startat);
        String middle = AUB.v(a, startat);
        // Multiline makes ^ and $ match at every line break in the searched text.
        System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(b[0], System.Text.RegularExpressions.RegexOptions.Multiline);

        middle = re.Replace(middle, b[1]);

        return left + middle;
    }

}

// <AVi> remove($integer_index, $integer_count)
//  Deletes characters from the atribute value; begins at the zero-based index specified by the first parameter.
internal class AVi : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | remove(integer_index[, integer_count])]' desc='Deletes characters from the attribute value; begins at the zero-based index specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The position to begin deleting the characters.' required='true' /><input name='count' desc='The optional number of characters to delete. If not provided all characters starting from the specified index will be deleted.'  /><output desc='The string that represents the attribute value after the specified number of characters has been deleted.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        if (b.Length < 1)
        {
          throw new Amy(Any.Ql(this), "You must set at least one parameter.");
        }
        if (Any.Rx(a))
        {
            return "";
        }
        // A negative start is raised to 0, and a start past the end returns the value unchanged.
        int start = System.Math.Max(Any.kw(b[0], 0),  0);
        if (start >= a.Length)
        {
            return a;
        }
        // Without a count, everything from start to the end is removed. The count is always capped
        // so it cannot run past the end.
        int len = (b.Length > 1) ? Any.kw(b[1], a.Length) : a.Length;
        // A zero or negative count removes nothing.
        if (len <= 0)
        {
            return a;
        }
        return a.Remove(start, System.Math.Min(len, a.Length - start));
    }

}

// <AVm> replace($oldvalue, $newvalue, $ishex)
//  Replaces all occurrences of the first parameter in the string represented by the attribute value with the value of the second parameter.
internal class AVm : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | replace(oldvalue, newvalue[, ishex])]' desc='Replaces all occurrences of the first parameter in the string represented by the attribute value with the value of the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='oldvalue' desc='The string to be replaced.' required='true' /><input name='newvalue' desc='The string to replace all occurrences of the first parameter.' required='true' /><input name='ishex' desc='The optional boolean value specifying whether the first parameter is a hex representation of a character to replace. Default is false.' default='false' /><output desc='The attribute value with all occurrences of the first parameter replaced with the value of the second parameter.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        if (b.Length < 2)
        {
            throw new Amy(Any.Ql(this), "You must set at least one parameter.");
        }
        if (Any.Rx(a))
        {
            return a;
        }

        // With ishex set, the first argument is read as a base-16 character code. For example,
        // "41" becomes 'A'.
        if (b.Length > 2 && "true".Equals(b[2].ToLower()))
        {
            b[0] = HexToChar(b[0]);
        }
        // An empty search text cannot be matched, so the whole value is replaced by the
        // replacement text.
        if (b[0] == "")
        {
            return b[1];
        }
        a = Any.F(a, b[0], b[1]);
        return a;
    }

    private string HexToChar(string a)
    {
        // Text that is not valid hex makes Convert.ToInt32 throw, so this is not a silent
        // fallback.
        int number = System.Convert.ToInt32(a, 16);
        string val = System.Convert.ToChar(number).ToString();
        return val;
    }

}

// <AVD> rfind($substring, $integer_startindex)
//  Returns the highest zero-based index at which the substring is found in the attribute value.
internal class AVD : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | rfind(substring[, integer_startindex]) ]' desc='Returns the highest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string to search for in the original value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        if (b.Length < 1)
        {
          throw new Amy(Any.Ql(this), "You must set at least one parameter.");
        }
        // The search starts at the given index, capped to the last character and raised to at
        // least 0. If the substring is not found, LastIndexOf returns -1.
        int start = (b.Length > 1) ? Any.kw(b[1], (int)(a.Length - 1)) : (a.Length - 1);
        start = System.Math.Min(start, a.Length - 1);
        start = System.Math.Max(start, 0);
        string ret = Any.RT(a.LastIndexOf(b[0], start));
        return ret;
    }

}

// <AVy> rjust($integer_width, $character)
//  Returns the right-justified atribute value in a string of length specified by the second parameter. Padding is done using the fillchar specified by the first parameter.
internal class AVy : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | rjust(integer_width[, character])]' desc='Returns the right-justified attribute value in a string of length specified by the second parameter. Padding is done using the fillchar specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding, if not specified this defaults to a space.' default=' ' /><output desc='The string right justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        if (b.Length < 1)
        {
          throw new Amy(Any.Ql(this), "You must set at least one parameter.");
        }
        char fillchar = ' ';
        if (b.Length > 1)
        {
            // Only the first character of the fill argument is used.
            fillchar = b[1][0];
        }
        int width = Any.kw(b[0], 0);
        // A width no larger than the current length returns the value unchanged.
        if (a.Length < width)
        {
            int size = width - a.Length;
            string ret = "";
            for (int i = 0; i <  size; i++)
            {
                ret = ret + fillchar;
            }
            return ret + a;
        }
        else
        {
            return a;
        }
    }

}

// <AVp> right($integer_count)
//  Returns the right most characters of the attribute value.
internal class AVp : ARe
{
}

// <AVh> rsplit($delimiter, $integer_index)
//  Splits the string represented by the attribute value into tokens delimited with the first parameter and returns the token at the index specified by the second parameter; counts from the right.
internal class AVh : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | rsplit(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited with the first parameter and returns the token at the index specified by the second parameter; counts from the right.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' /><input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' /><output desc='The requested token.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        if (b.Length < 2)
        {
            throw new Amy(Any.Ql(this), "You must set two paramters.");
        }
        int index = Any.kw(b[1], 1);
        // Index 0 and an empty value both give an empty result, and so does an index out of range
        // below.
        if (index == 0 || Any.Rx(a))
        {
            return "";
        }
        // If no delimiter is given, the value is split on a single space.
        string delim = Any.Rx(b[0]) ? " " : b[0];
        string[] arr = Any.j(a, false, delim);
        int length = arr.Length;
        // A positive index counts from the right, starting at 1. With three tokens, index 1 maps
        // to array position 2 (the last token).
        if (index >= 1 && index <= length)
        {
            index = length - index;
        }
        else if (index < 0 && length + index >= 0)
        {
            index = -1 - index;
        }
        else
        {
            return "";
        }
        return arr[index];
    }

}

// <AVU> substring($integer_index, $integer_length)
//  Returns a substring of the attribute value; starts the zero-based index specified by the parameter and counts to the right.
internal class AVU : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter and counts to the right.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The zero-based index at which the substring starts from the right.' required='true' /><input name='length' desc='The optional length of characters from the start index. The substring to the end is returned if length is not specified.'/><output desc='The substring.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        if (b.Length < 1)
        {
          throw new Amy(Any.Ql(this), "You must set one parameter.");
        }
        int index = Any.kw(b[0], 0);
        int len = (b.Length > 1) ? Any.kw(b[1], -1) : -1;
        // A negative index, or one at or beyond the end, returns the value unchanged.
        if (index >=0 && a.Length > index)
        {
            if (len < 0)
            {
                // Without a length, the result is everything except the last index characters. For
                // "abcdef" with index 2, this gives "abcd".
                a = AUB.k(a, 0, a.Length - index);
            }
            else
            {
                // With a length, the end is capped at the string length. For "abcdef" with index 1
                // and length 2, the result is "de".
                len = System.Math.Min(a.Length, index + len);
                a = AUB.k(a, a.Length - len, a.Length - index);
            }
        }

        return a;
    }

}

// <AVk> s3link($accesskey, $bucket, $path, $sharedkey)
//  Retrieves the link required for S3.
internal class AVk : AnQ, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[ rss:attr | s3link(sharedkey, accesskey, bucket, path) ]' desc='Retrieves the link required for S3.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name=sharedkey   desc='The shared key used to access Amazon.' required=true /><input name=accesskey   desc='The access key used to access Amazon.' required=true /><input name=bucket      desc='The bucket used to access Amazon.' required=true /><input name=path        desc='The path within the bucket for your Amazon account.' required=true /><output desc='The link required for S3.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        if (b.Length < 4)
        {
          throw new Amy("missingparameters", "You must provide at least a sharedkey, accesskey, bucket, and path in order to retrieve a link");
        }

        string ret = "s3://" + b[2] + ".s3.amazonaws.com/" + b[3]
            + "?SharedKey=" + b[0] + "&AccessKey="
            + b[1];

        return ret;
    }

}

// <AVc> sha1hash($converttobase64)
//  Computes the SHA-1 hash of the attribute value.
internal class AVc : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | sha1hash([converttobase64])]' desc='Computes the SHA-1 hash of the attribute value.'><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><output desc='The base 64 encoded SHA1 hash.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to hash
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        string value = a;

        System.Security.Cryptography.HashAlgorithm sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
        // The text is hashed as UTF-8 bytes.
        byte[] hash = sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(value));

        // Base64 is the default. Only an explicit false value switches to the other encoding.
        if (b.Length > 0 && !Any.kg(b[0], true))
        {
            return Any.QR(Any.kb(hash, true));
        }

        return System.Convert.ToBase64String(hash);
    }
}

// <AVn> sql($stringdata)
//  Changes the attribute value to an SQL escaped string.  If the attribute value is a string, the single-line option may be given.
internal class AVn : AQA
{
}

// <AVo> sqlescape($dbtype)
//  Converts the attribute value to an SQL-escaped, single-line string.
internal class AVo : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | sqlescape()]' desc='Converts the attribute value to an SQL-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='dbtype' desc='The database type to encode. The allowed values are SQL or SQLite. Default is SQL.' default='SQL' values='SQL,SQLite' /><output desc='An SQL-escaped version of the attribute value.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        // Any first argument other than "sqlite" gives SQL.
        dbType = 0;
        if (b != null && b.Length > 0 && b[0].ToLower().Equals("sqlite"))
        {
            dbType = 1;
        }
        bool quote = true;
        // The second argument turns quoting off only when it is exactly "false", in any letter
        // case.
        if (b != null && b.Length > 1 && b[1].ToLower().Equals("false"))
        {
            quote = false;
        }

        // An empty value would otherwise produce no text at all. With quoting on it becomes the
        // empty literal instead.
        if (a.Length == 0)
        {
            return quote ? "''" : "";
        }

        string concat = "";
        // Case 0 uses "+" for SQL Server and case 1 uses "||" for SQLite. Any other dialect value
        // leaves the operator empty.
        switch (dbType)
        {
            case 0: // SQL Server
                concat = "+";
                break;
            case 1: // SQLite
                concat = "||";
                break;
          }
        string ret = "";
        Boolean prevquote = false;
        for (int i = 0; i < a.Length; i++)
        {
            char c = a[i];
            switch (c)
            {
                // Tabs, line breaks, quotes and semicolons are never copied as they are. Each is
                // written as a separate escaped expression, which keeps the result on one line.
                case '\t':
                case '\n':
                case '\r':
                case '\'':
                case ';':

                    // An open quoted run must be closed before an escaped character is appended,
                    // or the escape would land inside the literal.
                    if (prevquote)
                    {
                        ret += quote ? "' " : " ";
                        prevquote = false;
                    }
                    // The concatenation operator goes between pieces only, never before the first
                    // one.
                    if (ret.Length > 0)
                    {
                        ret = ret + concat + " ";
                    }
                    ret = ret + EscapeChar(c) + " ";
                    break;
                default:

                    // A new quoted run starts after the start of the value or after an escaped
                    // character. Later plain characters join the open run. For example, with SQL
                    // Server, "a'b" becomes 'a' + CHAR(39) + 'b'.
                    if (!prevquote)
                    {
                        if (ret.Length > 0)
                        {
                            ret = ret + concat + " ";
                        }
                        if (quote) { ret += "'"; }


                        prevquote = true;
                    }
                    ret = ret + c;
                    break;
            }
        }

        // The last run is still open if the value ended on a plain character, so it gets its
        // closing quote here.
        if (prevquote && quote)
        {
            ret += "'";
        }

        return ret;

    }

    string EscapeChar(char c)
    {
        int type = this.dbType;
        switch (type)
        {
            case 0:     // SQL Server
                // A single quote (code 39) becomes CHAR(39), so it never appears inside a quoted
                // literal.
                return "CHAR(" + ((int)(c)) + ")";
            case 1:     // SQLite
                // Only the low eight bits of the character survive this cast.
                byte b = (Byte)c;
                // The high and low four bits of the character code each pick one hex digit, so a
                // tab (code 9) becomes x'09' and a single quote (code 39, 0x27) becomes x'27'.
                return "x'" + HexDigits[((int)((b >> 4) & 0xF))]
                          + HexDigits[(int)(b & 0xF)] + "'";

        }
        return "";
    }

    /// <summary>
    /// Zero selects SQL Server escaping and one selects SQLite escaping.
    /// </summary>
    private int dbType = 0;
    static char[] HexDigits = {'0', '1', '2', '3', '4', '5', '6', '7',
                        '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};

}

// <AVR> sqrt()
//  Returns the square root of the numeric attribute value.
internal class AVR : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "()]' desc='Returns the square root of the numeric attribute value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><output desc='The square root of the attribute value.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        // A value that cannot be parsed counts as 0. A negative value gives NaN from Math.Sqrt.
        string val = Any.Rb(System.Math.Sqrt(Any.s(a, 0)));
        return val;
    }

}

// <AVl> startswith($iffalse, $iftrue, $substring)
//  Returns true (or iftrue) if the attribute values starts with the specified parameter, false (or iffalse) otherwise.
internal class AVl : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | startswith(substring[, iftrue][, iffalse])]' desc='Returns true (or iftrue) if the attribute values starts with the specified parameter, false (or iffalse) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string expected at the begining.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value starts with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not start with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        if (b.Length < 1)
        {
          throw new Amy(Any.Ql(this), "You must set one parameter.");
        }
        string iftrue = (b != null && b.Length > 1) ? b[1] : "true";
        string iffalse = (b != null && b.Length > 2) ? b[2] : "false";

        // The check is culture-sensitive and case-sensitive.
        string ret = a.StartsWith(b[0]) ? iftrue : iffalse;
        return ret;
    }

}

// <AVQ> stripped()
//  Returns the string with any HTML markup removed.
internal class AVQ : Ank, gU
{
  public string fz()
    {
        string rss = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "()]' desc='Returns the string with any HTML markup removed.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='Returns the original string with any HTML markup removed.'/></rsb:info>";
        return rss;
    }

    // Jh returns the value of this formatter
    // a = the value to format
    // b = the arguments to the formatter
    public override string Jh(string a, string[] b)
    {
        string ret = a;
        int start, end;
        if (a.Length > 0)
        {
            // Only this copy is trimmed. The positions are found in and cut from ret, so the
            // leading white space does not shift them.
            a = a.Trim();

            start = ret.IndexOf('<');
            end = start >= 0 ? ret.IndexOf('>', start) : -1;

            // Each pass cuts out the first '<' through the first '>' after it. The loop stops when
            // no '>' follows a '<'.
            while (start >= 0 && end > 0 && end > start)
            {
                // The positions are searched again after every cut because removing text shifts
                // everything that follows.
                ret = AUB.k(ret, 0, start) + AUB.v(ret, end + 1);
                start = ret.IndexOf('<');
                end = start >= 0 ? ret.IndexOf('>', start) : -1;
            }
        }

        return ret;
    }

}
}
