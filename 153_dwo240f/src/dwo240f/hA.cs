/*
 * Exception that passes a code, message and inner exception to RSBException.
 */
using System;

namespace dwo240f
{
    internal class hA : MelmeTro.RSBException
    {
        public hA(string code, string message, Exception innerException)
                  : base(code, message, innerException)
        {

        }
    }
}
