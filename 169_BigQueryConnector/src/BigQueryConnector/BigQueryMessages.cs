/*
 * Holds a shared table of English error messages and their Japanese renderings, and builds
 * connector exceptions through it. The constructor fills the table, keyed by the English text.
 * Translate swaps in the table entry only when the requested language equals Localization.d and
 * the entry passes the StringUtils.bJ check; otherwise it returns the message unchanged.
 * CreateException passes the shared Instance, the code, the message and the format arguments to
 * Localization.v.
 */
using System;

namespace BigQueryConnector
{
    class BigQueryMessages : ErrorResourceBase
    {
        #region Locals
        private NameMap<string, string> translations = null;
        #endregion

        #region Locals

        /// <summary>
        /// Built once when the type loads, and CreateException always goes through this one
        /// instance.
        /// </summary>
        public static BigQueryMessages Instance = new BigQueryMessages();

        #endregion

        #region Lang
        protected internal BigQueryMessages()
        {
            translations = new NameMap<string, string>();
            // With two arguments X stores an English key and its rendering; Translate calls the
            // one-argument form to look the key up.
            translations.X(@"The operation {0} has not been mapped.", @"操作{0}がマッピングされていません。");
            translations.X(@"The operation '{0}' is not supported for Google BigQuery.", @"操作'{0}'は、Google BigQueryでサポートされていません。");
            translations.X(@"Invalid data type '{0}' found in Google BigQuery response.", @"Google BigQueryの応答に無効なデータ型'{0}'が存在します。");
            // Several entries map to their own English text, so translating them returns the input
            // unchanged.
            translations.X(@"Cannot insert records when QueryPassthrough is set to true.", @"Cannot insert records when QueryPassthrough is set to true.");
            translations.X(@"Query did not complete synchronously because it took too long to execute, please set Destination Table and rerun the query.", @"Query did not complete synchronously because it took too long to execute, please set Destination Table and rerun the query.");
            translations.X(@"Deleting the specified row is not supported.", @"Deleting the specified row is not supported.");
            translations.X(@"It doesn't support operation '{0}' in Legacy SQL, please use Standard SQL.", @"It doesn't support operation '{0}' in Legacy SQL, please use Standard SQL.");
        }

        public string Translate(string language, string message)
        {
            string result = message;

            // Calling Equals on language means a null language throws instead of falling back to
            // the untranslated message.
            if (language.Equals(Localization.d))
            {
                string translated = translations.X(message);

                if (!StringUtils.bJ(translated))
                {
                    result = translated;
                }
            }

            string text = result;

            return text;
        }

        public static BigQueryException CreateException(string code, string message, params object[] args)
        {
            BigQueryException exception = Localization.v(BigQueryMessages.Instance, code, message, args);

            return exception;
        }
        #endregion
    }
}
