/*
 * Pairs a type code with a NativeNameList of usage identifiers.
 */
namespace BigQueryConnector
{
    internal struct NativeIdentifier
    {
        public uint Type;
        public NativeNameList Usage;
    }
}
