/*
 * A sealed subclass of RecordBase2 that adds no members and passes name and options unchanged to
 * the base constructor.
 */
namespace App.Records
{
    internal sealed class NamedRecord2 : RecordBase2
    {
        public NamedRecord2(string name, ExecutionOptions options) : base(name, options) { }
    }
}
