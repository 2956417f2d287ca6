/*
 * Exception that carries an integer error code alongside its message and an optional inner
 * exception.
 */
using System;

namespace rxo200P
{
    internal class XlsxException : Exception
    {
        private int errorCode = 0;
        public XlsxException(Exception innerException, int errorCode, string message)
          : base(message, innerException)
        {
            this.errorCode = errorCode;
        }

        /// <summary>
        /// Delegates with a null inner exception, for errors that do not wrap another exception.
        /// </summary>
        public XlsxException(int errorCode, string message)
          : this(null, errorCode, message)
        {
        }

        public virtual int GetErrorCode()
        {
            return this.errorCode;
        }

        public virtual string GetMessageText()
        {
            return this.Message;
        }
    }
}
