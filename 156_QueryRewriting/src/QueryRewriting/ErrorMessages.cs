/*
 * Supplies fixed English error texts and turns them into LogException objects through ErrorRecord
 * builders. The singleton instance is the ITextJoiner passed to WithResourceMessage, so Join can
 * swap a message for a stored translation when the language equals MessageFormatter.C.
 */
namespace QueryRewriting
{
    using System;
	using EvdeFen.Sql;

    internal class ErrorMessages : ITextJoiner
    {
        public static readonly string InvalidUrlMessage = "The url must begin with http:// or https://";

        public static readonly string IdleHttpsConnectionMessage = "Unable to get an idle HTTPS connection from the pool.";

        public static readonly string TrustStoreErrorMessage = "Could not initialize platform trust store. Error: {0}";

        public static readonly string ConnectionKeyNotSetMessage = "Unable to retrieve a connection from the pool. The connection pool key is not set.";

        public static readonly string ProxyServerHostMessage = "The ProxyServer property is invalid. Please remove {0} from the value.";

        public static readonly string ProxyServerPortMessage = "The ProxyServer property is invalid. Please remove the port from the value.";

        public static readonly string InvalidClientCertTypeMessage = "The SSLClientCertType value '{0}' is invalid.";

        public static readonly string UnknownProtocolVersionMessage = "Unknown HTTP Protocol version: {0}";

        public static readonly string FileOpenErrorMessage = "Unable to open the file.";

        private static ErrorMessages instance = new ErrorMessages();

        /// <summary>
        /// Keyed by the English text itself; only InvalidUrlMessage has an entry, a Japanese
        /// rendering.
        /// </summary>
        private PropertyDictionary<string, string> translations = null;

        private ErrorMessages()
        {
            this.translations = new PropertyDictionary<string, string>();
            this.translations.W(ErrorMessages.InvalidUrlMessage, "URLは http:// または https:// から始まる必要があります。");
        }

        /// <summary>
        /// Returns the message unchanged unless language equals MessageFormatter.C and a
        /// translation exists for it. The language must not be null. Messages without an entry,
        /// including every other constant here, come back as given.
        /// </summary>
        public string Join(string language, string message)
        {
            string result = message;

            if (language.Equals(MessageFormatter.C))
            {
                string translated = this.translations.Y(message);
                if (!StringUtil2.CZ(translated))
                {
                    result = translated;
                }
            }

            string joined = result;
            return joined;
        }

        public static ErrorRecord.ErrorRecordBuilder BuildError(string message, params object[] args)
        {
            // The args travel with the message into WithResourceMessage rather than being
            // formatted here; the source is always ErrorCode.None.
            ErrorRecord.ErrorRecordBuilder builder = new ErrorRecord.ErrorRecordBuilder().WithSource(ErrorCode.None).WithResourceMessage(ErrorMessages.instance, message, args);
            return builder;
        }

        public static LogException CreateCodedError(string message, params object[] args)
        {
            // Same record as CreateError, plus the fixed code 327683.
            LogException error = ExceptionConverter.WrapRecord(ErrorMessages.BuildError(message, args).WithCode(327683).BuildRecord());
            return error;
        }

        public static LogException CreateError(string message, params object[] args)
        {
            LogException error = ExceptionConverter.WrapRecord(ErrorMessages.BuildError(message, args).BuildRecord());
            return error;
        }
    }
}
