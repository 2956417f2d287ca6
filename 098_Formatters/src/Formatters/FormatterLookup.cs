/*
 * Maps full formatter names to the System.Type that implements each one, building the table lazily
 * the first time any name is looked up. FindFormatterType is the single entry point: it fills the
 * shared static store on first use, then answers with the registered type or null. The store lives
 * in a static field, so every later call skips the registration block and goes straight to the
 * lookup. Several names resolve to subclasses that declare no members of their own, which lets one
 * implementation answer to more than one name.
 */
namespace Formatters
{
	using System;

	internal class FormatterLookup
	{
		/// <summary>
		/// Shared by every call and left null until the first FindFormatterType call fills it; the
		/// null check below is the only trigger for registration, so setting this field back to
		/// null would rebuild the whole table on the next lookup.
		/// </summary>
		private static KeyValueStore<string, System.Type> formatterTypes = null;

		/// <summary>
		/// Returns the implementing type, not an instance, for a name such as
		/// "MELMETRO.FORMATTERS.ISLEAP"; nothing in this method constructs or evaluates a
		/// formatter. Every key is registered in uppercase with the full "MELMETRO.FORMATTERS."
		/// prefix, and the name passed here is compared against those strings.
		/// </summary>
		public static System.Type FindFormatterType(string functionName)
		{
			// Registration runs only while the field is null, so the long list below executes once
			// and its cost falls on the first lookup.
			if (formatterTypes == null)
			{
				// The arguments to each h call below are a full formatter name and the type this
				// method returns for it; a formatter with no line here falls through to the null
				// return at the end.
				formatterTypes = new KeyValueStore<string, System.Type>();
				
				// This must contain a list of all custom formatters
				
				formatterTypes.h("MELMETRO.FORMATTERS.ABS", typeof(AbsFormatter));
				// Keys are listed in alphabetical order; keeping that order when inserting a new
				// name places any duplicate key next to the existing one.
				formatterTypes.h("MELMETRO.FORMATTERS.ADD", typeof(AddFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ADDSTYLE", typeof(AddStyleFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.AND", typeof(AndFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ARRAYFIND", typeof(ArrayFindFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.AZURELINK", typeof(AzureLinkFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.BASE64DECODE", typeof(Base64DecodeFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.BASE64ENCODE", typeof(Base64EncodeFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.CAPITALIZE", typeof(CapitalizeFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.CAPITALIZEALL", typeof(CapitalizeAllFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.CAPTCHA", typeof(CaptchaFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.CEILING", typeof(CeilingFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.CENTER", typeof(CenterFormatter));
				// COMPARE is registered to DateCompareFormatter while DATEADD and DATEDIFF have
				// their own types, so the key alone does not tell you the class; read the type
				// argument when tracing a name.
				formatterTypes.h("MELMETRO.FORMATTERS.COMPARE", typeof(DateCompareFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.CONTAINS", typeof(ContainsFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.COUNT", typeof(CountFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.CURRENCY", typeof(CurrencyFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.DATE", typeof(NowFormatterAlias));
				formatterTypes.h("MELMETRO.FORMATTERS.DATEADD", typeof(DateAddFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.DATEDIFF", typeof(DateDiffFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.DAY", typeof(DayOfMonthFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.DAYOFWEEK", typeof(DayOfWeekFormatter2));
				formatterTypes.h("MELMETRO.FORMATTERS.DAYOFYEAR", typeof(DayOfYearFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.DECIMAL", typeof(DecimalFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.DEF", typeof(DefaultFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.DIRECTORY", typeof(DirectoryFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.DIREXISTS", typeof(DirectoryExistsFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.DIV", typeof(DivideAliasFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.DIVIDE", typeof(DivideFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.EMPTY", typeof(EmptyValueFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ENDSWITH", typeof(EndsWithFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.EQUALS", typeof(EqualsFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ESCAPECHARACTER", typeof(EscapeCharacterFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.EXPANDTABS", typeof(ExtendTabsFormatter));
				
				formatterTypes.h("MELMETRO.FORMATTERS.EXPR", typeof(ExpressionFormatter));
				
				formatterTypes.h("MELMETRO.FORMATTERS.FILECTIME", typeof(FileCreationTimeAliasFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.FILEEXISTS", typeof(FileExistsFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.FILEEXT", typeof(FileExtensionAliasFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.FILEMTIME", typeof(FileModifiedTimeAliasFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.FILENAME", typeof(FileNameAliasFormatter));
				// FILESIZE, GETFILESIZE and READABLESIZE resolve to three distinct types
				// (DefaultFormatter2, FileSizeFormatter and FileSizeFormatter2), so here they are
				// not aliases of one another.
				formatterTypes.h("MELMETRO.FORMATTERS.FILESIZE", typeof(DefaultFormatter2));
				formatterTypes.h("MELMETRO.FORMATTERS.FILETIMENOW", typeof(CurrentFileTimeFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.FIND", typeof(IndexOfAliasFormatter));
				
				formatterTypes.h("MELMETRO.FORMATTERS.FLATTENXML", typeof(XPathFlattenFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.FLOOR", typeof(FloorFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.FROMFILETIME", typeof(FromFileTimeFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.FULLPATH", typeof(AbsolutePathAliasFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.GETCWD", typeof(CurrentDirectoryFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.GETDIRNAME", typeof(DirectoryNameFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.GETFILECTIME", typeof(FileCreationTimeFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.GETFILEEXT", typeof(FileExtensionFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.GETFILEMTIME", typeof(FileModifiedTimeFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.GETFILENAME", typeof(FileNameFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.GETFILESIZE", typeof(FileSizeFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.GETFULLPATH", typeof(AbsolutePathFormatter));
				
				formatterTypes.h("MELMETRO.FORMATTERS.GETLENGTH", typeof(LengthFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.GETROOTPATH", typeof(RootDirectoryFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.GOOGLEMETER", typeof(GoogleMeterChartFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.GOOGLEQRCODE", typeof(GoogleQrCodeFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.GREATERTHAN", typeof(GreaterThanAliasFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.GUID", typeof(GuidFormatter));
				// The table only pairs a name with a type, so a registered type such as
				// RssScriptColorizer need not follow the Formatter naming or match its key.
				formatterTypes.h("MELMETRO.FORMATTERS.HIGHLIGHT", typeof(RssScriptColorizer));
				formatterTypes.h("MELMETRO.FORMATTERS.HIGHLIGHTWORD", typeof(KeywordHighlightFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.HTMLDECODE", typeof(HtmlDecodeFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.HTMLENCODE", typeof(HtmlEncodeFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.IFEQUAL", typeof(FormatterBaseAlias));
				formatterTypes.h("MELMETRO.FORMATTERS.IFMATCHES", typeof(IfMatchesFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.IMPLODE", typeof(ImplodeFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.INSERT", typeof(InsertStringFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ISALPHA", typeof(IfAlphaFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ISALPHABETIC", typeof(IfAlphaAliasFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ISALPHANUM", typeof(IfAlphaNumFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ISALPHANUMERIC", typeof(IfAlphaNumAliasFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ISBETWEEN", typeof(IsBetweenFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ISCHILD", typeof(IsChildFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ISDIGIT", typeof(IfNumericAliasFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ISEQUAL", typeof(IsEqualFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ISGREATER", typeof(GreaterThanFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ISLEAP", typeof(IsLeapFormatter));
				// ISLESS resolves to IsLessFormatter and LESSTHAN to LessThanFormatter, which only
				// inherits from it, so both names use the same strict less-than; a change to
				// IsLessFormatter.Evaluate affects both.
				formatterTypes.h("MELMETRO.FORMATTERS.ISLESS", typeof(IsLessFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ISLOWER", typeof(IsLowerFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ISNUMERIC", typeof(IfNumericFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ISSPACE", typeof(IsSpaceFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ISUPPER", typeof(IsUpperFormatter));
				// JOIN resolves to JoinFormatter, a member-less subclass of ImplodeFormatter, so
				// it evaluates through ImplodeFormatter just as IMPLODE does.
				formatterTypes.h("MELMETRO.FORMATTERS.JOIN", typeof(JoinFormatter));
				// JUST and LJUST both end up in LeftJustifyFormatter.Evaluate, because
				// JustFormatter declares nothing of its own.
				formatterTypes.h("MELMETRO.FORMATTERS.JUST", typeof(JustFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.LESSTHAN", typeof(LessThanFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.LFIND", typeof(IndexOfFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.LJUST", typeof(LeftJustifyFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.LSPLIT", typeof(LeftSplitFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.MATCH", typeof(MatchFormatter));
				// The MATH-prefixed names each resolve to a member-less subclass: MATHADD of
				// AddFormatter, MATHMOD of ModulusFormatter, MATHPOW of PowFormatter, MATHROUND of
				// RoundFormatter and MATHSUB of SubtractFormatter, so each evaluates through its
				// base class.
				formatterTypes.h("MELMETRO.FORMATTERS.MATHADD", typeof(MathAddFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.MATHMOD", typeof(MathModFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.MATHPOW", typeof(MathPowFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.MATHROUND", typeof(MathRoundFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.MATHSUB", typeof(MathSubFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.MD5HASH", typeof(Md5HashFormatter));
				// MODULUS, POW, ROUND and SUBTRACT are the base types behind the MATH-prefixed
				// names, so editing their Evaluate methods changes two names at once.
				formatterTypes.h("MELMETRO.FORMATTERS.MODULUS", typeof(ModulusFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.MONTH", typeof(MonthFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.MULTIPLY", typeof(MultiplyFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.NOTEQUALS", typeof(NotEqualsFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.NOW", typeof(NowFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.NOWHITESPACE", typeof(NoWhitespaceFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.OR", typeof(OrFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.PATHCOMBINE", typeof(PathCombineFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.PERCENTAGE", typeof(PercentageFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.PLATFORM", typeof(PlatformFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.POW", typeof(PowFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.PRINT", typeof(PrintFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.RAND", typeof(RandomIntegerAliasFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.RANDOM", typeof(RandomIntegerFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.RANDOMTEXT", typeof(RandomTextFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.READABLESIZE", typeof(FileSizeFormatter2));
				formatterTypes.h("MELMETRO.FORMATTERS.REGEX", typeof(FirstStubFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.REGEXMATCH", typeof(SecondStubFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.REGEXREPLACE", typeof(RegexReplaceFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.REMOVE", typeof(RemoveFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.REPLACE", typeof(ReplaceFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.RFIND", typeof(RFindFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.RJUST", typeof(RJustifyFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ROOTPATH", typeof(ThirdStubFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.ROUND", typeof(RoundFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.RSPLIT", typeof(RSplitFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.RSUBSTRING", typeof(SubstringFormatter2));
				formatterTypes.h("MELMETRO.FORMATTERS.S3LINK", typeof(S3LinkFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.SHA1HASH", typeof(Sha1HashFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.SPLIT", typeof(FourthStubFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.SQLESCAPE", typeof(SqlEscapeFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.SQRT", typeof(SquareRootFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.STARTSWITH", typeof(StartsWithFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.STRIPHTML", typeof(StripHtmlFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.SUBSTRING", typeof(SubstringFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.SUBTRACT", typeof(SubtractFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TOALPHA", typeof(LettersOnlyFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TOALPHANUM", typeof(AlphanumericFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TOANCHOR", typeof(AnchorFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TOBOLD", typeof(BoldFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TODATE", typeof(ToDateFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TOFILENAME", typeof(ToFileNameFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TOFILETIME", typeof(ToFileTimeFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TOITALIC", typeof(ItalicFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TOLINK", typeof(LinkFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TOLOWER", typeof(ToLowerFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TOMAILTO", typeof(MailToFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TOMONTH", typeof(MonthNameFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TOUPPER", typeof(ToUpperFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TOUTC", typeof(ToUtcFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TRIM", typeof(TrimFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TRIMEND", typeof(TrimTrailingFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TRIMSTART", typeof(TrimLeadingFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.TRUNCATE", typeof(TruncateFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.URLDECODE", typeof(UrlDecodeFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.URLENCODE", typeof(UrlEncodeFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.UTCNOW", typeof(UtcNowFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.WEEKDAY", typeof(DayOfWeekFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.YEAR", typeof(YearFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.YUIBUTTON", typeof(YuiButtonFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.YUIDATEPICKER", typeof(YuiDatePickerFormatter));
				formatterTypes.h("MELMETRO.FORMATTERS.YUIRTE", typeof(YuiRteFormatter));
			}
		
			// An unknown or misspelled name, such as "MELMETRO.FORMATTERS.TOUPER", yields null
			// instead of an exception, so null is a normal result of this method.
			if (!(((formatterTypes.ContainsKey(functionName)))))
			{
				return null;
			}
			
			// Reached only after ContainsKey succeeded for the same string, so K always receives a
			// key the store has already reported as present.
			return formatterTypes.K(functionName);
		}
	}
}
