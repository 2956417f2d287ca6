/*
 * A sealed subclass of LabeledBase whose constructor passes its name and info unchanged to the
 * base constructor.
 */
namespace AccessDataProvider {
    internal sealed class LabeledItem : LabeledBase {
        
        public LabeledItem(string name, LabelInfo info) : 
                base(name, info) {
        }
    }
}
