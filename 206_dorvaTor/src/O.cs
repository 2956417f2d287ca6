/*
 * Defines a set of attribute-value formatters and the Uhe table that maps formatter names to their
 * types. Most formatters derive from Unr and implement Al, and pair two members. YB returns an
 * rsb:info XML block describing the call syntax, the inputs and the output. An override of Ge
 * takes the attribute value and an optional positional parameter array, and returns the formatted
 * string. Several empty subclasses change no behaviour, so the same logic is reachable under a
 * second table name. Uhe.M fills its shared static table on the first call and answers every later
 * lookup from it.
 */
using System;
using System.Text;

using System.Text.RegularExpressions;

using System.Xml.Xsl;

namespace dorvaTor
{
    /// <summary>
    /// Leap-year test: Ge turns the attribute value into a year and returns one of two
    /// caller-chosen strings.
    /// </summary>
    internal class UyP : Unr, Al
    {
        /// <summary>
        /// The help markup is rebuilt on every call, and its title takes the call name from
        /// Uni.fM(this) rather than from a fixed literal.
        /// </summary>
        public string YB() 
        {
            string e = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "([ifleap][, ifnotleap])]' desc='Returns true (or ifleap) if the 4-digit year represented by the attribute value is a leap year, false (or ifnotleap) otherwise.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='ifleap'    desc='The optional value returned if the attribute value is a leap year.' default='true'  /><input name='ifnotleap' desc='The optional value returned if the attribute value is not a leap year.' default='false' /><output desc='True (or ifleap) if the year is leap. False (or ifnotleap) otherwise.' /></rsb:info>"; return e; }
        public override string Ge(string value, string[] parameters)



        {
            // Both result strings are optional and positional. With null or empty parameters they
            // stay "true" and "false", and a single parameter replaces only the leap result.
            string ifleap = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
            string ifnotleap = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

            // Values for which Uni.MB holds get the non-leap result at once and never reach Uni.u
            // or Ung.x.
            if (Uni.MB(value))
                return ifnotleap;

            // Uni.u is called with 1 as its second argument, and the leap decision itself is
            // delegated to Ung.x, whose result picks the returned string.
            int year = Uni.u(value, 1);
            return Ung.x(year) ? ifleap : ifnotleap;
        }
    }

    /// <summary>
    /// Numeric less-than test. Uhg, registered as LESSTHAN, inherits it unchanged, and ISLESS maps
    /// here directly.
    /// </summary>
    internal class Uyk : Unr, Al
    {
        public string YB() 
        {
            string e = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "(value[, ifless][, ifnotless])]' desc='Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifless'    desc='The optional value returned if the attribute value is less than the parameter value.' default='true'  /><input name='ifnotless' desc='The optional value returned if the attribute value is not less than the parameter value.' default='false' /><output desc='The string true/false or ifless/ifnotless as described.'/></rsb:info>"; return e; }
        public override string Ge(string value, string[] parameters)



        {
            // The comparison value is required, and an empty array raises UgQ carrying the name
            // from Uni.fM.
            if (parameters.Length < 1) throw new UgQ(Uni.fM(this), "You must set one parameter.");

            // Both sides become doubles through Uni.W with 0 as its second argument, so the
            // comparison is numeric, not an ordinal string comparison.
            double val = Uni.W(value, 0), obj = Uni.W(parameters[0], 0);

            // The result strings sit at positions 1 and 2 because position 0 holds the comparison
            // value. For example, parameters {"5","yes"} make "yes" the less-than result and keep
            // "false" as the other.
            string ifless = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
            string ifnotless = parameters != null && parameters.Length > 2 ? parameters[2] : "false";

            // Equal values are not less, so they give ifnotless, and there is no separate outcome
            // for equality.
            return (val < obj ? ifless : ifnotless);
        }
    }

    /// <summary>
    /// Character-class test in which every letter must be lowercase; other characters are skipped.
    /// </summary>
    internal class Uyo : Unr, Al
    {
        /// <summary>
        /// Unlike some siblings, the title here is a fixed literal and does not go through Uni.fM.
        /// </summary>
        public string YB() 
        {
            string e = "<rsb:info title='[rss:attr | islower([iflower][, ifnotlower])]'desc='Returns true (or iflower) if all letters in the attribute value are lowercase and there is at least one character that is a letter, false (or ifnotlower) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='iflower' desc='The optional value returned if the attribute value is lowercase.' default= 'true' /><input name='ifnotlower' desc='The optional value returned if the attribute value is not lowercase.' default= 'false' /><output desc='The string true/false or iflower/ifnotlower as described.'/></rsb:info>"; return e; }
        public override string Ge(string value, string[] parameters)



