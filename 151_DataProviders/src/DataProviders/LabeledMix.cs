/*
 * A Mix copy that adds a label and an outer flag. It shares the other mix's inner value and l()
 * value and takes the rest of its state through CopyFrom, before the two new fields are set.
 */
namespace DataProviders {
    internal sealed class LabeledMix : Mix {
        private string label;
        private bool outer;
        public LabeledMix(Mix other, string labelText, bool isOuter) : base(other.GetInner(), ((CommandParameters)other).l()) {
            CopyFrom((CommandParameters)other);
            this.label = labelText;
            outer = isOuter;
        }
        public string GetLabel() {
            string result = this.label;
            return result;
        }
        public bool IsOuter() {
            bool result = outer;
            return result;
        }
    }
}
