/*
 * Record subtype whose only constructor forwards an int and a comment to RecordBase.
 */
namespace Inventory.Records
{
    internal class NamedRecord : RecordBase
    {
        public NamedRecord(int v, string comment) : base(v, comment)
        {
        }
    }
}
