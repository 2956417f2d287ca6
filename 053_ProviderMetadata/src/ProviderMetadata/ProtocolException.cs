/*
 * Shaped like ConfigurationException but a distinct sealed type, so catch clauses can handle the
 * two separately.
 */
namespace ProviderMetadata
{
    internal sealed class ProtocolException : CodedException
    {
        internal ProtocolException(int code, string message) : base(code, message) { }

        internal ProtocolException(System.Exception inner, int code, string message) : base(inner, code, message) { }
    }
}
