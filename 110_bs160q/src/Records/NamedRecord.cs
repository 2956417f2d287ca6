/*
 * Declares a sealed record that hands its id and name straight to RecordBase.
 */
namespace Records {
    internal sealed class NamedRecord : RecordBase {
        public NamedRecord(int id, string name) : base(id, name) {
        }
    }
}
