/*
 * Sealed RfcException subtype that adds no members of its own.
 */
using System.Data.Odbc;
using System.Data.SqlTypes;
using System.Security.Cryptography;

namespace SapConnector
{
    sealed class KeyedRecord2: RfcException
    {
        /// <summary>
        /// Passes the code and message unchanged to the RfcException constructor.
        /// </summary>
        public KeyedRecord2(int code, string message):
            base(code, message)
        {
        }
    }
}
