/*
 * Exception carrying an integer error code, which is 0 unless a constructor supplies one. The
 * message-only and code-plus-message constructors chain down to the three-argument one, which
 * hands the message and inner exception to Exception.
 */
using System;

namespace DataProvider {

    using System;

    internal class CodedException : Exception {
        public static string GetMessage(Exception exception)
{
            return exception.Message;
        }

        private int errorCode = 0;

        public CodedException(Exception inner, int code, string message)
                : base(message, inner)
        {
            errorCode = code;
        }

        public CodedException(int code, string message)
                : this(null, code, message)
        {
        }

        public CodedException(string message) : this(0, message)
{
        }

        public virtual int GetErrorCode()
{
            return errorCode;
        }

        public virtual string GetMessageText()
{
            return Message;
        }


    }

}
