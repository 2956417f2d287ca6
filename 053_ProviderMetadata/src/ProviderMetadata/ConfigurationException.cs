/*
 * A sealed CodedException subtype whose constructors pass a code and message, with or without an
 * inner exception, to the base.
 */
namespace ProviderMetadata
{
    internal sealed class ConfigurationException : CodedException
    {
        internal ConfigurationException(int code, string message) : base(code, message) { }

        internal ConfigurationException(System.Exception inner, int code, string message) : base(inner, code, message) { }
    }
}
