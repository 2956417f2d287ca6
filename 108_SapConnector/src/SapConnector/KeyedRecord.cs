/*
 * Record subtype whose only constructor passes an id and name straight to Record.
 */
namespace SapConnector
{
    internal class KeyedRecord : Record
    {
        public KeyedRecord(int id, string name) : base(id, name)
        {
        }
    }
}
