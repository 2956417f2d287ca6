/*
 * Keeps a process-wide culture name and uses it to turn catalog message keys into localized,
 * formatted text, then wraps that text in SinkException instances. CreateError and
 * CreateErrorWithException both go through GetLocalizedMessage. That method looks the message up
 * in the catalog only when the culture is not English and formats it only when arguments are
 * given.
 */
namespace QueryEngine
{
    using System;
    using System.Threading;

    internal class Localization
    {
        public static string EnglishCulture = "en";
        public static string JapaneseCulture = "jp";
        /// <summary>
        /// Shared by all callers; it starts as English, so messages pass through unchanged until
        /// SetCulture is called.
        /// </summary>
        private static string currentCulture = EnglishCulture;

        public static void SetCulture(string culture)
        {
            bool flag = false;
            object lockTarget = null;
            try
            {
                // The lock is taken on the culture string held before the assignment; the flag
                // records whether Enter succeeded, so the finally block exits only a lock that was
                // acquired.
                Monitor.Enter(lockTarget = currentCulture, ref flag);
                currentCulture = culture;
            }
            finally
            {
                bool flag3 = !flag;
                if (!flag3)
                {
                    Monitor.Exit(lockTarget);
                }
            }
        }

        private static string FormatMessage(string format, object[] args)
        {
            string str = "";
            // A null or empty format yields an empty string instead of calling string.Format.
            bool flag = StringUtil.IsNullOrEmpty(format);
            if (!flag)
            {
                str = string.Format(format, args);
            }
            return str;
        }

        public static string GetLocalizedMessage(ErrorCatalogBase catalog, string message, object[] args)
        {
            string str = message;
            // English is treated as the messages' own language, so no catalog lookup is made for
            // it.
            bool flag = (catalog != null) && !currentCulture.Equals(EnglishCulture);
            if (flag)
            {
                str = catalog.GetMessage(currentCulture, str);
            }
            // args is read directly and must not be null; with no arguments the text is returned
            // unformatted, so any braces in it stay as written.
            flag = args.Length > 0;
            if (flag)
            {
                str = FormatMessage(str, args);
            }
            return str;
        }

        public static SinkException CreateError(ErrorCatalogBase catalog, string code, string message, params object[] args)
        {
            SinkException error = CreateErrorWithException(catalog, code, message, null, args);
            return error;
        }

        public static SinkException CreateErrorWithException(ErrorCatalogBase catalog, string code, string message, Exception inner, params object[] args)
        {
            string str = GetLocalizedMessage(catalog, message, args);
            SinkException error = new SinkException(code, str, inner);
            // Details are attached to the new error only when an inner exception is given.
            bool flag = inner != null;
            if (flag)
            {
                error.SetDetails(StringUtil.GetExceptionDetails(inner));
            }
            return error;
        }
    }
}