        {
            // Defaults are "true" and "false", and either may be overridden by position 0 or 1.
            string iflower = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
            string ifnotlower = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

            // Values for which Uni.MB holds give the negative result without entering the
            // character loop.
            if (Uni.MB(value)) return ifnotlower;

            // Only letters must pass char.IsLower, and at least one letter is required. "abc" and
            // "abc 1" give iflower, "aBc" and "12" give ifnotlower.
            bool hasLetter = false;
            for (int i = 0; i < value.Length; i++)
            {
                // Digits, spaces and punctuation are skipped outright, so they neither fail the
                // test nor satisfy the need for a letter.
                if (!char.IsLetter(value[i])) continue;
                hasLetter = true;
                // The loop stops at the first letter that is not lowercase and does not scan the
                // rest of the value.
                if (!char.IsLower(value[i])) return ifnotlower;
            }

            // This line is reached only when no letter failed. hasLetter then separates
            // all-lowercase text from text with no letters, such as "12", which gives ifnotlower.
            return hasLetter ? iflower : ifnotlower;
        }
    }

    /// <summary>
    /// Whitespace-only test: every character of a value that passes the Uni.MB check must satisfy
    /// char.IsWhiteSpace.
    /// </summary>
    internal class Uyt : Unr, Al
    {
        public string YB() 
        {
            string e = "<rsb:info title='[rss:attr | isspace([ifspace][, ifnotspace])]' desc='Return true (or ifspace) if there are only white-space characters in the attribute value and there is at least one character, false (or ifnotspace) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='ifspace' desc='The optional value returned if the attribute value is a space.' default= 'true' /><input name='ifnotspace' desc='The optional value returned if the attribute value is not a space.' default= 'false' /><output desc='The string true/false or ifspace/ifnotspace as described.'/></rsb:info>"; return e; }
        public override string Ge(string value, string[] parameters)



        {
            // Defaults are "true" and "false", overridden by position 0 and position 1.
            string ifspace = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
            string ifnotspace = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

            // This early return matters because an empty string would pass the loop below
            // vacuously and reach ifspace.
            if (Uni.MB(value)) return ifnotspace;

            // No character is skipped here. Tabs and newlines pass char.IsWhiteSpace, so "\t \n"
            // gives ifspace, while " a " returns ifnotspace as soon as it reaches 'a'.
            for (int i = 0; i < value.Length; i++)
                if (!char.IsWhiteSpace(value[i])) return ifnotspace;

            return ifspace;
        }
    }

    /// <summary>
    /// Character-class test in which every letter must be uppercase; other characters are skipped.
    /// </summary>
    internal class UyA : Unr, Al
    {
        /// <summary>
        /// As with the lowercase test, the title is a fixed literal rather than built from Uni.fM.
        /// </summary>
        public string YB() 
        {
            string e = "<rsb:info title='[rss:attr | isupper([ifupper][, ifnotupper])]'desc='Returns true (or ifupper) if all letters in the attribute value are uppercase and there is at least one character that is a letter, false (or ifnotupper) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='ifupper' desc='The optional value returned if the attribute value is uppercase.' default= 'true' /><input name='ifnotupper' desc='The optional value returned if the attribute value is not uppercase.' default= 'false' /><output desc='The string true/false or ifupper/ifnotupper as described.'/></rsb:info>"; return e; }
        public override string Ge(string value, string[] parameters)



        {
            // Defaults are "true" and "false", and positions 0 and 1 override them independently.
            string ifupper = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
            string ifnotupper = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

            // Values for which Uni.MB holds return ifnotupper before any character is examined.
            if (Uni.MB(value)) return ifnotupper;

            // Only letters must pass char.IsUpper, and at least one letter is required. "ABC",
            // "AB-C" and "AB1" give ifupper, "AbC" gives ifnotupper.
            bool hasLetter = false;
            for (int i = 0; i < value.Length; i++)
            {
                // Non-letters are passed over, so they cannot make the result negative on their
                // own.
                if (!char.IsLetter(value[i])) continue;
                hasLetter = true;
                // The first lowercase or otherwise non-uppercase letter ends the scan immediately.
                if (!char.IsUpper(value[i])) return ifnotupper;
            }

            // hasLetter stays false for input like "123", so letterless text gives ifnotupper even
            // though nothing failed.
            return hasLetter ? ifupper : ifnotupper;
        }
    }

    // Joins the string representation of each of the attribute values together using the specified delimiter.
    internal class Uyz : Uyl
    {
    }

    // Converts the attribute value to a JSON-escaped, single-line string. 
    internal class UhJ : Unr, Al
    {
        /// <summary>
        /// The syntax shows no inputs, which matches Ge ignoring its parameter array.
        /// </summary>
        public string YB() 
        {
            string e = "<rsb:info title='[rss:attr | jsonescape()]' desc='Converts the attribute value to a JSON-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A JSON-escaped version of the attribute value.'/></rsb:info>"; return e; }
        /// <summary>
        /// All escaping is done by Uni.lX, and parameters are never read.
        /// </summary>
        public override string Ge(string value, string[] parameters) { string r = Uni.lX(value); return r; }
    }

