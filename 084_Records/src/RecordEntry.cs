/*
 * Sealed subclass of RecordBase2 that only passes code and text unchanged to its constructor.
 */
namespace Records
{
    sealed class RecordEntry : RecordBase2
    {
        public RecordEntry(int code, string text)
            : base(code, text)
        {
        }
    }
}
