/*
 * A RecordBase subclass whose only constructor requires both a number and a name.
 */
namespace ProviderMetadata
{
    class NumberedRecord : RecordBase
    {
        public NumberedRecord(int number, string name) : base(number, name)
        {
        }
    }
}
