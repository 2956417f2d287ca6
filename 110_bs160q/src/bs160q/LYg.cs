/*
 * Resolves a formatter key to the System.Type that implements it. The first call to t builds the
 * static formatterTypes table with one S call per key, and later calls reuse that table. Each key
 * is a common dotted prefix followed by an uppercase formatter name. t then returns the type found
 * for whichClass, or null when ContainsKey reports the key absent. Several keys share an
 * implementation by mapping to empty subclasses of another key's type, so the returned types
 * differ while sQ is inherited.
 */
namespace bs160q {
	/// <summary>
	/// Holds no instance state; t is static and is the only entry point shown.
	/// </summary>
	internal class LYg {
		/// <summary>
		/// Stays null until the first call to t fills it. Because it is static, that one table
		/// serves every later call, and the shown code never resets it.
		/// </summary>
		private static Ljv<string, System.Type> formatterTypes = null;

		/// <summary>
		/// Callers get null rather than an exception for an unknown key and must check for it.
		/// whichClass goes to ContainsKey and O exactly as received, with no trimming or case
		/// change here. For example, the key ending in .ROUND yields typeof(LHO), and the one
		/// ending in .MATHROUND yields typeof(LHv).
		/// </summary>
		public static System.Type t(string whichClass) {
			// Only a call that finds formatterTypes null runs this block. The table is assigned
			// before it is filled, so after that the null test fails and later calls go straight
			// to the lookup.
			if (formatterTypes == null) {
				formatterTypes = new Ljv<string, System.Type>();
				// Each call below passes a full key string and a formatter type to S; t can return
				// a type only if it is passed to S here.
				formatterTypes.S("MELMETRO.FORMATTERS.ABS", typeof(LBd));
				formatterTypes.S("MELMETRO.FORMATTERS.ADD", typeof(LBn));
				formatterTypes.S("MELMETRO.FORMATTERS.ADDSTYLE", typeof(LBS));
				formatterTypes.S("MELMETRO.FORMATTERS.AND", typeof(LBj));
				formatterTypes.S("MELMETRO.FORMATTERS.ARRAYFIND", typeof(LBm));
				formatterTypes.S("MELMETRO.FORMATTERS.AZURELINK", typeof(LBp));
				formatterTypes.S("MELMETRO.FORMATTERS.BASE64DECODE", typeof(LBB));
				formatterTypes.S("MELMETRO.FORMATTERS.BASE64ENCODE", typeof(LBU));
				formatterTypes.S("MELMETRO.FORMATTERS.CAPITALIZE", typeof(LBF));
				formatterTypes.S("MELMETRO.FORMATTERS.CAPITALIZEALL", typeof(LBY));
				formatterTypes.S("MELMETRO.FORMATTERS.CAPTCHA", typeof(LBH));
				formatterTypes.S("MELMETRO.FORMATTERS.CEILING", typeof(LBi));
				formatterTypes.S("MELMETRO.FORMATTERS.CENTER", typeof(LBk));
				formatterTypes.S("MELMETRO.FORMATTERS.COMPARE", typeof(LBg));
				formatterTypes.S("MELMETRO.FORMATTERS.CONTAINS", typeof(LBt));
				formatterTypes.S("MELMETRO.FORMATTERS.COUNT", typeof(LBa));
				formatterTypes.S("MELMETRO.FORMATTERS.CURRENCY", typeof(LBX));
				formatterTypes.S("MELMETRO.FORMATTERS.DATE", typeof(LUe));
				formatterTypes.S("MELMETRO.FORMATTERS.DATEADD", typeof(LUL));
				formatterTypes.S("MELMETRO.FORMATTERS.DATEDIFF", typeof(LUQ));
				formatterTypes.S("MELMETRO.FORMATTERS.DAY", typeof(LUO));
				formatterTypes.S("MELMETRO.FORMATTERS.DAYOFWEEK", typeof(LUv));
				formatterTypes.S("MELMETRO.FORMATTERS.DAYOFYEAR", typeof(LUc));
				formatterTypes.S("MELMETRO.FORMATTERS.DECIMAL", typeof(LUd));
				formatterTypes.S("MELMETRO.FORMATTERS.DEF", typeof(LUn));
				formatterTypes.S("MELMETRO.FORMATTERS.DIRECTORY", typeof(LUj));
				formatterTypes.S("MELMETRO.FORMATTERS.DIREXISTS", typeof(LUm));
				formatterTypes.S("MELMETRO.FORMATTERS.DIV", typeof(LUp));
				formatterTypes.S("MELMETRO.FORMATTERS.DIVIDE", typeof(LUr));
				formatterTypes.S("MELMETRO.FORMATTERS.EMPTY", typeof(LUB));
				formatterTypes.S("MELMETRO.FORMATTERS.ENDSWITH", typeof(LUU));
				formatterTypes.S("MELMETRO.FORMATTERS.EQUALS", typeof(LUF));
				formatterTypes.S("MELMETRO.FORMATTERS.ESCAPECHARACTER", typeof(LUY));
				formatterTypes.S("MELMETRO.FORMATTERS.EXPANDTABS", typeof(LUH));
				formatterTypes.S("MELMETRO.FORMATTERS.EXPR", typeof(LUi));
				formatterTypes.S("MELMETRO.FORMATTERS.FILECTIME", typeof(LUg));
				formatterTypes.S("MELMETRO.FORMATTERS.FILEEXISTS", typeof(LUt));
				formatterTypes.S("MELMETRO.FORMATTERS.FILEEXT", typeof(LUa));
				formatterTypes.S("MELMETRO.FORMATTERS.FILEMTIME", typeof(LUZ));
				formatterTypes.S("MELMETRO.FORMATTERS.FILENAME", typeof(LFL));
				formatterTypes.S("MELMETRO.FORMATTERS.FILESIZE", typeof(LFO));
				formatterTypes.S("MELMETRO.FORMATTERS.FILETIMENOW", typeof(LFv));
				formatterTypes.S("MELMETRO.FORMATTERS.FIND", typeof(LFd));
				formatterTypes.S("MELMETRO.FORMATTERS.FLATTENXML", typeof(LFn));
				formatterTypes.S("MELMETRO.FORMATTERS.FLOOR", typeof(LFS));
				formatterTypes.S("MELMETRO.FORMATTERS.FROMFILETIME", typeof(LFj));
				formatterTypes.S("MELMETRO.FORMATTERS.FULLPATH", typeof(LFr));
				formatterTypes.S("MELMETRO.FORMATTERS.GETCWD", typeof(LFp));
				formatterTypes.S("MELMETRO.FORMATTERS.GETDIRNAME", typeof(LUS));
				formatterTypes.S("MELMETRO.FORMATTERS.GETFILECTIME", typeof(LUk));
				formatterTypes.S("MELMETRO.FORMATTERS.GETFILEEXT", typeof(LUw));
				formatterTypes.S("MELMETRO.FORMATTERS.GETFILEMTIME", typeof(LUX));
				formatterTypes.S("MELMETRO.FORMATTERS.GETFILENAME", typeof(LFe));
				formatterTypes.S("MELMETRO.FORMATTERS.GETFILESIZE", typeof(LFQ));
				formatterTypes.S("MELMETRO.FORMATTERS.GETFULLPATH", typeof(LFm));
				formatterTypes.S("MELMETRO.FORMATTERS.GETLENGTH", typeof(LFB));
				formatterTypes.S("MELMETRO.FORMATTERS.GETROOTPATH", typeof(LFU));
				formatterTypes.S("MELMETRO.FORMATTERS.GOOGLEMETER", typeof(LFF));
				formatterTypes.S("MELMETRO.FORMATTERS.GOOGLEQRCODE", typeof(LFY));
				formatterTypes.S("MELMETRO.FORMATTERS.GREATERTHAN", typeof(LFi));
				formatterTypes.S("MELMETRO.FORMATTERS.GUID", typeof(LFk));
				formatterTypes.S("MELMETRO.FORMATTERS.HIGHLIGHT", typeof(LFg));
				formatterTypes.S("MELMETRO.FORMATTERS.HIGHLIGHTWORD", typeof(LFt));
				formatterTypes.S("MELMETRO.FORMATTERS.HTMLDECODE", typeof(LFw));
				formatterTypes.S("MELMETRO.FORMATTERS.HTMLENCODE", typeof(LFa));
				formatterTypes.S("MELMETRO.FORMATTERS.IFEQUAL", typeof(LFX));
				formatterTypes.S("MELMETRO.FORMATTERS.IFMATCHES", typeof(LFZ));
				// IMPLODE maps to LYe, and JOIN further down maps to LYY, an empty subclass of
				// LYe, so both keys run the same sQ.
				formatterTypes.S("MELMETRO.FORMATTERS.IMPLODE", typeof(LYe));
				formatterTypes.S("MELMETRO.FORMATTERS.INSERT", typeof(LYL));
				formatterTypes.S("MELMETRO.FORMATTERS.ISALPHA", typeof(LYQ));
				formatterTypes.S("MELMETRO.FORMATTERS.ISALPHABETIC", typeof(LYO));
				formatterTypes.S("MELMETRO.FORMATTERS.ISALPHANUM", typeof(LYv));
				formatterTypes.S("MELMETRO.FORMATTERS.ISALPHANUMERIC", typeof(LYc));
				formatterTypes.S("MELMETRO.FORMATTERS.ISBETWEEN", typeof(LYd));
				formatterTypes.S("MELMETRO.FORMATTERS.ISCHILD", typeof(LYn));
				formatterTypes.S("MELMETRO.FORMATTERS.ISDIGIT", typeof(LYj));
				formatterTypes.S("MELMETRO.FORMATTERS.ISEQUAL", typeof(LYm));
				formatterTypes.S("MELMETRO.FORMATTERS.ISGREATER", typeof(LFH));
				// ISLEAP resolves to LYr, whose result depends on Lpt.J for the year taken from
				// the attribute value.
				formatterTypes.S("MELMETRO.FORMATTERS.ISLEAP", typeof(LYr));
				// ISLESS maps to LYp and LESSTHAN maps to LYt, which only inherits from LYp, so
				// both return ifless when the attribute value is strictly smaller.
				formatterTypes.S("MELMETRO.FORMATTERS.ISLESS", typeof(LYp));
				// ISLOWER, ISSPACE and ISUPPER resolve to LYB, LYU and LYF, which return
				// caller-chosen strings ("true" and "false" by default) instead of booleans.
				formatterTypes.S("MELMETRO.FORMATTERS.ISLOWER", typeof(LYB));
				formatterTypes.S("MELMETRO.FORMATTERS.ISNUMERIC", typeof(LYS));
				formatterTypes.S("MELMETRO.FORMATTERS.ISSPACE", typeof(LYU));
				formatterTypes.S("MELMETRO.FORMATTERS.ISUPPER", typeof(LYF));
				formatterTypes.S("MELMETRO.FORMATTERS.JOIN", typeof(LYY));
				// JUST maps to LYk, an empty subclass of LYi, so it left-justifies exactly like
				// LJUST below.
				formatterTypes.S("MELMETRO.FORMATTERS.JUST", typeof(LYk));
				formatterTypes.S("MELMETRO.FORMATTERS.LESSTHAN", typeof(LYt));
				formatterTypes.S("MELMETRO.FORMATTERS.LFIND", typeof(LFc));
				formatterTypes.S("MELMETRO.FORMATTERS.LJUST", typeof(LYi));
				// LSPLIT resolves to LYw, whose index is 1-based, with negative values counting
				// from the end.
				formatterTypes.S("MELMETRO.FORMATTERS.LSPLIT", typeof(LYw));
				// MATCH resolves to LYa, which needs a pattern parameter and throws Lva without
				// one.
				formatterTypes.S("MELMETRO.FORMATTERS.MATCH", typeof(LYa));
				// MATHADD maps to LYX, an empty subclass of LBn, the type behind ADD.
				formatterTypes.S("MELMETRO.FORMATTERS.MATHADD", typeof(LYX));
				// MATHMOD maps to LHe, which adds nothing to LYZ (MODULUS), so a call with no
				// parameter throws the same Lva.
				formatterTypes.S("MELMETRO.FORMATTERS.MATHMOD", typeof(LHe));
				// MATHPOW maps to LHQ, an empty subclass of LHL (POW), so with no parameter both
				// pass exponent 2 to Math.Pow.
				formatterTypes.S("MELMETRO.FORMATTERS.MATHPOW", typeof(LHQ));
				// MATHROUND maps to LHv, an empty subclass of LHO (ROUND), so both default to 2
				// decimal places.
				formatterTypes.S("MELMETRO.FORMATTERS.MATHROUND", typeof(LHv));
				// MATHSUB maps to LHd, an empty subclass of LHc (SUBTRACT), so both subtract 1
				// when no parameter is given.
				formatterTypes.S("MELMETRO.FORMATTERS.MATHSUB", typeof(LHd));
				// MD5HASH resolves to LHn, which ignores any parameters.
				formatterTypes.S("MELMETRO.FORMATTERS.MD5HASH", typeof(LHn));
				formatterTypes.S("MELMETRO.FORMATTERS.MODULUS", typeof(LYZ));
				formatterTypes.S("MELMETRO.FORMATTERS.MONTH", typeof(LHS));
				formatterTypes.S("MELMETRO.FORMATTERS.MULTIPLY", typeof(LHj));
				formatterTypes.S("MELMETRO.FORMATTERS.NOTEQUALS", typeof(LHm));
				formatterTypes.S("MELMETRO.FORMATTERS.NOW", typeof(LBZ));
				formatterTypes.S("MELMETRO.FORMATTERS.NOWHITESPACE", typeof(LHr));
				formatterTypes.S("MELMETRO.FORMATTERS.OR", typeof(LHp));
				formatterTypes.S("MELMETRO.FORMATTERS.PATHCOMBINE", typeof(LHB));
				formatterTypes.S("MELMETRO.FORMATTERS.PERCENTAGE", typeof(LHU));
				formatterTypes.S("MELMETRO.FORMATTERS.PLATFORM", typeof(LHF));
				formatterTypes.S("MELMETRO.FORMATTERS.POW", typeof(LHL));
				formatterTypes.S("MELMETRO.FORMATTERS.PRINT", typeof(LHY));
				formatterTypes.S("MELMETRO.FORMATTERS.RAND", typeof(LHi));
				formatterTypes.S("MELMETRO.FORMATTERS.RANDOM", typeof(LHH));
				formatterTypes.S("MELMETRO.FORMATTERS.RANDOMTEXT", typeof(LHk));
				formatterTypes.S("MELMETRO.FORMATTERS.READABLESIZE", typeof(LHg));
				formatterTypes.S("MELMETRO.FORMATTERS.REGEX", typeof(LHt));
				formatterTypes.S("MELMETRO.FORMATTERS.REGEXMATCH", typeof(LHw));
				formatterTypes.S("MELMETRO.FORMATTERS.REGEXREPLACE", typeof(LHa));
				formatterTypes.S("MELMETRO.FORMATTERS.REMOVE", typeof(LHX));
				formatterTypes.S("MELMETRO.FORMATTERS.REPLACE", typeof(LHZ));
				formatterTypes.S("MELMETRO.FORMATTERS.RFIND", typeof(Lie));
				formatterTypes.S("MELMETRO.FORMATTERS.RJUST", typeof(LiL));
				formatterTypes.S("MELMETRO.FORMATTERS.ROOTPATH", typeof(LiQ));
				formatterTypes.S("MELMETRO.FORMATTERS.ROUND", typeof(LHO));
				formatterTypes.S("MELMETRO.FORMATTERS.RSPLIT", typeof(LiO));
				formatterTypes.S("MELMETRO.FORMATTERS.RSUBSTRING", typeof(Liv));
				formatterTypes.S("MELMETRO.FORMATTERS.S3LINK", typeof(Lic));
				formatterTypes.S("MELMETRO.FORMATTERS.SHA1HASH", typeof(Lid));
				formatterTypes.S("MELMETRO.FORMATTERS.SPLIT", typeof(Lin));
				formatterTypes.S("MELMETRO.FORMATTERS.SQLESCAPE", typeof(LiS));
				formatterTypes.S("MELMETRO.FORMATTERS.SQRT", typeof(Lij));
				formatterTypes.S("MELMETRO.FORMATTERS.STARTSWITH", typeof(Lim));
				formatterTypes.S("MELMETRO.FORMATTERS.STRIPHTML", typeof(Lir));
				formatterTypes.S("MELMETRO.FORMATTERS.SUBSTRING", typeof(Lip));
				formatterTypes.S("MELMETRO.FORMATTERS.SUBTRACT", typeof(LHc));
				formatterTypes.S("MELMETRO.FORMATTERS.TOALPHA", typeof(LiB));
				formatterTypes.S("MELMETRO.FORMATTERS.TOALPHANUM", typeof(LiU));
				formatterTypes.S("MELMETRO.FORMATTERS.TOANCHOR", typeof(LiF));
				formatterTypes.S("MELMETRO.FORMATTERS.TOBOLD", typeof(LiY));
				formatterTypes.S("MELMETRO.FORMATTERS.TODATE", typeof(LiH));
				formatterTypes.S("MELMETRO.FORMATTERS.TOFILENAME", typeof(Lii));
				formatterTypes.S("MELMETRO.FORMATTERS.TOFILETIME", typeof(Lik));
				formatterTypes.S("MELMETRO.FORMATTERS.TOITALIC", typeof(Lig));
				formatterTypes.S("MELMETRO.FORMATTERS.TOLINK", typeof(Lit));
				formatterTypes.S("MELMETRO.FORMATTERS.TOLOWER", typeof(Liw));
				formatterTypes.S("MELMETRO.FORMATTERS.TOMAILTO", typeof(Lia));
				formatterTypes.S("MELMETRO.FORMATTERS.TOMONTH", typeof(LiX));
				formatterTypes.S("MELMETRO.FORMATTERS.TOUPPER", typeof(LiZ));
				formatterTypes.S("MELMETRO.FORMATTERS.TOUTC", typeof(Lke));
				formatterTypes.S("MELMETRO.FORMATTERS.TRIM", typeof(LkL));
				formatterTypes.S("MELMETRO.FORMATTERS.TRIMEND", typeof(LkQ));
				formatterTypes.S("MELMETRO.FORMATTERS.TRIMSTART", typeof(LkO));
				formatterTypes.S("MELMETRO.FORMATTERS.TRUNCATE", typeof(Lkv));
				formatterTypes.S("MELMETRO.FORMATTERS.URLDECODE", typeof(Lkc));
				formatterTypes.S("MELMETRO.FORMATTERS.URLENCODE", typeof(Lkd));
				formatterTypes.S("MELMETRO.FORMATTERS.UTCNOW", typeof(Lkn));
				formatterTypes.S("MELMETRO.FORMATTERS.WEEKDAY", typeof(LkS));
				formatterTypes.S("MELMETRO.FORMATTERS.YEAR", typeof(Lkj));
				formatterTypes.S("MELMETRO.FORMATTERS.YUIBUTTON", typeof(Lkm));
				formatterTypes.S("MELMETRO.FORMATTERS.YUIDATEPICKER", typeof(Lkp));
				formatterTypes.S("MELMETRO.FORMATTERS.YUIRTE", typeof(LkB));
			}
			System.Type rtf;
			// ContainsKey guards the O call, so an absent key yields null without reaching O. For
			// example, "POW" without the dotted prefix, or any name not listed above, returns
			// null.
			if (formatterTypes.ContainsKey(whichClass)) {
				rtf = formatterTypes.O(whichClass);
			} else
				rtf = null;
			return rtf;
		}
	}
}
