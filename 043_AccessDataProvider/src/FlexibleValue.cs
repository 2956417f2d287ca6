/*
 * Forwards three constructor shapes to NamedValue; the parameterless one passes 0 to base.
 */
namespace AccessDataProvider {
	internal class FlexibleValue : NamedValue {
		public FlexibleValue() : base(0) {
		}

		public FlexibleValue(int value, string name) : base(value, name) {
		}

		public FlexibleValue(string name) : base(name) {
		}
	}
}
