/*
 * Adds no members to RecordBase; each constructor forwards its arguments, and the parameterless
 * one passes 0.
 */
namespace ProviderMetadata
{
    class NamedRecord2 : RecordBase
    {
        public NamedRecord2() : base(0)
        {
        }

        public NamedRecord2(int number, string name) : base(number, name)
        {
        }

        public NamedRecord2(string name) : base(name)
        {
        }
    }
}