    // Returns the attribute value left-justified in a string of length specified by the first parameter. Padding is done using the fillchar specified by the second parameter.
    internal class UhU : Unr, Al
    {
        /// <summary>
        /// The width input is marked required, and the fill character defaults to a space.
        /// </summary>
        public string YB() 
        {
            string e = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "(integer_width[, character])]' desc='Returns the attribute value left-justified in a string of length specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. The default is a space.' default=' ' /><output desc='The string left justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></rsb:info>"; return e; }
        public override string Ge(string value, string[] parameters)





		{
			// The width is required, and an empty array raises UgQ naming this formatter.
			if (parameters.Length < 1) throw new UgQ(Uni.fM(this), "You must set at least one parameter.");

			char character = ' ';
			// Only the first character of the second parameter is used, so "*-" pads with '*'.
			if (parameters.Length > 1) character = parameters[1][0];

			// The width is read through Uni.u with 0 as its second argument. Any width not above
			// the current length returns the value unchanged.
			int len = Uni.u(parameters[0], 0);

			if (value.Length < len)
			{
				// Worked example: value "ab", width 5 and fill '.' give i = 3 and the result
				// "ab..."; the padding goes on the right because the text is left-justified.
				int i = len - value.Length;
				string add = "";
				// One fill character is appended per pass, i passes in all.
				for (int count = 0; count < i; count++) add += character;

				return value + add;
			}
			else return value;
		}
	}

    // Same as the left-justify formatter, registered under another name.
    internal class Uhx : UhU
    {
    }

