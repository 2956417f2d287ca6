/*
 * Turns error numbers and exceptions into TwitterException instances and translates message text
 * through one shared instance. CreateDbException joins the fixed text for an error number to the
 * caller's text with "--". It takes the first extra parameter as the inner exception when that
 * parameter is an Exception. WrapError wraps any exception under code 500. Localize and
 * FormatMessage both rely on the static instance, whose constructor fills the message map.
 */
using System;
using TwitterConnector;

namespace TwitterConnector
{
    /// <summary>
    /// Global error code & message translator.
    /// </summary>
    internal class ProviderMessages : ErrorBase
    {
        /// <summary>
        /// Every entry added here has the same value, "TBD", so no entry yet changes the text a
        /// caller gets back.
        /// </summary>
        public ProviderMessages()
        {
            // Map of raw error message text to error template.
            messageMap = new Dictionary2<string, string>();
            messageMap.j("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
            messageMap.j("The command could not be executed within the specified timeout.", "TBD");
            messageMap.j("The connection is already open.", "TBD");
            messageMap.j("Cannot execute a command on a closed connection.", "TBD");
            messageMap.j("You must specify a connection object before executing the command.", "TBD");
            messageMap.j("Cannot read a closed data reader.", "TBD");
            messageMap.j("Cannot access values on result set without calling Read() at least once.", "TBD");
            messageMap.j("Cannot read past the last record in the result set.", "TBD");
            messageMap.j("This method or property cannot be called on Null values.", "TBD");
            messageMap.j("The specified command cannot be executed when offline.", "TBD");
            messageMap.j("", "TBD");
            messageMap.j("A connection must be opened before it can be tested.", "TBD");
            messageMap.j("Invalid attempt to call NextResult when reader is closed.", "TBD");
            messageMap.j("The requested collection ({0}) is not defined.", "TBD");
            messageMap.j("The provider does not support bytes type now.", "TBD");
            
            messageMap.j("Invalid parameters.", "TBD");
        }

        /// <summary>
        /// This initializer runs before the constructor body even though it is declared after it,
        /// so the map assigned in the constructor is the value the field keeps.
        /// </summary>
        private Dictionary2<string, string> messageMap = null;

        /// <summary>
        /// Codes without a case fall to the default. For example, 201 yields "Cannot execute a
        /// command on a closed connection.", while 999 yields an empty string, so the message
        /// CreateDbException builds for 999 starts with "--".
        /// </summary>
        private static string GetErrorText(int code)
        {
            switch (code)
            {
                case 101: return "The command could not be executed within the specified timeout.";
                case 200: return "The connection is already open.";
                case 201: return "Cannot execute a command on a closed connection.";
                case 240: return "You must specify a connection object before executing the command.";
                case 300: return "Cannot read a closed data reader.";
                case 301: return "Cannot access values on result set without calling Read() at least once.";
                case 302: return "Cannot read past the last record in the result set.";
                case 401: return "This method or property cannot be called on Null values.";
                case 450: return "The specified command cannot be executed when offline.";
                case 500: return "";
                default: return "";
            }
        }

        /// <summary>
        /// Creates a Twitter exception from a given exception.
        /// </summary>
        public static Exception WrapError(Exception exception)
        {
            // The original exception is kept as InnerException, and its message becomes, for
            // example, "[500] timeout" for an original message of "timeout".
            Exception wrapped = new System.Data.CData.Twitter.TwitterException(500, exception.Message, exception);
            return wrapped;
        }

        #region IStringResourceDispenser Members

        public string Localize(string spaces, string sIn)
        {
            // Lookup happens only when spaces equals Bootstrapper.G; for any other value the input
            // text is returned unchanged.
            if (spaces.Equals(Bootstrapper.G))
            {
                string translated;
                // A non-null result replaces the input text; a null result leaves the original
                // text in place.
                if ((translated = messageMap.Y(sIn)) != null)
                {
                    sIn = translated;
                }
            }
            return sIn;
        }

        #endregion

        #region Error Getters

        /// <summary>
        /// Gets a formatted message from the given message format and arguments.
        /// </summary>
        public static string FormatMessage(string format, params object[] args)
        {
            string message = Bootstrapper.Y(instance, format, args);
            return message;
        }
        #endregion
        /// <summary>
        /// This is created when the type is first initialized, so FormatMessage always passes the
        /// same instance to Bootstrapper.Y.
        /// </summary>
        private static ProviderMessages instance = new ProviderMessages();

        public static System.Data.Common.DbException CreateDbException(int number, string format, params object[] parms)
        {
            // If the exception needs to be wrapped, the first parameter needs to be the InnerException
            System.Data.Common.DbException result = CreateTwitterException(number, GetErrorText(number) + "--" + format, parms != null && parms.Length > 0 ? parms[0] as Exception : null);
            return result;
        }

        /// <summary>
        /// Create an exception with the given message and specified error number and inner exception.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static System.Data.CData.Twitter.TwitterException CreateTwitterException(int number, string message, Exception ex)
        {
            // The TwitterException constructor prefixes "[number] " to message and stores number
            // in ErrorCode.
            System.Data.CData.Twitter.TwitterException result = new System.Data.CData.Twitter.TwitterException(number, message, ex);
            return result;
        }

    }
}
