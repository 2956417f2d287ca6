/*
 * Holds the localized message table for these functions and the helpers that build messages and
 * errors from it. A single static instance, FnTextC, is created once by the static constructor.
 * GetText and CreateError hand that instance to Localizer along with the English text and its
 * format arguments, and Translate swaps an English key for its stored entry when the active
 * language matches. Keys are the exact English strings callers pass, {0} placeholders included, so
 * a message must match its key character for character to be translated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace fn240G {
	internal class FnTextAlert: ResourceReader {
		/// <summary>
		/// Maps each English message to its translated message. SortedList.Add throws on a
		/// duplicate key, which would make the constructor fail when the static instance is built.
		/// </summary>
		private SortedList<string, string> extLang = null;

		protected internal FnTextAlert() {
			extLang = new SortedList<string, string>();

			extLang.Add("You must set one parameter.", "1つのパラメータを設定する必要があります。");
			extLang.Add("You must provide an integer. Provided [{0}].", "整数を設定する必要があります。[{0}]が提供されています。");

			extLang.Add("Invalid date part string [{0}].", "datepartの文字列が無効です。[{0}]。");

			extLang.Add("At least one parameter is required.", "少なくとも1つのパラメータを設定する必要があります。");
			extLang.Add("You must set three parameters.", "3つのパラメータを設定する必要があります。");
			extLang.Add("The value is not a valid datetime. Provided [{0}].", "値は有効な日時ではありません。[{0}]が提供されています。");
			extLang.Add("Year is not yet supported.", "年はまだサポートされていません。");
			extLang.Add("Quarter is not yet supported.", "四半期はまだサポートされていません。");
			extLang.Add("Month is not yet supported.", "月はまだサポートされていません。");
			extLang.Add("Dayofyear is not yet supported.", "年間積算日はまだサポートされていません。");
			extLang.Add("Week is not yet supported.", "週はまだサポートされていません。");
			extLang.Add("Weekday is not yet supported.", "曜日はまだサポートされていません。");
			extLang.Add("Microsecond is not yet supported.", "マイクロ秒はまだサポートされていません。");
			extLang.Add("Nanosecond is not yet supported.", "ナノ秒はまだサポートされていません。");

			extLang.Add("Year is not a valid value.", "年の値が無効です。");
			extLang.Add("Month is not a valid value.", "月の値が無効です。");
			extLang.Add("Day is not a valid value.", "日付の値が無効です。");

			extLang.Add("TZoffset is not yet supported.", "TZoffsetはまだサポートされていません。");
			extLang.Add("The date part cannot be null.", "datepartの値をnullにすることはできません。");
			extLang.Add("Invalid date-time string.", "値は有効な日時文字列ではありません！");
			extLang.Add("Invalid date-part string.", "datepartの文字列が無効です！");
			extLang.Add("You must set at least two parameters.", "少なくとも2つのパラメータを設定する必要があります。");
			extLang.Add("You can set at most three parameters.", "最大で3つのパラメータを設定することができます。");
			extLang.Add("The datefirst parameter must be an integer from 1 to 7.", "datefirstパラメータの値は、1～7間の整数値である必要があります。");
			extLang.Add("Precision parameter is not valid.", "有効桁数の値が無効です。");
			extLang.Add("Fraction is not valid.", "小数部分の値が無効です。");
			extLang.Add("Seconds is not a valid value.", "秒の値が無効です。");
			extLang.Add("Minutes is not a valid value.", "分の値が無効です。");
			extLang.Add("Hour is not a valid value.", "時間の値が無効です。");
			extLang.Add("Eight parameters are required.", "8つのパラメータを設定する必要があります。");
			extLang.Add("Milliseconds are not a valid value.", "ミリ秒の値が無効です！");
			extLang.Add("You must set seven parameters.", "7つのパラメータを設定する必要があります。");

			extLang.Add("The value for month_to_add must be an integer.", "month_to_addは整数値である必要があります。");
			extLang.Add("tart_date is not a valid date.", "tart_dateは有効な日付ではありません。");
			extLang.Add("The value for start_date is not a valid date.", "start_dateは有効な日付ではありません。");
			extLang.Add("You must set two parameters.", "最大で2つのパラメータを設定することができます。");

			extLang.Add("The count value requires a positive number.", "集計する値に正数を設定する必要があります。");
			extLang.Add("Unable to cast [{0}] to a float.", "[{0}]を浮動小数点数にキャストできません。");
			extLang.Add("Unable to cast [{0}] to an integer.", "[{0}]を整数にキャストできません。");
			extLang.Add("Unable to cast [{0}] to number.", "[{0}]を数値にキャストできません。");
			extLang.Add("This argument requires a positive number. Provided: [{0}].", "この引数に正数を設定する必要があります。[{0}]が提供されています。");
			extLang.Add("You must provide a positive number for the repeat count.", "繰り返して集計するために正数を設定する必要があります。");
			extLang.Add("You must provide a positive number for the characters to count.", "集計する文字の値に正数を設定する必要があります。");
			extLang.Add("You must set five parameters.", "5つのパラメータを設定する必要があります。");
			extLang.Add("You must provide a positive number for the decimal parameter.", "小数のパラメータの値に正数を設定する必要があります。");
			extLang.Add("You must provide a number to convert.", "変換する数値を設定する必要があります。");
			extLang.Add("You must specify an integer for the start position.", "開始位置の値に整数を指定する必要があります。");
			extLang.Add("You must specify an integer for the length.", "長さの値に整数を指定する必要があります。");
			extLang.Add("You must specify a positive number for the length.", "長さの値に正数を指定する必要があります。");
			extLang.Add("No parameters are accepted.", "引数はありません。");
			extLang.Add("Two parameters are required.", "2つのパラメータを設定する必要があります。");  
		}

        /// <summary>
        /// Returns the stored translation only when language equals Localizer.Language and the
        /// entry exists and is not empty. Otherwise the English text comes back unchanged, so a
        /// message with no entry still shows in English.
        /// </summary>
        public string Translate(string language, string text)
        {
			string ret = text;
			if (language.Equals(Localizer.Language)) {
				string v;
				// TryGetValue sets v to null when the key is absent, and the check below then
				// decides whether v replaces the English text.
				extLang.TryGetValue(text, out v);
				if (!Utils.IsEmpty(v)) {
					ret = v;
				}
			}
			return ret;
		}

		/// <summary>
		/// Keys hold the {0} placeholders, so callers pass the text unformatted, with the values in
		/// args, and Localizer formats it using the shared instance as the translation source.
		/// </summary>
		public static string GetText(string text, params object[] args) {
			string ret = Localizer.Format(FnTextC, text, args);
			return ret;
		}

		/// <summary>
		/// Builds the FunctionException but does not throw it, so callers write throw
		/// CreateError(...).
		/// </summary>
		public static FunctionException CreateError(string function, string text, params object[] args) {
			FunctionException e = Localizer.CreateException(FnTextC, function, text, args);
			return e;
		}

		/// <summary>
		/// Shared instance, set by the static constructor before any static member is used.
		/// </summary>
		public static FnTextAlert FnTextC;
		static FnTextAlert() {
			FnTextC = new FnTextAlert();
		}
	}
}
