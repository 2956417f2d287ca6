/*
 * Maps a formatter key to the Type that implements it. The static table is built on the first call
 * to k and reused by every later call. k returns the registered Type, or null when the key is
 * absent. Several keys point at member-less subclasses, such as MathRound for Round, so an alias
 * gets its own Type while sharing all the behavior of its base.
 */
using System;

namespace valritec
{
	class AlZ
	{
        /// <summary>
        /// Stays null until the first k call fills it. Being static, one table serves every caller
        /// for the life of the process.
        /// </summary>
        static Aho<string, Type> formatterTypes = null;

		/// <summary>
		/// Every key is stored in upper case with the shared dotted prefix, so a bare name such as
		/// ROUND is not among the keys.
		/// </summary>
		public static Type k(string name)
		{
			// The block runs once; afterwards formatterTypes is non-null and later calls skip
			// straight to the lookup.
			if (formatterTypes == null)
			{
				formatterTypes = new Aho<string, Type>();
				// Each entry pairs a key with the formatter class that handles it. A formatter
				// without an entry here can never be returned by k.
				formatterTypes.e("MELMETRO.FORMATTERS.ABS", typeof(Anc));
                // ADD maps to Ann, which MathAdd extends with no members, so ADD and MATHADD act
                // alike.
                formatterTypes.e("MELMETRO.FORMATTERS.ADD", typeof(Ann));
				formatterTypes.e("MELMETRO.FORMATTERS.ADDSTYLE", typeof(Ano));
                formatterTypes.e("MELMETRO.FORMATTERS.AND", typeof(AnR));
                formatterTypes.e("MELMETRO.FORMATTERS.ARRAYFIND", typeof(Anl));
                formatterTypes.e("MELMETRO.FORMATTERS.AZURELINK", typeof(AnV));
                formatterTypes.e("MELMETRO.FORMATTERS.BASE64DECODE", typeof(AnT));
                formatterTypes.e("MELMETRO.FORMATTERS.BASE64ENCODE", typeof(Ane));
                formatterTypes.e("MELMETRO.FORMATTERS.CAPITALIZE", typeof(AnF));
                formatterTypes.e("MELMETRO.FORMATTERS.CAPITALIZEALL", typeof(AnW));
                formatterTypes.e("MELMETRO.FORMATTERS.CAPTCHA", typeof(AnS));
                formatterTypes.e("MELMETRO.FORMATTERS.CEILING", typeof(Anx));
                formatterTypes.e("MELMETRO.FORMATTERS.CENTER", typeof(Ang));
                formatterTypes.e("MELMETRO.FORMATTERS.COMPARE", typeof(AnZ));
                formatterTypes.e("MELMETRO.FORMATTERS.CONTAINS", typeof(AoB));
                formatterTypes.e("MELMETRO.FORMATTERS.COUNT", typeof(Aoj));
                formatterTypes.e("MELMETRO.FORMATTERS.CURRENCY", typeof(Aoi));
                formatterTypes.e("MELMETRO.FORMATTERS.DATE", typeof(AoD));
                formatterTypes.e("MELMETRO.FORMATTERS.DATEADD", typeof(Aoy));
                formatterTypes.e("MELMETRO.FORMATTERS.DATEDIFF", typeof(Aop));
                formatterTypes.e("MELMETRO.FORMATTERS.DAY", typeof(Aoh));
                formatterTypes.e("MELMETRO.FORMATTERS.DAYOFWEEK", typeof(AoU));
                formatterTypes.e("MELMETRO.FORMATTERS.DAYOFYEAR", typeof(Aok));
                formatterTypes.e("MELMETRO.FORMATTERS.DECIMAL", typeof(Aoc));
                formatterTypes.e("MELMETRO.FORMATTERS.DEF", typeof(Aon));
                formatterTypes.e("MELMETRO.FORMATTERS.DIRECTORY", typeof(AoR));
                formatterTypes.e("MELMETRO.FORMATTERS.DIREXISTS", typeof(Aol));
                formatterTypes.e("MELMETRO.FORMATTERS.DIV", typeof(AoV));
                formatterTypes.e("MELMETRO.FORMATTERS.DIVIDE", typeof(AoQ));
                formatterTypes.e("MELMETRO.FORMATTERS.EMPTY", typeof(AoT));
                formatterTypes.e("MELMETRO.FORMATTERS.ENDSWITH", typeof(Aoe));
                formatterTypes.e("MELMETRO.FORMATTERS.EQUALS", typeof(AoF));
                formatterTypes.e("MELMETRO.FORMATTERS.ESCAPECHARACTER", typeof(AoW));
                formatterTypes.e("MELMETRO.FORMATTERS.EXPANDTABS", typeof(PelbeDor));
                formatterTypes.e("MELMETRO.FORMATTERS.EXPR", typeof(Aox));
                formatterTypes.e("MELMETRO.FORMATTERS.FILECTIME", typeof(AoZ));
                formatterTypes.e("MELMETRO.FORMATTERS.FILEEXISTS", typeof(ARB));
                formatterTypes.e("MELMETRO.FORMATTERS.FILEEXT", typeof(ARj));
                formatterTypes.e("MELMETRO.FORMATTERS.FILEMTIME", typeof(ARm));
                formatterTypes.e("MELMETRO.FORMATTERS.FILENAME", typeof(ARy));
                formatterTypes.e("MELMETRO.FORMATTERS.FILESIZE", typeof(ARh));
                formatterTypes.e("MELMETRO.FORMATTERS.FILETIMENOW", typeof(ARU));
                formatterTypes.e("MELMETRO.FORMATTERS.FIND", typeof(ARc));
                formatterTypes.e("MELMETRO.FORMATTERS.FLATTENXML", typeof(ARn));
                formatterTypes.e("MELMETRO.FORMATTERS.FLOOR", typeof(ARo));
                formatterTypes.e("MELMETRO.FORMATTERS.FROMFILETIME", typeof(ARR));
                formatterTypes.e("MELMETRO.FORMATTERS.FULLPATH", typeof(ARQ));
                formatterTypes.e("MELMETRO.FORMATTERS.GETCWD", typeof(ARV));
                formatterTypes.e("MELMETRO.FORMATTERS.GETDIRNAME", typeof(Aoo));
                formatterTypes.e("MELMETRO.FORMATTERS.GETFILECTIME", typeof(Aog));
                formatterTypes.e("MELMETRO.FORMATTERS.GETFILEEXT", typeof(ARA));
                formatterTypes.e("MELMETRO.FORMATTERS.GETFILEMTIME", typeof(ARi));
                formatterTypes.e("MELMETRO.FORMATTERS.GETFILENAME", typeof(ARD));
                formatterTypes.e("MELMETRO.FORMATTERS.GETFILESIZE", typeof(ARp));
                formatterTypes.e("MELMETRO.FORMATTERS.GETFULLPATH", typeof(ARl));
                formatterTypes.e("MELMETRO.FORMATTERS.GETLENGTH", typeof(ART));
                formatterTypes.e("MELMETRO.FORMATTERS.GETROOTPATH", typeof(ARe));
                formatterTypes.e("MELMETRO.FORMATTERS.GOOGLEMETER", typeof(ARF));
                formatterTypes.e("MELMETRO.FORMATTERS.GOOGLEQRCODE", typeof(ARW));
                formatterTypes.e("MELMETRO.FORMATTERS.GREATERTHAN", typeof(ARx));
                formatterTypes.e("MELMETRO.FORMATTERS.GUID", typeof(ARg));
                formatterTypes.e("MELMETRO.FORMATTERS.HIGHLIGHT", typeof(ARZ));
                formatterTypes.e("MELMETRO.FORMATTERS.HIGHLIGHTWORD", typeof(AlB));
                formatterTypes.e("MELMETRO.FORMATTERS.HTMLDECODE", typeof(AlA));
                formatterTypes.e("MELMETRO.FORMATTERS.HTMLENCODE", typeof(Alj));
                formatterTypes.e("MELMETRO.FORMATTERS.IFEQUAL", typeof(Ali));
                formatterTypes.e("MELMETRO.FORMATTERS.IFMATCHES", typeof(Alm));
                // IMPLODE maps to AlD and JOIN to Join, a member-less subclass of AlD, so both
                // keys act alike.
                formatterTypes.e("MELMETRO.FORMATTERS.IMPLODE", typeof(AlD));
                formatterTypes.e("MELMETRO.FORMATTERS.INSERT", typeof(Aly));
                formatterTypes.e("MELMETRO.FORMATTERS.ISALPHA", typeof(Alp));
                formatterTypes.e("MELMETRO.FORMATTERS.ISALPHABETIC", typeof(Alh));
                formatterTypes.e("MELMETRO.FORMATTERS.ISALPHANUM", typeof(AlU));
                formatterTypes.e("MELMETRO.FORMATTERS.ISALPHANUMERIC", typeof(Alk));
                formatterTypes.e("MELMETRO.FORMATTERS.ISBETWEEN", typeof(Alc));
                formatterTypes.e("MELMETRO.FORMATTERS.ISCHILD", typeof(Aln));
                formatterTypes.e("MELMETRO.FORMATTERS.ISDIGIT", typeof(AlR));
                formatterTypes.e("MELMETRO.FORMATTERS.ISEQUAL", typeof(All));
                formatterTypes.e("MELMETRO.FORMATTERS.ISGREATER", typeof(ARS));
                // IsLeap returns its first or second parameter, defaulting to true and false.
                formatterTypes.e("MELMETRO.FORMATTERS.ISLEAP", typeof(IsLeap));
                // ISLESS and LESSTHAN share one behavior, because LessThan extends IsLess with no
                // members. The comparison is strictly less-than and numeric.
                formatterTypes.e("MELMETRO.FORMATTERS.ISLESS", typeof(IsLess));
                // IsLower and IsUpper skip non-letters but need at least one letter, so "123"
                // gives the negative result.
                formatterTypes.e("MELMETRO.FORMATTERS.ISLOWER", typeof(IsLower));
                formatterTypes.e("MELMETRO.FORMATTERS.ISNUMERIC", typeof(Alo));
                // IsSpace returns its negative result at the first character that
                // Char.IsWhiteSpace rejects.
                formatterTypes.e("MELMETRO.FORMATTERS.ISSPACE", typeof(IsSpace));
                formatterTypes.e("MELMETRO.FORMATTERS.ISUPPER", typeof(IsUpper));
                formatterTypes.e("MELMETRO.FORMATTERS.JOIN", typeof(Join));
                // JUST and LJUST share one behavior, because Just extends LJust with no members.
                // Padding goes on the right.
                formatterTypes.e("MELMETRO.FORMATTERS.JUST", typeof(Just));
                formatterTypes.e("MELMETRO.FORMATTERS.LESSTHAN", typeof(LessThan));
                formatterTypes.e("MELMETRO.FORMATTERS.LFIND", typeof(ARk));
                formatterTypes.e("MELMETRO.FORMATTERS.LJUST", typeof(LJust));
                // LSplit picks a token by 1-based index, and negative indexes count from the end.
                formatterTypes.e("MELMETRO.FORMATTERS.LSPLIT", typeof(LSplit));
                // Match returns the first regex match, or the match at an explicit zero-based
                // index.
                formatterTypes.e("MELMETRO.FORMATTERS.MATCH", typeof(Match));
                formatterTypes.e("MELMETRO.FORMATTERS.MATHADD", typeof(MathAdd));
                // Each MATH-prefixed arithmetic key names a member-less subclass of the class
                // under the plain key: MATHMOD and MODULUS, MATHPOW and POW, MATHROUND and ROUND,
                // MATHSUB and SUBTRACT.
                formatterTypes.e("MELMETRO.FORMATTERS.MATHMOD", typeof(MathMod));
                formatterTypes.e("MELMETRO.FORMATTERS.MATHPOW", typeof(MathPow));
                formatterTypes.e("MELMETRO.FORMATTERS.MATHROUND", typeof(MathRound));
                formatterTypes.e("MELMETRO.FORMATTERS.MATHSUB", typeof(MathSub));
                // Md5Hash ignores parameters and returns the Base64 text of the MD5 digest of the
                // value's UTF-8 bytes.
                formatterTypes.e("MELMETRO.FORMATTERS.MD5HASH", typeof(Md5Hash));
                // Modulus throws Amy when given an empty parameter array.
                formatterTypes.e("MELMETRO.FORMATTERS.MODULUS", typeof(Modulus));
                formatterTypes.e("MELMETRO.FORMATTERS.MONTH", typeof(AQo));
                formatterTypes.e("MELMETRO.FORMATTERS.MULTIPLY", typeof(AQR));
                formatterTypes.e("MELMETRO.FORMATTERS.NOTEQUALS", typeof(AQl));
                formatterTypes.e("MELMETRO.FORMATTERS.NOW", typeof(Aom));
                formatterTypes.e("MELMETRO.FORMATTERS.NOWHITESPACE", typeof(AQQ));
                formatterTypes.e("MELMETRO.FORMATTERS.OR", typeof(AQV));
                formatterTypes.e("MELMETRO.FORMATTERS.PATHCOMBINE", typeof(AQT));
                formatterTypes.e("MELMETRO.FORMATTERS.PERCENTAGE", typeof(AQe));
                formatterTypes.e("MELMETRO.FORMATTERS.PLATFORM", typeof(AQF));
                // Pow uses an exponent of 2 when no parameter is given.
                formatterTypes.e("MELMETRO.FORMATTERS.POW", typeof(Pow));
                formatterTypes.e("MELMETRO.FORMATTERS.PRINT", typeof(AQW));
                formatterTypes.e("MELMETRO.FORMATTERS.RAND", typeof(AQx));
                formatterTypes.e("MELMETRO.FORMATTERS.RANDOM", typeof(AQS));
                formatterTypes.e("MELMETRO.FORMATTERS.RANDOMTEXT", typeof(AQg));
                formatterTypes.e("MELMETRO.FORMATTERS.READABLESIZE", typeof(AQZ));
                formatterTypes.e("MELMETRO.FORMATTERS.REGEX", typeof(AVB));
                formatterTypes.e("MELMETRO.FORMATTERS.REGEXMATCH", typeof(AVA));
                formatterTypes.e("MELMETRO.FORMATTERS.REGEXREPLACE", typeof(AVj));
                formatterTypes.e("MELMETRO.FORMATTERS.REMOVE", typeof(AVi));
                formatterTypes.e("MELMETRO.FORMATTERS.REPLACE", typeof(AVm));
                formatterTypes.e("MELMETRO.FORMATTERS.RFIND", typeof(AVD));
                formatterTypes.e("MELMETRO.FORMATTERS.RJUST", typeof(AVy));
                formatterTypes.e("MELMETRO.FORMATTERS.ROOTPATH", typeof(AVp));
                // Round defaults to 2 places and rounds midpoints to even.
                formatterTypes.e("MELMETRO.FORMATTERS.ROUND", typeof(Round));
                formatterTypes.e("MELMETRO.FORMATTERS.RSPLIT", typeof(AVh));
                formatterTypes.e("MELMETRO.FORMATTERS.RSUBSTRING", typeof(AVU));
                formatterTypes.e("MELMETRO.FORMATTERS.S3LINK", typeof(AVk));
                formatterTypes.e("MELMETRO.FORMATTERS.SHA1HASH", typeof(AVc));
                formatterTypes.e("MELMETRO.FORMATTERS.SPLIT", typeof(AVn));
                formatterTypes.e("MELMETRO.FORMATTERS.SQLESCAPE", typeof(AVo));
                formatterTypes.e("MELMETRO.FORMATTERS.SQRT", typeof(AVR));
                formatterTypes.e("MELMETRO.FORMATTERS.STARTSWITH", typeof(AVl));
                formatterTypes.e("MELMETRO.FORMATTERS.STRIPHTML", typeof(AVQ));
                formatterTypes.e("MELMETRO.FORMATTERS.SUBSTRING", typeof(AVV));
                // Subtract takes 1 off when no parameter is given.
                formatterTypes.e("MELMETRO.FORMATTERS.SUBTRACT", typeof(Subtract));
                formatterTypes.e("MELMETRO.FORMATTERS.TOALPHA", typeof(AVT));
                formatterTypes.e("MELMETRO.FORMATTERS.TOALPHANUM", typeof(AVe));
                formatterTypes.e("MELMETRO.FORMATTERS.TOANCHOR", typeof(AVF));
                formatterTypes.e("MELMETRO.FORMATTERS.TOBOLD", typeof(AVW));
                formatterTypes.e("MELMETRO.FORMATTERS.TODATE", typeof(AVS));
                formatterTypes.e("MELMETRO.FORMATTERS.TOFILENAME", typeof(AVx));
                formatterTypes.e("MELMETRO.FORMATTERS.TOFILETIME", typeof(AVg));
                formatterTypes.e("MELMETRO.FORMATTERS.TOITALIC", typeof(AVZ));
                formatterTypes.e("MELMETRO.FORMATTERS.TOLINK", typeof(ATB));
                formatterTypes.e("MELMETRO.FORMATTERS.TOLOWER", typeof(ATA));
                formatterTypes.e("MELMETRO.FORMATTERS.TOMAILTO", typeof(ATj));
                formatterTypes.e("MELMETRO.FORMATTERS.TOMONTH", typeof(ATi));
                formatterTypes.e("MELMETRO.FORMATTERS.TOUPPER", typeof(ATm));
                formatterTypes.e("MELMETRO.FORMATTERS.TOUTC", typeof(ATD));
                formatterTypes.e("MELMETRO.FORMATTERS.TRIM", typeof(ATy));
                formatterTypes.e("MELMETRO.FORMATTERS.TRIMEND", typeof(ATp));
                formatterTypes.e("MELMETRO.FORMATTERS.TRIMSTART", typeof(ATh));
                formatterTypes.e("MELMETRO.FORMATTERS.TRUNCATE", typeof(ATU));
                formatterTypes.e("MELMETRO.FORMATTERS.URLDECODE", typeof(ATk));
                formatterTypes.e("MELMETRO.FORMATTERS.URLENCODE", typeof(ATc));
                formatterTypes.e("MELMETRO.FORMATTERS.UTCNOW", typeof(ATn));
                formatterTypes.e("MELMETRO.FORMATTERS.WEEKDAY", typeof(ATo));
                formatterTypes.e("MELMETRO.FORMATTERS.YEAR", typeof(ATR));
                formatterTypes.e("MELMETRO.FORMATTERS.YUIBUTTON", typeof(ATl));
                formatterTypes.e("MELMETRO.FORMATTERS.YUIDATEPICKER", typeof(ATV));
                formatterTypes.e("MELMETRO.FORMATTERS.YUIRTE", typeof(ATT));
			}
			// Only a registered key reaches t. Any other name falls through to the null return, so
			// callers must check for null before using the Type.
			if (formatterTypes.ContainsKey(name))
			{
				return formatterTypes.t(name);
			}
			return null;
		}
	}
}
