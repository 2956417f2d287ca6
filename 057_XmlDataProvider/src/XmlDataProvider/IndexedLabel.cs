/*
 * Sealed exception type whose integer code and message go straight to the CodedException
 * constructor.
 */
namespace XmlDataProvider
{
    sealed class IndexedLabel : CodedException
    {
        public IndexedLabel(int code, string message) : base(code, message)
        {
        }
    }
}
