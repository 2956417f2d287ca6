/*
 * Decodes a named entry into value trees, either to a visitor or as an array.
 */
namespace DataProviderSettings {
    internal interface IEntryCodec {
        void Decode(string name, IValueTree entry, IEntryArrayVisitor visitor);
        IValueTree[] DecodeAll(string name, IValueTree entry);
    }
}
