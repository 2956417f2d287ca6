/*
 * Holds one shared table of message texts and wraps the Messages helpers around it. The
 * constructor fills the table once, giving translations.I an English message and a second string
 * for each entry. Localize can swap a message for its second string, but only when the requested
 * language equals Messages.SupportedLanguage; for any other language the text comes back as
 * passed. FormatMessage and CreateException hand the shared Instance to Messages, so callers such
 * as the function classes reach this table through those static members and never build one of
 * their own.
 */
using System;

namespace DataProvider {
    internal class ErrorMessages2 : SettingsBase {
        /// <summary>
        /// Shared instance that FormatMessage and CreateException pass to Messages; the static
        /// constructor sets it.
        /// </summary>
        public static ErrorMessages2 Instance;
        /// <summary>
        /// A static constructor runs once, before the first access to any static member, so
        /// Instance is already set when FormatMessage or CreateException read it.
        /// </summary>
        static ErrorMessages2() { Instance = new ErrorMessages2(); }
        /// <summary>
        /// Table filled in the constructor body and read only by Localize in the code here; the
        /// null initializer is replaced before any method can use it.
        /// </summary>
        private ConnectionProperties<string, string> translations = null;
        /// <summary>
        /// Protected, so only this class and derived classes can create a table; outside code goes
        /// through Instance.
        /// </summary>
        protected ErrorMessages2() {
            translations = new ConnectionProperties<string, string>();
            // Many entries repeat the English text as their second string, while others give
            // Japanese text. Keys with {0} or {1} placeholders keep the same placeholders in the
            // second string, so the same format arguments can fill either one.
            translations.I("The parameter is not a valid value.", "The parameter is not a valid value.");
            translations.I("Convert String to Date fail.", "Convert String to Date fail.");
            translations.I("{0}  For xpath = {1}.", "{0}  For xpath = {1}.");
            translations.I("Invalid path :{0}, {1}.", "Invalid path :{0}, {1}.");
            translations.I("Invalid expression syntax {0}.", "Invalid expression syntax {0}.");
            translations.I("The value {0} is not a numeric.", "The value {0} is not a numeric.");
            translations.I("The parameters can't be null.", "The parameters can't be null.");
            translations.I("You must set {0} to {1} parameters.", "You must set {0} - {1} parameters.");
            translations.I("It doesn't support to convert the '{0}' to '{1}'.", "It doesn't support to convert the '{0}' to '{1}'.");
            translations.I("You must set one parameter.", "1つのパラメータを設定する必要があります。");
            translations.I("Two parameters are required.", "2つのパラメータを設定する必要があります。");
            translations.I("You must set three parameters.", "3つのパラメータを設定する必要があります。");
            translations.I("You must set four parameters.", "4つのパラメータを設定する必要があります。");
            translations.I("You must set five parameters.", "5つのパラメータを設定する必要があります。");
            translations.I("You must set seven parameters.", "7つのパラメータを設定する必要があります。");
            translations.I("Eight parameters are required.", "8つのパラメータを設定する必要があります。");
            translations.I("At least one parameter is required.", "少なくとも1つのパラメータを設定する必要があります。");
            translations.I("You must set at least two parameters.", "少なくとも2つのパラメータを設定する必要があります。");
            translations.I("You must set two parameters.", "最大で2つのパラメータを設定することができます。");
            translations.I("You can set at most three parameters.", "最大で3つのパラメータを設定することができます。");
            translations.I("You must provide a number to convert.", "変換する数値を設定する必要があります。");
            translations.I("You must specify a positive number for the length.", "長さの値に正数を設定する必要があります。");
            translations.I("You must provide a positive number for the decimal parameter.", "小数のパラメータの値に正数を設定する必要があります。");
            translations.I("You must specify an integer for the start position.", "開始位置の値に整数を指定する必要があります。");
            translations.I("You must specify an integer for the length.", "長さの値に整数を指定する必要があります。");
            translations.I("You must provide a positive number for the repeat count.", "繰り返して集計するために正数を設定する必要があります。");
            translations.I("The count value requires a positive number.", "集計する値に正数を設定する必要があります。");
            translations.I("You must provide a positive number for the characters to count.", "集計する文字の値に正数を設定する必要があります。");
            translations.I("Year is not a valid value.", "年の値が無効です。");
            translations.I("Month is not a valid value.", "月の値が無効です。");
            translations.I("Day is not a valid value.", "日付の値が無効です。");
            translations.I("The date part cannot be null.", "datepartの値をnullにすることはできません。");
            translations.I("Invalid date-time string.", "値は有効な日時文字列ではありません！");
            translations.I("TZoffset is not yet supported.", "TZoffsetはまだサポートされていません。");
            translations.I("No parameters are accepted.", "引数はありません。");
            translations.I("Invalid date-part string.", "datepartの文字列が無効です！");
            translations.I("The datefirst parameter must be an integer from 1 to 7.", "datefirstパラメータの値は、1～7間の整数値である必要があります。");
            translations.I("Hour is not a valid value.", "時間の値が無効です。");
            translations.I("Seconds is not a valid value.", "秒の値が無効です。");
            translations.I("Minutes is not a valid value.", "分の値が無効です。");
            translations.I("Fraction is not valid.", "小数部分の値が無効です。");
            translations.I("Precision parameter is not valid.", "有効桁数の値が無効です。");
            translations.I("Milliseconds are not a valid value.", "ミリ秒の値が無効です！");
            translations.I("The value for start_date is not a valid date.", "start_dateは有効な日付ではありません。");
            translations.I("The value for month_to_add must be an integer.", "month_to_addは整数値である必要があります。");
            translations.I("Value of hour does not fall into the valid range.", "Value of hour does not fall into the valid range.");
            translations.I("Value of minute does not fall into the valid range.", "Value of minute does not fall into the valid range.");
            translations.I("Value of seconds does not fall into the valid range.", "Value of seconds does not fall into the valid range.");
            translations.I("Value of precision does not fall into the valid range.", "Value of seconds does not fall into the valid range.");
            translations.I("The value is not a valid datetime. Provided [{0}].", "値は有効な日時文字列ではありません。[{0}]が提供されています。");
            translations.I("Year is not yet supported.", "年はまだサポートされていません。");
            translations.I("Quarter is not yet supported.", "四半期はまだサポートされていません。");
            translations.I("Month is not yet supported.", "月はまだサポートされていません。");
            translations.I("Dayofyear is not yet supported.", "年間積算日はまだサポートされていません。");
            translations.I("Week is not yet supported.", "週はまだサポートされていません。");
            translations.I("Weekday is not yet supported.", "曜日はまだサポートされていません。");
            translations.I("Microsecond is not yet supported.", "マイクロ秒はまだサポートされていません。");
            translations.I("Nanosecond is not yet supported.", "ナノ秒はまだサポートされていません。");
            translations.I("Invalid date part string [{0}],", "datepartの文字列が無効です。[{0}]。");
            translations.I("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.", "The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.");
            translations.I("Wrong interval specified.", "Wrong interval specified.");
            translations.I("Invalid dataTypes for Function NEGATE.", "Invalid dataTypes for Function NEGATE.");
            translations.I("The format '{0}' in DATE_FORMAT function is not yet supported.", "The format '{0}' in DATE_FORMAT function is not yet supported.");
            translations.I("The parameter is not a numeric.", "The parameter is not a numeric.");
            translations.I("The URI is invalid '{0}'.", "The URI is invalid '{0}'.");
            translations.I("The value '{0}' can't be cast to LONG.", "The value '{0}' can't be cast to LONG.");
            translations.I("The value '{0}' can't be cast to INTEGER.", "The value '{0}' can't be cast to INTEGER.");
            translations.I("The value '{0}' can't be cast to SHORT", "The value '{0}' can't be cast to SHORT");
            translations.I("Wrong list of parameters in the aggregate function {0}", "Wrong list of parameters in the aggregate function {0}");
            translations.I("The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TO_DAYS function is not reliable.", "The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TODAYS function is not reliable.");
            translations.I("The parameter is not valid for function ROW_NUMBER.", "The parameter is not valid for function ROW_NUMBER.");
            translations.I("The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.", "The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.");
            translations.I("The parameter '{0}' is not supported!", "The parameter '{0}' is not supported!");
        }

        /// <summary>
        /// Returns text unchanged unless language equals Messages.SupportedLanguage and
        /// StringUtil.vO returns false for the string from translations.j(text); in that case that
        /// string is returned. Equals is called on language, so a null language throws
        /// NullReferenceException.
        /// </summary>
        public string Localize(string language, string text) {
            string result = text;
            if (language.Equals(Messages.SupportedLanguage)) {
                string translated = translations.j(text);
                if (!StringUtil.vO(translated)) {
                    result = translated;
                }
            }

            return result;
        }

        /// <summary>
        /// Passes the shared Instance, the key and the format arguments to Messages.GetMessage.
        /// Callers such as HexFunction build their exception text this way.
        /// </summary>
        public static string FormatMessage(string key, params object[] args) {
            return Messages.GetMessage(Instance, key, args);
        }

        /// <summary>
        /// Passes Instance, the category and the message to Messages.CreateException and returns
        /// the DetailedException without throwing it; callers such as FromDaysFunction put throw in
        /// front of the call.
        /// </summary>
        public static DetailedException CreateException(string category, string message, params object[] args) {
            return Messages.CreateException(Instance, category, message, args);
        }
    }
}
