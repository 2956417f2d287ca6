/*
 * Adds no members to ValueHolderBase; its constructor passes id and name straight through.
 */
namespace App.Models {
    class IdNamedRecord : ValueHolderBase {
        public IdNamedRecord(int id, string name) : base(id, name) {
        }
    }
}
