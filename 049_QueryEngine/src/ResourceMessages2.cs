/*
 * Holds the English-keyed message catalogue for the query functions and exposes it through one
 * static instance. The constructor fills a synchronized table once. Translate returns the table's
 * entry only for the Japanese culture and returns the English key otherwise. FormatMessage and
 * CreateException pass that instance to Localization; function code such as HASHBYTES and HEX
 * builds its errors this way.
 */
using System;
using System.Resources;
using QueryEngine;

namespace QueryEngine
{
	/// <summary>
	/// Derives from ErrorCatalogBase, and Localization receives this object as the catalogue for
	/// both message formatting and error creation.
	/// </summary>
	internal class ResourceMessages2: ErrorCatalogBase
	{
		
		/// <summary>
		/// The constructor is protected, so outside derived types the only instance is the static
		/// Instance built at type initialization.
		/// </summary>
		protected ResourceMessages2() 
		{
			// Field initializers run before this body, so the null initializer on translations is
			// overwritten here. Without this line, every Japanese lookup would fail on a null
			// table.
			translations = new SynchronizedTable<string, string>();
			// Most entries in this first group map a key to identical text. The exception is the
			// parameter-range message, which under the Japanese culture reads "You must set {0} -
			// {1} parameters.".
			translations.Swap("The parameter is not a valid value.", "The parameter is not a valid value.");
			translations.Swap("Convert String to Date fail.", "Convert String to Date fail.");
			translations.Swap("{0}  For xpath = {1}.", "{0}  For xpath = {1}.");
			translations.Swap("Invalid path :{0}, {1}.", "Invalid path :{0}, {1}.");
			translations.Swap("Invalid expression syntax {0}.", "Invalid expression syntax {0}.");
			translations.Swap("The value {0} is not a numeric.", "The value {0} is not a numeric.");
			translations.Swap("The parameters can't be null.", "The parameters can't be null.");
			translations.Swap("You must set {0} to {1} parameters.", "You must set {0} - {1} parameters.");
			translations.Swap("It doesn't support to convert the '{0}' to '{1}'.", "It doesn't support to convert the '{0}' to '{1}'.");

			// From here the values are Japanese. The keys must match the English text that callers
			// pass in; a key the table doesn't find leaves the English text in place.
			translations.Swap("You must set one parameter.", "1つのパラメータを設定する必要があります。");
			translations.Swap("Two parameters are required.", "2つのパラメータを設定する必要があります。");
			translations.Swap("You must set three parameters.", "3つのパラメータを設定する必要があります。");
			translations.Swap("You must set four parameters.", "4つのパラメータを設定する必要があります。");
			translations.Swap("You must set five parameters.", "5つのパラメータを設定する必要があります。");
			translations.Swap("You must set seven parameters.", "7つのパラメータを設定する必要があります。");
			translations.Swap("Eight parameters are required.", "8つのパラメータを設定する必要があります。");
			translations.Swap("At least one parameter is required.", "少なくとも1つのパラメータを設定する必要があります。");
			translations.Swap("You must set at least two parameters.", "少なくとも2つのパラメータを設定する必要があります。");
			translations.Swap("You must set two parameters.", "最大で2つのパラメータを設定することができます。");
			translations.Swap("You can set at most three parameters.", "最大で3つのパラメータを設定することができます。");
			translations.Swap("You must provide a number to convert.", "変換する数値を設定する必要があります。");
			translations.Swap("You must specify a positive number for the length.", "長さの値に正数を設定する必要があります。");
			translations.Swap("You must provide a positive number for the decimal parameter.", "小数のパラメータの値に正数を設定する必要があります。");
			translations.Swap("You must specify an integer for the start position.", "開始位置の値に整数を指定する必要があります。");
			translations.Swap("You must specify an integer for the length.", "長さの値に整数を指定する必要があります。");
			translations.Swap("You must provide a positive number for the repeat count.", "繰り返して集計するために正数を設定する必要があります。");
			translations.Swap("The count value requires a positive number.", "集計する値に正数を設定する必要があります。");
			translations.Swap("You must provide a positive number for the characters to count.", "集計する文字の値に正数を設定する必要があります。");
			translations.Swap("Year is not a valid value.", "年の値が無効です。");
			translations.Swap("Month is not a valid value.", "月の値が無効です。");
			translations.Swap("Day is not a valid value.", "日付の値が無効です。");
			translations.Swap("The date part cannot be null.", "datepartの値をnullにすることはできません。");
			translations.Swap("Invalid date-time string.", "値は有効な日時文字列ではありません！");
			translations.Swap("TZoffset is not yet supported.", "TZoffsetはまだサポートされていません。");
			translations.Swap("No parameters are accepted.", "引数はありません。");
			translations.Swap("Invalid date-part string.", "datepartの文字列が無効です！");
			translations.Swap("The datefirst parameter must be an integer from 1 to 7.", "datefirstパラメータの値は、1～7間の整数値である必要があります。");
			translations.Swap("Hour is not a valid value.", "時間の値が無効です。");
			translations.Swap("Seconds is not a valid value.", "秒の値が無効です。");
			translations.Swap("Minutes is not a valid value.", "分の値が無効です。");
			translations.Swap("Fraction is not valid.", "小数部分の値が無効です。");
			translations.Swap("Precision parameter is not valid.", "有効桁数の値が無効です。");
			translations.Swap("Milliseconds are not a valid value.", "ミリ秒の値が無効です！");
			translations.Swap("The value for start_date is not a valid date.", "start_dateは有効な日付ではありません。");
			translations.Swap("The value for month_to_add must be an integer.", "month_to_addは整数値である必要があります。");
			// These entries again map to identical English text, so they read the same under every
			// culture.
			translations.Swap("Value of hour does not fall into the valid range.", "Value of hour does not fall into the valid range.");
			translations.Swap("Value of minute does not fall into the valid range.", "Value of minute does not fall into the valid range.");
			translations.Swap("Value of seconds does not fall into the valid range.", "Value of seconds does not fall into the valid range.");
			translations.Swap("Value of precision does not fall into the valid range.", "Value of precision does not fall into the valid range.");
			translations.Swap("The value is not a valid datetime. Provided [{0}].", "値は有効な日時文字列ではありません。[{0}]が提供されています。");
			translations.Swap("Year is not yet supported.", "年はまだサポートされていません。");
			translations.Swap("Quarter is not yet supported.", "四半期はまだサポートされていません。");
			translations.Swap("Month is not yet supported.", "月はまだサポートされていません。");
			translations.Swap("Dayofyear is not yet supported.", "年間積算日はまだサポートされていません。");
			translations.Swap("Week is not yet supported.", "週はまだサポートされていません。");
			translations.Swap("Weekday is not yet supported.", "曜日はまだサポートされていません。");
			translations.Swap("Microsecond is not yet supported.", "マイクロ秒はまだサポートされていません。");
			translations.Swap("Nanosecond is not yet supported.", "ナノ秒はまだサポートされていません。");
			translations.Swap("Invalid date part string [{0}],", "datepartの文字列が無効です。[{0}]。");
			translations.Swap("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.", "The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.");
			translations.Swap("Wrong interval specified.", "Wrong interval specified.");
			translations.Swap("Invalid dataTypes for Function NEGATE.", "Invalid dataTypes for Function NEGATE.");
			translations.Swap("The format '{0}' in DATE_FORMAT function is not yet supported.", "The format '{0}' in DATE_FORMAT function is not yet supported.");
			translations.Swap("The parameter is not a numeric.", "The parameter is not a numeric.");
			translations.Swap("The URI is invalid '{0}'.", "The URI is invalid '{0}'.");
			translations.Swap("The value '{0}' can't be cast to LONG.", "The value '{0}' can't be cast to LONG.");
			translations.Swap("The value '{0}' can't be cast to INTEGER.", "The value '{0}' can't be cast to INTEGER.");
			translations.Swap("The value '{0}' can't be cast to SHORT", "The value '{0}' can't be cast to SHORT");
			translations.Swap("Wrong list of parameters in the aggregate function {0}", "Wrong list of parameters in the aggregate function {0}");
			translations.Swap("The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TO_DAYS function is not reliable.", "The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TODAYS function is not reliable.");
			translations.Swap("The parameter is not valid for function ROW_NUMBER.", "The parameter is not valid for function ROW_NUMBER.");
			translations.Swap("The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.", "The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.");
			translations.Swap("The parameter '{0}' is not supported!" , "The parameter '{0}' is not supported!");
		}

