/*
 * Record subtype with three constructors that each hand their arguments to Record; the
 * parameterless one passes 0.
 */
namespace SapConnector
{
    internal class NamedRecord : Record
    {
        public NamedRecord() : base(0)
        {
        }
        public NamedRecord(int id, string name) : base(id, name)
        {
        }
        public NamedRecord(string name) : base(name)
        {
        }
    }
}
