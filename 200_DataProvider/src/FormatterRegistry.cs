/*
 * Maps prefixed formatter keys to the classes that implement them. The table is built once, on
 * first use, and later lookups are answered from it. GetFormatterType is the only entry point:
 * first callers race to the lock, one of them fills a KeyValueMap and publishes it in the static
 * field, and each call then checks the key and returns the matching Type or null. The result is a
 * Type, not an instance, so creating the formatter is left to the caller. Several keys point at
 * empty subclasses, which gives two keys the same behaviour under different types.
 */
using System;
using DataProvider;
namespace DataProvider {
/// <summary>
/// All state is static, so one table serves every caller in the application domain.
/// </summary>
class FormatterRegistry {
  /// <summary>
  /// Null until the first lookup. After that it holds the finished table, which this class never
  /// replaces, because its only assignment sits behind both null checks.
  /// </summary>
  private static KeyValueMap<string, Type> formatters = null;
  /// <summary>
  /// Lock object used only during the one-time build, so concurrent first callers cannot each fill
  /// their own table.
  /// </summary>
  private static Object syncRoot = new Object();
/// <summary>
/// Returns the registered Type for a full prefixed key, or null when the key is absent, so callers
/// must handle a null result instead of expecting an exception.
/// </summary>
public static Type GetFormatterType(String name) {
  // Fast path: once the table exists, lookups skip the lock entirely.
  if (formatters == null) {
    // Only the build runs under this lock. Later lookups read the published map without it, and
    // nothing in this class changes the map after publishing.
    lock (syncRoot) {
      // Checked again inside the lock because a thread that waited here while another thread built
      // the table must not build and assign a second one.
      if (formatters == null) {
        // Entries go into a local map first, so the shared field is only ever assigned a map whose
        // entries have all been added.
        KeyValueMap<string, System.Type> map = new KeyValueMap<string, System.Type>();
        // Every key carries the same upper-case prefix followed by the formatter name. A lookup
        // must pass the full prefixed key, matched under whatever comparison KeyValueMap applies.
        map.I("MELMETRO.FORMATTERS.ABS", typeof (AbsFormatter));
        map.I("MELMETRO.FORMATTERS.ADD", typeof (AddFormatter));
        map.I("MELMETRO.FORMATTERS.ADDSTYLE", typeof (AddStyleFormatter));
        map.I("MELMETRO.FORMATTERS.ALLOWNULL", typeof (AllowNullFormatter));
        map.I("MELMETRO.FORMATTERS.AND", typeof (BooleanAndFormatter));
        map.I("MELMETRO.FORMATTERS.ARRAYAVERAGE", typeof (ArrayAverageFormatter));
        map.I("MELMETRO.FORMATTERS.ARRAYFIND", typeof (ArrayFindFormatter));
        map.I("MELMETRO.FORMATTERS.ARRAYMAX", typeof (ArrayMaxFormatter));
        map.I("MELMETRO.FORMATTERS.ARRAYMEAN", typeof (ArrayMeanFormatter));
        map.I("MELMETRO.FORMATTERS.ARRAYMEDIAN", typeof (ArrayMedianFormatter));
        map.I("MELMETRO.FORMATTERS.ARRAYMIN", typeof (ArrayMinFormatter));
        map.I("MELMETRO.FORMATTERS.ARRAYMODE", typeof (ArrayModeFormatter));
        map.I("MELMETRO.FORMATTERS.ARRAYSUM", typeof (ArraySumFormatter));
        map.I("MELMETRO.FORMATTERS.AZURELINK", typeof (AzureLinkFormatter));
        map.I("MELMETRO.FORMATTERS.BASE64DECODE", typeof (Base64DecodeFormatter));
        map.I("MELMETRO.FORMATTERS.BASE64ENCODE", typeof (Base64EncodeFormatter));
        map.I("MELMETRO.FORMATTERS.CAPITALIZE", typeof (CapitalizeFormatter));
        map.I("MELMETRO.FORMATTERS.CAPITALIZEALL", typeof (CapitalizeAllFormatter));
        map.I("MELMETRO.FORMATTERS.CEILING", typeof (CeilingFormatter));
        map.I("MELMETRO.FORMATTERS.CENTER", typeof (CenterFormatter));
        map.I("MELMETRO.FORMATTERS.CHECKSUM", typeof (ChecksumFormatter));
        map.I("MELMETRO.FORMATTERS.COMPARE", typeof (DateCompareFormatter));
        map.I("MELMETRO.FORMATTERS.CONTAINS", typeof (ContainsFormatter));
        map.I("MELMETRO.FORMATTERS.COUNT", typeof (CountSubstringFormatter));
        map.I("MELMETRO.FORMATTERS.CSVESCAPE", typeof (CsvEscapeFormatter));
        map.I("MELMETRO.FORMATTERS.CURRENCY", typeof (CurrencyFormatter));
        map.I("MELMETRO.FORMATTERS.DATE", typeof (CurrentDateAltFormatter));
        map.I("MELMETRO.FORMATTERS.DATEADD", typeof (DateAddFormatter));
        map.I("MELMETRO.FORMATTERS.DATEDIFF", typeof (DateDiffFormatter));
        map.I("MELMETRO.FORMATTERS.DAY", typeof (DayOfMonthFormatter));
        map.I("MELMETRO.FORMATTERS.DAYOFWEEK", typeof (DayOfWeekFormatter));
        map.I("MELMETRO.FORMATTERS.DAYOFYEAR", typeof (DayOfYearFormatter));
        map.I("MELMETRO.FORMATTERS.DECIMAL", typeof (Decimal));
        map.I("MELMETRO.FORMATTERS.DEF", typeof (DefaultFormatter));
        map.I("MELMETRO.FORMATTERS.DIRECTORY", typeof (DirectoryFormatter));
        map.I("MELMETRO.FORMATTERS.DIREXISTS", typeof (DirExistsFormatter));
        map.I("MELMETRO.FORMATTERS.DIV", typeof (DivFormatter));
        map.I("MELMETRO.FORMATTERS.DIVIDE", typeof (DivideFormatter));
        map.I("MELMETRO.FORMATTERS.EMPTY", typeof (EmptyFormatter));
        map.I("MELMETRO.FORMATTERS.ENDSWITH", typeof (EndsWithFormatter));
        map.I("MELMETRO.FORMATTERS.EQUALS", typeof (AbstractFormatter));
        map.I("MELMETRO.FORMATTERS.ESCAPECHARACTER", typeof (EscapeCharacterFormatter));
        map.I("MELMETRO.FORMATTERS.EXPANDTABS", typeof (ExpandTabsFormatter));
        map.I("MELMETRO.FORMATTERS.EXPR", typeof (ExprFormatter));
        map.I("MELMETRO.FORMATTERS.FILECTIME", typeof (FileCTimeFormatter));
        map.I("MELMETRO.FORMATTERS.FILEEXISTS", typeof (FileExistsFormatter));
        map.I("MELMETRO.FORMATTERS.FILEEXT", typeof (FileExtFormatter));
        map.I("MELMETRO.FORMATTERS.FILEMTIME", typeof (FileMTimeFormatter));
        map.I("MELMETRO.FORMATTERS.FILENAME", typeof (FileNameFormatter));
        // The global:: qualifier binds this key to the FileSizeFormatter in the global namespace.
        // The READABLESIZE entry uses the unqualified name, which inside this namespace resolves
        // to DataProvider.FileSizeFormatter if one exists, so the two keys can name different
        // classes.
        map.I("MELMETRO.FORMATTERS.FILESIZE", typeof (global::FileSizeFormatter));
        map.I("MELMETRO.FORMATTERS.FILETIMENOW", typeof (FileTimeNowFormatter));
        map.I("MELMETRO.FORMATTERS.FIND", typeof (FindFormatter));
        map.I("MELMETRO.FORMATTERS.FLATTENXML", typeof (FlattenXmlFormatter));
        map.I("MELMETRO.FORMATTERS.FLOOR", typeof (FloorFormatter));
        map.I("MELMETRO.FORMATTERS.FROMFILETIME", typeof (FromFileTimeFormatter));
        map.I("MELMETRO.FORMATTERS.FULLPATH", typeof (FullPathFormatter));
        map.I("MELMETRO.FORMATTERS.GETCWD", typeof (GetCwdFormatter));
        map.I("MELMETRO.FORMATTERS.GETDIRNAME", typeof (GetDirNameFormatter));
        map.I("MELMETRO.FORMATTERS.GETFILECTIME", typeof (GetFileCTimeFormatter));
        map.I("MELMETRO.FORMATTERS.GETFILEEXT", typeof (GetFileExtFormatter));
        map.I("MELMETRO.FORMATTERS.GETFILEMTIME", typeof (GetFileMTimeFormatter));
        map.I("MELMETRO.FORMATTERS.GETFILENAME", typeof (GetFileNameFormatter));
        map.I("MELMETRO.FORMATTERS.GETFILESIZE", typeof (GetFileSizeFormatter));
        map.I("MELMETRO.FORMATTERS.GETFULLPATH", typeof (GetFullPathFormatter));
        map.I("MELMETRO.FORMATTERS.GETLENGTH", typeof (GetLengthFormatter));
        map.I("MELMETRO.FORMATTERS.GETROOTPATH", typeof (GetRootPathFormatter));
        map.I("MELMETRO.FORMATTERS.GOOGLEMETER", typeof (GoogleMeterFormatter));
        map.I("MELMETRO.FORMATTERS.GOOGLEQRCODE", typeof (GoogleQrCodeFormatter));
        map.I("MELMETRO.FORMATTERS.GREATERTHAN", typeof (GreaterThanFormatter));
        map.I("MELMETRO.FORMATTERS.GUID", typeof (GuidFormatter));
        map.I("MELMETRO.FORMATTERS.HIGHLIGHT", typeof (SyntaxColorizer));
        map.I("MELMETRO.FORMATTERS.HIGHLIGHTWORD", typeof (KeywordHighlighter));
        map.I("MELMETRO.FORMATTERS.HMACMD5", typeof (HmacMd5Formatter));
        map.I("MELMETRO.FORMATTERS.HMACSHA1", typeof (HmacSha1Formatter));
        map.I("MELMETRO.FORMATTERS.HMACSHA256", typeof (HmacSha256Formatter));
        map.I("MELMETRO.FORMATTERS.HMACSHA512", typeof (HmacSha512Formatter));
        map.I("MELMETRO.FORMATTERS.HTMLDECODE", typeof (HtmlDecodeFormatter));
        map.I("MELMETRO.FORMATTERS.HTMLENCODE", typeof (HtmlEncodeFormatter));
        map.I("MELMETRO.FORMATTERS.IFEQUAL", typeof (NoOpFormatter));
        map.I("MELMETRO.FORMATTERS.IFMATCHES", typeof (IfMatchesFormatter));
        map.I("MELMETRO.FORMATTERS.IFTRUE", typeof (IfTrueFormatter));
        // IMPLODE and the JOIN entry below give the same behaviour, because JoinFormatter derives
        // from ImplodeFormatter and adds nothing.
        map.I("MELMETRO.FORMATTERS.IMPLODE", typeof (ImplodeFormatter));
        map.I("MELMETRO.FORMATTERS.INSERT", typeof (InsertFormatter));
        map.I("MELMETRO.FORMATTERS.ISALPHA", typeof (IsAlphaFormatter));
        map.I("MELMETRO.FORMATTERS.ISALPHABETIC", typeof (IsAlphaAliasFormatter));
        map.I("MELMETRO.FORMATTERS.ISALPHANUM", typeof (IsAlphaNumericFormatter));
        map.I("MELMETRO.FORMATTERS.ISALPHANUMERIC", typeof (IsAlphaNumericAliasFormatter));
        map.I("MELMETRO.FORMATTERS.ISBETWEEN", typeof (IsBetweenFormatter));
        map.I("MELMETRO.FORMATTERS.ISCHILD", typeof (IsChildPathFormatter));
        map.I("MELMETRO.FORMATTERS.ISDIGIT", typeof (IsDigitAliasFormatter));
        map.I("MELMETRO.FORMATTERS.ISEQUAL", typeof (Seq));
        map.I("MELMETRO.FORMATTERS.ISGREATER", typeof (IsGreaterFormatter));
        map.I("MELMETRO.FORMATTERS.ISLEAP", typeof (IsLeapYearFormatter));
        // ISLESS shares its behaviour with LESSTHAN, whose LessThanFormatter is an empty subclass
        // of IsLessFormatter.
        map.I("MELMETRO.FORMATTERS.ISLESS", typeof (IsLessFormatter));
        map.I("MELMETRO.FORMATTERS.ISLOWER", typeof (IsLowerFormatter));
        map.I("MELMETRO.FORMATTERS.ISNUMERIC", typeof (IsDigitFormatter));
        map.I("MELMETRO.FORMATTERS.ISSPACE", typeof (IsSpaceFormatter));
        map.I("MELMETRO.FORMATTERS.ISUPPER", typeof (IsUpperFormatter));
        map.I("MELMETRO.FORMATTERS.JOIN", typeof (JoinFormatter));
        map.I("MELMETRO.FORMATTERS.JSESCAPE", typeof (JsEscapeFormatter));
        map.I("MELMETRO.FORMATTERS.JSONESCAPE", typeof (JsonEscapeFormatter));
        // JUST and LJUST resolve to the same padding logic because JustifyFormatter is an empty
        // subclass of LeftJustifyFormatter, so a negative width pads on the left under either key.
        map.I("MELMETRO.FORMATTERS.JUST", typeof (JustifyFormatter));
        map.I("MELMETRO.FORMATTERS.LESSTHAN", typeof (LessThanFormatter));
        map.I("MELMETRO.FORMATTERS.LFIND", typeof (LeftFindFormatter));
        map.I("MELMETRO.FORMATTERS.LJUST", typeof (LeftJustifyFormatter));
        // LSPLIT maps to Set, which picks a token counting 1-based from the left, with negative
        // indexes counting back from the end.
        map.I("MELMETRO.FORMATTERS.LSPLIT", typeof (Set));
        map.I("MELMETRO.FORMATTERS.MATCH", typeof (RegexMatchFormatter));
        // The keys from MATHADD to MATHSUB map to empty subclasses of the formatters registered
        // under ADD, MODULUS, POW, ROUND and SUBTRACT. Each pair therefore behaves identically
        // while being a different Type.
        map.I("MELMETRO.FORMATTERS.MATHADD", typeof (MathAddFormatter));
        map.I("MELMETRO.FORMATTERS.MATHMOD", typeof (MathModFormatter));
        map.I("MELMETRO.FORMATTERS.MATHPOW", typeof (MathPowFormatter));
        map.I("MELMETRO.FORMATTERS.MATHROUND", typeof (MathRoundFormatter));
        map.I("MELMETRO.FORMATTERS.MATHSUB", typeof (MathSubtractFormatter));
        map.I("MELMETRO.FORMATTERS.MD5HASH", typeof (Md5HashFormatter));
        map.I("MELMETRO.FORMATTERS.MODULUS", typeof (ModulusFormatter));
        map.I("MELMETRO.FORMATTERS.MONTH", typeof (MonthFormatter));
        map.I("MELMETRO.FORMATTERS.MULTIPLY", typeof (MultiplyFormatter));
        map.I("MELMETRO.FORMATTERS.NOTEQUALS", typeof (NotEqualsFormatter));
        map.I("MELMETRO.FORMATTERS.NOW", typeof (CurrentDateFormatter));
        map.I("MELMETRO.FORMATTERS.NOWHITESPACE", typeof (NoWhitespaceFormatter));
        map.I("MELMETRO.FORMATTERS.OR", typeof (OrFormatter));
        map.I("MELMETRO.FORMATTERS.PATHCOMBINE", typeof (PathCombineFormatter));
        map.I("MELMETRO.FORMATTERS.PERCENTAGE", typeof (PercentageFormatter));
        map.I("MELMETRO.FORMATTERS.PLATFORM", typeof (PlatformFormatter));
        map.I("MELMETRO.FORMATTERS.POW", typeof (PowerFormatter));
        map.I("MELMETRO.FORMATTERS.PRINT", typeof (PrintFormatter));
        map.I("MELMETRO.FORMATTERS.PSVESCAPE", typeof (PsvEscapeFormatter));
        map.I("MELMETRO.FORMATTERS.RAND", typeof (RandomIntegerVariantFormatter));
        map.I("MELMETRO.FORMATTERS.RANDOM", typeof (RandomIntegerFormatter));
        map.I("MELMETRO.FORMATTERS.RANDOMTEXT", typeof (Str));
        map.I("MELMETRO.FORMATTERS.READABLESIZE", typeof (FileSizeFormatter));
        map.I("MELMETRO.FORMATTERS.REGEX", typeof (NoOpFormatterA));
        map.I("MELMETRO.FORMATTERS.REGEXMATCH", typeof (NoOpFormatterB));
        map.I("MELMETRO.FORMATTERS.REGEXREPLACE", typeof (RegexReplaceFormatter));
        map.I("MELMETRO.FORMATTERS.REMOVE", typeof (RemoveFormatter));
        map.I("MELMETRO.FORMATTERS.REPLACE", typeof (ReplaceFormatter));
        map.I("MELMETRO.FORMATTERS.RFIND", typeof (RFindFormatter));
        map.I("MELMETRO.FORMATTERS.RJUST", typeof (RJustFormatter));
        map.I("MELMETRO.FORMATTERS.ROOTPATH", typeof (NoOpFormatterC));
        map.I("MELMETRO.FORMATTERS.ROUND", typeof (RoundFormatter));
        map.I("MELMETRO.FORMATTERS.RSPLIT", typeof (RSplitFormatter));
        map.I("MELMETRO.FORMATTERS.RSUBSTRING", typeof (SubstringFormatter));
        map.I("MELMETRO.FORMATTERS.S3LINK", typeof (S3LinkFormatter));
        map.I("MELMETRO.FORMATTERS.SHA1HASH", typeof (Sha1HashFormatter));
        map.I("MELMETRO.FORMATTERS.SHA2HASH", typeof (Sha2HashFormatter));
        map.I("MELMETRO.FORMATTERS.SPLIT", typeof (SetFormatter));
        map.I("MELMETRO.FORMATTERS.SQLESCAPE", typeof (SqlEscapeFormatter));
        map.I("MELMETRO.FORMATTERS.SQRT", typeof (SquareRootFormatter));
        map.I("MELMETRO.FORMATTERS.STARTSWITH", typeof (StartsWithFormatter));
        map.I("MELMETRO.FORMATTERS.STRIPHTML", typeof (StripHtmlFormatter));
        // Like FILESIZE, SUBSTRING uses global:: while RSUBSTRING uses the unqualified
        // SubstringFormatter, so each key binds to whichever class its name resolves to, and the
        // two need not share code.
        map.I("MELMETRO.FORMATTERS.SUBSTRING", typeof (global::SubstringFormatter));
        map.I("MELMETRO.FORMATTERS.SUBTRACT", typeof (SubtractFormatter));
        map.I("MELMETRO.FORMATTERS.TOALPHA", typeof (ToAlphaFormatter));
        map.I("MELMETRO.FORMATTERS.TOALPHANUM", typeof (ToAlphaNumFormatter));
        map.I("MELMETRO.FORMATTERS.TOANCHOR", typeof (ToAnchorFormatter));
        map.I("MELMETRO.FORMATTERS.TOBOLD", typeof (ToBoldFormatter));
        map.I("MELMETRO.FORMATTERS.TODATE", typeof (ToDateFormatter));
        map.I("MELMETRO.FORMATTERS.TOFILENAME", typeof (ToFileNameFormatter));
        map.I("MELMETRO.FORMATTERS.TOFILETIME", typeof (ToFileTimeFormatter));
        map.I("MELMETRO.FORMATTERS.TOITALIC", typeof (ToItalicFormatter));
        map.I("MELMETRO.FORMATTERS.TOLINK", typeof (ToLinkFormatter));
        map.I("MELMETRO.FORMATTERS.TOLOWER", typeof (ToLowerFormatter));
        map.I("MELMETRO.FORMATTERS.TOMAILTO", typeof (ToMailtoFormatter));
        map.I("MELMETRO.FORMATTERS.TOMONTH", typeof (ToMonthFormatter));
        map.I("MELMETRO.FORMATTERS.TORADIX", typeof (ToRadixFormatter));
        map.I("MELMETRO.FORMATTERS.TOUPPER", typeof (ToUpperFormatter));
        map.I("MELMETRO.FORMATTERS.TOUTC", typeof (ToUtcFormatter));
        map.I("MELMETRO.FORMATTERS.TRIM", typeof (TrimFormatter));
        map.I("MELMETRO.FORMATTERS.TRIMEND", typeof (TrimEndFormatter));
        map.I("MELMETRO.FORMATTERS.TRIMSTART", typeof (TrimStartFormatter));
        map.I("MELMETRO.FORMATTERS.TRUNCATE", typeof (TruncateFormatter));
        map.I("MELMETRO.FORMATTERS.TSVESCAPE", typeof (TsvEscapeFormatter));
        map.I("MELMETRO.FORMATTERS.URLDECODE", typeof (UrlDecodeFormatter));
        map.I("MELMETRO.FORMATTERS.URLENCODE", typeof (UrlEncodeFormatter));
        map.I("MELMETRO.FORMATTERS.UTCNOW", typeof (UtcNowFormatter));
        map.I("MELMETRO.FORMATTERS.WEEKDAY", typeof (WeekdayFormatter));
        map.I("MELMETRO.FORMATTERS.WORDWRAP", typeof (WordWrapFormatter));
        map.I("MELMETRO.FORMATTERS.XMLDECODE", typeof (XmlDecodeFormatter));
        map.I("MELMETRO.FORMATTERS.XMLENCODE", typeof (XmlEncodeFormatter));
        map.I("MELMETRO.FORMATTERS.YEAR", typeof (YearFormatter));
        // Publishing the map is the last step of the build. From here on the outer null check is
        // false for every caller and the lock is not taken again.
        formatters = map;
      }
    }
  }
  // ContainsKey guards the call to j, so j is only reached for a key the map holds.
  if (formatters.ContainsKey(name))
    return formatters.j(name);

  // Unknown keys end here. Entries are only added during the build, so a key that is absent on the
  // first call stays absent.
  return null;

}
}
}