		/// <summary>
		/// Translates the English string "en" given to the one of the current language.
		/// If the string isn't in the array it returns the same string.
		/// </summary>
		public string Translate(string lang, string en)
		{
			// The result defaults to the English key, so unknown keys and non-Japanese cultures
			// get the input back unchanged. lang must be non-null, since Equals is called on it.
			var result = en;
			// The culture check is an exact Equals against Localization.JapaneseCulture, so any
			// other culture string skips the table.
			if (lang.Equals(Localization.JapaneseCulture))
			{
				var translate = translations.GetItem(en);
				// An entry that is null or empty also falls back to English instead of yielding
				// blank text.
				if (!StringUtil.IsNullOrEmpty(translate))
				{
					result = translate;
				}
			}

			return result;
		}

		/// <summary>
		/// Created at type initialization through the protected constructor, and both static
		/// helpers below pass this same object.
		/// </summary>
		public static ResourceMessages2 Instance = new ResourceMessages2();
		/// <summary>
		/// The constructor replaces this value. This class takes no locks of its own, so
		/// SynchronizedTable governs concurrent lookups.
		/// </summary>
		private SynchronizedTable<string, string> translations = null;

		/// <summary>
		/// Delegates to Localization.GetLocalizedMessage with the shared catalogue. Function code
		/// passes English keys such as "The value {0} is not a numeric." together with their
		/// arguments.
		/// </summary>
		public static string FormatMessage(string key, params object[] args)
		{
			return Localization.GetLocalizedMessage(Instance, key, args);
		}

		/// <summary>
		/// Returns the SinkException without throwing it. Callers write throw
		/// ResourceMessages2.CreateException(...), usually with a message built by FormatMessage.
		/// </summary>
		public static SinkException CreateException(string category, string message, params object[] args)
		{
			return Localization.CreateError(Instance, category, message, args);
		}
	}
}
