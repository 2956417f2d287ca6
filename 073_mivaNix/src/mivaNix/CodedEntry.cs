/*
 * A sealed subtype that passes its integer code and text unchanged to Lmn's constructor.
 */
namespace mivaNix
{
    internal sealed class CodedEntry : Lmn
    {
        public CodedEntry(int code, string text) : base(code, text)
        {
        }
    }
}
