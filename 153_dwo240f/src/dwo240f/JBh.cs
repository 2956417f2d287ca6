/*
 * Maps keys of the form "MELMETRO.FORMATTERS.<NAME>" to formatter types so that a caller holding a
 * key can find the class to create. The table is a single static DPL built on the first call to m
 * and shared by every later call and thread. The build is guarded by double-checked locking on
 * sObject, and the table is published only once it is fully filled. After that, m just tests the
 * key with ContainsKey and reads it with S, returning null for unknown keys. Several keys point at
 * subclasses that add nothing, so two keys reach the same Format logic.
 */
using System;
using MelmeTro;

namespace dwo240f
{
	/// <summary>
	/// Looks up formatter types by their key.
	/// </summary>
	internal class JBh
	{
		// Create a lookup hash table that contains all formatters.
		private static DPL<String, Type> sLookupFormatters = null;
		/// <summary>
		/// Exists only as the lock target for the one-time build, so no outside code can lock the
		/// same object and delay or block it.
		/// </summary>
		private static object sObject = new object();

		/// <summary>
		/// Returns the registered Type for nameKey, or null when the key is not in the table; it
		/// never creates an instance. Every stored key is upper case and m does no case conversion
		/// of nameKey, so callers must pass the key in the form used below.
		/// </summary>
		public static Type m(String nameKey)
		{
			// First, unlocked check, so that once the table is published later calls skip the lock
			// entirely.
			if (sLookupFormatters == null)
			{
				// Only threads arriving before the table is published reach this point; they queue
				// here so that only one of them builds the table.
				lock (sObject)
				{
					// Second check inside the lock: a thread that waited while another finished
					// the build sees the published table and does not build a second one.
					if (sLookupFormatters == null)
					{
						// Filled as a local variable so that no thread can observe the static
						// field pointing at a partly filled table.
						DPL<string, Type> ht = new DPL<string, Type>();
						// Entries are listed alphabetically by key; the order matters only to
						// readers, since lookups go by key.
						ht.e("MELMETRO.FORMATTERS.ABS", typeof(JEC));
						// ADD maps to JET; MATHADD further down maps to JND, which derives from
						// JET with an empty body, so both keys format alike.
						ht.e("MELMETRO.FORMATTERS.ADD", typeof(JET));
						ht.e("MELMETRO.FORMATTERS.ADDSTYLE", typeof(JEf));
						ht.e("MELMETRO.FORMATTERS.ALLOWNULL", typeof(JEY));
						ht.e("MELMETRO.FORMATTERS.AND", typeof(JEX));
						ht.e("MELMETRO.FORMATTERS.ARRAYAVERAGE", typeof(JEh));
						ht.e("MELMETRO.FORMATTERS.ARRAYFIND", typeof(JEZ));
						ht.e("MELMETRO.FORMATTERS.ARRAYMAX", typeof(JLs));
						ht.e("MELMETRO.FORMATTERS.ARRAYMEAN", typeof(JLg));
						ht.e("MELMETRO.FORMATTERS.ARRAYMEDIAN", typeof(JLD));
						ht.e("MELMETRO.FORMATTERS.ARRAYMIN", typeof(JLJ));
						ht.e("MELMETRO.FORMATTERS.ARRAYMODE", typeof(JLV));
						ht.e("MELMETRO.FORMATTERS.ARRAYSUM", typeof(JLW));
						ht.e("MELMETRO.FORMATTERS.AZURELINK", typeof(JLO));
						ht.e("MELMETRO.FORMATTERS.BASE64DECODE", typeof(JLA));
						ht.e("MELMETRO.FORMATTERS.BASE64ENCODE", typeof(JLq));
						ht.e("MELMETRO.FORMATTERS.CAPITALIZE", typeof(JLE));
						ht.e("MELMETRO.FORMATTERS.CAPITALIZEALL", typeof(JLL));
						ht.e("MELMETRO.FORMATTERS.CEILING", typeof(JLM));
						ht.e("MELMETRO.FORMATTERS.CENTER", typeof(JLu));
						ht.e("MELMETRO.FORMATTERS.CHECKSUM", typeof(JLB));
						ht.e("MELMETRO.FORMATTERS.COMPARE", typeof(JLN));
						ht.e("MELMETRO.FORMATTERS.CONTAINS", typeof(JLr));
						ht.e("MELMETRO.FORMATTERS.COUNT", typeof(JLC));
						ht.e("MELMETRO.FORMATTERS.CSVESCAPE", typeof(JLT));
						ht.e("MELMETRO.FORMATTERS.CURRENCY", typeof(JLf));
						ht.e("MELMETRO.FORMATTERS.DATE", typeof(JLY));
						ht.e("MELMETRO.FORMATTERS.DATEADD", typeof(JLX));
						ht.e("MELMETRO.FORMATTERS.DATEDIFF", typeof(JLh));
						ht.e("MELMETRO.FORMATTERS.DAY", typeof(JLZ));
						ht.e("MELMETRO.FORMATTERS.DAYOFWEEK", typeof(JMs));
						ht.e("MELMETRO.FORMATTERS.DAYOFYEAR", typeof(JMg));
						ht.e("MELMETRO.FORMATTERS.DECIMAL", typeof(DecimalFormatter));
						ht.e("MELMETRO.FORMATTERS.DEF", typeof(JMJ));
						ht.e("MELMETRO.FORMATTERS.DIRECTORY", typeof(JMW));
						ht.e("MELMETRO.FORMATTERS.DIREXISTS", typeof(JMO));
						ht.e("MELMETRO.FORMATTERS.DIV", typeof(JMq));
						ht.e("MELMETRO.FORMATTERS.DIVIDE", typeof(JMA));
						ht.e("MELMETRO.FORMATTERS.EMPTY", typeof(JME));
						ht.e("MELMETRO.FORMATTERS.ENDSWITH", typeof(JML));
						ht.e("MELMETRO.FORMATTERS.EQUALS", typeof(JMM));
						ht.e("MELMETRO.FORMATTERS.ESCAPECHARACTER", typeof(JMu));
						ht.e("MELMETRO.FORMATTERS.EXPANDTABS", typeof(JMB));
						ht.e("MELMETRO.FORMATTERS.EXPR", typeof(JMN));
						ht.e("MELMETRO.FORMATTERS.FILECTIME", typeof(JMk));
						ht.e("MELMETRO.FORMATTERS.FILEEXISTS", typeof(JMP));
						ht.e("MELMETRO.FORMATTERS.FILEEXT", typeof(JMT));
						ht.e("MELMETRO.FORMATTERS.FILEMTIME", typeof(JMI));
						ht.e("MELMETRO.FORMATTERS.FILENAME", typeof(JMX));
						ht.e("MELMETRO.FORMATTERS.FILESIZE", typeof(JMZ));
						ht.e("MELMETRO.FORMATTERS.FILETIMENOW", typeof(Jus));
						ht.e("MELMETRO.FORMATTERS.FIND", typeof(JuD));
						ht.e("MELMETRO.FORMATTERS.FLATTENXML", typeof(JuJ));
						ht.e("MELMETRO.FORMATTERS.FLOOR", typeof(JuV));
						ht.e("MELMETRO.FORMATTERS.FROMFILETIME", typeof(JuW));
						ht.e("MELMETRO.FORMATTERS.FULLPATH", typeof(JuA));
						ht.e("MELMETRO.FORMATTERS.GETCWD", typeof(Juq));
						ht.e("MELMETRO.FORMATTERS.GETDIRNAME", typeof(JMV));
						ht.e("MELMETRO.FORMATTERS.GETFILECTIME", typeof(JMr));
						ht.e("MELMETRO.FORMATTERS.GETFILEEXT", typeof(JMC));
						ht.e("MELMETRO.FORMATTERS.GETFILEMTIME", typeof(JMf));
						ht.e("MELMETRO.FORMATTERS.GETFILENAME", typeof(JMY));
						ht.e("MELMETRO.FORMATTERS.GETFILESIZE", typeof(JMh));
						ht.e("MELMETRO.FORMATTERS.GETFULLPATH", typeof(JuO));
						ht.e("MELMETRO.FORMATTERS.GETLENGTH", typeof(JuE));
						ht.e("MELMETRO.FORMATTERS.GETROOTPATH", typeof(JuL));
						ht.e("MELMETRO.FORMATTERS.GOOGLEMETER", typeof(JuM));
						ht.e("MELMETRO.FORMATTERS.GOOGLEQRCODE", typeof(Juu));
						ht.e("MELMETRO.FORMATTERS.GREATERTHAN", typeof(JuN));
						ht.e("MELMETRO.FORMATTERS.GUID", typeof(Jur));
						ht.e("MELMETRO.FORMATTERS.HIGHLIGHT", typeof(JuP));
						ht.e("MELMETRO.FORMATTERS.HIGHLIGHTWORD", typeof(JuC));
						ht.e("MELMETRO.FORMATTERS.HMACMD5", typeof(Juf));
						ht.e("MELMETRO.FORMATTERS.HMACSHA1", typeof(JuI));
						ht.e("MELMETRO.FORMATTERS.HMACSHA256", typeof(JuY));
						ht.e("MELMETRO.FORMATTERS.HMACSHA512", typeof(JuX));
						ht.e("MELMETRO.FORMATTERS.HTMLDECODE", typeof(Juh));
						ht.e("MELMETRO.FORMATTERS.HTMLENCODE", typeof(JuZ));
						ht.e("MELMETRO.FORMATTERS.IFEQUAL", typeof(JBs));
						ht.e("MELMETRO.FORMATTERS.IFMATCHES", typeof(JBg));
						ht.e("MELMETRO.FORMATTERS.IFTRUE", typeof(JBD));
						// IMPLODE maps to JBJ; JOIN below maps to JBT, an empty subclass of JBJ,
						// so join and implode share one implementation.
						ht.e("MELMETRO.FORMATTERS.IMPLODE", typeof(JBJ));
						ht.e("MELMETRO.FORMATTERS.INSERT", typeof(JBV));
						ht.e("MELMETRO.FORMATTERS.ISALPHA", typeof(JBW));
						ht.e("MELMETRO.FORMATTERS.ISALPHABETIC", typeof(JBO));
						ht.e("MELMETRO.FORMATTERS.ISALPHANUM", typeof(JBA));
						ht.e("MELMETRO.FORMATTERS.ISALPHANUMERIC", typeof(JBq));
						ht.e("MELMETRO.FORMATTERS.ISBETWEEN", typeof(JBE));
						ht.e("MELMETRO.FORMATTERS.ISCHILD", typeof(JBL));
						ht.e("MELMETRO.FORMATTERS.ISDIGIT", typeof(JBu));
						ht.e("MELMETRO.FORMATTERS.ISEQUAL", typeof(JBB));
						ht.e("MELMETRO.FORMATTERS.ISGREATER", typeof(JuB));
						ht.e("MELMETRO.FORMATTERS.ISLEAP", typeof(JBN));
						// ISLESS maps to JBr, which compares input with args[0] through JLP.U and
						// Lf.l, and throws RSBException when no parameter is given.
						ht.e("MELMETRO.FORMATTERS.ISLESS", typeof(JBr));
						ht.e("MELMETRO.FORMATTERS.ISLOWER", typeof(JBk));
						ht.e("MELMETRO.FORMATTERS.ISNUMERIC", typeof(JBM));
						// JBP returns ifspace only for non-empty input made entirely of white
						// space; for example, "  " gives "true", while "" and " a" give "false".
						ht.e("MELMETRO.FORMATTERS.ISSPACE", typeof(JBP));
						// JBC ignores non-letters but needs at least one letter; for example,
						// "AB1" gives "true", while "Ab" and "12" give "false".
						ht.e("MELMETRO.FORMATTERS.ISUPPER", typeof(JBC));
						ht.e("MELMETRO.FORMATTERS.JOIN", typeof(JBT));
						ht.e("MELMETRO.FORMATTERS.JSESCAPE", typeof(JBf));
						ht.e("MELMETRO.FORMATTERS.JSONESCAPE", typeof(JBI));
						// JUST maps to JBX, an empty subclass of JBY, so it pads exactly like
						// LJUST. A negative width pads on the left: for input "ab" with width -5
						// and fill '*', the result is "***ab".
						ht.e("MELMETRO.FORMATTERS.JUST", typeof(JBX));
						// LESSTHAN maps to JBZ, an empty subclass of JBr, so it behaves exactly
						// like ISLESS.
						ht.e("MELMETRO.FORMATTERS.LESSTHAN", typeof(JBZ));
						ht.e("MELMETRO.FORMATTERS.LFIND", typeof(Jug));
						ht.e("MELMETRO.FORMATTERS.LJUST", typeof(JBY));
						// JNs uses a 1-based index, and a negative index counts from the end. For
						// example, with three tokens, index -1 becomes 3 + -1 = 2, the last token,
						// while 0 or an out-of-range index returns "".
						ht.e("MELMETRO.FORMATTERS.LSPLIT", typeof(JNs));
						// JNg returns the first match when no index is given, otherwise the match
						// at that 0-based index, or "" when the index is past the last match.
						ht.e("MELMETRO.FORMATTERS.MATCH", typeof(JNg));
						ht.e("MELMETRO.FORMATTERS.MATHADD", typeof(JND));
						// MATHMOD maps to JNV, an empty subclass of JNJ, which is registered below
						// as MODULUS; both keys compute left.R(right).
						ht.e("MELMETRO.FORMATTERS.MATHMOD", typeof(JNV));
						ht.e("MELMETRO.FORMATTERS.MATHPOW", typeof(JNO));
						ht.e("MELMETRO.FORMATTERS.MATHROUND", typeof(JNq));
						ht.e("MELMETRO.FORMATTERS.MATHSUB", typeof(JNL));
						ht.e("MELMETRO.FORMATTERS.MD5HASH", typeof(JNM));
						ht.e("MELMETRO.FORMATTERS.MODULUS", typeof(JNJ));
						ht.e("MELMETRO.FORMATTERS.MONTH", typeof(JNu));
						ht.e("MELMETRO.FORMATTERS.MULTIPLY", typeof(JNB));
						ht.e("MELMETRO.FORMATTERS.NOTEQUALS", typeof(JNN));
						ht.e("MELMETRO.FORMATTERS.NOW", typeof(JLI));
						ht.e("MELMETRO.FORMATTERS.NOWHITESPACE", typeof(JNr));
						ht.e("MELMETRO.FORMATTERS.OR", typeof(JNk));
						ht.e("MELMETRO.FORMATTERS.PATHCOMBINE", typeof(JNP));
						ht.e("MELMETRO.FORMATTERS.PERCENTAGE", typeof(JNC));
						ht.e("MELMETRO.FORMATTERS.PLATFORM", typeof(JNT));
						ht.e("MELMETRO.FORMATTERS.POW", typeof(JNW));
						ht.e("MELMETRO.FORMATTERS.PRINT", typeof(JNf));
						ht.e("MELMETRO.FORMATTERS.PSVESCAPE", typeof(JNI));
						ht.e("MELMETRO.FORMATTERS.RAND", typeof(JNX));
						ht.e("MELMETRO.FORMATTERS.RANDOM", typeof(JNY));
						ht.e("MELMETRO.FORMATTERS.RANDOMTEXT", typeof(JNh));
						ht.e("MELMETRO.FORMATTERS.READABLESIZE", typeof(JNZ));
						ht.e("MELMETRO.FORMATTERS.REGEX", typeof(Jrs));
						ht.e("MELMETRO.FORMATTERS.REGEXMATCH", typeof(Jrg));
						ht.e("MELMETRO.FORMATTERS.REGEXREPLACE", typeof(JrD));
						ht.e("MELMETRO.FORMATTERS.REMOVE", typeof(JrJ));
						ht.e("MELMETRO.FORMATTERS.REPLACE", typeof(JrV));
						ht.e("MELMETRO.FORMATTERS.RFIND", typeof(JrW));
						ht.e("MELMETRO.FORMATTERS.RJUST", typeof(JrO));
						ht.e("MELMETRO.FORMATTERS.ROOTPATH", typeof(JrA));
						ht.e("MELMETRO.FORMATTERS.ROUND", typeof(JNA));
						ht.e("MELMETRO.FORMATTERS.RSPLIT", typeof(Jrq));
						ht.e("MELMETRO.FORMATTERS.RSUBSTRING", typeof(JrE));
						ht.e("MELMETRO.FORMATTERS.S3LINK", typeof(JrL));
						ht.e("MELMETRO.FORMATTERS.SHA1HASH", typeof(JrM));
						ht.e("MELMETRO.FORMATTERS.SHA2HASH", typeof(Jru));
						ht.e("MELMETRO.FORMATTERS.SPLIT", typeof(JrN));
						ht.e("MELMETRO.FORMATTERS.SQLESCAPE", typeof(Jrr));
						ht.e("MELMETRO.FORMATTERS.SQRT", typeof(Jrk));
						ht.e("MELMETRO.FORMATTERS.STARTSWITH", typeof(JrP));
						ht.e("MELMETRO.FORMATTERS.STRIPHTML", typeof(JrC));
						ht.e("MELMETRO.FORMATTERS.SUBSTRING", typeof(JrT));
						ht.e("MELMETRO.FORMATTERS.SUBTRACT", typeof(JNE));
						ht.e("MELMETRO.FORMATTERS.TOALPHA", typeof(Jrf));
						ht.e("MELMETRO.FORMATTERS.TOALPHANUM", typeof(JrI));
						ht.e("MELMETRO.FORMATTERS.TOANCHOR", typeof(JrY));
						ht.e("MELMETRO.FORMATTERS.TOBOLD", typeof(JrX));
						ht.e("MELMETRO.FORMATTERS.TODATE", typeof(JrZ));
						ht.e("MELMETRO.FORMATTERS.TOFILENAME", typeof(Jks));
						ht.e("MELMETRO.FORMATTERS.TOFILETIME", typeof(Jkg));
						ht.e("MELMETRO.FORMATTERS.TOITALIC", typeof(JkD));
						ht.e("MELMETRO.FORMATTERS.TOLINK", typeof(JkJ));
						ht.e("MELMETRO.FORMATTERS.TOLOWER", typeof(JkV));
						ht.e("MELMETRO.FORMATTERS.TOMAILTO", typeof(JkW));
						ht.e("MELMETRO.FORMATTERS.TOMONTH", typeof(JkO));
						ht.e("MELMETRO.FORMATTERS.TORADIX", typeof(JkA));
						ht.e("MELMETRO.FORMATTERS.TOUPPER", typeof(Jkq));
						ht.e("MELMETRO.FORMATTERS.TOUTC", typeof(JkE));
						ht.e("MELMETRO.FORMATTERS.TRIM", typeof(JkL));
						ht.e("MELMETRO.FORMATTERS.TRIMEND", typeof(JkM));
						ht.e("MELMETRO.FORMATTERS.TRIMSTART", typeof(Jku));
						ht.e("MELMETRO.FORMATTERS.TRUNCATE", typeof(JkB));
						ht.e("MELMETRO.FORMATTERS.TSVESCAPE", typeof(JkN));
						ht.e("MELMETRO.FORMATTERS.URLDECODE", typeof(Jkr));
						ht.e("MELMETRO.FORMATTERS.URLENCODE", typeof(Jkk));
						ht.e("MELMETRO.FORMATTERS.UTCNOW", typeof(JkP));
						ht.e("MELMETRO.FORMATTERS.WEEKDAY", typeof(JkC));
						ht.e("MELMETRO.FORMATTERS.WORDWRAP", typeof(JkT));
						ht.e("MELMETRO.FORMATTERS.XMLDECODE", typeof(Jkf));
						ht.e("MELMETRO.FORMATTERS.XMLENCODE", typeof(JkI));
						ht.e("MELMETRO.FORMATTERS.YEAR", typeof(JkY));
						// Reached only once per process, inside the lock and after every e call
						// above has run.
						sLookupFormatters = ht;  // only here, after object constructed
					}
				}
			}

			// A missing key yields null rather than an exception, so each caller must handle null
			// before creating an instance.
			if (!sLookupFormatters.ContainsKey(nameKey))
				return null;

			// Reached only after ContainsKey has confirmed the key is present, so S is called only
			// with an existing key.
			return sLookupFormatters.S(nameKey);
		}
	}

	/*  <remarks> "[rss:attr | lessthan(value[, ifless][, ifnotless])] 
	    Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise."
	    </remarks>
	*/

	internal class JBZ : JBr
  	{
	}
}
