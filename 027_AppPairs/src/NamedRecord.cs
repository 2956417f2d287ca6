/*
 * Declares a sealed exception subtype that passes its integer code and message to OfxException.
 */
namespace App.Pairs
{
    internal sealed class NamedRecord : OfxException
    {
        public NamedRecord(int code, string message) : base(code, message) { }
    }
}
