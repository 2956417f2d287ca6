/*
 * Exception that carries an integer code next to its message; GetCode returns the code given to
 * the constructor.
 */
using System;

namespace djo160V
{
    internal class TdsInternalException : System.Exception
    {
        private int code;
        public TdsInternalException(int code, string message) : base (message)
        {
            this.code = code;
        }
        public int GetCode()
        {
            return this.code;
        }
    }
}
