/*
 * Declares two internal classes that hand an integer code and a message, unchanged, to CMb's
 * constructors; the second class also offers message-only and no-argument forms.
 */
using EvdeFen.ODBCm.PowerShell;
using System.Data.Common;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;


#pragma warning disable 1573, 1591

namespace rpo150X
{
    internal class ErrorCodeException : CMb
    {
        public ErrorCodeException(int code, string message)
            : base(code, message)
        {
        }
    }
}



namespace rpo150X
{
    internal class GenericErrorException : CMb
    {
        /// <summary>
        /// Passes zero to the base constructor that takes only a code.
        /// </summary>
        public GenericErrorException() : base(0) { }
        public GenericErrorException(int code, string message) : base(code, message) { }
        public GenericErrorException(string message) : base(message) { }
    }
}
