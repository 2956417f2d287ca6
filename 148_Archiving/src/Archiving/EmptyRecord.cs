/*
 * Stateless type that has only a public parameterless constructor.
 */
namespace Archiving {
    internal class EmptyRecord {
        public EmptyRecord() {
        }
    }
}
