/*
 * Supplies Japanese text for a fixed set of English error messages and builds ConnectorExceptions
 * through the shared Instance. The constructor hands each English text, with its Japanese text, to
 * messages.t. CreateError passes Instance, the code, the message and the arguments to
 * ErrorFactory.B.
 */
namespace App.Session
{
    internal sealed class LocalizedErrors : LocalizableBase
    {
        private MessageTable<string, string> messages = null;
        protected internal LocalizedErrors()
        {
            messages = new MessageTable<string, string>();
            messages.t("The inputs could not be processed. An invalid attribute name '{0}' was used.", "入力値は処理できませんでした。無効な属性名\'{0}\'が使用されました。");
            messages.t("The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}");
            messages.t("The operation {0} expects a single value for the attribute {1}. More than one value was provided.", "操作{0}は、属性{1}のために1つのみの値を必要とします。1つ以上の値が指定されました。");
            messages.t("The attribute {0} is required by {1}.", "{1}は、属性{0}を必要とします。");
            messages.t("The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}");
            messages.t("At least one attribute matching {0} is required to call the operation {1}.", "操作{1}を呼び出すには、{0}に一致する最低1つの属性が必要です。");
            messages.t("Trying to access an array as a value. Please use name# to get the count, or name#1 to reference a value.", "値として配列にアクセスしようとしています。カウントを取得するにはname#を使用し、または値を参照するにはname#1を使用してください。");
            messages.t("Trying to access the value of an attribute that does not exist.", "存在していない属性の値にアクセスしようとしています。");
        }

        /// <summary>
        /// When the locale equals ErrorFactory.A and messages.v returns non-null for the text, that
        /// result replaces the text. Any other locale, or a null result, returns the text
        /// unchanged. A null locale throws NullReferenceException from Equals.
        /// </summary>
        public string Localize(string locale, string text)
        {
            bool other = !locale.Equals(ErrorFactory.A);
            string translated, result;
            if (!other)
            {
                translated = messages.v(text);
                other = translated == null;
                if (!other)
                {
                    text = translated;
                }
            }

            result = text;
            return result;
        }

        public static ConnectorException CreateError(string code, string message, params object[] args)
        {
            ConnectorException error = ErrorFactory.B(Instance, code, message, args);
            return error;
        }

        /// <summary>
        /// Created when the type is first initialized; CreateError passes this instance on for
        /// every error.
        /// </summary>
        public static LocalizedErrors Instance = new LocalizedErrors();
    }
}