    /// <summary>
    /// Name-to-type registry for formatters, backed by a static table that is filled lazily.
    /// </summary>
    internal class Uhe
    {
        // static method to return the formatter class given the formatter name
        public static Type M(string name)
        {







            // Only the first call fills the table; later calls find it non-null and go straight to
            // the lookup.
            if (Formatters == null)
            {
                // Every key is a shared dotted prefix followed by an upper-case formatter name,
                // and M looks the name up exactly as given, adding no prefix and changing no case
                // itself.
                Formatters = new UBS<string, Type>();
                Formatters.I("MELMETRO.FORMATTERS.ABS", typeof(Uny));
                Formatters.I("MELMETRO.FORMATTERS.ADD", typeof(Unh));
                Formatters.I("MELMETRO.FORMATTERS.ADDSTYLE", typeof(UnF));                
                Formatters.I("MELMETRO.FORMATTERS.AND", typeof(Unc));                
                Formatters.I("MELMETRO.FORMATTERS.ARRAYFIND", typeof(UnM));
                Formatters.I("MELMETRO.FORMATTERS.AZURELINK", typeof(Unk));
                Formatters.I("MELMETRO.FORMATTERS.BASE64DECODE", typeof(Uno));
                Formatters.I("MELMETRO.FORMATTERS.BASE64ENCODE", typeof(Unt));
                Formatters.I("MELMETRO.FORMATTERS.CAPITALIZE", typeof(UnA));
                Formatters.I("MELMETRO.FORMATTERS.CAPITALIZEALL", typeof(Unz));
                Formatters.I("MELMETRO.FORMATTERS.CAPTCHA", typeof(USJ));
                Formatters.I("MELMETRO.FORMATTERS.CEILING", typeof(USU));
                Formatters.I("MELMETRO.FORMATTERS.CENTER", typeof(USx));
                Formatters.I("MELMETRO.FORMATTERS.COMPARE", typeof(USe));
                Formatters.I("MELMETRO.FORMATTERS.CONTAINS", typeof(USg));
                Formatters.I("MELMETRO.FORMATTERS.COUNT", typeof(USQ));
                Formatters.I("MELMETRO.FORMATTERS.CURRENCY", typeof(USV));
                Formatters.I("MELMETRO.FORMATTERS.DATE", typeof(USl));
                Formatters.I("MELMETRO.FORMATTERS.DATEADD", typeof(USi));
                Formatters.I("MELMETRO.FORMATTERS.DATEDIFF", typeof(USd));
                Formatters.I("MELMETRO.FORMATTERS.DAY", typeof(USn));
                Formatters.I("MELMETRO.FORMATTERS.DAYOFWEEK", typeof(USS));
                Formatters.I("MELMETRO.FORMATTERS.DAYOFYEAR", typeof(USr));
                Formatters.I("MELMETRO.FORMATTERS.DECIMAL", typeof(USy));
                Formatters.I("MELMETRO.FORMATTERS.DEF", typeof(USh));
                Formatters.I("MELMETRO.FORMATTERS.DIRECTORY", typeof(USc));
                Formatters.I("MELMETRO.FORMATTERS.DIREXISTS", typeof(USM));
                Formatters.I("MELMETRO.FORMATTERS.DIV", typeof(USk));
                Formatters.I("MELMETRO.FORMATTERS.DIVIDE", typeof(USP));
                Formatters.I("MELMETRO.FORMATTERS.EMPTY", typeof(USo));
                Formatters.I("MELMETRO.FORMATTERS.ENDSWITH", typeof(USt));
                Formatters.I("MELMETRO.FORMATTERS.EQUALS", typeof(USA));
                Formatters.I("MELMETRO.FORMATTERS.ESCAPECHARACTER", typeof(USz));
                Formatters.I("MELMETRO.FORMATTERS.EXPANDTABS", typeof(UrJ));
                Formatters.I("MELMETRO.FORMATTERS.EXPR", typeof(UrU));
                Formatters.I("MELMETRO.FORMATTERS.FILECTIME", typeof(Ure));
                Formatters.I("MELMETRO.FORMATTERS.FILEEXISTS", typeof(Urg));
                Formatters.I("MELMETRO.FORMATTERS.FILEEXT", typeof(UrQ));
                Formatters.I("MELMETRO.FORMATTERS.FILEMTIME", typeof(UrB));
                Formatters.I("MELMETRO.FORMATTERS.FILENAME", typeof(Uri));
                Formatters.I("MELMETRO.FORMATTERS.FILESIZE", typeof(Urn));
                Formatters.I("MELMETRO.FORMATTERS.FILETIMENOW", typeof(UrS));
                Formatters.I("MELMETRO.FORMATTERS.FIND", typeof(Ury));
                Formatters.I("MELMETRO.FORMATTERS.FLATTENXML", typeof(Urh));
                Formatters.I("MELMETRO.FORMATTERS.FLOOR", typeof(UrF));
                Formatters.I("MELMETRO.FORMATTERS.FROMFILETIME", typeof(Urc));
                Formatters.I("MELMETRO.FORMATTERS.FULLPATH", typeof(UrP));
                Formatters.I("MELMETRO.FORMATTERS.GETCWD", typeof(Urk));
                Formatters.I("MELMETRO.FORMATTERS.GETDIRNAME", typeof(USF));
                Formatters.I("MELMETRO.FORMATTERS.GETFILECTIME", typeof(Urx));
                Formatters.I("MELMETRO.FORMATTERS.GETFILEEXT", typeof(UrW));
                Formatters.I("MELMETRO.FORMATTERS.GETFILEMTIME", typeof(UrV));
                Formatters.I("MELMETRO.FORMATTERS.GETFILENAME", typeof(Url));
                Formatters.I("MELMETRO.FORMATTERS.GETFILESIZE", typeof(Urd));
                Formatters.I("MELMETRO.FORMATTERS.GETFULLPATH", typeof(UrM));
                Formatters.I("MELMETRO.FORMATTERS.GETLENGTH", typeof(Uro));
                Formatters.I("MELMETRO.FORMATTERS.GETROOTPATH", typeof(Urt));
                Formatters.I("MELMETRO.FORMATTERS.GOOGLEMETER", typeof(UrA));
                Formatters.I("MELMETRO.FORMATTERS.GOOGLEQRCODE", typeof(Urz));
                // GREATERTHAN and ISGREATER map to different classes, UyU and UyJ, unlike
                // LESSTHAN, whose class derives from the ISLESS class.
                Formatters.I("MELMETRO.FORMATTERS.GREATERTHAN", typeof(UyU));
                Formatters.I("MELMETRO.FORMATTERS.GUID", typeof(Uyx));
                Formatters.I("MELMETRO.FORMATTERS.HIGHLIGHT", typeof(Uye));
                Formatters.I("MELMETRO.FORMATTERS.HIGHLIGHTWORD", typeof(Uyg));
                Formatters.I("MELMETRO.FORMATTERS.HTMLDECODE", typeof(UyW));
                Formatters.I("MELMETRO.FORMATTERS.HTMLENCODE", typeof(UyQ));
                Formatters.I("MELMETRO.FORMATTERS.IFEQUAL", typeof(UyV));
                Formatters.I("MELMETRO.FORMATTERS.IFMATCHES", typeof(UyB));
                Formatters.I("MELMETRO.FORMATTERS.IMPLODE", typeof(Uyl));
                Formatters.I("MELMETRO.FORMATTERS.INSERT", typeof(Uyi));
                Formatters.I("MELMETRO.FORMATTERS.ISALPHA", typeof(Uyd));
                Formatters.I("MELMETRO.FORMATTERS.ISALPHABETIC", typeof(Uyn));
                Formatters.I("MELMETRO.FORMATTERS.ISALPHANUM", typeof(UyS));
                Formatters.I("MELMETRO.FORMATTERS.ISALPHANUMERIC", typeof(Uyr));
                Formatters.I("MELMETRO.FORMATTERS.ISBETWEEN", typeof(Uyy));
                Formatters.I("MELMETRO.FORMATTERS.ISCHILD", typeof(Uyh));
                Formatters.I("MELMETRO.FORMATTERS.ISDIGIT", typeof(Uyc));
                Formatters.I("MELMETRO.FORMATTERS.ISEQUAL", typeof(UyM));
                Formatters.I("MELMETRO.FORMATTERS.ISGREATER", typeof(UyJ));
                // ISLEAP, ISLESS, ISLOWER, ISSPACE and ISUPPER map to the test classes defined
                // earlier in this file.
                Formatters.I("MELMETRO.FORMATTERS.ISLEAP", typeof(UyP));
                Formatters.I("MELMETRO.FORMATTERS.ISLESS", typeof(Uyk));
                Formatters.I("MELMETRO.FORMATTERS.ISLOWER", typeof(Uyo));
                Formatters.I("MELMETRO.FORMATTERS.ISNUMERIC", typeof(UyF));
                Formatters.I("MELMETRO.FORMATTERS.ISSPACE", typeof(Uyt));
                Formatters.I("MELMETRO.FORMATTERS.ISUPPER", typeof(UyA));
                // JOIN maps to Uyz, an empty subclass of Uyl, which is the type behind IMPLODE, so
                // both names run the same logic.
                Formatters.I("MELMETRO.FORMATTERS.JOIN", typeof(Uyz));
                // JUST maps to Uhx, an empty subclass of UhU, so it behaves exactly like LJUST.
                Formatters.I("MELMETRO.FORMATTERS.JUST", typeof(Uhx));
                Formatters.I("MELMETRO.FORMATTERS.LESSTHAN", typeof(Uhg));
                Formatters.I("MELMETRO.FORMATTERS.LFIND", typeof(Urr));
                Formatters.I("MELMETRO.FORMATTERS.LJUST", typeof(UhU));
                Formatters.I("MELMETRO.FORMATTERS.LSPLIT", typeof(UhW));
                Formatters.I("MELMETRO.FORMATTERS.MATCH", typeof(UhQ));
                // MATHADD, MATHMOD, MATHPOW, MATHROUND and MATHSUB map to empty subclasses of the
                // types behind ADD, MODULUS, POW, ROUND and SUBTRACT.
                Formatters.I("MELMETRO.FORMATTERS.MATHADD", typeof(UhV));
                Formatters.I("MELMETRO.FORMATTERS.MATHMOD", typeof(Uhl));
                Formatters.I("MELMETRO.FORMATTERS.MATHPOW", typeof(Uhd));
                Formatters.I("MELMETRO.FORMATTERS.MATHROUND", typeof(UhS));
                Formatters.I("MELMETRO.FORMATTERS.MATHSUB", typeof(Uhy));
                Formatters.I("MELMETRO.FORMATTERS.MD5HASH", typeof(Uhh));
                Formatters.I("MELMETRO.FORMATTERS.MODULUS", typeof(UhB));
                Formatters.I("MELMETRO.FORMATTERS.MONTH", typeof(UhF));
                Formatters.I("MELMETRO.FORMATTERS.MULTIPLY", typeof(Uhc));
                Formatters.I("MELMETRO.FORMATTERS.NOTEQUALS", typeof(UhM));
                Formatters.I("MELMETRO.FORMATTERS.NOW", typeof(USB));
                Formatters.I("MELMETRO.FORMATTERS.NOWHITESPACE", typeof(UhP));
                Formatters.I("MELMETRO.FORMATTERS.OR", typeof(Uhk));
                Formatters.I("MELMETRO.FORMATTERS.PATHCOMBINE", typeof(Uho));
                Formatters.I("MELMETRO.FORMATTERS.PERCENTAGE", typeof(Uht));
                Formatters.I("MELMETRO.FORMATTERS.PLATFORM", typeof(UhA));
                Formatters.I("MELMETRO.FORMATTERS.POW", typeof(Uhi));
                Formatters.I("MELMETRO.FORMATTERS.PRINT", typeof(Uhz));
                Formatters.I("MELMETRO.FORMATTERS.RAND", typeof(UFU));
                Formatters.I("MELMETRO.FORMATTERS.RANDOM", typeof(UFJ));
                Formatters.I("MELMETRO.FORMATTERS.RANDOMTEXT", typeof(UFx));
                Formatters.I("MELMETRO.FORMATTERS.READABLESIZE", typeof(UFe));
                Formatters.I("MELMETRO.FORMATTERS.REGEX", typeof(UFg));
                Formatters.I("MELMETRO.FORMATTERS.REGEXMATCH", typeof(UFW));
                Formatters.I("MELMETRO.FORMATTERS.REGEXREPLACE", typeof(UFQ));
                Formatters.I("MELMETRO.FORMATTERS.REMOVE", typeof(UFV));
                Formatters.I("MELMETRO.FORMATTERS.REPLACE", typeof(UFB));
                Formatters.I("MELMETRO.FORMATTERS.RFIND", typeof(UFl));
                Formatters.I("MELMETRO.FORMATTERS.RJUST", typeof(UFi));
                Formatters.I("MELMETRO.FORMATTERS.ROOTPATH", typeof(UFd));
                Formatters.I("MELMETRO.FORMATTERS.ROUND", typeof(Uhn));
                Formatters.I("MELMETRO.FORMATTERS.RSPLIT", typeof(UFn));
                Formatters.I("MELMETRO.FORMATTERS.RSUBSTRING", typeof(UFS));
                Formatters.I("MELMETRO.FORMATTERS.S3LINK", typeof(UFr));
                Formatters.I("MELMETRO.FORMATTERS.SHA1HASH", typeof(UFy));
                Formatters.I("MELMETRO.FORMATTERS.SPLIT", typeof(UFh));
                Formatters.I("MELMETRO.FORMATTERS.SQLESCAPE", typeof(UFF));
                Formatters.I("MELMETRO.FORMATTERS.SQRT", typeof(UFc));
                Formatters.I("MELMETRO.FORMATTERS.STARTSWITH", typeof(UFM));
                Formatters.I("MELMETRO.FORMATTERS.STRIPHTML", typeof(UFP));
                Formatters.I("MELMETRO.FORMATTERS.SUBSTRING", typeof(UFk));
                Formatters.I("MELMETRO.FORMATTERS.SUBTRACT", typeof(Uhr));
                Formatters.I("MELMETRO.FORMATTERS.TOALPHA", typeof(UFo));
                Formatters.I("MELMETRO.FORMATTERS.TOALPHANUM", typeof(UFt));
                Formatters.I("MELMETRO.FORMATTERS.TOANCHOR", typeof(UFA));
                Formatters.I("MELMETRO.FORMATTERS.TOBOLD", typeof(UFz));
                Formatters.I("MELMETRO.FORMATTERS.TODATE", typeof(UcJ));
                Formatters.I("MELMETRO.FORMATTERS.TOFILENAME", typeof(UcU));
                Formatters.I("MELMETRO.FORMATTERS.TOFILETIME", typeof(Ucx));
                Formatters.I("MELMETRO.FORMATTERS.TOITALIC", typeof(Uce));
                Formatters.I("MELMETRO.FORMATTERS.TOLINK", typeof(Ucg));
                Formatters.I("MELMETRO.FORMATTERS.TOLOWER", typeof(UcW));
                Formatters.I("MELMETRO.FORMATTERS.TOMAILTO", typeof(UcQ));
                Formatters.I("MELMETRO.FORMATTERS.TOMONTH", typeof(UcV));
                Formatters.I("MELMETRO.FORMATTERS.TOUPPER", typeof(UcB));
                Formatters.I("MELMETRO.FORMATTERS.TOUTC", typeof(Ucl));
                Formatters.I("MELMETRO.FORMATTERS.TRIM", typeof(Uci));
                Formatters.I("MELMETRO.FORMATTERS.TRIMEND", typeof(Ucd));
                Formatters.I("MELMETRO.FORMATTERS.TRIMSTART", typeof(Ucn));
                Formatters.I("MELMETRO.FORMATTERS.TRUNCATE", typeof(UcS));
                Formatters.I("MELMETRO.FORMATTERS.URLDECODE", typeof(Ucr));
                Formatters.I("MELMETRO.FORMATTERS.URLENCODE", typeof(Ucy));
                Formatters.I("MELMETRO.FORMATTERS.UTCNOW", typeof(Uch));
                Formatters.I("MELMETRO.FORMATTERS.WEEKDAY", typeof(UcF));
                Formatters.I("MELMETRO.FORMATTERS.YEAR", typeof(Ucc));
                Formatters.I("MELMETRO.FORMATTERS.YUIBUTTON", typeof(UcM));          
                Formatters.I("MELMETRO.FORMATTERS.YUIDATEPICKER", typeof(Uck));
                Formatters.I("MELMETRO.FORMATTERS.YUIRTE", typeof(Uco));
            }

            return Formatters.ContainsKey(name) ? Formatters.I(name) : null;
        }

