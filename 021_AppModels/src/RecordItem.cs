/*
 * Adds no members of its own; all three constructors pass their arguments straight to
 * ValueHolderBase constructors.
 */
namespace App.Models {
    class RecordItem : ValueHolderBase {
        public RecordItem() : base(0) {
        }

        public RecordItem(int id, string name) : base(id, name) {
        }

        public RecordItem(string value) : base(value) {
        }
    }
}
