/*
 * Subclass of BaseRecord whose only constructor forwards index and text unchanged.
 */
namespace Records
{
    class KeyedRecord : BaseRecord
    {
        public KeyedRecord(int index, string text) : base(index, text)
        {
        }
    }
}