        // formatters
        private static UBS<string, Type> Formatters = null;

    }

    /// <summary>
    /// Registered as LESSTHAN; all behaviour comes from Uyk.
    /// </summary>
    internal class Uhg : Uyk
    {
    }

    // Splits the string representation of the attribute value into tokens delimited by the first parameter and returns the token at the index specified by the second parameter; counts from the left. 
    internal class UhW : Unr, Al
    {
        public string YB() 
        {
            // The index input is documented as 1-based, which matches the shift applied in Ge.
            string e = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited by the first parameter and returns the token at the index specified by the second parameter; counts from the left.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' /><input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' /><output desc='The requested token.'/></rsb:info>"; return e; }
        public override string Ge(string value, string[] parameters)




        {
            // Both the delimiter and the index are required, and fewer than two parameters raise
            // UgQ.
            if (parameters.Length < 2) throw new UgQ(Uni.fM(this), "You must set two parameters.");

            // The index is 1-based from the left, and negative values count from the right.
            int index = Uni.u(parameters[1], 1);

            // Index 0 names no token and returns an empty string, as does a value for which Uni.MB
            // holds.
            if (index == 0 || Uni.MB(value)) return "";

            // A delimiter for which Uni.MB holds is replaced by a single space.
            string delimiter = Uni.MB(parameters[0]) ? " " : parameters[0];

            // The token count from Uni.r sets the bounds that the index checks below rely on.
            string[] tokens = Uni.r(value, false, delimiter);
            int tokenCount = tokens.Length;

            // With tokens {a,b,c}, 1 gives a, 3 gives c, -1 gives c (3 + -1 = 2) and -3 gives a.
            // Indexes 4 and -4 fall outside and return an empty string.
            if (index >= 1 && index <= tokenCount) index--;
            else if (index < 0 && tokenCount + index >= 0) index = tokenCount + index;
            else return "";

            // After the checks above, index is always a valid zero-based position in tokens.
            return tokens[index];
        }
    }

