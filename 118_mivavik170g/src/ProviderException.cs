/*
 * A provider error that hands its numeric code and message to its base class.
 */
namespace mivavik170g
{
    sealed class ProviderException : aZO
    {
        public ProviderException(int code, string message) : base(code, message) { }
    }
}
