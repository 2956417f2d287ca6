/*
 * Subclasses NamedValue with only a value-and-name constructor, which forwards straight to base.
 */
namespace AccessDataProvider {
	internal class LabeledValue2 : NamedValue {
		public LabeledValue2(int value, string name) : base(value, name) {
		}
	}
}
