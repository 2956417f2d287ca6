/*
 * Sealed RecordBase subtype whose constructor passes its name and item unchanged to the base.
 */
namespace XmlDataProvider
{
    internal sealed class NamedRecord : RecordBase
    {
        public NamedRecord(string name, ItemBase item) : base(name, item) { }
    }
}
