/*
 * Adds nothing to SoapRequest; the constructor passes owner and context straight through.
 */
using SapConnector;
using System.Runtime.CompilerServices;

namespace SapConnector
{
    internal class ManagedSoapRequest : SoapRequest
    {
        public ManagedSoapRequest(object owner, object context) : base(owner, context)
        {
        }
    }
}