    // Searches the string representation of the attribute value for an occurrence of the regular expression supplied in the pattern parameter.
    internal class UhQ : Unr, Al
    {
        public string YB() 
        {
            // The documented index default is 0, while Ge uses -1 when the parameter is absent;
            // both select the first match.
            string e = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "(pattern[, index][, option])]' desc='Searches the string represented by the attribute value for an occurrence of the regular expression supplied in the pattern parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='pattern' desc='The regular expression pattern to match.' required='true' /><input name='index'   desc='The optional numbered index of the match to return. The default is 0.' default='0'/><input name='option'   desc='The optional comma-separated list of regular expression options. Some of the commonly used options are IgnoreCase, Multiline, Singleline, and IgnorePatternWhitespace.' default='' /><output                     desc='The result of the regular expression match.'/></rsb:info>"; return e; }
        public override string Ge(string value, string[] parameters)






        {
            // The pattern is required, and an empty array raises UgQ.
            if (parameters.Length < 1) throw new UgQ(Uni.fM(this), "You must set at least one parameter.");

            // A value for which Uni.MB holds is returned as it is, whereas an empty pattern gives
            // an empty string.
            if (Uni.MB(value)) return value;
            if (Uni.MB(parameters[0])) return "";

            // use index
            int index = -1;
            // Without an index parameter, index stays -1 and selects the single-match path. A
            // given index is zero-based, so 0 means the first match.
            if (parameters.Length > 1) index = Uni.u(parameters[1], 0);

            // set options
            RegexOptions options = RegexOptions.None;
            if (parameters.Length > 2)
            {
                // Options are found by substring search in the lowercased text, so case and
                // separators do not matter: "IgnoreCase,Multiline" and "multiline ignorecase" set
                // the same flags. Option names not tested here have no effect.
                string _options = parameters[2].ToLower();
                if (_options.IndexOf("singleline") >= 0) options = options | RegexOptions.Singleline;
                if (_options.IndexOf("multiline") >= 0) options = options | RegexOptions.Multiline;
                if (_options.IndexOf("ignorecase") >= 0) options = options | RegexOptions.IgnoreCase;
                if (_options.IndexOf("ignorepatternwhitespace") >= 0) options = options | RegexOptions.IgnorePatternWhitespace;
            }

            // A negative index, whether the default or passed explicitly, returns the first
            // match's Value, which is an empty string when nothing matches.
            if (index < 0)
            {
                return Regex.Match(value, parameters[0], options).Value;
            }
            else
            {
                // An invalid pattern makes the Regex constructor throw ArgumentException, which is
                // not caught here.
                Regex regexObj = new Regex(parameters[0], options);
                MatchCollection matches = regexObj.Matches(value);
                // An index at or beyond the match count gives an empty string, for example index 2
                // when there are two matches.
                if (index >= matches.Count) return "";
                else return matches[index].Value;
            }
        }
    }

