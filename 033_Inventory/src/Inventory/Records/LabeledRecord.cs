/*
 * Record subtype with no members of its own; the constructors forward their arguments to
 * RecordBase, and the parameterless one passes zero.
 */
namespace Inventory.Records
{
    internal class LabeledRecord : RecordBase
    {
        public LabeledRecord() : base(0)
        {
        }

        public LabeledRecord(int v, string comment) : base(v, comment)
        {
        }

        public LabeledRecord(string v) : base(v)
        {
        }
    }
}
