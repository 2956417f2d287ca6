/*
 * Item subtype that can only be built with both a code and a label.
 */
namespace App.Records {
    internal class LabeledItem : ItemBase {
        public LabeledItem(int code, string label) : base(code, label) {
        }
    }
}