    /// <summary>
    /// Registered as MATHADD; it inherits everything from Unh, the type behind ADD.
    /// </summary>
    internal class UhV : Unh
    {
    }

    /// <summary>
    /// Modulus formatter, reachable as MODULUS and, through the empty subclass Uhl, as MATHMOD.
    /// </summary>
    internal class UhB : Unr, Al
    {
        public string YB() 
        {
            string e = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "(value)]' desc='Returns the modulus of the numeric attribute value divided by the specified parameter value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The number to divide the attribute value by.' required='true' /><output desc='The modulus of the attribute value divided by the specified parameter.'/></rsb:info>"; return e; }
        public override string Ge(string value, string[] parameters)
        {
            // The divisor is required, and an empty array raises UgQ.
            if (parameters.Length < 1) throw new UgQ(Uni.fM(this), "You must set one parameter.");
            // Double % keeps the dividend's sign and handles fractions: 7 % 3 is 1, -7 % 3 is -1
            // and 7.5 % 2 is 1.5. A divisor of 0 gives NaN, not an exception, because this is
            // double arithmetic.
            return Uni.MV(Uni.W(value, 0) % Uni.W(parameters[0], 1));
        }
    }

    internal class Uhl : UhB
    {
    }

    // Returns the numeric attribute value raised to the power specified by the parameter value.
    internal class Uhi : Unr, Al
    {
        public string YB() 
        {
            string e = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "([value])]' desc='Returns the numeric attribute value raised to the power specified by the parameter value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional power to raise the attribute value to. Default is 2.' default='2' /><output desc='Result of raising the attribute value to the specified power.'/></rsb:info>"; return e; }
        public override string Ge(string value, string[] parameters)
        {
            // The exponent defaults to 2, both when no parameter is given and as the fallback
            // passed to Uni.W.
            double n = 2;
            if (parameters != null && parameters.Length > 0) n = Uni.W(parameters[0], 2);

            // Math.Pow follows floating-point rules: 2 to the power -1 is 0.5, and a negative base
            // with a fractional exponent, such as -8 to the power 0.5, gives NaN.
            return Uni.MV(Math.Pow(Uni.W(value, 0), n));
        }
    }

