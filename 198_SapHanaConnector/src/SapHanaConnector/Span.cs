/*
 * Mutable reference type pairing two integers; nothing enforces Start not exceeding End.
 */
namespace SapHanaConnector
{
    internal sealed class Span
    {
        public int Start;
        public int End;
    }
}
