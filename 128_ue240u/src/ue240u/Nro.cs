/*
 * Holds the shared message table and error factory that the function classes use. One instance,
 * built by the static constructor and kept in A, fills a Nqp table. That table maps each English
 * message key to its text for another language, mostly Japanese. Q consults the table only when
 * the requested language equals vb.t and otherwise returns the key itself. e and X pass A to vb.K
 * and vb.f to build a formatted message or an FD error. Callers throw the FD from X, usually with
 * e's result as the message, as in throw Nro.X("Function", Nro.e(...)).
 */
using System;


namespace ue240u
{
    internal class Nro : Cu
    {

        /// <summary>
        /// The single instance, assigned once in the static constructor. e and X always pass it, so
        /// the table is built before either can use it.
        /// </summary>
        public static Nro A;

        /// <summary>
        /// Runs once before any static member is first used. If building the table throws, the type
        /// fails to initialise and every later use of Nro throws as well.
        /// </summary>
        static Nro()
        {
            A = new Nro();
        }

        /// <summary>
        /// Keyed by the exact English text that callers pass to e. The value is that key's text in
        /// the other language, and many entries simply repeat the key.
        /// </summary>
        private Nqp<string, string> messages = null;


        /// <summary>
        /// Keys must match the strings passed to e character for character, including punctuation
        /// and spacing. Any mismatch makes Q fall back to the key.
        /// </summary>
        protected Nro()
        {
            messages = new Nqp<string, string>();
            messages.n("The parameter is not a valid value.", "The parameter is not a valid value.");
            messages.n("Convert String to Date fail.", "Convert String to Date fail.");
            messages.n("{0}  For xpath = {1}.", "{0}  For xpath = {1}.");
            messages.n("Invalid path :{0}, {1}.", "Invalid path :{0}, {1}.");
            messages.n("Invalid expression syntax {0}.", "Invalid expression syntax {0}.");
            messages.n("The value {0} is not a numeric.", "The value {0} is not a numeric.");
            messages.n("The parameters can't be null.", "The parameters can't be null.");
            // The key uses "to" between the placeholders while the value uses a dash, so with 1
            // and 3 the translated text reads "You must set 1 - 3 parameters."
            messages.n("You must set {0} to {1} parameters.", "You must set {0} - {1} parameters.");
            messages.n("It doesn't support to convert the '{0}' to '{1}'.", "It doesn't support to convert the '{0}' to '{1}'.");
            // From here on most values are Japanese. Entries whose value repeats the key read the
            // same in either language.
            messages.n("You must set one parameter.", "1つのパラメータを設定する必要があります。");
            messages.n("Two parameters are required.", "2つのパラメータを設定する必要があります。");
            messages.n("You must set three parameters.", "3つのパラメータを設定する必要があります。");
            messages.n("You must set four parameters.", "4つのパラメータを設定する必要があります。");
            messages.n("You must set five parameters.", "5つのパラメータを設定する必要があります。");
            messages.n("You must set seven parameters.", "7つのパラメータを設定する必要があります。");
            messages.n("Eight parameters are required.", "8つのパラメータを設定する必要があります。");
            messages.n("At least one parameter is required.", "少なくとも1つのパラメータを設定する必要があります。");
            messages.n("You must set at least two parameters.", "少なくとも2つのパラメータを設定する必要があります。");
            messages.n("You must set two parameters.", "最大で2つのパラメータを設定することができます。");
            messages.n("You can set at most three parameters.", "最大で3つのパラメータを設定することができます。");
            messages.n("You must provide a number to convert.", "変換する数値を設定する必要があります。");
            messages.n("You must specify a positive number for the length.", "長さの値に正数を設定する必要があります。");
            messages.n("You must provide a positive number for the decimal parameter.", "小数のパラメータの値に正数を設定する必要があります。");
            messages.n("You must specify an integer for the start position.", "開始位置の値に整数を指定する必要があります。");
            messages.n("You must specify an integer for the length.", "長さの値に整数を指定する必要があります。");
            messages.n("You must provide a positive number for the repeat count.", "繰り返して集計するために正数を設定する必要があります。");
            messages.n("The count value requires a positive number.", "集計する値に正数を設定する必要があります。");
            messages.n("You must provide a positive number for the characters to count.", "集計する文字の値に正数を設定する必要があります。");
            messages.n("Year is not a valid value.", "年の値が無効です。");
            messages.n("Month is not a valid value.", "月の値が無効です。");
            messages.n("Day is not a valid value.", "日付の値が無効です。");
            messages.n("The date part cannot be null.", "datepartの値をnullにすることはできません。");
            messages.n("Invalid date-time string.", "値は有効な日時文字列ではありません！");
            messages.n("TZoffset is not yet supported.", "TZoffsetはまだサポートされていません。");
            messages.n("No parameters are accepted.", "引数はありません。");
            messages.n("Invalid date-part string.", "datepartの文字列が無効です！");
            messages.n("The datefirst parameter must be an integer from 1 to 7.", "datefirstパラメータの値は、1～7間の整数値である必要があります。");
            messages.n("Hour is not a valid value.", "時間の値が無効です。");
            messages.n("Seconds is not a valid value.", "秒の値が無効です。");
            messages.n("Minutes is not a valid value.", "分の値が無効です。");
            messages.n("Fraction is not valid.", "小数部分の値が無効です。");
            messages.n("Precision parameter is not valid.", "有効桁数の値が無効です。");
            messages.n("Milliseconds are not a valid value.", "ミリ秒の値が無効です！");
            messages.n("The value for start_date is not a valid date.", "start_dateは有効な日付ではありません。");
            messages.n("The value for month_to_add must be an integer.", "month_to_addは整数値である必要があります。");
            messages.n("Value of hour does not fall into the valid range.", "Value of hour does not fall into the valid range.");
            messages.n("Value of minute does not fall into the valid range.", "Value of minute does not fall into the valid range.");
            messages.n("Value of seconds does not fall into the valid range.", "Value of seconds does not fall into the valid range.");
            messages.n("Value of precision does not fall into the valid range.", "Value of seconds does not fall into the valid range.");
            messages.n("The value is not a valid datetime. Provided [{0}].", "値は有効な日時文字列ではありません。[{0}]が提供されています。");
            messages.n("Year is not yet supported.", "年はまだサポートされていません。");
            messages.n("Quarter is not yet supported.", "四半期はまだサポートされていません。");
            messages.n("Month is not yet supported.", "月はまだサポートされていません。");
            messages.n("Dayofyear is not yet supported.", "年間積算日はまだサポートされていません。");
            messages.n("Week is not yet supported.", "週はまだサポートされていません。");
            messages.n("Weekday is not yet supported.", "曜日はまだサポートされていません。");
            messages.n("Microsecond is not yet supported.", "マイクロ秒はまだサポートされていません。");
            messages.n("Nanosecond is not yet supported.", "ナノ秒はまだサポートされていません。");
            messages.n("Invalid date part string [{0}],", "datepartの文字列が無効です。[{0}]。");
            messages.n("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.", "The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.");
            messages.n("Wrong interval specified.", "Wrong interval specified.");
            messages.n("Invalid dataTypes for Function NEGATE.", "Invalid dataTypes for Function NEGATE.");
            messages.n("The format '{0}' in DATE_FORMAT function is not yet supported.", "The format '{0}' in DATE_FORMAT function is not yet supported.");
            messages.n("The parameter is not a numeric.", "The parameter is not a numeric.");
            messages.n("The URI is invalid '{0}'.", "The URI is invalid '{0}'.");
            messages.n("The value '{0}' can't be cast to LONG.", "The value '{0}' can't be cast to LONG.");
            messages.n("The value '{0}' can't be cast to INTEGER.", "The value '{0}' can't be cast to INTEGER.");
            messages.n("The value '{0}' can't be cast to SHORT", "The value '{0}' can't be cast to SHORT");
            messages.n("Wrong list of parameters in the aggregate function {0}", "Wrong list of parameters in the aggregate function {0}");
            messages.n("The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TO_DAYS function is not reliable.", "The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TODAYS function is not reliable.");
            messages.n("The parameter is not valid for function ROW_NUMBER.", "The parameter is not valid for function ROW_NUMBER.");
            messages.n("The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.", "The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.");
            messages.n("The parameter '{0}' is not supported!", "The parameter '{0}' is not supported!");
        }


        /// <summary>
        /// The language string must not be null, since Equals is called on it. Only when it equals
        /// vb.t is the table looked up. A lookup result that jj.Yd rejects leaves zv as the answer,
        /// so unknown keys and all other languages return zv unchanged.
        /// </summary>
        public string Q(string language, string zv)
        {
            string ret = zv;
            if (language.Equals(vb.t))
            {
                string translated = messages.n(zv);
                if (!jj.Yd(translated))
                {
                    ret = translated;
                }
            }
            return ret;
        }

        /// <summary>
        /// Formats a message by passing A, the key a and the placeholder values b to vb.K.
        /// JSON_AVG, for example, calls it with "The value {0} is not a numeric." and the offending
        /// value.
        /// </summary>
        public static string e(string a, params object[] b)
        {
            string r = vb.K(A, a, b);
            return r;
        }

        /// <summary>
        /// Builds the FD that callers throw, passing A, the category a, the message b and the extra
        /// values c to vb.f. Every call here uses "Function" as the category. The message is either
        /// e's result or plain text, as FROM_UNIXTIME and FROM_DAYS pass.
        /// </summary>
        public static FD X(string a, string b, params object[] c)
        {
            FD r = vb.f((Cu)A, a, b, c);
            return r;
        }
    }
}