    /// <summary>
    /// Registered as MATHPOW; same behaviour as Uhi, the type behind POW.
    /// </summary>
    internal class Uhd : Uhi
    {
    }

    // Returns the numeric attribute value rounded to the number of decimal places specified by the parameter.
    internal class Uhn : Unr, Al
    {
        public string YB() 
        {
            string e = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "([integer_value])]' desc='Returns the numeric attribute value rounded to the number of decimal places specified by the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional number of decimal places. Default is 2.' default='2' /><output desc='Result of rounding the attribute value to the specified number of decimal places.'/></rsb:info>"; return e; }
        public override string Ge(string value, string[] parameters)
        {
            // Two decimal places is the default, used both when no parameter is given and as the
            // fallback passed to Uni.u.
            int n = 2;
            if (parameters != null && parameters.Length > 0) n = Uni.u(parameters[0], 2);

            double newvalue = Uni.W(value, 0);
            // Rounding works by scaling: 3.14159 with n = 2 becomes 314.159, rounds to 314 and
            // divides back to 3.14. A negative n rounds left of the point, so 1234 with n = -2
            // scales to 12.34, rounds to 12 and returns 1200.
            newvalue *= Math.Pow(10, n);
            // Math.Round without a mode rounds exact halves to the even integer, so 2.5 with n = 0
            // gives 2 and 3.5 gives 4.
            newvalue = Math.Round(newvalue);
            newvalue /= Math.Pow(10, n);

            return Uni.MV(newvalue);
        }
    }

    /// <summary>
    /// Registered as MATHROUND; same behaviour as Uhn, the type behind ROUND.
    /// </summary>
    internal class UhS : Uhn
    {
    }

    /// <summary>
    /// Subtraction formatter. With no parameter it subtracts 1, so a value of 10 gives 9.
    /// </summary>
    internal class Uhr : Unr, Al
    {
        public string YB() 
        {
            string e = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "([value])]' desc='Returns the difference between the numeric attribute value and the value specified by the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to subtract the attribute value by.' default='1' /><output desc='Result of subtracting the specified parameter value from the attribute value .'/></rsb:info>"; return e; }
        public override string Ge(string value, string[] parameters)
        {
            double val = 1;
            // The operand defaults to 1, both when the parameter is absent and as the fallback
            // passed to Uni.W.
            if (parameters != null && parameters.Length > 0) val = Uni.W(parameters[0], 1);

            // The parameter is subtracted from the attribute value, not the other way round: value
            // 3 with parameter 5 gives -2.
            return Uni.MV(Uni.W(value, 0) - val);
        }
    }

    /// <summary>
    /// Registered as MATHSUB; same behaviour as Uhr, the type behind SUBTRACT.
    /// </summary>
    internal class Uhy : Uhr
    {
    }

    // Computes the MD5 hash of the attribute value.
    internal class Uhh : Unr, Al
    {
        public string YB() 
        {
            string e = "<rsb:info title='[rss:attr | md5hash()]' desc='Computes the MD5 hash of the attribute value.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><output desc='The base 64 encoded MD5 hash.'/></rsb:info>"; return e; }
        public override string Ge(string value, string[] parameters)
        {
            string t = value;
            // Parameters are ignored; only the attribute value feeds the hash.
            System.Security.Cryptography.HashAlgorithm m = new System.Security.Cryptography.MD5CryptoServiceProvider();
            // The text is hashed as its UTF-8 bytes, so non-ASCII characters contribute multiple
            // bytes. A null value makes GetBytes throw ArgumentNullException.
            byte[] h = m.ComputeHash(Encoding.UTF8.GetBytes(t));
            // The 16-byte digest is returned as Base64, 24 characters including padding, not as
            // hexadecimal.
            string s = Convert.ToBase64String(h);
            return s;
        }
    }

}
