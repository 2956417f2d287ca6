using System;

namespace ruo200u
{
    internal class WRn : K
    {
        /// <summary>
        /// Provide the message format for the message.
        /// </summary>
        private Fud<string, String> MessageFormat = null;

        /// <summary>
        /// The constructor is protected, so outside code reaches the table through the static S
        /// rather than new instances.
        /// </summary>
        protected WRn()
        {
            MessageFormat = new Fud<string, String>();
            MessageFormat.c("The TDS Remoting feature is only available with the Enterprise server license of the {0}.", "The TDS Remoting feature is only available with the Enterprise server license of the {0}.");
            MessageFormat.c("The token type {0} is not supported.", "The token type {0} is not supported.");
            MessageFormat.c("The ENVCHANGE type '{0}' is not supported.", "The ENVCHANGE type '{0}' is not supported.");
            MessageFormat.c("The token '{0}' unexpected.", "The token '{0}' unexpected.");
            MessageFormat.c("Failed to parse token {0}, {1}.", "Failed to parse token {0}, {1}.");
            MessageFormat.c("Failed to login '{0}', {1}", "Failed to login '{0}', {1}");
            MessageFormat.c("The data type '{0}' is not supportted.", "The data type '{0}' is not supportted.");
            MessageFormat.c("The connection fails.", "The connection fails.");
            // This entry takes six arguments in the listed order: number, state, severity, error,
            // server and line.
            MessageFormat.c("The SQL Error Number is {0}, State is {1}, Severity is {2}, Error is '{3}', Server name is {4}, Line number is {5}.", "The SQL Error Number is {0}, State is {1}, Severity is {2}, Error is '{3}', Server name is {4}, Line number is {5}.");
            MessageFormat.c("Failed to write the column '{0}', type is {1}, data is '{2}'. Message: {3}", "Failed to write the column '{0}', type is {1}, data is '{2}'. Message: {3}");
            MessageFormat.c("The server is not capable of encryption.", "The server is not capable of encryption.");
            MessageFormat.c("The ENVCHANGE Token, Old value is {0}, New value is {1}.", "The ENVCHANGE Token, Old value is {0}, New value is {1}.");
            MessageFormat.c("The Token Type is {0}", "The Token Type is {0}");
            MessageFormat.c("The query was canceled.", "The query was canceled.");
        }

        /// <summary>
        /// Use the default error message as the format for localized messages.
        /// 使用默认错误消息作为本地化消息的格式。
        /// </summary>
        public string I(string locale, string defaultMessage)
        {
            string ret = defaultMessage;
            // Equals is called on locale itself, so a null locale raises NullReferenceException.
            // The message must match a key character for character for the lookup to apply.
            if (locale.Equals(Xi.Y))
            {
                String lm = MessageFormat.M(defaultMessage);
                if (!Xz.Ho(lm))
                {
                    ret = lm;
                }
            }
            return ret;
        }

        public static string O(string locale, params object[] arguments)
        {
            string ret = Xi.M(S, locale, arguments);
            return ret;
        }

        public static Ev x(string locale, string message, params object[] arguments)
        {
            Ev ret = Xi.G(S, locale, message, arguments);
            return ret;
        }

        /// <summary>
        /// This shared instance is passed to Xi by both O and x, so their lookups go through the
        /// table that the constructor filled.
        /// </summary>
        public static WRn S = new WRn();
    }
}
