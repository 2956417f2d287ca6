/*
 * Builds message text and exceptions. GetMessage looks the text up in a resource object unless the
 * language is English, then fills placeholders with string.Format. CreateException puts the result
 * into an exception together with a code and an optional inner exception. The chosen language is
 * static, so one SetLanguage call affects every later message.
 */
namespace cos160A
{
    using System;

    internal class Messages
    {
        public static string English = "en";
        public static string Japanese = "jp";

        private static string currentLanguage = English;

        public static void SetLanguage(string language)
        {
            lock (currentLanguage)
            {
                currentLanguage = language;
            }
        }

        private static string Format(string format, object[] args)
        {
            string result = "";

            if (!MEO.Ms(format))
            {
                result = string.Format(format, args);
            }

            return result;
        }

        public static string GetMessage(XR resources, string message, object[] args)
        {
            string text = message;

            // English needs no lookup, and a null resource object leaves the message as given.
            if (!(resources == null || currentLanguage.Equals(English)))
            {
                text = resources.XW(currentLanguage, text);
            }

            // Formatting is skipped when there are no arguments, so braces in argument-free
            // messages are left as written.
            if (args.Length > 0)
            {
                text = Format(text, args);
            }

            return text;
        }

        public static MKl CreateException(XR resources, string code, string message, object[] args)
        {
            return CreateException(resources, code, message, (System.Exception)null, args);
        }

        public static MKl CreateException(XR resources, string code, string message, System.Exception inner, object[] args)
        {
            string text = GetMessage(resources, message, args);
            MKl exception = new MKl(code, text, inner);

            if (inner != null)
            {
                exception.Q(MEO.CH(inner));
            }

            return exception;
        }
    }
}
